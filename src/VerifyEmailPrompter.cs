/*
 * Reminds a signed-in player whose BrivoVex account is unverified to verify its email, at most
 * once every two days, when an AdventureManager exists but is inactive and the network is
 * reachable. The popup offers to close it, to resend the verification email with a follow-up popup
 * reporting the result, or to sign out of all providers and open the SignInForm. Timing, count and
 * an opt-out flag are read from PlayerPrefs under this class's own keys.
 */
using BrivoVex.Authentication;
using UnityEngine;

public class VerifyEmailPrompter : MonoBehaviour
{

    public const int minDaysBetweenPromts = 2;

    public void Start()
    {
        if (AdventureManager.Instance != null &&
            !AdventureManager.Instance.isActiveAndEnabled)
        {
            RemindOfVerification();
        }
    }

    /// <summary>
    /// When the stored text does not parse, the value that TryParse leaves in result is written
    /// back under the same key before being returned.
    /// </summary>
    private System.DateTime LastPrompt
    {
        get
        {
            string lastPromptString = PlayerPrefs.GetString("VerifyEmailPrompter_LastPrompt", string.Empty);
            System.DateTime result = System.DateTime.UtcNow;
            if(!System.DateTime.TryParse(lastPromptString, out result))
            {
                PlayerPrefs.SetString("VerifyEmailPrompter_LastPrompt", result.ToString());
            }
            return result;
        }
        set
        {
            PlayerPrefs.SetString("VerifyEmailPrompter_LastPrompt", value.ToString());
        }
    }

    private int PromptCount
    {
        get { return PlayerPrefs.GetInt("VerifyEmailPrompter_Count", 0); }
        set { PlayerPrefs.SetInt("VerifyEmailPrompter_Count", value); }
    }

    private bool DontPrompt
    {
        get { return (PlayerPrefs.GetInt("DontPromptVerifyEmail", 0) >= 1); }
        set { PlayerPrefs.SetInt("DontPromptVerifyEmail", value ? 1 : 0); }
    }

    private void RemindOfVerification()
    {
        if (DontPrompt)
            return;

        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        if (Authenticator.IsVerified || !Authenticator.HasLoggedIn)
            return;

        int promptCount = PromptCount;
        // Reading LastPrompt here can write to PlayerPrefs even when the provider check below then
        // returns without a popup.
        bool shouldPrompt = (System.DateTime.UtcNow - LastPrompt).TotalDays >= minDaysBetweenPromts;
        var selsavexProvider = Authenticator.GetProvider<BrivoVexAccountAuthenticationProvider>();
        // Beyond the Authenticator-wide checks, the BrivoVex provider itself must be signed in and
        // unverified, since its Email is shown in the popup.
        if (selsavexProvider == null || !selsavexProvider.HasLoggedIn || selsavexProvider.IsVerified)
            return;
        
        if(shouldPrompt)
        {
            // The count and time are stored before the popup appears, so the two-day wait restarts
            // whichever button is chosen.
            PromptCount = promptCount + 1;
            LastPrompt = System.DateTime.UtcNow;
            System.Action dontAskAgain =
                delegate ()
                {
                };
            System.Action resendEmail =
                delegate ()
                {
                    // The result popup shows the provider's email on success or the returned error
                    // message on failure.
                    Authenticator.ResendVerificationEmail(delegate (bool success, string errorMsg)
                    {
                        if (success)
                        {
                            if (selsavexProvider == null)
                                ModalDialogManager.Instance.ShowPopup("Verification email sent", "If you do not receive the email in a short while, please contact the developer.", "OK");
                            else
                                ModalDialogManager.Instance.ShowPopup("Verification email sent", "If you do not receive the email to " + selsavexProvider.Email + " in a short while, please contact the developer.", "OK");
                        }
                        else
                        {
                            ModalDialogManager.Instance.ShowPopup("Sending verification email failed", errorMsg, "OK");
                        }
                    });
                };
            System.Action loginDifferentEmail =
                delegate ()
                {
                    // Signing out of every provider before opening the form lets the player sign
                    // in with a different address.
                    Authenticator.SignOutAll();
                    SignInForm signInForm = Game.Instance.GetComponentInChildren<SignInForm>(true);
                    if (signInForm)
                        signInForm.Open();
                };
            ModalDialogManager.Instance.ShowPopup("Email not verified", "Your account with email " + selsavexProvider.Email + " has not been verified. Please make sure the address is valid, and open the link in the verification email.",
                "Ok", dontAskAgain, "Resend email", resendEmail, "Sign out", loginDifferentEmail);
        }
    }

}
