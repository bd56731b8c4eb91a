/*
 * Stores one cosmetic look and checks it against the current player's character, perks, points and
 * money. Both unlock checks read player state fresh on every call, and the material is loaded by
 * id when requested.
 */
using UnityEngine;

public class CharacterSkin
{
    public enum RequirementType {
        None, EpicPoints, Money, Perk, Unallowed
    }

	public string id = string.Empty;
	public string model = string.Empty;
    public string name = string.Empty;
    public string description = string.Empty;
    public RequirementType requirementType;
    public int requirementAmount;
    public string requirementId;

    public CharacterSkin(string id, string model, string name, string description, RequirementType requirementType, int requirementAmount, string requirementId)
    {
        this.id = id;
        this.model = model;
        this.name = name;
        this.requirementType = requirementType;
        this.requirementAmount = requirementAmount;
        this.requirementId = requirementId;
        this.description = description;
    }

    public bool IsAvailableFree()
    {
        // Could be unlocked
        if(Player.GetCharacterData().model != model)
            return false;

        // A look is free only when its type is Perk and the character owns the perk named by
        // requirementId; None and Unallowed looks always return false.
        if(requirementType == RequirementType.Perk)
            return Player.GetCharacterData().perks.Contains(requirementId);
        return false;
    }

    public bool IsAvailableToPurchase()
    {
        // Could be unlocked
        if(Player.GetCharacterData().model != model)
            return false;
        
        // Points come from player data but money from career data; an equal balance is enough, so
        // 100 points against a cost of 100 passes.
        if(requirementType == RequirementType.EpicPoints)
            return Player.GetPlayerData().epicPoints >= requirementAmount;
        if(requirementType == RequirementType.Money)
            return Player.GetCareerData().money >= requirementAmount;
        return false;
    }

    public Material GetMaterial()
    {
        // The id must match a material under a Resources "Materials" folder; the cast gives null
        // if nothing loads or the asset is not a Material.
        return Resources.Load("Materials/" + id) as Material;
    }
}
