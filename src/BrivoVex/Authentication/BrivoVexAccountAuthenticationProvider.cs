/*
 * Keeps one set of account credentials for this provider in an encrypted prefs entry, and uses the
 * server API to create accounts, sign in by password and sign in silently with a stored access
 * token. Each successful call updates the in-memory model, persists it through SaveState and then
 * raises CognitoTokenAcquiredHandler before the caller's success callback. A rejected access token
 * is cleared and DeAuthorizedHandler is raised, so the next silent login demands a password. The
 * constructor always leaves _storedCredentials non-null, which lets the properties read it without
 * checks.
 */
namespace BrivoVex.Authentication
{
    using System;
    using UnityEngine;
using SelsavexAPI = SwordAndGlory.Server.API;

    /// <summary>
    /// Passed to LoginSilent's fail callback. requireNewLogin is true when the stored access token
    /// is gone or was rejected, so only a password login can recover.
    /// </summary>
    public class LoginErrorArguments
    {
        public bool requireNewLogin;
        public string message;
    }

    class BrivoVexAccountAuthenticationProvider : IAuthenticationProvider
    {
        public bool IsVerified { get { return _storedCredentials != null && _storedCredentials.isVerified; } }
        public bool HasLoggedIn { get { return _storedCredentials.hasLoggedIn; } }
        public CognitoTokenAcquiredDelegate CognitoTokenAcquiredHandler { get; set; }
        public DeAuthorized DeAuthorizedHandler { get; set; }
        public string CognitoToken { get { return _storedCredentials.cognitoToken; } }

        public string CognitoIdentityId { get { return _storedCredentials.identityId; } }

        const string SelsavexAccountCredentialsKey_legacy = "SelsavexAccountCredentials";
        const string SelsavexAccountCredentialsKey = "SelsavexAccountProvider";

        /// <summary>
        /// Only state the provider owns. It is replaced wholesale by SignOut and written whole by
        /// SaveState.
        /// </summary>
        BrivoVexAccountCredentialsModel _storedCredentials;

        public BrivoVexAccountAuthenticationProvider()
        {
            try
            {
                // The current key holds encrypted JSON and is read first. Only when it is empty
                // does the plain legacy key get read, with a null default so that a missing key
                // skips parsing.
                string data = PlayerPrefsElite.GetString(SelsavexAccountCredentialsKey);
                if (!string.IsNullOrEmpty(data))
                {
                    data = PlayerPrefsElite.DecryptString(data);
                }
                else
                {
                    data = PlayerPrefs.GetString(SelsavexAccountCredentialsKey_legacy, null);
                }

                if (data != null)
                {
                    _storedCredentials = JsonUtility.FromJson<BrivoVexAccountCredentialsModel>(data);
                }
            }
            catch (Exception e)
            {
                if(GameVersion.ShouldDebug())
                    Debug.Log("Could not load selsavex account: " + e.Message);
            }

            if (_storedCredentials == null)
                _storedCredentials = new BrivoVexAccountCredentialsModel();
        }

        public string ProviderName
        {
            get
            {
                return "accounts.brivovex.example";
            }
        }

        public Provider ProviderType
        {
            get
            {
                return Provider.BrivoVex;
            }
        }

        public string LoggedInUIText
        {
            get
            {
                return "Signed in with " + _storedCredentials.email;
            }
        }

        public string Email
        {
            get
            {
                return _storedCredentials.email;
            }
        }

