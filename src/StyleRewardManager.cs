/*
 * Builds the end-of-combat list of glory and epic-point reward lines, then animates them onto the
 * screen. MakeRewards has to run before ShowRewards. It fills the rewards list, grants epic points
 * to the player right away and sums rewardGlory, which the later scaling lines and GetRewardGlory
 * read. Null entries act as blank separator rows that are skipped when shown. AddReward caps the
 * visible entries and folds any overflow into one summary line. ShowRewardsCoroutine lays the
 * entries out in one or two columns, depending on rewardCount.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;


public class StyleRewardManager : MonoBehaviour {
	
	private List<string> rewards;	
	/// <summary>
	/// Starts at -1. MakeRewards resets it to 0, after which it holds the glory of rewards added
	/// with countRewardGlory set.
	/// </summary>
	private int rewardGlory=-1;
	
	/// <summary>
	/// Counts every AddReward call in the current run, including those folded into the surplus
	/// line.
	/// </summary>
	private int rewardCount;
	
	public LifeTitle lifeTitle {get; private set;}
	
	public GameObject rewardObjectPrefab;
	public Transform titlePosition;
	
	
	/// <summary>
	/// Adventure multiplier from the last choice, floored at 0.25; it stays 1 when there is no last
	/// choice.
	/// </summary>
	private float gloryFactor = 1f;
	private float perkGloryFactor = 1f;
	
	
	
	/// <summary>
	/// From the twelfth reward on, the last list entry turns into a running total of the glory in
	/// surplusRewards.
	/// </summary>
	private const int maxRewards = 12;
	private int surplusRewards;
	
	/// <summary>
	/// The single-argument AddReward looks names up here, so a name that is missing throws
	/// KeyNotFoundException.
	/// </summary>
	public static readonly Dictionary<string,int> rewardGlories = new Dictionary<string,int>()
		{{"First Blood",10},{"Not Breaking a Sweat",15},{"Quick Finish",20},{"High Drama",20},{"Domination",20},{"Unwounded",15},
			{"Versatility",20},{"A Good Bashing",20},{"A Mighty Blow",20},{"Aggression",20},{"Parrying",20},{"Accuracy",10},{"Untouched",30},{"Test",10},{"Glorious Death",200}};
			
	private void Init()
	{
		rewards = new List<string>();
		rewardGlory = 0;
	}
	
	/// <summary>
	/// Resets all per-run state, so a second call rebuilds the list from scratch. Epic points are
	/// added to the player here, not when the rewards are shown.
	/// </summary>
	public void MakeRewards(bool playerWon)
	{
		rewards = new List<string>();
		surplusRewards = 0;
		rewardCount = 0;
		rewardGlory = 0;
		
		CombatStats stats = Combat.Instance.stats;
		
		gloryFactor = 1;
		if(AdventureManager.Instance != null && AdventureManager.Instance.LastChoice != null)
			gloryFactor = Mathf.Max(0.25f,AdventureManager.Instance.LastChoice.gloryCombat);
		
		bool isGloriousChoice = false;
		if(AdventureManager.Instance != null && AdventureManager.Instance.LastChoice != null)
			isGloriousChoice = AdventureManager.Instance.LastChoice.isGlorious;
		
		perkGloryFactor = Glory.GetPerkGloryFactor(Combat.Instance.warriorOne.characterData,Combat.Instance.warriorTwo.characterData,playerWon,isGloriousChoice);
		
		int combatGlory = Glory.GetCombatGlory(Combat.Instance.warriorOne.characterData,Combat.Instance.warriorTwo.characterData,1,playerWon);	
		
		// Epic points for a win need a current screen with a positive id. Screen 122 swaps in the
		// tournament Epic values for choices 155 to 157.
		if(playerWon && AdventureManager.Instance != null && AdventureManager.Instance.currentScreen != null && AdventureManager.Instance.currentScreen.id > 0)
		{
			int epic = Epic.gainFight;
			
			if(AdventureManager.Instance.currentScreen != null && AdventureManager.Instance.currentScreen.id == 122)
			{
				if(AdventureManager.Instance.LastChoice.id == 155)
					epic = Epic.gainFightEternalTournamentEasy;
				if(AdventureManager.Instance.LastChoice.id == 156)
					epic = Epic.gainFightEternalTournamentMedium;
				if(AdventureManager.Instance.LastChoice.id == 157)
					epic = Epic.gainFightEternalTournamentHard;
			}
			
			if(epic > 0)
			{	
				Player.AddEpic(epic);
				rewards.Add("+"+epic + " Epic Points");
			}
			if(GameVersion.versionType == GameVersion.VersionType.Beta)
			{
				Player.AddEpic(2);
				rewards.Add("+2 Epic Points Beta Bonus");
			}
			
			
		}
		
		
		// Null separator: it takes up a row index in the layout but creates no text object.
		rewards.Add(null);
		if(playerWon)
		{
			
			// Victory glory is added as plain text, not through AddReward, so it changes neither
			// rewardCount nor rewardGlory. It reaches the totals only through combatGlory.
			rewards.Add("+"+combatGlory+ " Glory from Victory");
			
		}else
		{
				
			// Listed with counting off, so this amount reaches the totals only through
			// combatGlory.
			AddReward("opponent",combatGlory,false);
			if(AdventureManager.Instance != null && AdventureManager.Instance.LastChoice != null && AdventureManager.Instance.LastChoice.isGlorious)
				AddReward("Glorious Death",1000,true);
				
			// Reuses a stored title and only generates a new one when the stored title is empty,
			// then saves the result back to the career data.
			lifeTitle = Player.GetCareerData().title;		
			if(lifeTitle.title == null || lifeTitle.title == string.Empty)
			{
				LifeTitleFactory f = new LifeTitleFactory();
				lifeTitle = f.GetTitle(Player.GetCareerData(),Player.GetCharacterData());
				f = null;
			}
			Player.GetCareerData().title = lifeTitle;
			
			if(Player.GetPlayerData() != null && Player.GetPlayerData().lastChoice > 0)
			{
				string cause = AutomaticPerkManager.GetCauseString(Player.GetCharacterData().perks,AdventureFactory.GetChoice(Player.GetPlayerData().lastAdventureId, Player.GetPlayerData().lastScreen, Player.GetPlayerData().lastChoice).tags);
				if(cause != null && cause != string.Empty)
					AddReward("dieing "+cause,1000,true);
			}
				
			if(Player.GetCareerData().money > 100)
				AddReward("Wealth",Glory.GetWealthGlory(Player.GetCareerData().money),true);
			
		}
		
		// The checks are exclusive: receiving no hits at all gives Untouched in place of
		// Unwounded.
		if(Combat.Instance.stats.GetTotalHitsReceived() <= 0)
		{
			AddReward("Untouched");
		}else if(Combat.Instance.warriorOne.combatData.health >= Combat.Instance.warriorOne.combatData.baseHealth)
		{
			AddReward("Unwounded");
		}
		
		if(stats.wounds > 0 && stats.woundsInflicted > 0 && stats.wasExhaustedOpponent > 0 && stats.wasExhaustedPlayer > 0)
			AddReward("High Drama");
		
		if(stats.hitCountDomination > 4 && stats.hitCountDomination > stats.hitReceivedCountDomination*2)
			AddReward("Domination");
		
		if(stats.wasTired == 0 && playerWon)
			AddReward("Not Breaking a Sweat");
		
		if(stats.wasFirstBlood >= 1)
			AddReward("First Blood");
		
		if(stats.GetAccuracy() >= 0.9f)
			AddReward("Accuracy");
		
		if(Combat.Instance.combatTime < 10f && playerWon)
			AddReward("Quick Finish");
		
		if(stats.hitsBash > 2 && stats.hitsCFast > 2 && stats.hitsFast > 2 && stats.hitsPower > 2)
			AddReward("Versatility");
		
		if(stats.hitsBash > 10)
			AddReward("A Good Bashing");
		
		if(playerWon && stats.killHitDamage > 30)
			AddReward("A Mighty Blow");
		
		if(stats.hasBlocked == 0)
			AddReward("Aggression");
		
	
		
		
		// Example: gloryFactor 0.5 with rewardGlory 60 and combatGlory 40 lists -50 Glory from
		// Adventure, while gloryFactor 1.5 would list +50.
		if(gloryFactor < 1 && rewardGlory+combatGlory > 0)
			AddReward("Adventure", -Mathf.RoundToInt((1-gloryFactor)*(rewardGlory+combatGlory)), false);
		else if(gloryFactor > 1 && rewardGlory+combatGlory > 0)
			AddReward("Adventure", Mathf.RoundToInt((gloryFactor-1)*(rewardGlory+combatGlory)), false);
		
		// Example: factor 1.5, perk factor 0.2 and a sum of 100 list +30 Glory from bonuses.
		if(perkGloryFactor > 0 && rewardGlory+combatGlory > 0)
			AddReward("bonuses",Mathf.RoundToInt(gloryFactor*perkGloryFactor*(rewardGlory+combatGlory)),false);
		
		// Adds to rewardGlory before endGlory is computed, so title glory is part of the final
		// total.
		if(!playerWon && lifeTitle.glory > 0)
			AddReward("\""+lifeTitle.title+"\"",lifeTitle.glory,true);
		
		// Matches the listed lines. With factor 1.5, perk 0.2 and a sum of 100, (1+0.2)*1.5*100 =
		// 180, which is 100 base + 50 Adventure + 30 bonuses, added to existing career glory.
		int endGlory = Mathf.RoundToInt((1+perkGloryFactor)*gloryFactor*(rewardGlory+combatGlory))+Player.GetCareerData().glory;
		
		if(playerWon)
		{
			rewards.Add(null);
			rewards.Add("You now have "+endGlory + " Glory - " + Glory.GetGloryDescription(endGlory));
		}else
		{
			
	
			// On a loss, the epic points come from the career's final glory.
			int epic = Epic.GetEpicPointsForCareer(endGlory);
			if(epic > 0)
			{	
				Player.AddEpic(epic);
				rewards.Add("+"+epic + " Epic Points");
			}
		}
	}
	
	private void AddReward(string rewardId)
	{
		AddReward(rewardId,true);
	}
	
	/// <summary>
	/// Also reports the name towards the Collector achievement, which the three-argument overload
	/// does not.
	/// </summary>
	private void AddReward(string rewardId, bool countRewardGlory)
	{
		AddReward(rewardId,rewardGlories[rewardId],countRewardGlory);
		SocialManager.ReportPartialAchievement(SocialManager.Achievement.Collector,rewardId);
	}
	
	/// <summary>
	/// Entries 1 to 11 are listed normally, and the 12th is listed and seeds surplusRewards. From
	/// the 13th on, the last entry is overwritten; e.g. a 12th worth 20 and a 13th worth 15 give
	/// "+35 Glory from other rewards".
	/// </summary>
	private void AddReward(string rewardName,int gloryAmount,bool countRewardGlory)
	{
		if(rewards == null)
			rewards = new List<string>();
		
		rewardCount++;
		
		if(rewardCount < maxRewards)
		{
			rewards.Add(GetGloryRewardText(rewardName,gloryAmount));
		}else if(rewardCount == maxRewards)
		{
			surplusRewards = gloryAmount;
			rewards.Add(GetGloryRewardText(rewardName,gloryAmount));
		}else
		{
			surplusRewards += gloryAmount;
			rewards[rewards.Count-1] = "+"+surplusRewards + " Glory from other rewards";
		}
		
		if(countRewardGlory)
			rewardGlory+= gloryAmount;
		
	}
	
	/// <summary>
	/// Negative amounts already carry their minus sign, so only non-negative ones get a plus.
	/// </summary>
	private string GetGloryRewardText(string text, int amount)
	{
		return (amount >=0?"+":string.Empty)+amount + " Glory from " + text;
	}
	
	
	public void ShowRewards(bool playerWon)
	{
		StartCoroutine(ShowRewardsCoroutine(playerWon));
	}
	
	
	/// <summary>
	/// readyToSkip turns true one second into the coroutine. After that, any key makes the
	/// remaining entries appear one frame apart instead of one second apart.
	/// </summary>
	private bool skipped;
	private bool readyToSkip;
	
	void Update()
	{
		if(readyToSkip && Input.anyKey)
		{
			skipped = true;
		}
	}
	
	
	private IEnumerator ShowRewardsCoroutine(bool playerWon)
	{
		yield return new WaitForSeconds(1f);
		
		readyToSkip = true;
		
		yield return new WaitForSeconds(1f);
		
		Vector3 pos = Vector3.zero;
		
		int rewardsShown = 0;
			
		for(int i =0; i < rewards.Count; i++)
		{
			
			
			if(rewards[i] != null)
			{
			GameObject rewardObject = CreateRewardObject(rewards[i]);
			
			// With more than six rewards, entries inside the index window set by rewardCount and
			// the list length alternate columns at x -1.25 and +1.25. The row only advances every
			// second entry, since Ceil(-rewardsShown*0.5) gives 0, 0, -1, -1. Other entries stack
			// in one column, capped at row 11.
			if(rewardCount > 6)
			{
				
				if(i < rewards.Count - 2 && i > rewards.Count - rewardCount -3)
				{
					pos =  -Vector3.up*((rewards.Count - rewardCount-Mathf.Ceil(-rewardsShown*0.5f)-1)*0.19f) -  Vector3.forward*0.01f*i + Vector3.right* (-1.25f + 2.5f *(rewardsShown %2));
					rewardsShown++;
				}else
				{
					pos =  -Vector3.up*(Mathf.Min(i,11)*0.19f) -  Vector3.forward*0.01f*i;
				}
						
			}else
			{
				// One row per list index, 0.19 apart, so null separators still leave a gap. The
				// 0.01 per-index depth offset keeps texts at distinct depths.
				pos =  -Vector3.up*((i+1)*0.19f) -  Vector3.forward*0.01f*i;
			}
			// Slides the text from its spawn point into its slot over 0.6 seconds.
			iTween.MoveTo(rewardObject,iTween.Hash("islocal",true,"position",pos,"time",0.6f));
			if(!skipped)
			yield return new WaitForSeconds(1f);
			else
				yield return null;
			}
			
		}
		
		
	}
	
	public int GetRewardGlory()
	{
		return rewardGlory;
	}
	
	private GameObject CreateRewardObject(string text)
	{
		
		GameObject g = Instantiate(rewardObjectPrefab);
		
		g.GetComponent<TextMesh>().text = text;
		
		g.transform.parent = titlePosition;
		// Starts ten units opposite the title's up direction, which is where the MoveTo tween
		// begins.
		g.transform.localPosition = -titlePosition.up*10f;
		g.transform.localRotation = Quaternion.identity;
		
		return g;
		
	}
}
