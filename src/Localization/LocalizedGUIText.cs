using UnityEngine;
namespace Localization
{
	/// <summary>
	/// Localized GUIText.
	/// </summary>
	[RequireComponent(typeof(GUIText)), AddComponentMenu("GenericToolBox/Localized GUIText")]
	public class LocalizedGUIText : MonoBehaviour
	{
		/// <summary>
		/// The original text.
		/// </summary>
		private string originalText;
		
		/// <summary>
		/// Use this for initialization.
		/// </summary>
		private void Start()
		{
			originalText = GetComponent<GUIText>().text;// Store original text
			GetComponent<GUIText>().text = Text.Get(originalText);// Set localized text
		}
		
		/// <summary>
		/// Raises the enable event.
		/// </summary>
		private void OnEnable()
		{
			Text.OnLoadLanguage += OnLoadLanguage;
		}
		
		/// <summary>
		/// Raises the disable event.
		/// </summary>
		private void OnDisable()
		{
			Text.OnLoadLanguage -= OnLoadLanguage;
		}
		
		/// <summary>
		/// Raises the load language event.
		/// </summary>
		private void OnLoadLanguage()
		{
			GetComponent<GUIText>().text = Text.Get(originalText);// Set localized text
		}
	}
}