        public void CreateAccount(string email, string password, Action<string> successCallback, Action<string> failCallback)
        {
            // Stored before the request, so ResendVerificationEmail has an address even if
            // creation fails.
            _storedCredentials.email = email;

            Debug.Log("CreateAccount " + email);
            SelsavexAPI.CreateAccount(email, password, (error, response) =>
            {
                Debug.Log("CreateAccount response");

                // The checks run in order and stop at the first failure: transport error, no
                // response, server error message, not created, then no access token. Only when all
                // of them pass are the credentials changed.
                if (!string.IsNullOrEmpty(error))
                {
                    Debug.LogError(error);
                    if (failCallback != null)
                        failCallback("BrivoVex account creation error: " + error);
                }
                else if (response == null)
                {
                    Debug.LogError("null");
                    if (failCallback != null)
                        failCallback("BrivoVex account creation error: null response.");
                }
                else if (!string.IsNullOrEmpty(response.errorMessage))
                {
                    Debug.LogError(response.errorMessage);
                    if (failCallback != null)
                        failCallback("BrivoVex account creation error: " + response.errorMessage);
                }
                else if (!response.created)
                {
                    Debug.LogError("!created");
                    if (failCallback != null)
                        failCallback("BrivoVex account creation error: account was not created.");
                }
                else if (string.IsNullOrEmpty(response.accessToken))
                {
                    Debug.LogError("!accessToken");
                    if (failCallback != null)
                        failCallback("BrivoVex account creation error: no access token.");
                }
                else
                {
                    Debug.Log("created!");
                    _storedCredentials.id = response.id;
                    _storedCredentials.accessToken = response.accessToken;
                    // isVerified is not set here, so a new account stays unverified until a
                    // password or silent login succeeds.
                    _storedCredentials.hasLoggedIn = true;
                    SaveState();
                    if (CognitoTokenAcquiredHandler != null)
                        CognitoTokenAcquiredHandler(_storedCredentials.cognitoToken);
                    if (successCallback != null)
                        successCallback(response.accessToken);
                }
            });
        }

        public void Login(string email, string password, Action<string> successCallback, Action<string> failCallback)
        {
            _storedCredentials.email = email;
            SelsavexAPI.SignIn(email, password, (error, response) =>
            {
                // The error text chosen for the callback follows the order below. Transport error
                // text reaches the caller only when a response exists and reports login as true.
                if (!string.IsNullOrEmpty(error) || response == null || !response.login)
                {
                    Debug.LogError("LoginWithBrivoVexAccount error: " + error);

                    if (response == null)
                        failCallback("Null response");
                    else if (!response.login)
                        failCallback("Login failed");
                    else
                        failCallback(error ?? "Undefined error");
                }
                else if (!string.IsNullOrEmpty(response.token) && !string.IsNullOrEmpty(response.accessToken))
                {
                    _storedCredentials.id = response.id;
                    if (!string.IsNullOrEmpty(response.identityId))
                        _storedCredentials.identityId = response.identityId;

                    if (!string.IsNullOrEmpty(response.accessToken))
                        _storedCredentials.accessToken = response.accessToken;

                    if (!string.IsNullOrEmpty(response.token))
                        _storedCredentials.cognitoToken = response.token;

                    _storedCredentials.isVerified = true;
                    _storedCredentials.hasLoggedIn = true;
                    SaveState();

                    Debug.Log("got token");
                    if (CognitoTokenAcquiredHandler != null)
                        CognitoTokenAcquiredHandler(response.token);
                    successCallback(response.token);
                }
                else
                {
                    Debug.LogError("LoginWithBrivoVexAccount error: No token found in response");
                    failCallback("No token in response");
                }
            });
        }

        public void ResendVerificationEmail(Action<bool, string> callback)
        {
            SelsavexAPI.ResendVerificationEmail(_storedCredentials.email, (error, response) =>
            {
                if (callback != null)
                    callback(string.IsNullOrEmpty(error), error);
            });
        }

