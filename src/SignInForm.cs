/*
 * Provides the sign-in form for email and password or Facebook, plus account creation. Open and
 * Close show or hide the form and turn the OnGUI layer off or on to match. CreateAccount and
 * SignIn check the fields locally before calling the provider. Sign-in goes through LogIn, which
 * checks reachability and then runs a coroutine that waits for the provider's callback, up to a
 * timeout, and reports the result in popups. isLoggingIn prevents overlapping attempts and is
 * reset if the form is disabled mid-login.
 */
using BrivoVex.Authentication;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SelsavexAPI = SwordAndGlory.Server.API;
using UnityEngine.UI;

public class SignInForm : MonoBehaviour
{

    [SerializeField] private InputField emailField;
    [SerializeField] private InputField passwordField;

    //Privates
    private bool isLoggingIn;

    private void OnDisable()
    {
        // Deactivating the object stops its coroutines, so the spinner shown by the login
        // coroutine would otherwise stay up.
        if (isLoggingIn)
        {
            isLoggingIn = false;
            LoadingSpinner.Instance.Hide();
        }
    }

    public void Open()
    {
        ScreenManager.RenderOnGUI = false;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        ScreenManager.RenderOnGUI = true;
        gameObject.SetActive(false);
    }

    public void ShowPrivacyPolicy()
    {
        Application.OpenURL("https://www.studio.example/about/privacy.php");
    }

    public void ForgotPassword()
    {
        Application.OpenURL(SelsavexAPI.GetAccountsUrl("forgotmypassword"));
    }

    public void ConnectWithFacebook()
    {
        LogIn(Provider.Facebook);
    }

    public void CreateAccount()
    {
        var regex = new RegexUtilities();

        if (!regex.IsValidEmail(emailField.text))
        {
            ModalDialogManager.Instance.ShowPopup("Invalid email address", "Please enter a valid email address.", "OK");
            // Focus is moved back to the invalid field so the user can correct it at once.
            emailField.Select();
        }
        else if (passwordField.text.Length < 8)
        {
            ModalDialogManager.Instance.ShowPopup("Too short password", "Password must contain at least 8 characters.", "OK");
            // On any length error the password is cleared rather than kept.
            passwordField.text = string.Empty;
            passwordField.Select();
        }
        else if (passwordField.text.Length > 24)
        {
            ModalDialogManager.Instance.ShowPopup("Too long password", "Password cannot contain more than 24 characters.", "OK");
            passwordField.text = string.Empty;
            passwordField.Select();
        }
        else
        {
            CreateSelsavexAccount();
        }
    }

    private void CreateSelsavexAccount()
    {
        LoadingSpinner.Instance.Show();

        var authProvider = Authenticator.GetProvider<BrivoVexAccountAuthenticationProvider>();
        // The email is trimmed before sending, although the validation above ran on the untrimmed
        // text.
        var email = emailField.text.Trim();
        var password = passwordField.text;
        
        authProvider.CreateAccount(email, password,
            accessToken =>
            {
                LoadingSpinner.Instance.Hide();
                // The form closes and the game unpauses only after the user confirms the popup,
                // not when the account is created.
                ModalDialogManager.Instance.ShowPopup("Account created", "Please check your inbox for a verification link. The game will sync once the account has been verified.", "OK", () =>
                {
                    Close();
                    Game.IsPaused = false;
                });
            },
            error =>
            {
                LoadingSpinner.Instance.Hide();
                ModalDialogManager.Instance.ShowPopup("Account creation failed", error, "OK");
            });
    }

    public void SignIn()
    {
        var regex = new RegexUtilities();

        if (!regex.IsValidEmail(emailField.text))
        {
            ModalDialogManager.Instance.ShowPopup("Invalid email address", "Please enter a valid email address.", "OK");
            emailField.Select();
        }
        else if (passwordField.text.Length < 8 || passwordField.text.Length > 24)
        {
            // Same 8 to 24 range as account creation, but the message does not say which limit was
            // broken.
            ModalDialogManager.Instance.ShowPopup("Incorrect password", "Please check your password and try again.", "OK");
            passwordField.text = string.Empty;
            passwordField.Select();
        }
        else
        {
            LogIn(Provider.BrivoVex);
        }
    }

    //Handle logins
    private void LogIn(Provider provider)
    {
        // Without a connection no coroutine is started, so no provider call is made.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            LoadingSpinner.Instance.Hide();
            ModalDialogManager.Instance.ShowPopup("No Internet connection", "Please connect to the Internet and try again.", "OK");
            isLoggingIn = false;
        }
        else
        {
            StartCoroutine(LogIn_Coroutine(provider));
        }
    }

    /// <summary>
    /// Seconds of real time to wait for a login callback before treating the attempt as failed.
    /// </summary>
    private readonly float syncTimeout = 50f;
    private IEnumerator LogIn_Coroutine(Provider provider)
    {
        // A second call while an attempt is running returns immediately.
        if (isLoggingIn) yield break;

        if (GameVersion.ShouldDebug())
        {
            Debug.Log("LogIn_Coroutine");
        }

        isLoggingIn = true;

        LoadingSpinner.Instance.Show(); //Show loading UI
        yield return null; //wait for frame update so it has time to show

        // These locals are captured by the provider callbacks and polled by the wait loop below.
        var elapsedTime = 0f;
        var loginReturned = false;
        var loginSuccess = false;
        string errorMsg = null;

        if (provider == Provider.Facebook)
        {
            var authProvider = Authenticator.GetProvider<FacebookAuthenticationProvider>();
            authProvider.Login(response =>
            {
                loginReturned = true;
                loginSuccess = response.loginSuccess;
            });
        }
        else if (provider == Provider.BrivoVex)
        {
            var authProvider = Authenticator.GetProvider<BrivoVexAccountAuthenticationProvider>();
            authProvider.Login(
                emailField.text.Trim(),
                passwordField.text,
                success =>
                {
                    loginSuccess = true;
                    loginReturned = true;
                },
                error =>
                {
                    loginSuccess = false;
                    loginReturned = true;
                    errorMsg = error;
                } );
        }
        else
        {
            // loginReturned stays false on this path, so the loop below still waits the full 50 s
            // before showing the failure popup.
            Debug.Log("Unsupported login provider " + provider);
            LoadingSpinner.Instance.Hide();
            isLoggingIn = false;
        }

        //Wait for max x seconds or until login returned
        while (!loginReturned && elapsedTime < syncTimeout)
        {
            // Unscaled delta time counts real time regardless of Time.timeScale.
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }

        // On a timeout, loginSuccess is false and errorMsg is null, so the message reads "Could
        // not log in. " with nothing after it.
        isLoggingIn = false;
        LoadingSpinner.Instance.Hide(); //Done, hide spinner
        if (loginSuccess)
        {
            ModalDialogManager.Instance.ShowPopup("Login succeeded", "Cloud save is now enabled.", "OK", () =>
            {
                Close();
                Game.IsPaused = false;
            });
        }
        else
        {
            ModalDialogManager.Instance.ShowPopup("Login failed", "Could not log in. " + errorMsg, "RETRY", () =>
            {
                // Retry repeats LogIn with the same provider; for email this reads the fields
                // again. Cancel leaves the form open.
                LogIn(provider);
            },
            "Cancel");
        }
    }
}
