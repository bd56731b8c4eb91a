/*
 * The world's regions: which one is current, the scene each one loads (named after its RegionId),
 * and where the adventure entry points of a region start in the global giver numbering.
 */
using System.Collections.Generic;

public static class Region {
	public static RegionId current { get; set; }

	public static readonly Dictionary<RegionId, int> entrypointOffsets = new Dictionary<RegionId, int>() {
		{ RegionId.Home, 0 },
	};

	/// <summary>
	/// The region whose entry point slots hold the given giver: the one with the highest offset
	/// not above it.
	/// </summary>
	public static RegionId GetEntrypointRegion(int giverId) {
		RegionId region = RegionId.Home;
		foreach (KeyValuePair<RegionId, int> entry in entrypointOffsets) {
			if (entry.Value <= giverId && entry.Value >= entrypointOffsets[region])
				region = entry.Key;
		}
		return region;
	}

	public static string GetRegionName(RegionId region) {
		return region.ToString();
	}

	/// <summary>
	/// Makes the region current in the game and the career, shows the loading screen and loads the
	/// region's scene.
	/// </summary>
	public static void LoadRegion(RegionId region) {
		current = region;
		if (Player.GetCareerData() != null)
			Player.GetCareerData().lastRegion = region;
		LoadingScreen.SetLoading(true);
		UnityEngine.SceneManagement.SceneManager.LoadScene(region.ToString());
	}
}
