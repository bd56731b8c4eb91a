// Stands in for the game's outside servers, which can't be had: the accounts service, the game API (messages and
// priority messages) and the leaderboard server, as one small HTTP server on 127.0.0.1 (HttpListener). It answers in
// the shapes the game's callers parse (CustomLeaderboard's form protocol for the leaderboard):
//   accounts/create, signin, resendverification, signinwithaccesstoken (POST form) -> JSON; 401 for a bad access token;
//   accounts/verify?id=&code= (the link of the verification mail), accounts/forgotmypassword -> a page;
//   api/messages -> "MESSAGE:" + "text^link|text^link..."; api/<identityId>/messages (GET) and api/prioritymessages
//   (POST) -> {"messages":[...]};
//   leaderboard (POST form "action" 0..6, signed with SHA1(data + salt)) -> an id, "OK", or "a|b|..." / "name=score|...".
// Sign-in tokens for the cloud save come from the Cognito stand-in (CognitoCloud.GetOpenIdTokenForDeveloperIdentity).
// Mail is not sent: it is kept in Outbox (and raised as MailSent). With a data file the state is kept on disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Amazon.CognitoIdentity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers {
	/// <summary>
	/// Serve's accept loop hands each request to Answer on a pool thread. Answer merges the query
	/// string and any URL-encoded body into one form, and a body field replaces a query field of
	/// the same name. Holding the lock on state, it routes on the first path segment to Accounts,
	/// Api or Leaderboard, then writes the state to the data file, if there is one. An exception in
	/// that step becomes status 500 with the exception message as the body, while Leaderboard's
	/// refusals come back as status 200 with a text body starting with §error§. Accounts, Api and
	/// Leaderboard are called only under the lock on state; AddMessage and AddPriorityMessage take
	/// that lock themselves, so host calls and requests don't interleave.
	/// </summary>
	public class LocalServer : IDisposable {
		public class Account {
			public string id, email, passwordHash, verifyCode;
			public bool verified;
			public List<string> accessTokens = new List<string>();
		}

		public class Mail {
			public string to, subject, link;
		}

		public class Score {
			public string id, name, title;
			public int score;
		}

		// Everything the server keeps (saved as JSON when there is a data file).
		public class State {
			public List<Account> accounts = new List<Account>();
			public List<string[]> messages = new List<string[]>();
			public List<JObject> priorityMessages = new List<JObject>();
			public Dictionary<string, List<JObject>> identityMessages = new Dictionary<string, List<JObject>>();
			public List<string> leaderboardIds = new List<string>();
			public List<Score> totals = new List<Score>(), characters = new List<Score>(), deaths = new List<Score>(), wins = new List<Score>();
		}

		// Leaderboard actions, as numbered in CustomLeaderboard.Action.
		enum Action { NEWID, SUBMITDEATH, SUBMITWIN, GETBESTTOTALSCORES, GETBESTDEATHSCORES, GETBESTCHARACTERSCORES, GETBESTWINSCORES }

		public State state = new State();
		public readonly List<Mail> Outbox = new List<Mail>();
		public event Action<Mail> MailSent;
		// The login name under which the accounts service signs players in to Cognito.
		public string developerProvider = "accounts.brivovex.example";
		// The salt the game signs its leaderboard requests with (CustomLeaderboard.salt).
		public string leaderboardSalt = "<LEADERBOARD_SALT>";
		public int boardSize = 10;

		readonly HttpListener listener = new HttpListener();
		readonly string dataFile;
		public string BaseUrl { get; private set; }

		/// <summary>Starts on the given port (0: a free one); with a data file the state is loaded from and kept there.</summary>
		public LocalServer(int port = 0, string dataFile = null) {
			this.dataFile = dataFile;
			if (dataFile != null && File.Exists(dataFile)) state = JsonConvert.DeserializeObject<State>(File.ReadAllText(dataFile));
			if (port == 0) {
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			BaseUrl = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(BaseUrl);
			listener.Start();
			Task.Run(Serve);
		}

		/// <summary>Points the game's settings (GAME_API_URL, ACCOUNTS_URL, LEADERBOARD_URL) at this server.</summary>
		public LocalServer SetEnvironment() {
			Environment.SetEnvironmentVariable("GAME_API_URL", BaseUrl + "api");
			Environment.SetEnvironmentVariable("ACCOUNTS_URL", BaseUrl + "accounts");
			Environment.SetEnvironmentVariable("LEADERBOARD_URL", BaseUrl + "leaderboard");
			return this;
		}

		public void AddMessage(string text, string link = null) {
			lock (state) state.messages.Add(new[] { text, link });
			Save();
		}

		/// <summary>A priority message (JSON of PriorityMessage fields), for everyone or for one Cognito identity.</summary>
		public void AddPriorityMessage(string json, string identityId = null) {
			lock (state) {
				JObject m = JObject.Parse(json);
				if (identityId == null) state.priorityMessages.Add(m);
				else {
					if (!state.identityMessages.ContainsKey(identityId)) state.identityMessages[identityId] = new List<JObject>();
					state.identityMessages[identityId].Add(m);
				}
			}
			Save();
		}

		public void Dispose() {
			try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
		}

		void Save() {
			if (dataFile == null) return;
			lock (state) File.WriteAllText(dataFile, JsonConvert.SerializeObject(state, Formatting.Indented));
		}

		async Task Serve() {
			while (listener.IsListening) {
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context) {
			int status = 200;
			string body;
			try {
				var form = new Dictionary<string, string>();
				foreach (string key in context.Request.QueryString.AllKeys.Where(k => k != null)) form[key] = context.Request.QueryString[key];
				if (context.Request.HasEntityBody)
					using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
						foreach (string pair in reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries)) {
							string[] kv = pair.Split('=', 2);
							form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
						}
				string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
				lock (state) {
					if (path[0] == "accounts" && path.Length == 2) body = Accounts(path[1], form, ref status);
					else if (path[0] == "api" && path.Length >= 2) body = Api(path, form, ref status);
					else if (path[0] == "leaderboard") body = Leaderboard(form);
					else { status = 404; body = "Not found"; }
				}
				Save();
			} catch (Exception e) {
				status = 500;
				body = e.Message;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			try {
				context.Response.StatusCode = status;
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			} catch (Exception) { }
		}

		static string Json(object o) { return JsonConvert.SerializeObject(o); }
		static string Hash(string text) { return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))); }
		static string NewToken() { return Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant(); }
		static string Field(Dictionary<string, string> form, string key) { string v; return form.TryGetValue(key, out v) ? v : ""; }

		void SendVerification(Account a) {
			var mail = new Mail { to = a.email, subject = "Verify your email address", link = BaseUrl + "accounts/verify?id=" + a.id + "&code=" + a.verifyCode };
			lock (Outbox) Outbox.Add(mail);
			if (MailSent != null) MailSent(mail);
		}

		string Accounts(string page, Dictionary<string, string> form, ref int status) {
			string email = Field(form, "email").Trim().ToLowerInvariant(), password = Field(form, "password");
			Account account = page == "signinwithaccesstoken" || page == "verify" ? state.accounts.FirstOrDefault(a => a.id == Field(form, "id"))
				: state.accounts.FirstOrDefault(a => a.email == email);
			switch (page) {
				case "create":
					if (email.Length == 0 || !email.Contains("@")) return Json(new { created = false, errorMessage = "Invalid email address." });
					if (password.Length < 8) return Json(new { created = false, errorMessage = "Password too short." });
					if (account != null) return Json(new { created = false, errorMessage = "An account with this email already exists." });
					account = new Account { id = Guid.NewGuid().ToString("N"), email = email, verifyCode = NewToken() };
					account.passwordHash = Hash(account.id + password);
					account.accessTokens.Add(NewToken());
					state.accounts.Add(account);
					SendVerification(account);
					return Json(new { created = true, accessToken = account.accessTokens.Last(), id = account.id });
				case "signin":
					if (account == null || account.passwordHash != Hash(account.id + password)) return Json(new { login = false, errorMessage = "Wrong email or password." });
					if (!account.verified) return Json(new { login = false, errorMessage = "Email not verified." });
					account.accessTokens.Add(NewToken());
					return SignedIn(account, true);
				case "resendverification":
					if (account == null) { status = 404; return Json(new { errorMessage = "No such account." }); }
					if (account.verified) { status = 409; return Json(new { errorMessage = "Already verified." }); }
					SendVerification(account);
					return "{}";
				case "signinwithaccesstoken":
					if (account == null || !account.accessTokens.Contains(Field(form, "accessToken"))) { status = 401; return Json(new { errorMessage = "Unauthorized" }); }
					if (!account.verified) return Json(new { errorMessage = "Email not verified." });
					return SignedIn(account, false);
				case "verify":
					if (account == null || account.verifyCode != Field(form, "code")) { status = 404; return "<html><body>Unknown verification link.</body></html>"; }
					account.verified = true;
					return "<html><body>Your email address is verified.</body></html>";
				case "forgotmypassword":
					return "<html><body>Forgot your password? Write to support from the game's pause menu.</body></html>";
			}
			status = 404;
			return "Not found";
		}

		string SignedIn(Account account, bool login) {
			string identityId;
			string token = CognitoCloud.GetOpenIdTokenForDeveloperIdentity(developerProvider, account.id, out identityId);
			return Json(new { login, token, accessToken = account.accessTokens.Last(), id = account.id, identityId });
		}

		string Api(string[] path, Dictionary<string, string> form, ref int status) {
			if (path.Length == 2 && path[1] == "messages")
				return "MESSAGE:" + string.Join("|", state.messages.Select(m => m[1] == null ? m[0] : m[0] + "^" + m[1]));
			if (path.Length == 2 && path[1] == "prioritymessages")
				return new JObject(new JProperty("messages", new JArray(state.priorityMessages))).ToString(Formatting.None);
			if (path.Length == 3 && path[2] == "messages") {
				List<JObject> own;
				var all = state.priorityMessages.Concat(state.identityMessages.TryGetValue(path[1], out own) ? own : new List<JObject>());
				return new JObject(new JProperty("messages", new JArray(all))).ToString(Formatting.None);
			}
			status = 404;
			return "Not found";
		}

		string Sign(string data) {
			return string.Concat(SHA1.HashData(Encoding.ASCII.GetBytes(data + leaderboardSalt)).Select(b => b.ToString("x2")));
		}

		static void Keep(List<Score> board, Score entry, bool bestPerId) {
			Score old = bestPerId ? board.FirstOrDefault(s => s.id == entry.id) : null;
			if (old == null) board.Add(entry);
			else if (entry.score > old.score) old.score = entry.score;
		}

		string Board(List<Score> board, bool named) {
			return string.Join("|", board.OrderByDescending(s => s.score).Take(boardSize).Select(s => named ? s.name + "=" + s.score : s.score.ToString()));
		}

		string Leaderboard(Dictionary<string, string> form) {
			int action;
			if (!int.TryParse(Field(form, "action"), out action)) return "§error§ no action";
			switch ((Action)action) {
				case Action.NEWID:
					if (Sign(Field(form, "adam")) != Field(form, "steve")) return "§error§ bad signature";
					string id = (state.leaderboardIds.Count + 1).ToString();
					state.leaderboardIds.Add(id);
					return id;
				case Action.SUBMITDEATH:
					if (!state.leaderboardIds.Contains(Field(form, "a"))) return "§error§ unknown id";
					if (Sign(Field(form, "a") + Field(form, "b") + Field(form, "c") + Field(form, "d") + Field(form, "e") + Field(form, "f")) != Field(form, "g")) return "§error§ bad signature";
					Keep(state.deaths, new Score { id = form["a"], name = form["e"], title = form["f"], score = int.Parse(form["b"]) }, false);
					Keep(state.characters, new Score { id = form["a"], name = form["e"], score = int.Parse(form["c"]) }, false);
					Keep(state.totals, new Score { id = form["a"], score = int.Parse(form["d"]) }, true);
					return "OK";
				case Action.SUBMITWIN:
					if (!state.leaderboardIds.Contains(Field(form, "a"))) return "§error§ unknown id";
					if (Sign(Field(form, "a") + Field(form, "b") + Field(form, "c")) != Field(form, "d")) return "§error§ bad signature";
					Keep(state.wins, new Score { id = form["a"], score = int.Parse(form["b"]) }, false);
					Keep(state.totals, new Score { id = form["a"], score = int.Parse(form["c"]) }, true);
					return "OK";
				case Action.GETBESTTOTALSCORES: return Board(state.totals, false);
				case Action.GETBESTDEATHSCORES: return Board(state.deaths, true);
				case Action.GETBESTCHARACTERSCORES: return Board(state.characters, true);
				case Action.GETBESTWINSCORES: return Board(state.wins, false);
			}
			return "§error§ unknown action";
		}
	}
}
