/*
 * Asset wrapper that holds one serialized adventure entry point.
 */
using UnityEngine;

public class AdventureEntrypointScriptableObject : ScriptableObject
{
	[SerializeField]
	public AdventureEntryPoint entrypoint;
}
