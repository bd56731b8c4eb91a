/*
 * Translates a GUIText at Start and again on every language load, always from the untranslated
 * text captured first; it listens only while enabled.
 */
using UnityEngine;
using Localization;

[RequireComponent(typeof (GUIText))]
[AddComponentMenu("GenericToolBox/Localized GUIText")]
public class LocalizedGUIText : MonoBehaviour
{
	string originalText;
	 
	void Start()
	{
		originalText = GetComponent<GUIText>().text;		
		GetComponent<GUIText>().text = Text.Get(originalText);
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
		GetComponent<GUIText>().text = Text.Get(originalText);
	}
}
