/*
 * Provides a collapsible UI panel whose height tweens between smallHeight and fullHeight over 0.3
 * seconds. Initialize caches the RectTransform and current height, sets the title and snaps into
 * compact mode. A mode change cancels any running tween, starts a new one from the current height,
 * then raises ContentModeChanged and the static DetailsPanelUpdated. Subclasses override
 * HandleContentModeChanged to show or hide content, or change fullHeight before calling
 * Initialize.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharacterMenuDetailsPanel : MonoBehaviour {

    [SerializeField] protected Text titleText;

    [SerializeField] protected float smallHeight, fullHeight;

    public float FullHeight {
        get {
            return fullHeight;
        }
        set {
            fullHeight = value;
        }
    }

    public bool ShowFullInfo { get; private set; }
    protected float currentHeight;
    protected LTDescr sizeTween;
    protected RectTransform rect;

    /// <summary>
    /// Both events start with an empty delegate, so raising them needs no null check.
    /// </summary>
    public static event System.Action DetailsPanelUpdated = delegate { };

    public event Action<bool> ContentModeChanged = delegate { };

    public void Initialize(string title) {
        rect = GetComponent<RectTransform>();
        currentHeight = rect.sizeDelta.y;

        if (titleText != null) {
            titleText.text = title;
        }

        SetContentMode(false, false);
    }

    public void ToggleContentMode() {
        SetContentMode(!ShowFullInfo);
    }

    /// <summary>
    /// With notify false, the per-frame height steps skip DetailsPanelUpdated.
    /// HandleContentModeChanged still runs, so both events fire once either way.
    /// </summary>
    public void SetContentMode(bool showFullInfo, bool notify = true) {
        ShowFullInfo = showFullInfo;

        Action<float> sizeAction = SetHeight;

        if (!notify) {
            sizeAction = SetHeightNoNotify;
        }

        // Cancelling first lets an interrupted tween restart from the height it had reached,
        // because currentHeight is updated on every step.
        if (sizeTween != null) {
            LeanTween.cancel(sizeTween.uniqueId);
        }

        if (showFullInfo) {
            sizeTween = LeanTween.value(gameObject, sizeAction, currentHeight, fullHeight, 0.3f);
            sizeTween.setEase(LeanTweenType.easeOutCirc);
        } else {
            sizeTween = LeanTween.value(gameObject, sizeAction, currentHeight, smallHeight, 0.3f);
            sizeTween.setEase(LeanTweenType.easeOutCirc);
        }

        HandleContentModeChanged(showFullInfo);
    }

    protected virtual void HandleContentModeChanged(bool showFullInfo) {
        ContentModeChanged(showFullInfo);
        DetailsPanelUpdated();
    }

    void SetHeightNoNotify(float height) {
        currentHeight = height;

        Vector2 size = new Vector2(0, height);
        // Only the height is driven; the width delta is set to 0 on every step.
        rect.sizeDelta = size;
    }

    void SetHeight(float height) {
        currentHeight = height;

        Vector2 size = new Vector2(0, height);
        rect.sizeDelta = size;

        DetailsPanelUpdated();
    }
}
