/*
 * Reopens an email sign-in prompt when the email account provider reports that it was
 * de-authorized, and pre-fills the stored address. While the prompt is open with a stored email,
 * the game is paused and OnGUI drawing is turned off. Close restores both. SignIn checks the
 * password length, then logs in through the provider, closing on success or showing the error in a
 * popup.
 */
using BrivoVex.Authentication;
using UnityEngine;
using SelsavexAPI = SwordAndGlory.Server.API;
using UnityEngine.UI;

public class ReEnterCredentialsView : MonoBehaviour
{
    [SerializeField] 
    private Canvas _canvas;
    [SerializeField] 
    private GameObject _root;
    [SerializeField] 
    private InputField _emailField;
    [SerializeField] 
    private InputField _passwordField;

    /// <summary>
    /// Set only when Show found a stored email; it stops repeated de-authorization events from
    /// reopening the prompt.
    /// </summary>
    private bool _isOpen;

    private void OnEnable()
    {
        Authenticator.ProviderDeAuthorized += Authenticator_ProviderDeAuthorized;
    }

    private void OnDisable()
    {
        Authenticator.ProviderDeAuthorized -= Authenticator_ProviderDeAuthorized;
    }

    private void Authenticator_ProviderDeAuthorized(IAuthenticationProvider provider)
    {
        Debug.Log($"Authenticator_ProviderDeAuthorized {provider.ProviderType} {_isOpen}");
        // De-authorizations from other provider types are ignored.
        if (_isOpen == false && provider.ProviderType == Provider.BrivoVex)
        {
            Show();
        }
    }

    public void Show()
    {
        var authProvider = Authenticator.GetProvider<BrivoVexAccountAuthenticationProvider>();

        // Without a stored email the canvas is still shown, but the game is not paused and _isOpen
        // stays false, so a later event can call Show again.
        if (string.IsNullOrEmpty(authProvider.Email) == false)
        {
            ScreenManager.RenderOnGUI = false;
            Game.IsPaused = true;
            _isOpen = true;
            _emailField.text = authProvider.Email;
        }

        _canvas.enabled = true;
        _root.SetActive(true);
    }

    public void Close()
    {
        ScreenManager.RenderOnGUI = true;
        Game.IsPaused = false;
        _isOpen = false;
        _canvas.enabled = false;
        _root.SetActive(false);
    }

    public void SignIn()
    {
        // Only the 8-character minimum is checked here; SignInForm also enforces a 24-character
        // maximum.
        if (_passwordField.text.Length < 8)
        {
            ModalDialogManager.Instance.ShowPopup("Too short password", "Please enter valid password", "OK");
        }
        else
        {
            LoadingSpinner.Instance.Show();

            var authProvider = Authenticator.GetProvider<BrivoVexAccountAuthenticationProvider>();
            authProvider.Login(
                _emailField.text,
                _passwordField.text,
                success =>
                {
                    OverlayMessageManager.Instance.AddMessage("Signed in", string.Empty);
                    LoadingSpinner.Instance.Hide();
                    // Close also unpauses the game and turns OnGUI drawing back on.
                    Close();                    
                }, 
                errorMsg =>
                {
                    ModalDialogManager.Instance.ShowPopup("Sign in failed", errorMsg, "OK");
                    LoadingSpinner.Instance.Hide();
                } );
        }
    }

    public void ForgotPassword()
    {
        Application.OpenURL(SelsavexAPI.GetAccountsUrl("forgotmypassword"));
    }
}
