/*
 * Tracks a character's combat stats in two layers, base and current, and each layer adds the
 * summed strength of active perks of the matching effect type whenever it is read. Setters
 * subtract that same sum before storing, so a value read back equals what was written as long as
 * the perk list is unchanged. Defense, shield defense and stamina are instead stored as fractions
 * of their base values. Init must run before stats are read: it derives the bases from aging and
 * wounds, then rebuilds the perk list from the character's perks, equipment and home upgrades
 * through SetPerks.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatData
{
	public List<Perk> perks;
	CharacterData character;
	/// <summary>
	/// Aging bonuses are captured in Init, and the stamina bonus is rounded to a whole number.
	/// </summary>
	int agingEffectStamina;
	float agingEffectSpeed;
	/// <summary>
	/// Set only in Init, so it does not follow later SetPerks calls.
	/// </summary>
	public bool hasRandomIntervalPerk;
	private float _baseDefense;
	private float _baseShieldDefense;
	private float _baseDamage;
	private float _baseDominance;
	private float _baseSpeed;
	private int _baseHealth;
	private float _baseStamina;
	private float _baseStaminaRecoverySpeed;
	private float _baseDefenseRecoverySpeed;
	/// <summary>
	/// _defense, _shieldDefense and _stamina hold fractions of their base stat, with 1 meaning
	/// full; the other current fields hold raw amounts before perk bonuses.
	/// </summary>
	private float _defense;
	private float _shieldDefense;
	private float _damage;
	private float _speed;
	private float _dominance;
	private int _health;
	private float _stamina;
	private float _staminaRecovery;
	private float _defenseRecoverySpeed;

	public CombatData(CharacterData character)
	{
		this.character = character;
		perks = new List<Perk>();
	}

	public float baseDefense
	{
		get
		{
			// Example: with two active Defense perks of strength 2 and 3, a stored 20 reads as 25.
			return GetValue(_baseDefense, Perk.EffectType.Defense);
		}
		set
		{
			// Writing 25 with those same perks stores 20, so the bonus is not counted twice.
			_baseDefense = GetSetValue(value, Perk.EffectType.Defense);
		}
	}

	public float baseShieldDefense
	{
        get
        {
			return GetValue(_baseShieldDefense, Perk.EffectType.ShieldDefense);
		}
        set
        {
			_baseShieldDefense = GetSetValue(value, Perk.EffectType.ShieldDefense);
		}
    }

	public float baseDamage
    {
		get
        {
			return GetValue(_baseDamage, Perk.EffectType.Damage);
        }
		set
        {
			_baseDamage = GetSetValue(value, Perk.EffectType.Damage);
        }
    }

	public float baseDominance
    {
		get
        {
			return GetValue(_baseDominance, Perk.EffectType.Dominance);
        }
		set
        {
			_baseDominance = GetSetValue(value, Perk.EffectType.Dominance);
        }
    }

	public float baseSpeed
    {
		get
        {
			return GetValue(_baseSpeed, Perk.EffectType.Speed);
        }
		set
        {
			_baseSpeed = GetSetValue(value, Perk.EffectType.Speed);
        }
    }

	public int baseHealth
    {
		get
        {
			// Health is computed in floats and rounded to the nearest int on both read and write,
			// so fractional perk strengths can shift the stored value through rounding.
			return Mathf.RoundToInt(GetValue(_baseHealth, Perk.EffectType.Health));
        }
		set
        {
			_baseHealth = Mathf.RoundToInt(GetSetValue(value, Perk.EffectType.Health));
        }
    }
	
	public float baseStamina
    {
		get
        {
			return GetValue(_baseStamina, Perk.EffectType.Stamina);
        }
		set
        {
			_baseStamina = GetSetValue(value, Perk.EffectType.Stamina);
        }
    }

	public float baseStaminaRecoverySpeed
    {
		get
        {
			return GetValue(_baseStaminaRecoverySpeed, Perk.EffectType.StaminaRecovery);
        }
		set
        {
			_baseStaminaRecoverySpeed = GetSetValue(value, Perk.EffectType.StaminaRecovery);
        }
    }

	public float baseDefenseRecoverySpeed
    {
		get
        {
			return GetValue(_baseDefenseRecoverySpeed, Perk.EffectType.DefenseRecovery);
        }
		set
        {
			_baseDefenseRecoverySpeed = GetSetValue(value, Perk.EffectType.DefenseRecovery);
        }
    }

	public float defense
	{
		get
		{
			// Reads as fraction times base, and the base already includes Defense perk bonuses, so
			// a Defense perk raises current defense in proportion.
			return GetValuePercentile(_defense, baseDefense);
		}
		set
		{
			_defense = GetSetValuePercentile(_defense, baseDefense, value);
		}
	}

	public float shieldDefense
    {
		get
        {
			return GetValuePercentile(_shieldDefense, baseShieldDefense);
        }
		set
        {
			_shieldDefense = GetSetValuePercentile(_shieldDefense, baseShieldDefense, value);
        }
    }

	public float damage
    {
		get
        {
			// Current damage, speed, dominance, health and both recovery rates add the same perk
			// sum as their base counterparts, so a perk counts once on each layer.
			return GetValue(_damage, Perk.EffectType.Damage);
        }
		set
        {
			_damage = GetSetValue(value, Perk.EffectType.Damage);
        }
    }

	public float speed
    {
		get
        {
			return GetValue(_speed, Perk.EffectType.Speed);
        }
		set
        {
			_speed = GetSetValue(value, Perk.EffectType.Speed);
        }
    }

	public float dominance
    {
		get
        {
			return GetValue(_dominance, Perk.EffectType.Dominance);
        }
		set
        {
			_dominance = GetSetValue(value, Perk.EffectType.Dominance);
        }
    }

	public int health
    {
		get
        {
			return Mathf.RoundToInt(GetValue(_health, Perk.EffectType.Health));
        }
		set
        {
			_health = Mathf.RoundToInt(GetSetValue(value, Perk.EffectType.Health));
        }
    }

	public float stamina
    {
		get
        {
			return GetValuePercentile(_stamina, baseStamina);
        }
		set
        {
			_stamina = GetSetValuePercentile(_stamina, baseStamina, value);
        }
    }

	public float staminaRecovery
    {
		get
        {
			return GetValue(_staminaRecovery, Perk.EffectType.StaminaRecovery);
        }
		set
        {
			_staminaRecovery = GetSetValue(value, Perk.EffectType.StaminaRecovery);
        }
    }

	public float defenseRecoverySpeed
    {
		get
        {
			return GetValue(_defenseRecoverySpeed, Perk.EffectType.DefenseRecovery);
        }
		set
        {
			_defenseRecoverySpeed = GetSetValue(value, Perk.EffectType.DefenseRecovery);
        }
    }

	private float GetValue(float baseVar, Perk.EffectType effect)
	{
		return baseVar + GetPerkEffect(effect);
	}

	private float GetSetValue(float newValue, Perk.EffectType effect)
	{
		return newValue - GetPerkEffect(effect);
	}

	private float GetValuePercentile(float percentile, float baseValue)
	{
		return percentile * baseValue;
	}

	private float GetSetValuePercentile(float oldValue, float baseValue, float newValue)
	{
		// Algebraically this equals newValue / baseValue. Example: with a base stamina of 25,
		// writing 10 stores 0.4, which reads back as 0.4 × 25 = 10. A base of 0 makes the float
		// division give infinity or NaN.
		return oldValue + (newValue - oldValue * baseValue) / baseValue;
	}

	public void Init()
	{
		agingEffectStamina = Mathf.RoundToInt(Aging.GetAgeEffectBonus(character.aging, Perk.EffectType.Stamina));
		agingEffectSpeed = Aging.GetAgeEffectBonus(character.aging, Perk.EffectType.Speed);

		_baseDefense = 20f;
		// Reads the baseDefense getter, which adds Defense perks from the current perks list; on
		// the first Init that list is empty, so this copies 20.
		_baseShieldDefense = baseDefense;
		_baseDamage = 0f;
		_baseDominance = 0f;
		// Aging can lower speed but never below 0.25: an aging effect of -0.9 gives 0.1, which is
		// clamped to 0.25.
		_baseSpeed = Mathf.Max(1f + agingEffectSpeed, 0.25f);
		_baseHealth = 1;
		// Stamina has a floor of 1: an aging effect of -25 gives -5, which is raised to 1.
		_baseStamina = Mathf.Max(20 + agingEffectStamina, 1);
		_baseDefenseRecoverySpeed = 1f;
		_baseStaminaRecoverySpeed = 1f;

		_defense = 1f;
		_shieldDefense = 1f;
		_damage = _baseDamage;
		_speed = _baseSpeed;
		_dominance = _baseDominance;
		// Current health starts at a base of 1 minus wounds, so one wound leaves 0 before Health
		// perks are added.
		_health = _baseHealth - character.wounds;
		_stamina = _baseStamina;
		_defenseRecoverySpeed = _baseDefenseRecoverySpeed;
		_staminaRecovery = _baseStaminaRecoverySpeed;

		// The raw fields above are assigned directly, not through the setters, so perk bonuses
		// land on top of them instead of being subtracted out. The perk scan must come after
		// SetPerks so it sees the rebuilt list.
		SetPerks();
		hasRandomIntervalPerk = HasRandomActivationPerk();
		if (Debug.isDebugBuild)
		{
			Debug.Log("CombatData initialized for " + character.name + ", " + perks.Count + " perks, randoms: " + hasRandomIntervalPerk);
		}
	}

	public void SetPerks()
	{
		perks.Clear();

		for (int i = 0; i < character.perks.Count; i++)
		{
			// GetPerkEffect skips any null entries that end up in this list.
			perks.Add(Perk.Get(character.perks[i]));
		}

		// Runs before the copy, so anything it writes to equipmentPerks is included.
		character.SetEquipmentPerks();
		perks.AddRange(character.equipmentPerks);
		perks.AddRange(character.homeUpgrades);
	}

	private float GetPerkEffect(Perk.EffectType effectType)
	{
		// Returns 0 for a null list; otherwise sums strength over non-null, active perks of the
		// given type, so Speed perks of 0.1 and 0.2 give 0.3.
		if(perks == null)
			return 0f;
		float result = 0f;
		for (int i = 0; i < perks.Count; i++)
		{
			if (perks[i] != null && perks[i].isActive && perks[i].effectType == effectType)
				result += perks[i].strength;
		}
		return result;
	}

	public bool HasRandomActivationPerk()
	{
		// Checks only the condition, whether or not the perk is active.
		for (int i = 0; i < perks.Count; i++)
		{
			if (perks[i].condition == Perk.Condition.RandomIntervals)
				return true;
		}
		return false;
	}

	public bool HasEarlyTimePerk()
	{
		// Also ignores isActive and returns true at the first perk with the First15Seconds
		// condition.
		for (int i = 0; i < perks.Count; i++)
		{
			if (perks[i].condition == Perk.Condition.First15Seconds)
				return true;
		}
		return false;
	}
}
