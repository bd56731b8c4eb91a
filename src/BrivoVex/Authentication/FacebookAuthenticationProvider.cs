// Stands in for the Facebook sign-in service (no Facebook SDK here): a provider that is never signed in; a login
// answers "not signed in".
using System;

namespace BrivoVex.Authentication {
	/// <summary>
	/// Behaves as a provider that reports no login: since HasLoggedIn is false, the Authenticator's
	/// silent login, token refresh and verification-email lookup all pass over it. Login reports
	/// loginSuccess false, and both ResendVerificationEmail and LoginSilent report failure. Each
	/// callback runs synchronously and only when it is not null. The two handlers that
	/// Authenticator.Init assigns are stored here but not invoked by this class.
	/// </summary>
	public class FacebookAuthenticationProvider : IAuthenticationProvider {
		public class LoginResult {
			public bool loginSuccess;
		}

		public bool HasLoggedIn { get { return false; } }
		public string CognitoToken { get { return null; } }
		public bool IsVerified { get { return false; } }
		public string ProviderName { get { return "graph.facebook.com"; } }
		public Provider ProviderType { get { return Provider.Facebook; } }
		public CognitoTokenAcquiredDelegate CognitoTokenAcquiredHandler { get; set; }
		public DeAuthorized DeAuthorizedHandler { get; set; }
		public string LoggedInUIText { get { return "Signed in with Facebook"; } }

		public void Login(Action<LoginResult> callback) {
			if (callback != null) callback(new LoginResult { loginSuccess = false });
		}

		public void SignOut() { }

		public void ResendVerificationEmail(Action<bool, string> callback) {
			if (callback != null) callback(false, "Not signed in with Facebook.");
		}

		/// <summary>
		/// The success callback is not called; a null failCallback makes this a no-op.
		/// </summary>
		public void LoginSilent(bool allowCache, bool isPossiblyExpired, Action<LoginSuccessArguments> successCallback, Action<LoginErrorArguments> failCallback) {
			if (failCallback != null) failCallback(new LoginErrorArguments { message = "Not signed in with Facebook." });
		}
	}
}
