/*
 * The player: a singleton that holds the live data of the save (career, character, player data and
 * lifetime stats). Load takes them from SaveManager's local save, Save hands them back to
 * SaveManager, SetNewCharacter starts a new career and ContinueGame loads the region of the saved
 * career. PaySilver and PayEpic spend the career's silver and the player's epic points.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	public static Player Instance { get; private set; }

	public PlayerData playerData;
	public TotalStats totalStats;

	public bool IsLoaded { get; private set; }

	CareerData careerData;
	CharacterData characterData;

	public PlayerController controller {
		get { return PlayerController.Instance; }
	}

	public Warrior CombatController {
		get { return PlayerController.Instance != null ? PlayerController.Instance.combatController : null; }
	}

	void Awake() {
		Instance = this;
	}

	public static CharacterData GetCharacterData() {
		return Instance != null ? Instance.characterData : null;
	}

	public static CareerData GetCareerData() {
		return Instance != null ? Instance.careerData : null;
	}

	public static PlayerData GetPlayerData() {
		return Instance != null ? Instance.playerData : null;
	}

	/// <summary>
	/// Reads the player from the local save, creating the Player object first when there is none.
	/// </summary>
	public static void Load() {
		if (Instance == null) {
			GameObject go = new GameObject("Player");
			go.AddComponent<Player>();
			DontDestroyOnLoad(go);
		}

		GameSaveState save = SaveManager.Instance.LocalSave;
		Instance.careerData = CareerData.LoadSyncV2();
		Instance.characterData = CharacterData.LoadSyncV2();
		Instance.playerData = save.playerData ?? new PlayerData();
		Instance.totalStats = save.totalStats ?? new TotalStats();
		EquipmentPersistentData.InitSyncV2(true);
		Region.current = Instance.careerData.lastRegion;
		GameVersion.Update();
		Instance.IsLoaded = true;
	}

	public static void Save(bool sync = true) {
		SaveManager.Instance.Save(sync);
	}

	/// <summary>
	/// Makes the given character the player's living character with a fresh career, keeps its
	/// gender as the preferred one for the next creation, counts the game in the lifetime stats
	/// and saves.
	/// </summary>
	public static void SetNewCharacter(CharacterData character) {
		character.isAlive = true;
		Instance.characterData = character;
		Instance.careerData = new CareerData();
		Instance.playerData.playerState = PlayerData.State.Home;
		Instance.playerData.preferredGender = character.gender;
		Instance.totalStats.gamesStarted++;
		Instance.totalStats.charactersClan[(int)character.clan]++;
		Save();
	}

	/// <summary>
	/// Goes on with the saved character in the region of its career; the scene's own code resumes
	/// from the saved player state.
	/// </summary>
	public static void ContinueGame() {
		Region.LoadRegion(GetCareerData().lastRegion);
	}

	public static bool PaySilver(int amount) {
		CareerData career = GetCareerData();
		if (career == null || career.money < amount)
			return false;
		career.money -= amount;
		Instance.totalStats.moneySpent += amount;
		return true;
	}

	public static bool PayEpic(int amount) {
		PlayerData data = GetPlayerData();
		if (data == null || data.epicPoints < amount)
			return false;
		data.epicPoints -= amount;
		return true;
	}

	public static void AddEpic(int amount) {
		GetPlayerData().epicPoints += amount;
	}

	public static bool HasMemory(string memory) {
		return GetCareerData() != null && GetCareerData().memories.Contains(memory);
	}

	public static bool HasMoney(int amount) {
		return GetCareerData() != null && GetCareerData().money >= amount;
	}

	public static bool HasPerk(string perkId) {
		return GetCharacterData() != null && GetCharacterData().perks.Contains(perkId);
	}

	public static bool HasTag(Adventure.Tag tag) {
		return GetCareerData() != null && GetCareerData().tags.Contains(tag);
	}
}
