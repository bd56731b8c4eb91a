/*
 * Turns a career's progress into aging steps, then into the titles, texts, memories and stat
 * penalties that go with each step. GetAgingPoints picks a formula by career version.
 * GetAgingAmount scales those points by that version's multiplier and subtracts the free points.
 * IsAging compares the result with the steps already applied in character.aging. DrawAgingScreen
 * previews the next step, and on Continue it applies the step, records its memory and hands
 * control back to AdventureManager.
 */
using UnityEngine;

public static class Aging
{
	public const float agingMultiplyerV1 = 0.04f;
	public const float agingMultiplyerV2 = 0.125f;
	public const int freeAgingPoints = 2;

	public static readonly string[] ageNames = new string[]
	{
		"a Young Age",
		"Adult Age",
		"Middle-Age",
		"an Old Age",
		"a Very Old Age",
		"an Ancient Age"
	
	};

	public static readonly string[] ageTexts = new string[]
	{
		"No longer young, you have begun to feel the effects of age upon you",
		"Your body no longer has the same kind fire in it as it used to have",
		"Age has caught up with you, and your limbs have become stiff",
		"The effects of Deep Time are upon you, and people whisper of magic potions when discussing your age",
		"You have outlived the generation of your grandchildren"
	};

	public static readonly string[] ageMemories = new string[]
	{
		"AGE_YOUNG",
		"AGE_ADULT",
		"AGE_MIDDLE-AGE",
		"AGE_OLD",
		"AGE_VERY_OLD",
		"AGE_ANCIENT"

	};
	
	/// <summary>
	/// Version 1 and older careers count victories, two points per adventure, level and Tier; newer
	/// careers count victories only.
	/// </summary>
	public static int GetAgingPoints(CareerData career, CharacterData character)
	{
		if (career.version <= 1)
		{
			return career.victories + career.adventures.Count * freeAgingPoints + character.level + character.Tier;
		}else{
			return career.victories;

		}
	}

	/// <summary>
	/// Inverse of GetAgingAmount: how many points are needed to reach `amount` steps. Version 2,
	/// amount 1: (2 + 1) / 0.125 = 24 points, and GetAgingAmount on 24 points gives floor(3) - 2 =
	/// 1.
	/// </summary>
	public static int GetAgingPointsToAgeAmount(int amount, int version)
	{
		if (amount <= 0)
		{
			return 0;
		}
		else{
			float multiplyer = 1;
			if (version <= 1)
			{
				multiplyer = agingMultiplyerV1;
			}else{

				multiplyer = agingMultiplyerV2;
			}
			return Mathf.CeilToInt((freeAgingPoints + amount) / multiplyer);
		}
	}

	public static int GetAgingAmount(CareerData career, CharacterData character)
	{
		float multiplyer = 1;
		if (career.version <= 1)
		{
			multiplyer = agingMultiplyerV1;
		}else{

			multiplyer = agingMultiplyerV2;
		}
		// Version 2 examples: 24 victories gives floor(3) - 2 = 1 step, and 8 victories gives 1 -
		// 2 = -1. The result is negative until the free points are exceeded.
		return Mathf.FloorToInt(GetAgingPoints(career, character) * multiplyer) - freeAgingPoints;
	}

	public static string GetAgeTitle(int agingAmount)
	{
		// Clamped to 0..5, so negative amounts show the first name and amounts above 5 show the
		// last.
		agingAmount = Mathf.Clamp(agingAmount, 0, ageNames.Length - 1);
		return ageNames[agingAmount];
	}

	public static string GetAgeDescription(int agingAmount)
	{
		// ageTexts has no entry for the first name, so amount 1 maps to ageTexts[0], amounts above
		// 5 reuse the last text, and 0 or less gives no text.
		if (agingAmount <= 0)
		{
			return string.Empty;
		}else if (agingAmount <= ageTexts.Length)
		{
			return ageTexts[agingAmount - 1];
		}else{
			
			return ageTexts[ageTexts.Length - 1];
		}
	}

