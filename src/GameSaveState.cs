/*
 * Serializable record of everything a saved game holds: career, player, stats, character, unlocks,
 * equipment, message state, opponents, achievements and version info. Every field is initialised
 * to an empty instance or empty string, so a freshly created state has no null members. The
 * container classes below each wrap a single list in its own serializable type.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameSaveState {
	/// <summary>
	/// Starts empty; nothing here assigns a value.
	/// </summary>
	public string guid = string.Empty;
	
	public CareerData careerData = new CareerData();
	public PlayerData playerData = new PlayerData();

	public TotalStats totalStats = new TotalStats ();
	public CharacterData characterData = new CharacterData();
	public UnlockedItemsContainer unlocks = new UnlockedItemsContainer();
	public PersistentEquipmentContainer persistentEquipment = new PersistentEquipmentContainer();
	public PriorityMessageReadContainer readMessages = new PriorityMessageReadContainer();
	public PriorityMessageConsumedContainer consumedMessageActions = new PriorityMessageConsumedContainer();
	public OpponentContainerList opponents = new OpponentContainerList ();
	public string lastDevice = string.Empty;
	/// <summary>
	/// Achievement progress is kept as plain strings rather than structured lists.
	/// </summary>
	public string completedAchievements = string.Empty;
	public string completedAchievementParts = string.Empty;

	public VersionInfo versionInfo = new VersionInfo ();

}


/// <summary>
/// Each container holds exactly one list, created empty so it can be added to straight away.
/// </summary>
[Serializable]
public class UnlockedItemsContainer {
	public List<UnlockManager.Unlockable> unlocks = new List<UnlockManager.Unlockable>();
}

[Serializable]
public class PersistentEquipmentContainer {
	public List<string> equipment = new List<string>();
}

[Serializable]
public class PriorityMessageReadContainer {
	public List<string> read = new List<string>();
}

[Serializable]
public class PriorityMessageConsumedContainer {
	public List<string> consumed = new List<string>();
}
