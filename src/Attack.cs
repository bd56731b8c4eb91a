/*
 * Static tables map each attack kind to its damage and stamina cost, and an instance copies its
 * kind's entries on construction or on Reset(Type), which sets the kind and then calls Reset() to
 * clear the flags and load the values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Attack
{
	public enum Type
	{
		None,
		Fast,
		Power,
		CarefulFast,
		CarefulPower,
		Bash,
		Special
	}

	public static readonly Dictionary<Type, string> names = new Dictionary<Type, string>()
	{
		{ Type.Bash,        "Shield Bash"   },
		{ Type.CarefulFast, "Careful Attack"},
		{ Type.Fast,        "Fast Attack"   },
		{ Type.Power,       "Power Attack"  }
	};
	/// <summary>
	/// Kinds without a case, such as None or Special, get an empty string.
	/// </summary>
	public static string GetShortName(Attack.Type attackType)
	{
		switch(attackType)
		{
			case Attack.Type.Bash:       return "Shield Bash";
			case Attack.Type.CarefulFast:  return "Careful";
			case Attack.Type.Power:         return "Power";
			case Attack.Type.Fast:     return "Fast";
			default: 					  break;
		}
		return string.Empty;
	}

	public int damage = 10;

	public bool hasHit;
	public Type type;
	public bool isLethal;
	public float staminaCost;
		
	public static readonly Dictionary<Type, int> damages = new Dictionary<Type, int>
	{
		{Type.Bash,         5 },
		{Type.CarefulFast, 13 },
		{Type.CarefulPower, 19 },
		{Type.Fast,     22 },
		{Type.Power,     25 }

	};
	public static readonly Dictionary<Type, float> staminaCosts = new Dictionary<Type, float>
	{
		{Type.Bash,          2.5f },
		{Type.CarefulFast,  1.25f },
		{Type.CarefulPower,  1.5f },
		{Type.Fast,      1.5f },
		{Type.Power,      2.5f }

	};
		
	public Attack()
	{
		type = Type.None;
		Reset(type);
	}

	public Attack(Type type)
	{
		Reset(type);
	}

	/// <summary>
	/// For None, the flags clear but damage and stamina cost keep their prior values, so a new
	/// Attack() keeps damage 10 and cost 0.
	/// </summary>
	public void Reset()
	{
		hasHit = false;
		isLethal = false;
		if(type != Attack.Type.None)
		{
			staminaCost = staminaCosts[type];
			damage = damages[type];
		}
	}

	/// <summary>
	/// Example: Reset(Type.Power) sets damage 25 and stamina cost 2.5.
	/// </summary>
	public void Reset(Type newType)
	{
		type = newType;
		Reset();
	}
}
