/*
 * Holds the player's warrior in the scene: the CharacterMover that walks it and the Warrior that
 * carries its equipment. When the scene gives none, Start makes the home character of the player's
 * character data at this object's place, its Warrior disabled as it does not fight there. It
 * walks the character to where the player taps, and it records adventure results (choices, tags,
 * glory, silver, equipment, memories) in the career.
 */
using System;
using UnityEngine;

public class PlayerController : MonoBehaviour {
	public static PlayerController Instance { get; private set; }

	public static event Action OnInitialized;

	public CharacterMover character;
	public Warrior combatController;
	/// <summary>
	/// Where the home scene shows the shield the character has selected; none shows no shield.
	/// </summary>
	public Transform homeShieldPos;

	public CareerData careerData {
		get { return Player.GetCareerData(); }
	}

	void Awake() {
		Instance = this;
	}

	void Start() {
		if (combatController == null && CharacterFactory.Instance != null && Player.GetCharacterData() != null) {
			GameObject home = CharacterFactory.Instance.GetHomeCharacter(Player.GetCharacterData());
			home.transform.position = transform.position;
			home.transform.rotation = transform.rotation;
			combatController = home.GetComponent<Warrior>();
			character = home.GetComponent<CharacterMover>();
			// At home the warrior only carries the equipment; it does not fight.
			combatController.enabled = false;
		}
		if (combatController != null) {
			combatController.InitEquipment(true);
			SetHomeShield();
		}

		if (OnInitialized != null)
			OnInitialized();
	}

	/// <summary>
	/// A tap on the world sends the character to the tapped point; the tapped collider becomes its
	/// target, which it activates on arrival.
	/// </summary>
	public void HandleTouch() {
		if (character == null || Game.IsPaused || Game.Instance.State != Gamestate.Play || !Input.GetMouseButtonUp(0))
			return;

		RaycastHit hit;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 500)) {
			character.targetCollider = hit.collider;
			character.MoveTo(hit.point, false);
		}
	}

	public void SetHomeShield() {
		if (homeShieldPos == null || combatController == null || combatController.shield == null)
			return;

		Transform shield = combatController.shield.transform;
		shield.parent = homeShieldPos;
		shield.localPosition = Vector3.zero;
		shield.localRotation = Quaternion.identity;
		shield.gameObject.SetActive(true);
	}

	public void AddChoice(int choiceId) {
		careerData.choices.Add(choiceId);
	}

	public void AddTag(Adventure.Tag tag) {
		careerData.tags.Add(tag);
	}

	/// <summary>
	/// Glory counts for the career and for the player's lifetime total.
	/// </summary>
	public void AddGlory(int amount) {
		careerData.AddGlory(amount);
		Player.Instance.totalStats.totalGlory += amount;
	}

	public void AddMoney(int amount) {
		careerData.money += amount;
	}

	/// <summary>
	/// Gives the item to the character; unlocking it for later characters is left to the caller.
	/// </summary>
	public void AddEquipment(string equipmentId) {
		CharacterData data = Player.GetCharacterData();
		if (!data.equipment.Contains(equipmentId))
			data.equipment.Add(equipmentId);
	}

	public void AddMemory(string memory) {
		if (!careerData.memories.Contains(memory))
			careerData.memories.Add(memory);
	}
}
