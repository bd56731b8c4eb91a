using UnityEngine;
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

	[Fact] // J124: a job runs its routine on the JobManager; the spawner reports the end once (S31).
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
	}
}
