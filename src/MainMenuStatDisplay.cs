/*
 * Fills up to four TextMesh columns with the player's lifetime totals when the init button is
 * pressed: column 0 gets row labels, column 1 the matching values, and columns 2 and 3 are
 * cleared. All buttons share one press handler, which is attached in OnEnable and detached in
 * OnDisable. Outside debug builds, Awake destroys the clear and reset-achievements buttons.
 */
using UnityEngine;

public class MainMenuStatDisplay : MonoBehaviour
{
	/// <summary>
	/// Index 0 holds labels and index 1 values; 2 and 3 are only emptied. Any entry may be null,
	/// and the array may be shorter than four.
	/// </summary>
	public TextMesh[] columns;

	public GenericButton initButton;

	public GenericButton clearButton;

	public GenericButton resetAchievementsButton;

	/// <summary>
	/// AddRow cuts longer labels to this length: "Money taken to grave" is exactly 20 and fits,
	/// while the 21-character "Eagle Clan characters" shows as "Eagle Clan character".
	/// </summary>
	public int titleColumnWidth = 20;

	/// <summary>
	/// Longer values keep only their first characters, so an 11-digit number would lose its last
	/// digit.
	/// </summary>
	public int statColumnWidth = 10;

	private void Awake()
	{
		if (!Debug.isDebugBuild)
		{
			if (clearButton)
			{
				Object.Destroy(clearButton.gameObject);
			}
			if (resetAchievementsButton)
			{
				Object.Destroy(resetAchievementsButton.gameObject);
			}
		}
	}

	private void OnEnable()
	{
		if (initButton)
		{
			initButton.OnButtonPress += OnButtonPress;
		}
		if (clearButton)
		{
			clearButton.OnButtonPress += OnButtonPress;
		}
		if (resetAchievementsButton)
		{
			resetAchievementsButton.OnButtonPress += OnButtonPress;
		}
	}

	private void OnDisable()
	{
		if (initButton)
		{
			initButton.OnButtonPress -= OnButtonPress;
		}
		if (clearButton)
		{
			clearButton.OnButtonPress -= OnButtonPress;
		}
		if (resetAchievementsButton)
		{
			resetAchievementsButton.OnButtonPress -= OnButtonPress;
		}
	}

	/// <summary>
	/// Buttons are told apart by reference; presses from any other button, including the clear
	/// button, do nothing.
	/// </summary>
	private void OnButtonPress(GenericButton button)
	{
		if (button == initButton)
		{
			MakeStats();
		}
		else if (button == resetAchievementsButton)
		{
			SocialManager.ResetAchievements();
		}
	}

	public void MakeStats()
	{
		string text = string.Empty;
		if (columns.Length >= 1 && columns[0] != null)
		{
			text = string.Empty;
			AddRow(ref text, "Deaths", titleColumnWidth);
			AddRow(ref text, "Total Glory", titleColumnWidth);
			AddRow(ref text, "Victories", titleColumnWidth);
			AddRow(ref text, "Money spent", titleColumnWidth);
			AddRow(ref text, "Money taken to grave", titleColumnWidth);
			AddRow(ref text, "Elk Clan characters", titleColumnWidth);
			AddRow(ref text, "Eagle Clan characters", titleColumnWidth);
			AddRow(ref text, "Bear Clan characters", titleColumnWidth);
			AddRow(ref text, "Clanless characters", titleColumnWidth);
			columns[0].text = text;
		}
		// Rows must follow the label order in column 0, which is why charactersClan is read at 1,
		// 3, 2, 4 to match Elk, Eagle, Bear and Clanless.
		if (columns.Length >= 2 && columns[1] != null)
		{
			text = string.Empty;
			AddRow(ref text, Player.Instance.totalStats.deaths.ToString(), statColumnWidth);
			AddRow(ref text, Player.Instance.totalStats.totalGlory.ToString(), statColumnWidth);
			AddRow(ref text, Player.Instance.totalStats.victories.ToString(), statColumnWidth);
			AddRow(ref text, Player.Instance.totalStats.moneySpent.ToString(), statColumnWidth);
			AddRow(ref text, Player.Instance.totalStats.moneyTakenToGrave.ToString(), statColumnWidth);
			AddRow(ref text, Player.Instance.totalStats.charactersClan[(int)Clan.Elk].ToString(), statColumnWidth);
			AddRow(ref text, Player.Instance.totalStats.charactersClan[(int)Clan.Eagle].ToString(), statColumnWidth);
			AddRow(ref text, Player.Instance.totalStats.charactersClan[(int)Clan.Bear].ToString(), statColumnWidth);
			AddRow(ref text, Player.Instance.totalStats.charactersClan[(int)Clan.Clanless].ToString(), statColumnWidth);
			columns[1].text = text;
		}
		if (columns.Length >= 3 && columns[2] != null)
		{
			columns[2].text = string.Empty;
		}
		if (columns.Length >= 4 && columns[3] != null)
		{
			columns[3].text = string.Empty;
		}
	}

	/// <summary>
	/// Leading zero units are left out, but lower units stay once a higher one appears: 3725 gives
	/// "1h 2m 5s" and 3605 gives "1h 0m 5s".
	/// </summary>
	private string GetTimeString(int seconds)
	{
		if (seconds < 60)
		{
			return seconds + "s";
		}
		string result = string.Empty;
		int minutes = Mathf.FloorToInt(seconds / 60);
		int hours = Mathf.FloorToInt(minutes / 60);
		int days = Mathf.FloorToInt(hours / 24);
		minutes %= 60;
		hours %= 24;
		if (days > 0)
		{
			result = result + days + "d ";
		}
		if (days > 0 || hours > 0)
		{
			result = result + hours + "h ";
		}
		if (days > 0 || hours > 0 || minutes > 0)
		{
			result = result + minutes + "m ";
		}
		return result + seconds % 60 + "s";
	}

	/// <summary>
	/// Only rows after the first get a "\n" before them, so the text has no leading or trailing
	/// line break.
	/// </summary>
	private void AddRow(ref string text, string newText, int width)
	{
		if (newText.Length > width)
		{
			newText = newText.Substring(0, width);
		}
		if (text == null || text.Length == 0)
		{
			text = newText;
		}
		else
		{
			text = text + "\n" + newText;
		}
	}
}
