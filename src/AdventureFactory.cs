/*
 * Loads adventure content (entry points, screens, choices and characters) from Resources assets
 * and pipe-separated text, and places weighted random entry points into the scene's slots. Entry
 * points sit in a lazily filled static dictionary that CreateEntryPoints, GetScreen and GetChoice
 * all read. CreateEntryPoints filters them by requirements and by the current region, counts them
 * per region, makes one weighted pick per slot and instantiates a prefab through LoadEntryPoint,
 * which attaches the starting screen from GetScreen. Screens and choices are looked up by loading
 * the adventure asset for an entry point id, or by scanning every adventure asset when that id is
 * unknown. The text parsers split rows on '\n' and columns on '|', and skip rows with fewer than
 * two columns.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// FACTORY FUNCTIONS.
/// </summary>
public static class AdventureFactory
{
	/// <summary>
	/// The directory of the file containing all entrypoints
	/// </summary>
	public static string entrypointFile = string.Empty;

	/// <summary>
	/// The directory of the file containing all screens
	/// </summary>
	public static string screenFile = string.Empty;

	/// <summary>
	/// The directory of the file containing all choices
	/// </summary>
	public static string choiceFile = string.Empty;

	/// <summary>
	/// The directory of the file containing all characters
	/// </summary>
	public static string characterFile = string.Empty;

	/// <summary>
	/// Dictionary of all entrypoints
	/// </summary>
	public static Dictionary<int, AdventureEntryPoint> entryPoints 
	{
		// The first read fills the cache from the entry point assets, so callers never need to
		// call Load first.
		get
		{
			if (_entryPoints == null) _entryPoints = GetAllEntryPoints();
			return _entryPoints;
		}
		private set 
		{
			_entryPoints = value;
		}
	}
	static Dictionary<int, AdventureEntryPoint> _entryPoints = null;

	/// <summary>
	/// Dictonary of loaded adventure screens
	/// </summary>
	static Dictionary<int, AdventureScreen> screens { get { return _screens; } set { _screens = value; } }
	static Dictionary<int, AdventureScreen> _screens = null;

	/// <summary>
	/// Dictionary of loaded adventure choices
	/// </summary>
	static Dictionary<int, AdventureChoice> choices 
	{
		get 
		{
			// Created on first access, so ClearMemory can call Clear without a null check.
			if (_choices == null) _choices = new Dictionary<int, AdventureChoice>();
			return _choices;
		}
		set 
		{
			_choices = value;
		}
	}
	static Dictionary<int, AdventureChoice> _choices = null;

	/// <summary>
	/// Method called when sitemap is ready.
	/// </summary>
	public static event System.Action OnInitReady;

	/// <summary>
	/// Each slot in the sitemap that corresponds to an entry point for an AdventureSource
	/// </summary>
	public static Transform[] entryPointSlots;

	/// <summary>
	/// List of entry points that are currently available
	/// </summary>
	public static List<AdventureEntryPoint> availableAdventures;

	/// <summary>
	/// Returns 0 before CreateEntryPoints has built the counts, and for any region that had no
	/// eligible entry point.
	/// </summary>
	public static int GetRegionEntrypointCount(RegionId region)
	{
		if (regionEntrypointCounts == null || ! regionEntrypointCounts.ContainsKey(region)) return 0;
		return regionEntrypointCounts[region];
	}

	/// <summary>
	/// Counts entry points whose requirements are met, in every region and not just the current
	/// one; it is rebuilt only by the non-tutorial branch of CreateEntryPoints.
	/// </summary>
	public static Dictionary<RegionId, int> regionEntrypointCounts;

	/// <summary>
	/// Adds an Adventure source in each available slot, based on random choice out of all available entrypoints
	/// </summary>
	public static void CreateEntryPoints() 
	{
		// Requires a scene object with this exact name and a TransformArray component; index i of
		// its array is slot id i.
		TransformArray transformArray = GameObject.Find("AdventureEntryPointSlots").GetComponent<TransformArray>();
		entryPointSlots = transformArray.array;

		// The list is reused between calls, so references held elsewhere see the new contents.
		if (availableAdventures == null) availableAdventures = new List<AdventureEntryPoint>();
		else availableAdventures.Clear();

		// First-time player at Home: only entry point 45 is offered, and its giverId is passed as
		// the slot index. This branch leaves regionEntrypointCounts as it was.
		if (Region.current == RegionId.Home && Player.GetCharacterData().level == 1 && Player.GetCareerData().choices.Count == 0)
		{
			availableAdventures.Add(entryPoints[45]);
			LoadEntryPoint(entryPoints[45].giverId, entryPoints[45]);
		}
		
		else
		{
			// Refilled for each slot below with the candidates whose giver maps to that slot.
			List<AdventureEntryPoint> eligibleEntrypoints = new List<AdventureEntryPoint>();

			// Works on a copy of the values, so the removals below do not change the cached
			// dictionary.
			List<AdventureEntryPoint> allEntryPoints = entryPoints.Values.ToList();

			// Recounted on every call so the totals match the player's current state.
			if (regionEntrypointCounts == null) regionEntrypointCounts = new Dictionary<RegionId, int>();
			else regionEntrypointCounts.Clear();

			if (UnityEngine.Debug.isDebugBuild) Debug.Log("AdventureFactory.CreateEntryPoints(), allEntryPoints=" + allEntryPoints.Count + " entryPointSlots=" + entryPointSlots.Length);

			// Each removal steps i back one so the element that moved into position i is checked
			// next.
			for (int i = 0; i < allEntryPoints.Count; i++)
			{
				if (! allEntryPoints[i].RequirementsMet()) 
				{
					allEntryPoints.RemoveAt(i); i--; continue;
				}

				// Counting happens before the region filter so every region's total includes entry
				// points shown elsewhere.
				RegionId destRegion = Region.GetEntrypointRegion(allEntryPoints[i].giverId);
				if (regionEntrypointCounts.ContainsKey(destRegion))
					regionEntrypointCounts[destRegion]++; 
				else regionEntrypointCounts.Add(destRegion, 1);

				if (destRegion != Region.current)
				{
					allEntryPoints.RemoveAt(i); i--; continue; 
				}
			}
			
			// Slot id is the giver id minus the current region's offset, e.g. offset 20 and
			// giverId 23 put the entry point in slot 3.
			for (int slotId = 0; slotId < entryPointSlots.Length; slotId++)
			{
				int totalWeight = 0;
				eligibleEntrypoints.Clear();
				for (int j = 0; j < allEntryPoints.Count; j++) 
				{
					if (allEntryPoints[j].giverId - Region.entrypointOffsets[Region.current] == slotId)
					{
						eligibleEntrypoints.Add(allEntryPoints[j]);
						totalWeight += GetPickWeight(allEntryPoints[j]);
						// Removing matched entries shrinks the list searched for later slots; j is
						// stepped back to keep the index valid.
						allEntryPoints.RemoveAt(j); j--;
					}
				}

				// A null slot transform leaves that slot empty even when candidates exist.
				if (eligibleEntrypoints.Count > 0 && entryPointSlots[slotId] != null)
				{
					// Random.Range with int arguments excludes the upper bound, so rand runs from
					// 1 to totalWeight. If every weight is 0, rand is 1 and no candidate is
					// picked.
					int rand = Random.Range(1, totalWeight + 1);
					totalWeight = 0;
					for (int j = 0; j < eligibleEntrypoints.Count; j++)
					{
						// Cumulative-weight pick: with weights 4 and 2, rand 1–4 picks the first
						// and 5–6 the second.
						if (rand <= GetPickWeight(eligibleEntrypoints[j]) + totalWeight)
						{
							LoadEntryPoint(slotId, eligibleEntrypoints[j]);
							availableAdventures.Add(eligibleEntrypoints[j]);
							break;
						}

						totalWeight += GetPickWeight(eligibleEntrypoints[j]);
					}
				}
				
			}
		}

		// Raised after either branch, once all slots have been filled.
		if (OnInitReady != null) OnInitReady();
	}

	// Reduce chances to show to be weighted
	private static int GetPickWeight(AdventureEntryPoint entrypoint)
	{
		// Entry points the player has already played keep a quarter of their weight, rounded up:
		// weight 10 becomes 3 and weight 1 stays 1, so a positive weight never drops to zero.
		return Player.GetCareerData().adventures.Contains(entrypoint.id) ? Mathf.CeilToInt(entrypoint.weight * 0.25f) : entrypoint.weight;
	}

	/// <summary>
	/// Adds the entrypoint to the slot
	/// </summary>
	/// <param name="slotId"></param>
	/// <param name="entrypoint"></param>
	private static void LoadEntryPoint(int slotId, AdventureEntryPoint entrypoint)
	{
		// Prefab names use the slot id plus the region offset, which for the non-tutorial branch
		// equals the giver id.
		GameObject prefab = Resources.Load("EntryPoints/entrypoint_" + (slotId + Region.entrypointOffsets[Region.current])) as GameObject;
		if (!prefab)
		{
			if (UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't load entrypoint " + entrypoint.id + " for slot " + slotId);
			return;
		}

		// Spawned at the slot's position and rotation, then parented to it below so it moves with
		// the slot.
		GameObject entrypointObject = Object.Instantiate(prefab, entryPointSlots[slotId].position, entryPointSlots[slotId].rotation);

		AdventureSource source = entrypointObject.GetComponent<AdventureSource>();
		
		entrypointObject.transform.parent = entryPointSlots[slotId];

		source.entryPoint = entrypoint;

		// Resolves the first screen from the entry point's own adventure asset through GetScreen.
		source.screen = GetScreen(entrypoint.screenId, entrypoint.id);
	}

	/// <summary>
	/// Updates the system prior to generating a world map. Reads all entry points
	/// </summary>
	public static void Load()
	{
		// Reads the entry point cache, which the lazy getter fills if empty.
		if (UnityEngine.Debug.isDebugBuild) Debug.Log("Loading AdventureFactory");
		
		if (entryPoints == null)
		{
			entryPoints = GetAllEntryPoints();
		}

		// Drops any previously cached choices.
		choices = new Dictionary<int, AdventureChoice>();
	}

	
	/// <summary>
	/// Generic characters are looked up first; only when none has this id is the per-id character
	/// asset loaded, copied and unloaded again.
	/// </summary>
	public static CharacterData GetCharacter(int id)
	{
		GenericCharactersScriptableObject characters = GenericCharactersScriptableObject.GetInstance();
		CharacterData data = characters.GetCharacterBase(id);
		if (data == null)
		{
			CharacterDataScriptableObject character = null;
			character = Resources.Load<CharacterDataScriptableObject>(GetCharacterResourcePath(id));

			data = character.GetCharacter();
			
			Resources.UnloadAsset(character);
			
			if (GameVersion.ShouldDebug()) Debug.Log("Got unique character " + data.name);
		}
		else
		{
			if (GameVersion.ShouldDebug()) Debug.Log("Got generic character " + data.name);
		}
		
		return data;
	}

	/// <summary>
	/// Loads every character asset and keeps those not overridden by a generic character of the
	/// same id; duplicate ids make Dictionary.Add throw.
	/// </summary>
	public static Dictionary<int, CharacterData> GetAllCharactersFromDisk()
	{
		Dictionary<int, CharacterData> dict = new Dictionary<int, CharacterData>();
		CharacterDataScriptableObject[] characters = Resources.LoadAll<CharacterDataScriptableObject>("Adventures/Characters");
		List<Object> toRemove = new List<Object>();
		foreach (CharacterDataScriptableObject character in characters)
		{
			CharacterData data = character.GetCharacter();
			CharacterData baseData = GenericCharactersScriptableObject.GetInstance().GetCharacterBase(data.id);
			if (baseData != null)
			{
				if (GameVersion.ShouldDebug()) Debug.Log(data.name + " sent to the furnace");
				toRemove.Add(character);
			}
			else
			{
				dict.Add(data.id, data);
			}
		}
		
		// Frees the loaded character assets that nothing references any more.
		Resources.UnloadUnusedAssets();
		return dict;
	}

	/// <summary>
	/// Gets all the characters as configured in a CSV text asset
	/// </summary>
	/// <param name="file"></param>
	/// <returns>Returns a dictionary of characters (keyed by ID) created from the code in the file.</returns>
	public static Dictionary<int, CharacterData> GetCharacters(TextAsset file)
	{
		// Row layout: id|name|level|perks|equipment, then optional model|texture|grace
		// factor|aging. Fields 0 to 4 are read unconditionally, so every non-blank row needs at
		// least five columns.
		string[] lines = file.text.Split('\n');
		Dictionary<int, CharacterData> result = new Dictionary<int, CharacterData>(lines.Length);

		foreach(string line in lines)
		{
			string[] fields = line.Split ('|');

			// Rows with a single column, such as blank lines, are skipped.
			if(fields.Length > 1)
			{
				if(fields.Length != 9 && fields.Length != 5 && UnityEngine.Debug.isDebugBuild && GameVersion.ShouldDebug())
					Debug.LogError("incorrect number of fields in " + file.name + " " + fields.Length + " instead of 9 in characted " + fields[1]);
				
				CharacterData data = new CharacterData();

				// On a failed parse TryParse writes 0 into the id, so the row is still added under
				// id 0.
				if(! int.TryParse (fields[0], out data.id) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[0] + " in " + file.name);
				data.name = fields[1];
				int.TryParse (fields[2], out data.level);

				data.perks = new List<string>();
				string[] splitedPerks = fields[3].Split (';');
				foreach (string s in splitedPerks)
				{
					if (s.Trim() != string.Empty) 
					{
						data.AddPerk(s);
					}
				}
				
				splitedPerks = fields[4].Split (';');
				foreach (string s in splitedPerks)
				{
					// Equipment ids are added once each, in row order.
					if (s.Trim() != string.Empty && ! data.equipment.Contains(s)) data.equipment.Add(s);
				}

				if (fields.Length >= 6) data.model = fields[5];
				// A texture also becomes one of the character's available skins.
				if (fields.Length >= 7 && !string.IsNullOrEmpty(fields[6])) 
				{
					data.Texture = fields[6].Trim();
					data.availableSkins.Add(data.Texture);
				}
				// Any row with a grace column gets the default buildings, even when the factor
				// does not parse.
				if (fields.Length >= 8)
				{
					float graceFactor = 0f;
					var defaultPerks = new List<Perk>(HomeUpgrade.GetDefaultBuildings());
					foreach (Perk building in defaultPerks)
					{
						data.AddHomeUpgrade(building);
					}
					// Home grace: building count is a tier base times the factor, rounded; e.g.
					// tier 2 with factor 0.5 gives round(14 × 0.5) = 7 buildings.
					if (float.TryParse(fields[7], out graceFactor))
					{
						// home grace
						int homeCount = 0;
						if (data.Tier <= 1)
						{
							homeCount = Mathf.RoundToInt(8f * graceFactor);
						}
						else if (data.Tier == 2)
						{
							homeCount = Mathf.RoundToInt(14f * graceFactor);
						}
						else
						{
							homeCount = Mathf.RoundToInt(18f * graceFactor);
						}
						
						// Perks the character already has are dropped; the others are added in
						// list order until homeCount or the list runs out.
						var availablePerks = Perk.GetAvailableBuildingPerkList(data);
						while (homeCount > 0 && availablePerks.Count > 0)
						{
							for (int i = 0; i < availablePerks.Count; i++)
							{
								if (data.homeUpgrades.Any(building => building.id == availablePerks[i].id))
								{
									availablePerks.RemoveAt(i);
									i--;
									continue;
								}
								// Removing at i and stepping i back makes the next pass read the
								// element that moved into position i.
								data.AddHomeUpgrade(availablePerks[i]);
								availablePerks.RemoveAt(i);
								i--;
								homeCount--;
								if (homeCount <= 0 || availablePerks.Count <= 0) break;
							}
						}

						// adventure grace
						if (homeCount > 0 && graceFactor > 1)
						{
							// Adventure grace: only with a factor above 1 and buildings still
							// owed, draws from the list overload that takes no character.
							availablePerks = Perk.GetAvailableBuildingPerkList();
							while (homeCount > 0 && availablePerks.Count > 0)
							{
								for (int i = 0; i < availablePerks.Count; i++)
								{
									if (data.homeUpgrades.Any(building => building.id == availablePerks[i].id))
									{
										availablePerks.RemoveAt(i);
										i--;
										continue;
									}
									data.AddHomeUpgrade(availablePerks[i]);
									availablePerks.RemoveAt(i);
									i--;
									homeCount--;
									if (homeCount <= 0 || availablePerks.Count <= 0) break;
								}
							}
						}
					}
				}
				// Aging stays at its default value when the column is missing or does not parse.
				if (fields.Length >= 9) int.TryParse(fields[8], out data.aging);

				// Runs after perks and equipment are in place so it chooses from the final
				// equipment list.
				data.AutoSelectEquipment();
				
				// A duplicate id in the file makes Dictionary.Add throw.
				result.Add(data.id, data);
			}
		}
		return result;
	}

	/// <summary>
	/// Parses each row with ParseChoice and keys the result by choice id; a duplicate id throws.
	/// </summary>
	public static Dictionary<int, AdventureChoice> GetChoices(TextAsset file)
	{
		string[] lines = file.text.Split('\n');
		Dictionary<int, AdventureChoice> result = new Dictionary<int, AdventureChoice>(lines.Length);
		
		foreach(string line in lines)
		{
			if (line != null)
			{
				AdventureChoice choice = ParseChoice(line);
				if (choice != null)
					result.Add(choice.id, choice);
			}
		}

		if (GameVersion.ShouldDebug()) Debug.Log(result.Count + " choices parsed from " + file.name);

		return result;
	}

	/// <summary>
	/// Expects 17 columns: id, weight, screen, giver, five requirement fields, four exclusion
	/// fields, min and max level, repeatable flag and adventure name.
	/// </summary>
	public static Dictionary<int, AdventureEntryPoint> GetEntryPoints(TextAsset file)
	{
		string[] lines = file.text.Split('\n');
		Dictionary<int, AdventureEntryPoint> result = new Dictionary<int, AdventureEntryPoint>(lines.Length);
		
		foreach(string line in lines)
		{
			string[] fields = line.Split ('|');
			
			if(fields.Length > 1)
			{
				if(fields.Length != 17 && UnityEngine.Debug.isDebugBuild) 
					Debug.LogError("incorrect number of fields in " + file.name + " " + fields.Length + " instead of 17");

				AdventureEntryPoint entry = new AdventureEntryPoint();

				if(! int.TryParse (fields[0], out entry.id) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[0] + " in " + file.name);
				if (! int.TryParse (fields[1], out entry.weight) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[1] + " in " + file.name);
				if (! int.TryParse (fields[2], out entry.screenId) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[2] + " in " + file.name);
				if (! int.TryParse (fields[3], out entry.giverId) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[3] + " in " + file.name);
				
				entry.requirementPerk = fields[4];
				// "0" and blank both mean no required perk.
				if (entry.requirementPerk == "0" || entry.requirementPerk.Trim().Length == 0) entry.requirementPerk = string.Empty;
				// TryParse writes 0 on failure, so an unparsable tag column becomes tag 0, while a
				// parsed -1 leaves the tag at its default.
				int temp = -1;
				if (! int.TryParse (fields[5], out temp) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[5] + " in " + file.name);
				if (temp >= 0) entry.requirementTag = (Adventure.Tag) temp;
				if (! int.TryParse (fields[6], out entry.requirementChoice) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[6] + " in " + file.name);
				entry.requirementMemory = fields[7];
				if (! int.TryParse (fields[8], out entry.requirementMoney) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[8] + " in " + file.name);

				entry.exclusionPerk = fields[9];
				temp = -1;
				if (! int.TryParse (fields[10], out temp) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[10] + " in " + file.name);
				if (temp >= 0) entry.exclusionTag = (Adventure.Tag) temp;
				if (! int.TryParse (fields[11], out entry.exclusionChoice) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[11] + " in " + file.name);
				entry.exclusionMemory = fields[12];
				
				if (! int.TryParse (fields[13], out entry.minLevel) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[13] + " in " + file.name);
				if (! int.TryParse (fields[14], out entry.maxLevel) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[14] + " in " + file.name);

				// Only the exact text "1" marks an entry point as repeatable.
				entry.repeatable = fields[15] == "1" ? true : false;

				// Trimmed because the last column keeps any trailing '\r' from "\r\n" line
				// endings.
				entry.adventureName = fields[16].Trim();
				result.Add(entry.id, entry);
			}
		}

		return result;
	}

	/// <summary>
	/// Rows that ParseScreen rejects are skipped; a duplicate screen id throws.
	/// </summary>
	public static Dictionary<int, AdventureScreen> GetScreens(TextAsset file)
	{
		string[] lines = file.text.Split('\n');
		Dictionary<int, AdventureScreen> result = new Dictionary<int, AdventureScreen>(lines.Length);
		
		foreach(string line in lines)
		{
			AdventureScreen screen = ParseScreen(line);
			if (screen != null)
				result.Add(screen.id, screen);
		}
		return result;
	}
	
	/// <summary>
	/// Expects id|image|title|text|choice ids; a bad id or any bad choice id makes the whole row
	/// return null.
	/// </summary>
	private static AdventureScreen ParseScreen(string line)
	{
		string[] fields = line.Split ('|');
		
		if(fields.Length <= 1) return null;
		
		if(fields.Length != 5 && UnityEngine.Debug.isDebugBuild) 
			Debug.LogError("incorrect number of fields in screens, " + fields.Length + " instead of 5");

		AdventureScreen screen = new AdventureScreen();
		if(! int.TryParse (fields[0], out screen.id)) 
		{
			if (UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[0] + " in screens");
			return null;
		}
		
		screen.imageId = fields[1];
		// The literal "empty" marks a screen without an image.
		if (screen.imageId == "empty") screen.imageId = string.Empty;

		screen.title = fields[2];
		screen.text = fields[3];
		// Turns the two-character sequence backslash-n in the text into real line breaks.
		screen.text = screen.text.Replace("\\n", "\n");

		screen.choiceIds = new List<int>();
		// Semicolon-separated choice ids; blank parts are ignored, so "3;;5" gives [3, 5].
		string[] splitIds = fields[4].Split (';');
		foreach (string s in splitIds)
		{
			if (s.Trim() != string.Empty) 
			{
				int intId;
				if (int.TryParse(s, out intId))
				{
					screen.choiceIds.Add(intId);
				}
				else
				{
					if (UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[4] + " in screens.");
					return null;
				}
			}
		}

		return screen;
	}
	
	/// <summary>
	/// Expects 21 columns. Some parse errors below are logged in all builds, not only debug builds.
	/// </summary>
	public static AdventureChoice ParseChoice(string line)
	{
		string[] fields = line.Split ('|');
		
		if(fields.Length <= 1) return null;
		
		if(fields.Length != 21 && UnityEngine.Debug.isDebugBuild) Debug.LogError("incorrect number of fields in choices " + fields.Length + " instead of 21");

		AdventureChoice choice = new AdventureChoice();

		if(! int.TryParse (fields[0], out choice.id) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[0] + " in choices");
		
		choice.text = fields[1].Trim();
		if (! int.TryParse(fields[2], out choice.nextScreenId) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[2] + " in choices");
		// The character column is parsed only when it has text, so an empty column leaves
		// characterId at its default.
		if (fields[3] != string.Empty && fields[3] != string.Empty && ! int.TryParse(fields[3], out choice.characterId) && UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[3] + " in choices");
		choice.isGlorious = fields[4] == "1" ? true : false;
		if (! int.TryParse(fields[5], out choice.glory)&& UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[5] + " in choices");
		if (! float.TryParse(fields[6], out choice.gloryCombat)&& UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[6] + " to float in choices");
		choice.rewardEquipmentId = fields[7].Trim();
		if (! int.TryParse(fields[8], out choice.rewardExperience)&& UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[8] + " in choices");
		if (! int.TryParse(fields[9], out choice.rewardMoney)&& UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[9] + " in choices");
		if (! int.TryParse(fields[10], out choice.costMoney)&& UnityEngine.Debug.isDebugBuild) Debug.LogError("Couldn't parse " + fields[10] + " in choices");
		
		choice.requirementPerk = fields[11];
		int temp = -1;
		// Empty parts are dropped, so the tag array has one slot per non-empty part; an unparsable
		// part keeps the default tag.
		string[] splittedTemp = fields[12].Split (new char[] {';'}, System.StringSplitOptions.RemoveEmptyEntries);
		choice.requirementTags = new Adventure.Tag[splittedTemp.Length];
		for (int i = 0; i < splittedTemp.Length; i++)
		{
			temp = -1;
			if (! int.TryParse(splittedTemp[i], out temp)) Debug.LogError("Couldn't parse " + fields[12] + " in choices");
			else choice.requirementTags[i] = (Adventure.Tag) temp;
		}
		
		// The choice and exclusion ids get 0 when their columns do not parse.
		if (! int.TryParse(fields[13], out choice.requirementChoice))Debug.LogError("Couldn't parse " + fields[13] + " in choices");
		choice.requirementMemory = fields[14].Trim();
		
		choice.exclusionPerk = fields[15].Trim();
		if (! int.TryParse(fields[16], out choice.exclusionChoice))Debug.LogError("Couldn't parse " + fields[16] + " in choices");
		temp = -1;
		if (! int.TryParse(fields[17], out temp)) Debug.LogError("Couldn't parse " + fields[17] + " in choices");
		if (temp >= 0) choice.exclusionTag = (Adventure.Tag) temp;
		
		choice.exclusionMemory = fields[18].Trim();
		choice.memory = fields[19].Trim();
		splittedTemp = fields[20].Split (new char[] {';'}, System.StringSplitOptions.RemoveEmptyEntries);
		choice.tags = new Adventure.Tag[splittedTemp.Length];
		for (int i = 0; i < splittedTemp.Length; i++)
		{
			temp = -1;
			if (! int.TryParse(splittedTemp[i], out temp)) Debug.LogError("Couldn't parse " + fields[20] + " in choices");
			// Parsed again here so that only valid numbers are stored; failed parts stay at the
			// default tag.
			if (int.TryParse(splittedTemp[i], out temp)) choice.tags[i] = (Adventure.Tag) temp;
		}

		// Run last so it sees every parsed field.
		choice.Clean();

		return choice;
	}

	/// <summary>
	/// Rereads the whole choice text file and returns the first row whose id matches and parses, or
	/// null.
	/// </summary>
	private static AdventureChoice CreateSingleChoice(int choiceId)
	{
		TextAsset choicesFile = Resources.Load(choiceFile) as TextAsset;
		string[] choiceLines = choicesFile.text.Split('\n');
		// The rows are already split into strings, so the text asset can be unloaded before the
		// scan.
		Resources.UnloadAsset(choicesFile);

		foreach (string choiceLine in choiceLines)
		{
			string[] fields = choiceLine.Split ('|');
			int id = -1;
			// Rows whose first column is not a number are skipped before any full parse.
			if (int.TryParse (fields[0], out id) && id == choiceId) 
			{
				AdventureChoice choice = ParseChoice(choiceLine);
				if (choice != null)
					return choice;
			}
		}
		return null;
	}
	

	/// <summary>
	/// Returns choices in the file's row order, not the order of ids; each row is checked against
	/// ids with a linear search.
	/// </summary>
	public static List<AdventureChoice> CreateChoices(List<int> ids, string pathToFile=null)
	{
		// With no path given, the resource path in choiceFile is used.
		if (pathToFile == null) pathToFile = choiceFile;

		TextAsset choicesFile = Resources.Load(pathToFile) as TextAsset;
		// Logs the path with the loaded asset as context object, in all builds.
		Debug.Log(pathToFile, choicesFile);
		string[] choiceLines = choicesFile.text.Split('\n');
		Resources.UnloadAsset(choicesFile);

		List<AdventureChoice> result = new List<AdventureChoice>();
		foreach (string choiceLine in choiceLines)
		{
			string[] fields = choiceLine.Split ('|');
			int id = -1;
			if (int.TryParse (fields[0], out id) && ids.Contains(id)) 
			{
				AdventureChoice choice = ParseChoice(choiceLine);
				if (choice != null)
					result.Add(choice);
			}
		}

		return result;
	}

	#region Runtime Functions

	/// <summary>
	/// Empties the choice cache and asks Unity to free assets that nothing references any more.
	/// </summary>
	public static void ClearMemory()
	{
		choices.Clear();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Finds which adventure holds screen id, loads that adventure asset and returns the screen
	/// after Init, or null with an error.
	/// </summary>
	public static AdventureScreen GetScreen(int id, int entrypointId)
	{
		AdventureScriptableObject adventure = null;

		// A negative id falls back to the adventure manager's current entry point; 0 skips this
		// and goes straight to the searches below.
		if (entrypointId < 0 && AdventureManager.Instance != null) entrypointId = AdventureManager.Instance.currentEntryPointId; 

		// find the entry point id
		if (entrypointId <= 0) 
		{
			// First search: an entry point whose starting screen is this screen; with several
			// matches the last one wins.
			foreach (AdventureEntryPoint entryPoint in entryPoints.Values)
			{
				if (entryPoint.screenId == id) entrypointId = entryPoint.id;
			}
		}

		// Second search: load every adventure asset and look for the screen among its screens.
		if (entrypointId <= 0)
		{
			foreach (AdventureEntryPoint entryPoint in entryPoints.Values)
			{
				AdventureScriptableObject tempAdventure = Resources.Load<AdventureScriptableObject>(GetAdventureResourcePath(entryPoint.id));
				foreach (AdventureScreen scr in tempAdventure.screens)
				{
					if (scr.id == id)
					{
						adventure = tempAdventure;
						entrypointId = entryPoint.id;
						break;
					}
				}
			}
		}

		if (entrypointId <= 0)
		{
			Debug.LogError("No entrypoint known for screen" + id);
			return null;
		}

		// Try to load the file with he screens
		if (adventure == null)
		{
			// Loaded by id unless the second search has already loaded it.
			adventure = Resources.Load<AdventureScriptableObject>(GetAdventureResourcePath(entrypointId));
		}

		// The file was loaded: try and find the screen
		AdventureScreen result = null;
		if (adventure != null) 
		{
			result = adventure.GetScreen(id);
		}

		// Only a screen that was found gets Init.
		if (result == null) Debug.LogError("Screen " + id + " not found in Adventures/Adventure_" + entrypointId, adventure);
		else result.Init();
		
		return result;
	}

	/// <summary>
	/// adventureId is passed to GetScreen as the entry point id, so the same fallback rules apply.
	/// </summary>
	public static AdventureChoice GetChoice(int adventureId, int screenId, int choiceId)
	{
		AdventureChoice choice = null;

		// try to find the choice on the current screen
		AdventureScreen screen = GetScreen(screenId, adventureId);
		// First looks among the choices of the given screen.
		if (screen != null && screen.choices != null) 
		{
			for (int i = 0; i < screen.choices.Count; i++)
			{
				if (screen.choices[i] != null && screen.choices[i].id == choiceId)
				{
					choice = screen.choices[i];
					break;
				}
			}
		}

		// Search on all other loaded screens
		if (choice == null && entryPoints != null)
		{			
			// Otherwise loads each adventure asset in turn and searches all of its screens.
			AdventureScriptableObject adventure = null;
			foreach (AdventureEntryPoint entryPoint in entryPoints.Values)
			{
				adventure = Resources.Load<AdventureScriptableObject>(GetAdventureResourcePath(entryPoint.id));
				if (adventure != null && adventure.screens != null)
				{
					for (int i = 0; i < adventure.screens.Count; i++)
					{
						if (adventure.screens[i] != null && adventure.screens[i].choices != null)
						{
							for (int j = 0; j < adventure.screens[i].choices.Count; j++)
							{
								if (adventure.screens[i].choices[j].id == choiceId)
								{
									choice = adventure.screens[i].choices[j];
									break;
								}
							}
						}
					}
				}
				// Each asset is unloaded after it is searched so only one adventure is held at a
				// time.
				Resources.UnloadAsset(adventure);
				adventure = null;
				// Stops at the first adventure that holds the choice.
				if (choice != null) break;
			}
		}

		if (choice == null)
		{
			Debug.LogError("Choice " + choiceId + " not found!");
		}

		return choice;
	}

	/// <summary>
	/// Loads every entry point asset and keys its entry point data by id; a duplicate id makes
	/// Dictionary.Add throw.
	/// </summary>
	public static Dictionary<int, AdventureEntryPoint> GetAllEntryPoints()
	{
		AdventureEntrypointScriptableObject[] entryPoints = Resources.LoadAll<AdventureEntrypointScriptableObject>("Adventures/Entrypoints");
		Dictionary<int, AdventureEntryPoint> result = new Dictionary<int, AdventureEntryPoint>();
		foreach (AdventureEntrypointScriptableObject entry in entryPoints)
		{
			result.Add(entry.entrypoint.id, entry.entrypoint);
		}

		// The entry point objects stay reachable through the returned dictionary.
		Resources.UnloadUnusedAssets();

		return result;
	}


	#endregion

	#region Conversion resource path to disk path
	/// <summary>
	/// Gets the adventure resource path.
	/// Asset path is "Assets/Resources/Adventures/Adventures/Adventure_1000.asset"
	/// </summary>
	/// <returns>The adventure resource path.</returns>
	/// <param name="id">Id.</param>
	public static string GetAdventureResourcePath(int id)
	{
		// Resources paths are relative to a Resources folder and carry no file extension.
		return "Adventures/Adventures/Adventure_" + id;
	}

	public static string GetAdventureAssetPath(int id)
	{
		// Asset paths add the project folder and extension to the resource path, e.g. id 7 gives
		// "Assets/Resources/Adventures/Adventures/Adventure_7.asset".
		return "Assets/Resources/" + GetAdventureResourcePath(id) + ".asset";
	}

	public static string GetEntrypointResourcePath(int id)
	{
		return "Adventures/Entrypoints/Entrypoint_" + id;
	}

	public static string GetEntrypointAssetPath(int id)
	{
		return "Assets/Resources/" + GetEntrypointResourcePath(id) + ".asset";
	}

	public static string GetCharacterResourcePath(int id)
	{
		return "Adventures/Characters/Character_" + id;
	}

	public static string GetCharacterAssetPath(int id)
	{
		return "Assets/Resources/" + GetCharacterResourcePath(id) + ".asset";
	}

	public static string GetGenericCharactersAssetPath()
	{
		return "Assets/Resources/" + GetGenericCharactersResourcePath() +".asset";
	}

	public static string GetGenericCharactersResourcePath()
	{
		return "Adventures/Characters/GenericCharacters";
	}

	/// <summary>
	/// Loads a single entry point asset by id, bypassing the cache; returns null when no such asset
	/// exists.
	/// </summary>
	internal static AdventureEntryPoint GetEntrypoint(int entryPointId)
	{
		AdventureEntryPoint adventureEntryPoint = null;
		string entryPath = GetEntrypointResourcePath(entryPointId);
		AdventureEntrypointScriptableObject entryPoint = Resources.Load<AdventureEntrypointScriptableObject>(entryPath);
		if (entryPoint != null)
		{
			adventureEntryPoint = entryPoint.entrypoint;
		}
		return adventureEntryPoint;
	}
	#endregion
}
