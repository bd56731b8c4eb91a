/*
 * The player's lifetime statistics, kept across characters in the save. charactersClan counts the
 * characters started per clan, indexed by (int)Clan.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TotalStats {
	public int totalGlory;
	public int maxLevel;
	public int eternalTournamentCount;
	public int gamesStarted;
	public int deaths;
	public int victories;
	public int moneySpent;
	public int moneyTakenToGrave;
	public int saveCount;

	public int bestCareerGlory;
	public int bestDeath;
	public int bestWin;
	public string bestCharacter;
	public string bestCharacterDeath = "";

	public int[] charactersClan = new int[Enum.GetValues(typeof(Clan)).Length];
	public List<string> purchases = new List<string>();
}
