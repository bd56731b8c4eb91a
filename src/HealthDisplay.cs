/*
 * Draws a row of heart objects for one warrior, with a full mesh for each remaining heart and an
 * empty mesh for each wound. Init runs when Warrior.OnWarriorInit fires for the assigned warrior.
 * The first time, it subscribes to OnWound and spawns the hearts. Later calls respawn only if the
 * maximum heart count has changed. Each wound calls SetHearts, which swaps meshes on the existing
 * hearts. OnEnable subscribes to wounds again only after that first Init, because Init makes the
 * first subscription itself.
 */
using System.Collections;
using UnityEngine;

public class HealthDisplay : MonoBehaviour
{
	public GameObject heartPrefab;
	public Mesh fullMesh;
	public Mesh emptyMesh;
	public Warrior warrior;

	public int heartCount;

	private MeshFilter[] heartFilters;

	private bool hasInitializedOnce;

	public int direction = 1;

	public float xDiff = 0.02f;

	void OnEnable()
	{
		Warrior.OnWarriorInit += Init;

		if (hasInitializedOnce && warrior)
		{
			warrior.OnWound += TakeWound;
		}
	}

	void OnDisable ()
	{
		if (warrior)
		{
			warrior.OnWound -= TakeWound;
		}

		Warrior.OnWarriorInit -= Init;
	}

	void TakeWound ()
	{
		SetHearts();
	}

	public void Init (Warrior initializingWarrior)
	{
		// Init events for other warriors are ignored, and nothing happens if no warrior is
		// assigned.
		if (warrior == null || initializingWarrior != warrior) { return; }

		// Worked example: a Health perk strength of 2.4 rounds to 2, giving 3 hearts; with 1
		// wound, hearts 0 and 1 are full and heart 2 is empty.
		int maxHearts = 1 + Mathf.RoundToInt(Perk.GetMaximumEffectStrength(Perk.EffectType.Health, warrior.characterData));
		int currentHearts = maxHearts - warrior.characterData.wounds;

		if(!hasInitializedOnce)
		{
			//listen for wounds
			warrior.OnWound += TakeWound;	

			// Spawn all Hearts
			if(heartFilters == null || heartFilters.Length != maxHearts)
			{
				heartFilters = new MeshFilter[maxHearts];
			}
			
			Vector3 startPos = this.transform.position;

			int mult = direction;

			// With direction 0 the row is centred: for 3 hearts and xDiff 0.02, the start moves
			// back 0.04, and each heart then steps forward first, landing at -0.02, 0 and +0.02.
			if (direction == 0) 
			{
				mult = 1;
				startPos = startPos - (this.transform.right * xDiff * (maxHearts + 1) * 0.5f);
			}

			for(int i = 0; i < maxHearts; i++)
			{
				startPos = startPos + (this.transform.right * mult * xDiff);

				heartFilters[i] = Instantiate(heartPrefab, startPos, this.transform.rotation).GetComponent<MeshFilter>();
				heartFilters[i].transform.parent = this.transform;

				if(currentHearts > i)
				{
					heartFilters[i].mesh = fullMesh;
				}
				else
				{
					heartFilters[i].mesh = emptyMesh;
				}
			}
		}
		else if(maxHearts != heartFilters.Length)
		{
			// The old hearts are destroyed before the array is replaced, so a changed maximum does
			// not leave extra hearts in the scene.
			for (int i = 0; i < heartFilters.Length; i ++)
			{
				Destroy(heartFilters[i].gameObject);
			}

			// Spawn all Hearts
			if(heartFilters == null || heartFilters.Length != maxHearts)
			{
				heartFilters = new MeshFilter[maxHearts];
			}
			
			Vector3 startPos = this.transform.position;
			
			int mult = direction;
			
			if (direction == 0) 
			{
				mult = 1;
				startPos = startPos - (this.transform.right * xDiff * (maxHearts + 1) * 0.5f);
			}
			
			for(int i = 0; i < maxHearts; i++)
			{
                startPos = startPos + (this.transform.right * mult * xDiff);

                heartFilters[i] = Instantiate(heartPrefab, startPos, this.transform.rotation).GetComponent<MeshFilter>();
				heartFilters[i].transform.parent = this.transform;
				
				if(currentHearts > i)
				{
					heartFilters[i].mesh = fullMesh;
				}
				else
				{
					heartFilters[i].mesh = emptyMesh;
				}
			}
		}
	
		heartCount = heartFilters.Length;
		hasInitializedOnce = true;
	}

	public void SetHearts()
	{
		if (warrior == null || warrior.characterData == null) { return; }

		int maxHearts = 1 + Mathf.RoundToInt(Perk.GetMaximumEffectStrength(Perk.EffectType.Health, warrior.characterData));
		int currentHearts = maxHearts - warrior.characterData.wounds;

		// The loop is bounded by the array length as well as the computed maximum, so it never
		// indexes past the hearts that exist.
		for(int i = 0; i < maxHearts && i < heartFilters.Length; i++)
		{
			// Destroyed or meshless entries are skipped rather than given a mesh.
			if (heartFilters == null || !heartFilters[i] || heartFilters[i].mesh == null) { continue; }

			// If wounds exceed the maximum, currentHearts goes negative and every heart is set
			// empty.
			if (currentHearts <= i)
			{
				heartFilters[i].mesh = emptyMesh;
			}
			else if (currentHearts > i)
			{
				heartFilters[i].mesh = fullMesh;
			}
		}
	}

	IEnumerator PulsateToEmpty(Renderer heart)
	{
		// The renderer is hidden on even steps and shown on odd ones: eight half-second steps,
		// about four seconds in all, ending visible.
		for(int i = 0; i < 8; i++)
		{
			if(i%2 == 0)
			{
				heart.enabled = false;
			}
			else
			{
				heart.enabled = true;
			}

			yield return new WaitForSeconds(0.5f);
		}

		heart.enabled = true;
	}
}
