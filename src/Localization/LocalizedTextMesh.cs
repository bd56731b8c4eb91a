using UnityEngine;
namespace Localization
{
	/// <summary>
	/// Localized text mesh.
	/// </summary>
	[AddComponentMenu("GenericToolBox/Localized TextMesh"), RequireComponent(typeof(TextMesh))]
	public class LocalizedTextMesh : MonoBehaviour
	{
		/// <summary>
		/// The original text.
		/// </summary>
		private string originalText;
		
		/// <summary>
		/// The text mesh.
		/// </summary>
		private TextMesh textMesh;
		
		/// <summary>
		/// Use this for initialization.
		/// </summary>
		private void Start()
		{
			textMesh = GetComponent<TextMesh>();
			
			originalText = textMesh.text;// Store original text
			
			textMesh.text = Text.Get(textMesh.text);// Set localized text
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
			if(!textMesh) textMesh = GetComponent<TextMesh>();
			
			textMesh.text = Text.Get(originalText);// Set localized text
		}
	}
}
