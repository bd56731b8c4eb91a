// Stands in for Prime31's Flurry Analytics plugin (FlurryAnalytics and AbstractManager.lifecycleHelper), with only what
// src calls: every logged event is kept in FlurryAnalytics.loggedEvents (name and parameters, in order) and written to
// the log; sessions and timed events are only written to the log. startSession creates the plugin's lifecycle helper.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31 {
	public class AbstractManager : MonoBehaviour {
		// The plugin's hidden manager object; null until a session has started, and again once it is destroyed.
		public static MonoBehaviour lifecycleHelper { get { return helper == null ? null : helper; } }
		internal static MonoBehaviour helper;
	}

	public static class FlurryAnalytics {
		public static readonly List<KeyValuePair<string, Dictionary<string, string>>> loggedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

		public static void startSession(string apiKey, bool enableCrashReporting) {
			AbstractManager.helper = ThirdPartyDriver.Instance;
			Debug.Log("Flurry: session started");
		}

		public static void onEndSession() { Debug.Log("Flurry: session ended"); }

		public static void logEvent(string eventName, bool isTimed) { logEvent(eventName, new Dictionary<string, string>(), isTimed); }

		public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed) {
			parameters = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters);
			loggedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, parameters));
			Debug.Log("Flurry: " + eventName + (isTimed ? " (timed)" : "") + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
		}

		public static void endTimedEvent(string eventName) { Debug.Log("Flurry: end of timed event " + eventName); }
	}
}
