/*
 * Slides a panel in and out that shows a shrinking bar for the time left on one timed perk. Init
 * must run first: it stores the warrior and perk, sets the label, and records the editor position
 * as the shown position. It then parks the panel at that position plus hideOffset. Visibility
 * follows the perk's isActive both through the PerkActivationChanged event and by polling in
 * Update. Reveal and Hide both check visible, so repeated calls do not restart the slide.
 */
using UnityEngine;

[RequireComponent(typeof(ScreenAnchor))]
public class PerkTimerDisplay : MonoBehaviour
{
    [SerializeField] private Transform fill;
    [SerializeField] private Vector3 hideOffset = new Vector3(-1.6f, 0f, 0f);
    [SerializeField] private GameObject root;
    [SerializeField] private TextMesh text;

    private ScreenAnchor anchor;
    private Warrior warrior;
    private Perk perk;

    private Vector3 hidePos;
    private Vector3 showPos;
    private bool visible;

    void Awake()
    {
        anchor = GetComponent<ScreenAnchor>();
    }

    void OnEnable()
    {
        Perk.PerkActivationChanged += HandlePerkActivationChanged;
    }

    void OnDisable()
    {
        Perk.PerkActivationChanged -= HandlePerkActivationChanged;
    }

    void HandlePerkActivationChanged(Perk changedPerk, IWarrior warrior)
    {
        if (changedPerk == this.perk)
        {
            if (changedPerk.isActive)
                Reveal();
            else
                Hide();
        }
    }

    public void Init(Warrior warrior, Perk perk)
    {
        this.warrior = warrior;
        this.perk = perk;

        // Init stores the panel's current local position as its shown spot, so it should be called
        // before anything else moves the panel.
        text.text = Perk.GetEffectText(perk, Perk.EffectTextFormat.NoCondition);

        showPos = root.transform.localPosition;
        hidePos = showPos + hideOffset;

        root.transform.localPosition = hidePos;

        anchor.referenceCamera = Combat.Instance.guiCamera;
    }

    void Update()
    {
        // Until Init assigns a perk, Update does nothing during play.
        if (Combat.state == Gamestate.Play && perk != null)
        {
            if (!visible && perk.isActive)
            {
                Reveal();
            }
            else if (visible && !perk.isActive)
            {
                Hide();
            }

            if (visible)
            {
                Vector3 newFillScale = fill.localScale;

                if (perk.condition == Perk.Condition.First15Seconds)
                {
                    // Worked example: 6 seconds into combat the bar is 1 - 6/15 = 0.6 wide, and it
                    // reaches 0 at 15 seconds.
                    newFillScale.x = Mathf.Clamp01(1f - (Combat.Instance.combatTime / 15f));
                }
                else if (perk.condition == Perk.Condition.RandomIntervals)
                {
                    // Worked example: 2 seconds left of an 8-second interval gives a fill of 0.25.
                    // Other conditions leave the scale unchanged.
                    newFillScale.x = Mathf.Clamp01(warrior.RandomActivationTimeLeft / warrior.RandomPerkTime);
                }

                fill.localScale = newFillScale;
            }
        }
        else if (Combat.state != Gamestate.Play)
        {
            if (visible)
                Hide();
        }
    }

    private void Hide()
    {
        if (!visible)
            return;

        visible = false;

        // Stopping the running tween first keeps a pending reveal from fighting this hide, and the
        // same holds the other way in Reveal.
        iTween.Stop(root);

        iTween.MoveTo(root, iTween.Hash(
            "position", hidePos,
            "islocal", true,
            "time", 0.35f,
            "easetype", iTween.EaseType.easeInCirc
            ));
    }

    private void Reveal()
    {
        if (visible)
            return;

        visible = true;

        iTween.Stop(root);

        iTween.MoveTo(root, iTween.Hash(
            "position", showPos,
            "islocal", true,
            "time", 0.35f,
            "easetype", iTween.EaseType.easeOutCirc
            ));
    }
}
