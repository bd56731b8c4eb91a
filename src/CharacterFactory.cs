/*
 * Builds warrior game objects from CharacterData for three uses: a home character, a posed ragdoll
 * and a combat character. Each path instantiates a prefab chosen by GetCharacterPrefab and
 * attaches CombatData. It adds any equipment granted by the character's perks to the data's
 * equipment list, calls SetEquipmentPerks and applies a skin material. The pose and combat paths
 * first replace data whose name starts with "_" with generic opponent data. Pose then turns off
 * control and physics, while combat settles a weapon class and swaps animation clips. The static
 * Instance lets other code reach the component.
 */
using UnityEngine;
using System;

using System.Runtime.InteropServices;

public class CharacterFactory : MonoBehaviour
{
	/// <summary>
	/// Scale used by GetEquipment for female characters, so an item with localScale 1 ends at 0.9.
	/// </summary>
	public const float femaleSizeFactor = 0.9f;

	public GameObject baseCharacterPrefab;
	public GameObject baseFemaleCharacterPrefab;

	/// <summary>
	/// Alternative clips that fighting-style perks swap in, and that axe or mace wielders use for
	/// the careful attack.
	/// </summary>
	public AnimationClip altGuard;
	public AnimationClip altPower;
	public AnimationClip altFast;
	public AnimationClip altCareful;

	/// <summary>
	/// These replace the guard and all three attack clips whenever the combat weapon class is
	/// Spear.
	/// </summary>
	public AnimationClip spearGuard;
	public AnimationClip spearPower;
	public AnimationClip spearFast;
	public AnimationClip spearCareful;


	/// <summary>
	/// Assigned in both OnEnable and Awake, so it holds whichever instance ran either callback
	/// last.
	/// </summary>
	public static CharacterFactory Instance { get; private set; }

	private void OnEnable()
	{
		Instance = this;
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		// Perks are loaded only when no building perk list exists yet, which avoids reloading them
		// on every Start.
		if (Perk.GetAvailableBuildingPerkList() == null) {
			Perk.LoadPerks ();
		}
	}

	/// <summary>
	/// Unlike the pose and combat paths, there is no null check and no "_" name substitution here.
	/// The passed data is changed in place because its equipment list can grow.
	/// </summary>
	public GameObject GetHomeCharacter(CharacterData data)
	{
		GameObject characterObject = GameObject.Instantiate (GetCharacterPrefab (data));
		Warrior war = characterObject.GetComponent<Warrior> ();
		war.combatData = new CombatData (data);

		string equp;
		// Empty perk ids are skipped. Only perks with an entry in the equipment map add an item,
		// and the Contains check keeps repeated calls on the same data from adding duplicates.
		foreach (string perk in data.perks) {
			if (perk == string.Empty) {
				continue;
			}

			equp = GetPerkEquipment (perk);

			if (equp != null && !data.equipment.Contains (equp)) {
				data.equipment.Add (equp);
			}
		}

		war.characterData = data;

		// Runs after the perk equipment has been added, so it sees the extended list.
		war.characterData.SetEquipmentPerks ();

		SetMaterial (war);

		return characterObject;
	}

	public GameObject GetPoseCharacter(CharacterData data)
	{
		if (data == null) {
			if (Debug.isDebugBuild)
				Debug.LogWarning ("NULL characterdata");

			return null;
		}

		// A leading underscore marks a placeholder. From here on the generic replacement data is
		// used instead of the caller's object.
		if (data.name != null && data.name.Length > 0 && data.name.Substring (0, 1) == "_") {
			data = GetGenericCharacterData (data);
		}

		if (Debug.isDebugBuild)
			Debug.Log ("Creating character " + data.name + " with " + data.perks.Count + " perks");

		GameObject characterObject = GameObject.Instantiate (GetCharacterPrefab (data));
		Warrior ai = characterObject.GetComponent<Warrior> ();
		ai.combatData = new CombatData (data);

		string equp;
		foreach (string perk in data.perks) {
			if (perk == string.Empty) {
				continue;
			}

			equp = GetPerkEquipment (perk);

			if (equp != null && !data.equipment.Contains (equp)) {
				data.equipment.Add (equp);
			}
		}

		ai.characterData = data;

		ai.characterData.SetEquipmentPerks ();

		SetMaterial (ai);

		// Each style check is independent, so a character with several style perks gets every
		// matching clip.
		if (data.perks.Contains ("fighting_style_aggressive")) {
			ai.attackPower = altPower;
		}
			
		if (data.perks.Contains ("fighting_style_balanced")) {
			ai.attackFast = altFast;
		}

		if (data.perks.Contains ("fighting_style_defensive")) {
			ai.guard = altGuard;
		}

		//No AI whatsoever -- just ragdoll
		ai.enabled = false;
		// With the controller and outline turned off and the Rigidbody removed, the posed object
		// has no movement control or physics body of its own.
		ai.GetComponent<CharacterController> ().enabled = false;
		ai.GetComponent<OutlineColorManager> ().enabled = false;
		Destroy(ai.GetComponent<Rigidbody> ());

		return characterObject;
	}

	/// <summary>
	/// A null or empty model falls back to the gendered base prefab. Otherwise the prefab is loaded
	/// from Resources under "CharacterModels/" plus the model name.
	/// </summary>
	private GameObject GetCharacterPrefab(CharacterData data)
	{
		GameObject characterPrefab;

		if (string.IsNullOrEmpty (data.model)) {
			//Default to gendered model if no custom model
			if (data.gender == Gender.Female) {
				characterPrefab = baseFemaleCharacterPrefab;
			} else {
				characterPrefab = baseCharacterPrefab;
			}
		} else {
			//Load character model from resource peth
			characterPrefab = Resources.Load<GameObject>("CharacterModels/" + data.model);
		}
		return characterPrefab;
	}

