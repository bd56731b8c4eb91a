// The scenes of the build, as the host registers them: the objects each scene holds and their serialized references.
using UnityEngine;

public static class Scenes {
	public static void RegisterAll() {
		EngineHost.RegisterScene("Splash", 0, Splash);
	}

	static void Splash() {
		new GameObject("Splash").AddComponent<SplashScreen>();
	}
}
