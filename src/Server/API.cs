using System;
using System.Collections;
using UnityEngine;

namespace SwordAndGlory.Server {
	/// <summary>
	/// Client of the game's server: the accounts service (sign-up, sign-in, verification email) and the game API
	/// (messages). Base URLs are the settings GAME_API_URL and ACCOUNTS_URL. Requests run as coroutines of a hidden
	/// object, so every callback comes on the main thread as (error, response): error is null or empty on success,
	/// else the HTTP status ("401 Unauthorized") or the transport failure; response is null when the body is not JSON.
	/// </summary>
	public static class API {
		const string defaultBaseUrl = "http://127.0.0.1:8642/";

		[Serializable]
		public class CreateAccountResponse {
			public string errorMessage;
			public bool created;
			public string accessToken;
			public string id;
		}

		[Serializable]
		public class SignInResponse {
			public bool login;
			public string token;
			public string accessToken;
			public string id;
			public string identityId;
		}

		[Serializable]
		public class ResendVerificationEmailResponse {
		}

		[Serializable]
		public class SignInWithAccessTokenResponse {
			public string errorMessage;
			public string token;
			public string identityId;
			public string accessToken;
		}

		class Requests : MonoBehaviour {
		}

		static Requests requests;

		static string Join(string setting, string fallback, string path) {
			string root = Environment.GetEnvironmentVariable(setting);
			if (string.IsNullOrEmpty(root)) root = fallback;
			return root.TrimEnd('/') + "/" + path.TrimStart('/');
		}

		public static string GetSwordAndGloryUrl(string relativePath) {
			return Join("GAME_API_URL", defaultBaseUrl + "api", relativePath);
		}

		public static string GetAccountsUrl(string page) {
			return Join("ACCOUNTS_URL", defaultBaseUrl + "accounts", page);
		}

		public static void CreateAccount(string email, string password, Action<string, CreateAccountResponse> callback) {
			WWWForm form = new WWWForm();
			form.AddField("email", email);
			form.AddField("password", password);
			Post("create", form, callback);
		}

		public static void SignIn(string email, string password, Action<string, SignInResponse> callback) {
			WWWForm form = new WWWForm();
			form.AddField("email", email);
			form.AddField("password", password);
			Post("signin", form, callback);
		}

		public static void ResendVerificationEmail(string email, Action<string, ResendVerificationEmailResponse> callback) {
			WWWForm form = new WWWForm();
			form.AddField("email", email);
			Post("resendverification", form, callback);
		}

		public static void SignInWithAccessToken(string id, string accessToken, Action<string, SignInWithAccessTokenResponse> callback) {
			WWWForm form = new WWWForm();
			form.AddField("id", id);
			form.AddField("accessToken", accessToken);
			Post("signinwithaccesstoken", form, callback);
		}

		static void Post<T>(string page, WWWForm form, Action<string, T> callback) where T : class {
			if (requests == null) {
				GameObject host = new GameObject("ServerRequests");
				UnityEngine.Object.DontDestroyOnLoad(host);
				requests = host.AddComponent<Requests>();
			}
			requests.StartCoroutine(Send(new WWW(GetAccountsUrl(page), form), callback));
		}

		static IEnumerator Send<T>(WWW www, Action<string, T> callback) where T : class {
			yield return www;
			T response = null;
			try {
				response = JsonUtility.FromJson<T>(www.text);
			} catch (Exception) {
			}
			www.Dispose();
			if (callback != null) callback(www.error, response);
		}
	}
}
