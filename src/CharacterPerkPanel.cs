/*
 * Fills a collapsible details panel for one perk with its tier marks, effect text and description.
 * The effect and description are hidden in compact mode.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharacterPerkPanel : CharacterMenuDetailsPanel {

    [SerializeField] Text effectText, descriptionText, tierText;
    [SerializeField] Image upgradeSymbol;

    public void Initialize(Perk perk, CharacterData character) {
        string title = perk.name;

        if (perk.tier > 0 && perk.effectType != Perk.EffectType.Unknown) {
            // The tier is drawn as repeated "€" marks, so tier 3 gives "€€€". Tier 0 or an Unknown
            // effect type removes the tier text object.
            tierText.text = string.Concat(Enumerable.Repeat("€", perk.tier).ToArray());
        } else {
            Destroy(tierText.gameObject);
        }

        if (perk.id == "aging") {
            effectText.text = Aging.GetAgeEffectDescription(perk.tier);
        } else {
            effectText.text = Perk.GetEffectText(perk);
        }

        descriptionText.text = perk.GetDescription(character);

        if (upgradeSymbol) {
            upgradeSymbol.gameObject.SetActive(false);
        }

        // Called last because it switches to compact mode, and the override below then hides the
        // texts that were just filled in.
        Initialize(title);
    }

    public void SetUpgradeAvailableIcon(bool available) {
        if (upgradeSymbol) {
            upgradeSymbol.gameObject.SetActive(available);
        }
    }

    protected override void HandleContentModeChanged(bool showFullInfo) {
        effectText.gameObject.SetActive(showFullInfo);
        descriptionText.gameObject.SetActive(showFullInfo);
        // The base is called after the visibility changes, so listeners see the updated content.
        base.HandleContentModeChanged(showFullInfo);
    }
}
