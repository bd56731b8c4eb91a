/// <summary>
/// Holds the epic point gains and costs, a glory-level table of career epic points and a healing
/// cost based only on character level.
/// </summary>
public static class Epic
{
	public const string epicSymbol = "€";
	
	public const int gainFight = 2;
	public const int gainFightEternalTournamentEasy = 0;
	public const int gainFightEternalTournamentMedium = 1;
	public const int gainFightEternalTournamentHard = 2;
	public const int gainDay = 20;
	
	public const int costLevelTier1 = 20;
	public const int costLevelTier2 = 50;
	public const int costLevelTier3 = 200;
	
	public static readonly int[] gainsPerGloryLevel = new int[] {0,5,10,20,30,40,50,75,100};
	
	public static int GetEpicPointsForCareer(int glory)
	{
		// Clamping to the table bounds makes level 12 read the last entry, 100, and any negative
		// level read 0.
		int level = UnityEngine.Mathf.Clamp(Glory.GetGloryLevel(glory), 0, gainsPerGloryLevel.Length-1);
		return gainsPerGloryLevel[level];
	}

	public static int GetHealingCost(CharacterData character)
	{
		if(character.level <= 1)
			return 5;
		else
			return 15;
	}
}
