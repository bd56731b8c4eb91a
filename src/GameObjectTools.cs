/*
 * Finds the first component of a type depth-first: it checks the root, then each child's subtree
 * in child order, and returns null when nothing matches; because it walks transforms directly,
 * inactive children are searched too.
 */
using UnityEngine;

public static class GameObjectTools
{

	public static TType GetComponentInChildren<TType>(GameObject objRoot) where TType : Component
	{
		var retVal = objRoot.GetComponent<TType>();
		if (null == retVal)
		{
			var xform = objRoot.transform;
			var len = xform.childCount;
			for (int i = 0; i < len; i++)
			{
				retVal = GetComponentInChildren<TType>(xform.GetChild(i).gameObject);
				if (null != retVal)
					break;
			}
		}
		
		return retVal;
	}

}
