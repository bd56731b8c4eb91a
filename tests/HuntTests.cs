using UnityEngine;
using System.Linq;
using Xunit;

public class HuntTests : HomeTest {
	[Fact] // J71: hunt tables and reward texts; a single reward shows the perk-scaled silver it pays (S38).
	public void HuntRewardsShowWhatTheyPay() {
		Hunt fishing = new HuntFactory().GetHunt(HuntId.Fishing);
		Assert.Equal("Fishing", fishing.title);
		Assert.Equal(7, fishing.rewards.Length);
		HuntRewardContainer salmon = fishing.rewards[5];
		Character.perks.Add("worldly");
		Assert.Equal("Salmon - $" + salmon.GetRewardMoney(), salmon.ToString());
		Assert.True(salmon.GetRewardMoney() > 10);
	}

	[Fact] // J124: a job runs its routine on the JobManager; the spawner reports the end once (S31); a second batch spawns its full amount.
	public void SpawnerJobStopsOnce() {
		GenericSpawner spawner = new GameObject("Spawner").AddComponent<GenericSpawner>();
		spawner.objectToSpawn = new GameObject("Fish");
		spawner.useObjectRecycler = false;
		spawner.spawnInterval = 0.1f;
		int stops = 0;
		spawner.OnStopSpawning += () => stops++;
		EngineHost.Step();
		spawner.SpawnAmount(2);
		EngineHost.Run(1f);
		Assert.Equal(2, spawner.spawnCount);
		Assert.Equal(1, stops);
		spawner.SpawnAmount(2);
		EngineHost.Run(1f);
		Assert.Equal(4, spawner.spawnCount);
		Assert.Equal(2, stops);
	}

	[Fact] // J68, J69, S39: a tap on the fishing spot opens the hunt menu; Hunt! pays a catch and removes the spot; OK closes it.
	public void FishingAtTheSpot() {
		PlayedTheFirstAdventure();
		LoadHome();
		EngineHost.Run(0.2f);
		Tap(GameObject.Find("FishingSpot"));
		HuntManager hunts = Object.FindObjectOfType<HuntManager>();
		Assert.True(hunts.isOpen);
		Assert.Equal("Fishing", hunts.titleText.text);
		Tap(hunts.huntButton.gameObject);
		Assert.Contains("HUNTED_FISHING", Career.memories);
		Assert.Equal(1, Career.GetHuntCount("Fishing"));
		Assert.True(EngineHost.RunUntil(() => hunts.state == HuntManager.HuntState.ShowRewards, 600));
		Assert.True(Career.money >= 5);
		EngineHost.Run(1.2f);
		Tap(hunts.okButton.gameObject);
		Assert.False(hunts.isOpen);
		Assert.Null(GameObject.Find("FishingSpot"));
		Assert.Equal(Gamestate.Play, Game.Instance.State);
		Tap(GameObject.Find("BearSpot"));
		Assert.True(hunts.availableTitle.gameObject.activeSelf);
	}

	[Fact] // J68, J70: the bear spot asks for glory and silver; epic points unlock it, and Hunt! shows its price.
	public void LockedBearHuntOpensForEpicPoints() {
		PlayedTheFirstAdventure();
		LoadHome();
		EngineHost.Run(0.2f);
		HuntingEntryPoint bear = GameObject.Find("BearSpot").GetComponent<HuntingEntryPoint>();
		Assert.False(bear.isActive);
		Assert.Equal("This hunt requires:\n 500 total Glory (You have 0)\n $20", bear.GetRequirementsText());
		Player.GetPlayerData().epicPoints = 7;
		Career.money = 25;
		Tap(bear.gameObject);
		Assert.Equal("Unlock now €5", bear.manager.unlockButton.GetComponentInChildren<TextMesh>().text);
		Tap(bear.manager.unlockButton.gameObject);
		Assert.Equal(2, Player.GetPlayerData().epicPoints);
		Assert.True(bear.isActive);
		Assert.Equal("Hunt! $20", bear.manager.huntButton.GetComponentInChildren<TextMesh>().text);
	}
}
