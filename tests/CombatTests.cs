using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The arena as its scripts look it up: Game, SaveManager, Player, CharacterFactory with a warrior model,
/// PlayerController, a main camera with CombatCamera, the status line, the input buttons and Combat.</summary>
public abstract class ArenaTest : EngineTest {
	/// <summary>
	/// Set inside BuildArena's build callback, so it stays null until BuildArena has run; each test
	/// calls BuildArena before anything else touches it.
	/// </summary>
	protected Combat combat;
	protected AttackButton attackButton;
	protected ShieldButton shieldButton;
	/// <summary>
	/// Taken from combat.statusText after the scene exists; tests read its textObject for the line
	/// shown after a hit or a kill.
	/// </summary>
	protected CombatStatusDisplayText statusText;

	protected static GameObject WarriorPrefab() {
		return Resources.Load<GameObject>("CharacterModels/Warrior");
	}

	/// <summary>
	/// Every arena fighter is an Elk Clan pagan, so the two sides differ only by name, level and
	/// any perks a test adds afterwards.
	/// </summary>
	protected static CharacterData Character(string name, int level) {
		CharacterData data = new CharacterData();
		data.name = name;
		data.level = level;
		data.AddPerk("elk_clan");
		data.AddPerk("pagan");
		return data;
	}

	/// <summary>Builds the arena scene with a living player character and the given opponent; the intro lasts 1 s.</summary>
	protected void BuildArena(CharacterData player, CharacterData opponent) {
		// The SaveManager is built before Player.Load, and the player character is set before the
		// arena is built, the same order the other fixtures here use.
		EngineHost.Build(() => new GameObject("SaveManager").AddComponent<SaveManager>());
		Player.Load();
		Player.SetNewCharacter(player);
		EngineHost.Build(() => {
			ArenaScene.Build();
			combat = Object.FindObjectOfType<Combat>();
			// The scene's own CharacterFactory turns the given data into the opponent, which
			// replaces warriorTwo. The 1 s intro lets StartFight's 200-step wait for Play succeed.
			combat.warriorTwo = Object.FindObjectOfType<CharacterFactory>().GetCombatCharacter(opponent).GetComponent<Warrior>();
			combat.introTime = 1f;
			combat.outroTime = 1f;
		});
		statusText = combat.statusText;
		attackButton = Object.FindObjectOfType<AttackButton>();
		shieldButton = Object.FindObjectOfType<ShieldButton>();
	}

	/// <summary>
	/// With ai false the opponent stands still, so the test alone decides who attacks and when.
	/// After Play begins, 0.2 s more runs before control returns.
	/// </summary>
	protected void StartFight(bool ai = true) {
		combat.warriorTwo.GetComponent<AIWarrior>().isActive = ai;
		Assert.True(EngineHost.RunUntil(() => Combat.state == Gamestate.Play, 200));
		EngineHost.Run(0.2f);
	}

	/// <summary>
	/// Array.Find returns null when no UI Text has that name, and reading .text then throws, so a
	/// missing label fails the test with an exception.
	/// </summary>
	internal static string UiText(string name) {
		return System.Array.Find(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.name == name).text;
	}

	/// <summary>The attack's animation event: the attack becomes lethal and Combat lands it if in reach.</summary>
	protected static void Strike(Warrior warrior) {
		warrior.GetComponentInChildren<WarriorAnimationMessageForwarder>().StartAttack();
		// One frame lets Combat resolve the now-lethal attack; the assertions right after each
		// Strike depend on this step.
		EngineHost.Step();
	}
}

/// <summary>
/// Each test builds a fresh arena; most turn the AI off and drive both fighters by hand.
/// </summary>
public class CombatTests : ArenaTest {
	[Fact]
	public void J43_TheOpponentFightsOnItsOwn() {
		BuildArena(Character("Hero", 3), Character("Foe", 3));
		StartFight();
		AIWarrior ai = combat.warriorTwo.GetComponent<AIWarrior>();
		Assert.NotNull(ai);
		// Passes as soon as the AI either starts an attack or raises its guard within 1800 steps.
		Assert.True(EngineHost.RunUntil(() => combat.warriorTwo.state == Warrior.State.Attacking || combat.warriorTwo.IsGuardUp, 1800));
	}

