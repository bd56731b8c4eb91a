/*
 * Keeps one shared list of Message objects, ordered by descending priority when
 * orderMessagesByPriority is set, so index 0 then holds the most urgent message. Callers reach the
 * list through Instance, add messages through the AddMessage overloads, and read or remove them by
 * index, id or priority. Adding past maxMessages drops the lowest-priority, oldest entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;


public class MessageManager {

    public int defaultPriority = 10;
    public bool orderMessagesByPriority = true;
    public int maxMessages = 1000;
    public float defaultLifeTime = 10;

    private static MessageManager instance;
    private List<Message> messages;

    private MessageManager() {
        messages = new List<Message>();
    }

    /// <summary>
    /// Created on first access and reused after that.
    /// </summary>
    public static MessageManager Instance {
        get {
            if (instance == null) {
                instance = new MessageManager();
            }
            return instance;
        }
    }


    public Message GetTopMost() {
        return GetMessage(0);
    }

    /// <summary>
    /// Returns null instead of throwing when the index is past the end, so GetTopMost yields null
    /// on an empty list.
    /// </summary>
    public Message GetMessage(int index) {
        if (index < messages.Count) {
            return messages[index];
        } else {
            return null;
        }
    }

    public int MessageCount {
        get {
            return messages.Count;
        }
    }

    public void AddMessage(string text) {
        // Uses an empty title, the default priority and lifetime, and no image.
        AddMessage(string.Empty, text, defaultPriority, defaultLifeTime, null);
    }

    public void AddMessage(string title, string text, int priority, float lifeTime, Texture image) {
        Message m = new Message(title, text, priority, image, lifeTime);
        AddMessage(m);
    }

    public void AddMessage(Message message) {

        if (orderMessagesByPriority) {
            int index = 0;
            // Stops at the first message with strictly lower priority, so equal priorities go
            // after existing ones and keep their arrival order. Example: with priorities
            // [20,10,10], a new 10 goes in at index 3 and a new 15 at index 1.
            while (index < messages.Count) {
                if (message.priority > messages[index].priority) {
                    break;
                }

                index++;
            }

            messages.Insert(index, message);
        } else {
            messages.Add(message);
        }

        // A maxMessages of zero or less turns off the cap. Removing one message is enough because
        // each add grows the list by exactly one.
        if (maxMessages > 0 && messages.Count > maxMessages) {
            RemoveLowestOldest();
        }
    }

    public void RemoveMessage(Message message) {
        messages.Remove(message);
    }

    public void RemoveTopmost() {
        if (messages.Count > 0) {
            messages.RemoveAt(0);
        }
    }

    public void RemoveById(int id) {
        Message m = messages.FirstOrDefault(message => message.messageId == id);
        if (m != null) {
            messages.Remove(m);
        }
    }

    public void RemoveByPriority(int priorityToRemove) {
        for (int i = messages.Count - 1; i >= 0; i--) {
            // Removes every message at or below the given priority. Walking backwards keeps the
            // indices of items not yet visited valid.
            if (messages[i].priority <= priorityToRemove) {
                messages.RemoveAt(i);
            }
        }
    }

    public void RemoveLowestOldest() {
        // OrderBy is stable, so among equal lowest priorities the first one in list order is
        // removed, which under priority ordering is the oldest. Example: [20,5,5] loses the first
        // 5. This can be the message just added.
        Message m = messages.OrderBy(message => message.priority).FirstOrDefault(
            );
        if (m != null) {
            messages.Remove(m);
        }
    }

    public void Clear() {
        messages.Clear();
    }
}
