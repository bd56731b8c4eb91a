/*
 * Shows one warrior's stamina as three layered fill bars (normal, tired and exhausted) plus a
 * status label. When the matching warrior initialises, the bar width is set once from its
 * baseStamina. Each frame, Update uses IsExhausted and IsTired to choose which bars are visible,
 * and fills the topmost visible bar with the stamina's position inside that band. Bands are taken
 * as 0 to 20%, 20 to 50% and 50 to 100% of baseStamina.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaminaDisplay : MonoBehaviour
{
    /// <summary>
    /// A baseStamina of 14 maps to 20 pixels wide and 40 maps to 180, with values in between mapped
    /// linearly.
    /// </summary>
    const float minWidth = 20;
    const float maxWidth = 180;

    const float staminaAtMinWidth = 14;
    const float staminaAtMaxWidth = 40;

    [SerializeField]
    private bool isPlayerOne;

    [SerializeField]
	private Image barNormal;
    [SerializeField]
    private Image barTired;
    [SerializeField]
    private Image barExhausted;

    [SerializeField]
    private GameObject statusTextObject;

    [SerializeField]
    private Text statusTextLabel;

    private Warrior _warrior;

    void OnEnable()
    {
        Warrior.OnWarriorInit += Warrior_OnWarriorInit;
    }

    void OnDisable()
    {
        Warrior.OnWarriorInit -= Warrior_OnWarriorInit;
    }

    void Warrior_OnWarriorInit(Warrior warrior)
    {
        if (!Combat.Instance) { return; }
        
        if (isPlayerOne)
        {
            // Whether this bar belongs to warrior one or warrior two comes from the isPlayerOne
            // setting. Init events for the other warrior return before sizing.
            _warrior = Combat.Instance.warriorOne;
        }
        else
        {
            _warrior = Combat.Instance.warriorTwo;
        }

        if (warrior != _warrior || _warrior == null) { return; }

        SetSize();
    }

    void SetSize()
    {
        float result = (_warrior.combatData.baseStamina - staminaAtMinWidth) / (staminaAtMaxWidth - staminaAtMinWidth);
        // Worked example: a baseStamina of 27 gives (27-14)/26 = 0.5, so the width is 20 + 0.5*160
        // = 100. Values outside 14 to 40 are clamped.
        float width = Mathf.Clamp(minWidth + result * (maxWidth - minWidth), minWidth, maxWidth);

        Vector2 sizeDelta = barNormal.rectTransform.sizeDelta;
        sizeDelta.x = width;
        barNormal.rectTransform.sizeDelta = sizeDelta;

        sizeDelta = barTired.rectTransform.sizeDelta;
        sizeDelta.x = width;
        barTired.rectTransform.sizeDelta = sizeDelta;

        sizeDelta = barExhausted.rectTransform.sizeDelta;
        sizeDelta.x = width;
        barExhausted.rectTransform.sizeDelta = sizeDelta;
    }

    void Update()
    {
        if (_warrior && _warrior.IsAlive)
        {
            // Worked example: with a baseStamina of 40, the exhausted band ends at 8 and the tired
            // band at 20.
            float tiredStamina = _warrior.combatData.baseStamina * 0.5f;
            float exhaustedStamina = _warrior.combatData.baseStamina * 0.2f;

            if (_warrior.IsExhausted)
            {
                barExhausted.enabled = true;
                barTired.enabled = false;
                barNormal.enabled = false;

                // Worked example: a stamina of 5 fills 5/8 = 0.625 of the exhausted bar.
                barExhausted.fillAmount = _warrior.combatData.stamina / exhaustedStamina;

                statusTextObject.SetActive(true);
                statusTextLabel.text = "Exhausted";
                statusTextLabel.color = Color.red;
            }
            else if (_warrior.IsTired)
            {
                barExhausted.enabled = true;
                barTired.enabled = true;
                barNormal.enabled = false;

                barExhausted.fillAmount = 1;
                // Worked example: a stamina of 14 fills (14-8)/(20-8) = 0.5 of the tired bar, and
                // the exhausted bar below stays full.
                barTired.fillAmount = (_warrior.combatData.stamina - exhaustedStamina) / (tiredStamina - exhaustedStamina);

                statusTextObject.SetActive(true);
                statusTextLabel.text = "Tired";
                statusTextLabel.color = Color.black;
            }
            else
            {
                barExhausted.enabled = true;
                barTired.enabled = true;
                barNormal.enabled = true;

                barExhausted.fillAmount = 1;
                barTired.fillAmount = 1;
                // Worked example: a stamina of 30 fills (30-20)/(40-20) = 0.5 of the normal bar.
                // The status label is hidden in this state.
                barNormal.fillAmount = (_warrior.combatData.stamina - tiredStamina) / (_warrior.combatData.baseStamina - tiredStamina);

                statusTextObject.SetActive(false);
            }
        }
        else
        {
            // With no warrior, or a dead one, every bar and the label are hidden.
            barExhausted.enabled = false;
            barTired.enabled = false;
            barNormal.enabled = false;

            statusTextObject.SetActive(false);
        }
    }
}
