/*
 * Moves a chosen object, or this one when none is set, to a target's position plus an offset:
 * eased over half a second in MoveTo, instantly in Jump.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MoveCameraFrontButton : MonoBehaviour {
	public GameObject moveObject;
	public Transform target;
	public bool inverted;
	public Vector3 offset = new Vector3(0, 0, -10);

	protected virtual void OnMouseUpAsButtonCustom()
	{

		SoundManager.PlaySound(SoundManager.SoundEffect.Click); 
		MoveTo (target);
		
	}
	
	public void MoveTo (Transform targetPos) {
		if(moveObject == null)
		{
			moveObject = gameObject;
		}

		if (targetPos) 
		{
			// Cancelling first stops an earlier move tween from fighting the new one.
			LeanTween.cancel (moveObject);
			LTDescr moveDown = LeanTween.move (moveObject, targetPos.position + offset, 0.5f);
			moveDown.setEase (LeanTweenType.easeOutQuint);
		}
		
	}

	public void Jump () {
		if (moveObject == null) 
		{
			moveObject = gameObject;
		}

		moveObject.transform.position = target.position + offset;
	}
	
}
