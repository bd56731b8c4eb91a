/*
 * Runs the level-up screen as immediate-mode GUI. Init raises the character's level only long
 * enough to fetch the perks offered for the next level, then restores it and saves the level-up
 * state. Draw lays out a scrollable perk list on the left, the selected perk's details on the
 * right, and a confirm button whose label and action depend on the epic-point price. Confirming
 * pays if needed, logs analytics, spends the experience for the current level, raises the level,
 * records tier memories and the perk, and hands control back to AdventureManager. Draw calls Init
 * itself whenever the perk list is still null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class LevelupScreen
{
	// GUI state
	private Perk selected;
	/// <summary>
	/// Perk list built by Init; while it is null Init has not run, and Draw uses that as its
	/// trigger.
	/// </summary>
	private List<Perk> available;
	private Vector2 perkScrollPos;
	private Rect perkListArea;
	/// <summary>
	/// Mouse position stored at the end of each Draw, so the next frame's scroll handling can
	/// compare against it.
	/// </summary>
	private Vector2 oldMousePos;
	private float perkButtonHeight;

	
	private const string buttonStyleNormal = "button10x1black";
	private const string buttonStyleSelected = "button8x1black_selected";
	private string currentButtonStyle;

	public void Init ()
	{
		// The level is raised here so the milestone checks and GetPerkList see the level being
		// gained. It is lowered again right after the list is built, and only goes up for good
		// when a perk is confirmed in Draw.
		Player.GetCharacterData().level++;

		// level up achievements
		if (Player.GetCharacterData().level == 4) {
			SocialManager.ReportAchievement(SocialManager.Achievement.Adulthood, 100f);
		}
		else
			if (Player.GetCharacterData().level == 8) {
				SocialManager.ReportAchievement(SocialManager.Achievement.Mastery, 100f);
			}
			else
				if (Player.GetCharacterData().level == 13) {
					SocialManager.ReportAchievement(SocialManager.Achievement.StuffOfLegends,
					                                100f);
				}


		// copy available perks from player to avoid problems for double click

		available = Perk.GetPerkList (Player.GetCharacterData ());
		Player.GetCharacterData().level--;

		perkListArea = new Rect (0, Screen.height * 0.14f, Screen.width * 0.5f, Screen.height * 0.84f);
		// Buttons are one tenth of the list width tall and ten heights wide, so each spans the
		// whole list. For example, a width of 500 gives a height of 50, an x of 250 − 250 = 0 and
		// a width of 500.
		perkButtonHeight = perkListArea.width * 0.1f;

		selected = null;
		AdventureManager.Instance.SaveState(PlayerData.State.Levelup);

		SoundManager.PlaySound (SoundManager.SoundEffect.Levelup);

		UnlockManager.CheckUnlocks (Player.Instance.totalStats.totalGlory);

	}


	public void Draw ()
	{
		if (available == null)
			Init ();

        if (available == null || Player.GetCharacterData() == null)
        {
            return;
        }

		if (AdventureManager.Instance) {
			AdventureManager.Instance.DrawBackground ();
			GUI.DrawTexture (new Rect (Screen.width * 0.5f - Screen.height * 0.6f, 0, Screen.height * 1.2f, Screen.height * 0.12f), AdventureManager.Instance.topOrnament);
		}

		// The level is back at its current value here, so the title adds one to name the level
		// being reached.
		GUI.Label (new Rect (0, 0, Screen.width, Screen.height * 0.12f), "Level up!\nSelect perk for level " + (Player.GetCharacterData ().level + 1), "title");

		// Content height is one button height per perk, and the previous frame's mouse position is
		// passed in for the scroll calculation.
		perkScrollPos = ScreenManager
			.GetScrollPos (perkScrollPos, perkListArea, oldMousePos, available.Count * perkButtonHeight);
		GUI.BeginScrollView (perkListArea, perkScrollPos, new Rect (0, 0, perkListArea.width,
		                                              available.Count * perkButtonHeight));

		string text = string.Empty;

		for (int i = 0; i < available.Count; i++) {
			if (selected != null && selected == available [i]) {
				currentButtonStyle = buttonStyleSelected;
			}
			else {
				currentButtonStyle = buttonStyleNormal;
			}

			// Locked perks stay selectable but are drawn gray with a marker. The color is reset
			// after each button so it does not carry over into later controls.
			if (UnlockManager
				.IsLockedPerk (available [i].id, Player.Instance.totalStats.totalGlory)) {
				GUI.contentColor = Color.gray;
				text = "¨ " + available [i].name;
			}
			else {
				GUI.contentColor = Color.white;
				text = available [i].name;
			}

			if (GUI.Button (new Rect (perkListArea.width * 0.5f - perkButtonHeight  * 5f,
			                       i * perkButtonHeight, perkButtonHeight * 10,
			                       perkButtonHeight), text, currentButtonStyle)) {
				selected = available [i];
			}
			GUI.contentColor = Color.white;
		}

		GUI.EndScrollView ();

		if (selected != null) {
			GUI.Label (new Rect (Screen.width * 0.52f, Screen.height * 0.2f, Screen.width * 0.47f, Screen.height * 0.1f), selected.name, "title");
			GUI.Label (new Rect (Screen.width * 0.52f, Screen.height * 0.3f,
                        Screen.width * 0.47f, Screen.height * 0.5f), selected.GetDescription (Player.GetCharacterData ())+
                        "\n\n" + Perk.GetEffectText(selected) +
		        (selected.epicCost > 0 ? "\n\nCost: €" + selected.epicCost : string.Empty));
		}

		// The confirm button appears once a perk is picked, or at once when there are no perks to
		// offer; in that case it levels up with no perk.
		if (selected != null || available.Count == 0) {
			string btnText = "Select";

			// The price is the perk's own epic cost plus any unlock price. For example, a cost of
			// 5 and an unlock price of 10 give 15, and with 12 epic points the label reads a need
			// of 3.
			int totalPrice = selected == null ? 0 : selected.epicCost +
				UnlockManager
					.GetPerkPrice (selected.id, Player.Instance.totalStats.totalGlory);

			if (selected != null && totalPrice > 0) {
				if (Player.GetPlayerData ().epicPoints >= totalPrice) {
					btnText = "Unlock Now\n €" + totalPrice;
				}
				else {
					btnText = "Get More €\n(need €" +
						(totalPrice - Player.GetPlayerData ().epicPoints) + ")";
				}
			}

			if (GUI.Button (new Rect (Screen.width - Screen.height * 0.2f, Screen.height * 0.8f,
			                        Screen.height * 0.2f, Screen.height * 0.2f), btnText,
			              "buttonSquare")) {
				// Free choices go straight through; paid ones proceed only when PayEpic succeeds.
				if (totalPrice <= 0 || Player.PayEpic (totalPrice)) {
					// analytics
					string eventName = "levelup";
					Dictionary<string,string> eventParameters = new Dictionary<string, string>();
					// The level has not been raised yet at this point, hence the plus one.
					eventParameters.Add("newlevel", (Player.GetCharacterData().level + 1).ToString());
					eventParameters.Add("perkId", selected == null ? string.Empty : selected.id);

					GameStats.Log(eventName, eventParameters, false);
					// analytic end

					// analytics
					if (totalPrice > 0)
					{
						string epicEventName = "use_epic";
						eventParameters = new Dictionary<string,string>();
						eventParameters.Add("amount", totalPrice.ToString());
						eventParameters.Add("context", "levelup");
						GameStats.Log(epicEventName, eventParameters, false);
					}
					// analytics end

					SoundManager.PlaySound (SoundManager.SoundEffect.Click);

					// Experience must be taken before the level rises, because the amount is
					// looked up for the current level. Swapping these two lines would charge the
					// next level's amount.
					Player.GetCareerData().experience -= Experience.GetExpForNextLevel (Player.GetCharacterData ().level, Player.GetCareerData().version);
					Player.GetCharacterData().level++;

					// achievement TIER badges
					if (Player.GetCharacterData().Tier == 2 && !Player.GetCareerData().memories.Contains ("TIER_2"))
					{
						PlayerController.Instance.AddMemory("TIER_2");
					}
					// achievement badges
					if (Player.GetCharacterData().Tier == 3 && !Player.GetCareerData().memories.Contains ("TIER_3"))
					{
						PlayerController.Instance.AddMemory("TIER_3") ;
					}
					// achievement badges
					if (Player.GetCharacterData().Tier == 4 && !Player.GetCareerData().memories.Contains ("TIER_4"))
					{
						PlayerController.Instance.AddMemory("TIER_4");
					}
					// achievement badges
					if (Player.GetCharacterData().Tier == 5 && !Player.GetCareerData().memories.Contains ("TIER_5"))
					{
						PlayerController.Instance.AddMemory("TIER_5");
					}
				        
					// if unlocking by paying unlock the perk permanently
					if (UnlockManager
						.IsLockedPerk (selected, Player.Instance.totalStats.totalGlory)) {
						UnlockManager.UnlockPerk (selected.id);
					}

					Player.Instance.totalStats.maxLevel = Mathf.Max (Player.Instance.totalStats.maxLevel,
					                                                 Player.GetCharacterData ().level);

					if (selected != null)
						Player.GetCharacterData ().AddPerk (selected.id);

					if (selected != null && selected.id == "flaming_passion") {
						SocialManager.ReportAchievement (SocialManager.Achievement.FlamingPassion,
						                                 100f);
					}

					AdventureManager.Instance.ContinueAfterLevelUp ();
					selected = null;
				}
				else
					if (!Player.PayEpic (totalPrice)) {
						// Otherwise the store opens on its epic-points page with "levelup" as
						// context.
						Store
							.Open (StoreInstanceManager.Page.EpicPoints,
							       "levelup");
					}
			}
		}


		// While the selected perk is locked, its lock text and the player's epic-point balance are
		// shown beside the confirm button.
		if (UnlockManager.IsLockedPerk (selected, Player.Instance.totalStats.totalGlory)) {
			GUI.Label (new Rect (Screen.width * 0.5f, Screen.height * 0.8f,
                                 Screen.width * 0.5f - Screen.height * 0.2f, Screen.height * 0.2f),
			         UnlockManager.GetPerkLockText(selected.id, Player.Instance.totalStats.totalGlory) + "\nYou have €" + Player.GetPlayerData().epicPoints, "centered");
		}


		oldMousePos = Input.mousePosition;

	}
	
	
}
