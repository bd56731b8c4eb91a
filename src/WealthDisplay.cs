/*
 * Builds and draws a small status panel showing the player's level, experience, money, epic
 * points, glory and health, plus a button that opens the store. Draw(Rect) saves its rect in the
 * static area field so IsMouseOver can hit-test against it later. Draw() picks a top-right rect
 * sized from the screen height, and the per-mode Draw methods all route to it. The text builders
 * read fresh player data on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class WealthDisplay : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance; the static drawing and text methods
    /// never read it.
    /// </summary>
    public static WealthDisplay Instace { get; private set; }

    /// <summary>
    /// The rect from the last Draw call; until Draw runs it is the default zero-size Rect.
    /// </summary>
    private static Rect area;
    private string text = "";

    public WealthDisplay() {}

    public void Awake()
    {
        Instace = this;
    }

    public string GetText()
    {
        // Rebuilds the text field from scratch on every call, so it holds only the latest result.
        text = "Level " + Player.GetCharacterData().level;
        int expNeeded = Experience.GetExpForNextLevel(Player.GetCharacterData().level, Player.GetCareerData().version);
        // When expNeeded is zero or negative, the experience line is left out entirely.
        if (expNeeded > 0) {
            text += "\nExp " + Player.GetCareerData().experience + "/" + expNeeded;
        }
        text += "\n" + Player.GetCareerData().glory + " Glory\n" + "$" + Player.GetCareerData().money + " €" + Player.GetPlayerData().epicPoints + "\n";
        List<Perk> perks = new List<Perk>(Player.GetCharacterData().homeUpgrades);
        perks.AddRange(Player.GetCharacterData().equipmentPerks);
        for (int i = 0; i < Player.GetCharacterData().perks.Count; i++) {
            perks.Add(Perk.Get(Player.GetCharacterData().perks[i]));
        }
        // Maximum health is the strongest Health effect across home upgrades, equipment perks and
        // learned perks, truncated to an int, plus one. For example, a strength of 4.7 gives 5,
        // and 7 wounds then shows 0/5 because of the clamp.
        int maxHealth = (int)Perk.GetMaximumEffectStrength(Perk.EffectType.Health, perks) + 1;
        text += Mathf.Max(0, maxHealth - Player.GetCharacterData().wounds) + "/" + maxHealth + " Health";

        return text;
    }

    private void OnGUI()
    {
    }

    public static bool IsMouseOver()
    {
        Rect rect = area;
        // Input.mousePosition counts y from the bottom of the screen while GUI rects count from
        // the top, so y is flipped before the test.
        return rect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
    }

    public static void Draw(Rect area)
    {
        WealthDisplay.area = area;
        // The label takes the top 0.70588 of the height and the button the remaining 0.2941176;
        // together they fill the rect.
        GUI.Label(new Rect(area.x, area.y, area.width, area.height * 0.70588f), GetTextAdventureMode(), "smaller");

        if (GUI.Button(new Rect(area.x, area.y + area.height * 0.70588f, area.width, area.height * 0.2941176f), "Get More $/€", "button8x1white"))
        {
            // The first matching check wins, so the adventure states take precedence over healing,
            // and healing over customization.
            string origin = "wealthdisplay";
            if (AdventureManager.Instance != null && AdventureManager.Instance.state == AdventureManager.State.Adventure)
            {
                origin = "adventure";
            }
            else if (AdventureManager.Instance != null && AdventureManager.Instance.state == AdventureManager.State.Levelup)
            {
                origin = "levelup";
            }
            else if (AdventureManager.Instance != null && AdventureManager.Instance.state == AdventureManager.State.Aging)
            {
                origin = "aging";
            }
            else if (HealingScreen.Current != null && HealingScreen.Current.isActive)
            {
                origin = "healing";
            }
            else if (Customization.Instace != null && Customization.Instace.isActive)
            {
                origin = "customize";
            }

            Store.Open(origin);
        }
    }

    public static void Draw()
    {
        // The panel's width is 0.4 and its height 0.17 of the screen height, placed flush with the
        // top-right corner. On a 1080-pixel-high screen this gives a 432 by 183.6 rect.
        Draw(new Rect(Screen.width - Screen.height * 0.4f, 0, Screen.height * 0.4f, Screen.height * 0.17f));
    }

    public static void DrawAdventureMode()
    {
        Draw();
    }

    public static void DrawLevelUpMode()
    {
        Draw();
    }

    public static void DrawHealingMode()
    {
        Draw();
    }

    public static string GetTextAdventureMode()
    {
        int expNeeded = Experience.GetExpForNextLevel(Player.GetCharacterData().level, Player.GetCareerData().version);
        string text = "Level " + Player.GetCharacterData().level;
        if (expNeeded > 0) {
            text += " (" + PlayerController.Instance.careerData.experience + "/" + expNeeded + ")";
        }
        text += "\n$ " + Player.GetCareerData().money + " €" + Player.GetPlayerData().epicPoints + "\nGlory: " + Player.GetCareerData().glory;
        List<Perk> perks = new List<Perk>(Player.GetCharacterData().homeUpgrades);
        perks.AddRange(Player.GetCharacterData().equipmentPerks);
        for (int i = 0; i < Player.GetCharacterData().perks.Count; i++) {
            perks.Add(Perk.Get(Player.GetCharacterData().perks[i]));
        }
        int maxHealth = (int)Perk.GetMaximumEffectStrength(Perk.EffectType.Health, perks) + 1;
        text += " Health " + Mathf.Max(0, maxHealth - Player.GetCharacterData().wounds) + "/" + maxHealth;
        return text;
    }

    public static string GetTextHealingMode()
    {
        // Only the epic points are shown here.
        string text = "€ " + Player.GetPlayerData().epicPoints;
        return text;
    }

    public static string GetTextStoreMode()
    {
        // Unlike the adventure text, this one leaves out glory and health.
        int expNeeded = Experience.GetExpForNextLevel(Player.GetCharacterData().level, Player.GetCareerData().version);
        string text = "Level " + Player.GetCharacterData().level;
        if (expNeeded > 0) {
            text += " Exp: " + PlayerController.Instance.careerData.experience + "/" + expNeeded;
        }
        text += "\n$" + Player.GetCareerData().money + " €" + Player.GetPlayerData().epicPoints;
        return text;
    }
}
