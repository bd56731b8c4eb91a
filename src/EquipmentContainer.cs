/*
 * Describes one purchasable equipment entry. The constructor stores its cost in the silver or epic
 * field chosen by the cost type, loads the prefab from Resources under Equipment/ plus the id, and
 * looks up the matching perk. When no perk is found it builds a default non-combat tier-1 perk, so
 * data is never null after construction. OrderNum turns selection, ownership, tier and cost into a
 * single sort key.
 */
using UnityEngine;
using System;

public class EquipmentContainer
{
	public enum CostType
	{
		None,
		Silver,
		Epic
	}
	
	public string id;
	public GameObject prefab;
	public Perk data;
	public bool isOwned = false;
	public int minLevel;
	
	public int costSilver = 0;
	public int costEpic = 0;
	
	public Equipment equipment;

	public CostType costType;
	
	public EquipmentContainer(string id, CostType costType = CostType.None, int cost = 0, int minLevel = 0)
	{
		this.id = id;
		// With CostType.None both cost fields stay 0, and the cost argument is dropped.
		if(costType == CostType.Epic)
			costEpic = cost;
		else if(costType == CostType.Silver)
			costSilver = cost;
		this.costType = costType;
		this.minLevel = minLevel;

		prefab = Resources.Load("Equipment/"+id) as GameObject;
		if(prefab == null) 
		{
			if(Debug.isDebugBuild) Debug.LogError("Equipment prefab "+id+" not found!");
		}
		else
			equipment = prefab.GetComponent<Equipment>();
		
		if(equipment == null && Debug.isDebugBuild) Debug.LogError("No equipment for "+id+"!");
		
		data = Equipment.GetEquipmentPerk(id);
		
		if(data == null)
		{
			if(Debug.isDebugBuild) Debug.LogWarning("Equipment perk "+id+" not found, creating default");
			data = new Perk("eq_"+id, Perk.Category.Equipment, id, 1, Perk.EffectType.None, Perk.Condition.NonCombat, string.Empty, string.Empty, string.Empty, 0);
		}
	}

	public int OrderNum()
	{
		int order = 0;

		// Ownership is read live from the character's equipment or the persistent unlocks, not
		// from the isOwned field.
		bool isOwned = (Player.GetCharacterData().equipment.Contains (id) || EquipmentPersistentData.IsUnlocked(id));
		bool isSelected = Player.GetCharacterData ().selectedEquipment.Contains (id);
		
		// The selection and ownership bonuses outweigh the tier and cost terms, which stay far
		// below 100000. For example, selected, owned, tier 2 and 300 silver gives
		// 1000000+100000+3000+700+5000 = 1108700, while unowned, tier 1 and 50 epic gives
		// 4000+1000+4750 = 9750.
		if(isSelected)
			order += 1000000;

		if(isOwned)
			order += 100000;

		if(data != null)
			order += (5-data.tier)*1000;
		else
			order += 5000;

		order += (1000-costSilver);
		order += (5000-costEpic*5);

		return order;
	}
}
