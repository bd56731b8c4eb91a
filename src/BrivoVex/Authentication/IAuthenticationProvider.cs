/*
 * Declares a contract for sign-in providers that exposes login state and a Cognito token, plus an
 * enum naming the provider kinds.
 */
namespace BrivoVex.Authentication
{
	public interface IAuthenticationProvider
	{
        bool HasLoggedIn { get; }
        string CognitoToken { get; }
        bool IsVerified { get; }
        string ProviderName { get; }
        Provider ProviderType { get; }

        CognitoTokenAcquiredDelegate CognitoTokenAcquiredHandler { get; set; }
        DeAuthorized DeAuthorizedHandler { get; set; }
		string LoggedInUIText { get; }
		
		void SignOut();
        void ResendVerificationEmail(System.Action<bool, string> callback);
		/// <summary>
		/// The outcome is reported through the success or failure callback rather than a return
		/// value.
		/// </summary>
		void LoginSilent(bool allowCache, bool isPossiblyExpired, 
			System.Action<LoginSuccessArguments> successCallback, 
			System.Action<LoginErrorArguments> failCallback);
	}

	public enum Provider { None, Facebook, Google, BrivoVex }
}
