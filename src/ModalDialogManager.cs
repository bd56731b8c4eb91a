/*
 * Queues modal popups with up to three buttons and shows them one at a time on a canvas. ShowPopup
 * wraps the caller's parameterless actions in EventHandler adapters and enqueues a Popup under a
 * lock. Update takes the next Popup only while IsVisible is false, and RenderPopup fades the
 * canvas in and copies the Popup's texts and callbacks into the shared fields. A button click runs
 * the stored callback and then Close. Close either renders the next queued popup straight away,
 * keeping the dialog up, or hides the canvas and turns ScreenManager.RenderOnGUI back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ModalDialogManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake to whichever instance awoke last; there is no check for duplicates.
	/// </summary>
	public static ModalDialogManager Instance { get; private set; }

	[SerializeField] private Canvas canvas;
	[SerializeField] private CanvasGroup canvasGroup;
	[SerializeField] private Text titleLabel;
	[SerializeField] private Text messageLabel;
	[SerializeField] private Button primaryButton;
	[SerializeField] private Text primaryButtonText;
	[SerializeField] private Button secondaryButton;
	[SerializeField] private Text secondaryButtonText;
	[SerializeField] private Button tertiaryButton;
	[SerializeField] private Text tertiaryButtonText;
	[SerializeField] private RectTransform popupPanelRoot;
	/// <summary>
	/// Callbacks of the popup on screen; RenderPopup overwrites them and the button handlers read
	/// them.
	/// </summary>
	System.EventHandler primaryCallback;
	System.EventHandler secondaryCallback;
	System.EventHandler tertiaryCallback;

	/// <summary>
	/// True from the first RenderPopup until Close finds the queue empty, so it stays true across
	/// chained popups; IsPopupVisible reads canvas.enabled instead.
	/// </summary>
	public bool IsVisible { get; private set; }
	public bool IsPopupVisible { get { return canvas.enabled; } }

	void Awake() {
		Instance = this;

		// Registered once; the listeners call whichever callbacks are stored when the click
		// happens.
		primaryButton.onClick.AddListener(() => HandlePrimaryButtonClick());
		secondaryButton.onClick.AddListener(() => HandleSecondaryButtonClick());
		tertiaryButton.onClick.AddListener(() => HandleTertiaryButtonClick());
	}

	/// <summary>
	/// One queued popup request, copied into the shared fields when it is rendered.
	/// </summary>
	class Popup {
		public string title;
		public string message;
		public string primaryActionText;
		public System.EventHandler primaryActionCallback;
		public string secondaryActionText;
		public System.EventHandler secondaryActionCallback;
		public string tertiaryActionText;
		public System.EventHandler tertiaryActionCallback;

		public Popup(string title, string message, string primaryActionText, System.EventHandler primaryActionCallback, string secondaryActionText, System.EventHandler secondaryActionCallback, string tertiaryActionText, System.EventHandler tertiaryActionCallback){
			this.title = title;
			this.message = message;
			this.primaryActionText = primaryActionText;
			this.primaryActionCallback = primaryActionCallback;
			this.secondaryActionText = secondaryActionText;
			this.secondaryActionCallback = secondaryActionCallback;
			this.tertiaryActionText = tertiaryActionText;
			this.tertiaryActionCallback = tertiaryActionCallback;
		}
	}

	/// <summary>
	/// FIFO of pending popups; ShowPopup takes the lock to enqueue, while Update and Close dequeue.
	/// </summary>
	Queue<Popup> _queue = new Queue<Popup>();
	object _lock = new object();

	/// <summary>
	/// Shows a popup with a message and several optional actions.
	/// Note that if no buttons are added only the "primary" action button will be shown.
	/// </summary>
	/// <param name="title">Popup title text</param>
	/// <param name="message">Popup message text</param>
	/// <param name="primaryActionText">Primary action text (default: OK)</param>
	/// <param name="primaryActionCallback">Primary action callback</param>
	/// <param name="secondaryActionText">Optional secondary action text (this will add a secondary acction button)</param>
	/// <param name="secondaryActionCallback">Secondary action callback</param>
	/// <param name="tertiaryActionText">Optional tertiary action text (this will add a tertiary acction button)</param>
	/// <param name="tertiaryActionCallback">Tertiary action callback</param>
	public void ShowPopup(string title, string message, string primaryActionText = "OK", System.Action primaryActionCallback = null, string secondaryActionText = null, System.Action secondaryActionCallback = null, string tertiaryActionText = null, System.Action tertiaryActionCallback = null) {
		// A null action becomes a no-op handler, so the stored callbacks are never null; the
		// sender and args are ignored.
		System.EventHandler primaryActionAdapter = (o, e) => { if(primaryActionCallback != null) primaryActionCallback(); };
		System.EventHandler secondaryActionAdapter = (o, e) => { if(secondaryActionCallback != null) secondaryActionCallback(); };
		System.EventHandler tertiaryActionAdapter = (o, e) => { if(tertiaryActionCallback != null) tertiaryActionCallback(); };

		var popup = new Popup(title, message, primaryActionText, primaryActionAdapter, secondaryActionText, secondaryActionAdapter, tertiaryActionText, tertiaryActionAdapter);
		lock(_lock) {
			_queue.Enqueue(popup);
		}
	}

	void Update() {
		// A popup starts here only when nothing is showing; later ones wait and are chained by
		// Close.
		if(_queue != null && _queue.Count > 0 && !IsVisible) {
			RenderPopup(_queue.Dequeue());
		}
	}

	void RenderPopup(Popup popup) {

		if(GameVersion.ShouldDebug()) {
			Debug.Log("RenderPopup " + popup.title);
		}

		// The first popup enables the canvas and fades in from 0.05 alpha, while a chained popup
		// on an open dialog starts at 0.25; both tween to 1 over 0.3 s on LeanTween's estimated
		// real time rather than scaled game time.
		if(!IsVisible) {
			ScreenManager.RenderOnGUI = false;
			canvas.enabled = true;
			popupPanelRoot.gameObject.SetActive(true);
			canvasGroup.alpha = 0.05f;
		} else {
			canvasGroup.alpha = 0.25f;
		}
		LTDescr tween = LeanTween.alphaCanvas(canvasGroup, 1f, 0.3f);
		tween.setUseEstimatedTime(true);
		IsVisible = true;

		titleLabel.text = popup.title;
		messageLabel.text = popup.message;

		primaryButtonText.text = popup.primaryActionText;
		secondaryButtonText.text = popup.secondaryActionText;
		tertiaryButtonText.text = popup.tertiaryActionText;

		primaryCallback = popup.primaryActionCallback;
		secondaryCallback = popup.secondaryActionCallback;
		tertiaryCallback = popup.tertiaryActionCallback;

		// Only the secondary and tertiary buttons are toggled, so the primary button always shows;
		// for example ShowPopup("T", "M") shows just an OK button.
		secondaryButton.gameObject.SetActive(!string.IsNullOrEmpty(popup.secondaryActionText));
		tertiaryButton.gameObject.SetActive(!string.IsNullOrEmpty(popup.tertiaryActionText));
	}

	/// <summary>
	/// The callback runs before Close, so a popup it queues is shown immediately by Close.
	/// </summary>
	void HandlePrimaryButtonClick() {
		if(primaryCallback != null) {
			primaryCallback(this, null);
		}
		Close();
	}

	void HandleSecondaryButtonClick() {
		if(secondaryCallback != null) {
			secondaryCallback(this, null);
		}
		Close();
	}

	void HandleTertiaryButtonClick() {
		Debug.Log("HandleTertiaryButtonClick " + (tertiaryCallback != null));

		if(tertiaryCallback != null) {
			tertiaryCallback(this, null);
		}
		Close();
	}

	/// <summary>
	/// With popups pending, the canvas is never hidden between them, and RenderOnGUI stays false
	/// until the last one closes.
	/// </summary>
	void Close() {
		if(_queue.Count > 0) {
			RenderPopup(_queue.Dequeue());
		} else {
			IsVisible = false;
			popupPanelRoot.gameObject.SetActive(false);
			canvas.enabled = false;
			ScreenManager.RenderOnGUI = true;
		}
	}
}
