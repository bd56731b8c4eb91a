/*
 * Marks a map spot where a hunt can be started. Start removes the spot once the career hunt count
 * for its id reaches maxAmount. CheckActivation judges level, perk, glory and money, sets isActive
 * and swaps the symbol material. OnPlayerActivate hands the spot to its HuntManager during
 * unpaused play, and GetRequirementsText lists what is still missing.
 */
using UnityEngine;

public class HuntingEntryPoint : MonoBehaviour {
    public HuntManager manager;
    public HuntId id;
    public bool isActive { get; private set; }

    public int requiredLevel;
    public int requiredGlory;
    public int costMoney;
    /// <summary>
    /// Number of times this hunt may be completed before Start destroys the spot.
    /// </summary>
    public int maxAmount = 1;

    public Material activeMat;
    public Material inactiveMat;
    public Renderer symbolRenderer;

    public string requiredPerk = string.Empty;

    void Start()
    {
        if (Player.GetCareerData().GetHuntCount(id.ToString()) >= maxAmount) {
            this.enabled = false;
            GameObject.Destroy(this.gameObject);
        }
    }

    public void CheckActivation()
    {
        this.isActive = true;
        // Checks run in this order and stop at the first failure; a requiredLevel of 0 or 1, a
        // blank perk, and a zero glory or cost each skip their check.
        if (this.requiredLevel > 1 && Player.GetCharacterData().level < this.requiredLevel)
            this.isActive = false;
        else if (this.requiredPerk.Trim().Length > 0 && !Player.GetCharacterData().perks.Contains(requiredPerk))
            this.isActive = false;
        else if (this.requiredGlory > 0 && UnlockManager.IsLockedhunt(this.id.ToString(), Player.Instance.totalStats.totalGlory))
            this.isActive = false;
        else if (this.costMoney > 0 && Player.GetCareerData().money < this.costMoney)
            this.isActive = false;

        if (isActive)
            this.symbolRenderer.material = this.activeMat;
        else
            this.symbolRenderer.material = this.inactiveMat;
    }

    public void OnPlayerActivate()
    {
        // Nothing happens while paused, outside the Play state, or while the AdventureManager
        // component is enabled.
        if (!Game.IsPaused
            && Game.Instance.State == Gamestate.Play
            && !AdventureManager.Instance.enabled) {
            this.manager.Activate(this);
        }

    }

    public string GetRequirementsText()
    {
        if (this.requiredLevel <= 0 && this.requiredPerk.Trim().Length == 0 && this.requiredGlory <= 0 && this.costMoney <= 0)
            return string.Empty;

        string text = "This hunt requires:";

        if (this.requiredGlory > 0 && UnlockManager.IsLockedhunt(this.id.ToString(), Player.Instance.totalStats.totalGlory))
            text += "\n " + this.requiredGlory + " total Glory (You have " + Player.Instance.totalStats.totalGlory + ")";

        if (this.requiredPerk.Trim().Length > 0 && !Player.GetCharacterData().perks.Contains(requiredPerk))
            text += "\n perk " + Perk.Get(this.requiredPerk).name;
        if (this.requiredLevel > 1 && Player.GetCharacterData().level < this.requiredLevel)
            text += "\n level " + this.requiredLevel;
        // The cost is listed whenever it is set, even if the player can already pay it.
        if (this.costMoney > 0)
            text += "\n $" + this.costMoney;

        return text;
    }

}
