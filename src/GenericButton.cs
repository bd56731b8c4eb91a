/*
 * Turns custom mouse and touch callbacks into a click sound and C# events: a completed press
 * raises OnButtonPress, then OnButtonSendMessage when message is not the empty string, while
 * press-down and release raise OnButtonDown and OnButtonUp.
 */
using UnityEngine;

public class GenericButton : MonoBehaviour
{
	public delegate void ButtonPressHandler( GenericButton sender );
	public delegate void SendMessageHandler(GenericButton sender, string message);

	
	public event SendMessageHandler OnButtonSendMessage;
	public event ButtonPressHandler OnButtonPress;
	public event ButtonPressHandler OnButtonDown;
	public event ButtonPressHandler OnButtonUp;

	public string message;
	public bool sound = true;

	/// <summary>
	/// Each step checks enabled on its own, so a disabled button neither clicks nor notifies
	/// anyone.
	/// </summary>
	protected virtual void OnMouseUpAsButtonCustom()
	{
		if (enabled && sound)
		{
			SoundManager.PlaySound(SoundManager.SoundEffect.Click);
		}

		if (enabled && OnButtonPress != null)
		{
			OnButtonPress(this);
		} 

		if (enabled && OnButtonSendMessage != null && message != string.Empty)
		{
			OnButtonSendMessage(this, message);
		}
	}
	
	private void OnMouseDownCustom()
	{
		if (enabled && OnButtonDown != null)
		{
			OnButtonDown(this);
		}
	}
	
	private void OnMouseUpCustom()  
	{
		if (enabled && sound)
		{
			SoundManager.PlaySound(SoundManager.SoundEffect.Click);
		}

		if (enabled && OnButtonUp != null)
		{
			OnButtonUp(this);
		}
	}
}
