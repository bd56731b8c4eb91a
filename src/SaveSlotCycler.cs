/*
 * Cycles through five numbered save slots and builds their names, such as "save-2". The current
 * index is loaded lazily from PlayerPrefs on first access and written back on every change. A
 * separate removed flag is set by Clear and dropped by any index change, so HasSaveSlot reports
 * false until the slot is moved again.
 */
using UnityEngine;

public static class SaveSlotCycler
{
	public static int CurrentSlotIndex
	{
		get
		{
			if (!SaveSlotCycler.initDone)
			{
				SaveSlotCycler.Init();
			}
			return SaveSlotCycler.currentSlotIndex;
		}
		private set
		{
			if (!SaveSlotCycler.initDone)
			{
				SaveSlotCycler.Init();
			}
			SaveSlotCycler.currentSlotIndex = value;
			// Stepping below zero wraps to 4 and reaching SlotCount wraps to 0, so a previous step
			// from 0 yields 4 and a next step from 4 yields 0.
			if (SaveSlotCycler.currentSlotIndex < 0)
			{
				SaveSlotCycler.currentSlotIndex = 4;
			}
			else if (SaveSlotCycler.currentSlotIndex >= SlotCount)
			{
				SaveSlotCycler.currentSlotIndex = 0;
			}
			PlayerPrefs.SetInt("SaveSlotCycler_currentSlotIndex", SaveSlotCycler.currentSlotIndex);
			// Changing slot undoes a cleared state, so HasSaveSlot can return true again.
			PlayerPrefs.DeleteKey("SaveSlotCycler_Removed");
		}
	}

	private static void Init()
	{
		SaveSlotCycler.initDone = true;
		if (PlayerPrefs.HasKey("SaveSlotCycler_currentSlotIndex"))
		{
			SaveSlotCycler.currentSlotIndex = PlayerPrefs.GetInt("SaveSlotCycler_currentSlotIndex");
		}
		else
		{
			SaveSlotCycler.currentSlotIndex = 0;
		}
		if (Debug.isDebugBuild)
		{
			Debug.Log("SaveSlotCycler init done, loaded " + SaveSlotCycler.currentSlotIndex + " as current save slot.");
		}
	}

	public static bool HasSaveSlot()
	{
		// True only when the stored index exists and the removed flag is not 1.
		bool hasSlot = PlayerPrefs.GetInt("SaveSlotCycler_Removed", 0) != 1 && PlayerPrefs.HasKey("SaveSlotCycler_currentSlotIndex");
		Debug.Log("SaveSlotCycler.HasSaveSlot=" + PlayerPrefs.HasKey("SaveSlotCycler_currentSlotIndex") + " removed=" + PlayerPrefs.GetInt("SaveSlotCycler_Removed", 0));
		return hasSlot;
	}

	public static string GetCurrentSaveSlot()
	{
		return SaveSlotCycler.saveId + "-" + SaveSlotCycler.CurrentSlotIndex.ToString();
	}

	public static string GetNextSaveSlot()
	{
		SaveSlotCycler.NextSlot();
		return SaveSlotCycler.GetCurrentSaveSlot();
	}

	public static string GetPreviousSlot()
	{
		SaveSlotCycler.PreviousSlot();
		return SaveSlotCycler.GetCurrentSaveSlot();
	}

	private static void PreviousSlot()
	{
		SaveSlotCycler.CurrentSlotIndex--;
	}

	private static void NextSlot()
	{
		SaveSlotCycler.CurrentSlotIndex++;
	}

	internal static void Clear(bool permanently = false)
	{
		if (PlayerPrefs.HasKey("SaveSlotCycler_currentSlotIndex"))
		{
			Debug.Log("SaveSlotCycler.Clear()");
			PlayerPrefs.DeleteKey("SaveSlotCycler_currentSlotIndex");
			PlayerPrefs.SetInt("SaveSlotCycler_Removed", 1);
		}
	}

	private static int currentSlotIndex = 0;

	public const int SlotCount = 5;

	private static readonly string saveId = "save";

	private static bool initDone = false;
}
