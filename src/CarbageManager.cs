/*
 * Checks for every thirtieth frame in Update, but takes no action.
 */
using UnityEngine;

public class CarbageManager : MonoBehaviour
{

	private void Update()
	{
		if (Time.frameCount % 30 == 0) {
		}
	}
}
