/*
 * Shows a floating TextMesh message about the fight. Init subscribes one handler to both warriors'
 * hit events. RegisterHit stores how the last exchange was won so the handler can word the next
 * hit, and cliff falls set a message directly. Each message resets the timer, and Update clears
 * the text once maxTime seconds pass.
 */
using UnityEngine;

public class CombatStatusDisplayText : MonoBehaviour
{
	public enum ResultType
	{
		Hit,
		Wound,
		Kill
	}

	public enum HitType
	{
		Undefined,
		Unopposed,
		Domination,
		AutoDomination
	}

	public TextMesh textObject;

	public float maxTime = 10f;

	private float timer;

	private Warrior player;

	private Warrior enemy;

	private Attack.Type tempLosingAttackType;

	private HitType tempHitType;

	private bool registered;

	/// <summary>
	/// Falls back to a TextMesh on the same object when none is assigned.
	/// </summary>
	private void Start()
	{
		if (textObject == null)
		{
			textObject = GetComponent<TextMesh>();
		}
	}

	public void Init(Warrior playerOne, Warrior playerTwo)
	{
		player = playerOne;
		enemy = playerTwo;
		if (player)
		{
			player.OnTakeHit += HandlePlayerOnTakeHit;
		}
		if (enemy)
		{
			enemy.OnTakeHit += HandlePlayerOnTakeHit;
		}
		// Marks that Init subscribed, so OnDisable only unsubscribes after Init has run.
		registered = true;
	}

	private void OnDisable()
	{
		if (registered)
		{
			if (player)
			{
				player.OnTakeHit -= HandlePlayerOnTakeHit;
			}
			if (enemy)
			{
				enemy.OnTakeHit -= HandlePlayerOnTakeHit;
			}
			registered = false;
		}
	}

	private void Update()
	{
		timer += Time.deltaTime;
		if (timer > maxTime)
		{
			textObject.text = string.Empty;
		}
	}

	public void SetMessage(string message)
	{
		timer = 0f;
		textObject.text = message;
	}

	public void RegisterCliffFall(Warrior victim)
	{
		RegisterCliffFall(victim, "cliff");
	}

	/// <summary>
	/// "platform" and "cliff" pick their own wording; any other string gives a generic death
	/// message. Any victim other than the Init player counts as the enemy.
	/// </summary>
	public void RegisterCliffFall(Warrior victim, string message)
	{
		if (victim == null)
		{
			return;
		}
		textObject.GetComponent<Renderer>().material.color = Color.red;
		if (message == "platform")
		{
			if (victim == player)
			{
				SetMessage("You fell off the platform!");
			}
			else
			{
				SetMessage("The enemy fell off the platform!");
			}
		}
		else if (message == "cliff")
		{
			if (victim == player)
			{
				SetMessage("You fell off a cliff!");
			}
			else
			{
				SetMessage("The enemy fell off a cliff!");
			}
		}
		else if (victim == player)
		{
			SetMessage("You fell to his death!");
		}
		else
		{
			SetMessage("The enemy fell to his death!");
		}
	}

	/// <summary>
	/// Only the hit type and losing attack are kept, for the next HandlePlayerOnTakeHit call.
	/// </summary>
	public void RegisterHit(HitType hitType, Attack.Type attack, Attack.Type losingAttack)
	{
		tempHitType = hitType;
		tempLosingAttackType = losingAttack;
	}

	/// <summary>
	/// Builds text only for Kill and Wound; a plain Hit leaves the current message as it is. Enemy
	/// wording is used when the victim is the player and the player's wording otherwise. Bash on
	/// either side gives plain wording first; otherwise AutoDomination names both attacks and
	/// Domination mentions dominating.
	/// </summary>
	private void HandlePlayerOnTakeHit(Warrior victim, Attack.Type attackType, ResultType result, float damage)
	{
		string text = string.Empty;
		if (victim == player)
		{
			if (result == ResultType.Kill)
			{
				textObject.GetComponent<Renderer>().material.color = Color.red;
				if (attackType == Attack.Type.Bash || tempLosingAttackType == Attack.Type.Bash)
				{
					text = "The enemy killed you with " + Attack.names[attackType] + "!";
				}
				else if (tempHitType == HitType.AutoDomination)
				{
					text = "The enemy's " + Attack.names[attackType] + " defeated your " + Attack.names[tempLosingAttackType] + " and killed you!";
				}
				else if (tempHitType == HitType.Domination)
				{
					text = "The enemy dominated and killed you with " + Attack.names[attackType] + "!";
				}
				else
				{
					text = "The enemy killed you with " + Attack.names[attackType] + "!";
				}
			}
			else if (result == ResultType.Wound)
			{
				textObject.GetComponent<Renderer>().material.color = Color.red;
				if (attackType == Attack.Type.Bash || tempLosingAttackType == Attack.Type.Bash)
				{
					text = "The enemy wounded you with " + Attack.names[attackType] + "!";
				}
				else if (tempHitType == HitType.AutoDomination)
				{
					text = "The enemy's " + Attack.names[attackType] + " defeated your " + Attack.names[tempLosingAttackType] + " and wounded you!";
				}
				else if (tempHitType == HitType.Domination)
				{
					text = "The enemy dominated and wounded you with " + Attack.names[attackType] + "!";
				}
				else
				{
					text = "The enemy wounded you with " + Attack.names[attackType] + "!";
				}
			}
		}
		else if (result == ResultType.Kill)
		{
			textObject.GetComponent<Renderer>().material.color = Color.red;
			if (attackType == Attack.Type.Bash || tempLosingAttackType == Attack.Type.Bash)
			{
				text = "You killed the enemy with " + Attack.names[attackType] + "!";
			}
			else if (tempHitType == HitType.AutoDomination)
			{
				text = "Your " + Attack.names[attackType] + " defeated the enemy's " + Attack.names[tempLosingAttackType] + " and killed him!";
			}
			else if (tempHitType == HitType.Domination)
			{
				text = "You dominated and killed the enemy with " + Attack.names[attackType] + "!";
			}
			else
			{
				text = "You killed the enemy with " + Attack.names[attackType] + "!";
			}
		}
		else if (result == ResultType.Wound)
		{
			textObject.GetComponent<Renderer>().material.color = Color.red;
			if (attackType == Attack.Type.Bash || tempLosingAttackType == Attack.Type.Bash)
			{
				text = "You wounded the enemy with " + Attack.names[attackType] + "!";
			}
			else if (tempHitType == HitType.AutoDomination)
			{
				text = "Your " + Attack.names[attackType] + " defeated the enemy's " + Attack.names[tempLosingAttackType] + " and wounded him!";
			}
			else if (tempHitType == HitType.Domination)
			{
				text = "You dominated and wounded the enemy with " + Attack.names[attackType] + "!";
			}
			else
			{
				text = "You wounded the enemy with " + Attack.names[attackType] + "!";
			}
		}
		if (text != string.Empty)
		{
			SetMessage(text);
		}
		// Every hit resets the stored hit type, so domination wording applies to only one hit; the
		// losing attack type is left as it was.
		tempHitType = HitType.Undefined;
	}
}
