/*
 * Records a character who has died: name with title, clan, glory, level and time of death, backed
 * by a CharacterData and a CareerData. A record is built from live objects with the current time,
 * from the string dictionary that ToJson writes, or from an older five-field ';' format via Parse.
 * Failures clear isValid instead of throwing in the constructor and in Parse, but
 * ParseFromHashTable throws on missing required keys or bad numbers. Name, Clan and Level read
 * through characterData and careerData, so they need both to be set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing.MiniJSON;

public class CharacterMemory
{
    public CharacterMemory(CharacterData character, CareerData career)
    {
        // Both objects stay null on this path, so Name, Clan and Level would throw on an invalid
        // record.
        if (character == null || career == null)
        {
            isValid = false;
            if (Debug.isDebugBuild)
                Debug.LogError("Invalid CharacterMemory");
        }
        else
        {
            // Glory is copied once; later changes to career.glory are not seen.
            Glory = career.glory;

            TimeOfDeath = DateTime.Now;

            characterData = character;

            careerData = career;
        }
    }

    public CharacterMemory(string raw)
    {
        ParseFromJson(raw);
    }

    public CharacterMemory(Dictionary<string, object> table)
    {
        ParseFromHashTable(table);
    }

    /// <summary>
    /// Compared against version, the memory format number. It is separate from careerData.version.
    /// </summary>
    public const int minVersionForDetailView = 2;
    public string Name
    {
        get
        {
            // Trim drops the joining space when the name or the title is empty.
            return (characterData.name + " " + careerData.title.title).Trim();
        }
    }

    public Clan Clan
    {
        get
        {
            return characterData.clan;
        }
    }

    public int Glory;

    public int Level
    {
        get
        {
            return characterData.level;
        }
    }

    public Adventure.Tag DeathMotivation { get; set; }

    /// <summary>
    /// Holds DateTime.MinValue until a constructor or parser sets it.
    /// </summary>
    public DateTime TimeOfDeath = new DateTime();

    public int version = 2;

    public bool isValid = true;

    public CharacterData characterData { get; private set; }

    public CareerData careerData { get; private set; }

    public void ParseFromJson(string rawData)
    {
        // JSON that is not an object gives a null table, and ParseFromHashTable then throws.
        Dictionary<string, object> table = Json.Deserialize(rawData) as Dictionary<string, object>;
        ParseFromHashTable(table);
    }

    public void ParseFromHashTable(Dictionary<string, object> data)
    {
        // Every value is stored as a string. Required keys are indexed directly and parsed with
        // int.Parse or Enum.Parse, so a missing key or bad text throws; optional keys are checked
        // with ContainsKey first.
        Glory = int.Parse(data["glory"] as string);

        characterData = new CharacterData();
        characterData.name = data["name"] as string;
        characterData.aging = int.Parse(data["age"] as string);
        characterData.clan = (Clan)Enum.Parse(typeof(Clan), data["clan"] as string);

        int count = int.Parse(data["equipment_count"] as string);

        characterData.equipment = new List<string>();
        for (int i = 0; i < count; i++)
        {
            characterData.equipment.Add(data["equipment_" + i] as string);
        }
        // Both fields now point to the same list, so a change through one shows in the other.
        characterData.selectedEquipment = characterData.equipment;

        characterData.id = int.Parse(data["id"] as string);
        characterData.level = int.Parse(data["level"] as string);
        characterData.model = data["model"] as string;
        characterData.religion = (Religion)Enum.Parse(typeof(Religion), data["religion"] as string);
        characterData.Texture = data["skin"] as string;

        careerData = new CareerData();
        // The title is rebuilt from its text and the glory read above.
        careerData.title = new LifeTitle(data["title"] as string, Glory);
        careerData.victories = int.Parse(data["victories"] as string);

        // Written as round-trip text; older saves hold the device culture's text.
        if (!DateTime.TryParseExact(data["timeofdeath"] as string, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out TimeOfDeath) && !DateTime.TryParse(data["timeofdeath"] as string, out TimeOfDeath))
        {
            if (Debug.isDebugBuild)
                Debug.Log("Invalid datetime");

            isValid = false;
        }

        // A missing or non-numeric career version counts as 1.
        if (!data.ContainsKey("version") || !int.TryParse(data["version"] as string, out careerData.version))
        {
            careerData.version = 1;
        }

        // Without memory_count, the memories list is left as the new CareerData built it.
        if (data.ContainsKey("memory_count"))
        {
            int memoryCount = int.Parse(data["memory_count"] as string);
            careerData.memories = new List<string>();
            for (int i = 0; i < memoryCount; i++)
            {
                careerData.memories.Add(data["memory_" + i] as string);
            }
        }

        if (data.ContainsKey("money"))
        {
            careerData.money = int.Parse(data["money"] as string);
        }

        // Records saved before memory_version existed count as version 1.
        if (data.ContainsKey("memory_version"))
        {
            version = int.Parse(data["memory_version"] as string);
        }
        else
        {
            version = 1;
        }


        // An unparseable gender is only logged, and the character keeps its default gender.
        if (data.ContainsKey("gender"))
        {
            try
            {
                characterData.gender = (Gender)Enum.Parse(typeof(Gender), data["gender"] as string);
            }
            catch
            {
                if (GameVersion.ShouldDebug())
                {
                    Debug.LogError("Could not parse gender from " + (data["gender"] as string));
                }
            }
        }
    }

    public void Parse(string rawData)
    {
        // Expects exactly five ';' fields: name, clan, glory, level and time, which is the order
        // ToString writes.
        var data = rawData.Split(CharacterData.separatorLevel2);

        careerData = new CareerData();
        characterData = new CharacterData();

        if (data.Length != 5)
        {
            if (Debug.isDebugBuild)
                Debug.Log("Invalid number of fields: " + data.Length);
            isValid = false;
        }
        else
        {
            characterData.name = data[0];

            int value = 0;
            // An unknown clan name makes Enum.Parse throw instead of clearing isValid.
            characterData.clan = (Clan)Enum.Parse(typeof(Clan), data[1]);

            value = 0;

            if (!int.TryParse(data[2], out value))
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Invalid glory");
                isValid = false;
            }

            // A failed parse leaves 0 here, and it is still stored.
            Glory = value;

            value = 0;

            if (!int.TryParse(data[3], out value))
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Invalid level");

                isValid = false;
            }

            characterData.level = value;

            // Parsed with the device culture, matching how ToString writes the time.
            if (!DateTime.TryParse(data[4], out TimeOfDeath))
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Invalid datetime");

                isValid = false;
            }
        }

        if (!isValid && Debug.isDebugBuild)
            Debug.LogError("Invalid CharacterMemory: " + rawData);
    }

    /// <summary>
    /// Declared with new, so it hides object.ToString: a call through an object reference gets the
    /// base version, not this one.
    /// </summary>
    public new string ToString()
    {
        return Name + CharacterData.separatorLevel2 + Clan + CharacterData.separatorLevel2 + Glory + CharacterData.separatorLevel2 + Level + CharacterData.separatorLevel2 + TimeOfDeath.ToString();
    }

    public string ToJson()
    {
        Dictionary<string, string> table = new Dictionary<string, string>();
        table.Add("id", characterData.id.ToString());
        table.Add("name", characterData.name);
        // Values are written as text because ParseFromHashTable reads every entry as a string.
        table.Add("title", careerData.title.title ?? string.Empty);
        table.Add("level", characterData.level.ToString());
        table.Add("glory", Glory.ToString());
        table.Add("victories", careerData.victories.ToString());
        // The "o" format round-trips, so ParseFromHashTable's exact parse succeeds on any device
        // culture.
        table.Add("timeofdeath", TimeOfDeath.ToString("o"));
        table.Add("clan", characterData.clan.ToString());
        // Only selectedEquipment is written; on reading, the list becomes both equipment and
        // selectedEquipment.
        table.Add("equipment_count", characterData.selectedEquipment.Count.ToString());
        for (int i = 0; i < characterData.selectedEquipment.Count; i++)
        {
            table.Add("equipment_" + i.ToString(), characterData.selectedEquipment[i]);
        }
        table.Add("model", characterData.model ?? string.Empty);
        table.Add("skin", characterData.Texture ?? string.Empty);
        table.Add("age", characterData.aging.ToString());
        table.Add("religion", characterData.religion.ToString());
        table.Add("version", careerData.version.ToString());
        // careerData.memories must not be null here, because its Count is read.
        table.Add("memory_count", careerData.memories.Count.ToString());
        for (int i = 0; i < careerData.memories.Count; i++)
        {
            table.Add("memory_" + i.ToString(), careerData.memories[i]);
        }
        table.Add("money", careerData.money.ToString());
        table.Add("gender", characterData.gender.ToString());
        table.Add("memory_version", version.ToString());

        return Json.Serialize(table);
    }
}
