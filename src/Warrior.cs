/*
 * Drives one duel combatant and is driven by the opponent's hits. Input or AI queues moves through
 * SetAction, Guard and ReleaseGuard. Each frame of play, Update ticks perks and random phases,
 * sets the winning and losing flags, and ends finished clips. It then runs the queued action while
 * Idle, recovers stamina and defense, refreshes clip speeds and moves the CharacterController
 * relative to the opponent. StartAttack and EndAttack bracket the lethal window of the current
 * attack. The other warrior's TakeHit wears down shield and defense and picks a reaction. A hit
 * taken while broken goes to TakeDamage, which may end in Die and the ragdoll. Start must run
 * before Update, since it creates attack, resolves the opponent and calls Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A status-and-command view of a combatant that Warrior implements; in Warrior most flags are
/// derived from combatData and the current attack rather than stored.
/// </summary>
public interface IWarrior
{
    Transform transformPointer {
        get;
    }
    WeaponClass WeaponClass
    {
        get;
        set;
    }
    CharacterData characterData
    {
        get;
        set;
    }
    CombatData combatData
    {
        get;
        set;
    }

    Warrior.State state { get; }
    Attack attack { get; }
    bool IsBroken { get; }
    bool IsExhausted { get; }
    bool IsGuardUp { get; }
    bool IsLosing { get; }
    bool IsDefenseLow { get; }
    bool IsTired { get; }
    /// <summary>
    /// In Warrior this holds at most the three latest attack types, oldest first, kept by
    /// RegisterAttack.
    /// </summary>
    List<Attack.Type> lastAttacks { get; }
    /// <summary>
    /// Toggled on and off by Warrior's random activation timer whether or not the warrior has a
    /// random-interval perk.
    /// </summary>
    bool randomActive { get; }
    bool IsWinning { get; }

    void Heal(int amount);
    void Celebrate();
    void Salute();
    void QuickBlock();
}

public class Warrior : MonoBehaviour, IWarrior
{

    public delegate void AttackHandler(Attack.Type attack);
    public delegate void WarriorHandler(Warrior dead);
    /// <summary>
    /// Raised by TakeHit with the victim, the enemy's attack type, a result kind (Hit, Wound or
    /// Kill) and the damage left after defense.
    /// </summary>
    public delegate void TakeHitHandler(Warrior victim, Attack.Type attackType, CombatStatusDisplayText.ResultType result, float damage);
    /// <summary>
    /// Idle is the only state in which DoAction starts a queued move and in which voluntary advance
    /// or retreat is chosen. Salute, Attacking and Recoil return to Idle when their clip stops
    /// playing.
    /// </summary>
    public enum State
    {
        Idle,
        Salute,
        Attacking,
        Recoil,
        Celebrate
    }
    /// <summary>
    /// TakeHit chooses one of these from the damage that gets through. HandleMovement uses it to
    /// set how hard the warrior is pushed back, and SetAnimSpeed plays the block clip faster for
    /// QuickBlock.
    /// </summary>
    public enum RecoilType
    {
        QuickBlock,
        Block,
        Recoil,
        Stumble
    }
    /// <summary>
    /// SetAction queues one of these and DoAction consumes it; Idle and Guard have no case there,
    /// so queuing them only clears the slot.
    /// </summary>
    public enum Action
    {
        Idle,
        Bash,
        Guard,
        AttackFast,
        AttackCarefulFast,
        AttackPower,
        AttackCarefulPower,
    }

    //assets
    public float speed = 1.6f;

    //speed multipliers
    public float moveSpeedAdvance = 0.5f;
    /// <summary>
    /// Each multiplier is scaled by speedScale in HandleMovement; advance and attack values are
    /// added toward the opponent, retreat and recoil values are subtracted.
    /// </summary>
    public float moveSpeedRetreat = 0.4f;
    public float moveSpeedBash = 1f;
    public float moveSpeedBlock = 1f;
    public float moveSpeedQuickBlock = 0.1f;
    public float moveSpeedRecoil = 3f;
    public float moveSpeedStumble = 5f;
    public float moveSpeedAttackCFast = 0.1f;
    public float moveSpeedAttackCPower = 0.3f;
    public float moveSpeedAttackFast = 1.0f;
    public float moveSpeedAttackPower = 3.0f;
    /// <summary>
    /// Added like the other attack drifts, so its negative value makes a careful spear thrust drift
    /// slightly backward instead of forward.
    /// </summary>
    public float moveSpeedAttackCarefulSpear = -0.1f;
    public float moveSpeedAttackPowerSpear = 3.5f;

    //movement distance tolerances
    public float minMoveDistance = 1.8f;
    /// <summary>
    /// These are compared against the hitbox-to-hitbox distance minus 1. Below minMoveDistance the
    /// warrior is pushed back, and advancing needs more than minAdvanceDistance. Voluntary retreat
    /// and recoil push-back only happen below maxMoveDistance.
    /// </summary>
    public float minAdvanceDistance = 2.0f;
    public float maxMoveDistance = 10.0f;

    //animation snap points
    public float animFastSnap = 0.05f;
    /// <summary>
    /// Start times in seconds written into the clip's AnimationState right after Play or CrossFade,
    /// so the action begins past its opening frames.
    /// </summary>
    public float animPowerSnap = 0.1f;
    public float animCarefulFastSnap = 0.05f;
    public float animCarefulPowerSnap = 0.05f;
    public float animBashSnap = 0.1f;
    public float animQuickBlockSnap = 0.1f;
    public float animRecoilSnap = 0.35f;
    public float animStumbleSnap = 0.3f;

    /// <summary>
    /// Fractions of baseStamina. At or below 20% the warrior becomes exhausted and at or below 50%
    /// tired; with a base of 100 the thresholds are 20 and 50.
    /// </summary>
    public const float staminaExhaustLimit = 0.2f;
    public const float staminaTiredLimit = 0.5f;
    public const float staminaRecoveryLimit = 0.5f; //added to base stamina
    /// <summary>
    /// Per-second multipliers combined with Time.deltaTime in RecoverStamina and RecoverDefense.
    /// </summary>
    public const float staminaRecoveryRate = 1.6f;
    public const float defenseRecoveryRate = 0.4f;
    /// <summary>
    /// IsBroken compares defense against this value, adding shield defense while the guard counts;
    /// a total under 2 is broken.
    /// </summary>
    public const float brokenLimit = 2f;


    //game objects
    public Animation animator;
    public AnimationClip salute;
    public AnimationClip idleBattle;
    public AnimationClip attackFast;
    public AnimationClip attackCarefulFast;
    public AnimationClip attackPower;
    public AnimationClip bash;
    public AnimationClip guard;
    public AnimationClip recoil;
    public AnimationClip advance;
    public AnimationClip block;
    public AnimationClip retreat;
    public AnimationClip celebrate;
    public Renderer mainRenderer;
    public ParticleSystem hitParticles;
    private OutlineColorManager outline;
    private RagdollMaker ragdollMaker;
    private MeleeWeaponTrail weaponTrail;

    //equipment positions
    public Transform weaponPosHome;
    public Transform weaponPosCombat;
    public Transform shieldPos;
    public Transform beardPos;
    public Transform headGearPos;
    public Transform chestPos;
    public Transform rightHandPos;
    public Transform leftHandPos;


    //prefabs
    public GameObject ragdollPrefab;

    //gameobject lookups
    public GameObject ragdoll;
    /// <summary>
    /// The combat zones this warrior currently stands in, managed by AddZone and RemoveZone. Their
    /// speed factors multiply, their defense modifiers add, and any edge zone stops voluntary
    /// retreat.
    /// </summary>
    private List<CombatZone> zones;

    //fields
    public Transform transformPointer
    {
        get;private set;
    }

    //properties
    public CharacterData characterData
    {
        get;
        set;
    }
    public CombatData combatData
    {
        get;
        set;
    }
    public Weapon weapon;
    public Shield shield;
    public Collider hitBox;
    /// <summary>
    /// Length of the current active random phase, copied from the timer when randomActive turns on;
    /// Init starts it at 24.
    /// </summary>
    public float RandomPerkTime { get; private set; }
    public float RandomActivationTimeLeft { get; private set; }
    public bool randomActive { get; set; }
    /// <summary>
    /// Seconds the guard has counted as up without a break; it is zeroed on each frame it does not.
    /// IsBlockActive therefore reads true during the first 0.2 s of a guard, and also whenever the
    /// guard is down.
    /// </summary>
    private float blockTimer;

    public State state
    {
        get;
        set;
    }

    private bool isGuardUp
    {
        get;
        set;
    }
    public bool IsGuardUp
    {
        // The stored guard flag is ignored while a Fast or Power attack is in progress, which
        // leaves those attacks open. Careful attacks and bashes keep the guard.
        get { return isGuardUp && (state != State.Attacking || (attack.type != Attack.Type.Fast && attack.type != Attack.Type.Power)); }
        set { isGuardUp = value; }
    }
    public bool IsAlive
    {
        // Without characterData the warrior reads as alive and writes are dropped.
        get { if (characterData != null) { return characterData.isAlive; } return true; }
        set { if (characterData != null) { characterData.isAlive = value; } }
    }
    public bool IsTired
    {
        get;set;
    }
    public bool IsExhausted
    {
        get;set;
    }
    public bool IsDefenseLow
    {
        // Threshold of 10 on total defense, with the shield's current defense added only while the
        // guard counts. For example, defense 6 and shield 5 give 11, which is not low while
        // guarding but is low with the guard down.
        get { if (IsGuardUp) { return combatData.defense + combatData.shieldDefense < 10; } else { return combatData.defense < 10; } }
        set { }

    }
    public bool IsBroken
    {
        // TakeHit uses this to decide when a hit becomes a wound. For example, defense 1 and
        // shield 0.5 total 1.5, which is broken even while guarding.
        get { if (IsGuardUp) { return combatData.defense + combatData.shieldDefense < brokenLimit; } else { return combatData.defense < brokenLimit; } }
        set { }
    }
    public bool IsWinning
    {
        get;set;
    }
    public bool IsLosing
    {
        get;set;
    }
    public WeaponClass WeaponClass
    { 
        // Falls back to Undefined when no weapon has been equipped.
        get { if(weapon) { return weapon.weaponClass; } return global::WeaponClass.Undefined; }
        set { }
    }
    public Attack attack
    {
        get;
        set;
    }

    public bool IsBlockActive
    {
        get
        {
            return blockTimer < blockActiveTime;
        }
    }

    /// <summary>
    /// Static, so every warrior shares the same 0.2 s block window.
    /// </summary>
    private static float blockActiveTime = 0.2f;

    /// <summary>
    /// Seconds since DoAction last started a move, and also reset when an attack blends back to
    /// idle. HandleMovement advances it and SetAction reads it to refuse inputs that arrive too
    /// soon.
    /// </summary>
    private float actionTimer;
    private const float actionQueueLimit = 0.2f;
    private const float actionQueueLimitPowerAttack = 0.5f;
    private Action nextAction;
    /// <summary>
    /// The opponent, looked up through Combat.Instance in Start and again in HandleMovement while
    /// it is unset.
    /// </summary>
    private Warrior other;
    public Transform hitBoxTransform { get; private set; }
    private CharacterController characterController;
    /// <summary>
    /// Cached by HandleMovement each frame and read by DoRetreat's per-scene rule.
    /// </summary>
    private float distance;
    /// <summary>
    /// Set by the four reaction methods and read by HandleMovement and SetAnimSpeed.
    /// </summary>
    private RecoilType recoilType;

    public List<Attack.Type> lastAttacks { get; set; }

    public event System.Action OnWound;
    public event WarriorHandler OnWarriorDeath;
    /// <summary>
    /// Static, so a subscriber hears Init from every warrior, not just one instance.
    /// </summary>
    public static event WarriorHandler OnWarriorInit;
    public event AttackHandler OnStartAttack;
    public event TakeHitHandler OnTakeHit;
    /// <summary>
    /// Raised with true when UseStamina crosses into exhaustion and with false when RecoverStamina
    /// climbs back out.
    /// </summary>
    public event System.Action<bool> OnWarriorExhaust;

    private void Awake()
    {
        // Created in Awake rather than Start so that AddZone and RemoveZone work even if called
        // before Start.
        zones = new List<CombatZone>();
    }

    // Use this for initialization
    void Start()
    {
        if (animator == null)
        {
            animator = GetComponent<Animation>();
        }

        transformPointer = transform;

        if (!other)
        {
            // The opponent has to be known before Init, which passes it to each perk's
            // InitForCombat and Update.
            other = Combat.Instance.GetOther(this);
        }

        characterController = GetComponent<CharacterController>();

        if (characterController.attachedRigidbody != null)
        {
            characterController.attachedRigidbody.useGravity = true;
        }

        // attack must exist before Init and before Update reads attack.type or hasHit.
        attack = new Attack();

        // The ragdoll is built now and kept inactive, so Die only has to activate it.
        MakeRagdoll();

        animator.AddClip(salute, "salute");
        // Clips are registered under their own names, which is how Play, CrossFade and
        // SetAnimSpeed's name comparisons find them later.
        animator.AddClip(idleBattle, idleBattle.name);
        animator.AddClip(attackFast, attackFast.name);
        animator.AddClip(attackCarefulFast, attackCarefulFast.name);
        animator.AddClip(attackPower, attackPower.name);
        animator.AddClip(bash, bash.name);
        animator.AddClip(guard, guard.name);
        animator.AddClip(recoil, recoil.name);
        animator.AddClip(advance, advance.name);
        animator.AddClip(block, block.name);
        animator.AddClip(retreat, retreat.name);

        // Without its own clip, the celebration reuses the salute animation.
        if (!celebrate)
        {
            celebrate = salute;
        }

        animator.AddClip(celebrate, celebrate.name);

        // Init resets the exhausted flag, and SetAnimSpeed reads it, so Init must come first.
        Init();
        SetAnimSpeed();

        if (mainRenderer == null)
        {
            mainRenderer = GetComponent<Renderer>();
        }
        if (mainRenderer == null && Debug.isDebugBuild)
        {
            Debug.LogWarning("No main renderer assigned!");
        }

        outline = GetComponent<OutlineColorManager>();
        // Cached because HandleMovement measures distance between the two hitboxes every frame.
        hitBoxTransform = hitBox.transform;
    }


    public void AddZone(CombatZone zone)
    { 
        // Duplicates are ignored, so a zone counts only once toward speed and defense.
        if(!zones.Contains(zone))
        {
            if (GameVersion.ShouldDebug()) { Debug.Log("Added zone " + zone.gameObject.name + " to " + characterData.name); }
            zones.Add(zone);
        }
    }

    public void RemoveZone(CombatZone zone)
    {
        if (zones.Contains(zone))
        {
            if (GameVersion.ShouldDebug()) { Debug.Log("Remove zone " + zone.gameObject.name + " from " + characterData.name); }
            zones.Remove(zone);
        }
    }

    /// <summary>
    /// Multiplies the zone speeds, giving 1 with no zones; zones of 0.5 and 0.8 give 0.4.
    /// </summary>
    private float GetZoneSpeedModifier()
    {
        float value = 1;

        for(int i = 0; i < zones.Count; i++)
        {
            value *= zones[i].MoveSpeed;
        }

        return value;
    }

    /// <summary>
    /// Sums the zone modifiers, giving 0 with no zones; TakeHit adds the result to defense before
    /// subtracting it from damage.
    /// </summary>
    private float GetZoneDefenseModifier()
    {
        float value = 0;

        for (int i = 0; i < zones.Count; i++)
        {
            value += zones[i].DefenseModifier;
        }

        return value;
    }

    private bool IsAtEdge()
    {
        for (int i = 0; i < zones.Count; i++)
        {
            if (zones[i].IsEdge)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Recomputed every frame of play, because stamina and recoil type change. For example, speed
    /// 1.6, combatData.speed 1 and tired gives 1.36, and the bash clip then plays at 1.36 × 0.67 ≈
    /// 0.91. Exhausted takes priority over tired.
    /// </summary>
    private void SetAnimSpeed()
    {
        float finalspeed = speed * combatData.speed;

        if (IsExhausted)
        {
            finalspeed = finalspeed * 0.7f;
        }
        else if (IsTired)
        {
            finalspeed = finalspeed * 0.85f;
        }

        foreach (AnimationState s in animator)
        {
            // The block clip runs 35% faster only while the current reaction is a QuickBlock, and
            // at base speed for a normal Block.
            if (s.name == block.name && recoilType == RecoilType.QuickBlock)
            {
                s.speed = finalspeed * 1.35f;
            }
            else if (s.name == celebrate.name)
            {
                s.speed = finalspeed * 0.6f;
            }
            else if (s.name == attackCarefulFast.name)
            {
                s.speed = finalspeed * 1f;
            }
            else if (s.name == bash.name)
            {
                s.speed = finalspeed * 0.67f;
            }
            else if (s.name == attackPower.name)
            {
                s.speed = finalspeed * 0.9f;
            }
            else
            {
                s.speed = finalspeed;
            }
        }
    }

    /// <summary>
    /// Resets the per-fight state and recomputes combatData, then gives each non-null perk
    /// InitForCombat followed by one Update with the opponent. The first random phase switches on 1
    /// to 10 s in.
    /// </summary>
    public void Init()
    {
        IsAlive = true;
        IsExhausted = false;
        lastAttacks = new List<Attack.Type>();

        combatData.Init();

        for (int i = 0; i < combatData.perks.Count; i++)
        {
            if(combatData.perks[i] != null)
            {
                combatData.perks[i].InitForCombat(this, other);
                combatData.perks[i].Update(this, other);
            }
        }

        RandomActivationTimeLeft = Random.Range(1f, 10f);
        RandomPerkTime = 24;
        randomActive = false;


        if (OnWarriorInit != null)
        {
            OnWarriorInit(this);
        }
    }

    /// <summary>
    /// Holds at most one item per slot, filled by SetEquipment.
    /// </summary>
    private Dictionary<Equipment.Slot, Equipment> equippedEquipment = new Dictionary<Equipment.Slot, Equipment>();

    /// <summary>
    /// Instantiates each selected id through CharacterFactory. When two items share a slot, the one
    /// with the higher priority wins and a tie keeps the earlier one. A losing newcomer is
    /// destroyed, while a replaced item is destroyed and its id dropped from the selection after
    /// the loop, so the list is not shrunk while it is being walked. A default sword and shield are
    /// added if no weapon or shield was produced.
    /// </summary>
    public void InitEquipment(bool isHome)
    {
        List<string> removeEquipment = new List<string>();

        for (int i = 0; i < characterData.selectedEquipment.Count; i++)
        {
            GameObject go = CharacterFactory.GetEquipment(characterData.selectedEquipment[i], true, characterData.gender == Gender.Female);
            Equipment e = null;
            if (go)
            {
                e = go.GetComponent<Equipment>();
            }

            if (e)
            {
                if (GetEquipment(e.slot) != null)
                {
                    if (e.priority > GetEquipment(e.slot).priority)
                    {
                        Equipment oldEquipment = SetEquipment(e, isHome);

                        if (oldEquipment != null)
                        {
                            removeEquipment.Add(oldEquipment.id);
                            Destroy(oldEquipment.gameObject);
                        }
                    }
                    else
                    {
                        Destroy(go);
                    }
                }
                else
                {
                    SetEquipment(e, isHome);
                }
            }
        }

        // Removal is deferred to here because removing during the loop above would shift the
        // indices still being read.
        for (int i = 0; i < removeEquipment.Count; i++)
        {
            characterData.selectedEquipment.Remove(removeEquipment[i]);
        }

        if (weapon != null)
        {
            weaponTrail = weapon.GetComponent<MeleeWeaponTrail>();
        }
        else
        {
            string defaultWeapon = "basicsword";

            // The default id is added to both the owned and the selected lists, so it is already
            // present on the next call and not added again.
            if (!characterData.equipment.Contains(defaultWeapon))
            {
                characterData.equipment.Add(defaultWeapon);
            }
            if (!characterData.selectedEquipment.Contains(defaultWeapon))
            {
                characterData.selectedEquipment.Add(defaultWeapon);
            }

            GameObject go = CharacterFactory.GetEquipment(defaultWeapon, true, characterData.gender == Gender.Female);
            if (go)
            {
                Equipment e = go.GetComponent<Equipment>();
                if (e)
                {
                    SetEquipment(e, isHome);
                }
            }
        }

        if (shield == null)
        {
            string defaultShield = "basicshield";

            if (!characterData.equipment.Contains(defaultShield))
            {
                characterData.equipment.Add(defaultShield);
            }
            if (!characterData.selectedEquipment.Contains(defaultShield))
            {
                characterData.selectedEquipment.Add(defaultShield);
            }

            GameObject go = CharacterFactory.GetEquipment(defaultShield, true, characterData.gender == Gender.Female);
            if (go)
            {
                Equipment e = go.GetComponent<Equipment>();
                if (e)
                {
                    SetEquipment(e, isHome);
                }
            }
        }

        // Called after all slots are final, so perks come from the equipment that was actually
        // kept.
        characterData.SetEquipmentPerks();
    }
    
    // Update is called once per frame
    void Update()
    {
        if (Game.IsPaused) { return; }

        // Nothing below can run without a Combat instance and combat data.
        if (!Combat.Instance || combatData == null) { return; }

        if (Combat.state == Gamestate.Intro)
        {
            // SimpleMove applies gravity by itself, so a zero speed lets the warrior settle to the
            // ground during the intro.
            characterController.SimpleMove(Vector3.zero);
        }

        if (Combat.state == Gamestate.Play)
        {


            UpdateRandomActivation();

            // The early perk counts as active during the first 15 seconds of combat time. The
            // deactivate sound plays once, on the frame the perk turns off.
            if (Combat.Instance.combatTime < 15 && combatData.HasEarlyTimePerk())
            {
                earlyPerkActive = true;
            }
            else
            {
                if (earlyPerkActive)
                {
                    earlyPerkActive = false;
                    SoundManager.PlaySound(SoundManager.SoundEffect.Deactivate);
                }
            }

            if (combatData.perks != null)
            {
                for (int i = 0; i < combatData.perks.Count; i++)
                {
                    if (combatData.perks[i] != null)
                    {
                        combatData.perks[i].Update(this, other);
                    }
                }
            }
            if (other)
            {
                // The difference between each side's defense as a fraction of its base. For
                // example, 8/10 against 4/10 gives 0.4, so this warrior is winning while the
                // other, computing −0.4, is losing; within ±0.25 neither flag is set.
                float defenseModifier = (combatData.defense / combatData.baseDefense) - (other.combatData.defense / other.combatData.baseDefense);
                
                if (defenseModifier > 0.25f)
                {
                    IsWinning = true;
                }
                else IsWinning = false;
                if (defenseModifier < -0.25f)
                {
                    IsLosing = true;
                }
                else IsLosing = false;
            }

            // Once no clip is playing, Salute, Attacking and Recoil fall back to Idle, while
            // Celebrate stays as it is.
            if (!animator.isPlaying)
            {
                if (state == State.Salute || state == State.Attacking || state == State.Recoil)
                {
                    Idle();
                }
            }
            else if ((state == State.Attacking &&
                (!IsExhausted && attack != null && attack.type != Attack.Type.Bash && !attack.isLethal))
                || attack.hasHit)
            {
                AnimationState animState = GetAttackAnimationState(attack.type);

                if (animState != null)
                {
                    float attackTime = animState.time;
                    float attackLength = animState.length;

                    // Seconds before the clip end at which control returns to idle: mace 0.1,
                    // spear 0.15, knife 0.4, and 0.25 otherwise. A 1.0 s spear clip therefore
                    // returns at 0.85 s. The weapon must be set here.
                    float blendTime = 0.25f;

                    if (weapon.weaponClass == WeaponClass.Spear)
                    {
                        blendTime = 0.15f;
                    }

                    if (weapon.weaponClass == WeaponClass.Mace)
                    {
                        blendTime = 0.1f;
                    }
                    else
                    if (weapon.weaponClass == WeaponClass.Knife)
                    {
                        blendTime = 0.4f;
                    }

                    if (attackTime > attackLength - blendTime)
                    {
                        // Zeroing the timer makes SetAction's queue limits count from this early
                        // return to idle.
                        actionTimer = 0;
                        Idle();
                    }
                } else
                {
                    // Attack types without a clip here, such as Special, go straight back to idle.
                    Idle();
                }
            }
                        
            if (state == State.Idle)
            {
                // Any queued action starts only once the warrior is Idle, so moves queued during
                // an attack wait for it to finish.
                DoAction();
            }

            RecoverStamina();
            RecoverDefense();

            SetAnimSpeed();

            // Uses the guard as it counts this frame, so starting a Fast or Power attack also
            // restarts the block window.
            if (IsGuardUp)
            {
                blockTimer += Time.deltaTime;
            }
            else
            {
                blockTimer = 0;
            }

            // Runs after this frame's state changes, so attack drift and recoil push-back use the
            // state that was just chosen.
            HandleMovement();
        }
        else if (Combat.state == Gamestate.Intro)
        {
            if(animator){
                animator.Play(salute.name);
            }
        }
        else if (Combat.state == Gamestate.Over)
        {
            // Outside play and intro, any weapon and shield pulsing started by stamina, defense or
            // perk effects is stopped.
            if (shield)
            {
                Equipment e = shield.GetComponent<Equipment>();
                if (e)
                {
                    e.StopPulsate();
                }
            }
            if (weapon)
            {
                Equipment e = weapon.GetComponent<Equipment>();
                if (e)
                {
                    e.StopPulsate();
                }
                weapon.StopPulsate();
                weapon.StopPulsateBackground();
            }
        }
        else
        {
            if (shield)
            {
                Equipment e = shield.GetComponent<Equipment>();
                if (e)
                {
                    e.StopPulsate();
                }
            }

            if (weapon)
            {
                Equipment e = weapon.GetComponent<Equipment>();
                if (e)
                {
                    e.StopPulsate();
                }
                weapon.StopPulsate();
                weapon.StopPulsateBackground();
            }
        }
    }

    /// <summary>
    /// Maps an attack type to its playing clip state, or returns null for types without a clip such
    /// as Special.
    /// </summary>
    private AnimationState GetAttackAnimationState(Attack.Type attackType)
    {
        string clipName = null;
        switch (attackType)
        {
            case Attack.Type.Bash:
                clipName = bash.name;
                break;
            case Attack.Type.CarefulFast:
                clipName = attackCarefulFast.name;
                break;
            case Attack.Type.Fast:
                clipName = attackFast.name;
                break;
            case Attack.Type.Power:
                clipName = attackPower.name;
                break;
        }

        if(clipName == null)
        {
            return null;
        }

        return animator[clipName];
    }

    /// <summary>
    /// Alternates between inactive phases of 4 to 26 s and active phases of 4 to 10 s on a single
    /// countdown. The sound and weapon pulse appear only with the random-interval perk, but the
    /// flag toggles for everyone, and DoRetreat and DoAdvance read it together with specific perk
    /// ids.
    /// </summary>
    private void UpdateRandomActivation()
    {
        RandomActivationTimeLeft -= Time.deltaTime;

        if(randomActive)
        {
            if (RandomActivationTimeLeft < 0)
            {
                randomActive = false;
                RandomActivationTimeLeft = Random.Range(4f, 26f);

                if(combatData.hasRandomIntervalPerk)
                {
                    SoundManager.PlaySound(SoundManager.SoundEffect.Deactivate);

                    weapon.StopPulsate();

                }
            }
        }
        else
        {
            if (RandomActivationTimeLeft < 0)
            {
                randomActive = true;
                RandomActivationTimeLeft = Random.Range(4f, 10f);
                RandomPerkTime = RandomActivationTimeLeft;

                if (combatData.hasRandomIntervalPerk)
                {
                    SoundManager.PlaySound(SoundManager.SoundEffect.Activate);

                    weapon.PulsateForeground(5, Color.yellow, Color.black);
                }
            }
        }
    }


    /// <summary>
    /// Builds a signed speed along the flattened facing, where positive moves toward the opponent
    /// and negative away. It adds forced backing-off when too close, voluntary retreat or advance
    /// while Idle and unguarded, forward drift during attacks, and recoil push-back. It then adds
    /// gravity and moves the controller.
    /// </summary>
    void HandleMovement()
    {
        if (Combat.state == Gamestate.Play)
        {
            if (!other)
            {
                other = Combat.Instance.GetOther(this);
            }

            if (!other)
            {
                return;
            }

            // Facing the opponent every frame makes forward always point at them, so the sign of
            // dirModifier alone sets approach or retreat.
            transformPointer.LookAt(other.transformPointer.position, Vector3.up);
            Vector3 forward = transformPointer.forward;
            // Drops the vertical part so the warrior moves along the ground; the vector is not
            // renormalized.
            forward.y = 0;

            float speedScale = combatData.speed * GetZoneSpeedModifier();
            
            actionTimer += Time.deltaTime;

            // The 1 unit subtracted stands for body size, so the thresholds measure the gap
            // between the two hitboxes rather than the distance between their centres.
            distance = (Vector3.Distance(hitBoxTransform.position, other.hitBoxTransform.position) - 1);

            float dirModifier = 0;
            
            //under minimum distance
            if (distance < minMoveDistance)
            {
                // This unscaled −1 stacks with the terms below, so even an attacking warrior is
                // nudged back when inside minMoveDistance.
                dirModifier -= 1;
            }

            // Voluntary retreat needs Idle, no guard and range under maxMoveDistance, and
            // DoRetreat is only asked when those already hold.
            if (state == State.Idle && !IsGuardUp && distance < maxMoveDistance && DoRetreat())
            {
                animator.CrossFade(retreat.name, 0.25f);
                dirModifier -= moveSpeedRetreat * speedScale;
            }
            else if (distance > minMoveDistance)
            {
                if (state == State.Idle && !IsGuardUp && distance > minAdvanceDistance && DoAdvance())
                {
                    dirModifier += moveSpeedAdvance * speedScale;
                    animator.CrossFade(advance.name, 0.25f);
                }
                else if (state == State.Attacking && attack.type == Attack.Type.Fast)
                {
                    dirModifier += moveSpeedAttackFast * speedScale; //move slightly towards enemy
                }
                else if (state == State.Attacking && attack.type == Attack.Type.Power)
                {
                    dirModifier += moveSpeedAttackPower * speedScale; //move slightly towards enemy
                }
                else if (state == State.Attacking && attack.type == Attack.Type.Bash)
                {
                    dirModifier += moveSpeedBash * speedScale; //move slightly towards enemy
                }
                else if (state == State.Attacking && attack.type == Attack.Type.CarefulFast && weapon.weaponClass == WeaponClass.Spear)
                {
                    dirModifier += moveSpeedAttackCarefulSpear * speedScale;
                }
            }
            else
            {
                // Reached at or under minMoveDistance when no retreat was chosen. At scale 1 this
                // adds −0.8, so with the −1 above a warrior that is too close moves at −1.8; near
                // an edge the −0.8 becomes −0.4.
                if (IsAtEdge())
                {
                    //slow down if close to edge
                    speedScale *= 0.5f;
                }

                dirModifier += -1 * moveSpeedRetreat * 2 * speedScale;

                if (state == State.Idle)
                {
                    animator.CrossFade(retreat.name, 0.25f);
                }
            }
            
            // The facing's world x component adds at most ±0.25 to a positive scale; for example
            // scale 1 with x 0.6 becomes 1.25. Since the earlier terms are already summed, this
            // changes only the recoil push-back below.
            if (speedScale > 0)
            {
                speedScale += Mathf.Clamp(speedScale * transformPointer.forward.x, -0.25f, 0.25f);
            }

            // Push-back strength follows the reaction: Stumble 5, Recoil 3, Block 1, QuickBlock
            // 0.1, each times speedScale and halved near an edge.
            if (distance < maxMoveDistance && state == State.Recoil)
            {
                if (IsAtEdge())
                {
                    //slow down if close to edge
                    speedScale *= 0.5f;
                }

                if (recoilType == RecoilType.Recoil)
                {
                    dirModifier -= moveSpeedRecoil * speedScale;
                }
                else if (recoilType == RecoilType.Block)
                {
                    dirModifier -= moveSpeedBlock * speedScale;
                }
                else if (recoilType == RecoilType.QuickBlock)
                {
                    dirModifier -= moveSpeedQuickBlock * speedScale;
                }
                else if (recoilType == RecoilType.Stumble)
                {
                    dirModifier -= moveSpeedStumble * speedScale;
                }
            }

            Vector3 velocity = forward * dirModifier;
            // Gravity is added every frame. When the controller is already falling, its downward
            // speed is added again, so the fall accelerates.
            velocity += Physics.gravity;

            if (characterController.velocity.y < 0)
            {
                velocity.y += characterController.velocity.y;
            }

            // In the air, any upward component is replaced by plain gravity and the controller's
            // own upward speed is cancelled, which keeps the warrior from rising.
            if (!characterController.isGrounded)
            {
                if (velocity.y > 0)
                {
                    velocity.y = Physics.gravity.y;
                }
                if (characterController.velocity.y > 0)
                {
                    velocity -= Vector3.up * characterController.velocity.y;
                }
            }

            // With no horizontal intent Move is not called at all, so gravity is also skipped on
            // that frame.
            if (Mathf.Abs(dirModifier) > float.Epsilon)
            {
                characterController.Move(velocity * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// The checks run in order and the first match decides. Edge zones, the Darkness clan and the
    /// foreign-platform location never retreat. In the Arena-Hills scene retreat stops beyond 2.5.
    /// During an active random phase, mania refuses retreat and inwardness forces it. Otherwise the
    /// warrior retreats only when losing or exhausted.
    /// </summary>
    private bool DoRetreat()
    {
        if (IsAtEdge())
        {
            return false;
        }

        if (characterData.clan == Clan.Darkness)
        {
            return false;
        }

        if (Combat.Instance != null && Combat.Instance.currentLocation != null && Combat.Instance.currentLocation.id == Adventure.Tag.CombatForeignPlatform)
        {
            return false;
        }

        if (SceneManager.GetActiveScene().name == "Arena-Hills")
        {
            if (distance > 2.5f)
            {
                return false;
            }
        }

        if (randomActive)
        {
            if (characterData.perks.Contains("bouts_of_mania"))
            {
                return false;
            }
            
            if (characterData.perks.Contains("bouts_of_inwardness"))
            {
                return true;
            }
        }

        if (IsLosing || IsExhausted)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The first match decides here as well. No patience always advances, and no mercy advances on
    /// a broken opponent. During an active random phase, mania advances and inwardness holds back.
    /// A warrior that is tired, or losing while broken, holds back. A broken warrior advances only
    /// against an opponent whose defense is also low.
    /// </summary>
    private bool DoAdvance()
    {
        if (characterData.perks.Contains("no_patience"))
        {
            return true;
        }

        if (other.IsBroken)
        {
            if (characterData.perks.Contains("no_mercy"))
            {
                return true;
            }
        }

        if (randomActive)
        {
            if (characterData.perks.Contains("bouts_of_mania"))
            {
                return true;
            }

            if (characterData.perks.Contains("bouts_of_inwardness"))
            {
                return false;
            }
        }

        if (IsTired || (IsLosing && IsBroken))
        {
            return false;
        }

        if (IsBroken && !other.IsDefenseLow)
        {
            return false;
        }

        return true;
    }

    public void Salute()
    {
        state = State.Salute;

        if (salute != null)
        {
            animator.Play(salute.name);
        } else
        {
            animator.Play(idleBattle.name);
        }
    }

    public void Celebrate()
    {
        state = State.Celebrate;

        // Invoke looks the method up by name, so renaming CelebrateDelayed requires changing this
        // string. The celebration starts 2 s later.
        Invoke("CelebrateDelayed", 2);
    }

    private void CelebrateDelayed()
    {
        if (celebrate)
        {
            // CrossFadeQueued waits for the current clip to finish before fading in.
            animator.CrossFadeQueued(celebrate.name);
        }
        else
        {
            animator.CrossFadeQueued(idleBattle.name);
        }
    }

    public void Idle()
    {
        state = State.Idle;

        // Reads the effective guard, so a guard held through an attack reappears in the guard pose
        // on return to idle.
        if (IsGuardUp)
        {
            animator.CrossFade(guard.name, 0.25f);
        }
        else
        {
            animator.CrossFade(idleBattle.name, 0.25f);
        }
    }

    /// <summary>
    /// While not Idle and within 0.5 s of the last action, a power attack is refused, and within
    /// 0.2 s every input is refused. For example, 0.3 s into an attack a fast attack is queued but
    /// a power attack is dropped. An accepted input replaces whatever was already queued.
    /// </summary>
    public void SetAction(Action nextAction)
    {
        bool canAttack = true;

        //check action queue limit
        if (state != State.Idle && actionTimer <= actionQueueLimitPowerAttack)
        {
            if (nextAction == Action.AttackPower || actionTimer <= actionQueueLimit)
            {
                canAttack = false;
            }
        }

        if (canAttack)
        {
            this.nextAction = nextAction;
        }

        //bash drops guard
        if (nextAction == Action.Bash)
        {
            IsGuardUp = false;
        }
    }

    private bool earlyPerkActive;

    /// <summary>
    /// Clears the queue after every call, so a move that could not start is discarded rather than
    /// retried. The timer restarts whenever a non-Idle action was queued, even if it did not start.
    /// </summary>
    private void DoAction()
    {
        switch (nextAction)
        {
            case Action.AttackFast:
                FastAttack();
                break;
            case Action.AttackPower:
                PowerAttack();
                break;
            case Action.Bash:
                ShieldBash();
                break;
            case Action.AttackCarefulFast:
                CarefulFastAttack();
                break;
        }

        if (nextAction != Action.Idle)
        {
            actionTimer = 0;
        }

        nextAction = Action.Idle;
    }

    /// <summary>
    /// Keeps a window of the three latest attacks, dropping the oldest; a fourth attack pushes out
    /// the first.
    /// </summary>
    private void RegisterAttack(Attack.Type attackType)
    {
        if(lastAttacks.Count >= 3)
        {
            lastAttacks.RemoveAt(0);
        }

        lastAttacks.Add(attackType);
    }

    public void CarefulFastAttack()
    {
        if (state == State.Idle && Combat.state == Gamestate.Play)
        {
            ShowWeaponTrail();

            RegisterAttack(Attack.Type.CarefulFast);

            // attack.Reset runs before OnStartAttack, so listeners see the new type.
            attack.Reset(Attack.Type.CarefulFast);

            if (OnStartAttack != null) { OnStartAttack(attack.type); }

            animator.Play(attackCarefulFast.name);
            animator[attackCarefulFast.name].time = animCarefulFastSnap;
            state = State.Attacking;
        }
    }

    public void FastAttack()
    {
        // With the guard up a fast attack becomes a careful one. That path also requires Idle,
        // which CarefulFastAttack checks itself.
        if (IsGuardUp)
        {
            CarefulFastAttack();
        }
        else if (state == State.Idle && Combat.state == Gamestate.Play)
        {
            ShowWeaponTrail();

            RegisterAttack(Attack.Type.Fast);

            attack.Reset(Attack.Type.Fast);

            if (OnStartAttack != null) { OnStartAttack(attack.type); }

            animator.Play(attackFast.name);
            animator[attackFast.name].time = animFastSnap;
            state = State.Attacking;
        }
    }

    public void PowerAttack()
    {
        // Unlike FastAttack, the guard is checked only after the Idle check, though both routes
        // end in CarefulFastAttack when guarding.
        if (state == State.Idle && Combat.state == Gamestate.Play)
        {
            if (IsGuardUp)
            {
                CarefulFastAttack();
            }
            else
            {
                ShowWeaponTrail();

                RegisterAttack(Attack.Type.Power);

                attack.Reset(Attack.Type.Power);

                if (OnStartAttack != null) { OnStartAttack(attack.type); }

                animator.Play(attackPower.name);
                animator[attackPower.name].time = animPowerSnap;
                state = State.Attacking;
            }
        }
    }

    public void ShieldBash()
    {
        if (state == State.Idle && Combat.state == Gamestate.Play)
        {
            // The bash shows no weapon trail, and attack.Reset follows Play here, which reverses
            // the order used by the other attacks.
            RegisterAttack(Attack.Type.Bash);

            animator.Play(bash.name);
            animator[bash.name].time = animBashSnap;
            state = State.Attacking;

            attack.Reset(Attack.Type.Bash);
            if (OnStartAttack != null) { OnStartAttack(attack.type); }
        }
    }

    /// <summary>
    /// The guard flag is set in any state, but the guard pose is only crossfaded while Idle; other
    /// states pick it up through Idle later.
    /// </summary>
    public void Guard()
    {
        if (state == State.Idle && Combat.state == Gamestate.Play)
        {
            state = State.Idle;
            animator.CrossFade(guard.name, 0.25f);
        }
        IsGuardUp = true;
    }

    public void ReleaseGuard()
    {
        if (state == State.Idle && Combat.state == Gamestate.Play)
        {
            animator.CrossFade(idleBattle.name, 0.25f);
        }
        IsGuardUp = false;
    }

    /// <summary>
    /// The four reactions share one pattern. Each ends its own lethal window, stops every clip,
    /// crossfades to a reaction clip from its snap point, enters Recoil and discards any queued
    /// action. HandleMovement then pushes the warrior back according to recoilType.
    /// </summary>
    public void QuickBlock()
    {
        attack.isLethal = false;
        animator.Stop();
        animator.CrossFade(block.name, 0.35f);
        animator[block.name].time = animQuickBlockSnap;
        state = State.Recoil;
        recoilType = RecoilType.QuickBlock;
        nextAction = Action.Idle;
    }

    /// <summary>
    /// Same clip and snap point as QuickBlock but a shorter fade, and a stronger push-back through
    /// RecoilType.Block.
    /// </summary>
    public void Block()
    {
        attack.isLethal = false;
        animator.Stop();
        animator.CrossFade(block.name, 0.25f);
        animator[block.name].time = animQuickBlockSnap;
        state = State.Recoil;
        recoilType = RecoilType.Block;
        nextAction = Action.Idle;
    }

    public void Recoil()
    {
        attack.isLethal = false;
        animator.Stop();
        animator.CrossFade(recoil.name, 0.25f);
        animator[recoil.name].time = animRecoilSnap;
        state = State.Recoil;
        recoilType = RecoilType.Recoil;
        nextAction = Action.Idle;
    }

    /// <summary>
    /// Reuses the recoil clip from a later snap point, and takes the strongest push-back in
    /// HandleMovement.
    /// </summary>
    public void Stumble()
    {
        attack.isLethal = false;
        animator.Stop();
        animator.CrossFade(recoil.name, 0.25f);
        animator[recoil.name].time = animStumbleSnap;
        state = State.Recoil;
        recoilType = RecoilType.Stumble;
        nextAction = Action.Idle;
    }

    /// <summary>
    /// Pays the attack's stamina cost and opens the lethal window that EndAttack closes. Bash and
    /// Special attacks make no swing sound.
    /// </summary>
    public void StartAttack()
    {
        UseStamina(attack.staminaCost);

        if (attack.type != Attack.Type.Bash && attack.type != Attack.Type.Special)
        {
            SoundManager.PlaySound(SoundManager.SoundEffect.Attack);
        }

        attack.isLethal = true;
    }

    /// <summary>
    /// The trail is shown only at quality level 2 or above.
    /// </summary>
    private void ShowWeaponTrail()
    {
        if(weaponTrail != null && (QualitySettings.GetQualityLevel() >= 2))
        {
            weaponTrail.Emit = true;
        }
    }

    private void StopWeaponTrail()
    {
        if (weaponTrail != null)
        {
            weaponTrail.Emit = false;
        }
    }

    /// <summary>
    /// Setting hasHit lets Update cut the clip short near its end even if the warrior is exhausted.
    /// </summary>
    public void EndAttack()
    {
        attack.isLethal = false;
        attack.hasHit = true;

        StopWeaponTrail();
    }

    /// <summary>
    /// Stamina is clamped at 0. For example, with base 100, stamina 55 minus a cost of 10 leaves
    /// 45, which is tired (≤50) but not exhausted (≤20). The exhaust event fires only on the
    /// transition.
    /// </summary>
    public void UseStamina(float amount)
    {
        combatData.stamina -= amount;

        if (combatData.stamina < 0) { combatData.stamina = 0; }

        if (!IsExhausted && combatData.stamina <= combatData.baseStamina * staminaExhaustLimit)
        {
            IsExhausted = true;
            if(OnWarriorExhaust != null)
            {
                OnWarriorExhaust(IsExhausted);
            }
        }
        if (!IsTired && combatData.stamina <= combatData.baseStamina * staminaTiredLimit)
        {
            IsTired= true;
        }
    }

    public void RecoverStamina()
    {
        // Stamina regenerates only while Idle or in Recoil. For example, a staminaRecovery of 5 ×
        // 1.6 gives 8 per second.
        if (state == State.Idle || state == State.Recoil)
        {
            combatData.stamina += Time.deltaTime * combatData.staminaRecovery * staminaRecoveryRate;
        }
        if (combatData.stamina > combatData.baseStamina) { combatData.stamina = combatData.baseStamina; }

        // Leaving a state needs stamina strictly above the same threshold that triggered it, so a
        // value exactly at 20% stays exhausted.
        if (IsExhausted && combatData.stamina > combatData.baseStamina * staminaExhaustLimit)
        {
            IsExhausted = false;
            if (OnWarriorExhaust != null)
            {
                OnWarriorExhaust(IsExhausted);
            }
        }

        // The weapon outline is refreshed every frame: a fast pulse when exhausted, a slow one
        // when tired, and none otherwise.
        if (weapon)
        {
            if (IsExhausted){
                weapon.GetComponent<Equipment>().PulsateOutline(24, Color.black, Color.white);
            }
            else if (IsTired){
                weapon.GetComponent<Equipment>().PulsateOutline(8, Color.black, Color.white);
            } else weapon.GetComponent<Equipment>().StopPulsate();
        }

        if (IsTired && combatData.stamina > combatData.baseStamina * staminaTiredLimit)
        {
            IsTired = false;
        }
    }

    /// <summary>
    /// Defense and shield defense each regain defenseRecoverySpeed × 0.4 per second, capped at
    /// their base. A value above base snaps back down to it.
    /// </summary>
    void RecoverDefense()
    {
        if (combatData.defense < combatData.baseDefense)
        {
            combatData.defense += combatData.defenseRecoverySpeed * Time.deltaTime * defenseRecoveryRate;
            if (combatData.defense > combatData.baseDefense) { combatData.defense = combatData.baseDefense; }
        }
        else combatData.defense = combatData.baseDefense;

        if (combatData.shieldDefense < combatData.baseShieldDefense)
        {
            combatData.shieldDefense += combatData.defenseRecoverySpeed * Time.deltaTime * defenseRecoveryRate;
            if (combatData.shieldDefense > combatData.baseShieldDefense) { combatData.shieldDefense = combatData.baseShieldDefense; }
        }
        else combatData.shieldDefense = combatData.baseShieldDefense;

        // The shield pulses red when broken and black when defense is low, and stops otherwise;
        // both checks depend on whether the guard counts.
        if (shield)
        {
            if (IsBroken) { shield.GetComponent<Equipment>().PulsateOutline(8, Color.red, Color.white); }
            else if (IsDefenseLow) { shield.GetComponent<Equipment>().PulsateOutline(8, Color.black, Color.white); }
            else shield.GetComponent<Equipment>().StopPulsate();
        }
    }

    public void TakeHit(Warrior enemy)
    {
        TakeHit(enemy, 0);
    }

    /// <summary>
    /// For example, enemy damage 10 plus attack damage 5 gives 15, halved to 7.5 when the enemy is
    /// tired. Penetration is 1 + 1.875 = 2.875. Defense 4 leaves 3.5, and a shield of 2 leaves 1.5.
    /// The shield drops to 0 and the 0.875 overflow comes off defense, leaving 3.125. Since 1.5 is
    /// under 3, the result is a Block.
    /// </summary>
    public void TakeHit(Warrior enemy, float dominationDifference)
    {
        // Recorded before defense is reduced, so a hit landing on an already broken warrior
        // wounds, while the hit that breaks a warrior does not.
        bool wasActuallyBroken = IsBroken;

        float dmg = enemy.combatData.damage + enemy.attack.damage + dominationDifference;
        if (enemy.IsExhausted) { dmg *= 0.25f; }
        else if (enemy.IsTired) { dmg *= 0.5f; }

        float shieldPenetration = 1.0f;
        // Computed from damage before defense is subtracted, so strong blows wear down defense
        // even when fully absorbed; the value runs from 1 to 13.
        shieldPenetration += Mathf.Clamp(dmg * 0.25f, 0, 12f);

        dmg -= Mathf.Max(0, combatData.defense + GetZoneDefenseModifier());

        if (IsGuardUp)
        {
            dmg -= Mathf.Max(0, combatData.shieldDefense);

            combatData.shieldDefense -= shieldPenetration;

            if (combatData.shieldDefense < 0)
            {
                shieldPenetration = -combatData.shieldDefense;
                combatData.shieldDefense = 0;
            } else shieldPenetration = 0;
        }

        combatData.defense -= shieldPenetration;

        if (combatData.defense < 0)
        {
            combatData.defense = 0;
        }

        if (hitParticles && dmg > 0) {
            // The count grows with the square of damage and is scaled by quality level, then
            // clamped to 10–120. For example, damage 5 gives (15)² × 0.03 = 6.75, which floors to
            // 6 and is raised to 10.
            int count = Mathf.FloorToInt((dmg + 10) * (dmg + 10) * 0.03f);
            if (QualitySettings.GetQualityLevel() == 0) {
                count /= 3;
            } else if (QualitySettings.GetQualityLevel() == 1) {
                count /= 2;
            } else if (QualitySettings.GetQualityLevel() == 3) {
                count *= 2;
            } else if (QualitySettings.GetQualityLevel() == 4) {
                count *= 3;
            } else if (QualitySettings.GetQualityLevel() >= 5) {
                count *= 5;
            }

            count = Mathf.Clamp(count, 10, 120);

            hitParticles.Emit(count);
        }

        // A plain Hit is reported only for a warrior who was not broken; a broken warrior's hit is
        // reported as Wound or Kill below.
        if(!wasActuallyBroken && OnTakeHit != null)
        {
            OnTakeHit(this, enemy.attack.type, CombatStatusDisplayText.ResultType.Hit, dmg);
        }

        // A bash never wounds, even a broken warrior; it only causes a block or a recoil.
        if (enemy.attack.type == Attack.Type.Bash)
        {
            if (dmg <= 0)
            {
                if (IsBroken) { SoundManager.PlaySound(SoundManager.SoundEffect.Break); }
                else SoundManager.PlaySound(SoundManager.SoundEffect.BangLow);

                Block();
            }
            else
            {
                if (IsBroken) { SoundManager.PlaySound(SoundManager.SoundEffect.Break); }
                else SoundManager.PlaySound(SoundManager.SoundEffect.BangMedium);


                Recoil();
            }
        }
        else if (wasActuallyBroken)
        {
            SoundManager.PlaySound(SoundManager.SoundEffect.Wound);

            // Kill is reported while health is still 0, because TakeDamage below drops it to −1
            // and that triggers Die.
            if (combatData.health == 0 && OnTakeHit != null)
            {
                OnTakeHit(this, enemy.attack.type, CombatStatusDisplayText.ResultType.Kill, dmg);
            }
            else if (OnTakeHit != null)
            {
                OnTakeHit(this, enemy.attack.type, CombatStatusDisplayText.ResultType.Wound, dmg);
            }

            TakeDamage();
        }
        else if (dmg <= 0) //doesn't hurt
        {
            // From here, damage after defense picks the reaction: 0 or less is QuickBlock, under 3
            // is Block, under 10 is Recoil, and anything higher is Stumble.
            if (!IsBroken) { SoundManager.PlaySound(SoundManager.SoundEffect.BangLow); }

            QuickBlock();
        }
        else if (dmg < 3)
        {
            if (!IsBroken) { SoundManager.PlaySound(SoundManager.SoundEffect.BangMedium); }

            Block();
        }
        else if (dmg < 10)
        {
            if (!IsBroken) { SoundManager.PlaySound(SoundManager.SoundEffect.BangHard); }

            Recoil();
        }
        else
        {
            if (!IsBroken) { SoundManager.PlaySound(SoundManager.SoundEffect.BangHard); }

            Stumble();
        }

        if (!wasActuallyBroken && IsBroken)
        {
            // SendMessage with DontRequireReceiver, so the shake is skipped without error if the
            // camera has no such method.
            Camera.main.SendMessage("Shake", 0.5f, SendMessageOptions.DontRequireReceiver);

            SoundManager.PlaySound(SoundManager.SoundEffect.Break);
        }
    }

    /// <summary>
    /// Health counts the wounds that can still be taken, so a wound at 0 kills. A surviving warrior
    /// is reset to defense 2, exactly brokenLimit, which is just not broken with the guard down,
    /// and then stumbles.
    /// </summary>
    public void TakeDamage()
    {
        combatData.health--;
        characterData.wounds += 1;
        if (combatData.health < 0)
        {
            Die();
        }
        else
        {
            combatData.defense = 2;
            outline.Pulse();
            if(Debug.isDebugBuild) { Debug.Log("Wounded!"); }  
            if (OnWound != null)
            {
                OnWound();
            }

            Stumble();
        }
    }

    /// <summary>
    /// Works on the stored wound count, not on combat health, and never goes below zero.
    /// </summary>
    public void Heal(int amount)
    {
        characterData.wounds -= amount;

        if (characterData.wounds < 0)
        {
            characterData.wounds = 0;
        }
    }

    public void Die(string message)
    {
        Die();
    }

    /// <summary>
    /// Guarded by IsAlive, so a second call returns early without raising OnWarriorDeath again.
    /// </summary>
    public void Die()
    {
        if (!IsAlive)
        {
            Debug.Log("THAT IS NOT DEAD THAT CAN ETERNAL LIE, THERE ARE STRANGE AEONS WHERE EVEN DEATH MAY DIE.");
            return;
        }

        if (Debug.isDebugBuild) { Debug.Log("DEAD!"); }

        IsAlive = false;

        if (shield)
        {
            Equipment e = shield.GetComponent<Equipment>();
            if (e != null)
            {
                e.StopPulsate();
            }
        }

        if (weapon)
        {
            Equipment e = weapon.GetComponent<Equipment>();
            if (e != null)
            {
                e.StopPulsate();
            }
        }

        if(outline)
        {
            outline.Reset();
        }

        // Ragdoll deactivates this GameObject at its end, so Update stops running for a dead
        // warrior.
        Ragdoll(true);

        if (OnWarriorDeath != null)
        {
            OnWarriorDeath(this);
        }
    }

    public void MakeRagdoll()
    {
        // Spawned 100 units below the origin and deactivated straight away, so it stays out of
        // view until Ragdoll turns it on.
        ragdoll = Instantiate(ragdollPrefab, -Vector3.up * 100, Quaternion.identity);
        if (ragdoll != null)
        {
            ragdollMaker = ragdoll.AddComponent<RagdollMaker>();
            ragdollMaker.Init(this);
        }
        ragdoll.SetActive(false);
    }

    public void Ragdoll(bool enable)
    {
        if (enable)
        {
            if (hitParticles)
            {
                // Detached first so the particles stay active after this object is deactivated
                // below.
                hitParticles.transform.parent = null;
            }

            // The weapon and shield are unparented and given rigidbodies so they fall apart from
            // the body; the shield is offset 0.2 along its forward first.
            weapon.transform.parent = null;
            weapon.gameObject.AddComponent<Rigidbody>();
            weapon.GetComponent<Rigidbody>().mass = 3;
            weapon.GetComponent<Rigidbody>().drag = 0.45f;

            shield.transform.parent = null;
            shield.transform.position += shield.transform.forward * 0.2f;
            shield.gameObject.AddComponent<Rigidbody>();
            Rigidbody rb = shield.GetComponent<Rigidbody>();
            rb.mass = 4;
            rb.drag = 0.3f;
            rb.maxDepenetrationVelocity = 10;


            if (ragdollMaker != null)
            {
                ragdollMaker.Ragdoll();
            }
            
            if (QualitySettings.GetQualityLevel() >= 1)
            {
                // VelocityChange ignores mass, so the weapon and shield are tossed sideways in
                // opposite directions and upward by 3 regardless of their masses.
                weapon.GetComponent<Rigidbody>().AddForce(transformPointer.right + new Vector3(0, 3, 0), ForceMode.VelocityChange);
            }

            if (QualitySettings.GetQualityLevel() >= 1)
            {
                shield.GetComponent<Rigidbody>().AddForce(-transformPointer.right + new Vector3(0, 3, 0), ForceMode.VelocityChange);
            }

            //enable weapon/shield colliders
            ActivateWeaponColliders();

            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns the weapon's colliders back on and makes the shield solid, and moves both to the
    /// Default layer so they collide with the scene once dropped.
    /// </summary>
    public void ActivateWeaponColliders()
    {
        Collider[] wepCols = weapon.GetComponents<Collider>();
        for (int i = 0; i < wepCols.Length; i++)
        {
            wepCols[i].enabled = true;
        }

        weapon.gameObject.layer = LayerMask.NameToLayer("Default");
        shield.GetComponent<Collider>().isTrigger = false;
        shield.gameObject.layer = LayerMask.NameToLayer("Default");
    }

    public Equipment GetEquipment(Equipment.Slot slot)
    {
        if (equippedEquipment.ContainsKey(slot))
        {
            return equippedEquipment[slot];
        }

        return null;
    }

    public Equipment RemoveEquipment(Equipment.Slot slot)
    {
        if (!equippedEquipment.ContainsKey(slot))
        {
            return null;
        }

        Equipment e = equippedEquipment[slot];
        equippedEquipment.Remove(slot);
        return e;
    }

    public Equipment SetEquipment(Equipment newEquipment, bool isHome)
    {
        return SetEquipment(newEquipment, isHome, true);
    }

    /// <summary>
    /// Replaces the slot entry and returns the previous item without destroying it; the caller
    /// decides its fate. At home spears and shields are deactivated rather than parented. Weapons
    /// otherwise go to the home or combat socket, Wrist items to the right hand, and unlisted slots
    /// to beardPos.
    /// </summary>
    public Equipment SetEquipment(Equipment newEquipment, bool isHome, bool setPos)
    {
        Equipment oldEquipment = GetEquipment(newEquipment.slot);
        equippedEquipment[newEquipment.slot] = newEquipment;

        bool doSetPos = setPos;

        Transform parentTransform;
        switch (newEquipment.slot)
        {
            case Equipment.Slot.WeaponHand:
                if (isHome)
                {
                    parentTransform = weaponPosHome;
                }
                else
                {
                    parentTransform = weaponPosCombat;
                }

                if (newEquipment.GetComponent<Weapon>())
                {
                    weapon = newEquipment.GetComponent<Weapon>();
                    if (isHome && weapon.weaponClass == WeaponClass.Spear)
                    {
                        doSetPos = false; //spears get hidden at home
                    }
                }
                break;
            case Equipment.Slot.ShieldHand:
                parentTransform = shieldPos;
                if (isHome)
                {
                    doSetPos = false;
                    shield = newEquipment.GetComponent<Shield>();
                }

                 if (newEquipment.GetComponent<Shield>())
                {
                    shield = newEquipment.GetComponent<Shield>();
                }
                break;
            case Equipment.Slot.Hat:
                parentTransform = headGearPos;
                break;
            case Equipment.Slot.Chest:
                parentTransform = chestPos;
                break;
            case Equipment.Slot.Wrist:
                parentTransform = rightHandPos;
                break;
            default:
                parentTransform = beardPos;
                break;
        }

        if(doSetPos)
        {
            newEquipment.transform.parent = parentTransform;
            newEquipment.transform.localPosition = Vector3.zero;
            newEquipment.transform.localRotation = Quaternion.identity;
        }
        else
        {
            // A hidden item is deactivated in place and not parented, so it stays wherever it was
            // spawned.
            newEquipment.gameObject.SetActive(false);
        }


        return oldEquipment;
    }
}
