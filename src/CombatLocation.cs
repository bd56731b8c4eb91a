/*
 * Marks a combat arena in the scene. Each enabled instance adds itself to the static Locations
 * list and removes itself on disable. It carries its tag, both player spawn transforms and
 * optional camera settings, and EnableLocationDetails switches on its details object plus that
 * object's direct children.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatLocation : MonoBehaviour
{
	public static List<CombatLocation> Locations = new List<CombatLocation>();

	public Adventure.Tag id;

	public Transform playerOnePos;

	public Transform playerTwoPos;

	public bool overrideCameraSettings;

	public Vector3 cameraBaseDistance = new Vector3(0f, 3f, 4f);

	public GameObject details;

	public float cameraFocusHeight = 1f;

	public float cameraIntroSpeed = 2f;

	private void OnEnable()
	{
		Locations.Add(this);
	}

	private void OnDisable()
	{
		Locations.Remove(this);
	}

	public void EnableLocationDetails()
	{
		if (details != null)
		{
			details.SetActive(true);
			Transform transform = details.transform;
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(true);
			}
		}
	}
}
