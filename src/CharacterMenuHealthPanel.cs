/*
 * Shows the character's health as "current/max", or hides itself for a null character.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterMenuHealthPanel : MonoBehaviour {

    [SerializeField] Text text;

    public void SetCharacter(CharacterData character) {
        if (character == null) {
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
            int maxHealth = Mathf.RoundToInt(Perk.GetAlwaysBonus(character, Perk.EffectType.Health));
            // For example, a Health bonus of 12.6 rounds to 13, and 3 wounds displays "10/13".
            int currentHealth = maxHealth - character.wounds;
            text.text = currentHealth + "/" + maxHealth;
        }
    }


}
