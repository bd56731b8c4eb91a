/*
 * The game's side of the platform's achievements and leaderboards (UnityEngine.Social).
 * Achievements are reported as progress in percent; 100 completes one, and a completed one is not
 * reported again. Partial achievements complete when all their parts are collected: every
 * LadiesMan marriage memory, or the twelve combat style rewards for Collector. Collected parts are
 * kept in PlayerPrefs "achievement_parts_<id>". Completed achievements are read back from the
 * platform when the manager is made and after a sign-in. The platform's screens are offered only
 * where a game service exists (ActiveSocialInterface).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialManager {
	public enum Achievement {
		none,
		Adulthood,
		BrotherInLaw,
		Collector,
		EternalTournamentChampion,
		EternalTournamentVeteran,
		FlamingPassion,
		ForeignStronghold,
		HomeBoy,
		HuntedBear,
		Hunter,
		LadiesMan,
		LearnToFly,
		LynxBanner,
		Mastery,
		RuinedVillage,
		RuneSinger,
		SantaClaus,
		SmoteHisRuin,
		StuffOfLegends,
		Thickwood,
	}

	public enum Leaderboard {
		TotalGlory,
		CharacterGlory,
		DeathGlory,
		VictoryGlory,
	}

	public enum SocialInterface {
		None,
		GameCenter,
		GooglePlayGames,
	}

	public class AchievementWrapper {
		public string id;
		public string title;
		public string achievedDescription;
		public string unachievedDescription;
		public int points;
	}

	public static readonly Dictionary<Achievement, string> achievementIds = MakeAchievementIds();

	// Parts needed to complete a partial achievement. Collector counts the style rewards that
	// StyleRewardManager reports as parts (Untouched, Unwounded, High Drama, Domination, Not Breaking
	// a Sweat, First Blood, Accuracy, Quick Finish, Versatility, A Good Bashing, A Mighty Blow,
	// Aggression).
	private static readonly Dictionary<Achievement, int> partsNeeded = new Dictionary<Achievement, int> {
		{ Achievement.LadiesMan, AdventureChoice.ladiesManMemories.Length },
		{ Achievement.Collector, 12 },
	};

	private const string partsKey = "achievement_parts_";

	private static SocialManager instance;

	public static SocialManager Instance {
		get {
			if (instance == null)
				instance = new SocialManager();
			return instance;
		}
	}

	// Descriptions come from a signed-in platform; they stay null while none are available.
	public AchievementWrapper[] achievementsDescriptions;
	public List<Achievement> completedAchievements = new List<Achievement>();

	private SocialManager() {
		LoadCompleted();
	}

	public static SocialInterface ActiveSocialInterface {
		get {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
				return SocialInterface.GameCenter;
			if (Application.platform == RuntimePlatform.Android)
				return SocialInterface.GooglePlayGames;
			return SocialInterface.None;
		}
	}

	public void Login(bool silent) {
		Social.localUser.Authenticate(success => {
			if (success)
				LoadCompleted();
			else if (!silent)
				Debug.Log("Social sign in failed");
		});
	}

	public static bool IsAuthenticated() {
		return Social.localUser.authenticated;
	}

	public static void ReportAchievement(Achievement achievement, double progress) {
		if (achievement == Achievement.none || Instance.completedAchievements.Contains(achievement))
			return;

		Social.ReportProgress(achievementIds[achievement], progress, success => {
			if (success && progress >= 100.0 && !Instance.completedAchievements.Contains(achievement))
				Instance.completedAchievements.Add(achievement);
		});
	}

	// Example: the second of four LadiesMan memories reports 50 percent.
	public static void ReportPartialAchievement(Achievement achievement, string part) {
		if (!partsNeeded.ContainsKey(achievement) || string.IsNullOrEmpty(part))
			return;

		string key = partsKey + achievementIds[achievement];
		List<string> parts = new List<string>(PlayerPrefs.GetString(key, string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
		if (parts.Contains(part))
			return;

		parts.Add(part);
		PlayerPrefs.SetString(key, string.Join("|", parts.ToArray()));
		ReportAchievement(achievement, Math.Min(100.0, 100.0 * parts.Count / partsNeeded[achievement]));
	}

	public static void ShowAchievements() {
		Social.ShowAchievementsUI();
	}

	public static void ShowLeaderboards() {
		Social.ShowLeaderboardUI();
	}

	// Debug only: forgets the collected parts and the achievements completed in this session; the
	// platform keeps what was reported to it.
	public static void ResetAchievements() {
		foreach (Achievement achievement in partsNeeded.Keys)
			PlayerPrefs.DeleteKey(partsKey + achievementIds[achievement]);
		Instance.completedAchievements.Clear();
	}

	private void LoadCompleted() {
		Social.LoadAchievements(achievements => {
			if (achievements == null)
				return;
			foreach (IAchievement a in achievements) {
				foreach (KeyValuePair<Achievement, string> entry in achievementIds) {
					if (entry.Value == a.id && a.completed && !completedAchievements.Contains(entry.Key))
						completedAchievements.Add(entry.Key);
				}
			}
		});
	}

	private static Dictionary<Achievement, string> MakeAchievementIds() {
		Dictionary<Achievement, string> ids = new Dictionary<Achievement, string>();
		foreach (Achievement achievement in Enum.GetValues(typeof(Achievement))) {
			if (achievement != Achievement.none)
				ids.Add(achievement, "achievement_" + achievement.ToString().ToLowerInvariant());
		}
		return ids;
	}
}
