/*
 * Does the same for a TextMesh, caching the component and keeping the untranslated text as the
 * key.
 */
using UnityEngine;
using Localization;

[AddComponentMenu("GenericToolBox/Localized TextMesh")]
[RequireComponent(typeof (TextMesh))]
public class LocalizedTextMesh : MonoBehaviour
{
	string originalText;
	TextMesh textMesh;
	 
	void Start()
	{
		textMesh = GetComponent<TextMesh>();
		originalText = textMesh.text;
		textMesh.text = Text.Get(textMesh.text);
	}
	
	void OnEnable()
	{
		Text.OnLoadLanguage += OnLoadLanguage;
	}
	
	void OnDisable()
	{
		Text.OnLoadLanguage -= OnLoadLanguage;
	}
	
	void OnLoadLanguage()
	{
		// OnEnable subscribes before Start runs, so a reload can arrive before the component is
		// cached.
		if (!textMesh)
		{
			textMesh = GetComponent<TextMesh>();
		}
		
		textMesh.text = Text.Get(originalText);	
	}
}
