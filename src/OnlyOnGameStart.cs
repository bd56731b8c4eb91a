/*
 * Destroys its own GameObject once career data exists and the player fails the chosen StartType
 * condition, for example a character above level 1 under Level1; otherwise the object stays.
 */
using UnityEngine;

public class OnlyOnGameStart : MonoBehaviour
{
	public StartType startType = StartType.Level1;
	public enum StartType
	{
		FirstGame,
		GameStart,
		NoVictories,
		Level1,
		Tier1
	};

	private bool isChecked = false;

	// Update is called once per frame
	void Update()
	{
		// The check runs only once, on the first frame in which career data is non-null.
		if (isChecked == false && Player.GetCareerData() != null)
		{
			isChecked = true;
			switch(startType)
			{
				case StartType.FirstGame:
					if (Player.GetCareerData().gameStarted || Player.Instance.totalStats.deaths > 0)
						Remove();
					break;
				case StartType.Level1:
					if (Player.GetCharacterData().level != 1)
						Remove();
					break;
				case StartType.Tier1:
					if (Player.GetCharacterData().Tier != 1)
						Remove();
					break;
				case StartType.NoVictories:
					if (Player.GetCareerData().victories > 0)
						Remove();
					break;
				case StartType.GameStart:
					if (Player.GetCareerData().gameStarted)
						Remove();
					break;
			}
			

		}
	}

	void Remove()
	{
		Destroy(gameObject);
	}
}
