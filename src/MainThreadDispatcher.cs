/*
 * Runs actions handed over from other threads (for example cloud-sync callbacks) on the main
 * thread. ExecuteActionOnMainThread only queues the action; a hidden runner object that survives
 * scene loads runs the queue in its Update, in the order the actions were queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MainThreadDispatcher {
	private static readonly Queue<Action> queue = new Queue<Action>();
	private static Runner runner;

	public static void ExecuteActionOnMainThread(Action action) {
		if (action == null)
			return;

		lock (queue) {
			queue.Enqueue(action);
		}

		if (runner == null) {
			GameObject host = new GameObject("MainThreadDispatcher");
			UnityEngine.Object.DontDestroyOnLoad(host);
			runner = host.AddComponent<Runner>();
		}
	}

	private static void RunQueued() {
		while (true) {
			Action action;
			lock (queue) {
				if (queue.Count == 0)
					return;
				action = queue.Dequeue();
			}

			try {
				action();
			}
			catch (Exception e) {
				Debug.LogException(e);
			}
		}
	}

	private class Runner : MonoBehaviour {
		void Update() {
			RunQueued();
		}
	}
}
