/*
 * Drives a computer-controlled Warrior by choosing one of seven actions through weighted random
 * selection. Init runs once per fight. It fixes a difficulty from both fighters' levels and bakes
 * perks, fighting styles, clan and arena into actionPreferences, dominances and baseDomDiff; it
 * must run before decisions start, since opponent is only set there. In Update, once the warrior
 * is idle and actionTimer has run out, the code measures a noisy distance and picks a
 * BehaviourState. SelectAction then copies the baked weights into prefs, rescales them for range,
 * fatigue, perks and the opponent's current and repeated attacks, and draws an action, which is
 * forwarded to the warrior while actionTimer spaces out the next decision. In editor or debug
 * builds the O and P keys can also drive the same warrior by hand.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

/// <summary>
/// Expects warrior to be assigned before use; opponent, difficulty and the tuned weights are filled
/// in by Init.
/// </summary>
public class AIWarrior : MonoBehaviour {

    /// <summary>
    /// Decision options weighted by the preference tables; their declaration order is also the
    /// order SelectRandomWeightedAction walks when adding up weights, so reordering members changes
    /// which action a given random value picks.
    /// </summary>
    public enum AIAction {
        Idle,
        AttackFast,
        AttackPower,
        AttackCarefulFast,
        AttackCarefulPower,
        Bash,
        Guard
    }

    /// <summary>
    /// Mood chosen by SelectState before each decision; SelectAction applies one fixed set of
    /// multipliers per state, and the random pick for the unpredictable perk draws over all three
    /// members.
    /// </summary>
    public enum BehaviourState {
        Probe,
        Attack,
        Defend
    }

    /// <summary>
    /// Hold time in seconds that separates a tap from a hold for the O and P debug keys: a quicker
    /// release bashes or attacks fast, holding this long guards or starts a power attack.
    /// </summary>
    public float quickReleaseTime = 0.2f;
    /// <summary>
    /// Seconds each debug key has been flagged as held; reset to zero whenever the flag is off and
    /// at every AI decision.
    /// </summary>
    private float pushTimerShield, pushTimerSword;
    private bool isDownShield, isDownSword;
    /// <summary>
    /// Scales how clever the AI is; Init sets it within 0..maxDifficulty, and many checks in
    /// SelectAction compare it against fixed or random thresholds.
    /// </summary>
    private int difficulty = 1;

    public Warrior warrior;
    /// <summary>
    /// Clearing this stops new decisions but not the actionTimer countdown or the debug keys, which
    /// run outside that check.
    /// </summary>
    public bool isActive = true;

    /// <summary>
    /// Time of the last range error refresh; Init sets it to -100 so the first active frame draws
    /// an error at once.
    /// </summary>
    private float lastErrorCheck;
    private float errorCorrectionInterval = 3f;
    /// <summary>
    /// Random offset added to the measured distance, redrawn only every errorCorrectionInterval
    /// seconds so the AI misjudges range steadily for a while instead of jittering each frame.
    /// </summary>
    private float rangeError;
    private const float baseRangeError = 1.2f;

    /// <summary>
    /// Each pair is a distance band, index 0 the lower and index 1 the upper bound, compared in
    /// SelectAction with the perceived range to scale that action's weight.
    /// </summary>
    static readonly float[] rangeFast = new float[] { 0.9f, 2.75f };
    static readonly float[] rangePower = new float[] { 1.9f, 4.5f };
    static readonly float[] rangeCarefulFast = new float[] { 0.5f, 2.7f };
    static readonly float[] rangeCarefulPower = new float[] { 0.5f, 2.7f };
    static readonly float[] rangeBash = new float[] { 0.7f, 2.6f };

    /// <summary>
    /// Fixed default weights, read in this class only by SelectRandomAction; unlike
    /// actionPreferences nothing alters them, and AttackFast here is 9 rather than 14.
    /// </summary>
    static readonly Dictionary<AIAction, float> baseActionPreferences = new Dictionary<AIAction, float>() {
        { AIAction.Idle, 80 },
        { AIAction.AttackFast, 9 },
        { AIAction.AttackPower, 6 },
        { AIAction.AttackCarefulFast, 9 },
        { AIAction.AttackCarefulPower, 5 },
        { AIAction.Bash, 3 },
        { AIAction.Guard, .5f }
    };
    /// <summary>
    /// Per-fight weights, relative rather than percentages: Idle 80 against 14 for AttackFast makes
    /// idling far likelier by default. Init rescales them once; SelectAction only reads them.
    /// </summary>
    private Dictionary<AIAction, float> actionPreferences = new Dictionary<AIAction, float>() {
        { AIAction.Idle, 80 },
        { AIAction.AttackFast, 14 },
        { AIAction.AttackPower, 6 },
        { AIAction.AttackCarefulFast, 9 },
        { AIAction.AttackCarefulPower, 5 },
        { AIAction.Bash, 3 },
        { AIAction.Guard, .5f }
    };

    /// <summary>
    /// Net dominance per attack type from perks active before combat: the AI's own perks add their
    /// strength and the opponent's subtract it, so a positive value means the AI has the edge with
    /// that attack.
    /// </summary>
    private Dictionary<Attack.Type, float> dominances = new Dictionary<Attack.Type, float>() {
        { Attack.Type.Bash, 0 },
        { Attack.Type.Fast, 0 },
        { Attack.Type.Power, 0 },
        { Attack.Type.CarefulFast, 0 },
        { Attack.Type.CarefulPower, 0 }
    };

    /// <summary>
    /// Scratch weight table reused by each SelectAction call, so per-decision adjustments never
    /// leak back into actionPreferences.
    /// </summary>
    private Dictionary<AIAction, float> prefs;

    /// <summary>
    /// Last chosen action; SelectAction reads it before Update overwrites it, which is what lets
    /// the consistent_to_a_fault perk favour repeating it.
    /// </summary>
    public AIAction action;
    /// <summary>
    /// Seconds until the next decision may be made; it counts down every frame, and a decision only
    /// happens once it is zero or below while the warrior is idle.
    /// </summary>
    private float actionTimer;
    /// <summary>
    /// Dominance from perks not tied to one attack type, added for the AI's perks and subtracted
    /// for the opponent's, then added into every per-type dominance in SelectAction.
    /// </summary>
    private float baseDomDiff;

    private BehaviourState behaviour = BehaviourState.Probe;

    private Warrior opponent;
    /// <summary>
    /// Perceived distance for the current decision; starts at 10 and is set to max(0.1, true
    /// distance + rangeError) before each choice.
    /// </summary>
    private float range = 10;
    /// <summary>
    /// Upper bound in seconds for a random idle pause, 4 / (1 + difficulty): 4 s at difficulty 0,
    /// 0.5 s at 7, about 0.13 s at 30.
    /// </summary>
    private float actionTimeMod;

    /// <summary>
    /// Upper clamp for difficulty; several counters in SelectAction apply only when difficulty has
    /// reached it.
    /// </summary>
    private const int maxDifficulty = 30;

    /// <summary>
    /// Runs the decision cycle and, in editor or debug builds, manual key control; decisions only
    /// happen during play when unpaused, while the timer countdown and the debug keys sit outside
    /// that gate.
    /// </summary>
    private void Update() {
        if (isActive && Combat.state == Gamestate.Play && !Game.IsPaused) {
            // Redraws the range error once per errorCorrectionInterval (3 s), so the misjudgement
            // holds steady between refreshes.
            if (Time.time > lastErrorCheck + errorCorrectionInterval) {
                rangeError = GetRangeError();
                lastErrorCheck = Time.time;
            }

            // Decisions wait for the warrior to be idle, so an action in progress is not
            // overridden, and for actionTimer to expire, so choices are spaced out.
            if (warrior.state == Warrior.State.Idle && actionTimer <= 0) {
                // Clears debug key state so a half-pressed key does not carry over into the AI's
                // next action.
                pushTimerShield = 0;
                isDownShield = false;
                isDownSword = false;
                pushTimerSword = 0;
                // Clamped to 0.1 so a large negative error cannot make the distance zero or
                // negative; e.g. a true distance of 0.5 with an error of -0.9 gives 0.1.
                range = Mathf.Max(.1f, GetRange() + rangeError);
                // The state must be picked before the action because SelectAction scales weights
                // by behaviour.
                behaviour = SelectState();
                action = SelectAction();

                if (action == AIAction.Idle) {
                    // Idle waits a random time from 0.06 s up to actionTimeMod, so higher
                    // difficulty reacts sooner after idling; at difficulty 0 the pause can reach 4
                    // s.
                    actionTimer = UnityEngine.Random.Range(.06f, actionTimeMod);
                }
                else if (action == AIAction.Guard) {
                    // Guard is held for 0.25 to 1.25 s before the next decision.
                    actionTimer = .25f + UnityEngine.Random.value;
                }
                else {
                    // Attacks get only a 0.05 s gap; further decisions also wait until the warrior
                    // is idle again.
                    actionTimer = .05f;
                }

                // Fatigue slows decisions: exhausted adds 0.25 s, tired 0.1 s; the checks are
                // exclusive, so exhaustion takes precedence.
                if (warrior.IsExhausted) {
                    actionTimer += .25f;
                }
                else if (warrior.IsTired) {
                    actionTimer += .1f;
                }

                // Only a Guard decision keeps a raised guard; every other choice, Idle included,
                // drops it first.
                if (warrior.IsGuardUp && action != AIAction.Guard) {
                    warrior.ReleaseGuard();
                }

                // Maps the AI choice to the warrior's action; Idle issues nothing and simply waits
                // out actionTimer.
                if (action == AIAction.AttackCarefulFast) {
                    warrior.SetAction(Warrior.Action.AttackCarefulFast);
                }
                else if (action == AIAction.AttackCarefulPower) {
                    warrior.SetAction(Warrior.Action.AttackCarefulPower);
                }
                else if (action == AIAction.AttackFast) {
                    warrior.SetAction(Warrior.Action.AttackFast);
                }
                else if (action == AIAction.AttackPower) {
                    warrior.SetAction(Warrior.Action.AttackPower);
                }
                else if (action == AIAction.Bash) {
                    warrior.SetAction(Warrior.Action.Bash);
                }
                else if (action == AIAction.Guard) {
                    warrior.Guard();
                }
            }
        }
        // Counts down outside the play and pause check, so the timer keeps running while paused,
        // inactive or mid-action.
        if (actionTimer > 0) {
            actionTimer -= Time.deltaTime;
        }

        // Manual control for testing: O is the shield key and P the sword key, each telling a tap
        // from a hold by quickReleaseTime.
        if (Application.isEditor || Debug.isDebugBuild) {
            if (Game.Instance.State == Gamestate.Play && !Game.IsPaused) {
                if (Input.GetKey(KeyCode.O)) {
                    // This flag is what makes the shield timer below accumulate; it is cleared on
                    // release or after a sword hold fires.
                    isDownShield = true;
                }
                if (Input.GetKeyUp(KeyCode.O)) {
                    // Compared before this frame's increment: a release after less than
                    // quickReleaseTime bashes; a longer hold had already raised the guard, which
                    // is now released.
                    if (pushTimerShield < quickReleaseTime) {
                        warrior.SetAction(Warrior.Action.Bash);
                    }
                    else {
                        warrior.ReleaseGuard();
                    }
                    pushTimerShield = 0;
                    isDownShield = false;
                }

                if (Input.GetKey(KeyCode.P)) {
                    isDownSword = true;
                }
                if (Input.GetKeyUp(KeyCode.P)) {
                    // A sword release after less than quickReleaseTime attacks fast, or careful
                    // fast while the shield key is flagged as held.
                    if (pushTimerSword < quickReleaseTime) {
                        if (isDownShield) {
                            warrior.SetAction(Warrior.Action.AttackCarefulFast);
                        }
                        else {
                            warrior.SetAction(Warrior.Action.AttackFast);
                        }
                    }
                    pushTimerSword = 0;
                    isDownSword = false;
                }

                if (isDownShield) {
                    pushTimerShield += Time.deltaTime;
                }
                else {
                    pushTimerShield = 0;
                }
                if (isDownSword) {
                    pushTimerSword += Time.deltaTime;
                }
                else {
                    pushTimerSword = 0;
                }

                // Holding the shield key past the threshold calls Guard on every frame it stays
                // held.
                if (pushTimerShield >= quickReleaseTime) {
                    warrior.Guard();
                }

                // A held sword key fires a power attack, careful power if the shield is held too,
                // once the threshold is reached, then clears both keys' flags and timers.
                if (pushTimerSword >= quickReleaseTime) {
                    if (isDownShield) {
                        warrior.SetAction(Warrior.Action.AttackCarefulPower);
                    }
                    else {
                        warrior.SetAction(Warrior.Action.AttackPower);
                    }
                    isDownSword = false;
                    isDownShield = false;
                    pushTimerSword = 0;
                    pushTimerShield = 0;
                }
            }
        }
    }

    /// <summary>
    /// Must be called before Update makes decisions, since it sets opponent, warriorOne of the
    /// current Combat, which GetRange and SelectAction read. Every tuning step multiplies
    /// actionPreferences in place and adds into dominances and baseDomDiff, so a second call would
    /// compound all of them.
    /// </summary>
    public void Init() {
        opponent = Combat.Instance.warriorOne;

        // Forces the first active Update to draw a range error immediately.
        lastErrorCheck = -100;

        // The careful power weight is set to zero before the tuning below, and the steps that
        // follow only multiply or divide it.
        actionPreferences[AIAction.AttackCarefulPower] = 0;

        // A brand-new player, with no victories and level 1, always meets difficulty 0. Otherwise,
        // e.g. player level 3 and AI level 4 give 3 + 4 - 1 = 6.
        if (Player.GetCareerData().victories == 0 && Player.GetCharacterData().level == 1) {
            difficulty = 0;
        }
        else {
            // subtract one: when first starting you have level 1 and the opponent is supposed to be on 1 too
            difficulty = opponent.characterData.level + warrior.characterData.level - 1;
        }

        // Clamped to 0..30, so any level pair summing past 31 plays at full difficulty, and the
        // idle bound 4 / (1 + difficulty) stays at about 0.13 s or more.
        difficulty = Mathf.Clamp(difficulty, 0, maxDifficulty);
        actionTimeMod = 4f / (1 + difficulty);

        // The AI's own fighting style shifts its habits; the three checks are independent, so a
        // warrior with several style perks gets each adjustment.
        if (warrior.characterData.perks.Contains("fighting_style_defensive")) {
            actionPreferences[AIAction.AttackCarefulFast] *= 2;
            actionPreferences[AIAction.AttackCarefulPower] *= 2;
            actionPreferences[AIAction.Guard] *= 1.5f;
            actionPreferences[AIAction.AttackPower] *= .5f;
        }
        if (warrior.characterData.perks.Contains("fighting_style_balanced")) {
            actionPreferences[AIAction.AttackFast] *= 2;
        }
        if (warrior.characterData.perks.Contains("fighting_style_aggressive")) {
            actionPreferences[AIAction.AttackPower] *= 2;
            actionPreferences[AIAction.Guard] *= .5f;
            actionPreferences[AIAction.Idle] *= .5f;
        }

        // Above difficulty 15 the AI also counters the player's fighting style.
        if (difficulty > 15) {
            if (opponent.characterData.perks.Contains("fighting_style_defensive")) {
                actionPreferences[AIAction.AttackPower] *= .75f;
                actionPreferences[AIAction.AttackFast] *= 2;
            }
            if (opponent.characterData.perks.Contains("fighting_style_balanced")) {
                actionPreferences[AIAction.AttackPower] *= 2;
                actionPreferences[AIAction.AttackCarefulFast] *= .75f;
                actionPreferences[AIAction.AttackCarefulPower] *= .75f;
            }
            if (opponent.characterData.perks.Contains("fighting_style_aggressive")) {
                actionPreferences[AIAction.AttackFast] *= .5f;
                actionPreferences[AIAction.AttackCarefulFast] *= 2;
                actionPreferences[AIAction.AttackCarefulPower] *= 2;
            }
        }

        // Perks only inform the AI above difficulty 4: own perks active before combat raise the
        // weight of the action they reward by a factor of 1 + tier, so tier 2 triples it.
        if (difficulty > 4) {
            Perk p;

            for (int i = 0; i < warrior.combatData.perks.Count; i++) {
                p = warrior.combatData.perks[i];

                if (warrior.combatData.perks[i].IsActiveBeforeCombat(warrior.characterData, Player.GetCharacterData(), true)) {
                    if (warrior.combatData.perks[i].condition == Perk.Condition.AttackCarefulFast) {
                        actionPreferences[AIAction.AttackCarefulFast] *= 1 + warrior.combatData.perks[i].tier;
                    }
                    else if (warrior.combatData.perks[i].condition == Perk.Condition.AttackCarefulPower) {
                        actionPreferences[AIAction.AttackCarefulPower] *= 1 + warrior.combatData.perks[i].tier;
                    }
                    else if (warrior.combatData.perks[i].condition == Perk.Condition.AttackFast) {
                        actionPreferences[AIAction.AttackFast] *= 1 + warrior.combatData.perks[i].tier;
                    }
                    else if (warrior.combatData.perks[i].condition == Perk.Condition.AttackPower) {
                        actionPreferences[AIAction.AttackPower] *= 1 + warrior.combatData.perks[i].tier;
                    }
                    else if (warrior.combatData.perks[i].condition == Perk.Condition.AttackCarefulFast) {
                        actionPreferences[AIAction.AttackCarefulFast] *= 1 + warrior.combatData.perks[i].tier;
                    }
                    else if (warrior.combatData.perks[i].condition == Perk.Condition.ShieldBash) {
                        actionPreferences[AIAction.Bash] *= 1 + warrior.combatData.perks[i].tier;
                    }
                    else if (warrior.combatData.perks[i].condition == Perk.Condition.Guard) {
                        actionPreferences[AIAction.Guard] *= 1 + warrior.combatData.perks[i].tier;
                    }
                    else if (warrior.combatData.perks[i].condition == Perk.Condition.Tired) {
                        actionPreferences[AIAction.Idle] *= .75f;
                    }
                    else if (warrior.combatData.perks[i].condition == Perk.Condition.Exhausted) {
                        actionPreferences[AIAction.Idle] /= 1 + warrior.combatData.perks[i].tier;
                    }

                    // Dominance perks tied to an attack type add their strength to that type's
                    // entry in dominances.
                    if (p.effectType == Perk.EffectType.Dominance) {
                        if (p.condition == Perk.Condition.AttackFast) {
                            dominances[Attack.Type.Fast] += Perk.GetEffectStrength(p);
                        }
                        else if (p.condition == Perk.Condition.AttackPower) {
                            dominances[Attack.Type.Power] += Perk.GetEffectStrength(p);
                        }
                        else if (p.condition == Perk.Condition.AttackCarefulFast) {
                            dominances[Attack.Type.CarefulFast] += Perk.GetEffectStrength(p);
                        }
                        else if (p.condition == Perk.Condition.AttackCarefulPower) {
                            dominances[Attack.Type.CarefulPower] += Perk.GetEffectStrength(p);
                        }
                        else if (p.condition == Perk.Condition.ShieldBash) {
                            dominances[Attack.Type.Bash] += Perk.GetEffectStrength(p);
                        }
                    }
                }

                // Separately from the check above, every dominance perk that passes
                // IsActiveBeforeCombat with false as last argument adds to baseDomDiff.
                if (p.effectType == Perk.EffectType.Dominance && p.IsActiveBeforeCombat(warrior.characterData, Player.GetCharacterData(), false)) {
                    baseDomDiff += Perk.GetEffectStrength(p);
                }
            }

            // The player's perks, read from warriorOne, work the other way: Vs perks that punish
            // an attack type divide the AI's weight for it by 1 + tier.
            for (int i = 0; i < Combat.Instance.warriorOne.combatData.perks.Count; i++) {
                p = Combat.Instance.warriorOne.combatData.perks[i];

                if (p.IsActiveBeforeCombat(Player.GetCharacterData(), warrior.characterData, true)) {
                    if (p.condition == Perk.Condition.VsAttackFast) {
                        actionPreferences[AIAction.AttackFast] /= 1 + p.tier;
                    }
                    else if (p.condition == Perk.Condition.VsAttackPower) {
                        actionPreferences[AIAction.AttackPower] /= 1 + p.tier;
                    }
                    else if (p.condition == Perk.Condition.VsAttackCarefulPower) {
                        actionPreferences[AIAction.AttackCarefulPower] /= 1 + p.tier;
                    }
                    else if (p.condition == Perk.Condition.VsAttackCarefulFast) {
                        actionPreferences[AIAction.AttackCarefulFast] /= 1 + p.tier;
                    }
                    else if (p.condition == Perk.Condition.VsShieldBash) {
                        actionPreferences[AIAction.Bash] /= 1 + p.tier;
                    }

                    // From difficulty 8 the AI reacts to the attack type the player's perk
                    // favours, using the normalised strength s: e.g. against a fast-attack perk
                    // with s 0.5, careful weights are divided by 1.5 and power is multiplied by
                    // 1.5.
                    if (difficulty >= 8) {
                        if (p.condition == Perk.Condition.AttackFast) {
                            actionPreferences[AIAction.AttackCarefulFast] /= 1 + Perk.GetEffectStrengthNormalized(p);
                            actionPreferences[AIAction.AttackCarefulPower] /= 1 + Perk.GetEffectStrengthNormalized(p);
                            actionPreferences[AIAction.AttackPower] *= 1 + Perk.GetEffectStrengthNormalized(p);
                        }
                        else if (p.condition == Perk.Condition.AttackPower) {
                            actionPreferences[AIAction.AttackFast] /= 1 + Perk.GetEffectStrengthNormalized(p);
                            actionPreferences[AIAction.AttackCarefulFast] *= 1 + Perk.GetEffectStrengthNormalized(p);
                            actionPreferences[AIAction.AttackCarefulPower] *= 1 + Perk.GetEffectStrengthNormalized(p);
                        }
                        else if (p.condition == Perk.Condition.AttackCarefulFast) {
                            actionPreferences[AIAction.AttackCarefulPower] *= 1 + Perk.GetEffectStrengthNormalized(p);
                            actionPreferences[AIAction.AttackCarefulFast] *= 1 + Perk.GetEffectStrengthNormalized(p);
                            actionPreferences[AIAction.AttackPower] /= 1 + Perk.GetEffectStrengthNormalized(p);
                        }
                        else if (p.condition == Perk.Condition.AttackCarefulPower) {
                            actionPreferences[AIAction.AttackCarefulFast] /= 1 + Perk.GetEffectStrengthNormalized(p);
                            actionPreferences[AIAction.AttackPower] /= 1 + Perk.GetEffectStrengthNormalized(p);
                            actionPreferences[AIAction.AttackFast] *= 1 + Perk.GetEffectStrengthNormalized(p);
                        }
                    }

                    // Opponent dominance perks subtract, so dominances ends up as the AI's edge
                    // minus the player's for each attack type.
                    if (p.effectType == Perk.EffectType.Dominance) {
                        if (p.condition == Perk.Condition.AttackFast) {
                            dominances[Attack.Type.Fast] -= Perk.GetEffectStrength(p);
                        }
                        else if (p.condition == Perk.Condition.AttackPower) {
                            dominances[Attack.Type.Power] -= Perk.GetEffectStrength(p);
                        }
                        else if (p.condition == Perk.Condition.AttackCarefulFast) {
                            dominances[Attack.Type.CarefulFast] -= Perk.GetEffectStrength(p);
                        }
                        else if (p.condition == Perk.Condition.AttackCarefulPower) {
                            dominances[Attack.Type.CarefulPower] -= Perk.GetEffectStrength(p);
                        }
                        else if (p.condition == Perk.Condition.ShieldBash) {
                            dominances[Attack.Type.Bash] -= Perk.GetEffectStrength(p);
                        }
                    }
                }

                if (p.effectType == Perk.EffectType.Dominance && p.IsActiveBeforeCombat(warrior.characterData, Player.GetCharacterData(), false)) {
                    baseDomDiff -= Perk.GetEffectStrength(p);
                }
            }
        }

        // Squaring each non-idle weight widens the gaps: 9 becomes 81 and 0.5 becomes 0.25, so
        // strong preferences dominate more while Idle keeps its plain value.
        if (warrior.characterData.perks.Contains("conservative")) {
            actionPreferences[AIAction.AttackCarefulFast] *= actionPreferences[AIAction.AttackCarefulFast];
            actionPreferences[AIAction.AttackCarefulPower] *= actionPreferences[AIAction.AttackCarefulPower];
            actionPreferences[AIAction.AttackFast] *= actionPreferences[AIAction.AttackFast];
            actionPreferences[AIAction.AttackPower] *= actionPreferences[AIAction.AttackPower];
            actionPreferences[AIAction.Bash] *= actionPreferences[AIAction.Bash];
            actionPreferences[AIAction.Guard] *= actionPreferences[AIAction.Guard];
        }

        // Scene names are matched exactly; above difficulty 7 this arena favours bashes and direct
        // attacks.
        if (difficulty > 7) {
            if (SceneManager.GetActiveScene().name == "Arena-Hill") {
                actionPreferences[AIAction.Bash] *= 2;
                actionPreferences[AIAction.AttackPower] *= 1.25f;
                actionPreferences[AIAction.AttackFast] *= 1.25f;
            }
        }

        // Skipped when currentLocation is null; on this location stronger AIs hardly ever idle,
        // with Idle ×0.01 above difficulty 14 and ×0.1 above 6.
        if (Combat.Instance != null && Combat.Instance.currentLocation != null) {
            if (Combat.Instance.currentLocation.id == Adventure.Tag.CombatForeignPlatform) {
                if (difficulty > 14) {
                    actionPreferences[AIAction.Idle] *= .01f;
                }
                else if (difficulty > 6) {
                    actionPreferences[AIAction.Idle] *= .1f;
                }
            }
        }
        // In this arena Idle shrinks with difficulty in three exclusive steps: ×0.25 above 15,
        // ×0.5 above 12, ×0.75 above 4.
        if (SceneManager.GetActiveScene().name == "Arena-Hillfort") {
            if (difficulty > 15) {
                actionPreferences[AIAction.Idle] *= .25f;
            }
            else if (difficulty > 12) {
                actionPreferences[AIAction.Idle] *= .5f;
            }
            else if (difficulty > 4) {
                actionPreferences[AIAction.Idle] *= .75f;
            }
        }

        // Clan-based tendency: less idling, guarding and careful fast attacks, more power attacks.
        if (warrior.characterData.clan == Clan.Darkness) {
            actionPreferences[AIAction.Idle] *= .5f;
            actionPreferences[AIAction.Guard] *= .25f;
            actionPreferences[AIAction.AttackCarefulFast] *= .5f;
            actionPreferences[AIAction.AttackPower] *= 1.5f;
        }

        // Weaker AIs idle more: the factor (18 - d) / 3 is 6 at difficulty 0, 3 at 9 and about
        // 1.33 at 14; from 15 on Idle is left alone.
        if (difficulty < 15) {
            actionPreferences[AIAction.Idle] *= (18f - difficulty) / 3f;
        }

        if (Debug.isDebugBuild) {
            Debug.Log("AI initialized at difficulty " + difficulty);
        }
    }


    /// <summary>
    /// Chooses the mood from fight status and character perks; earlier returns take precedence, so
    /// losing or exhaustion outranks everything unless no_patience is present.
    /// </summary>
    private BehaviourState SelectState() {
        // Difficulty 0 only ever probes or, when losing, defends.
        if (difficulty == 0) {
            if (warrior.IsLosing) {
                return BehaviourState.Defend;
            }
            else {
                return BehaviourState.Probe;
            }
        }

        if ((warrior.IsLosing || warrior.IsExhausted)) {
            if (!warrior.characterData.perks.Contains("no_patience")) {
                return BehaviourState.Defend;
            }
        }
        // Probe while both fighters are fresh and the AI is not winning; impulsive skips probing
        // altogether.
        if (!warrior.IsTired && !opponent.IsTired && !warrior.IsWinning && !warrior.characterData.perks.Contains("impulsive")) {
            return BehaviourState.Probe;
        }

        // unpredictable attacks while randomActive, otherwise picks any of the three states with
        // equal chance; the integer Random.Range excludes its upper bound, giving index 0..2.
        if (warrior.characterData.perks.Contains("unpredictable")) {
            if (warrior.randomActive) {
                return BehaviourState.Attack;
            }
            var states = Enum.GetValues(typeof(BehaviourState));
            return (BehaviourState)states.GetValue(UnityEngine.Random.Range(0, states.Length));
        }
        return BehaviourState.Attack;
    }


    /// <summary>
    /// Builds this decision's weights from actionPreferences and applies layered multipliers in
    /// order: behaviour, range bands, guard ability and distance, fatigue, situation perks,
    /// dominance, the opponent's current and repeated attacks, fight status and personality perks,
    /// then draws one action. All adjustments here multiply or divide by positive factors, so a
    /// zero weight stays zero and very small factors nearly rule an action out.
    /// </summary>
    private AIAction SelectAction() {
        if (prefs == null) {
            prefs = new Dictionary<AIAction, float>();
        }

        // Copied entry by entry into the reused table, so actionPreferences keeps its Init values
        // between decisions.
        prefs[AIAction.AttackCarefulFast] = actionPreferences[AIAction.AttackCarefulFast];
        prefs[AIAction.AttackCarefulPower] = actionPreferences[AIAction.AttackCarefulPower];
        prefs[AIAction.AttackFast] = actionPreferences[AIAction.AttackFast];
        prefs[AIAction.AttackPower] = actionPreferences[AIAction.AttackPower];
        prefs[AIAction.Bash] = actionPreferences[AIAction.Bash];
        prefs[AIAction.Idle] = actionPreferences[AIAction.Idle];
        prefs[AIAction.Guard] = actionPreferences[AIAction.Guard];


        // Behaviour sets the base tone: probing bashes more, defending strongly favours guard,
        // bash and careful attacks, and attacking favours fast and power attacks and idles a
        // quarter as often.
        if (behaviour == BehaviourState.Probe) {
            prefs[AIAction.AttackPower] *= .75f;
            prefs[AIAction.Bash] *= 2;
        }
        else if (behaviour == BehaviourState.Defend) {
            prefs[AIAction.Bash] *= 8;
            prefs[AIAction.AttackCarefulFast] *= 4;
            prefs[AIAction.AttackCarefulPower] *= 4;
            prefs[AIAction.AttackPower] *= .25f;
            prefs[AIAction.Guard] *= 10;

        }
        else {
            prefs[AIAction.Guard] *= .25f;
            prefs[AIAction.AttackFast] *= 2;
            prefs[AIAction.AttackPower] *= 4;
            prefs[AIAction.Idle] *= .25f;
        }

        // Bash band 0.7..2.6: below 0.7 the weight halves, within the band it is unchanged, past
        // 2.6 it drops to ×0.25, past 3.1 to ×0.1 and past 4.1 to ×0.01.
        if (range < rangeBash[0]) {
            prefs[AIAction.Bash] *= .5f;
        }
        else if (range > rangeBash[1] + 1.5f) {
            prefs[AIAction.Bash] *= .01f;
        }
        else if (range > rangeBash[1] + .5f) {
            prefs[AIAction.Bash] *= .1f;
        }
        else if (range > rangeBash[1]) {
            prefs[AIAction.Bash] *= .25f;
        }

        // Same banding for fast attacks, 0.9..2.75: a range of 3.0 gives ×0.25, 3.5 gives ×0.05
        // and 4.5 gives ×0.01.
        if (range < rangeFast[0]) {
            prefs[AIAction.AttackFast] *= .5f;
        }
        else if (range > rangeFast[1] + 1.5f) {
            prefs[AIAction.AttackFast] *= .01f;
        }
        else if (range > rangeFast[1] + .5f) {
            prefs[AIAction.AttackFast] *= .05f;
        }
        else if (range > rangeFast[1]) {
            prefs[AIAction.AttackFast] *= .25f;
        }

        // Power attacks have the farthest band, 1.9..4.5, and fall off more gently past it, ×0.5
        // then ×0.2, than the others.
        if (range < rangePower[0]) {
            prefs[AIAction.AttackPower] *= .5f;
        }
        else if (range > rangePower[1] + 1.5f) {
            prefs[AIAction.AttackPower] *= .01f;
        }
        else if (range > rangePower[1] + .5f) {
            prefs[AIAction.AttackPower] *= .2f;
        }
        else if (range > rangePower[1]) {
            prefs[AIAction.AttackPower] *= .5f;
        }

        // Both careful bands share 0.5..2.7, so at a range of 0.7 careful attacks keep full weight
        // where fast ones are halved.
        if (range < rangeCarefulFast[0]) {
            prefs[AIAction.AttackCarefulFast] *= .5f;
        }
        else if (range > rangeCarefulFast[1] + 1.5f) {
            prefs[AIAction.AttackCarefulFast] *= .01f;
        }
        else if (range > rangeCarefulFast[1] + .5f) {
            prefs[AIAction.AttackCarefulFast] *= .05f;
        }
        else if (range > rangeCarefulFast[1]) {
            prefs[AIAction.AttackCarefulFast] *= .25f;
        }


        if (range < rangeCarefulPower[0]) {
            prefs[AIAction.AttackCarefulPower] *= .5f;
        }
        else if (range > rangeCarefulPower[1] + 1.5f) {
            prefs[AIAction.AttackCarefulPower] *= .01f;
        }
        else if (range > rangeCarefulPower[1] + .5f) {
            prefs[AIAction.AttackCarefulPower] *= .05f;
        }
        else if (range > rangeCarefulPower[1]) {
            prefs[AIAction.AttackCarefulPower] *= .25f;
        }

        // Above difficulty 5, guarding with no shield defence left is ruled out unless the AI is
        // winning.
        if (difficulty > 5 && warrior.combatData.shieldDefense <= 0 && !warrior.IsWinning) {
            prefs[AIAction.Guard] = 0;
        }

        // Above difficulty 1 the AI reasons about distance: past 5.5 it mostly waits (Idle ×10,
        // Guard ×0.25), inside 2.75 it almost never idles (×0.001), and in between it idles and
        // guards somewhat less.
        if (difficulty > 1) {
            if (range > rangePower[1] + 1) {
                prefs[AIAction.Guard] *= .25f;
                prefs[AIAction.Idle] *= 10;
            }
            else if (range < rangeFast[1]) {
                prefs[AIAction.Guard] *= .1f;
                prefs[AIAction.Idle] *= .001f;
            }
            else if (range < rangePower[1]) {
                prefs[AIAction.Guard] *= .75f;
                prefs[AIAction.Idle] *= .5f;
            }
        }

        // Fatigue favours recovery: exhausted multiplies Idle by 8 and Guard by 20, tired by 4 and
        // 10, and both cut power attacks.
        if (warrior.IsExhausted) {
            prefs[AIAction.Idle] *= 8f;
            prefs[AIAction.Guard] *= 20;
            prefs[AIAction.AttackPower] *= .25f;
        }
        else if (warrior.IsTired) {
            prefs[AIAction.Idle] *= 4;
            prefs[AIAction.Guard] *= 10;
            prefs[AIAction.AttackPower] *= .5f;
        }

        // Still zero while the per-type dominance values below are computed, so the situation perk
        // bonus added later only reaches the Idle and Guard check further down.
        float aiSituationDomBonus = .0f;

        float fastAttackDom = baseDomDiff + dominances[Attack.Type.Fast] + aiSituationDomBonus;
        float powerAttackDom = baseDomDiff + dominances[Attack.Type.Power] + aiSituationDomBonus;
        float cFastAttackDom = baseDomDiff + dominances[Attack.Type.CarefulFast] + aiSituationDomBonus;
        float cPowerAttackDom = baseDomDiff + dominances[Attack.Type.CarefulPower] + aiSituationDomBonus;
        float bashDom = baseDomDiff + dominances[Attack.Type.Bash] + aiSituationDomBonus;
        // Situation perk reasoning is gated by a random roll: integer Random.Range(1, 10) gives
        // 1..9, so difficulty 5 passes on rolls 1..4, 4 in 9, and difficulty 10 or more always
        // passes.
        if (difficulty > UnityEngine.Random.Range(1, 10)) {

            /// SITUATION PERKS

            foreach (Perk p in warrior.combatData.perks) {
                if (p.IsActiveSituation(warrior, opponent)) {

                    if (p.effectType == Perk.EffectType.Dominance) {
                        aiSituationDomBonus += Perk.GetEffectStrength(p);
                    }

                    // Random-interval perks of the AI: offensive ones push it to act, recovery
                    // ones favour guarding only when the matching need exists, and a shield
                    // defence one favours guard and careful attacks.
                    if (p.condition == Perk.Condition.RandomIntervals) {
                        if (p.effectType == Perk.EffectType.Damage || p.effectType == Perk.EffectType.Speed || p.effectType == Perk.EffectType.Speed) {
                            prefs[AIAction.Guard] *= .6f;
                            prefs[AIAction.Idle] *= .35f;
                        }
                        else if (p.effectType == Perk.EffectType.StaminaRecovery && warrior.IsTired) {
                            prefs[AIAction.Guard] *= 4;
                        }
                        else if (p.effectType == Perk.EffectType.DefenseRecovery && warrior.IsDefenseLow) {
                            prefs[AIAction.Guard] *= 5;
                        }
                        else if (p.effectType == Perk.EffectType.ShieldDefense) {
                            prefs[AIAction.Guard] *= 6;
                            prefs[AIAction.AttackCarefulFast] *= 2;
                            prefs[AIAction.AttackCarefulPower] *= 2;
                        }
                    }
                    if (p.condition == Perk.Condition.First15Seconds) {
                        prefs[AIAction.Idle] *= .5f;
                        prefs[AIAction.Guard] *= .25f;
                        prefs[AIAction.AttackPower] *= 1.25f;
                        prefs[AIAction.AttackFast] *= 1.15f;
                    }
                }
            }
        }
        // The player's active situation perks are read with a wider roll of 1..19, so this fires
        // every time only from difficulty 20; they make the AI more careful while the player's
        // offensive or opening perks apply.
        if (difficulty > UnityEngine.Random.Range(1, 20)) {

            foreach (Perk p in opponent.combatData.perks) {
                if (p.IsActiveSituation(opponent, warrior)) {

                    if (p.effectType == Perk.EffectType.Dominance) {
                        aiSituationDomBonus -= Perk.GetEffectStrength(p);
                    }

                    if (p.condition == Perk.Condition.RandomIntervals) {
                        if (p.effectType == Perk.EffectType.Damage || p.effectType == Perk.EffectType.Speed || p.effectType == Perk.EffectType.Speed) {
                            prefs[AIAction.Guard] *= 1.2f;
                            prefs[AIAction.Idle] *= 1.1f;
                            prefs[AIAction.AttackCarefulFast] *= 1.25f;
                            prefs[AIAction.AttackCarefulPower] *= 1.25f;
                        }
                        else if (p.effectType == Perk.EffectType.StaminaRecovery && opponent.IsTired) {
                            prefs[AIAction.Guard] *= .5f;
                        }
                        else if (p.effectType == Perk.EffectType.DefenseRecovery && opponent.IsDefenseLow) {
                            prefs[AIAction.Guard] *= .5f;
                        }
                        else if (p.effectType == Perk.EffectType.ShieldDefense) {
                            prefs[AIAction.AttackFast] *= 2;
                            prefs[AIAction.AttackPower] *= .75f;
                        }
                    }

                    if (p.condition == Perk.Condition.First15Seconds) {
                        prefs[AIAction.Idle] *= 1.5f;
                        prefs[AIAction.Guard] *= 1.25f;
                        prefs[AIAction.AttackPower] *= .8f;
                        prefs[AIAction.AttackCarefulFast] *= 1.2f;
                        prefs[AIAction.AttackCarefulPower] *= 1.2f;
                    }
                }
            }
        }


        // Dominance scaling, with a roll of 1..11: inside ±0.1 nothing changes; beyond it a weight
        // is multiplied by 0.5 + dom, or divided by 0.5 - dom when negative. E.g. dom 1.5 doubles
        // the weight, dom -1.5 halves it, and dom 0.3 gives ×0.8.
        if (difficulty > UnityEngine.Random.Range(1, 12)) {
            // When fast attacks are at a disadvantage, power gains and careful attacks lose a
            // little: dom -0.5 gives power ×1.125 and careful ÷1.125, while fast is divided by
            // 1.0.
            if (fastAttackDom < -.1f) {
                prefs[AIAction.AttackFast] /= (.5f - fastAttackDom);
                prefs[AIAction.AttackPower] *= 1 - (fastAttackDom) * .25f;
                prefs[AIAction.AttackCarefulFast] /= 1 - (fastAttackDom) * .25f;
                prefs[AIAction.AttackCarefulPower] /= 1 - (fastAttackDom) * .25f;
            }
            else if (fastAttackDom > .1f) {
                prefs[AIAction.AttackFast] *= (.5f + fastAttackDom);
                prefs[AIAction.AttackCarefulFast] *= 1 - (fastAttackDom) * .25f;
                prefs[AIAction.AttackCarefulPower] *= 1 - (fastAttackDom) * .25f;
            }

            if (powerAttackDom < -.1f) {
                prefs[AIAction.AttackPower] /= (.5f - powerAttackDom);
            }
            else if (powerAttackDom > .1f) {
                prefs[AIAction.AttackPower] *= (.5f + powerAttackDom);
            }

            if (cFastAttackDom < -.1f) {
                prefs[AIAction.AttackCarefulFast] /= (.5f - cFastAttackDom);
            }
            else if (cFastAttackDom > .1f) {
                prefs[AIAction.AttackCarefulFast] *= (.5f + cFastAttackDom);
            }

            if (cPowerAttackDom < -.1f) {
                prefs[AIAction.AttackCarefulPower] /= (.5f - cPowerAttackDom);
            }
            else if (cPowerAttackDom > .1f) {
                prefs[AIAction.AttackCarefulPower] *= (.5f + cPowerAttackDom);
            }

            if (bashDom < -.1f) {
                prefs[AIAction.Bash] /= (.5f - bashDom);
            }
            else if (bashDom > .1f) {
                prefs[AIAction.Bash] *= (.5f + bashDom);
            }

            // Overall dominance of -1 or below divides Idle and Guard by -(0.5 + total): at -1
            // that is 0.5, doubling them, at -2 it is 1.5; at +1 or above they are multiplied by
            // the total.
            if (baseDomDiff + aiSituationDomBonus <= -1) {
                prefs[AIAction.Idle] /= -(.5f + baseDomDiff + aiSituationDomBonus);
                prefs[AIAction.Guard] /= -(.5f + baseDomDiff + aiSituationDomBonus);
            }
            else if (baseDomDiff + aiSituationDomBonus >= 1) {
                prefs[AIAction.Idle] *= baseDomDiff + aiSituationDomBonus;
                prefs[AIAction.Guard] *= baseDomDiff + aiSituationDomBonus;
            }
        }


        /// ACTION BASED
        if (opponent.state == Warrior.State.Attacking) {
            // While the player is attacking, stronger AIs idle less: ×0.25 above 15, ×0.5 above
            // 10, ×0.75 above 5.
            if (difficulty > 15) {
                prefs[AIAction.Idle] *= .25f;
            }
            else if (difficulty > 10) {
                prefs[AIAction.Idle] *= .5f;
            }
            else if (difficulty > 5) {
                prefs[AIAction.Idle] *= .75f;
            }
        }

        // Reacting to the attack in progress needs difficulty above a roll of 1..23, so only
        // strong AIs do it reliably; each case trades blows when the AI dominates that type at
        // close range and otherwise leans to a counter.
        if (opponent.state == Warrior.State.Attacking && difficulty > UnityEngine.Random.Range(1, 24)) {
            if (opponent.attack.type == Attack.Type.Power) {
                // Within the power band the AI answers power with power if dominant, otherwise
                // careful fast; out to 1.75 times the band, 7.875, it still answers with power
                // unless dominated.
                if (range < rangePower[1]) {
                    if (powerAttackDom > 0) {
                        prefs[AIAction.AttackPower] *= 5;
                    }
                    else {
                        if (powerAttackDom < 0) {
                            prefs[AIAction.AttackPower] *= .1f;
                        }
                        prefs[AIAction.AttackCarefulFast] *= 3;
                    }
                    prefs[AIAction.Guard] *= 2;
                }
                else if (range < rangePower[1] * 1.75f) {
                    if (powerAttackDom >= 0) {
                        prefs[AIAction.AttackPower] *= 4;
                    }
                }

            }
            else if (opponent.attack.type == Attack.Type.Fast) {
                // Against a fast attack: trade fast blows within reach depending on dominance,
                // just outside reach fast is strongly favoured (×10, or ×4 when dominated), and up
                // to 5.0 a power attack is.
                if (range < rangeFast[1]) {
                    if (fastAttackDom > 0) {
                        prefs[AIAction.AttackFast] *= 5;
                    }
                    else if (fastAttackDom < 0) {
                        prefs[AIAction.AttackFast] *= .1f;
                    }
                }
                else if (range < rangeFast[1] + .25f) {
                    if (fastAttackDom < 0) {
                        prefs[AIAction.AttackFast] *= 4;
                    }
                    else {
                        prefs[AIAction.AttackFast] *= 10;
                    }
                }
                else if (range < rangePower[1] + .5f) {
                    prefs[AIAction.AttackPower] *= 6;
                }
                prefs[AIAction.Guard] *= 2;

            }
            else if (opponent.attack.type == Attack.Type.CarefulFast) {
                if (range < rangeCarefulFast[1]) {
                    if (cFastAttackDom > 0) {
                        prefs[AIAction.AttackCarefulFast] *= 5;
                    }
                    else if (cFastAttackDom < 0) {
                        prefs[AIAction.AttackCarefulFast] *= .1f;
                    }
                }
                else if (range < rangeFast[1] + .25f) {
                    prefs[AIAction.AttackFast] *= 6;
                }
                else if (range < rangePower[1] + .5f) {
                    prefs[AIAction.AttackPower] *= 6;
                }

                // Careful attacks are met with more bashing and guarding whatever the distance.
                prefs[AIAction.Bash] *= 4;
                prefs[AIAction.Guard] *= 2;
            }
            else if (opponent.attack.type == Attack.Type.CarefulPower) {
                if (range < rangeCarefulPower[1]) {
                    if (cPowerAttackDom > 0) {
                        prefs[AIAction.AttackCarefulPower] *= 5;
                    }
                    else if (cPowerAttackDom < 0) {
                        prefs[AIAction.AttackCarefulPower] *= .1f;
                    }
                }
                else if (range < rangeFast[1] + .25f) {
                    prefs[AIAction.AttackFast] *= 6;
                }
                else if (range < rangePower[1] + .5f) {
                    prefs[AIAction.AttackPower] *= 6;
                }

                prefs[AIAction.Bash] *= 4;
                prefs[AIAction.Guard] *= 2;
            }

            // A defending AI doubles guard once more while under attack.
            if (behaviour == BehaviourState.Defend) {
                prefs[AIAction.Guard] *= 2;
            }
        }

        if (opponent.state == Warrior.State.Attacking) {
            // Only at full difficulty, 30 after the clamp, does the AI nearly rule out the action
            // that fares worst against the incoming attack type.
            if (difficulty >= maxDifficulty) {
                if (opponent.attack.type == Attack.Type.Power) {
                    prefs[AIAction.AttackFast] *= .01f;
                }
                else if (opponent.attack.type == Attack.Type.Fast) {
                    prefs[AIAction.AttackCarefulFast] *= .01f;
                    prefs[AIAction.AttackCarefulPower] *= .01f;
                }
                else if (opponent.attack.type == Attack.Type.CarefulFast) {
                    prefs[AIAction.AttackPower] *= .01f;
                }
                else if (opponent.attack.type == Attack.Type.CarefulPower) {
                    prefs[AIAction.AttackPower] *= .01f;
                    prefs[AIAction.AttackCarefulFast] *= .01f;
                }
            }
        }

        /// RHYTHM BASED
        if (difficulty > 4 && opponent.lastAttacks.Count >= 3) {
            // Above difficulty 4 the AI reads rhythm: when the first three recorded attacks are
            // all one type it weights the counter to that type; the count check before this keeps
            // the indexing within the list.
            if (opponent.lastAttacks[0] == opponent.lastAttacks[1] && opponent.lastAttacks[1] == opponent.lastAttacks[2]) {
                if (opponent.lastAttacks[0] == Attack.Type.CarefulFast) {
                    prefs[AIAction.AttackPower] *= .15f;
                    prefs[AIAction.AttackCarefulPower] *= 3;
                    prefs[AIAction.AttackFast] *= 4;
                    prefs[AIAction.Idle] *= 2;
                }
                else if (opponent.lastAttacks[0] == Attack.Type.CarefulPower) {
                    prefs[AIAction.AttackPower] *= .3f;
                    prefs[AIAction.AttackCarefulFast] *= .3f;
                    prefs[AIAction.AttackFast] *= 5;
                }
                else if (opponent.lastAttacks[0] == Attack.Type.Power) {
                    prefs[AIAction.AttackFast] *= .1f;
                    prefs[AIAction.AttackCarefulFast] *= 5;
                    prefs[AIAction.AttackCarefulPower] *= 3;
                    prefs[AIAction.Idle] *= .25f;
                    prefs[AIAction.Guard] *= 1.25f;
                }
                else if (opponent.lastAttacks[0] == Attack.Type.Fast) {
                    prefs[AIAction.AttackPower] *= 4;
                    prefs[AIAction.AttackCarefulFast] *= .2f;
                    prefs[AIAction.AttackCarefulPower] *= .2f;
                }
            }
        }

        // A second read of the incoming attack: full difficulty always applies strong counters,
        // lower difficulties only sometimes.
        if (opponent.state == Warrior.State.Attacking) {
            if (difficulty >= maxDifficulty) {
                if (opponent.attack.type == Attack.Type.CarefulFast) {
                    prefs[AIAction.AttackPower] *= 0.15f;
                    prefs[AIAction.AttackCarefulPower] *= 4;
                    prefs[AIAction.AttackFast] *= 5;
                }
                else if (opponent.attack.type == Attack.Type.CarefulPower) {
                    prefs[AIAction.AttackPower] *= 0.1f;
                    prefs[AIAction.AttackCarefulFast] *= 0.1f;
                    prefs[AIAction.AttackFast] *= 6;
                }
                else if (opponent.attack.type == Attack.Type.Power) {
                    prefs[AIAction.AttackFast] *= 0.1f;
                    prefs[AIAction.AttackCarefulFast] *= 6;
                    prefs[AIAction.AttackCarefulPower] *= 6;
                }
                else if (opponent.attack.type == Attack.Type.Fast) {
                    prefs[AIAction.AttackPower] *= 8;
                    prefs[AIAction.AttackCarefulFast] *= 0.25f;
                    prefs[AIAction.AttackCarefulPower] *= 0.25f;
                }
            }
            else {
                // The threshold is 6 plus an integer roll of 4..14, so 10 to 20; difficulty 15
                // passes on rolls 4..8, 5 of 11.
                if (difficulty > 6 + UnityEngine.Random.Range(4, 15)) {
                    if (opponent.attack.type == Attack.Type.CarefulFast) {
                        prefs[AIAction.AttackPower] *= 0.25f;
                        prefs[AIAction.AttackCarefulPower] *= 3;
                        prefs[AIAction.AttackFast] *= 3;
                    }
                    else if (opponent.attack.type == Attack.Type.CarefulPower) {
                        prefs[AIAction.AttackPower] *= 0.3f;
                        prefs[AIAction.AttackCarefulFast] *= 0.3f;
                        prefs[AIAction.AttackFast] *= 5;
                    }
                    else if (opponent.attack.type == Attack.Type.Power) {
                        prefs[AIAction.AttackFast] *= 0.2f;
                        prefs[AIAction.AttackCarefulFast] *= 3;
                        prefs[AIAction.AttackCarefulPower] *= 3;
                    }
                    else if (opponent.attack.type == Attack.Type.Fast) {
                        prefs[AIAction.AttackPower] *= 4;
                        prefs[AIAction.AttackCarefulFast] *= .5f;
                        prefs[AIAction.AttackCarefulPower] *= .5f;
                    }
                }
            }
        }




        // While the AI is broken, guarding is favoured at long range, 4.5 or more, discouraged up
        // close (below 2.7 ×0.1), and heavy attacks are toned down.
        if (warrior.IsBroken) {
            if (range >= rangePower[1]) {
                prefs[AIAction.Guard] *= 2;
            }
            else if (range >= rangeCarefulFast[1]) {
                prefs[AIAction.Guard] *= .5f;
            }
            else {
                prefs[AIAction.Guard] *= .1f;
            }

            prefs[AIAction.AttackPower] *= .25f;
            prefs[AIAction.AttackFast] *= .75f;
        }
        // Weak AIs ease off when ahead, idling twenty times as much.
        if (difficulty <= 5) {
            if (warrior.IsWinning) {
                prefs[AIAction.Idle] *= 20;
            }
        }

        // At difficulty 0 a broken player makes the AI guard far more.
        if (difficulty == 0) {
            if (opponent.IsBroken) {
                prefs[AIAction.Guard] *= 10;
            }
        }
        // A losing AI facing a raised guard beyond careful reach waits rather than walking in,
        // except in Arena-Hill and, from difficulty 9, while the player is attacking.
        if (warrior.IsLosing && opponent.IsGuardUp && range > rangeCarefulPower[1]) {
            if (SceneManager.GetActiveScene().name != "Arena-Hill") {
                if (difficulty < 9 || opponent.state != Warrior.State.Attacking) {
                    prefs[AIAction.Idle] *= 20;
                }
            }
        }
        // Strong AIs press a lead: they wait at long range and otherwise favour fast attacks, and
        // in both cases favour power attacks sixfold and guard less.
        if (difficulty > 7) {
            if (warrior.IsWinning) {
                if (range >= rangePower[1]) {
                    prefs[AIAction.Idle] *= 20;
                }
                else {
                    prefs[AIAction.AttackFast] *= 4;
                    prefs[AIAction.Guard] *= .5f;
                }
                prefs[AIAction.Guard] *= .25f;
                prefs[AIAction.AttackPower] *= 6;
            }
        }

        // Above difficulty 9 a broken player is attacked rather than waited out.
        if (difficulty > 9) {
            if (opponent.IsBroken) {
                prefs[AIAction.Guard] *= .25f;
                prefs[AIAction.AttackPower] *= 2;
                prefs[AIAction.AttackFast] *= 1.5f;
                prefs[AIAction.Idle] *= .5f;
                prefs[AIAction.Bash] *= .25f;
            }
        }
        // An idle player behind a raised guard makes fast attacks twice as likely at every
        // difficulty.
        if (opponent.IsGuardUp && opponent.state == Warrior.State.Idle) {
            prefs[AIAction.AttackFast] *= 2;
        }

        // Above difficulty 4, a stamina lead of more than 0.2 over the player reduces guarding and
        // idling, and a deficit of more than 0.2 increases them.
        if (difficulty > 4) {
            if (warrior.combatData.stamina > opponent.combatData.stamina + .2f) {
                prefs[AIAction.Guard] *= .5f;
                prefs[AIAction.Idle] *= .75f;
            }
            else if (warrior.combatData.stamina < opponent.combatData.stamina - .2f) {
                prefs[AIAction.Guard] *= 2;
                prefs[AIAction.Idle] *= 1.2f;
            }
        }

        // Above difficulty 10, low defence makes careful attacks a little less attractive.
        if (difficulty > 10 && warrior.IsDefenseLow) {
            prefs[AIAction.AttackCarefulFast] *= .75f;
            prefs[AIAction.AttackCarefulPower] *= .75f;
        }

        // Personality perks come last, so they act on the fully adjusted weights.
        if (warrior.IsWinning && warrior.characterData.perks.Contains("no_mercy")) {
            prefs[AIAction.AttackPower] *= 4;
            prefs[AIAction.AttackFast] *= 3;
            prefs[AIAction.AttackCarefulPower] *= 2;
        }

        // action still holds the previous decision here, since Update assigns the result only
        // after this method returns; consistent_to_a_fault repeats the last attack five times as
        // readily.
        if (action != AIAction.Idle && action != AIAction.Guard && warrior.characterData.perks.Contains("consistent_to_a_fault")) {
            prefs[action] *= 5;
        }

        // impulsive cuts idling to a tenth for the first 15 seconds of combat.
        if (Combat.Instance.combatTime < 15 && warrior.characterData.perks.Contains("impulsive")) {
            prefs[AIAction.Idle] *= .1f;
        }

        // organized squares every weight, Idle included, so the leading choice pulls further
        // ahead: weights 40 and 20 become 1600 and 400.
        if (warrior.characterData.perks.Contains("organized")) {
            prefs[AIAction.AttackCarefulFast] *= prefs[AIAction.AttackCarefulFast];
            prefs[AIAction.AttackCarefulPower] *= prefs[AIAction.AttackCarefulPower];
            prefs[AIAction.AttackFast] *= prefs[AIAction.AttackFast];
            prefs[AIAction.AttackPower] *= prefs[AIAction.AttackPower];
            prefs[AIAction.Bash] *= prefs[AIAction.Bash];
            prefs[AIAction.Guard] *= prefs[AIAction.Guard];
            prefs[AIAction.Idle] *= prefs[AIAction.Idle];
        }

        // moody swings between restless and passive depending on randomActive.
        if (warrior.characterData.perks.Contains("moody")) {
            if (warrior.randomActive) {
                prefs[AIAction.Idle] *= .1f;
                prefs[AIAction.Guard] *= .2f;
            }
            else {
                prefs[AIAction.Idle] *= 4f;
                prefs[AIAction.Guard] *= 2f;
            }
        }

        // Weights are relative, so no normalisation is needed before the draw.
        return SelectRandomWeightedAction(prefs);
    }

    /// <summary>
    /// Distance between the two hitbox transforms, the true value before rangeError is added.
    /// </summary>
    private float GetRange() {
        return Vector3.Distance(warrior.hitBoxTransform.position, opponent.hitBoxTransform.position);
    }

    /// <summary>
    /// Offset of up to ±0.6 × (1 - d/30) × clamp(2 - 0.01 t, 0.5, 2), t being combatTime: at
    /// difficulty 0 and t 0 it spans ±1.2, at difficulty 15 and t 50 ±0.45, and from difficulty 25
    /// it is zero. The last factor shrinks as the fight runs on, reaching its floor of 0.5 at t
    /// 150.
    /// </summary>
    private float GetRangeError() {
        float rangeError = 0;
        if (difficulty < 25) {
            rangeError = ((UnityEngine.Random.value - .5f) * baseRangeError) * (1 - ((float)difficulty / maxDifficulty)) * Mathf.Clamp(2 - Combat.Instance.combatTime * .01f, .5f, 2);
        }
        return rangeError;
    }

    /// <summary>
    /// Draws from the fixed baseActionPreferences, without any situational scaling.
    /// </summary>
    private AIAction SelectRandomAction() {
        return SelectRandomWeightedAction(baseActionPreferences);
    }

    /// <summary>
    /// Picks an action with chance proportional to its weight, walking members in enum declaration
    /// order and adding up weights until the running total reaches the random value.
    /// </summary>
    private AIAction SelectRandomWeightedAction(Dictionary<AIAction, float> weights) {
        AIAction action = AIAction.Idle;

        float totalWeight = weights[AIAction.AttackCarefulFast] + weights[AIAction.AttackCarefulPower] + weights[AIAction.AttackFast] + weights[AIAction.AttackPower];
        totalWeight += weights[AIAction.Bash] + weights[AIAction.Guard] + weights[AIAction.Idle];

        // The float Random.Range starts at 1 rather than 0. E.g. with Idle 80, AttackFast 14 and
        // the rest 20, a value of 85 passes Idle's 80 and lands on AttackFast at 94.
        float randomValue = UnityEngine.Random.Range(1, totalWeight);
        float tracker = 0f;

        var actions = Enum.GetValues(typeof(AIAction));

        for (int i = 0; i < actions.Length; i++) {
            tracker += weights[(AIAction)actions.GetValue(i)];
            if (randomValue <= tracker) {
                action = (AIAction)actions.GetValue(i);
                break;
            }
        }

        // Idle is the fallback when no running total reaches the value.
        return action;
    }
}
