using System;
using UnityEngine;

/// <summary>
/// Acts as the data container for the message returned via the server for a device or player.
/// </summary>
[Serializable]
public class PriorityMessage {
	/// <summary>
	/// Represents the types of priorities that can be assigned to the Priority Message.
	/// </summary>
	public enum Priority {
		Default,
		Low,
		Important
	}

	/// <summary>
	/// Represents the types of action performed when a user interacts with the view containing this PriorityMessage.
	/// </summary>
	public enum ActionType {
		None,
		Weblink,
		EpicPoints
	}

	/// <summary>
	/// Used to track this specific message.
	/// </summary>
	public string id;

	/// <summary>
	/// Title of the Messsage
	/// </summary>
	public string title;

	/// <summary>
    /// Body message of the priority message.
	/// </summary>
	public string message;

	/// <summary>
    /// Identifies the texture active on the priority message dialog, stored in the Resources folder.
	/// </summary>
	public string imageResourcePath;

	/// <summary>
    /// Web url that can be used instead of the Resource Path to load a texture.
	/// </summary>
	public string imageWebUrl;

	/// <summary>
    /// Determines which action is associated with the message.
	/// </summary>
	public ActionType actionType;

	/// <summary>
    /// (optional) Provides a string variable to be used to pass more action information that can be used to run in a link.
	/// </summary>
	public string actionData;

	/// <summary>
    /// (optional) Provides a string variable to be used as a display for the action button.
	/// </summary>
    public string actionText = string.Empty;

	/// <summary>
    /// Determines which view is utilized to show the message by default.
	/// </summary>
	public Priority priority;

	/// <summary>
    /// Determines if the message should be hidden if the user has read it already.
	/// </summary>
	public bool hideRead;

	/// <summary>
    /// Determines if the message should be hidden if the user has taken the related action already.
	/// </summary>
	public bool hideConsumed;

	/// <summary>
    /// Determines if the related action for this PriorityMessage should only be performed once.
	/// </summary>
	public bool actionIsSingleUse;

	/// <summary>
    /// Determines if the PriorityMessage view that should be used to show this should track impressions.
	/// </summary>
	public bool trackImpressions;

	/// <summary>
    /// Determines if the PriorityMessage view that should be used to show this should track action button clicks.
	/// </summary>
	public bool trackActionClicks;

	/// <summary>
    /// Prevents serialization of such data. Used to track status of this Priority Message in local storage.
	/// </summary>
	[NonSerialized] public bool isRead;

	/// <summary>
    /// Prevent serialization of such data. Used to track status of this Priority Message in local storage.
	/// </summary>
	[NonSerialized] public bool isActionConsumed;
	
	/// <summary>
	/// Converts the given Json into a valid PriorityMessage provided that the Json is appropriately formatted.
	/// </summary>
	public static PriorityMessage FromJson(string json) {
		return JsonUtility.FromJson<PriorityMessage>(json);
	}
}
