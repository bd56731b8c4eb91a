/*
 * Tests for leaderboards and achievements against a local test server. They check that scores are
 * submitted under a stored id and that requests with a wrong signature are refused. They also
 * check that the board view switches between categories and that a death in the arena reaches the
 * server. SubmitDeath creates a player and sends one death, then waits until the loaded lists are
 * filled, so the tests that use it start from a board with entries. Tests that change shared
 * state, such as the server salt, the platform or the achievements, set it back in finally blocks
 * or at their end.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LeaderboardTests : ServerTest {
	/// <summary>
	/// Simulates a tap by sending the message the game's buttons react to.
	/// </summary>
	static void Press(GenericButton button) { button.SendMessage("OnMouseUpAsButtonCustom"); }

	static CustomLeaderboard SubmitDeath() {
		NewPlayer();
		CustomLeaderboard board = CustomLeaderboard.Instance;
		// The three numbers feed three lists: 1000 shows as the total, 500 as the best character
		// and 300 as the best death.
		board.SubmitDeath("Bjorn", "Slain by a bear", 1000, 500, 300);
		// The lists load asynchronously, so the helper waits until each one it needs exists and
		// the death and character lists have an entry.
		Wait(() => board.bestDeathScores != null && board.totalScores != null && board.bestDeathScores.Count > 0
			&& board.bestCharacterScores != null && board.bestCharacterScores.Count > 0);
		return board;
	}

	[Fact]
	public void J103_DeathScoreIsSubmittedUnderANewIdAndTheBoardsLoad() {
		CustomLeaderboard board = SubmitDeath();
		Assert.Equal("Leaderboardmanager", board.gameObject.name);
		// The first player on a fresh server is given id "1", which is kept in the save.
		Assert.Equal("1", SaveManager.GetString("leaderboard_custom_id"));
		Assert.Equal(("Bjorn", "300"), (board.bestDeathScores[0].name, board.bestDeathScores[0].scorestring));
		Assert.Equal("500", board.bestCharacterScores[0].scorestring);
		board.SubmitWin(40, 1040);
		// A win updates the total to 1040, and it must go out under the same id, so the server
		// still knows only one id.
		Wait(() => board.bestWinScores != null && board.bestWinScores.Count == 1 && board.totalScores[0].scorestring == "1040");
		Assert.Single(server.state.leaderboardIds);
	}

	[Fact]
	public void J103_UnsignedRequestsAreRefused() {
		// A different salt on the server makes every signature the game sends fail to match.
		server.leaderboardSalt = "another salt";
		try {
			NewPlayer();
			CustomLeaderboard.Instance.SubmitWin(40, 1040);
			EngineHost.Run(1);
			// A refused request leaves the player with no id and the server with no stored wins.
			Assert.Null(CustomLeaderboard.Instance.id);
			Assert.Empty(server.state.wins);
		} finally {
			// Puts the server's salt back so later tests can sign their requests again.
			server.leaderboardSalt = "<LEADERBOARD_SALT>";
		}
	}

	[Fact]
	public void J104_BoardShowsTheChosenCategoryWithTheOwnScore() {
		SubmitDeath();
		// Sets the player's own best death to match the submitted one, so the own-score line can
		// be checked.
		Player.Instance.totalStats.bestDeath = 300;
		Player.Instance.totalStats.bestCharacterDeath = "Bjorn";
		CustomLeaderboardView view = Make<CustomLeaderboardView>();
		// Gives the view time to load the lists before its text is read.
		EngineHost.Run(3.5f);
		Assert.Equal("Total Glory", view.titleObj.text);
		// Total Glory is the first category shown, with the player's own total and then the ranked
		// list.
		Assert.Equal("Your score:\n" + Player.Instance.totalStats.totalGlory + "\n\n1. 1000\n", view.textObj.text);
		Press(view.categoryButtonDeath);
		Assert.Equal("Best Death", view.titleObj.text);
		Assert.EndsWith("Bjorn-300\n\n1. Bjorn - 300\n", view.textObj.text);
	}

	[Fact]
	public void J103_J104_TheBoardLoadsTheServersListsAndADeathInTheArenaJoinsThem() {
		// Seeds the server with an existing player and a total of 5000 before this player joins.
		server.state.leaderboardIds.Add("1");
		server.state.totals.Add(new Servers.LocalServer.Score { id = "1", score = 5000 });
		NewPlayer();
		Player.SetNewCharacter(new CharacterData { name = "Ylva", level = 1 });
		CustomLeaderboardView view = Make<CustomLeaderboardView>();
		Wait(() => CustomLeaderboard.Instance.totalScores != null);
		Press(view.categoryButtonTotal);
		Assert.EndsWith("\n\n1. 5000\n", view.textObj.text);
		EngineHost.Build(() => {
			ArenaScene.Build();
			// Puts a generated opponent into the arena as the second fighter, so the player's
			// warrior has someone to fight.
			Object.FindObjectOfType<Combat>().warriorTwo = Object.FindObjectOfType<CharacterFactory>().GetCombatCharacter(new CharacterData { name = "Foe", level = 1 }).GetComponent<Warrior>();
		});
		Wait(() => Combat.state == Gamestate.Play);
		// Killing the player's warrior must submit a death on its own.
		Combat.Instance.warriorOne.Die();
		Wait(() => server.state.deaths.Count == 1 && CustomLeaderboard.Instance.bestDeathScores.Count == 1);
		Servers.LocalServer.Score death = server.state.deaths[0];
		// The death carries the character's name, its life title and the player's best death
		// score.
		Assert.Equal(("Ylva", "the Mundane", Player.Instance.totalStats.bestDeath), (death.name, death.title, death.score));
		Press(view.categoryButtonDeath);
		Assert.Equal("Your score:\nYlva-" + death.score + "\n\n1. Ylva - " + death.score + "\n", view.textObj.text);
	}

	[Fact]
	public void J105_AchievementBoxShowsPointsUntilAchieved() {
		CustomAchievementBox box = Make<CustomAchievementBox>();
		box.Init("Hunter", "Hunt ten beasts.", 10);
		// Given raw text, the box shows the points after the title with a € sign.
		Assert.Equal("Hunter €10\nHunt ten beasts.", box.textObject.text);
		string id = SocialManager.achievementIds[SocialManager.Achievement.Hunter];
		SocialManager.Instance.achievementsDescriptions = new[] { new SocialManager.AchievementWrapper { id = id, title = "Hunter", achievedDescription = "Hunted ten beasts.", unachievedDescription = "Hunt ten beasts.", points = 10 } };
		box.Init(SocialManager.Achievement.Hunter);
		// For an achievement not yet earned, the background renderer is off.
		Assert.False(box.bgRenderer.enabled);
		SocialManager.Instance.completedAchievements.Add(SocialManager.Achievement.Hunter);
		box.Init(SocialManager.Achievement.Hunter);
		// Once earned, the box shows the achieved description and no points.
		Assert.Equal("Hunter\nHunted ten beasts.", box.textObject.text);
		SocialManager.Instance.achievementsDescriptions = null;
		// Achievement state is shared, so both the descriptions and the progress are cleared for
		// later tests.
		SocialManager.ResetAchievements();
	}

	[Fact]
	public void J106_PauseMenuOffersAchievementsOnlyWithAGameService() {
		NewPlayer();
		PauseMenu menu = Make<PauseMenu>(MakeGame().transform);
		GameObject achievements = menu.GetComponentsInChildren<UnityEngine.UI.Button>(true).First(b => b.name == "achievementsButton").gameObject;
		// On the desktop platform the achievements button stays hidden.
		Assert.False(achievements.activeSelf);
		Application.platform = RuntimePlatform.Android;
		try {
			menu.enabled = false;
			// Turning the menu off and on again makes it check the platform once more.
			menu.enabled = true;
			Assert.True(achievements.activeSelf);
		} finally {
			// Restores the platform so other tests run as on desktop.
			Application.platform = RuntimePlatform.LinuxPlayer;
		}
	}

	[Fact]
	public void J107_CollectorCompletesWithTheTwelfthStyleReward() {
		SocialManager.ResetAchievements();
		for (int i = 1; i <= 12; i++) {
			// Collector must stay incomplete until the twelfth distinct style is reported.
			Assert.DoesNotContain(SocialManager.Achievement.Collector, SocialManager.Instance.completedAchievements);
			SocialManager.ReportPartialAchievement(SocialManager.Achievement.Collector, "style" + i);
			// Two frames let each partial report be processed before the next check.
			EngineHost.Step(2);
		}
		Assert.Contains(SocialManager.Achievement.Collector, SocialManager.Instance.completedAchievements);
		SocialManager.ResetAchievements();
	}
}
