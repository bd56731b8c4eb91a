/*
 * Builds a character's level and perk totals against an opponent into text once at construction,
 * then draws it in a scrolling panel that slides in from the left or right edge. Open and Close
 * restart the slide timer and set its direction; Draw advances it by real time measured between
 * its own calls, so the slide ignores Time.timeScale. Because Draw makes GUI calls, it belongs in
 * an OnGUI pass, and it keeps drawing the panel until a closing slide finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStatDisplay
{
	private Rect area = new Rect();
	/// <summary>
	/// Seconds into the current slide, compared against moveTime.
	/// </summary>
	private float timer = 0;
	private float moveTime = 0.75f;
	private string text;
	/// <summary>
	/// Fraction of panel width left blank on each side of the label.
	/// </summary>
	private float padding = 0.03f;
	private float moveDirection = 1f;
	public enum Orientation
	{
		Left,
		Right
	}
	private Orientation orientation;
	private Texture bg;
	private bool isOpen = false;
	/// <summary>
	/// realtimeSinceStartup at the end of the last Draw call, used to get the next call's delta.
	/// </summary>
	private float realTime;
	private float realDeltaTime;
	private Vector2 descScroll;
	private Vector2 lastMousePos;
	private float textHeight;
	
	public CharacterStatDisplay(CharacterData character, CharacterData opponent, Orientation orientation, Texture bg)
	{
		this.orientation = orientation;
		text = MakeText(character, opponent);
		this.bg = bg;
		// With the timer already at moveTime and isOpen false, nothing is drawn until Open.
		timer = moveTime;
		realTime = Time.realtimeSinceStartup;
	}
	
	public void Open()
	{
		isOpen = true;
		moveDirection = 1f;
		timer = 0;
	}
	
	public void Close()
	{
		moveDirection = -1f;
		timer = 0;
	}
	
	public void Draw()
	{
		textHeight = GUI.skin.GetStyle("smaller").CalcHeight(new GUIContent(text), Screen.height * 0.355008f);
		
		// realTime is refreshed on every call, even while closed, so the first frame after Open
		// gets a small delta as long as Draw keeps being called.
		realDeltaTime = Time.realtimeSinceStartup - realTime;
		
		if(isOpen)
		{
			area.height = Screen.height * 0.86f;
			area.width = area.height * 0.43f;
			area.y = Screen.height * 0.14f;
			
			if(orientation == Orientation.Left)
			{
				// Once the timer passes moveTime the panel snaps flush to the edge. While opening,
				// at 0.375 of 0.75 s, x is -width*0.5, half on screen.
				if(timer > moveTime) area.x = 0;
				else
				{
					timer += realDeltaTime;
					
					if(moveDirection > 0)
					{
						area.x = -area.width * (1f - (timer / moveTime));
					}
					else if(moveDirection < 0)
					{
						area.x = -area.width * (timer / moveTime);
						
						if(timer >= moveTime)
						{
							// Clearing isOpen stops drawing from the next call; Open sets it
							// again.
							isOpen = false;
						}
					}
				}
			}
			else
			{
				if(timer > moveTime) area.x = Screen.width - area.width;
				else
				{
					timer += realDeltaTime;
					
					if(moveDirection > 0)
					{
						// Opening from the right, x falls from Screen.width to Screen.width -
						// width as the ratio runs from 0 to 1.
						area.x = Screen.width - area.width * (timer / moveTime);
					}
					else if(moveDirection < 0)
					{
						area.x = Screen.width - area.width * (1f - (timer / moveTime));
						
						if(timer >= moveTime)
						{
							isOpen = false;
						}
					}
				}
			}
			
			GUI.DrawTexture(area, bg);
			
			// Gets the previous call's mouse position; lastMousePos is updated only after drawing,
			// so the next call sees this one's.
			descScroll = ScreenManager.GetScrollPos(descScroll, area, lastMousePos, textHeight);
			
			// The content rect is as wide as the view and textHeight tall, so only vertical
			// scrolling is possible.
			GUI.BeginScrollView(area, descScroll, new Rect(0, 0, area.width, textHeight));
			GUI.Label (new Rect(area.width * padding, 0, area.width * (1f - padding * 2f), textHeight), text, "smaller");
			GUI.EndScrollView ();
			lastMousePos = Input.mousePosition;
		}
		
		realTime = Time.realtimeSinceStartup;
	}
	
	private string MakeText(CharacterData data, CharacterData opponent)
	{
		string text = "\nLevel " + data.level + "\n\n";
		float healthPerk = 0, dominancePerk = 0, damagePerk = 0, defensePerk = 0, shieldDefensePerk = 0, defRecPerk = 0, speedPerk = 0, staminaPerk = 0, staminaRecPerk = 0;
		List<string> dominanceText = new List<string>();
		List<string> damageText = new List<string>();
		List<string> defenseText = new List<string>();
		List<string> speedText = new List<string>();
		List<string> staminaText = new List<string>();
		List<string> shieldDefenseText = new List<string>();
		List<string> defRecText = new List<string>();
		List<string> staminaRecText = new List<string>();
		
		// Copying the equipment perks keeps the Adds below out of data.equipmentPerks; named perks
		// are looked up through Perk.Get and home upgrades are added as they are.
		List<Perk> perks = new List<Perk>(data.equipmentPerks);
		
		for(int i = 0; i < data.perks.Count; i++)
		{
			perks.Add(Perk.Get(data.perks[i]));
		}
		
		for(int i = 0; i < data.homeUpgrades.Count; i++)
		{
			perks.Add(data.homeUpgrades[i]);
		}
		
		for(int i = 0; i < perks.Count; i++)
		{
			Perk perk = perks[i];
			
			// A perk active with false adds its strength to a numeric total; otherwise, if it is
			// active with true, its text is listed under its category instead. Effect types not
			// matched here are left out.
			if(perk.IsActiveBeforeCombat(data, opponent, false))
			{
				if(perk.effectType == Perk.EffectType.Damage)
				{
					damagePerk += Perk.GetEffectStrength(perk);
				}
				else if(perk.effectType == Perk.EffectType.Defense)
				{
					defensePerk += Perk.GetEffectStrength(perk);
				}
				else if(perk.effectType == Perk.EffectType.DefenseRecovery)
				{
					defRecPerk += Perk.GetEffectStrength(perk);
				}
				else if(perk.effectType == Perk.EffectType.Dominance)
				{
					dominancePerk += Perk.GetEffectStrength(perk);
				}
				else if(perk.effectType == Perk.EffectType.Health)
				{
					healthPerk += Perk.GetEffectStrength(perk);
				}
				else if(perk.effectType == Perk.EffectType.ShieldDefense)
				{
					shieldDefensePerk += Perk.GetEffectStrength(perk);
				}
				else if(perk.effectType == Perk.EffectType.Speed)
				{
					speedPerk += Perk.GetEffectStrength(perk);
				}
				else if(perk.effectType == Perk.EffectType.Stamina)
				{
					staminaPerk += Perk.GetEffectStrength(perk);
				}
				else if(perk.effectType == Perk.EffectType.StaminaRecovery)
				{
					staminaRecPerk += Perk.GetEffectStrength(perk);
				}
				else if(perk.effectType == Perk.EffectType.NegativeHealth)
				{
					// NegativeHealth adds into the same health total as Health.
					healthPerk += Perk.GetEffectStrength(perk);
				}
			}
			else if(perk.IsActiveBeforeCombat(data, opponent, true))
			{
				if(perk.effectType == Perk.EffectType.Damage)
				{
					damageText.Add(Perk.GetEffectText(perk, Perk.EffectTextFormat.NoEffectType));
				}
				else if(perk.effectType == Perk.EffectType.Defense)
				{
					defenseText.Add(Perk.GetEffectText(perk, Perk.EffectTextFormat.NoEffectType));
				}
				else if(perk.effectType == Perk.EffectType.DefenseRecovery)
				{
					defRecText.Add(Perk.GetEffectText(perk, Perk.EffectTextFormat.NoEffectType));
				}
				else if(perk.effectType == Perk.EffectType.Dominance)
				{
					dominanceText.Add(Perk.GetEffectText(perk, Perk.EffectTextFormat.NoEffectType));
				}
				else if(perk.effectType == Perk.EffectType.ShieldDefense)
				{
					shieldDefenseText.Add(Perk.GetEffectText(perk, Perk.EffectTextFormat.NoEffectType));
				}
				else if(perk.effectType == Perk.EffectType.Speed)
				{
					speedText.Add(Perk.GetEffectText(perk, Perk.EffectTextFormat.NoEffectType));
				}
				else if(perk.effectType == Perk.EffectType.Stamina)
				{
					staminaText.Add(Perk.GetEffectText(perk, Perk.EffectTextFormat.NoEffectType));
				}
				else if(perk.effectType == Perk.EffectType.StaminaRecovery)
				{
					staminaRecText.Add(Perk.GetEffectText(perk, Perk.EffectTextFormat.NoEffectType));
				}
			}
		}
		
		// Aging changes only the stamina and speed totals.
		if(data.aging > 0)
		{
			staminaPerk += Aging.GetAgeEffectBonus(data.aging, Perk.EffectType.Stamina);
			speedPerk += Aging.GetAgeEffectBonus(data.aging, Perk.EffectType.Speed);
		}
		
		// Health passes no text list, so it shows only its total, and it is left out when that
		// total is 0.
		text += MakePerkCategoryText("Health", healthPerk, null);
		
		text += MakePerkCategoryText("Dominance", dominancePerk, dominanceText);
		text += MakePerkCategoryText("Damage", damagePerk, damageText);
		text += MakePerkCategoryText("Defense", defensePerk, defenseText);
		text += MakePerkCategoryText("Shield Defense", shieldDefensePerk, shieldDefenseText);
		// Percentile categories show the total as a rounded percentage: 0.15 becomes "+15%".
		text += MakePerkCategoryText("Defense Recovery Speed", defRecPerk, defRecText, true);
		text += MakePerkCategoryText("Speed", speedPerk, speedText, true);
		text += MakePerkCategoryText("Stamina", staminaPerk, staminaText);
		text += MakePerkCategoryText("Stamina Recovery Speed", staminaRecPerk, staminaRecText, true);
		text += "\n";
		
		return text;
	}
	
	private string MakePerkCategoryText(string name, float baseValue, List<string> effectTexts)
	{
		// Treats the value as a plain number rather than a percentage.
		return MakePerkCategoryText(name, baseValue, effectTexts, false);
	}
	
	private string MakePerkCategoryText(string name, float baseValue, List<string> effectTexts, bool isPercentile)
	{
		string text = string.Empty;
		
		// With both a total and texts, the header carries the value and each text follows on its
		// own line. With texts only, one text stays on the header line and several go one per
		// line. A zero total with no texts returns an empty string, so the category is omitted.
		if(baseValue != 0 && effectTexts != null && effectTexts.Count > 0)
		{
			if(isPercentile)
			{
				// Only positive values get a "+"; negative ones carry their own minus sign.
				text += "\n\n" + name + " " + (baseValue > 0 ? "+" : string.Empty) + Mathf.RoundToInt(baseValue * 100) + "%";
			}
			else
			{
				text += "\n\n" + name + " " + (baseValue > 0 ? "+" : string.Empty) + baseValue;
			}
			
			for(int i = 0; i < effectTexts.Count; i++)
			{
				text += "\n" + effectTexts[i];
			}
		}
		else if(effectTexts != null && effectTexts.Count > 0)
		{
			text += "\n\n" + name;
			
			if(effectTexts.Count > 1)
			{
				for(int i = 0; i < effectTexts.Count; i++)
				{
					text += "\n" + effectTexts[i];
				}
			}
			else
			{
				text += " " + effectTexts[0];
			}
		}
		else if(baseValue != 0)
		{
			if(isPercentile)
			{
				text += "\n\n" + name + " " + (baseValue > 0 ? "+" : string.Empty) + Mathf.RoundToInt(baseValue * 100) + "%";
			}
			else
			{
				text += "\n\n" + name + " " + (baseValue > 0 ? "+" : string.Empty) + baseValue;
			}
		}
		
		return text;
	}
}
