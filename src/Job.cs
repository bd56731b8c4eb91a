/*
 * A coroutine run on the shared JobManager object, so it goes on when the object that made it is
 * disabled. JobComplete reports the end; its argument tells whether the job was stopped early
 * (never, as nothing stops a job).
 */
using System;
using System.Collections;

public class Job {
	public event Action<bool> JobComplete;

	IEnumerator routine;

	Job(IEnumerator routine) {
		this.routine = routine;
	}

	public static Job Make(IEnumerator routine) {
		return new Job(routine);
	}

	public void Start() {
		JobManager.Instance.StartCoroutine(Run());
	}

	IEnumerator Run() {
		yield return JobManager.Instance.StartCoroutine(routine);
		if (JobComplete != null)
			JobComplete(false);
	}
}
