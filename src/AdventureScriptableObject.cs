/*
 * Stores a list of story screens as an asset; GetScreen scans them in order and returns null when
 * no id matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AdventureScriptableObject : ScriptableObject
{
	[SerializeField]
	public List<AdventureScreen> screens;

	public AdventureScreen GetScreen(int id)
	{
		for (int i = 0; i < screens.Count; i++)
		{
			if (screens[i].id == id)
			{
				return screens[i];
			}
		}
		return null;
	}
}
