/*
 * The arena fight manager, the singleton of the arena scene. It makes the two fighters (the
 * player's character and the opponent of the last adventure choice), places them at the arena
 * location of the choice, runs the intro, lands the lethal attacks on the other fighter (a beaten
 * attack type, a dominance win, a parry or an unopposed hit), counts the fight's stats, and when
 * one falls applies victories, experience, glory, silver, death and the graveyard, and submits the
 * win or the death to the game's own leaderboard before leaving for home or the funeral.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Awake builds and wires both fighters, Start places them, and Update drives the fight through the
/// static state: it counts down the intro, then checks each unpaused frame whether either lethal
/// attack lands. Clash and Hit settle the landings, while the handlers wired to the fighters'
/// events fill the shared CombatStats. A death event, or EndCombat, reaches Finish. Finish turns
/// state to Over first, so it runs once per fight, before the Leave coroutine changes the scene.
/// </summary>
public class Combat : MonoBehaviour {
	/// <summary>
	/// Set in Awake, and cleared in OnDestroy only while it still points at this object.
	/// </summary>
	public static Combat Instance { get; private set; }
	// Outside a fight the state reads Over, never a fight's intro or play.
	public static Gamestate state { get; private set; } = Gamestate.Over;
	/// <summary>
	/// Raised at the end of Start, after both fighters are placed and the status text and scene
	/// name are initialised.
	/// </summary>
	public static event Action OnLoadCombat;

	public Warrior warriorOne;
	public Warrior warriorTwo;
	public Transform playerOnePos;
	public Transform playerTwoPos;
	public Camera guiCamera;
	public CombatSceneNameRenderer sceneNameRenderer;
	public CombatStatusDisplayText statusText;
	public CombatHitDisplay hitDisplay;
	public StyleRewardManager rewardManager;
	/// <summary>
	/// Seconds of unpaused Intro before StartFight switches the state to Play.
	/// </summary>
	public float introTime = 6f;
	/// <summary>
	/// Seconds Leave waits after the fight ends before it starts polling for a key press.
	/// </summary>
	public float outroTime = 4f;
	/// <summary>
	/// Distance between the fighters' hit boxes within which a lethal attack lands.
	/// </summary>
	public float reach = 3.5f;

	/// <summary>
	/// Null when no tag of the last choice matches a location; the inspector positions are then
	/// used.
	/// </summary>
	public CombatLocation currentLocation { get; private set; }
	public CombatStats stats { get; private set; }
	/// <summary>
	/// Grows only during unpaused Play, and Finish rounds it to whole seconds.
	/// </summary>
	public float combatTime { get; private set; }

	float introTimer;
	bool playerWasTired;
	float playerMovement;
	Vector3 playerLastPosition;

	/// <summary>
	/// State is set to Intro here so that Update counts the intro from the first frame; warriors
	/// already assigned in the inspector are kept, and only missing ones are built by the factory.
	/// </summary>
	void Awake() {
		Instance = this;
		state = Gamestate.Intro;
		stats = CombatStats.Get(CombatStats.Level.Combat);

		CharacterFactory factory = CharacterFactory.Instance != null ? CharacterFactory.Instance : FindObjectOfType<CharacterFactory>();
		if (!warriorOne)
			warriorOne = factory.GetCombatCharacter(Player.GetCharacterData()).GetComponent<Warrior>();
		if (!warriorTwo)
			warriorTwo = factory.GetCombatCharacter(GetOpponentData()).GetComponent<Warrior>();
		warriorOne.InitEquipment(false);
		warriorTwo.InitEquipment(false);

		// StartFight calls Init on this component, so it is added when the prefab lacks one.
		AIWarrior ai = warriorTwo.GetComponent<AIWarrior>();
		if (!ai)
			ai = warriorTwo.gameObject.AddComponent<AIWarrior>();
		ai.warrior = warriorTwo;

		PlayerController controller = FindObjectOfType<PlayerController>();
		if (controller)
			controller.combatController = warriorOne;

		warriorOne.OnStartAttack += CountAttack;
		warriorOne.OnWound += () => CountWound(warriorOne);
		warriorTwo.OnWound += () => CountWound(warriorTwo);
		// Only the change into exhaustion is counted; recovery events pass false and are ignored.
		warriorOne.OnWarriorExhaust += exhausted => { if (exhausted) stats.wasExhaustedPlayer++; };
		warriorTwo.OnWarriorExhaust += exhausted => { if (exhausted) stats.wasExhaustedOpponent++; };
		// Only the opponent's killing hit is recorded, rounded to a whole number.
		warriorTwo.OnTakeHit += (victim, attack, result, damage) => { if (result == CombatStatusDisplayText.ResultType.Kill) stats.killHitDamage = Mathf.RoundToInt(damage); };
		// Each death hands the win to the other fighter; the Over check in Finish stops a second
		// death from finishing again.
		warriorOne.OnWarriorDeath += dead => Finish(warriorTwo);
		warriorTwo.OnWarriorDeath += dead => Finish(warriorOne);
	}

	void OnDestroy() {
		if (Instance == this) {
			Instance = null;
			state = Gamestate.Over;
		}
	}

	/// <summary>
	/// The fighter of the last adventure choice; a generic one ("_" name) is made or taken from the cache.
	/// </summary>
	static CharacterData GetOpponentData() {
		// A null character passes through unchanged; a name starting with "_" is swapped for the
		// generic opponent of the current entry point.
		CharacterData data = AdventureFactory.GetCharacter(AdventureManager.Instance.LastChoice.characterId);
		if (data != null && data.name.StartsWith("_"))
			data = GenericOpponent.GetOpponent(AdventureManager.Instance.currentEntryPointId, data);
		return data;
	}

	void Start() {
		// A found location overrides both inspector positions, and its camera values are applied
		// only when it sets overrideCameraSettings.
		currentLocation = FindLocation();
		Transform posOne = playerOnePos, posTwo = playerTwoPos;
		if (currentLocation != null) {
			currentLocation.EnableLocationDetails();
			posOne = currentLocation.playerOnePos;
			posTwo = currentLocation.playerTwoPos;
			CombatCamera cam = FindObjectOfType<CombatCamera>();
			if (cam && currentLocation.overrideCameraSettings) {
				cam.baseDistance = currentLocation.cameraBaseDistance;
				cam.baseFocusHeight = currentLocation.cameraFocusHeight;
				cam.moveSpeedIntro = currentLocation.cameraIntroSpeed;
			}
		}
		Place(warriorOne, posOne);
		Place(warriorTwo, posTwo);

		if (Game.Instance)
			Game.Instance.State = Gamestate.Intro;
		if (statusText)
			statusText.Init(warriorOne, warriorTwo);
		if (sceneNameRenderer)
			sceneNameRenderer.Init(this);
		if (OnLoadCombat != null)
			OnLoadCombat();
	}

	static CombatLocation FindLocation() {
		AdventureChoice choice = AdventureManager.Instance != null ? AdventureManager.Instance.LastChoice : null;
		if (choice == null || choice.tags == null)
			return null;
		// Tags are tried in their own order, and the first tag matching any location wins,
		// whatever the order of CombatLocation.Locations.
		foreach (Adventure.Tag tag in choice.tags)
			foreach (CombatLocation location in CombatLocation.Locations)
				if (location.id == tag)
					return location;
		return null;
	}

	static void Place(Warrior warrior, Transform pos) {
		if (pos == null)
			return;
		warrior.transform.position = pos.position;
		warrior.transform.rotation = pos.rotation;
	}

	void Update() {
		// While paused, neither timer advances and no landing is checked.
		if (Game.IsPaused)
			return;
		if (state == Gamestate.Intro) {
			introTimer += Time.deltaTime;
			if (introTimer >= introTime)
				StartFight();
		}
		else if (state == Gamestate.Play) {
			combatTime += Time.deltaTime;
			// Counts entries into tiredness, not tired frames: across frames not tired, tired,
			// tired, not, tired it counts 2.
			if (warriorOne.IsTired && !playerWasTired)
				stats.wasTired++;
			playerWasTired = warriorOne.IsTired;
			playerMovement += Vector3.Distance(warriorOne.transform.position, playerLastPosition);
			playerLastPosition = warriorOne.transform.position;

			// Both checks run before either hit, so attacks landing in the same frame go to Clash
			// instead of the first one checked winning outright.
			bool oneLands = Lands(warriorOne), twoLands = Lands(warriorTwo);
			if (oneLands && twoLands)
				Clash();
			else if (oneLands)
				Hit(warriorOne, warriorTwo, CombatStatusDisplayText.HitType.Unopposed, 0);
			else if (twoLands)
				Hit(warriorTwo, warriorOne, CombatStatusDisplayText.HitType.Unopposed, 0);
		}
	}

	void StartFight() {
		state = Gamestate.Play;
		// Resetting the last position here keeps movement during the intro out of playerMovement.
		playerLastPosition = warriorOne.transform.position;
		warriorTwo.GetComponent<AIWarrior>().Init();
		if (Game.Instance)
			Game.Instance.State = Gamestate.Play;
		if (sceneNameRenderer)
			sceneNameRenderer.Hide();
	}

	public Warrior GetOther(Warrior warrior) {
		return warrior == warriorOne ? warriorTwo : warriorOne;
	}

	bool Lands(Warrior attacker) {
		Warrior victim = GetOther(attacker);
		// An attack lands once: Hit and the parry set hasHit, which this check then refuses.
		return attacker.IsAlive && victim.IsAlive && attacker.state == Warrior.State.Attacking && attacker.attack.isLethal && !attacker.attack.hasHit
			&& Vector3.Distance(attacker.hitBoxTransform.position, victim.hitBoxTransform.position) <= reach;
	}

	/// <summary>
	/// Power beats Fast, Fast beats the careful attacks, and the careful attacks beat Power.
	/// </summary>
	static bool Beats(Attack.Type a, Attack.Type b) {
		// Equal types, and any pairing involving Bash, beat neither way; for example
		// Beats(CarefulFast, Power) is true while Beats(Power, CarefulFast) is false.
		bool aCareful = a == Attack.Type.CarefulFast || a == Attack.Type.CarefulPower;
		bool bCareful = b == Attack.Type.CarefulFast || b == Attack.Type.CarefulPower;
		return (a == Attack.Type.Power && b == Attack.Type.Fast) || (a == Attack.Type.Fast && bCareful) || (aCareful && b == Attack.Type.Power);
	}

	/// <summary>
	/// Both attacks land at once: a beaten type loses; otherwise the higher dominance wins by the difference,
	/// and equal dominance is a parry.
	/// </summary>
	void Clash() {
		Attack.Type one = warriorOne.attack.type, two = warriorTwo.attack.type;
		// If either fighter uses Bash, the type rules are skipped and dominance alone decides.
		if (one != Attack.Type.Bash && two != Attack.Type.Bash && Beats(one, two))
			Hit(warriorOne, warriorTwo, CombatStatusDisplayText.HitType.AutoDomination, 0);
		else if (one != Attack.Type.Bash && two != Attack.Type.Bash && Beats(two, one))
			Hit(warriorTwo, warriorOne, CombatStatusDisplayText.HitType.AutoDomination, 0);
		else {
			// For dominance 7 against 4 the difference is 3 and warriorOne hits; for 4 against 7
			// warriorTwo hits, still with a positive 3.
			float difference = warriorOne.combatData.dominance - warriorTwo.combatData.dominance;
			if (difference > 0)
				Hit(warriorOne, warriorTwo, CombatStatusDisplayText.HitType.Domination, difference);
			else if (difference < 0)
				Hit(warriorTwo, warriorOne, CombatStatusDisplayText.HitType.Domination, -difference);
			else {
				// Both attacks are marked as having hit, so the parry does not repeat on the next
				// frame while the attacks are still active.
				warriorOne.attack.hasHit = true;
				warriorTwo.attack.hasHit = true;
				warriorOne.Block();
				warriorTwo.Block();
				stats.parryCount++;
				if (hitDisplay)
					hitDisplay.Show(CombatHitDisplay.HitResultType.Draw, CombatHitDisplay.Winner.None, one, two);
			}
		}
	}

	void Hit(Warrior attacker, Warrior victim, CombatStatusDisplayText.HitType hitType, float dominationDifference) {
		Attack.Type attack = attacker.attack.type;
		// None when the victim was not attacking, which is the case of an unopposed hit.
		Attack.Type losing = victim.state == Warrior.State.Attacking ? victim.attack.type : Attack.Type.None;
		attacker.attack.hasHit = true;

		if (hitDisplay) {
			CombatHitDisplay.Winner winner = attacker == warriorOne ? CombatHitDisplay.Winner.PlayerOne : CombatHitDisplay.Winner.PlayerTwo;
			CombatHitDisplay.HitResultType result = hitType == CombatStatusDisplayText.HitType.AutoDomination ? CombatHitDisplay.HitResultType.Beat
				: hitType == CombatStatusDisplayText.HitType.Domination ? CombatHitDisplay.HitResultType.Dominance : CombatHitDisplay.HitResultType.Unopposed;
			// The display always gets both fighters' attack types and dominance, in player-one,
			// player-two order, whoever won.
			hitDisplay.Show(result, winner, warriorOne.attack.type, warriorTwo.attack.type, warriorOne.combatData.dominance, warriorTwo.combatData.dominance);
		}
		if (statusText)
			statusText.RegisterHit(hitType, attack, losing);

		// AutoDomination also counts as domination here.
		bool domination = hitType != CombatStatusDisplayText.HitType.Unopposed;
		if (attacker == warriorOne) {
			CountHit(attack, false);
			if (domination)
				stats.hitCountDomination++;
		}
		else {
			CountHit(attack, true);
			if (domination)
				stats.hitReceivedCountDomination++;
			// Counts opponent hits that land while the player's guard is up.
			if (warriorOne.IsGuardUp)
				stats.hasBlocked++;
		}
		// The hit is applied last, after the display and stats, so a kill that triggers Finish
		// sees this hit already counted.
		victim.TakeHit(attacker, dominationDifference);
	}

	void CountAttack(Attack.Type type) {
		switch (type) {
			case Attack.Type.Bash: stats.attacksBash++; break;
			case Attack.Type.Fast: stats.attacksFast++; break;
			case Attack.Type.Power: stats.attacksPower++; break;
			case Attack.Type.CarefulFast: stats.attacksCFast++; break;
			case Attack.Type.CarefulPower: stats.attacksCPower++; break;
		}
	}

	void CountHit(Attack.Type type, bool received) {
		switch (type) {
			case Attack.Type.Bash: if (received) stats.hitsReceivedBash++; else stats.hitsBash++; break;
			case Attack.Type.Fast: if (received) stats.hitsReceivedFast++; else stats.hitsFast++; break;
			case Attack.Type.Power: if (received) stats.hitsReceivedPower++; else stats.hitsPower++; break;
			case Attack.Type.CarefulFast: if (received) stats.hitsReceivedCFast++; else stats.hitsCFast++; break;
			case Attack.Type.CarefulPower: if (received) stats.hitsReceivedCPower++; else stats.hitsCPower++; break;
		}
	}

	void CountWound(Warrior victim) {
		// First blood is set only when the opponent takes the fight's first wound.
		if (victim == warriorTwo && stats.wounds == 0 && stats.woundsInflicted == 0)
			stats.wasFirstBlood = 1;
		if (victim == warriorOne)
			stats.wounds++;
		else
			stats.woundsInflicted++;
	}

	public void RegisterCollisionDeath(GameObject victim, string message) {
		if (statusText)
			statusText.RegisterCliffFall(victim == warriorOne.gameObject ? warriorOne : victim == warriorTwo.gameObject ? warriorTwo : null, message);
	}

	/// <summary>
	/// Ends the fight at once with the player as the winner.
	/// </summary>
	public void EndCombat() {
		Finish(warriorOne);
	}

	void Finish(Warrior winner) {
		// State is set to Over before anything else, so later deaths or EndCombat calls return
		// here.
		if (state == Gamestate.Over)
			return;
		state = Gamestate.Over;
		if (Game.Instance)
			Game.Instance.State = Gamestate.Over;
		bool playerWon = winner == warriorOne;
		if (winner.IsAlive)
			winner.Celebrate();

		CareerData career = Player.GetCareerData();
		CharacterData character = warriorOne.characterData, opponent = warriorTwo.characterData;
		int seconds = Mathf.RoundToInt(combatTime);
		// One fight's value fills total, minimum and maximum alike before the stats are added into
		// the career.
		stats.matchTimeTotal = stats.matchTimeMin = stats.matchTimeMax = seconds;
		stats.movement = stats.maxMovement = Mathf.RoundToInt(playerMovement);

		if (rewardManager) {
			rewardManager.MakeRewards(playerWon);
			rewardManager.ShowRewards(playerWon);
		}
		// GetGlory reads the reward manager's glory, so the rewards have to be made before this
		// call.
		int glory = GetGlory(playerWon);
		career.AddGlory(glory);
		Player.Instance.totalStats.totalGlory += glory;
		stats.totalGlory = stats.maxGlory = glory;
		stats.maxGloryOpponent = opponent.name;
		career.combatStats = career.combatStats + stats;

		AdventureChoice choice = AdventureManager.Instance != null ? AdventureManager.Instance.LastChoice : null;
		TotalStats total = Player.Instance.totalStats;
		if (playerWon) {
			career.victories++;
			Player.Instance.totalStats.victories++;
			// The opponent's clan and religion enum values index the career's counters.
			career.defeatedClans[(int)opponent.clan]++;
			career.defeatedReligions[(int)opponent.religion]++;
			career.experience += Experience.GetCombatExperience(character, opponent, career.version);
			// A beaten generic opponent is taken out, so it is not met again.
			GenericOpponent.RemoveOpponent(opponent);
			if (choice != null)
				choice.ApplyPartTwo();
			total.bestWin = Mathf.Max(total.bestWin, glory);
			CustomLeaderboard.Instance.SubmitWin(glory, total.totalGlory);
		}
		else {
			// The character is marked dead before it is written to the graveyard and the player is
			// saved.
			character.isAlive = false;
			Player.Instance.totalStats.deaths++;
			Player.Instance.totalStats.moneyTakenToGrave += career.money;
			new Graveyard().AddCharacter(character, career);
			if (career.glory > total.bestCareerGlory) {
				total.bestCareerGlory = career.glory;
				total.bestCharacter = character.name;
			}
			if (glory > total.bestDeath) {
				total.bestDeath = glory;
				total.bestCharacterDeath = character.name;
			}
			// The death title as the funeral shows it: the one the death rewards gave the career, else made now.
			LifeTitle title = !string.IsNullOrEmpty(career.title.title) ? career.title : new LifeTitleFactory().GetTitle(career, character);
			CustomLeaderboard.Instance.SubmitDeath(character.name, title.title, total.totalGlory, career.glory, glory);
		}
		// Saved once, after both branches, before the scene changes.
		Player.Save();
		StartCoroutine(Leave(playerWon));
	}

	/// <summary>
	/// The glory of the fight as the rewards count it: victory or opponent glory plus style rewards, scaled by
	/// the choice's combat glory and the perk factor.
	/// </summary>
	int GetGlory(bool playerWon) {
		AdventureChoice choice = AdventureManager.Instance != null ? AdventureManager.Instance.LastChoice : null;
		// The choice's factor is floored at 0.25: gloryCombat 0.1, perk factor 0.2, reward glory
		// 10 and combat glory 30 give 1.2 * 0.25 * 40 = 12.
		float gloryFactor = choice != null ? Mathf.Max(0.25f, choice.gloryCombat) : 1f;
		float perkFactor = Glory.GetPerkGloryFactor(warriorOne.characterData, warriorTwo.characterData, playerWon, choice != null && choice.isGlorious);
		int combatGlory = Glory.GetCombatGlory(warriorOne.characterData, warriorTwo.characterData, 1, playerWon);
		int rewardGlory = rewardManager ? rewardManager.GetRewardGlory() : 0;
		return Mathf.RoundToInt((1 + perkFactor) * gloryFactor * (rewardGlory + combatGlory));
	}

	IEnumerator Leave(bool playerWon) {
		yield return new WaitForSeconds(outroTime);
		// After the outro, the scene waits until any key is held.
		while (!Input.anyKey)
			yield return null;
		// A winner returns to the current region; a loser goes to the funeral scene picked from
		// the career.
		if (playerWon)
			Region.LoadRegion(Region.current);
		else
			SceneManager.LoadScene(Funeral.GetFuneralScene(Player.GetCareerData()));
	}
}
