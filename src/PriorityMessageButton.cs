/*
 * Shows the priority-message button only when the manager holds messages, with a badge counting
 * unread ones, and opens the default message when pressed. The state is refreshed on enable,
 * whenever the message list changes, and whenever a message view closes.
 */
using UnityEngine;

public class PriorityMessageButton : MonoBehaviour
{
	[SerializeField]
	private GenericButton button;

	[SerializeField] 
	private TextMesh unreadLabel;

	[SerializeField] 
	private GameObject unreadLabelBackground;
	
	private void Start()
	{
		// The press handler is attached once in Start, unlike the manager events, which follow
		// enable and disable.
		button.OnButtonPress += Button_OnButtonPress;
	}

	private void OnEnable()
	{
		UpdateState();
		PriorityMessageManager.MessagesChanged += PriorityMessageManager_MessagesChanged;
		PriorityMessageView.Closed += PriorityMessageView_Closed;
	}

	private void OnDisable()
	{
		PriorityMessageManager.MessagesChanged -= PriorityMessageManager_MessagesChanged;
		PriorityMessageView.Closed -= PriorityMessageView_Closed;
	}

	private void PriorityMessageManager_MessagesChanged(System.Collections.Generic.List<PriorityMessage> messages)
	{
		UpdateState();
	}

	private void PriorityMessageView_Closed(PriorityMessageView view)
	{
		UpdateState();
	}

	private void UpdateState()
	{
		if (PriorityMessageManager.Instance != null &&
			PriorityMessageManager.Instance.MessageCount > 0)
		{
			button.gameObject.SetActive(true);

			// With no unread messages the badge and its background are hidden, while the button
			// itself stays visible.
			var unreadCount = PriorityMessageManager.Instance.UnreadMessageCount;
			if (unreadCount > 0)
			{
				unreadLabel.gameObject.SetActive(true);
				unreadLabelBackground.SetActive(true);
				unreadLabel.text = unreadCount.ToString();
			}
			else
			{
				unreadLabel.gameObject.SetActive(false);
				unreadLabelBackground.SetActive(false);
			}
		}
		else
		{
			button.gameObject.SetActive(false);
		}
	}

	private void Button_OnButtonPress(GenericButton sender)
	{
        PriorityMessageManager.Instance.ShowDefaultMessage();
	}
}
