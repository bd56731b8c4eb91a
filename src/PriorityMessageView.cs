/*
 * Shows one PriorityMessage: its title and text, an optional image loaded from a web URL through
 * FileService or from Resources, an action button, and previous and next buttons placed by the
 * manager's index. Update polls the Resources load and closes the view on Escape. Closing and
 * using the action are reported through static delegates that the manager subscribes to.
 */
using UnityEngine;
using UnityEngine.UI;

public class PriorityMessageView : MonoBehaviour {

	/// <summary>
	/// Static, so these fire for any instance; the manager subscribes to them.
	/// </summary>
	public static System.Action<PriorityMessageView> Closed;
	public static System.Action<PriorityMessage> ActionConsumed;

	[SerializeField] private Text titleLabel;
	[SerializeField] private Text messageLabel;
	[SerializeField] private RawImage image;
	[SerializeField] private Button actionButton;
	[SerializeField] private Button nextButton;
	[SerializeField] private Button previousButton;
	ResourceRequest resourceRequest;

	PriorityMessage message;
	Coroutine imageLoadCoroutine;

	/// <summary>
	/// A null message closes the view instead of showing it.
	/// </summary>
	public void Init(PriorityMessage message) {
		if (message == null)
		{
			Close();
			return;
		}

		this.message = message;
		titleLabel.text = message.title;
		messageLabel.text = message.message;

		// Hiding the image and cancelling any pending load keeps the previous message's image, or
		// a late web callback, from appearing here.
		image.gameObject.SetActive(false);
		resourceRequest = null;

		if(imageLoadCoroutine != null) {
			FileService.Instance.StopLoading(imageLoadCoroutine);
			imageLoadCoroutine = null;
		}

		if(!string.IsNullOrEmpty(message.imageWebUrl)) {
			imageLoadCoroutine = FileService.Instance.LoadImage(message.imageWebUrl, x => {
				image.gameObject.SetActive(true);
				image.texture = x;
			}, e => {
				Debug.LogError("Failed to load image: " + e);
			});
		} else if (!string.IsNullOrEmpty(message.imageResourcePath)) {
			resourceRequest = Resources.LoadAsync<Texture>(message.imageResourcePath);
		}

		// The button hides only for no action, or for a single-use action already consumed.
		actionButton.gameObject.SetActive(message.actionType != PriorityMessage.ActionType.None
		                                  && !(message.isActionConsumed && message.actionIsSingleUse));
		actionButton.GetComponentInChildren<Text>(true).text = message.actionText;
		gameObject.SetActive(true);

		// The manager sets CurrentMessageIndex before calling Init, so these buttons match the
		// message being shown.
		int message_index = PriorityMessageManager.Instance.CurrentMessageIndex;
		previousButton.gameObject.SetActive(message_index > 0);

		nextButton.gameObject.SetActive(message_index < PriorityMessageManager.Instance.MessageCount - 1);

		// Impressions are logged only in Release builds.
		if(message.trackImpressions && GameVersion.versionType == GameVersion.VersionType.Release) {
			string type = "PriorityMessage Impression";
			var data = new System.Collections.Generic.Dictionary<string, string>();
			data.Add("messageId", message.id);
			data.Add("messageTitle", message.title);
			data.Add("isFirstView", (!message.isRead).ToString());
			GameStats.Log(type, data);
		}
	}

	void Update() {
		// If we are waiting for ResourceRequest and it's done loading
		if(resourceRequest != null && resourceRequest.isDone) {
			// Get the texture object from the asset object
			Texture texture = resourceRequest.asset as Texture;

			// If it is a valid texture, render it
			if (texture != null)
			{
				image.texture = texture;
				image.gameObject.SetActive(true);

				// Size the image
				RectTransform rect = image.GetComponent<RectTransform>();
				// Width is fixed at 100 and height follows the aspect ratio; a 512×256 texture
				// becomes 100×50. Web images skip this sizing.
				float scaling = (float)texture.height / texture.width;
				rect.sizeDelta = new Vector2(100f, 100f * scaling);
			}

			// Release request
			resourceRequest = null;
		}

		if(Input.GetKeyUp(KeyCode.Escape)) {
			Close();
		}
	}

	/// <summary>
	/// The view is deactivated and its web load stopped before Closed fires.
	/// </summary>
	public void Close() {
		gameObject.SetActive(false);
		if(imageLoadCoroutine != null) {
			FileService.Instance.StopLoading(imageLoadCoroutine);
			imageLoadCoroutine = null;
		}

		if(Closed != null) {
			Closed(this);
		}
	}

	public void Action() {


		switch(message.actionType) {
		case PriorityMessage.ActionType.Weblink:
			UnityEngine.Application.OpenURL(message.actionData);
			break;
		case PriorityMessage.ActionType.EpicPoints:
			int epic = 0;
			// Non-numeric data grants nothing, yet the action is still marked consumed below.
			if(int.TryParse(message.actionData, out epic)) {
				Player.AddEpic(epic);
				SoundManager.PlaySound(SoundManager.SoundEffect.GetEpic);
				OverlayMessageManager.ShowMessage(message.title, "€" + epic + " collected", null);
			}
			break;
		}

		if(message.actionIsSingleUse) {
			actionButton.gameObject.SetActive(false);
		}

		// Consumption is recorded for every action type, whether or not it succeeded.
		message.isActionConsumed = true;
		if(ActionConsumed != null) {
			ActionConsumed(message);
		}

		if(message.trackActionClicks && GameVersion.versionType == GameVersion.VersionType.Release) {
			string type = "PriorityMessage Click";
			var data = new System.Collections.Generic.Dictionary<string, string>();
			data.Add("messageId", message.id);
			data.Add("messageTitle", message.title);
			data.Add("actionData", message.actionData);
			data.Add("isFirstView", (!message.isRead).ToString());
			GameStats.Log(type, data);
		}

		// Advancing calls NextMessage, which closes the view when this was the last message.
		if(message.hideConsumed) {
			PriorityMessageManager.Instance.NextMessage();
		}
	}
}
