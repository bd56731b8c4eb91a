/*
 * Shows one of four leaderboards as text. Up to four category buttons hook HandleButton on enable
 * and unhook it on disable, and a press switches currentBoard and redraws. Start asks
 * CustomLeaderboard to fetch all lists and draws after a fixed delay. Lists that haven't loaded
 * show only the player's own score.
 */
using UnityEngine;

public class CustomLeaderboardView : MonoBehaviour {

	public TextMesh titleObj;
	public TextMesh textObj;
	
	public GenericButton categoryButtonTotal;
	public GenericButton categoryButtonCharacter;
	public GenericButton categoryButtonDeath;
	public GenericButton categoryButtonWin;
	
	/// <summary>
	/// The board shown first, before any button press.
	/// </summary>
	public SocialManager.Leaderboard currentBoard = SocialManager.Leaderboard.TotalGlory;
	
	/// <summary>
	/// Each button is optional; unassigned ones are skipped.
	/// </summary>
	void OnEnable() {
		if (categoryButtonTotal) {
			categoryButtonTotal.OnButtonPress += HandleButton;
		}
		if (categoryButtonCharacter) {
			categoryButtonCharacter.OnButtonPress += HandleButton;
		}
		if (categoryButtonDeath) {
			categoryButtonDeath.OnButtonPress += HandleButton;
		}
		if (categoryButtonWin) {
			categoryButtonWin.OnButtonPress += HandleButton;
		}
	}
	
	/// <summary>
	/// Unhooks the same handlers, so a disabled view stops reacting to presses.
	/// </summary>
	void OnDisable() {
		if (categoryButtonTotal) {
			categoryButtonTotal.OnButtonPress -= HandleButton;
		}
		if (categoryButtonCharacter) {
			categoryButtonCharacter.OnButtonPress -= HandleButton;
		}
		if (categoryButtonDeath) {
			categoryButtonDeath.OnButtonPress -= HandleButton;
		}
		if (categoryButtonWin) {
			categoryButtonWin.OnButtonPress -= HandleButton;
		}
	}
	
	void HandleButton (GenericButton button)
	{
		if (button == categoryButtonTotal) {
			currentBoard = SocialManager.Leaderboard.TotalGlory;
		}
		else if (button == categoryButtonCharacter) {
			currentBoard = SocialManager.Leaderboard.CharacterGlory;
		}
		else if (button == categoryButtonDeath) {
			currentBoard = SocialManager.Leaderboard.DeathGlory;
		} 
		else if (button == categoryButtonWin) {
			currentBoard = SocialManager.Leaderboard.VictoryGlory;
		}
		// Redraws from the lists already cached and starts no new fetch.
		ShowScores();
	}
	
	void ShowScores() {
		if (currentBoard == SocialManager.Leaderboard.TotalGlory) {
			// The player's own entry comes from Player.Instance.totalStats. Only the character and
			// death boards give it a name part.
			ShowScores ("Total Glory", CustomLeaderboard.Instance.totalScores, new CustomLeaderboard.LeaderboardEntry(Player.Instance.totalStats.totalGlory.ToString()));
		} else if (currentBoard == SocialManager.Leaderboard.CharacterGlory) {
			ShowScores ("Best Character", CustomLeaderboard.Instance.bestCharacterScores, new CustomLeaderboard.LeaderboardEntry(Player.Instance.totalStats.bestCharacter, Player.Instance.totalStats.bestCareerGlory.ToString()));
		} else if (currentBoard == SocialManager.Leaderboard.DeathGlory) {
			ShowScores ("Best Death", CustomLeaderboard.Instance.bestDeathScores, new CustomLeaderboard.LeaderboardEntry(Player.Instance.totalStats.bestCharacterDeath.ToString(), Player.Instance.totalStats.bestDeath.ToString()));
		} else if (currentBoard == SocialManager.Leaderboard.VictoryGlory) {
			ShowScores ("Best Victory", CustomLeaderboard.Instance.bestWinScores, new CustomLeaderboard.LeaderboardEntry(Player.Instance.totalStats.bestWin.ToString()));
			
		}
	}
	
	/// <summary>
	/// For example, own entry ("Ann","50") and entries (Bob,90) and ("",80) give "Your
	/// score:\nAnn-50\n\n1. Bob - 90\n2. 80\n". A null list shows only the own score.
	/// </summary>
	void ShowScores(string title, System.Collections.Generic.List<CustomLeaderboard.LeaderboardEntry> entries, CustomLeaderboard.LeaderboardEntry myScore) {
		titleObj.text = title;
		string finalString = "Your score:\n";
		if (myScore.name != null && myScore.name != string.Empty) finalString += myScore.name + "-";
		finalString += myScore.scorestring + "\n\n";
		if (entries != null) {
			for (int i = 0; i < entries.Count; i++) {
				finalString += (i+1).ToString() + ". "; 
				if (entries[i].name != null && entries[i].name != string.Empty) finalString += (entries[i].name + " - ");
				finalString += (entries[i].scorestring + "\n");
			}
		}
		textObj.text = finalString;
	}
	
	void Start() {
		CustomLeaderboard.Instance.GetScores();
		// Waits a fixed 3 seconds rather than waiting for the requests, so any list still unloaded
		// by then is left out until the next button press.
		Invoke ("ShowScores", 3f);
	}
}
