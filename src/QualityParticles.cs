/*
 * Sets a particle system's emission rate and start lifetime once at start. Each value is picked
 * from an array by the current quality level, and when the level runs past the end of the array,
 * the last entry is used.
 */
using UnityEngine;

public class QualityParticles : MonoBehaviour
{
	private void Start()
	{
		if (this.target == null)
		{
			this.target = base.GetComponent<ParticleSystem>();
		}
		if (this.target != null)
		{
			// With three rates and quality level 5, the index is min(2, 5) = 2.
			int qualityIndex = Mathf.Min(this.particleRates.Length - 1, QualitySettings.GetQualityLevel());
			if (this.particleRates.Length > 0)
			{
				ParticleSystem.EmissionModule emission = this.target.emission;
				ParticleSystem.MinMaxCurve rateOverTime = new ParticleSystem.MinMaxCurve(this.particleRates[qualityIndex]);
				emission.rateOverTime = rateOverTime;
			}
			qualityIndex = Mathf.Min(this.particleLifetimes.Length - 1, QualitySettings.GetQualityLevel());
			if (this.particleLifetimes.Length > 0)
			{
				ParticleSystem.MainModule main = this.target.main;
				main.startLifetime = this.particleLifetimes[qualityIndex];
			}
		}
	}

	public float[] particleRates;

	public float[] particleLifetimes;

	public ParticleSystem target;
}
