/*
 * Loads translations from .po text assets under Resources/Languages into one shared map and looks
 * strings up by their source text. LoadLanguage clears the map before loading, AddLanguageFile
 * merges another file on top, and both raise OnLoadLanguage so listeners can refresh.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Localization {
public static class Text {
	/// <summary>
	/// Private backing delegate, so only this class can raise the event.
	/// </summary>
	private static System.Action _OnLoadLanguage;
	public static event System.Action OnLoadLanguage {
		add {
			_OnLoadLanguage = (System.Action)System.Delegate.Combine(_OnLoadLanguage, value);
		}
		remove {
			_OnLoadLanguage = (System.Action)System.Delegate.Remove(_OnLoadLanguage, value);
		}
	}

	private static Dictionary<string, string> textTable;
	public static string LanguageFile { get; private set; }
	
	public static bool LoadLanguage(string filename) {
		// Cleared first, so a failed load leaves no table and Get returns keys unchanged.
		textTable = null;
		
		if(filename == null){
			Debug.Log("[TextManager] loading default language.");
			LanguageFile = string.Empty;
			if(_OnLoadLanguage != null)
				_OnLoadLanguage();
			return true;
		}
		
		return AddLanguageFile(filename);
	}
	
	public static bool AddLanguageFile(string filename){
		if(filename == null || filename == string.Empty)
			return false;
		
		string path = "Languages/" + filename + ".po";
		TextAsset file = (TextAsset)Resources.Load(path, typeof(TextAsset));
		if (file == null) {
			Debug.LogError("[TextManager] " + path + " file not found.");
			return false;
		}
		
		Debug.Log("[TextManager] loading: "+path);
		
		if(textTable == null)
			textTable = new Dictionary<string, string>();
		
		// After normalizing line ends, a line like msgid "Hello" (length 13) gives Substring(7,
		// 5), which is Hello.
		string[] poLines = file.text.Replace("\r\n", "\n").Split('\n');
		
		string msgid = null;
		string msgstr = null;
		
		foreach(string line in poLines){
			if (line.StartsWith("msgid \"")){
				msgid = line.Substring(7, line.Length - 8);
			}else if (line.StartsWith("msgstr \"")){
				msgstr = line.Substring(8, line.Length - 9);
			}else if (msgid != null && msgstr != null){
				if (textTable.ContainsKey(msgid))
					Debug.LogWarning("Key " + msgid + " already defined, overwriting.");
				Debug.Log(msgid+" "+msgstr);
				textTable[msgid] = msgstr;
				msgstr = null;
				msgid = null;
			}
		}
		LanguageFile = filename;
		if(_OnLoadLanguage != null)
			_OnLoadLanguage();

		return true;
	}

	public static string Get(string key){
		if(textTable != null && textTable.ContainsKey(key)){
			return textTable[key];
		}
		// Missing keys are logged only while a table is loaded.
		if(textTable != null)
			Debug.Log(key);//When there is a translation file loaded, then show the missing key
		return key;
	}
}
}
