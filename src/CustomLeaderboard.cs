using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class CustomLeaderboard:MonoBehaviour {
    
    private const string salt = "<LEADERBOARD_SALT>";
	private static CustomLeaderboard instance;
	private static bool _showDebug = true;
	/// <summary>
	/// Logging happens only in debug builds and while _showDebug is true.
	/// </summary>
	private static bool showDebug {
		get {
			if (!Debug.isDebugBuild) return false;
			return _showDebug;
		}
	}

	/// <summary>
	/// An environment variable overrides the built-in endpoint.
	/// </summary>
	private static string baseUrl { get { return Environment.GetEnvironmentVariable("LEADERBOARD_URL") ?? "http://leaderboard.example/sgdb/dbconnection.php"; } }
	/// <summary>
	/// Sent as integer ordinals (NEWID=0 through GETBESTWINSCORES=6), so the order must match what
	/// the server expects.
	/// </summary>
	enum Action { NEWID, SUBMITDEATH, SUBMITWIN, GETBESTTOTALSCORES, GETBESTDEATHSCORES, GETBESTCHARACTERSCORES, GETBESTWINSCORES }
	/// <summary>
	/// Empty until GetId reads a saved value or OnCreateNewId stores a new one.
	/// </summary>
	public string id {get;private set;}
	
	//total, character, death, win
	
	public List<LeaderboardEntry> totalScores;
	/// <summary>
	/// Each list is null until its first successful load and is replaced whole on every later load.
	/// </summary>
	public List<LeaderboardEntry> bestDeathScores;
	public List<LeaderboardEntry> bestWinScores;
	public List<LeaderboardEntry> bestCharacterScores;
	
	public static CustomLeaderboard Instance {
		get {
			if (instance == null)
			{
				// Check for GameObject
				GameObject c = Game.Instance != null ? Game.Instance.gameObject : null;
				if (c == null)
				{
					if (showDebug) Debug.LogWarning("No Game manager found, creating standalone gameobject for leaderboards.");
					c = new GameObject("Leaderboardmanager");
				}
				// Attach script to existing Object
				instance = c.AddComponent<CustomLeaderboard>();
			}
			return instance;
		}
	}
	
	
	/// <summary>
	/// scorestring holds the score text as received; datestring is not set anywhere in this class.
	/// </summary>
	public class LeaderboardEntry{
		public string name = string.Empty;
		public string scorestring = string.Empty;
		public string datestring = string.Empty;
		
		public LeaderboardEntry(string name, string scorestring) {
			this.name = name;
			this.scorestring = scorestring;
		}
		
		public LeaderboardEntry(string scorestring) {
			this.scorestring = scorestring;
		}
	}
	
	
	/// <summary>
	/// Starts four independent requests with no ordering between them, and each list updates when
	/// its reply arrives. Without network access it does nothing.
	/// </summary>
	public void GetScores() {
		if (Application.internetReachability == NetworkReachability.NotReachable) return;
		StartCoroutine(GetBestTotalScores());
		StartCoroutine(GetBestDeathScores());
		StartCoroutine(GetBestCharacterScores());
		StartCoroutine(GetBestWinScores());
	}
	
	/// <summary>
	/// Uses the id saved under "leaderboard_custom_id"; a missing or empty value asks the server
	/// for a new one.
	/// </summary>
	IEnumerator GetId() {
		string temp = SaveManager.GetString("leaderboard_custom_id");
		if (temp != null && temp != string.Empty) {
			id = temp;
		} else {
			yield return StartCoroutine(GetNewId());
		}
	}
	
	public IEnumerator GetNewId() {
		// Each character is floor(26 * Random.value + 65); for example, a value of 0.5 gives 78,
		// which is 'N'.
		string adam = RandomString(10);
		WWWForm form = new WWWForm();
		form.AddField("action", (int)Action.NEWID);
		form.AddField("adam", adam);
		// The hash of adam is sent as steve, so the server can check it with the same salt.
		form.AddField("steve", GetHash (adam));
		form.AddField("version", GameVersion.ToString());		
		if (Debug.isDebugBuild) form.AddField("debug", 1);		
		
		WWW connection = new WWW(baseUrl, form);
		if (showDebug) Debug.Log ("Sending id request...");
		// Suspends the coroutine until the request completes.
		yield return connection;
		if (connection.error != null) {
			if (showDebug) Debug.LogError(connection.error);
		}
		else { 
			// The id is stored only when the reply carries neither error marker.
			if (!ContainsError(connection.text)) OnCreateNewId(connection.text);
		}
			
		if (showDebug) Debug.Log ("Ready fetching new id.");
	}

	
	private string RandomString(int size) {
		string s = string.Empty;
		for (var i = 0; i < size; i++)
		{
			char ch;
			ch = Convert.ToChar(Convert.ToInt32(Mathf.Floor(26 * UnityEngine.Random.value + 65)));
			s += ch;
		}
		return s;
	}
	
	public void SubmitDeath(string characterName, string deathName, int totalScore, int characterScore, int deathScore) {
		if (Application.internetReachability == NetworkReachability.NotReachable) return;

		StartCoroutine(SubmitDeathScore(characterName, deathName, totalScore, characterScore, deathScore));
	
	}
	
	
	private IEnumerator SubmitDeathScore(string characterName, string deathName, int totalScore, int characterScore, int deathScore) {
		// If there is still no id after GetId, nothing is sent and no refresh happens.
		if (id == null || id == string.Empty) {
			yield return StartCoroutine (GetId());
		}
		if (id != null && id != string.Empty) {
			WWWForm form = new WWWForm();
			form.AddField("action", (int)Action.SUBMITDEATH);
			form.AddField("a", id);
			form.AddField("b", deathScore);
			form.AddField("c", characterScore);
			form.AddField("d", totalScore);
			form.AddField("e", characterName);
			form.AddField("f", deathName);
			// The concatenation order must match the server's. For example, id "X", death 5,
			// character 10, total 20, and names "A" and "B" hash "X51020AB" plus the salt.
			form.AddField("g", GetHash(id + deathScore.ToString() + characterScore.ToString() + totalScore.ToString() + characterName + deathName));
			form.AddField("version", GameVersion.ToString());		
			if (Debug.isDebugBuild) form.AddField("debug", 1);		
			
			WWW connection = new WWW(baseUrl, form);
			yield return connection;
			if (connection.error != null) {
				if (showDebug) Debug.LogError("Error with submitting death score:\n" + connection.error);
			}
			// Refreshes the lists even when the submission failed.
			GetScores();
		
		}
	}
	

	public void SubmitWin(int winScore, int totalScore) {
		if (Application.internetReachability == NetworkReachability.NotReachable) return;

		StartCoroutine(SubmitWinScore(winScore, totalScore));
	
	}
	
	private IEnumerator SubmitWinScore(int winScore, int totalScore) {
		if (showDebug) Debug.Log ("Submitting scores... " + winScore + "-" + totalScore);
		if (id == null || id == string.Empty) {
			if (showDebug) Debug.Log ("Getting id...");
			yield return StartCoroutine (GetId());
		}
		if (showDebug) Debug.Log ("Id is " + id);
		if (id != null && id != string.Empty) {
			WWWForm form = new WWWForm();
			form.AddField("action", (int)Action.SUBMITWIN);
			form.AddField("a", id);
			form.AddField("b", winScore);
			form.AddField("c", totalScore);
			form.AddField("d", GetHash(id + winScore.ToString() + totalScore.ToString()));
			form.AddField("version", GameVersion.ToString());		
			if (Debug.isDebugBuild) form.AddField("debug", 1);		

			WWW connection = new WWW(baseUrl, form);
			yield return connection;
			if (connection.error != null) {
				if (showDebug) Debug.LogError("Error with submitting death score:\n" + connection.error);
			}
			else { 
				// Any case-insensitive "error" in the reply is treated as a failure, but it is
				// only logged.
				if (connection.text.ToLower().Contains("error")) {
					if (showDebug) Debug.LogError (connection.text);
				}
				else if (showDebug) Debug.Log ("Scores sent.\n" + connection.text);
			}
			GetScores();
		
		}
		else if (showDebug) Debug.LogWarning("No valid id found for reporting score!");
	}
	
	/// <summary>
	/// Checks two case-insensitive markers. A match makes the caller drop the reply instead of
	/// parsing it.
	/// </summary>
	bool ContainsError(string text) {
		if (text.ToLower().Contains("parse error")) {
			if (showDebug) Debug.LogError("Parse error: " + text);
			return true;
		}
		else if (text.ToLower().Contains("§error§")) {
			if (showDebug) Debug.LogError("Error: " + text);
			return true;
		}
		return false;
	}
	
	IEnumerator GetBestTotalScores() {
		WWWForm form = new WWWForm();
		form.AddField("action", (int)Action.GETBESTTOTALSCORES);
		form.AddField("version", GameVersion.ToString());		
		if (Debug.isDebugBuild) form.AddField("debug", 1);		

		WWW connection = new WWW(baseUrl, form);
		if (showDebug) Debug.Log ("Getting total scores leaderboard...");
		yield return connection;
		if (connection.error != null) {
			if (showDebug) Debug.LogError(connection.error);
		}
		else { 
			if (!ContainsError(connection.text)) OnLoadTotalScores(connection.text);
		}
		
	}
	
	IEnumerator GetBestDeathScores() {
		WWWForm form = new WWWForm();
		form.AddField("action", (int)Action.GETBESTDEATHSCORES);
		form.AddField("version", GameVersion.ToString());		
		if (Debug.isDebugBuild) form.AddField("debug", 1);		
		
		WWW connection = new WWW(baseUrl, form);
		yield return connection;
		if (connection.error != null) {
			if (showDebug) Debug.LogError(connection.error);
		}
		else if (!ContainsError(connection.text)) OnLoadBestDeathScores(connection.text);
	}
	
	IEnumerator GetBestCharacterScores() {
		WWWForm form = new WWWForm();
		form.AddField("action", (int)Action.GETBESTCHARACTERSCORES);
		form.AddField("version", GameVersion.ToString());		
		if (Debug.isDebugBuild) form.AddField("debug", 1);		
		
		WWW connection = new WWW(baseUrl, form);
		yield return connection;
		if (connection.error != null) {
			if (showDebug) Debug.LogError(connection.error);
		}
		else { 
			if (showDebug) Debug.Log ("Character scores loaded: " + connection.text);
			if (!ContainsError(connection.text)) 
				OnLoadBestCharacterScores(connection.text);
		}
		

	}
	
	IEnumerator GetBestWinScores() {
		WWWForm form = new WWWForm();
		form.AddField("action", (int)Action.GETBESTWINSCORES);
		form.AddField("version", GameVersion.ToString());		
		if (Debug.isDebugBuild) form.AddField("debug", 1);		
		
		
		WWW connection = new WWW(baseUrl, form);
		yield return connection;
		if (connection.error != null) {
			if (showDebug) Debug.LogError(connection.error);
		}
		else { 
			if (!ContainsError(connection.text)) OnLoadBestWinScores(connection.text);
		}
		
	}
	
	/// <summary>
	/// Any "error" substring also rejects the id. Otherwise the id is kept in memory and saved
	/// under the same key GetId reads.
	/// </summary>
	void OnCreateNewId(string idString) {
		if (idString.ToLower().Contains("error")) {
			if (showDebug) Debug.LogError("Error creating leaderboard id: " + idString);
		}
		else if (idString == null || idString == string.Empty) {
			if (showDebug) Debug.LogError("Got empty id!");
		}
		else {
			this.id = idString;
			SaveManager.SetString("leaderboard_custom_id", idString);
			if (showDebug) Debug.Log ("New id created: " + idString);
		}
	}
	
	/// <summary>
	/// "Ann=120|Bob=90" gives two entries. Segments that don't split into exactly two non-empty
	/// parts, such as "Ann", "=5" or "a=b=c", are dropped.
	/// </summary>
	void OnLoadBestDeathScores(string scoreString) {
		bestDeathScores = new List<LeaderboardEntry>();
		string[] splitstring = scoreString.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
		string[] splitline;
		for (int i = 0; i < splitstring.Length; i++) {
			splitline = splitstring[i].Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
			if (splitline.Length == 2) {
				bestDeathScores.Add(new LeaderboardEntry(splitline[0], splitline[1]));
			}
		}
	}
	
	/// <summary>
	/// Each trimmed segment becomes a score-only entry, and whitespace-only segments are skipped.
	/// </summary>
	void OnLoadBestWinScores(string scoreString) {
		bestWinScores = new List<LeaderboardEntry>();
		string[] splitstring = scoreString.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
		string line = string.Empty;
		for (int i = 0; i < splitstring.Length; i++) {
			line = splitstring[i].Trim();
			if (line != string.Empty) {
				bestWinScores.Add (new LeaderboardEntry(line));
			}
		}
	}

	void OnLoadBestCharacterScores(string scoreString) {
		bestCharacterScores = new List<LeaderboardEntry>();
		string[] splitstring = scoreString.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
		string[] splitline;
		for (int i = 0; i < splitstring.Length; i++) {
			splitline = splitstring[i].Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
			if (splitline.Length == 2) {
				bestCharacterScores.Add(new LeaderboardEntry(splitline[0], splitline[1]));
			}
		}
	}
	
	/// <summary>
	/// Same format and parsing as the win scores.
	/// </summary>
	void OnLoadTotalScores(string scoreString) {

			totalScores = new List<LeaderboardEntry>();
			string[] splitstring = scoreString.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
			string line = string.Empty;
			for (int i = 0; i < splitstring.Length; i++) {
				line = splitstring[i].Trim();
				if (line != string.Empty) {
					totalScores.Add (new LeaderboardEntry(line));
				}
			}
		
	}
	
	
	/// <summary>
	/// Appends the salt, encodes the text as ASCII, so non-ASCII characters become '?', and returns
	/// the SHA-1 digest as 40 lowercase hex digits.
	/// </summary>
	string GetHash(string data) {
		string newString = data + salt;
        ASCIIEncoding encoder = new ASCIIEncoding();
        byte[] bytes;
        byte[] hashValue = encoder.GetBytes(newString);
        SHA1Managed SHhash = new SHA1Managed();
        string hString = "";
        bytes = SHhash.ComputeHash(hashValue);
        foreach (byte x in bytes) {
        	hString += String.Format("{0:x2}", x);
		}
		return hString;
	}


}
