/*
 * Fetches prioritised messages from a server, filters and sorts them, and shows them one at a time
 * through a PriorityMessageView on a canvas. Read and consumed-action ids are loaded from the
 * local save (InitSyncV2) or from comma-separated stored strings (InitSyncV1), and they are
 * updated as messages are viewed or actions used. A load starts on the home-load event, subject to
 * a cooldown, or when the identity changes; a finished load replaces the list, raises
 * MessagesChanged and may open an unread Important message. The view's static Closed and
 * ActionConsumed callbacks feed back here to hide the canvas and record consumption.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using SelsavexAPI = SwordAndGlory.Server.API;

/// <summary>
/// Manages the priority messages which are displayed on top of the screen.
/// </summary>
public class PriorityMessageManager : MonoBehaviour {
	/// <summary>
	/// Raised after each successful server load with the new filtered, sorted list.
	/// </summary>
	public static event System.Action<List<PriorityMessage>> MessagesChanged;
	/// <summary>
	/// Awake keeps the first instance and destroys the game objects of later ones.
	/// </summary>
	public static PriorityMessageManager Instance { get; set; }

	[SerializeField] private PriorityMessageView view;

	/// <summary>
	/// These keys are used only by InitSyncV1 and MigrateSaveManager, whose values are
	/// comma-separated id strings.
	/// </summary>
	private const string readMessagesKey = "readPriorityMessages";
	private const string consumedActionsKey = "consumedActions";

	private List<PriorityMessage> messages = new List<PriorityMessage>();

	/// <summary>
	/// Index into messages; the view reads it to decide whether to show its previous and next
	/// buttons.
	/// </summary>
	public int CurrentMessageIndex { get; private set; }
	public bool IsOpen { get; private set; }
	/// <summary>
	/// SetMessageRead writes this list back to the local save after each addition.
	/// </summary>
	public List<string> ReadMessageIds = new List<string>();
	public List<string> ConsumedActionIds = new List<string>();

	[SerializeField] private Canvas canvas;

	public int UnreadMessageCount {
		get {
			// Low-priority messages never count as unread here.
			return messages.Count (x => !x.isRead && x.priority != PriorityMessage.Priority.Low);
		}
	}

	public int MessageCount {
		get {
			return messages.Count;
		}
	}

	/// <summary>
	/// Compared with Time.realtimeSinceStartup, so this is 500 seconds; lastLoaded at -1000 lets
	/// the first check pass, since any time is above -1000 + 500.
	/// </summary>
	const float minTimeBetweenLoads = 500;
	float lastLoaded = -1000;
	IEnumerator loadCoroutineHandle;

	/// <summary>
	/// The index is incremented before the check, so stepping past the last message closes the view
	/// and leaves the index equal to Count.
	/// </summary>
	public void NextMessage() {
		CurrentMessageIndex++;
		if(CurrentMessageIndex < messages.Count) {
			ShowMessage(messages[CurrentMessageIndex]);
		} else if(view) {
			view.Close();
		}
	}

	public void PreviousMessage() {
		CurrentMessageIndex--;
		if(CurrentMessageIndex >= 0) {
			ShowMessage(messages[CurrentMessageIndex]);
		}
	}

	/// <summary>
	/// The id is stored only once even if the message is shown again.
	/// </summary>
	public void SetMessageRead(PriorityMessage message) {
		message.isRead = true;
		if(!ReadMessageIds.Contains(message.id)) {
			ReadMessageIds.Add(message.id);
		}
		SaveManager.Instance.LocalSave.readMessages.read = ReadMessageIds;
	}

	/// <summary>
	/// Shows the most recent most important message.
	/// </summary>
	public void ShowDefaultMessage() {
		// Falls back from an unread Important message to any unread non-Low message, then to the
		// first message at all. The list is sorted unread-first and by descending priority, so
		// each pick is the highest-ranked match.
		var message = messages.FirstOrDefault(x => !x.isRead && x.priority == PriorityMessage.Priority.Important);
		if(message == null) {
			message = messages.FirstOrDefault(x => !x.isRead && x.priority != PriorityMessage.Priority.Low);
		}
		if(message == null) {
			message = messages.FirstOrDefault();
		}
		if(message != null) {
			CurrentMessageIndex = messages.IndexOf(message);
			ShowMessage(message);
		}
	}


	/// <summary>
	/// Marking the message read comes after view.Init, which reads isRead to log whether this is
	/// the first view.
	/// </summary>
	public void ShowMessage(PriorityMessage message) {
		IsOpen = true;
		ScreenManager.RenderOnGUI = false;
		canvas.enabled = true;
		view.Init(message);
		SetMessageRead(message);
	}

	/// <summary>
	/// Each subscription here has a matching removal in OnDisable.
	/// </summary>
	private void OnEnable() {
		PriorityMessageView.Closed += HandleMessageViewClosed;
		PriorityMessageView.ActionConsumed += HandleActionConsumed;
		Home.OnLoadHome += Home_OnLoadHome;
		AdventureManager.StateChanged += AdventureManager_StateChanged;
		SaveManager.SyncConflicted += SaveManager_SyncConflicted;
		SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
		SaveManager.IdentityChanged += SaveManager_IdentityChanged;
	}

	private void OnDisable() {
		PriorityMessageView.Closed -= HandleMessageViewClosed;
		Home.OnLoadHome -= Home_OnLoadHome;
		AdventureManager.StateChanged -= AdventureManager_StateChanged;
		SaveManager.SyncConflicted -= SaveManager_SyncConflicted;
		PriorityMessageView.ActionConsumed -= HandleActionConsumed;
		SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
		SaveManager.IdentityChanged -= SaveManager_IdentityChanged;
	}

	void SaveManager_SyncConflicted() {
		// With lastLoaded at -500, the check in Home_OnLoadHome becomes realtime > 0, which passes
		// on the next home load.
		lastLoaded = -minTimeBetweenLoads; // Reset the cooldown so messages are reloaded on the next visit home
	}

	void SaveManager_IdentityChanged() {
		UpdateMessages();
	}

	private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1) {
		if(view) {
			view.Close();
		}
	}

	/// <summary>
	/// The current list is shown first and the refresh comes after; for example, after a load at
	/// 100 s, another starts only after 600 s.
	/// </summary>
	void Home_OnLoadHome() {
		ShowPriorityMessageIfAppropriate();

		if(Time.realtimeSinceStartup > lastLoaded + minTimeBetweenLoads) {
            UpdateMessages();
		}
	}

	/// <summary>
	/// Stopping the earlier coroutine keeps two loads from racing to overwrite messages.
	/// </summary>
	void UpdateMessages() {
		// Retrieve new messages off of the server
		if(loadCoroutineHandle != null) {
			StopCoroutine(loadCoroutineHandle);
		}
		loadCoroutineHandle = GetServerMessages_Coroutine(Player.Instance, (msgs) => {
			messages = msgs;
			ShowPriorityMessageIfAppropriate();

			if(MessagesChanged != null) {
				MessagesChanged(msgs);
			}
		});
		StartCoroutine(loadCoroutineHandle);
	}

	void AdventureManager_StateChanged(AdventureManager.State state) {
		ShowPriorityMessageIfAppropriate();
	}

	void ShowPriorityMessageIfAppropriate() {
		// Auto-showing needs a normal adventure state, no combat, and the player at home in the
		// Home region.
		if(AdventureManager.Instance != null
		   && AdventureManager.Instance.AdventureState == AdventureManager.State.Normal
		   && Combat.Instance == null
		   && Player.GetPlayerData().playerState == PlayerData.State.Home
		   && Region.current == RegionId.Home
		   && messages != null) {

			// Opening happens only if an unread Important message exists; ShowDefaultMessage then
			// picks which one.
			var importantMessage = messages.FirstOrDefault(m => m.priority == PriorityMessage.Priority.Important && !m.isRead);
			if(importantMessage != null) {
				ShowDefaultMessage();
			}
		}
	}

	void Awake() {
		if(Instance != null && Instance != this) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		view.gameObject.SetActive(false);
	}

	void Start() {
		// The scene named "CombatProto" skips loading the saved read and consumed ids.
		if(SceneManager.GetActiveScene().name != "CombatProto") {
			InitSyncV2();
		}
	}

	public void InitSyncV2() {
		canvas.enabled = false;

		ReadMessageIds = SaveManager.Instance.LocalSave.readMessages.read;

		ConsumedActionIds = SaveManager.Instance.LocalSave.consumedMessageActions.consumed;
	}

	/// <summary>
	/// Ids are rebuilt from comma-separated strings with empty entries dropped, so "a,,b" becomes
	/// ["a", "b"].
	/// </summary>
	public void InitSyncV1() {
		canvas.enabled = false;

		ReadMessageIds = new List<string>();
		if (SaveManager.Instance.HasKey(Datastore.General, readMessagesKey)) {
			string idsString = SaveManager.Instance.GetString(Datastore.General, readMessagesKey);
			if(!string.IsNullOrEmpty(idsString)) {
				ReadMessageIds = idsString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			}
		}

		ConsumedActionIds = new List<string>();

		if (SaveManager.Instance.HasKey(Datastore.General, consumedActionsKey)) {
			string actionsString = SaveManager.Instance.GetString(Datastore.General, consumedActionsKey);
			if(!string.IsNullOrEmpty(actionsString)) {
				ConsumedActionIds = actionsString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			}
		}
	}

	/// <summary>
	/// Copies are made only when the read key exists in PlayerPrefs; a missing consumed key reads
	/// as an empty string and so yields an empty list.
	/// </summary>
	public static void MigrateSaveManager() {
		if (PlayerPrefs.HasKey(readMessagesKey)) {
			string idsString = PlayerPrefs.GetString(readMessagesKey);
			SaveManager.Instance.LocalSave.readMessages.read = idsString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

			string actionsString = PlayerPrefs.GetString(consumedActionsKey);
			SaveManager.Instance.LocalSave.consumedMessageActions.consumed = actionsString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
		}
	}

	IEnumerator GetServerMessages_Coroutine(Player player, System.Action<List<PriorityMessage>> callback) {
		if(GameVersion.ShouldDebug()) {
			Debug.Log("Getting priority messages");
		}

		// The cooldown counts from when the request starts, including requests that later fail.
		lastLoaded = Time.realtimeSinceStartup;

		string gameVersion = GameVersion.VersionInfo.firstVersionCode;
		WWWForm form = new WWWForm();

		WWW www;
		// A verified user with an identity id gets an identity-based URL with headers that
		// override the method to GET; otherwise platform, version and stats are posted as a form.
		if (BrivoVex.Authentication.Authenticator.IsVerified && !string.IsNullOrEmpty(SaveManager.Instance.IdentityId)) {
			var apiUrl = string.Format("{0}/messages", SaveManager.Instance.IdentityId);
			var requestHeaders = form.headers;
			requestHeaders["x-api-key"] = "YOUR_API_KEY";
			requestHeaders["X-HTTP-Method-Override"] = "GET";
			requestHeaders["content-type"] = "application/json";
			www = new WWW(SelsavexAPI.GetSwordAndGloryUrl(apiUrl), null, requestHeaders);
		} else {
			form.AddField("platform", Application.platform.ToString());
			form.AddField("versionType", GameVersion.versionType.ToString());
			form.AddField("versionMajor", GameVersion.MainVersion);
			form.AddField("versionMinor", GameVersion.Iteration);
			form.AddField("versionBuild", GameVersion.MinorIteration);
			form.AddField("totalStats", JsonUtility.ToJson(player.totalStats, false));
			form.AddField("firstgameversion", gameVersion);
			www = new WWW(SelsavexAPI.GetSwordAndGloryUrl("prioritymessages"), form);
		}

		yield return www;

		if(GameVersion.ShouldDebug()) {
			Debug.Log(www.text);
		}

		// A transport error or a parse exception ends the coroutine without the callback, so the
		// current messages stay unchanged.
		if(string.IsNullOrEmpty(www.error)) {
			PriorityMessageList msgList = new PriorityMessageList();
			try {
				msgList = JsonUtility.FromJson<PriorityMessageList>(www.text);
			} catch(Exception e) {

				if(GameVersion.ShouldDebug()) {
					Debug.LogError(e.Message);
				}
				yield break;
			}

			if(callback != null && msgList != null && msgList.messages != null) {
				List<PriorityMessage> msgs = msgList.messages.ToList();
				msgs.ForEach(m => {

					// hideConsumed clears hideRead, so such messages stay listed until their
					// action is used.
					if(m.hideConsumed) {
						m.hideRead = false;
					}
					if(ReadMessageIds.Contains(m.id)) {
						m.isRead = true;
					}
					if(ConsumedActionIds.Contains(m.id)) {
						m.isActionConsumed = true;
					}

					// Epic point rewards are always single-use.
					if(m.actionType == PriorityMessage.ActionType.EpicPoints) {
						m.actionIsSingleUse = true;
					}
				});

				// Unread messages come before read ones, then higher priority values first;
				// OrderBy is stable, so the server's order is kept within ties.
				msgs = FilterHidden(msgs).OrderBy(m => m.isRead ? 1 : 0).ThenByDescending(m => (int)m.priority).ToList();

				callback(msgs);
			}
		} else {
			if(GameVersion.ShouldDebug()) {
				Debug.LogError(www.error);
			}
		}
	}

	void AddMessage(PriorityMessage message) {
		messages.Add(message);
	}

	void Update() {
		if(view && view.isActiveAndEnabled) {
			// The index bounds keep arrow-key navigation inside the list.
			if(Input.GetKeyUp(KeyCode.RightArrow) && CurrentMessageIndex < messages.Count - 1) {
				NextMessage();
			}
			if(Input.GetKeyUp(KeyCode.LeftArrow) && CurrentMessageIndex > 0) {
				PreviousMessage();
			}
		}

		if(IsOpen) {
			// If the canvas or view was turned off by other means, Close is routed through the
			// view so Closed fires; a destroyed view gets the handler called directly.
			if(canvas.isActiveAndEnabled == false || view == null || view.isActiveAndEnabled == false) { // View was closed
				if(view == null) {
					HandleMessageViewClosed(null);
				} else {
					view.Close();
				}
			}
		}
	}

	void HandleMessageViewClosed(PriorityMessageView obj) {
		IsOpen = false;
		ScreenManager.RenderOnGUI = true;
		canvas.enabled = false;
		// Filtering again drops messages that became read or consumed this session and are flagged
		// to hide.
		messages = FilterHidden(messages);
	}

	void HandleActionConsumed(PriorityMessage msg) {
		ConsumedActionIds.Add(msg.id);
		// Only the save list is checked for duplicates; the in-memory list is appended
		// unconditionally.
		if (!SaveManager.Instance.LocalSave.consumedMessageActions.consumed.Contains(msg.id)) {
			SaveManager.Instance.LocalSave.consumedMessageActions.consumed.Add(msg.id);
		}
	}

	List<PriorityMessage> FilterHidden(List<PriorityMessage> serverMessages) {
		return serverMessages.Where(m => {
			return !(m.hideConsumed && m.isActionConsumed) && !(m.hideRead && m.isRead);
		}).ToList();
	}
}

/// <summary>
/// JsonUtility cannot parse a top-level JSON array, so the array is wrapped in this object.
/// </summary>
[System.Serializable]
public class PriorityMessageList {
	public PriorityMessage[] messages;
}
