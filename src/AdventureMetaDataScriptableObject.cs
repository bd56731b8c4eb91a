/*
 * Hands out increasing integer ids per type and keeps the last value for each type in an asset
 * loaded from Resources. Two parallel serialized lists store type names and their last values. A
 * runtime dictionary keyed by Type is rebuilt from those lists by OnEnable, or by GetNextId when
 * it is missing or out of step. GetNextId then increments the counter and writes it back into the
 * list at the matching index. A type seen for the first time starts at 10001, so its first id is
 * 10002.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class AdventureMetaDataScriptableObject : ScriptableObject
{
    [SerializeField]
    public List<string> counterKeys;
    [SerializeField]
    public List<int> counterValues;

    [NonSerialized]
    Dictionary<Type, int> countersByType;

    public AdventureMetaDataScriptableObject()
    {
        
    }

    public int GetNextId(Type t)
    {
        // Rebuild when the dictionary was never built or holds fewer entries than the persisted
        // keys, so counters added to the lists outside this object are picked up.
        if (countersByType == null || countersByType.Count < counterKeys.Count)
        {
            Init();
        }
        if (!countersByType.ContainsKey(t))
        {
            // The key is t.ToString(), which Init later resolves back with Type.GetType;
            // counterValues gets an entry at the same index to keep the lists parallel.
            counterKeys.Add(t.ToString());
            counterValues.Add(10001);
            countersByType.Add(t,10001);
        }
        // The increment happens before returning, so ids for a type run 10002, 10003, and so on.
        countersByType[t]++;
        counterValues[counterKeys.IndexOf(t.ToString())] = countersByType[t];
        return countersByType[t];
    }

    public static AdventureMetaDataScriptableObject Instance()
    {
        // Returns null when no asset of this type exists at "Adventures/Metadata".
        return Resources.Load<AdventureMetaDataScriptableObject>("Adventures/Metadata");
    }

    void OnEnable()
    {
        Init();
    }

    void Init()
    {
        if (counterKeys == null)
        { 
            counterKeys = new List<string>();
            counterValues = new List<int>();
        }

        countersByType = new Dictionary<Type, int>();

        for (int i = 0; i < counterKeys.Count; i++)
        {
            // With throwOnError true, a stored name that no longer resolves to a type throws here
            // instead of being skipped.
            Type t = Type.GetType(counterKeys[i], true, true);
            // If a type name appears twice, only the first entry's value is used.
            if (!countersByType.ContainsKey(t))
            {
                countersByType.Add(t, counterValues[i]);
            }
        }
    }


}