	[Fact] // J43: at difficulty 13 dominance always weighs the opponent's choice; a tier less makes an attack rarer, never impossible.
	public void J43_AnOpponentDominatedByATierStillBashes() {
		CharacterData hero = Character("Hero", 7);
		hero.AddPerk("warrior");
		BuildArena(hero, Character("Foe", 7));
		StartFight();
		Warrior player = combat.warriorOne, foe = combat.warriorTwo;
		float defense = player.combatData.defense;
		int bashes = 0;
		// Stops after 6000 steps or as soon as the fight leaves Play.
		for (int i = 0; i < 6000 && Combat.state == Gamestate.Play; i++) {
			// Restoring the hero's defense before each step keeps the foe's hits from wearing the
			// hero down, so the fight can last the whole sample.
			player.combatData.defense = defense;
			// Read before the step, so only a change into Attacking during that step counts; a
			// bash lasting many frames is counted once.
			bool attacking = foe.state == Warrior.State.Attacking;
			EngineHost.Step();
			if (!attacking && foe.state == Warrior.State.Attacking && foe.attack.type == Attack.Type.Bash) bashes++;
		}
		Assert.True(bashes > 0);
	}

	[Fact]
	public void J45_J44_TapAttacksFastAndTheHitLandsOnTheOpponent() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		StartFight(false);
		Input.PressKey(KeyCode.Alpha2);
		// Three frames let the Alpha2 key press become a fast attack before Strike is fired.
		EngineHost.Step(3);
		Assert.Equal(Warrior.State.Attacking, combat.warriorOne.state);
		Assert.Equal(Attack.Type.Fast, combat.warriorOne.attack.type);
		// A landed hit lowers the target's defense, so comparing with this value shows the hit
		// reached the opponent.
		float defense = combat.warriorTwo.combatData.defense;
		Strike(combat.warriorOne);
		Assert.True(combat.warriorTwo.combatData.defense < defense);
		Assert.Equal(1, combat.stats.hitsFast);
		Assert.Equal(1, combat.stats.attacksFast);
	}

	[Fact]
	public void J46_HoldGuardsAndQuickReleaseBashes() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		StartFight(false);
		// Holding Alpha1 for two frames raises the guard; releasing it after only two more frames
		// gives a bash rather than a plain lowered guard.
		Input.SetKey(KeyCode.Alpha1, true);
		EngineHost.Step(2);
		Assert.True(combat.warriorOne.IsGuardUp);
		Input.SetKey(KeyCode.Alpha1, false);
		EngineHost.Step(2);
		Assert.False(combat.warriorOne.IsGuardUp);
		Assert.Equal(Attack.Type.Bash, combat.warriorOne.attack.type);
	}

	[Fact]
	public void J53_J56_WinningByKillAppliesVictoryExperienceAndGlory() {
		BuildArena(Character("Hero", 1), Character("Foe", 3));
		StartFight(false);
		Warrior foe = combat.warriorTwo;
		// At most five strikes: each sets the foe's defense to 0 and puts the hero back to Idle
		// before a new fast attack.
		for (int i = 0; i < 5 && foe.IsAlive; i++) {
			foe.combatData.defense = 0;
			combat.warriorOne.state = Warrior.State.Idle;
			combat.warriorOne.FastAttack();
			Strike(combat.warriorOne);
		}
		Assert.False(foe.IsAlive);
		Assert.Equal(Gamestate.Over, Combat.state);
		CareerData career = Player.GetCareerData();
		Assert.Equal(1, career.victories);
		// Experience must equal exactly what GetCombatExperience gives for this player, this foe
		// and the career's version.
		Assert.Equal(Experience.GetCombatExperience(Player.GetCharacterData(), foe.characterData, career.version), career.experience);
		Assert.True(career.glory > 0);
		Assert.Equal(1, combat.stats.wasFirstBlood);
		// Indexed by the clan's enum value; the foe is Elk Clan, as Character makes every fighter.
		Assert.Equal(1, career.defeatedClans[(int)foe.characterData.clan]);
		Assert.StartsWith("You killed the enemy", statusText.textObject.text);
	}

	[Fact]
	public void J74_DyingSendsTheCharacterToTheGraveyardAndTheFuneral() {
		// Death leads to the Funeral-1 scene, so it is registered before the arena is built.
		EngineHost.RegisterScene("Funeral-1", 5, FuneralScene.Build);
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		StartFight(false);
		Warrior hero = combat.warriorOne, foe = combat.warriorTwo;
		for (int i = 0; i < 5 && hero.IsAlive; i++) {
			hero.combatData.defense = 0;
			foe.state = Warrior.State.Idle;
			foe.FastAttack();
			Strike(foe);
		}
		Assert.False(Player.GetCharacterData().isAlive);
		Assert.Equal(1, Player.Instance.totalStats.deaths);
		// A newly made Graveyard already lists the dead hero, under a name that begins with Hero.
		Assert.Contains(new Graveyard().characters, m => m.Name.StartsWith("Hero"));
		// Holding Space moves past the death screen until a GraveyardView exists; one more step
		// fills its text with the name and title.
		Input.SetKey(KeyCode.Space, true);
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<GraveyardView>() != null, 200));
		EngineHost.Step();
		Assert.StartsWith("Hero the Mundane, ", Object.FindObjectOfType<GraveyardView>().textObj.text);
	}

	[Fact]
	public void J47_AccuracyCountsMissesAndTheCareerSumsTheFight() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		StartFight(false);
		Warrior hero = combat.warriorOne;
		hero.FastAttack();
		Strike(hero);
		// The second attack waits until the hero is Idle again after the first.
		EngineHost.RunUntil(() => hero.state == Warrior.State.Idle, 60);
		// The first attack hits at the starting distance. Moving the foe 9 units along z puts the
		// second out of reach: 1 hit in 2 attacks gives 0.5.
		combat.warriorTwo.transform.position += Vector3.forward * 9;
		hero.FastAttack();
		Strike(hero);
		Assert.Equal(0.5f, combat.stats.GetAccuracy());
		// EndCombat adds the fight's counts to the career: 2 fast attacks, 1 fast hit.
		combat.EndCombat();
		Assert.Equal(2, Player.GetCareerData().combatStats.attacksFast);
		Assert.Equal(1, Player.GetCareerData().combatStats.hitsFast);
	}

	[Fact]
	public void J48_AFirstSecondsPerkRaisesDominanceAndShowsItsTimerUntilItEnds() {
		CharacterData hero = Character("Hero", 5);
		hero.AddPerk("evil_eye");
		BuildArena(hero, Character("Foe", 5));
		StartFight(false);
		// evil_eye gives the hero more dominance than an equal foe from the first seconds.
		Assert.True(combat.warriorOne.combatData.dominance > combat.warriorTwo.combatData.dominance);
		PerkTimerDisplay timer = GameObject.Find("PerkTimersPlayerOne").GetComponentInChildren<PerkTimerDisplay>();
		Assert.Contains("Dominance", timer.GetComponentInChildren<TextMesh>().text);
		// After 15 s the perk's effect has ended and both dominance values match again.
		EngineHost.Run(15);
		Assert.Equal(combat.warriorTwo.combatData.dominance, combat.warriorOne.combatData.dominance);
	}

	[Fact]
	public void J51_AHitShowsBothAttacksAndTheStatusLine() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		// Combat info is switched on before the fight starts; the attack label is then read from
		// the UI Text named playerOneAttackLabel.
		Player.GetPlayerData().enableCombatInfo = true;
		StartFight(false);
		combat.warriorTwo.combatData.defense = 0;
		combat.warriorOne.FastAttack();
		Strike(combat.warriorOne);
		Assert.Equal(Attack.GetShortName(Attack.Type.Fast), UiText("playerOneAttackLabel"));
		Assert.Equal("You wounded the enemy with Fast Attack!", statusText.textObject.text);
	}

	[Fact] // The hearts, turned off and on again after the fight began, still follow a wound.
	public void J52_TheHudFollowsStaminaWoundsAndTheGameState() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		PauseButton pause = Object.FindObjectOfType<PauseButton>();
		// The hearts are built by hand with named meshes, so the test can tell a full heart from
		// an empty one by mesh name.
		HealthDisplay hearts = new GameObject("Hearts").AddComponent<HealthDisplay>();
		hearts.heartPrefab = new GameObject("Heart", typeof(MeshFilter));
		hearts.fullMesh = new Mesh { name = "heart_full" };
		hearts.emptyMesh = new Mesh { name = "heart_empty" };
		hearts.warrior = combat.warriorOne;
		StartFight(false);
		// Turned off and on after Play has begun; the wound below must still reach the hearts.
		hearts.gameObject.SetActive(false);
		hearts.gameObject.SetActive(true);
		Assert.True(pause.buttonRenderer.enabled);
		// Spending all stamina shows "Exhausted" on the UI Text named Label after one frame.
		combat.warriorOne.UseStamina(combat.warriorOne.combatData.stamina);
		EngineHost.Step();
		Assert.Equal("Exhausted", UiText("Label"));
		combat.warriorOne.combatData.defense = 0;
		combat.warriorTwo.FastAttack();
		Strike(combat.warriorTwo);
		Assert.Contains(GUI.Record, e => e.kind == "Texture");
		// After one wound the first heart shows the empty mesh.
		Assert.Equal("heart_empty", hearts.GetComponentsInChildren<MeshFilter>()[0].sharedMesh.name);
		combat.EndCombat();
		// The pause button is shown during play and hidden once the fight ends.
		Assert.False(pause.buttonRenderer.enabled);
	}

	[Fact]
	public void J54_J53_TheDeadFallsAsARagdollWhereHeStood() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		StartFight(false);
		Warrior foe = combat.warriorTwo;
		// A direct death with no attack still places the ragdoll at the foe's position with
		// physics active, and ends the fight.
		foe.Die("fell");
		RagdollMaker ragdoll = Object.FindObjectOfType<RagdollMaker>();
		Assert.True(ragdoll.gameObject.activeSelf);
		Assert.Equal(foe.transform.position, ragdoll.transform.position);
		Assert.False(ragdoll.GetComponentInChildren<Rigidbody>().isKinematic);
		Assert.Equal(Gamestate.Over, Combat.state);
	}

	[Fact]
	public void J120_TheCameraCirclesInTheIntroAndShakes() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		// Two steps let the intro start; the camera must then move during the next ten steps.
		EngineHost.Step(2);
		Transform cam = Camera.main.transform;
		Vector3 at = cam.position;
		EngineHost.Step(10);
		Assert.NotEqual(at, cam.position);
		StartFight(false);
		EngineHost.Run(2);
		at = cam.position;
		// A shake changes the camera's position within one frame.
		cam.GetComponent<CombatCamera>().Shake(0.5f);
		EngineHost.Step();
		Assert.NotEqual(at, cam.position);
	}

	[Fact]
	public void ALifeTitlesGloryCountsForTheEpicPointsOfADeath() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		// 3000 glory plus a title worth 2500 means the career glory after death must exceed 5500.
		Player.GetCareerData().AddGlory(3000);
		Player.GetCareerData().title = new LifeTitle("the Brave", 2500);
		int epic = Player.GetPlayerData().epicPoints;
		StartFight(false);
		combat.warriorOne.Die();
		Assert.True(Player.GetCareerData().glory > 5500);
		// The epic points gained on death are exactly GetEpicPointsForCareer of the career's glory
		// at that point.
		Assert.Equal(epic + Epic.GetEpicPointsForCareer(Player.GetCareerData().glory), Player.GetPlayerData().epicPoints);
	}

	[Fact]
	public void AnExhaustedFighterRetreatsSlowerInASlowingZone() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		StartFight(false);
		Warrior hero = combat.warriorOne;
		// The foe is placed at z 4, and the mud zone halves movement speed.
		combat.warriorTwo.transform.position = new Vector3(0, 0, 4);
		CombatZone mud = new GameObject("Mud").AddComponent<CombatZone>();
		mud.MoveSpeed = 0.5f;
		hero.AddZone(mud);
		// With stamina spent and no input, the hero is expected to back away on its own.
		hero.UseStamina(hero.combatData.stamina);
		float z = hero.transform.position.z;
		EngineHost.Run(1);
		// One second of retreat must cover moveSpeedRetreat times speed times 0.5, to one decimal:
		// a retreat speed of 4 at speed 1 gives 2 units.
		Assert.Equal(hero.moveSpeedRetreat * hero.combatData.speed * 0.5f, z - hero.transform.position.z, 1);
	}

	[Fact]
	public void J118_WinFightCheatEndsTheFightForThePlayer() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		StartFight(false);
		// EndCombat, called directly, stands for the win-fight cheat and counts as a victory.
		combat.EndCombat();
		Assert.Equal(Gamestate.Over, Combat.state);
		Assert.Equal(1, Player.GetCareerData().victories);
	}

	[Fact]
	public void PowerBeatsFastWhenBothLandAtOnce() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		StartFight(false);
		Warrior hero = combat.warriorOne, foe = combat.warriorTwo;
		hero.state = foe.state = Warrior.State.Idle;
		hero.PowerAttack();
		foe.FastAttack();
		// The hero's attack is made lethal without a step, then Strike fires the foe's and steps,
		// so both attacks resolve in the same frame.
		hero.GetComponentInChildren<WarriorAnimationMessageForwarder>().StartAttack();
		Strike(foe);
		Assert.Equal(1, combat.stats.hitsPower);
		Assert.Equal(1, combat.stats.hitCountDomination);
		// The power attack lands through dominance, and the hero takes no hit.
		Assert.Equal(0, combat.stats.GetTotalHitsReceived());
	}

	[Fact]
	public void EqualAttacksWithEqualDominanceParry() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		StartFight(false);
		Warrior hero = combat.warriorOne, foe = combat.warriorTwo;
		hero.state = foe.state = Warrior.State.Idle;
		hero.FastAttack();
		foe.FastAttack();
		hero.GetComponentInChildren<WarriorAnimationMessageForwarder>().StartAttack();
		// Same frame as above, but both attacks are fast at equal dominance: a parry, no hit, and
		// the hero recoils.
		Strike(foe);
		Assert.Equal(1, combat.stats.parryCount);
		Assert.Equal(0, combat.stats.GetTotalHits());
		Assert.Equal(Warrior.State.Recoil, hero.state);
	}

	[Fact]
	public void AnAttackOutOfReachMisses() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		StartFight(false);
		// At z 9 the foe is out of reach of a fast attack.
		combat.warriorTwo.transform.position = new Vector3(0, 0, 9f);
		combat.warriorOne.state = Warrior.State.Idle;
		combat.warriorOne.FastAttack();
		Strike(combat.warriorOne);
		Assert.Equal(0, combat.stats.GetTotalHits());
	}

	[Fact]
	public void AFighterPushedOffTheGroundFallsIntoTheRingOutAndLoses() {
		BuildArena(Character("Hero", 1), Character("Foe", 1));
		StartFight(false);
		// At z 15.6 the foe stands off the ground; the fall must kill it and give the player a
		// victory within 300 steps.
		combat.warriorTwo.transform.position = new Vector3(0, 0, 15.6f);
		Assert.True(EngineHost.RunUntil(() => Combat.state == Gamestate.Over, 300));
		Assert.False(combat.warriorTwo.IsAlive);
		Assert.Equal(1, Player.GetCareerData().victories);
	}
}