	/// <summary>
	/// Same build steps as the pose path, but the character stays active and gets weapon-specific
	/// animations.
	/// </summary>
	public GameObject GetCombatCharacter(CharacterData data)
	{
		if (data == null) {
			if (Debug.isDebugBuild)
				Debug.LogWarning ("NULL characterdata");

			return null;
		}

		if (data.name != null && data.name.Length > 0 && data.name.Substring (0, 1) == "_") {
			data = GetGenericCharacterData (data);
		}

		if (Debug.isDebugBuild)
			Debug.Log ("Creating character " + data.name + " with " + data.perks.Count + " perks");

		GameObject characterObject = GameObject.Instantiate (GetCharacterPrefab (data));
		Warrior ai = characterObject.GetComponent<Warrior> ();
		ai.combatData = new CombatData (data);

		string equp;
		foreach (string perk in data.perks) {
			if (perk == string.Empty) {
				continue;
			}

			equp = GetPerkEquipment (perk);

			if (equp != null && !data.equipment.Contains (equp)) {
				data.equipment.Add (equp);
			}
		}

		ai.characterData = data;

		ai.characterData.SetEquipmentPerks ();

		SetMaterial (ai);

		// An equipped weapon component decides the class. Otherwise the first selected item
		// matching a rule wins, with rules tested in the order spear_, axe_, saex or knife_,
		// sword, mace_. For example, "knife_sword" becomes Knife because the knife rule is checked
		// before the sword rule.
		WeaponClass weaponClass = WeaponClass.Undefined;
		if (ai.weapon != null) {
			weaponClass = ai.weapon.weaponClass;
		} else {
			for (int i = 0; i < ai.characterData.selectedEquipment.Count; i++) {
				if (ai.characterData.selectedEquipment [i].StartsWith ("spear_")) {
					weaponClass = WeaponClass.Spear;
					break;
				}
				if (ai.characterData.selectedEquipment [i].StartsWith ("axe_")) {
					weaponClass = WeaponClass.Axe;
					break;
				}
				if (ai.characterData.selectedEquipment [i].Contains ("saex") || ai.characterData.selectedEquipment [i].StartsWith ("knife_")) {
					weaponClass = WeaponClass.Knife;
					break;
				}
				if (ai.characterData.selectedEquipment [i].Contains ("sword")) {
					weaponClass = WeaponClass.Sword;
					break;
				}
				if (ai.characterData.selectedEquipment [i].StartsWith ("mace_")) {
					weaponClass = WeaponClass.Mace;
					break;
				}
			}
		}

		// Falling back to "basicsword" means every combat character leaves here with a defined
		// weapon class.
		if (weaponClass == WeaponClass.Undefined) {
			//Failsafe
			ai.characterData.selectedEquipment.Add ("basicsword");
			weaponClass = WeaponClass.Sword;
		}

		//Override with weapon-specific animations
		if (weaponClass == WeaponClass.Spear) {
			ai.guard = spearGuard;
			ai.attackFast = spearFast;
			ai.attackCarefulFast = spearCareful;
			ai.attackPower = spearPower;
		} else {
			if (weaponClass == WeaponClass.Axe || weaponClass == WeaponClass.Mace) {
				ai.attackCarefulFast = altCareful;
			}

			if (data.perks.Contains ("fighting_style_aggressive")) {
				ai.attackPower = altPower;
			}

			if (data.perks.Contains ("fighting_style_balanced")) {
				ai.attackFast = altFast;
			}

			if (data.perks.Contains ("fighting_style_defensive")) {
				ai.guard = altGuard;
			}
		}
			
		return characterObject;
	}

	/// <summary>
	/// The id is trimmed and loaded from "Equipment/"; a missing asset returns null. With
	/// instantiate false the prefab asset itself is returned. Resizing applies only to instantiated
	/// items with an Equipment component whose slot is neither ShieldHand nor None.
	/// </summary>
	public static GameObject GetEquipment(string id, bool instantiate, bool resizeForFemale)
	{
		id = id.Trim ();
		GameObject equipmentPrefab = Resources.Load ("Equipment/" + id) as GameObject;

		if (equipmentPrefab) {
			if (instantiate) {
				GameObject eo = GameObject.Instantiate (equipmentPrefab);
				Equipment eq = eo.GetComponent<Equipment> ();

				if (resizeForFemale && eq != null && eq.slot != Equipment.Slot.ShieldHand &&
				                                    eq.slot != Equipment.Slot.None) {
					eo.transform.localScale *= femaleSizeFactor;
				}

				return eo;
			} else {
				return equipmentPrefab;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns null when the perk has no entry in Equipment.perkEquipment, which the builders treat
	/// as "no item".
	/// </summary>
	public static string GetPerkEquipment(string perkId)
	{
		string equpString = null;

		if (Equipment.perkEquipment.ContainsKey (perkId)) {
			equpString = Equipment.perkEquipment [perkId];
		}

		return equpString;
	}

	public static CharacterData GetGenericCharacterData(CharacterData baseData)
	{
		return GenericOpponent.GetGenericCharacterData (baseData);
	}

	/// <summary>
	/// The prefab's own material is kept unless Texture holds non-whitespace text. A
	/// whitespace-only value such as "  " trims to empty and is skipped.
	/// </summary>
	public static void SetMaterial(Warrior warrior)
	{
		if (warrior.characterData.Texture != null && warrior.characterData.Texture != string.Empty
		    && warrior.characterData.Texture.Trim() != string.Empty) {

			warrior.mainRenderer.material = CharacterSkinManager.GetMaterial (warrior.characterData);

		}
	}
}
