using UnityEngine;
using SelsavexAPI = SwordAndGlory.Server.API;
using System.Collections;
using System.Collections.Generic;

public class ServerMessage : MonoBehaviour 
{
	public struct Message
	{
		public string text;
		public string action;
	}

	public Renderer background;

	public TextMesh textObject;
	public Message[] messages = new Message[0];

	public GenericButton nextButton;
	public GenericButton previousButton;
	public GenericButton actionButton;

	int index;
	
	void Start()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		StartCoroutine(GetMessage());
	}

	void OnEnable()
	{
		nextButton.OnButtonPress += OnButtonPress;
		previousButton.OnButtonPress += OnButtonPress;
		actionButton.OnButtonPress += OnButtonPress;
	}

	void OnDisable()
	{
		nextButton.OnButtonPress -= OnButtonPress;
		previousButton.OnButtonPress -= OnButtonPress;
		actionButton.OnButtonPress -= OnButtonPress;
	}

	void OnButtonPress(GenericButton button)
	{
		if ( button == nextButton )
		{
			Next();
		}
		else if ( button == previousButton )
		{
			Previous();
		}
		else if ( button == actionButton )
		{
			DoAction();
		}
	}
	
	IEnumerator GetMessage()
	{		
		string platform = "undefined";

		#if UNITY_ANDROID
		platform = "android";
		#endif

		#if UNITY_IOS
		platform = "ios";
		#endif

		WWWForm form = new WWWForm();
		Dictionary<string,string> headers = form.headers;
		headers["x-api-key"] = "YOUR_API_KEY";
		headers["X-HTTP-Method-Override"] = "GET";
		headers["content-type"] = "application/json";
		
		WWW www = new WWW(SelsavexAPI.GetSwordAndGloryUrl("messages")+"?getaction=1&platform=" + platform,null ,headers);
		
		yield return www;
		
		if ( www.error != null )
		{
			if ( Debug.isDebugBuild ) Debug.LogError("Message error:"+www.error);
			background.enabled = false;
			textObject.text = string.Empty;
			yield break;
		}
		
		if ( www.text.Length >= 8 && www.text.Substring(0, 8).ToUpper() == "MESSAGE:" )
		{
			background.enabled = true;
			if ( Debug.isDebugBuild ) Debug.Log(www.text);
			messages = ParseMessages(www.text.Substring(8));

			nextButton.gameObject.SetActive(messages.Length > 1);
			previousButton.gameObject.SetActive(false);

        }
		else
		{
			if ( Debug.isDebugBuild ) Debug.LogError("Message contained no message.\n"+www.text);
			background.enabled = false;
			textObject.text = string.Empty;
			messages = new Message[0];
			nextButton.gameObject.SetActive(false);
			previousButton.gameObject.SetActive(false);
		}

		index = 0;

		if ( messages.Length > 0 )
		{
			textObject.text = messages[0].text;
		}
	}

	void Next()
	{
		if ( index + 1 < messages.Length )
		{
			++index;
		}

		if ( index < 0 || index >= messages.Length )
			return;
		
		textObject.text = messages[index].text;
		if ( index >= messages.Length - 1 )
		{
			nextButton.gameObject.SetActive(false);
		}
		if ( messages.Length > 1 )
		{
			previousButton.gameObject.SetActive(true);
		}
	}

	void Previous()
	{
		if ( index > 0 )
		{
			--index;
		}

		if ( index < 0 || index >= messages.Length )
			return;
		
		if ( messages[index].text != null )
		{
			textObject.text = messages[index].text;
		}
		else
		{
			textObject.text = string.Empty;
		}
		
		if ( index == 0 )
		{
			previousButton.gameObject.SetActive(false);
		}
		if ( messages.Length > 1 )
		{
			nextButton.gameObject.SetActive(true);
		}
	}

	void DoAction()
	{
		if ( index < 0 || index >= messages.Length )
			return;

        string alink = messages[index].action;
		if ( Debug.isDebugBuild ) Debug.Log("Do action: " + alink);
        if (!string.IsNullOrEmpty(alink) && alink.Trim().Length>0 && Application.internetReachability!=NetworkReachability.NotReachable)
		{
			string type = "weblink";
			Dictionary<string, string> parameters = new Dictionary<string,string>();
			parameters.Add("url",alink);
			GameStats.Log(type, parameters);
            Application.OpenURL(alink);
		}
	}

	Message[] ParseMessages(string raw)
	{
		string[] rawArray = raw.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);

		Message[] result = new Message[rawArray.Length];

		for ( int i = 0; i < rawArray.Length; ++i )
		{
			string[] split = rawArray[i].Split(new char[] { '^' }, 2);
			string msg = split[0];
			string act = split.Length > 1 ? split[1] : null;

			result[i] = new Message() { text = msg, action = act };
		}

		return result;
	}
}
