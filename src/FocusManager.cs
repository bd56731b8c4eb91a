using UnityEngine;

public class FocusManager : MonoBehaviour {
    /// <summary>
    /// Tracks state of app so that App.Open and App.Close can be sent to FlurryAgent
    /// </summary>
    public static bool flurryActive = false;

    private void OnApplicationFocus(bool focus) {
        if (focus && flurryActive == false) {
            flurryActive = true;

            GameStats.OnGainFocus();

        } else if (!focus && flurryActive == true) {
            flurryActive = false;

            GameStats.OnLoseFocus();
        }
    }
}