	public static string GetAgeEffectDescription(int agingAmount)
	{
		string str = string.Empty;
		if (agingAmount > 0)
		{
			// The penalty grows by 1 per step up to step 2 and by 2 per step after that: steps 1,
			// 2, 3, 4 give 1, 2, 4, 6.
			int val = agingAmount;
			if (agingAmount >= 3)
			{
				val += (agingAmount - 2);
			}
			str = str + "-" + (val * Perk.effectTypeFactors[Perk.EffectType.Stamina]) + " Stamina, ";
			str = str + "-" + Mathf.RoundToInt(val * Perk.effectTypeFactors[Perk.EffectType.Speed] * 100) + "% Speed";
		}
		return str;
	}

	public static int GetAgeEffectLevel(int agingAmount, Perk.EffectType effectType)
	{
		if (agingAmount > 0 && effectType == Perk.EffectType.Stamina
		    || effectType == Perk.EffectType.Speed)
		{
			// Same penalty steps as GetAgeEffectDescription, returned negated so that they work as
			// a level.
			int val = agingAmount;
			if (agingAmount >= 3)
			{
				val += (agingAmount - 2);
			}
			return -val;
		}
		else{
			return 0;
		}
	}

	public static int GetAgeEffectLevel(float agingAmount, Perk.EffectType effectType)
	{
		// The cast truncates toward zero, so 2.9 counts as step 2.
		return GetAgeEffectLevel((int)agingAmount, effectType);
	}

	public static float GetAgeEffectBonus(int agingAmount, Perk.EffectType effectType)
	{
		return GetAgeEffectLevel(agingAmount, effectType) * Perk.effectTypeFactors[effectType];
	}

	public static bool IsAging(CareerData career, CharacterData character)
	{
		return character.aging < Aging.GetAgingAmount(career, character);
	}

	public static bool IsDieing(CharacterData data)
	{
		return false;
	}

	public static string GetWarningText(CharacterData data)
	{
		return data.name + " has aged. The next time he ages, if he has less then 0 maximum health remaining, he will die of old age.\n\n";
	}

	public static void DrawAgingScreen(CharacterData data)
	{

		// IMGUI drawing, so this must run from OnGUI each frame. The image is a square half the
		// screen height tall, placed on the right edge and centred vertically. The text width 0.9w
		// - 0.5h keeps the labels to its left.
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), AdventureManager.Instance.background);
		GUI.DrawTexture(new Rect(Screen.width - (Screen.height * 0.5f),Screen.height * 0.25f,Screen.height * 0.5f,Screen.height * 0.5f),AdventureManager.Instance.agingScreenImage);

		// aging + 1 shows the step that Continue is about to apply, not the current one.
		GUI.Label(new Rect(0, Screen.height * 0.1f, Screen.width * 0.9f - (Screen.height * 0.5f), Screen.height * 0.1f), Aging.GetAgeTitle(data.aging + 1), "title");
		GUI.Label(new Rect(Screen.width * 0.05f, Screen.height * 0.3f, Screen.width * 0.9f - (Screen.height * 0.5f), Screen.height * 0.25f), Aging.GetAgeDescription(data.aging + 1) + "\n\n" + Aging.GetAgeEffectDescription(data.aging + 1));

		if (GUI.Button(new Rect(0, Screen.height * 0.7f, Screen.height * 0.8f, Screen.height * 0.1f), "Continue", "btn_8x1"))
		{
			Player.GetCharacterData().aging ++;

			string memory =  string.Empty;
			// The memory is chosen after the increment, so it belongs to the newly applied step.
			// Steps beyond the sixth add no memory.
			if (data.aging < ageMemories.Length)
			{
				memory = ageMemories[data.aging];
			}
			if (memory != string.Empty)
			{
				Player.GetCareerData().memories.Add(memory);
			}

			AdventureManager.Instance.ContinueAfterAging();
		}
	}

	public static Perk GetAgingAsPerk(int amount)
	{
		Perk newAge = new Perk("aging", Perk.Category.Age, GetAgeTitle(amount), GetAgeDescription(amount));
		// tier holds the aging step that the perk stands for.
		newAge.tier = amount;
		return newAge;
	}
	
}
