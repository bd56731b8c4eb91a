/*
 * The game's singleton: the current Gamestate and the global pause, each announced by an event
 * when it changes.
 */
using System;
using UnityEngine;

public class Game : MonoBehaviour {
	public static Game Instance { get; private set; }

	public static event Action<bool> OnPauseGame;
	public static event Action<Gamestate> OnStateChange;

	static bool isPaused;
	Gamestate state;

	public static bool IsPaused {
		get { return isPaused; }
		set {
			if (isPaused == value)
				return;
			isPaused = value;
			if (OnPauseGame != null)
				OnPauseGame(value);
		}
	}

	public Gamestate State {
		get { return state; }
		set {
			if (state == value)
				return;
			state = value;
			if (OnStateChange != null)
				OnStateChange(value);
		}
	}

	void Awake() {
		Instance = this;
	}

	public void SetPause(bool pause) {
		IsPaused = pause;
	}
}
