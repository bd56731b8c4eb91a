using System;
using UnityEngine;
/// <summary>
/// Message.
/// </summary>
public class Message
{
	public string text;
	public Texture image;
	public DateTime timestamp;

	public readonly int messageId;

	const float DEFAULT_LIFETIME = 10;

	/// <summary>
	/// Initializes a new instance of the <see cref="Message"/> class.
	/// </summary>
	/// <param name="text">Text.</param>
	public Message(string text): this(string.Empty, text, 10, null, DEFAULT_LIFETIME) {}

	/// <summary>
	/// Initializes a new instance of the <see cref="Message"/> class.
	/// </summary>
	/// <param name="text">Text.</param>
	/// <param name="title">Title.</param>
	/// <param name="priority">Priority.</param>
	public Message(string title, string text, int priority) : this (title, text, priority, null, DEFAULT_LIFETIME) {}

	// Create a new message
	public Message(string title, string text, int priority, Texture image, float lifeTime) {

		this.title     = title;
		this.text      = text;
		this.priority  = priority;
		timestamp = DateTime.Now;
		this.image     = image;
		this.lifeTime  = lifeTime;

		messageId = messageCount;
		messageCount++;
	}

	public override string ToString () {
		return title+" "+text;
	}

	public static int messageCount {
		get; private set;
	}

	public string title = string.Empty;
	public int priority = 10;
	public float lifeTime = DEFAULT_LIFETIME;
}
