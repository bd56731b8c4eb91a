/*
 * Draws the pre-fight screen with IMGUI. Init must run first: it sizes the layout from the current
 * screen, builds one CharacterDisplay per side and composes the cause and glory text. Draw then
 * paints the background and, in Preview or Ready state, both character panels, a red and white
 * balance bar of perk-based effectiveness, the scrolling text, and the Back and Fight buttons,
 * which hand control back to AdventureManager.
 */
using UnityEngine;

public class CombatPreview
{
	public enum State
	{
		Preview,
		SelectPerks,
		Ready
	}

	/// <summary>
	/// Draws inside a GUI group opened by DrawPreview, so all rectangles are relative to the panel
	/// origin.
	/// </summary>
	public class CharacterDisplay
	{
		public CareerData careerData;

		public CharacterData characterData;

		public CharacterData other;

		private bool isPlayer;

		private Rect area;

		private Perk homeDummy;

		private Vector2 lastMousePos;

		private const string buttonStyle = "button10x1black";

		private const string buttonStyleSelected = "button8x1black_selected";

		private Rect barStringPos;

		private Rect barTitleStringPos;

		public CharacterDisplay(CareerData careerData, CharacterData characterData, bool isPlayer, float areaWidth, float areaHeight, CombatPreview parent, Vector2 screenOffset, CharacterData other)
		{
			this.careerData = careerData;
			this.characterData = characterData;
			this.isPlayer = isPlayer;
			this.other = other;
			area = new Rect(0f, 0f, areaWidth, areaHeight);
		}

		public void Draw()
		{
			GUI.Label(new Rect(0f, area.height * 0.05f, area.width, area.height * 0.12f), characterData.name + (isPlayer ? " (You)" : string.Empty), "title");
			// The square button is half the panel width on each side and shows the level. Clicking
			// it disables AdventureManager while CharacterMenu is open and re-enables it in the
			// close callback.
			if (GUI.Button(new Rect(area.width * 0.25f, area.height * 0.19f, area.width * 0.5f, area.width * 0.5f), characterData.level.ToString(), AdventureManager.Instance.characterButtonStyle))
			{
				AdventureManager.Instance.enabled = false;
				CharacterMenu.Open(careerData, characterData, delegate
				{
					AdventureManager.Instance.enabled = true;
				}, !isPlayer, other);
			}
			// Placed directly below the square button, whose height is area.width * 0.5.
			GUI.Label(new Rect(0f, area.height * 0.19f + area.width * 0.5f, area.width, area.height * 0.12f), characterData.clan + ", " + characterData.religion, "smaller");
		}
	}

	public string descText;

	public State state;

	private CharacterDisplay playerOne;

	private CharacterDisplay playerTwo;

	private string opponentGloryString = string.Empty;

	private float areaWidth;

	private float areaHeight;

	private Vector2 descScroll;

	private Rect descArea;

	private float buttonSize;

	private Vector2 lastMousePos;

	private Rect decorationArea;

	public void Init(CharacterData playerOneData, CharacterData playerTwoData)
	{
		// At 1920×1080 this gives panels of 960×864, buttonSize 216, and a text area at (216, 864)
		// sized 1488×186.
		areaWidth = Screen.width * 0.5f;
		areaHeight = Screen.height * 0.8f;
		playerOne = new CharacterDisplay(Player.GetCareerData(), playerOneData, true, areaWidth, areaHeight, this, new Vector2(Screen.width * 0.5f - areaWidth, 0f), playerTwoData);
		// Only the player's panel gets real career data; the opponent gets a new empty CareerData.
		playerTwo = new CharacterDisplay(new CareerData(), playerTwoData, false, areaWidth, areaHeight, this, new Vector2(areaWidth, 0f), playerOneData);
		buttonSize = Screen.height - areaHeight;
		descArea = new Rect(buttonSize, areaHeight, Screen.width - 2f * buttonSize, Screen.height - areaHeight - 30f);
		decorationArea = new Rect(Screen.width * 0.5f - Screen.height * 0.15f, Screen.height * 0.1f, Screen.height * 0.3f, Screen.height * 0.6f);
		state = State.Preview;
		float perkGloryFactor = Glory.GetPerkGloryFactor(playerOneData, playerTwoData, true, false);
		// The glory shown is computed with the perk bonus already applied, and a "+" is appended.
		int combatGlory = Glory.GetCombatGlory(playerOneData, playerTwoData, 1f + perkGloryFactor, true);
		opponentGloryString = AutomaticPerkManager.GetCauseString(AdventureManager.Instance.LastChoice.tags);
		opponentGloryString = opponentGloryString + "\nGlory from winning: " + combatGlory + "+";
		if (perkGloryFactor > 0f)
		{
			// A factor of 0.25 adds "(incl. +25% from bonuses)".
			opponentGloryString = opponentGloryString + "\n(incl. +" + Mathf.RoundToInt(100f * perkGloryFactor) + "% from bonuses)";
		}
		if (AdventureManager.Instance.LastChoice.isGlorious)
		{
			opponentGloryString += "\nGlorious Death";
		}
		if (Debug.isDebugBuild)
		{
			Debug.Log("Initializing combat preview");
		}
	}

