using UnityEngine;

/// <summary>
/// Simple marker to use for leaving information in your inspector.
/// This component is removed outside the editor.
/// </summary>
[AddComponentMenu("GenericToolBox/Note")]
public class Note : MonoBehaviour {
	/// <summary>The text stored in this object.</summary>
	public string text = "Type your note here";

	/// <summary>Deletes the component at runtime outside the editor.</summary>
	private void Awake()
	{
		if(!Application.isEditor) Destroy(this);
	}
}
