/*
 * At Start, if the player has the named memory, this either destroys the object or spawns prefab
 * as a child at its pose. An empty memory does nothing.
 */
using UnityEngine;

public class SpawnIfMemory : MonoBehaviour 
{
	public bool despawn;
	public GameObject prefab;
	public string memory = string.Empty;

	void Start()
	{
		if ( memory != string.Empty && Player.HasMemory(memory) )
		{
			if ( despawn ) 
			{
				Destroy(gameObject);
			}
			else if ( prefab != null )
			{
                if (Debug.isDebugBuild) Debug.Log("SpawnIfMemory: " + memory + " " + prefab.name);
                GameObject spawned = Instantiate(prefab, transform.position, transform.rotation);
				spawned.transform.parent = transform;
			}
		}
	}
}
