/*
 * Holds one fight's combat counters as public integer fields that other code updates directly. The
 * + operator merges two records into a new one, summing counts and keeping maxima for peak values,
 * so records from many fights can be folded into one total. The Get factories always return a
 * freshly zeroed record. The total and accuracy methods read only the five per-attack-type hit and
 * attack fields.
 */
using UnityEngine;

public class CombatStats
{
	/// <summary>
	/// Its member names serve only as ids passed to Get(string).
	/// </summary>
	public enum Level
	{
		Player,
		Character,
		Combat
	}

	public int wasExhaustedPlayer  = 0;
	public int wasExhaustedOpponent = 0;
	public int wasTired = 0;

	/// <summary>
	/// Name paired with maxGlory; + takes it from whichever operand has the higher maxGlory.
	/// </summary>
	public string maxGloryOpponent = string.Empty;

	public int attacksBash  = 0;
	public int attacksFast  = 0;
	public int attacksPower = 0;
	public int attacksCFast = 0;
	public int attacksCPower = 0;

	public int hitsBash  = 0;
	public int hitsFast  = 0;
	public int hitsPower = 0;
	public int hitsCFast = 0;
	public int hitsCPower = 0;

	public int hitsReceivedBash  = 0;
	public int hitsReceivedFast  = 0;
	public int hitsReceivedPower = 0;
	public int hitsReceivedCFast = 0;
	public int hitsReceivedCPower = 0;
	
	public int hitCountDomination = 0;
	public int hitReceivedCountDomination = 0;

	

	public int killHitDamage = 0;
	public int hasBlocked = 0;
	public int parryCount = 0;

	public int wasFirstBlood = 0;
	
	public int matchTimeTotal = 0;
	public int matchTimeMin = 0;
	public int matchTimeMax = 0;
	
	public int totalGlory = 0;
	public int maxGlory = 0;
	
	public int movement = 0;
	public int maxMovement = 0;

	public int wounds = 0;
	public int woundsInflicted = 0;

	public CombatStats()
	{
	}

    public static CombatStats Get()
    {
		return new CombatStats();
    }

    public static CombatStats Get( Level level )
	{
		return Get(level.ToString());		
	}

	/// <summary>
	/// Turns null into an empty id and otherwise appends an underscore, e.g. "Combat" becomes
	/// "Combat_", then returns a new record with every field at its default.
	/// </summary>
	public static CombatStats Get(string id)
	{
		if(id == null)
		{
			id = string.Empty;
		}
		else
		{
			id += "_";
		}

		return new CombatStats();
	}

	public static CombatStats operator +( CombatStats a, CombatStats b ) 
	{
		// With one operand null, the other operand itself is returned rather than a copy, so
		// changes to the result also change that record.
		if(a == null && b == null) {
			return new CombatStats();
		}
		if(a == null) {
			return b;
		}
		if(b == null) {
			return a;
		}

		CombatStats c = new CombatStats();		
		c.wasExhaustedPlayer = a.wasExhaustedPlayer + b.wasExhaustedPlayer;
		c.wasExhaustedOpponent = a.wasExhaustedOpponent + b.wasExhaustedOpponent;
		c.wasTired = a.wasTired + b.wasTired;
		
		c.attacksBash =  a.attacksBash + b.attacksBash;
		c.attacksFast =  a.attacksFast + b.attacksFast;
		c.attacksPower =  a.attacksPower + b.attacksPower;
		c.attacksCPower =  a.attacksCPower + b.attacksCPower;
		c.attacksCFast =  a.attacksCFast + b.attacksCFast;

		c.hitsBash =  a.hitsBash + b.hitsBash;
		c.hitsFast =  a.hitsFast + b.hitsFast;
		c.hitsPower =  a.hitsPower + b.hitsPower;
		c.hitsCFast =  a.hitsCFast + b.hitsCFast;
		c.hitsCPower =  a.hitsCPower + b.hitsCPower;
		
		c.hitsReceivedBash = a.hitsReceivedBash + b.hitsReceivedBash;
		c.hitsReceivedFast = a.hitsReceivedFast + b.hitsReceivedFast;
		c.hitsReceivedPower = a.hitsReceivedPower + b.hitsReceivedPower;
		c.hitsReceivedCFast = a.hitsReceivedCFast + b.hitsReceivedCFast;
		c.hitsReceivedCPower = a.hitsReceivedCPower + b.hitsReceivedCPower;
		
		c.hitCountDomination =  a.hitCountDomination + b.hitCountDomination;
		c.hitReceivedCountDomination = a.hitReceivedCountDomination + b.hitReceivedCountDomination;
		
		// Peak values such as this one, matchTimeMax, maxGlory and maxMovement merge by taking the
		// larger, not by summing.
		c.killHitDamage = Mathf.Max( a.killHitDamage, b.killHitDamage );
		c.hasBlocked = a.hasBlocked + b.hasBlocked;
		c.parryCount = a.parryCount + b.parryCount;

		
		c.wasFirstBlood = a.wasFirstBlood + b.wasFirstBlood;

		c.matchTimeTotal =  a.matchTimeTotal + b.matchTimeTotal;
		// Zero means no match time yet: take the smaller only if both are set, otherwise Max picks
		// the set one, e.g. 0 and 45 give 45, 30 and 45 give 30.
		if(a.matchTimeMin > 0 && b.matchTimeMin > 0) {
			c.matchTimeMin = Mathf.Min( a.matchTimeMin, b.matchTimeMin );
		}
		else {
			c.matchTimeMin = Mathf.Max( a.matchTimeMin, b.matchTimeMin );
		}
		c.matchTimeMax = Mathf.Max( a.matchTimeMax, b.matchTimeMax );
		
		c.totalGlory = (a.totalGlory + b.totalGlory);
		c.maxGlory = Mathf.Max( a.maxGlory, b.maxGlory );
		// Ties go to b, so b's opponent name wins when both maxGlory values are equal.
		if(a.maxGlory > b.maxGlory) {
			c.maxGloryOpponent = a.maxGloryOpponent;
		}
		else {
			c.maxGloryOpponent = b.maxGloryOpponent;
		}
		
		c.movement = (a.movement + b.movement);
		c.maxMovement = Mathf.Max( a.maxMovement, b.maxMovement );
		
		c.wounds = a.wounds + b.wounds;
		c.woundsInflicted = (a.woundsInflicted + b.woundsInflicted);
		return c;
	}

	public int GetTotalHits()
	{
		return  hitsBash + hitsCFast + hitsCPower + hitsFast + hitsPower;
	}
	
	
	public int GetTotalHitsReceived()
	{
		return hitsReceivedBash + hitsReceivedCFast + hitsReceivedCPower + hitsReceivedFast + hitsReceivedPower;
	}
	
	public int GetTotalAttacks()
	{
		return attacksBash + attacksCFast + attacksCPower + attacksFast + attacksPower;
	}

	public float GetAccuracy()
	{
		// No attacks returns 0 instead of dividing by zero.
		if(GetTotalAttacks() == 0) {
			return 0;
		}

		// Multiplying by 1.0f forces float division, e.g. 3 hits from 4 attacks gives 0.75 rather
		// than 0.
		return GetTotalHits()/(1.0f*GetTotalAttacks());
	}
}
