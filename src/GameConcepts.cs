/*
 * Holds a fixed set of help topics, each with a title, body text and an optional image. The
 * constructor creates the list and then adds eight topics in order through AddEntry. The
 * two-argument overloads forward to the three-argument ones with a null image, so every entry is
 * built the same way. Entries keep the order in which they were added.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameConcepts
{
	/// <summary>
	/// A plain data holder whose public fields can be changed after construction; image is null for
	/// text-only topics.
	/// </summary>
	public class GameConceptEntry
	{
		public string title;
		public string text;
		public Texture image;

		/// <summary>
		/// Chains to the three-argument constructor with a null image, so a text-only entry carries
		/// no texture at all.
		/// </summary>
		public GameConceptEntry(string title, string text) : this(title, text, null)
		{}

		public GameConceptEntry(string title, string text, Texture image)
		{
			this.title = title;
			this.text = text;
			this.image = image;
		}
	}

	/// <summary>
	/// Ordered list of topics: first the eight added by the constructor, then any later AddEntry
	/// calls, in call order.
	/// </summary>
	List<GameConceptEntry> entries;

	public GameConcepts()
	{
		// Must exist before the AddEntry calls below, because AddEntry appends to it directly.
		entries = new List<GameConceptEntry>();

		AddEntry("General", "Sword & Glory is a game of sword fighting, adventures and Glory. You create a character, choose your fights in text-based adventures, and eventually die. Your success is measured in Glory, which is affeted by your victories, your perks and the choices you've made.");
		AddEntry("Glory", "Glory is how your character's life is measured, and the objective of your character's life. It is your score.");
		// Body text may contain "\n\n" to split it into paragraphs.
		AddEntry("€ - Epic Points", "You use €, Epic Points, to increase your starting level, pay for your perks, heal your character in the Sauna and purchase some equipment. You can also turn you € into $ (Silver Coints). You gain € from fighting, or you can purchase them from the store (Get More button).\n\nYour € don't die with you character, but are transferred to your next character.");
		AddEntry("$ - Silver Coins", "$, or Silver Coins, are used to represent your character's Wealth. You can use $ to buy equipment and upgrade your home. There are some choices in the Adventures that are only available if you have enough money, and you gain Glory from the amount of $ you take to the grave with your character.\n\nNote that your $ doesn't get transferred from one game to the other, but go to the grave with your character.");
		AddEntry("Leveling Up", "Fighting (and certain Adventures) reward you with experience, and with enough experience your character gains a new level. With each new level you get a new perk. Maximum level is 18, and maximum starting level is 5, though increased starting level requires you to first have gotten to that level by playing.");
		AddEntry("Perks", "Perks give you various bonuses, such as increased damage, health or Glory. Perks, especially occupation-oriented, such as trader or fisherman, gan open up new Adventures of new choices in Adventures. You gain a new perk with each level. Some perks cost €, but most are free.");
		AddEntry("Death", "Eventually your character will die. At the moment of death, the choices you made during his life are evaluated, and gains a title, such as 'the Brave', 'the Villain' or 'the Silverlust', which give you additional Glory. Dieing in particularly heroic way can make the death Glorious, and reward extra Glory.");
		AddEntry("Aging", "If your character survives long enough, he begins to age. With aging your character starts to lose stamina and speed, but he can never die of old age.");
	}

	public void AddEntry(string title, string text)
	{
		AddEntry(title, text, null);
	}

	/// <summary>
	/// Appends without checking titles, so adding the same title twice gives two separate entries.
	/// </summary>
	public void AddEntry(string title, string text, Texture image)
	{
		entries.Add(new GameConceptEntry(title, text, image));
	}
}
