/*
 * Plays the game's short sound effects. Each effect gets its own AudioSource on a hidden object
 * that survives scene loads, with the clip from Resources "Sounds/<effect name>", so different
 * effects can sound at once. isSoundsOn starts from PlayerPrefs "sounds_on" (on when unset); the
 * menus that switch it also save it there.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager {
	public enum SoundEffect {
		Click,
		ClickBig,
		Activate,
		Deactivate,
		Attack,
		BangLow,
		BangMedium,
		BangHard,
		Break,
		Wound,
		Step,
		Levelup,
		GetEpic,
		PayEpic,
		PayMoney,
	}

	private static bool soundsOnLoaded;
	private static bool soundsOn;
	private static GameObject host;
	private static readonly Dictionary<SoundEffect, AudioSource> sources = new Dictionary<SoundEffect, AudioSource>();

	public static bool isSoundsOn {
		get {
			if (!soundsOnLoaded) {
				soundsOn = PlayerPrefs.GetInt("sounds_on", 1) == 1;
				soundsOnLoaded = true;
			}
			return soundsOn;
		}
		set {
			soundsOn = value;
			soundsOnLoaded = true;
		}
	}

	public static void PlaySound(SoundEffect effect) {
		if (!isSoundsOn)
			return;

		if (host == null) {
			host = new GameObject("SoundManager");
			Object.DontDestroyOnLoad(host);
			sources.Clear();
		}

		AudioSource source;
		if (!sources.TryGetValue(effect, out source) || source == null) {
			source = host.AddComponent<AudioSource>();
			source.clip = Resources.Load<AudioClip>("Sounds/" + effect);
			sources[effect] = source;
		}

		if (source.clip != null)
			source.Play();
	}
}
