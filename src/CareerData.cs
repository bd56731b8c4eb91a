/*
 * Holds a career's persistent progress: counters, tag, choice, adventure and memory lists, region
 * positions and hunt counts. Unity's serializer cannot store a Dictionary, so PlayerPositionData
 * and HuntingData mirror their dictionaries into parallel key and value lists. GetSerializable
 * fills those lists before saving, and every loader rebuilds the dictionaries from them. Careers
 * are loaded from the current local save, from a named serialized entry, or from legacy per-key
 * strings. The last of these assigns version 1 when none is stored, so Aging applies the older
 * formula.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class PlayerPositionData : ISerializationCallbackReceiver
{
	/// <summary>
	/// Live data used by the game. Only the two lists below are written to disk.
	/// </summary>
	[System.NonSerialized]
	public Dictionary<RegionId, Vector3> data = new Dictionary<RegionId, Vector3>();
	
	[SerializeField]
	private List<RegionId> keys = new List<RegionId>();
	
	[SerializeField]
	private List<Vector3> values = new List<Vector3>();

	public void OnAfterDeserialize()
	{
		// Clearing first lets this run more than once, because the loaders call it explicitly as
		// well. Keys must be unique and have a value at the same index, since Add throws on a
		// repeated key.
		data.Clear();
		
		for(int i = 0; i < keys.Count; i++)
		{
			data.Add(keys[i], values[i]);
		}
	}
	
	public void OnBeforeSerialize()
	{
		// Rebuilds both lists in dictionary enumeration order, which keeps index i of keys paired
		// with index i of values.
		keys.Clear();
		values.Clear();
		
		foreach(var kvp in data)
		{
			keys.Add(kvp.Key);
			values.Add(kvp.Value);
		}
	}

}

/// <summary>
/// Same flattening scheme as PlayerPositionData, here for hunt counts keyed by a string id.
/// </summary>
[System.Serializable]
public class HuntingData : ISerializationCallbackReceiver
{
	[System.NonSerialized]
	public Dictionary<string, int> data = new Dictionary<string, int>();
	
	[SerializeField]
	private List<string> keys = new List<string>();
	
	[SerializeField]
	private List<int> values = new List<int>();
	
	public void OnAfterDeserialize()
	{
		data.Clear();
		
		for(int i = 0; i < keys.Count; i++)
		{
			data.Add(keys[i], values[i]);
		}
	}
	
	public void OnBeforeSerialize()
	{
		keys.Clear();
		values.Clear();
		
		foreach(var kvp in data)
		{
			keys.Add(kvp.Key);
			values.Add(kvp.Value);
		}
	}
	
}

[System.Serializable]
public class CareerData
{
	public bool gameStarted;
	
	public int victories;
	public int glory;
	public int experience;
	public RegionId lastRegion = RegionId.Home;
	public int money = 0;
	
	public List<Adventure.Tag> tags;
	public List<string> memories;
	public List<int> choices;
	public List<int> adventures;
	public LifeTitle title;
	
	public PlayerPositionData positions;

	public HuntingData huntCounts;
	public int version;

	public int[] defeatedClans;
	public int[] defeatedReligions;
	public CombatStats combatStats;
	
	public CareerData()
	{
		tags = new List<Adventure.Tag>();
		memories = new List<string>();
		choices = new List<int>();
		adventures = new List<int>();
		// One counter slot per declared Clan value, and likewise per Religion below.
		defeatedClans = new int[Enum.GetValues(typeof(Clan)).Length];
		defeatedReligions = new int[Enum.GetValues(typeof(Religion)).Length];
		combatStats = new CombatStats();
		huntCounts = new HuntingData();
		lastRegion = RegionId.Home;
		positions = new PlayerPositionData();
		// New careers start at version 2, so their aging depends on victories only.
		version = 2;
	}

	public void AddGlory(int amount)
	{
		glory += amount;
	}

	public int GetHuntCount(string id)
	{
		if (huntCounts.data.ContainsKey(id))
		{
			return huntCounts.data[id];
		}else{
			return 0;
		}
	}

	public void AddHunt(string id)
	{
		if (huntCounts.data.ContainsKey(id))
		{
			huntCounts.data[id]++;
		}else{
			
			// The first hunt of an id starts its count at 1.
			huntCounts.data.Add(id, 1);
		}
	}

	public Vector3 GetRegionPosition(RegionId region)
	{
		if (positions.data.ContainsKey(region))
		{
			return positions.data[region];
		}else{

			// An unvisited region returns the origin, so callers cannot tell it apart from a
			// position actually saved at zero.
			return Vector3.zero;
		}
	}

	public void SetRegionPosition(RegionId region, Vector3 position)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("Setting region " + region + " position to " + position);
		}

		if (positions.data.ContainsKey(region))
		{
			positions.data[region] = position;
		}else{
			positions.data.Add(region, position);
		}
	}

	public static CareerData LoadSyncV2()
	{
		CareerData data = SaveManager.Instance.LocalSave.careerData;
		if (data == null)
		{
			data = new CareerData();

		}
		// Rebuilds the dictionaries from their serialized lists. A freshly constructed career
		// simply ends up with empty ones.
		data.huntCounts.OnAfterDeserialize();
		data.positions.OnAfterDeserialize();
		return data; 
	}
		
	public static CareerData LoadSyncV1()
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("Loading CareerData");
		}
		CareerData data = SaveManager.Instance.GetSerializable<CareerData>("Career");

		if (data == null)
		{
			data = new CareerData();
		}
		
		data.huntCounts.OnAfterDeserialize();
		data.positions.OnAfterDeserialize();

		return data;
	}

	public static CareerData GetLegacy(SaveManagers.SaveManagerLegacy saveManager)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("Loading Legacy CareerData");
		}
		CareerData data = new CareerData();
		data.gameStarted = saveManager.GetBool("career_gamestarted");
		data.victories = saveManager.GetInt("career_victories");
		data.glory = saveManager.GetInt("career_glory");
		data.experience = saveManager.GetInt("career_experience");
		data.money = saveManager.GetInt("career_money");
		
		string tagText = saveManager.GetString("career_tags");
		if (tagText != null && tagText != string.Empty)
		{
			int tag = -1;
			string[] tags = tagText.Split(';');
			data.tags = new List<Adventure.Tag>();
			for (int i = 0; i < tags.Length; i++)
			{
				tag = -1;
				if (int.TryParse(tags[i], out tag))
				{
					data.tags.Add((Adventure.Tag)tag);
				}
			}
		}
		
		string choiceText = saveManager.GetString("career_choices");
		if (choiceText != null && choiceText != string.Empty)
		{
			int choice = -1;	
			string[] choices = choiceText.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
			data.choices = new List<int>();
			for (int i = 0; i < choices.Length; i++)
			{
				choice = -1;
				if (int.TryParse(choices[i], out choice))
				{
					data.choices.Add(choice);
				}
			}
		}
		
		string advText = saveManager.GetString("career_adventures");
		if (advText != null && advText != string.Empty)
		{
			int adv = -1;	
			string[] advs = advText.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
			data.adventures = new List<int>();
			for (int i = 0; i < advs.Length; i++)
			{
				if (int.TryParse(advs[i], out adv))
				{
					data.adventures.Add(adv);
				}
			}
		}		
		
		string memoryText = saveManager.GetString("career_memories");
		data.memories = new List<string>(memoryText.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries));

		string defeatedClanText = saveManager.GetString("career_defeatedclans");
		if (defeatedClanText != null && defeatedClanText != string.Empty)
		{
			// StringSplitOptions.None keeps empty entries so positions stay aligned with enum
			// slots: "2;;5" gives 2, 0, 5. Entries beyond the enum count are ignored.
			string[] strNums = defeatedClanText.Split(new char[]{';'}, StringSplitOptions.None);
			int result = 0;
			for (int i = 0; i < strNums.Length && i < data.defeatedClans.Length; i++)
			{
				if (int.TryParse(strNums[i], out result))
				{
					data.defeatedClans[i] = result;
				}else{
					data.defeatedClans[i] = 0;
				}
			}
		}
		
		string defeatedReligionText = saveManager.GetString("career_defeatedreligions");
		if (defeatedReligionText != null && defeatedReligionText != string.Empty)
		{
			string[] strNums = defeatedReligionText.Split(new char[]{';'}, StringSplitOptions.None);
			int result = 0;
			for (int i = 0; i < strNums.Length && i < data.defeatedReligions.Length; i++)
			{
				if (int.TryParse(strNums[i], out result))
				{
					data.defeatedReligions[i] = result;
				}else{
					data.defeatedReligions[i] = 0;
				}
			}
		}

		string huntingText = saveManager.GetString("career_huntcounts");
		if (huntingText != null && huntingText != string.Empty)
		{
			string[] keyValPairs = huntingText.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
			
			for (int i = 0; i < keyValPairs.Length; i++)
			{
				// Each entry must be "id:count". Entries with any other shape or a non-numeric
				// count are skipped, and a repeated id throws on Add.
				string[] splitPair = keyValPairs[i].Split(new char[]{':'}, StringSplitOptions.RemoveEmptyEntries);
				if (splitPair.Length == 2)
				{
					int count = 0;
					if (int.TryParse(splitPair[1], out count))
					{
						data.huntCounts.data.Add(splitPair[0], count);
					}
				}
			}
			
		}

		data.title = new LifeTitle(saveManager.GetString("career_title_text"), saveManager.GetInt("career_title_glory"));
		
		data.combatStats = CombatStats.Get(CombatStats.Level.Character);

		//only use in legacy save conversion
		data.SetRegion((RegionId)saveManager.GetInt("career_lastregion"));
		
		string[] posText = saveManager.GetString("career_position_regions").Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
		int regInt = 0;
		for (int i = 0; i < posText.Length; i++)
		{
			if (int.TryParse(posText[i], out regInt))
			{
				// A missing vector only logs a warning in debug builds, and whatever GetVector3
				// returns is still stored for that region.
				if (!saveManager.HasVector3("career_positions_" + posText[i].ToString().ToLower()) && GameVersion.ShouldDebug())
				{
					Debug.LogWarning("career_positions_" + posText[i].ToString().ToLower() + " not found!");
				}
				data.positions.data.Add((RegionId)regInt, saveManager.GetVector3("career_positions_" + posText[i].ToString().ToLower()));
			}
		}

		if (saveManager.HasInt("career_version"))
		{
			data.version = saveManager.GetInt("career_version");
		}else{
			data.version = 1;
		}

		return data;
	}

	public void SetRegion(RegionId region)
	{
		lastRegion = region;
		Region.current = region;
	}
	
	public CareerData GetSerializable()
	{
		// Must run before the career is handed to the serializer, or the lists hold stale
		// contents. It returns this same instance.
		huntCounts.OnBeforeSerialize();
		positions.OnBeforeSerialize();
		return this;
	}
	
	public int CountTagInstances(Adventure.Tag tag)
	{
		int count = 0;
		// Tags can repeat, so this counts every occurrence.
		for (int i = 0; i < tags.Count; i++)
		{
			if (tags[i] == tag)
				count++;
		}

		return count;
	}
}
