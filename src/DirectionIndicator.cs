/*
 * Flies this object toward the target set by MoveTo, restarting particles if stopped; within one
 * unit it clears the target and stops them.
 */
using UnityEngine;

public class DirectionIndicator : MonoBehaviour 
{
	public ParticleSystem particles;
	public Transform target;
	
	
	public float speed = 5f;
	
	void Update () 
	{
		if(target != null)
		{
			if(Vector3.Distance(transform.position, target.position) > 1f)
			{
				if(!particles.isPlaying)
				{
					particles.Play();
					particles.Emit(50);
				}

		        transform.LookAt(target);
		    	transform.Translate(Vector3.forward * speed * Time.deltaTime);
				
			}
			else
			{
				// With no target, Update skips everything until MoveTo supplies another.
				target = null;
				particles.Stop();
			}
		}
	}
	
	public void MoveTo(Vector3 startPos, Transform target)
	{
		transform.position = startPos;
		this.target = target;
	}
}
