/*
 * Shows queued messages one at a time in a banner at the top centre of the screen. AddMessage
 * appends to the list and, when nothing is showing, makes the first entry current. OnGUI draws the
 * current banner and drives its timer, once a frame: it slides the banner down for messageMoveTime,
 * holds it until messageTime plus messageMoveTime, then slides it up. After that, NextMessage
 * removes it and starts the next one. Tapping the banner cuts the hold short, and sizes follow a
 * reference screen height of 800 pixels.
 */
using UnityEngine;
using System.Collections.Generic;

public class OverlayMessageManager : MonoBehaviour
{
	/// <summary>
	/// The total time visible
	/// </summary>
	public float messageTime = 5f;
	
	/// <summary>
	/// Amount time it takes to move onto the stage
	/// </summary>
	public float messageMoveTime = 1f;	
	
	/// <summary>
	/// Banner size at the 800-pixel reference height; a square of messageSize.y width on the left
	/// is reserved for the image.
	/// </summary>
	public Vector2 messageSize = new Vector2(480, 72);
	public float imageSize = 64f;
	public Texture bg;
	public GUISkin overlaySkin;

	private float sizeFactor;
	private float messageSpeed;

	private Rect messagePos;
	private float messageTimer = 0f;
	private int timedFrame = -1;

	public static OverlayMessageManager Instance { get; private set; }

	public List<Message> messages { get; private set; }
	private Message current;

	void Awake()
	{
		Instance = this;

		// On a 1600-pixel-tall screen the factor is 2, which makes the banner 960 by 144 and the
		// label font 40.
		sizeFactor = Screen.height / 800f;
		messagePos = GetMessagePos(sizeFactor);


		// Slide speed in reference units per second is 72 / 1 = 72, multiplied by sizeFactor when
		// applied; a zero move time falls back to 1000, so the banner jumps almost at once.
		if (messageMoveTime > 0f)
			messageSpeed = messageSize.y / messageMoveTime;
		else
			messageSpeed = 1000;

		overlaySkin.label.fontSize = Mathf.RoundToInt(20f * sizeFactor);
	}

	Rect GetMessagePos(float scale)
	{
		// Centred horizontally and starting just above the top edge, fully hidden.
		return new Rect(Screen.width * 0.5f - messageSize.x * 0.5f * scale, -messageSize.y * scale, messageSize.x * scale, messageSize.y * scale);
	}

	public static void ShowMessage(string title, string text, Texture image = null)
	{
		if (Instance == null)
			return;

		Instance.AddMessage(title, text, image);
	}

	public void AddMessage(string title, string text, Texture image = null)
	{
		if (GameVersion.ShouldDebug())
			Debug.Log("Adding message " + title);

		if (messages == null)
			messages = new List<Message>();

		messages.Add(new Message(title, text, image));

		// Only an idle manager starts the new message at once; otherwise it waits in the list
		// until NextMessage reaches it, and current is always messages[0].
		if (current == null)
		{
			current = messages[0];
			messageTimer = 0f;
			messagePos.y = -messageSize.y * sizeFactor;
		}
	}

	void OnGUI()
	{
        if (current != null)
        {
            GUI.skin = overlaySkin;
            GUI.depth = 0;

            // Update timer, once a frame: OnGUI runs for every GUI event of a frame
            float frameTime = timedFrame != Time.frameCount ? Time.deltaTime : 0f;
            timedFrame = Time.frameCount;
            messageTimer += frameTime;

            GUI.BeginGroup(messagePos);

            // An invisible button covers the whole banner; a tap moves the timer to messageTime,
            // so the banner holds for at most messageMoveTime more and then leaves.
            if (GUI.Button(new Rect(0f, 0f, messagePos.width, messagePos.height), string.Empty, GUIStyle.none))
            {
                if (messageTimer < messageTime)
                    messageTimer = messageTime;
            }

            GUI.color = Color.black;
            // A black full-size pass under a white pass inset by 2 pixels draws a 2-pixel border.
            GUI.DrawTexture(new Rect(0f, 0f, messagePos.width, messagePos.height), bg);
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(2f, 2f, messagePos.width - 4f, messagePos.height - 4f), bg);

            if (current.image != null)
            {
                // The image sits in the left square, centred vertically: (72 - 64) / 2 = 4
                // reference units from the top.
                GUI.DrawTexture(new Rect(0f, (messageSize.y * sizeFactor - imageSize * sizeFactor) * 0.5f, imageSize * sizeFactor, imageSize * sizeFactor), current.image);
            }

            GUI.color = Color.red;
            // The title uses the top 35% of the height and the message the bottom 70%, both to the
            // right of the image square.
            GUI.Label(new Rect(messageSize.y * sizeFactor, 0, messageSize.x * sizeFactor - messageSize.y * sizeFactor, messageSize.y * 0.35f * sizeFactor), current.title);
            GUI.color = Color.black;
            GUI.Label(new Rect(messageSize.y * sizeFactor, messageSize.y * 0.3f * sizeFactor, messageSize.x * sizeFactor - messageSize.y * sizeFactor - 4f * sizeFactor, messageSize.y * 0.7f * sizeFactor), current.message);
            GUI.EndGroup();

            // Move away
            if (messageTimer > (messageTime + messageMoveTime))
            {
                // Slide out; once the banner is entirely above the screen, the next message takes
                // over.
                messagePos.y -= frameTime * messageSpeed * sizeFactor;

                if (messagePos.y < -messageSize.y * sizeFactor)
                {
                    NextMessage();
                }
            }
            else if (messageTimer <= messageMoveTime)
            {
                // Slide in, stopping at the top edge.
                messagePos.y += frameTime * messageSpeed * sizeFactor;
                if (messagePos.y > 0f)
                {
                    messagePos.y = 0;
                }
            }
            else
            {
                messagePos.y = 0;
            }
		}	
	}

	void NextMessage()
	{
		// Removes the finished message before taking the new head of the list; when the list is
		// empty, current stays null and OnGUI draws nothing.
		if (messages != null && current != null)
		{
			messages.Remove(current);
			current = null;
		}

		if (messages != null && messages.Count > 0)
		{
			if (Debug.isDebugBuild)
				Debug.Log("Setting up next message...");
			current = messages[0];

			messageTimer = 0f;
			messagePos.y = -messageSize.y * sizeFactor;
		}
	}



	public class Message
	{
		public string title;
		public string message;
		public Texture image;

		public Message(string title, string message, Texture image)
		{
			this.title = title;
			this.message = message;
			this.image = image;
		}
	}
	
}
