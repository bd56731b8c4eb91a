// Stands in for the PathologicalGames namespace (the PoolManager asset): src only imports it (AdventureEntryPoint).
namespace PathologicalGames {
	public static class PoolManagerNamespace { }
}
