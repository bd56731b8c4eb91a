/*
 * Keeps a capped, saved list of character memories, loaded from the "graveyard" save file when
 * constructed. AddCharacter works only once the list holds maxMemories entries: it evicts the
 * lowest-glory entry, or drops the newcomer if its glory is lower still, then rewrites the whole
 * file through SaveJson. GetCharactersSorted returns a new list ordered by glory, highest first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SaveManagers;
using UnityEngine.Purchasing.MiniJSON;

public class Graveyard
{
    public const int maxMemories = 50;

    public List<CharacterMemory> characters;

    public Graveyard()
    {
        characters = LoadJson();
    }

    public void AddCharacter(CharacterData character, CareerData career)
    {
        if (characters.Count >= maxMemories)
        {
            // The strict comparison keeps the earliest of tied lowest entries, so that one is
            // evicted.
            CharacterMemory characterMemory = characters[0];
            for (int i = 0; i < characters.Count; i++)
            {
                if (characters[i].Glory < characterMemory.Glory)
                {
                    characterMemory = characters[i];
                }
            }

            // A tie with the lowest glory still replaces it; only strictly lower glory returns
            // without saving.
            if (career.glory < characterMemory.Glory)
            {
                return;
            }

            characters.Remove(characterMemory);
        }

        characters.Add(new CharacterMemory(character, career));
        if (Debug.isDebugBuild)
        {
            Debug.Log("Character added to graveyard. Characters in graveyard: " + characters.Count);
        }


        SaveJson();
    }

    List<CharacterMemory> LoadJson()
    {
        if (SaveManagerLegacy.FileExists("graveyard"))
        {
            string text = SaveManagerLegacy.ReadFileContents("graveyard");
            object parsed = Json.Deserialize(text);

            // Top-level JSON that isn't an object yields an empty list; each value must be one
            // memory's own JSON string.
            Dictionary<string, object> readDictionary = parsed as Dictionary<string, object>;

            List<CharacterMemory> charactersLoaded = new List<CharacterMemory>();

            if (readDictionary != null)
            {
                foreach (KeyValuePair<string, object> kvp in readDictionary)
                {
                    charactersLoaded.Add(new CharacterMemory(kvp.Value as string));
                }
            }

            return charactersLoaded;
        }
        else
        {
            return new List<CharacterMemory>();
        }
    }

    void SaveJson()
    {
        Dictionary<string, string> charactersJsons = new Dictionary<string, string>();

        for (int i = 0; i < characters.Count; i++)
        {
            string jsonEncodedRecord = characters[i].ToJson();
            // Keys are only list positions such as "0" and "1"; LoadJson reads just the values.
            charactersJsons.Add(i.ToString(), jsonEncodedRecord);
        }

        string encodedGraveyard = Json.Serialize(charactersJsons);
        if (encodedGraveyard != null && encodedGraveyard != string.Empty)
        {
            SaveManagerLegacy.WriteSaveFile("graveyard", encodedGraveyard);
        }
    }

    public List<CharacterMemory> GetCharactersSorted()
    {
        List<CharacterMemory> list = new List<CharacterMemory>();
        for (int i = 0; i < characters.Count; i++)
        {
            CharacterMemory cm = characters[i];
            int j = list.Count;
            // Inserts before the first entry of strictly lower glory, so ties keep input order:
            // glories 5, 7, 5 build [5], then [7,5], then [7,5,5].
            for (int k = 0; k < list.Count; k++)
            {
                if (cm.Glory > list[k].Glory)
                {
                    j = k;
                    break;
                }
            }

            list.Insert(j, cm);
        }

        return list;
    }
}
