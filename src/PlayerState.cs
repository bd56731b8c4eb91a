// Names of player states that callers compare with PlayerData.playerState.
public static class PlayerState {
	public const PlayerData.State Dead = PlayerData.State.DeathScreen;
}