        public void LoginSilent(bool allowCache, bool isPossiblyExpired, Action<LoginSuccessArguments> successCallback, Action<LoginErrorArguments> failCallback)
        {
            // With no stored access token there is nothing to exchange, and the else branch fails
            // without a network call.
            if (!string.IsNullOrEmpty(_storedCredentials.accessToken))
            {
                SelsavexAPI.SignInWithAccessToken(_storedCredentials.id, _storedCredentials.accessToken, (error, response) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        LoginErrorArguments args = new LoginErrorArguments { message = error };
                        if (GameVersion.ShouldDebug())
                            Debug.LogError("SilentLoginWithBrivoVexAccount error: " + error);

                        // An error that begins with "401" (for example "401 Unauthorized") means
                        // the token was rejected. Clearing and saving it sends later silent logins
                        // straight to the password prompt. The length check guards Substring
                        // against short messages.
                        if (error.Length >= 3 && error.Substring(0, 3) == "401")
                        {
                            args.requireNewLogin = true;
                            _storedCredentials.accessToken = null;
                            SaveState();

                            if (DeAuthorizedHandler != null)
                                DeAuthorizedHandler();
                        }

                        if (failCallback != null)
                            failCallback(args);
                    }
                    else if (response == null)
                    {
                        if (GameVersion.ShouldDebug())
                            Debug.LogError("SilentLoginWithBrivoVexAccount error: null response");

                        if(failCallback != null)
                           failCallback(new LoginErrorArguments { message = "No response" });
                    }
                    else if (!string.IsNullOrEmpty(response.errorMessage))
                    {
                        if (GameVersion.ShouldDebug())
                            Debug.LogError("SilentLoginWithBrivoVexAccount error: " + response.errorMessage);

                        if(failCallback != null)
                            failCallback(new LoginErrorArguments { message = response.errorMessage });
                    }
                    else
                    {
                        // Each field is overwritten only when the response carries it, so omitted
                        // fields keep their earlier values. The handler gets the stored token,
                        // while successCallback gets response.token as received, which may be
                        // empty.
                        if (!string.IsNullOrEmpty(response.token))
                            _storedCredentials.cognitoToken = response.token;

                        if (!string.IsNullOrEmpty(response.identityId))
                            _storedCredentials.identityId = response.identityId;

                        if (!string.IsNullOrEmpty(response.accessToken))
                            _storedCredentials.accessToken = response.accessToken;

                        _storedCredentials.isVerified = true;
                        SaveState();

                        if (CognitoTokenAcquiredHandler != null)
                            CognitoTokenAcquiredHandler(_storedCredentials.cognitoToken);

                        if (successCallback != null)
                            successCallback(new LoginSuccessArguments { token = response.token });
                    }
                });
            }
            else
            {
                LoginErrorArguments args = new LoginErrorArguments { message = "Please re-enter password", requireNewLogin = true };

                if (failCallback != null)
                    failCallback(args);
                if (DeAuthorizedHandler != null)
                    DeAuthorizedHandler();
            }
        }

        void SaveState()
        {
            // The whole model is written as encrypted JSON under the current key only. Once that
            // key is non-empty, the constructor ignores the legacy key.
            string saveString = PlayerPrefsElite.EncryptString(JsonUtility.ToJson(_storedCredentials));
            PlayerPrefsElite.SetString(SelsavexAccountCredentialsKey, saveString);
            PlayerPrefs.Save();
        }

        public void SignOut()
        {
            // The in-memory reset clears email, tokens and flags straight away. Both stored keys
            // are then removed and flushed.
            _storedCredentials = new BrivoVexAccountCredentialsModel();
            PlayerPrefs.SetString(SelsavexAccountCredentialsKey_legacy, null);
            PlayerPrefs.DeleteKey(SelsavexAccountCredentialsKey_legacy);
            PlayerPrefsElite.DeleteSecureKey(SelsavexAccountCredentialsKey);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Public fields and [Serializable] are what JsonUtility needs to round-trip this model.
        /// </summary>
        [Serializable]
        public class BrivoVexAccountCredentialsModel
        {
            public string id;
            public string identityId;
            public string accessToken;
            public string cognitoToken;

            public string email;
            public bool isVerified;
            public bool hasLoggedIn;
        }

    }
}
