/*
 * Clears the scene on request: KILLKILLKILL destroys every root GameObject except the one holding
 * this component, so children go with their roots, and logs the count in debug builds.
 */
using UnityEngine;

public class KillScene : MonoBehaviour
{
	public static KillScene Instance;
	
	void Awake()
    {
        Instance = this;
    }
	
	public void KILLKILLKILL()
	{
		var objs = FindObjectsOfType(typeof(GameObject));
		GameObject root;
		int destroyed = 0;
		for (int i = 0; i < objs.Length; i++)
		{
			root = objs[i] as GameObject;
			if (root && root.transform.parent == null && root != this.gameObject)
			{
				destroyed++;
				Destroy(objs[i]);
			}
		}
		if (Debug.isDebugBuild)
		Debug.Log("Killed " + destroyed + " objects from the scene");
   }
}