/// <summary>A fight as the game starts one: an adventure's fight choice at Home, the arena, and back.</summary>
public class FightFlowTests : EngineTest {
	/// <summary>
	/// Each test starts in the arena. The scenes are registered with their build indices, a female
	/// character is loaded and the adventures are read. Home's queued presses then pick the bandit
	/// fight.
	/// </summary>
	public FightFlowTests() {
		EngineHost.RegisterScene("Home", 1, HomeScene.Build);
		EngineHost.RegisterScene("Arena", 2, ArenaScene.Build);
		EngineHost.RegisterScene("Funeral-1", 3, FuneralScene.Build);
		EngineHost.Build(() => new GameObject("SaveManager").AddComponent<SaveManager>());
		Player.Load();
		Player.SetNewCharacter(new CharacterData { name = "Ylva", level = 1, gender = Gender.Female, model = "BasicWarriorFemale" });
		AdventureFactory.Load();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Home");
		EngineHost.Step(2);
		GUI.QueuePress("Fight the bandit");
		EngineHost.Step(2);
		AdventureChoice choice = AdventureManager.Instance.LastChoice;
		// The glory motivation tag is added after the choice and before Fight is pressed, so the
		// arena's cause reads "For Glory".
		choice.tags = choice.tags.Concat(new[] { Adventure.Tag.MotivationGlory }).ToArray();
		GUI.QueuePress("Fight");
		EngineHost.Step(2);
		Assert.Equal("Arena", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void J43_J45_J50_J55_J56_TheFightRunsFromTheIntroToAWinnerAndGoesOn() {
		Combat combat = Combat.Instance;
		Assert.Equal("Bandit of the Ford", combat.warriorTwo.characterData.name);
		EngineHost.Step();
		Assert.Equal(Adventure.Tag.CombatForest, combat.currentLocation.id);
		Assert.True(GameObject.Find("Trees").activeSelf);
		// After one step the location is the forest, its trees are shown and the player stands at
		// x 10.
		Assert.Equal(10f, combat.warriorOne.transform.position.x, 2);
		Assert.Equal("For Glory", ArenaTest.UiText("Cause"));
		Vector3 tap = Camera.main.WorldToScreenPoint(Object.FindObjectOfType<AttackButton>().transform.position);
		// Taps the attack button whenever the hero is Idle in Play, for up to 30 × 300 = 9000
		// steps, until the fight is over.
		Assert.True(EngineHost.RunUntil(() => {
			if (Combat.state == Gamestate.Play && combat.warriorOne.state == Warrior.State.Idle) Input.Click(tap);
			return Combat.state == Gamestate.Over;
		}, 30 * 300));
		Assert.Null(Object.FindObjectOfType<CombatSceneNameRenderer>());
		Assert.True(combat.stats.GetTotalHits() + combat.stats.GetTotalHitsReceived() > 0);
		bool won = combat.warriorOne.IsAlive;
		// Four seconds let the reward texts appear; one of them reads " Glory from ".
		EngineHost.Run(4);
		Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text.Contains(" Glory from "));
		Input.SetKey(KeyCode.Space, true);
		Assert.True(EngineHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Arena", 300));
		// Holding Space leaves the arena: a win goes Home with one victory, a loss goes to the
		// funeral with none.
		Assert.Equal(won ? "Home" : "Funeral-1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(won ? 1 : 0, Player.GetCareerData().victories);
		Assert.True(Player.GetCareerData().combatStats.maxMovement > 0);
	}
}
