/*
 * Gives a component an OnPlayerActivate method with an empty body.
 */
using UnityEngine;

public class MainBuildingHelper : MonoBehaviour
{
	void OnPlayerActivate()
	{

	}
}
