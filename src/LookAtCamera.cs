/*
 * Each frame turns the object's forward axis directly away from the main camera, when there is
 * one.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{

	void Update()
	{
		if (Camera.main != null)
			transform.LookAt(transform.position - (Camera.main.transform.position - transform.position));
	}
}
