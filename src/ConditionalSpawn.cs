/*
 * Each time the home scene loads, spawns one prefab as a child of this object, chosen by player
 * conditions. Three parallel arrays describe the options: entry i pairs spawnOptions[i] with
 * conditionTypes[i] and conditionValues[i]. The highest index whose condition holds wins.
 * defaultSpawn is used when no condition holds.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

public class ConditionalSpawn : MonoBehaviour {
    public enum ConditionType {
        None,
        Perk,
        Tag,
        Money,
        Memory
    };

    public ConditionType[] conditionTypes;
    public string[] conditionValues;
    public GameObject[] spawnOptions;
    public GameObject defaultSpawn;

    public GameObject objectInstance;

    private void OnEnable() {
        Home.OnLoadHome += OnInit;
    }

    private void OnDisable() {
        Home.OnLoadHome -= OnInit;
    }

    private void OnInit() {
        if (spawnOptions.Length != conditionTypes.Length ||
            conditionTypes.Length != conditionValues.Length) {
            if (Debug.isDebugBuild) {
                Debug.LogError("Arrays must be of same length!\nspawnoptions: " + spawnOptions.Length +
                    " conditionTypes: " + conditionTypes.Length + " conditonValues: " + conditionValues.Length);
            }
        }

        // Scanning from the end gives later entries priority. With options A, B and C where A and
        // C both match, C is spawned.
        for (int i = spawnOptions.Length - 1; i >= 0; i--) {
            if (IsConditionMet(conditionTypes[i], conditionValues[i])) {
                objectInstance = Instantiate(spawnOptions[i], transform.position, transform.rotation);
                break;
            }
        }

        if (objectInstance == null) {
            objectInstance = Instantiate(defaultSpawn, transform.position, transform.rotation);
        }

        // Parenting makes the spawned object follow this spawner's transform and be destroyed
        // along with it.
        if (objectInstance != null) {
            objectInstance.transform.parent = transform;
        }
    }

    private bool IsConditionMet(ConditionType conditionType, string conditionValue) {
        switch (conditionType) {
            case ConditionType.Memory:
                return Player.HasMemory(conditionValue);

            // conditionValue must be a whole number; a value that fails to parse counts as not
            // met.
            case ConditionType.Money:
                int money = 0;
                if (int.TryParse(conditionValue, out money)) {
                    return Player.HasMoney(money);
                } else if (Debug.isDebugBuild) {
                    Debug.LogError("Can't parse " + conditionValue + " to int!");
                }
                break;

            case ConditionType.Perk:
                return Player.HasPerk(conditionValue);

            // Tag names are matched case-insensitively. A name that fails to parse, or that parses
            // to Nothing, counts as not met.
            case ConditionType.Tag:
                Adventure.Tag tag = Adventure.Tag.Nothing;
                try {
                    tag = (Adventure.Tag)Enum.Parse(typeof(Adventure.Tag), conditionValue, true);
                } catch (Exception ex) {
                    if (Debug.isDebugBuild) {
                        Debug.LogError(conditionValue + " is not a valid Adventure.Tag\n" + ex.Message);
                    }
                }

                if (tag != Adventure.Tag.Nothing) {
                    return Player.HasTag(tag);
                }
                break;
        }

        // None, and every failed parse, ends here as false.
        return false;
    }
}
