using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrivoVex.Authentication {
	public delegate void CognitoTokenAcquiredDelegate(string token);
	public delegate void DeAuthorized();

	public class LoginSuccessArguments {
		public string token;
	}

	/// <summary>
	/// The sign-in providers of the game, seen as one account: signed in when any provider is, verified when any is.
	/// A provider's new Cognito token is passed on as ProviderTokenAcquired(providerName, token), a provider that needs
	/// a new login as ProviderDeAuthorized(provider).
	/// </summary>
	public static class Authenticator {
		public static event Action<IAuthenticationProvider> ProviderDeAuthorized;
		public static event Action<string, string> ProviderTokenAcquired;

		static List<IAuthenticationProvider> providers;

		public static List<IAuthenticationProvider> Providers { get { return providers; } }
		public static bool IsInitialized { get { return providers != null; } }
		public static bool IsVerified { get { return providers != null && providers.Any(p => p.HasLoggedIn && p.IsVerified); } }
		public static bool HasLoggedIn { get { return providers != null && providers.Any(p => p.HasLoggedIn); } }

		/// <summary>Loads the stored accounts and renews the session of each one signed in.</summary>
		public static void Init() {
			providers = new List<IAuthenticationProvider> { new BrivoVexAccountAuthenticationProvider(), new FacebookAuthenticationProvider() };
			foreach (IAuthenticationProvider p in providers) {
				p.CognitoTokenAcquiredHandler = token => {
					if (ProviderTokenAcquired != null) ProviderTokenAcquired(p.ProviderName, token);
				};
				p.DeAuthorizedHandler = () => {
					if (ProviderDeAuthorized != null) ProviderDeAuthorized(p);
				};
			}
			SilentLogin(true, false);
		}

		public static T GetProvider<T>() where T : class {
			return providers == null ? null : providers.OfType<T>().FirstOrDefault();
		}

		public static void SilentLogin(bool allowCache, bool isPossiblyExpired) {
			if (providers == null) return;
			foreach (IAuthenticationProvider p in providers.Where(p => p.HasLoggedIn).ToList())
				p.LoginSilent(allowCache, isPossiblyExpired, null, error => Debug.Log("Silent login failed: " + error.message));
		}

		/// <summary>Hands out the Cognito token of each verified provider again; an expired one is renewed by a silent login.</summary>
		public static void RefreshCognitoToken(bool expired = false) {
			if (providers == null) return;
			foreach (IAuthenticationProvider p in providers.Where(p => p.HasLoggedIn && p.IsVerified).ToList()) {
				if (expired || string.IsNullOrEmpty(p.CognitoToken))
					p.LoginSilent(true, expired, null, error => Debug.Log("Token refresh failed: " + error.message));
				else if (ProviderTokenAcquired != null)
					ProviderTokenAcquired(p.ProviderName, p.CognitoToken);
			}
		}

		/// <summary>Sends the verification email again for the account that is signed in but not verified.</summary>
		public static void ResendVerificationEmail(Action<bool, string> callback) {
			IAuthenticationProvider p = providers == null ? null : providers.FirstOrDefault(x => x.HasLoggedIn && !x.IsVerified);
			if (p != null) p.ResendVerificationEmail(callback);
			else if (callback != null) callback(false, "No unverified account is signed in.");
		}

		/// <summary>Signs out of every provider and leaves the cloud save of the account (the local save stays).</summary>
		public static void SignOutAll() {
			if (providers != null)
				foreach (IAuthenticationProvider p in providers) p.SignOut();
			if (SaveManager.Instance) SaveManager.Instance.Logout(false);
		}
	}
}
