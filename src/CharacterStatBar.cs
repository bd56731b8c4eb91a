/*
 * Fills a collapsible stat panel for one effect type. It shows a two-part bar for the character's
 * always-on and conditional levels. The expanded text lists every conditional source: character
 * perks, equipment perks and home upgrades. It then sizes fullHeight to fit that text before
 * calling the base Initialize.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterStatBar : CharacterMenuDetailsPanel {

    [SerializeField] Image baseLine;
    [SerializeField] Image extendedLine;
    [SerializeField] GameObject moreSymbol;
    [SerializeField] Text effectsByConditionText;

    public void Init(CharacterData character, Perk.EffectType effectType) {
        float always = Perk.GetAlwaysLevel(character, effectType);
        float conditional = Perk.GetConditionalLevel(character, effectType, null, false);

        // Each level fills 5% of the bar, so 20 levels fill it. For example, always 12 gives 0.6,
        // and conditional 10 gives 0.5 clamped to 0.4, so the extended line reaches 1.0. The total
        // of 22 is above 20, so moreSymbol is shown.
        float baseBarValue = Mathf.Clamp01(always * 0.05f);
        float extendedBarValue = Mathf.Clamp(conditional * 0.05f, 0, 1 - baseBarValue);

        baseLine.fillAmount = baseBarValue;
        extendedLine.fillAmount = baseBarValue + extendedBarValue;

        moreSymbol.SetActive(always + conditional > 20);

        List<string> effectsByCondition = new List<string>();

        int perkCount = character.perks.Count;

        for (int i = 0; i < perkCount; i++) {
            Perk perk = Perk.Get(character.perks[i]);

            // Only conditional perks of this effect type are listed; always-on ones are counted in
            // the base value instead.
            if (perk.effectType != effectType || perk.condition == Perk.Condition.Always) {
                continue;
            }

            effectsByCondition.Add(Perk.GetEffectText(perk, Perk.EffectTextFormat.NoEffectType));
        }

        int equipmentPerkCount = character.equipmentPerks.Count;

        for (int i = 0; i < equipmentPerkCount; i++) {
            Perk perk = character.equipmentPerks[i];

            if (perk.effectType != effectType || perk.condition == Perk.Condition.Always) {
                continue;
            }

            effectsByCondition.Add(Perk.GetEffectText(perk, Perk.EffectTextFormat.NoEffectType));
        }

        int homeUpgradeCount = character.homeUpgrades.Count;

        for (int i = 0; i < homeUpgradeCount; i++) {
            Perk perk = character.homeUpgrades[i];

            if (perk.effectType != effectType || perk.condition == Perk.Condition.Always) {
                continue;
            }

            effectsByCondition.Add(Perk.GetEffectText(perk, Perk.EffectTextFormat.NoEffectType));
        }


        float baseValue = Perk.GetAlwaysBonus(character, effectType);

        bool percent = false;

        // These effect types are stored as fractions and shown as percentages, so 0.15 is shown as
        // "+15%".
        switch (effectType) {
            case Perk.EffectType.Speed:
            case Perk.EffectType.StaminaRecovery:
            case Perk.EffectType.AllGlory:
            case Perk.EffectType.Money:
            case Perk.EffectType.DeathGlory:
            case Perk.EffectType.CombatGlory:
            case Perk.EffectType.DefenseRecovery:
                percent = true;
                break;
        }

        if (percent) {
            baseValue *= 100;
        }

        if (baseValue != 0) {
            // Health is shown without a leading "+".
            effectsByConditionText.text = "Base value: " + (effectType == Perk.EffectType.Health ? string.Empty : "+") + baseValue + (percent ? "%" : string.Empty) + "\n";
        }
        effectsByConditionText.text += string.Join("\n", effectsByCondition.ToArray());

        int lineCount = effectsByCondition.Count + 1;

        if(baseValue != 0) {
            lineCount++;
        }
        
        // One line per conditional entry plus one, plus another for the base line, with a 24-unit
        // margin. For example, 2 entries, a nonzero base and font size 14 give smallHeight + 4*14
        // + 24.
        fullHeight = smallHeight + lineCount * effectsByConditionText.fontSize + 24;

        Initialize(Perk.GetEffectTypeTitle(effectType));
    }
}
