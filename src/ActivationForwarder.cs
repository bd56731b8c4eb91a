/*
 * Sends OnPlayerActivate on to the assigned target, or to the parent when no target is set; with
 * neither, the message is dropped.
 */
using UnityEngine;


public class ActivationForwarder : MonoBehaviour
{
	
	public GameObject target;
	
	
	private void OnPlayerActivate()
	{
		if(target == null && transform.parent != null)
		{
			transform.parent.SendMessage("OnPlayerActivate", SendMessageOptions.DontRequireReceiver);
		}
		else if(target != null)
		{
			target.SendMessage("OnPlayerActivate", SendMessageOptions.DontRequireReceiver);
		}
	}	
}