	public void Draw()
	{
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), AdventureManager.Instance.background);
		GUI.DrawTexture(decorationArea, AdventureManager.Instance.previewImage);
		if (state == State.Preview || state == State.Ready)
		{
			DrawPreview();
		}
		// Stored after drawing, so GetScrollPos always works with the previous frame's mouse
		// position.
		lastMousePos = Input.mousePosition;
	}

	/// <summary>
	/// Adds the tier of each perk that counts as a combat effect and is active before the fight. It
	/// checks learned perks, equipment perks and home upgrades alike, with Dominance counted twice,
	/// then adds the speed and stamina age levels. For example, a tier 2 Dominance perk plus a tier
	/// 1 speed perk scores 5.
	/// </summary>
	private float CalculateCharacterCombatEffectiveness(CharacterData target, CharacterData opponent)
	{
		float effectiveness = 0f;
		foreach (string perkId in target.perks)
		{
			Perk perk = Perk.Get(perkId);
			if (Perk.IsCombatEffect(perk.effectType) && perk.IsActiveBeforeCombat(target, opponent, true))
			{
				effectiveness += perk.tier;
				if (perk.effectType == Perk.EffectType.Dominance)
				{
					effectiveness += perk.tier;
				}
			}
		}
		foreach (Perk equipmentPerk in target.equipmentPerks)
		{
			if (Perk.IsCombatEffect(equipmentPerk.effectType) && equipmentPerk.IsActiveBeforeCombat(target, opponent, true))
			{
				effectiveness += equipmentPerk.tier;
				if (equipmentPerk.effectType == Perk.EffectType.Dominance)
				{
					effectiveness += equipmentPerk.tier;
				}
			}
		}
		foreach (Perk homeUpgrade in target.homeUpgrades)
		{
			if (Perk.IsCombatEffect(homeUpgrade.effectType) && homeUpgrade.IsActiveBeforeCombat(target, opponent, true))
			{
				effectiveness += homeUpgrade.tier;
				if (homeUpgrade.effectType == Perk.EffectType.Dominance)
				{
					effectiveness += homeUpgrade.tier;
				}
			}
		}
		if (target.aging > 0)
		{
			effectiveness += Aging.GetAgeEffectLevel(target.aging, Perk.EffectType.Speed);
			effectiveness += Aging.GetAgeEffectLevel(target.aging, Perk.EffectType.Stamina);
		}
		// The floor of 1 makes the sum of both sides at least 2, so the division in DrawPreview
		// cannot be by zero.
		if (effectiveness < 1f)
		{
			effectiveness = 1f;
		}
		return effectiveness;
	}

	private void DrawPreview()
	{
		GUI.BeginGroup(new Rect(Screen.width * 0.5f - areaWidth, Screen.height * 0.1f, areaWidth, areaHeight));
		playerOne.Draw();
		GUI.EndGroup();
		GUI.BeginGroup(new Rect(areaWidth, Screen.height * 0.1f, areaWidth, areaHeight));
		playerTwo.Draw();
		GUI.EndGroup();
		// The scores become shares of one: 3 against 1 gives 0.75 and 0.25, so red fills 75% of
		// the bar, which spans 20% of the screen width.
		float playerOneShare = CalculateCharacterCombatEffectiveness(playerOne.characterData, playerTwo.characterData);
		float playerTwoShare = CalculateCharacterCombatEffectiveness(playerTwo.characterData, playerOne.characterData);
		float total = playerOneShare + playerTwoShare;
		playerOneShare /= total;
		playerTwoShare /= total;
		GUI.color = Color.red;
		GUI.DrawTexture(new Rect(Screen.width * 0.4f, Screen.height * 0.03f, Screen.width * 0.2f * playerOneShare, Screen.height * 0.02f), AdventureManager.Instance.whiteImage);
		GUI.color = Color.white;
		GUI.DrawTexture(new Rect(Screen.width * 0.4f + Screen.width * 0.2f * playerOneShare, Screen.height * 0.03f, Screen.width * 0.2f * playerTwoShare, Screen.height * 0.02f), AdventureManager.Instance.whiteImage);
		// The content height is measured first so the scroll view's inner rectangle fits the whole
		// text.
		float descHeight = GUI.skin.GetStyle("centered").CalcHeight(new GUIContent(opponentGloryString), descArea.width);
		descScroll = ScreenManager.GetScrollPos(descScroll, descArea, lastMousePos, descHeight);
		GUI.BeginScrollView(descArea, descScroll, new Rect(0f, 0f, descArea.width, descHeight));
		GUI.Label(new Rect(0f, 0f, descArea.width, descHeight), opponentGloryString, "centered");
		GUI.EndScrollView();
		// Back and Fight sit in the bottom-left and bottom-right squares beside the text area.
		if (GUI.Button(new Rect(0f, areaHeight, buttonSize, buttonSize), "Back", "buttonSquare"))
		{
			SoundManager.PlaySound(SoundManager.SoundEffect.Click);
			AdventureManager.Instance.CancelCombatPreview();
		}
		if (GUI.Button(new Rect(Screen.width - buttonSize, areaHeight, buttonSize, buttonSize), "Fight", "buttonSquare"))
		{
			SoundManager.PlaySound(SoundManager.SoundEffect.ClickBig);
			AdventureManager.Instance.StartCombat();
		}
	}
}
