/*
 * Shows a cloud-save sign-in popup on Start when an AdventureManager exists but is inactive, the
 * network is reachable, nobody has signed in, the player has not opted out and a SignInForm
 * exists. It also requires at least 28 days since the last prompt, plus either a purchase or more
 * than 50000 total glory. The prompt time, a prompt counter and the opt-out flag are stored in
 * PlayerPrefs.
 */
using System;
using BrivoVex.Authentication;
using UnityEngine;

public class SignInPromter : MonoBehaviour
{

    public const int minDaysBetweenPromts = 28;

    public void Start()
    {
        if (AdventureManager.Instance != null &&
            !AdventureManager.Instance.isActiveAndEnabled)
        {
            PromptForSignIn();
        }
    }

    /// <summary>
    /// With no stored value the parse fails and MinValue is returned, so the day check passes on
    /// the first eligible run.
    /// </summary>
    private System.DateTime LastPrompt
    {
        get
        {
            string lastPromptString = PlayerPrefs.GetString("PromptForSignIn_LastPrompt", string.Empty);
            System.DateTime result = System.DateTime.MinValue;
            System.DateTime.TryParse(lastPromptString, out result);
            return result;
        }
        set
        {
            PlayerPrefs.SetString("PromptForSignIn_LastPrompt", value.ToString());
        }
    }

    private int SignInPromptCount
    {
        get { return PlayerPrefs.GetInt("PromptForSignInCount", 0); }
        set { PlayerPrefs.SetInt("PromptForSignInCount", value); }
    }

    private bool DontPromptSignIn 
    {
        get { return (PlayerPrefs.GetInt("DontPromptSignIn", 0) >= 1);  } 
        set { PlayerPrefs.SetInt("DontPromptSignIn", value ? 1 : 0); } 
    }

    private void PromptForSignIn()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        if (Authenticator.HasLoggedIn)
            return;

        if (DontPromptSignIn)
            return;

		SignInForm signInForm = Game.Instance.GetComponentInChildren<SignInForm>(true);
		if (!signInForm)
            return;

        int promptCount = SignInPromptCount;
        bool shouldPrompt = (System.DateTime.UtcNow - LastPrompt).TotalDays >= minDaysBetweenPromts &&
            (Player.Instance.totalStats.purchases.Count > 0 || Player.Instance.totalStats.totalGlory > 50000);
        if(shouldPrompt)
        {
            // The count and time are saved before the popup appears, so any choice, including
            // Remind me later, starts a new 28-day wait; only No thanks sets the permanent
            // opt-out.
            SignInPromptCount = promptCount + 1;
            LastPrompt = System.DateTime.UtcNow;
            System.Action signIn =
                delegate()
                {
					signInForm.Open();
                };
            System.Action remindLater =
                delegate()
                {

                };
            System.Action dontAskAgain =
                delegate()
                {
                    DontPromptSignIn = true;
                };
            ModalDialogManager.Instance.ShowPopup("Cloud save", "Would you like to sign in to back up your game to cloud?",
                "Sign in", signIn, "Remind me later", remindLater, "No thanks", dontAskAgain);
        }

    }

}
