/*
 * Switches a Cloth simulation off on the lowest quality levels and while the game is paused. On
 * unpause, or when the quality menu changes, it reapplies the quality rule.
 */
using UnityEngine;

public class ClothPauser : MonoBehaviour {
    private Cloth cloth;

    private void Start() {
        cloth = GetComponent<Cloth>();

        SetQuality();
    }

    private void FixedUpdate() {
    }

    private void SetQuality() {
        if (cloth != null) {
            // Quality levels 0 and 1 count as low.
            if (QualitySettings.GetQualityLevel() <= 1) {
                cloth.enabled = false;
            } else {
                cloth.enabled = true;
            }
        }
    }

    #region Event_Handlers
    private void OnEnable() {
        Game.OnPauseGame += OnPause;
        QualityMenu.OnQualityChange += SetQuality;
    }

    private void OnDisable() {
        Game.OnPauseGame -= OnPause;
        QualityMenu.OnQualityChange -= SetQuality;
    }

    private void OnPause(bool isPaused) {
        if (cloth != null) {
            if (isPaused) {
                cloth.enabled = false;
            } else {
                // Unpausing does not force cloth on; it reapplies the quality rule instead.
                SetQuality();
            }
        }
    }
    #endregion //Event_Handlers
}
