/*
 * Keeps the ids of permanently unlocked equipment in a static list that is loaded on first use.
 * InitSyncV1 parses a '|'-separated string from player data, InitSyncV2 takes the local save's
 * equipment list, and MigrateSaveManager copies a legacy string into both.
 */
using System.Collections.Generic;
public static class EquipmentPersistentData
{
    public const char separator = '|';
    /// <summary>
    /// Stays null until an init method runs; later init calls keep the current list unless refresh
    /// is true.
    /// </summary>
    private static List<string> unlocked;

    public static void Unlock(string id)
    {
        InitSyncV2();
        if (!unlocked.Contains(id))
        {
            unlocked.Add(id);
        }
    }

    public static bool IsUnlocked(string id)
    {
        InitSyncV2();
        return unlocked.Contains(id);
    }

    public static List<string> GetUnlocks()
    {
        InitSyncV2();
        // Returns the cached list itself, so edits made by the caller change the unlocks.
        return unlocked;
    }

    public static void MigrateSaveManager(SaveManagers.SaveManagerLegacy saveManager)
    {
        if (saveManager.HasString("equipment_persistence"))
        {
            var eqString = saveManager.GetString("equipment_persistence");
            if (eqString != null)
            {
                var unlockSt = eqString.Split(new[] { separator }, System.StringSplitOptions.RemoveEmptyEntries);
                if (unlockSt != null)
                {
                    unlocked = new List<string>(unlockSt);
                    SaveManager.Instance.LocalSave.persistentEquipment.equipment = new List<string>(unlockSt);
                }
            }
        }
    }

    public static void InitSyncV2(bool refresh = false)
    {
        if (unlocked == null || refresh)
        {
            // When the save has a list, it is taken by reference, so later Unlock calls also
            // change the save's equipment list.
            unlocked = SaveManager.Instance.LocalSave.persistentEquipment.equipment ?? new List<string>();
        }
    }

    public static void InitSyncV1(bool refresh = false)
    {
        if (unlocked == null || refresh)
        {
            var eqString = SaveManager.Instance.GetString(Datastore.PlayerData, "equipment_persistence");
            if (eqString != null && eqString != string.Empty)
            {
                // Empty entries are dropped: "a||b" gives [a, b].
                var unlockSt = eqString.Split(new[] { separator }, System.StringSplitOptions.RemoveEmptyEntries);
                unlocked = new List<string>(unlockSt);
            }
            else
            {
                unlocked = new List<string>();
            }
        }
    }

}
