// Stand-in for UnityEngine.Debug: log calls print to the console with a level prefix and are kept for the host.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Debug {
		// UNITY_DEBUG_BUILD=1 makes a debug build; the host or tests may change it.
		public static bool isDebugBuild = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") == "1";

		// Host: the last log lines ("[Error] ..."), at most maxLines of them; every line is also raised on logged.
		public static readonly List<string> lines = new List<string>();
		public static int maxLines = 1000;
		public static bool echo = true;
		public static event Action<string> logged;

		static void Write(string level, object message, Object context) {
			string line = "[" + level + "] " + (message == null ? "Null" : message.ToString()) + (ReferenceEquals(context, null) ? "" : " (" + context + ")");
			lock (lines) {
				lines.Add(line);
				if (lines.Count > maxLines) lines.RemoveRange(0, lines.Count - maxLines);
			}
			if (echo) Console.WriteLine(line);
			logged?.Invoke(line);
		}

		public static void Log(object message) { Write("Log", message, null); }
		public static void Log(object message, Object context) { Write("Log", message, context); }
		public static void LogWarning(object message) { Write("Warning", message, null); }
		public static void LogError(object message) { Write("Error", message, null); }
		public static void LogError(object message, Object context) { Write("Error", message, context); }
		public static void LogException(Exception exception) { Write("Exception", exception, null); }
	}
}
