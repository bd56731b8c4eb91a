// Stands in for UnityEngine.Social and the UnityEngine.SocialPlatforms interfaces that the game's
// SocialManager uses: the platform's game services as seen on a device without them. The local
// user is never signed in. Reported achievement progress is kept on the device in PlayerPrefs
// (the highest progress per id; 100 or more counts as completed) and can be loaded back.
// The achievement and leaderboard screens only log that they are not available.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement {
		string id { get; }
		double percentCompleted { get; }
		bool completed { get; }
	}
}

namespace UnityEngine {
	public static class Social {
		private const string indexKey = "social_achievements";
		private const string progressKey = "social_achievement_";

		private class LocalUser : ILocalUser {
			public bool authenticated { get { return false; } }

			public void Authenticate(Action<bool> callback) {
				if (callback != null)
					callback(false);
			}
		}

		private class Achievement : IAchievement {
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
		}

		private static readonly ILocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			List<string> ids = LoadIds();
			if (!ids.Contains(achievementID)) {
				ids.Add(achievementID);
				PlayerPrefs.SetString(indexKey, string.Join("|", ids.ToArray()));
			}
			if (progress > LoadProgress(achievementID))
				PlayerPrefs.SetString(progressKey + achievementID, progress.ToString(CultureInfo.InvariantCulture));
			if (callback != null)
				callback(true);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback) {
			List<IAchievement> list = new List<IAchievement>();
			foreach (string id in LoadIds())
				list.Add(new Achievement { id = id, percentCompleted = LoadProgress(id) });
			if (callback != null)
				callback(list.ToArray());
		}

		public static void ShowAchievementsUI() {
			Debug.Log("Social: no achievements screen on this device");
		}

		public static void ShowLeaderboardUI() {
			Debug.Log("Social: no leaderboard screen on this device");
		}

		private static List<string> LoadIds() {
			return new List<string>(PlayerPrefs.GetString(indexKey, string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
		}

		private static double LoadProgress(string id) {
			double value;
			if (double.TryParse(PlayerPrefs.GetString(progressKey + id, string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				return value;
			return 0.0;
		}
	}
}
