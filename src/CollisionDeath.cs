/*
 * Acts as a trigger volume that kills what enters it while both combat warriors are alive. It
 * reports the death to Combat with message and sends "Die" to the entered object. For "cliff",
 * either warrior falling also reports an achievement.
 */
using UnityEngine;

public class CollisionDeath : MonoBehaviour
{
	public string message = "cliff";
	
	private void OnTriggerEnter(Collider col)
	{
		if(col == null) return;
		
		// override collisions for combat
		if(Combat.Instance == null) return;
		if(Combat.Instance.warriorOne == null) return;
		if(Combat.Instance.warriorTwo == null) return;
		
		// Once either warrior is dead, later entries are ignored.
		if((! Combat.Instance.warriorOne.IsAlive) || (! Combat.Instance.warriorTwo.IsAlive)) return;
		
		// A collider with a rigidbody is resolved to the rigidbody's object, so a hit on a
		// warrior's child collider still matches the warrior's gameObject.
		if(col.attachedRigidbody)
        {
			if(Debug.isDebugBuild)
				Debug.Log("Death collision with " + col.attachedRigidbody.gameObject.name);

			if(message == "cliff")
			{
				if(Combat.Instance.warriorOne && 
					col.attachedRigidbody.gameObject == Combat.Instance.warriorOne.gameObject)
				{
					SocialManager.ReportAchievement(SocialManager.Achievement.LearnToFly, 100d);
				}
				else if(Combat.Instance.warriorTwo && 
					col.attachedRigidbody.gameObject == Combat.Instance.warriorTwo.gameObject)
				{
					SocialManager.ReportAchievement(SocialManager.Achievement.SmoteHisRuin, 100d);
				}
			}

			Combat.Instance.RegisterCollisionDeath(col.attachedRigidbody.gameObject, message);

			// DontRequireReceiver means objects without a Die method raise no error.
			col.attachedRigidbody.SendMessage("Die", message, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Combat.Instance.RegisterCollisionDeath(col.gameObject, message);

			if(Debug.isDebugBuild)
				Debug.Log("Death collision with " + col.gameObject.name);

			col.SendMessage("Die", message, SendMessageOptions.DontRequireReceiver);
		}
	}
}
