/*
 * Places and describes home-base buildings. Each upgrade id maps through slotsById to an
 * UpgradeSlot, and that slot's int value indexes both the slot transforms and the live building
 * objects, so each slot holds one building object at a time. On Start in the home region, default
 * upgrades are first added to the character's data, then every owned upgrade is spawned through
 * SetBuildingObject, which replaces whatever already sits in that slot. The static helpers sum
 * perk strengths by effect type into display text and compare the slots of available and owned
 * upgrades. Instance is set only while the component is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HomeUpgrade : MonoBehaviour
{
	/// <summary>
	/// Indexed by (int)UpgradeSlot, so its nine entries line up with the nine enum values;
	/// Undefined takes index 0, which no id in slotsById maps to.
	/// </summary>
	[SerializeField]
	private Transform[] buildingSlotPositions = new Transform[9];

	/// <summary>
	/// Holds the spawned building for each slot, indexed the same way as buildingSlotPositions;
	/// entry 1 is the MainBuilding object.
	/// </summary>
	[SerializeField]
	private GameObject[] mainBuildingObjects = new GameObject[9];

	/// <summary>
	/// Declaration order fixes each value's array index, so inserting a member shifts the index of
	/// every slot after it.
	/// </summary>
	public enum UpgradeSlot : int {
		Undefined, 
		MainBuilding,
		Animals,
		FoodStorage,
		Gate,
		HuntingWorkshop,
		Workshop,
		Worship,
		Storage,
	}

	public static HomeUpgrade Instance { get; private set; }

	/// <summary>
	/// Several tier ids share one slot, so spawning a higher tier replaces the lower one; for
	/// example home_main_2 maps to MainBuilding and thus index 1. All worship variants share the
	/// single Worship slot.
	/// </summary>
	public static readonly Dictionary<string, UpgradeSlot> slotsById = new Dictionary<string, UpgradeSlot>
	{
		{ "home_main_0", UpgradeSlot.MainBuilding },
		{ "home_main_1", UpgradeSlot.MainBuilding },
		{ "home_main_2", UpgradeSlot.MainBuilding },
		{ "home_main_3", UpgradeSlot.MainBuilding },
		{ "home_animals_0", UpgradeSlot.Animals },
		{ "home_animals_1", UpgradeSlot.Animals },
		{ "home_animals_2", UpgradeSlot.Animals },
		{ "home_animals_3", UpgradeSlot.Animals },
		{ "home_food_storage_1", UpgradeSlot.FoodStorage },
		{ "home_food_storage_2", UpgradeSlot.FoodStorage },
		{ "home_gate_0", UpgradeSlot.Gate },
		{ "home_gate_1", UpgradeSlot.Gate },
		{ "home_hunting_1", UpgradeSlot.HuntingWorkshop },
		{ "home_hunting_2", UpgradeSlot.HuntingWorkshop },
		{ "home_storage_1", UpgradeSlot.Storage },
		{ "home_workshop_1", UpgradeSlot.Workshop },
		{ "home_workshop_2", UpgradeSlot.Workshop },
		{ "home_workshop_3", UpgradeSlot.Workshop },
		{ "home_worship_christian_1", UpgradeSlot.Worship },
		{ "home_worship_christian_2", UpgradeSlot.Worship },
		{ "home_worship_christian_3", UpgradeSlot.Worship },
		{ "home_worship_pagan_1", UpgradeSlot.Worship },
		{ "home_worship_pagan_2", UpgradeSlot.Worship },
		{ "home_worship_pagan_3", UpgradeSlot.Worship },
		{ "home_worship_worldly_1", UpgradeSlot.Worship },
		{ "home_worship_worldly_2", UpgradeSlot.Worship },
	};

	/// <summary>
	/// Keyed by the same ids as slotsById; each _0 id costs 0, as do all three default buildings.
	/// </summary>
	public static readonly Dictionary<string, int> upgradeCosts = new Dictionary<string, int>
		{
			{ "home_main_0", 0 },
			{ "home_main_1", 150 },
			{ "home_main_2", 350 },
			{ "home_main_3", 850 },
			{ "home_animals_0", 0 },
			{ "home_animals_1", 140 },
			{ "home_animals_2", 300 },
			{ "home_animals_3", 600 },
			{ "home_food_storage_1", 80 },
			{ "home_food_storage_2", 200 },
			{ "home_gate_0", 0 },
			{ "home_gate_1", 250 },
			{ "home_hunting_1", 170 },
			{ "home_hunting_2", 400 },
			{ "home_storage_1", 200 },
			{ "home_workshop_1", 140 },
			{ "home_workshop_2", 310 },
			{ "home_workshop_3", 700 },
			{ "home_worship_christian_1", 120 },
			{ "home_worship_christian_2", 350 },
			{ "home_worship_christian_3", 900 },
			{ "home_worship_pagan_1", 120 },
			{ "home_worship_pagan_2", 300 },
			{ "home_worship_pagan_3", 700 },
			{ "home_worship_worldly_1", 170 },
			{ "home_worship_worldly_2", 350 },
		};

	/// <summary>
	/// GetDefaultBuildings returns the buildings in this order.
	/// </summary>
	private static readonly string[] defaultBuildingIds = new string[] { "home_main_0", "home_gate_0", "home_animals_0" };
	/// <summary>
	/// Filled once by the defaultBuildings getter, then shared by every instance for the life of
	/// the process.
	/// </summary>
	private static List<Perk> _defaultBuildings;

    /// <summary>
    /// OnDisable clears Instance, so static callers see null while no enabled HomeUpgrade exists.
    /// </summary>
    void OnEnable()
    {
		Instance = this;
    }

	void OnDisable()
	{
		Instance = null;
	}

	// Use this for initialization
	void Start()
	{
		// Outside the home region, nothing is added or spawned.
		if (Region.current == RegionId.Home)
		{
			// Defaults are added first so the spawn loop below also places them; an id the
			// character already owns is not added twice.
			List<Perk> defaultHomeUpgrades = GetDefaultBuildings();
			for (int i = 0; i < defaultHomeUpgrades.Count; i++)
			{
				if(!Player.GetCharacterData().homeUpgrades.Any(building => building.id == defaultHomeUpgrades[i].id))
					Player.GetCharacterData().AddHomeUpgrade(defaultHomeUpgrades[i]);
			}

			// Upgrades that share a slot replace each other, so the last one in the list stays in
			// the scene.
			for (int i = 0; i < Player.GetCharacterData().homeUpgrades.Count; i++)
			{
				SetBuildingObject(Player.GetCharacterData().homeUpgrades[i].id);
			}
		}
	}

	/// <summary>
	/// Builds the list lazily on first access by passing each id in defaultBuildingIds to Perk.Get.
	/// </summary>
	private static List<Perk> defaultBuildings
	{
		get
		{
			if (_defaultBuildings == null)
			{
				_defaultBuildings = new List<Perk>();
				for (int i = 0; i < defaultBuildingIds.Length; i++)
				{
					_defaultBuildings.Add(Perk.Get(defaultBuildingIds[i]));
				}
			}
			return _defaultBuildings;
		}
	}

	/// <summary>
	/// Spawns the prefab for id at its slot's transform and stores it as that slot's current
	/// object.
	/// </summary>
	public void SetBuildingObject(string id)
	{
		// Only the home and arena-home scenes, compared case-insensitively, get objects; in any
		// other scene the method returns at once.
		if (SceneManager.GetActiveScene().name.ToLower() != "home")
		{
			if (SceneManager.GetActiveScene().name.ToLower() != "arena-home")
				return;
		}

		var buildingResource = Resources.Load("Buildings/" + id) as GameObject;
		// A missing prefab leaves the slot's current object untouched; the warning is logged only
		// in debug builds.
		if (!buildingResource)
		{
			if (Debug.isDebugBuild)
				Debug.LogWarning("Building prefab " + id + " not found");
			return;
		}

		// The old object is destroyed first, so each slot keeps a single building.
		if (GetCurrentBuildingObject(id) != null)
			Destroy(GetCurrentBuildingObject(id));

		// id must be a key of slotsById here, because the indexer throws for any other id.
		int index = (int)slotsById[id];

		if (mainBuildingObjects != null && index < mainBuildingObjects.Length)
		{
			mainBuildingObjects[index] = Instantiate(buildingResource, GetBuildingSlotPos(id).position, GetBuildingSlotPos(id).rotation);
			if (slotsById[id] == UpgradeSlot.MainBuilding)
			{
				// Only the main building is parented under this object; OutlineCMFindRenderer, if
				// present, then has Init called again.
				mainBuildingObjects[(int)slotsById[id]].transform.parent = transform;
				if (GetComponent<OutlineCMFindRenderer>() != null)
				{
					GetComponent<OutlineCMFindRenderer>().Init();
				}
			}
		}
	}

	public GameObject GetCurrentBuildingObject(string id)
	{
		if (slotsById.ContainsKey(id))
		{
			return GetCurrentBuildingObject(slotsById[id]);
		}
		return null;
	}

	/// <summary>
	/// Returns null for an index past the array end; otherwise returns the stored entry, which may
	/// itself be null for an empty slot.
	/// </summary>
	public GameObject GetCurrentBuildingObject(UpgradeSlot slot)
	{
		int index = (int)slot;
		if (index < mainBuildingObjects.Length)
		{
			return mainBuildingObjects[index];
		}
		return null;
	}

	/// <summary>
	/// An unknown id logs an error and returns null.
	/// </summary>
	public Transform GetBuildingSlotPos(string id)
	{
		if (slotsById.ContainsKey(id))
		{
			return GetBuildingSlotPos(slotsById[id]);
		}
		Debug.LogError("No slot for " + id);
		return null;
	}

	public Transform GetBuildingSlotPos(UpgradeSlot slot)
	{
		int index = (int)slot;
		if (index < buildingSlotPositions.Length)
		{
			return buildingSlotPositions[index];
		}
		return null;
	}

	public static List<Perk> GetDefaultBuildings()
	{
		return defaultBuildings;
	}

	/// <summary>
	/// Sums strength per effect type, skipping None, then joins one part per type with ", ". The
	/// listed glory, recovery, money and speed types show the sum as a percentage: Money perks of
	/// 0.05 and 0.1 total 0.15, shown as +15%. Other types show the rounded sum, so 2.4 and 1.3
	/// give +4. An empty list yields an empty string.
	/// </summary>
	public static string MakeHomeUpgradePerkText(List<Perk> upgrades)
	{
		string result = string.Empty;
		Dictionary<Perk.EffectType, float> symmarizedUpgradePerks = new Dictionary<Perk.EffectType, float>();
		for (int i = 0; i < upgrades.Count; i++)
		{
			if (upgrades[i].effectType == Perk.EffectType.None)
				continue;

			if (!symmarizedUpgradePerks.ContainsKey(upgrades[i].effectType))
			{
				symmarizedUpgradePerks.Add(upgrades[i].effectType, upgrades[i].strength);
			}
			else
			{
				symmarizedUpgradePerks[upgrades[i].effectType] += upgrades[i].strength;
			}
		}

		foreach (KeyValuePair<Perk.EffectType, float> entry in symmarizedUpgradePerks)
		{
			if (entry.Key == Perk.EffectType.TitleGlory || 
				entry.Key == Perk.EffectType.AllGlory || 
				entry.Key == Perk.EffectType.CombatGlory ||
				entry.Key == Perk.EffectType.DeathGlory ||
				entry.Key == Perk.EffectType.DefenseRecovery ||
				entry.Key == Perk.EffectType.Money ||
				entry.Key == Perk.EffectType.Speed ||
				entry.Key == Perk.EffectType.StaminaRecovery)
			{
				if (result != string.Empty)
				{
					result += ", ";
				}
				result += Perk.GetEffectTypeTitle(entry.Key) + " +" + Mathf.RoundToInt(100 * entry.Value) + "%";
			}
			else
			{
				if (result != string.Empty)
				{
					result += ", ";
				}
				result += Perk.GetEffectTypeTitle(entry.Key) + " +" + Mathf.RoundToInt(entry.Value);
			}

		}
		
		return result;
	}

	/// <summary>
	/// Formats the same way as the single-list overload, but a perk counts only when
	/// Perk.IsActiveBeforeCombat accepts its condition for this character and opponent.
	/// </summary>
	public static string MakeHomeUpgradePerkText(CharacterData character, List<Perk> upgrades, CharacterData opponent)
	{
		string result = string.Empty;
		Dictionary<Perk.EffectType, float> symmarizedUpgradePerks = new Dictionary<Perk.EffectType, float>();
		for (int i = 0; i < upgrades.Count; i++)
		{
			if (upgrades[i].effectType == Perk.EffectType.None)
				continue;

			if (Perk.IsActiveBeforeCombat(upgrades[i].condition, character, opponent, true))
			{
				if (!symmarizedUpgradePerks.ContainsKey(upgrades[i].effectType))
				{
					symmarizedUpgradePerks.Add(upgrades[i].effectType, upgrades[i].strength);
				}
				else
				{
					symmarizedUpgradePerks[upgrades[i].effectType] += upgrades[i].strength;
				}
			}
		}

		foreach (KeyValuePair<Perk.EffectType, float> entry in symmarizedUpgradePerks)
		{
			if (entry.Key == Perk.EffectType.TitleGlory ||
				entry.Key == Perk.EffectType.AllGlory ||
				entry.Key == Perk.EffectType.CombatGlory ||
				entry.Key == Perk.EffectType.DeathGlory ||
				entry.Key == Perk.EffectType.DefenseRecovery ||
				entry.Key == Perk.EffectType.Money ||
				entry.Key == Perk.EffectType.Speed ||
				entry.Key == Perk.EffectType.StaminaRecovery)
			{
				if (result != string.Empty)
				{
					result += ", ";
				}
				result += Perk.GetEffectTypeTitle(entry.Key) + " +" + Mathf.RoundToInt(100 * entry.Value) + "%";
			}
			else
			{
				if (result != string.Empty)
				{
					result += ", ";
				}
				result += Perk.GetEffectTypeTitle(entry.Key) + " +" + Mathf.RoundToInt(entry.Value);
			}

		}

		return result;
	}

	/// <summary>
	/// Returns true as soon as one available building falls in a slot where the character has
	/// nothing yet. Ids outside slotsById all resolve to Undefined, so they match each other.
	/// </summary>
	public static bool NewBuildingsAvailable(CharacterData characterData)
	{
		List<Perk> availableHomeUpgrades = Perk.GetAvailableBuildingPerkList(characterData);

		for (int i = 0; i < availableHomeUpgrades.Count; i++)
		{
			bool sameSlot = false;
			for (int j = 0; j < characterData.homeUpgrades.Count; j++)
			{
				if (GetSlot(availableHomeUpgrades[i].id) == GetSlot(characterData.homeUpgrades[j].id))
				{
					sameSlot = true;
					break;
				}
			}
			if (!sameSlot)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true when any available building shares the given building's slot; tiers are not
	/// compared.
	/// </summary>
	public static bool BuildingHasUpgradeAvailable(CharacterData characterData, Perk building)
	{
		List<Perk> availableHomeUpgrades = Perk.GetAvailableBuildingPerkList(characterData);
		HomeUpgrade.UpgradeSlot buildingSlot = GetSlot(building.id);
		for (int i = 0; i < availableHomeUpgrades.Count; i++)
		{
			if (GetSlot(availableHomeUpgrades[i].id) == buildingSlot)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Falls back to Undefined for an id not in slotsById.
	/// </summary>
	public static HomeUpgrade.UpgradeSlot GetSlot(string upgradeId)
	{
		UpgradeSlot result = UpgradeSlot.Undefined;
		if (slotsById.ContainsKey(upgradeId))
			result = slotsById[upgradeId];

		return result;
	}
}
