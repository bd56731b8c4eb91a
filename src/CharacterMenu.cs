/*
 * Shows a character sheet with text, progress bars, a health readout and a posed 3D model, for
 * either the player's own character or an opponent. Open loads the "CharacterView" prefab from
 * Resources, instantiates it and calls Initialize. Initialize stores the data, hides the world if
 * it is showing, locks game input and calls Refresh. Refresh fills the texts and bars, hands the
 * data to the main view controller and health panel, and rebuilds the model through MakeCharacter.
 * In the "CharacterViewBuilder" scene the menu loads the player itself during Awake or Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CharacterMenu : MonoBehaviour {
	[SerializeField] Text nameText = null;
	[SerializeField] Text levelText = null;
	[SerializeField] Text factionText = null;
	[SerializeField] Text ageText = null;
	[SerializeField] Text epicPointsText = null;
	[SerializeField] Text silverText = null;
	[SerializeField] Image experienceFill = null;
	[SerializeField] Image ageFill = null;

	[SerializeField] CharacterMainViewController mainViewController = null;

	[SerializeField] Transform previewTransform = null;

	[SerializeField] CharacterMenuHealthPanel healthDisplay = null;

	[SerializeField] Transform warriorPos = null;
	[SerializeField] Transform weaponPos = null;
	[SerializeField] Transform weaponPosInvertedPos = null;
	[SerializeField] Transform shieldPos = null;

	/// <summary>
	/// Disabled by Initialize when the menu shows an opponent; nothing in this class turns them
	/// back on.
	/// </summary>
	[SerializeField] GameObject[] hideInOpponentView = null;

	/// <summary>
	/// The posed model currently shown; MakeCharacter destroys it before creating a new one.
	/// </summary>
	GameObject characterObject;
	CareerData career;
	CharacterData character;
	/// <summary>
	/// Holds at most one previewed item; PreviewEquipment destroys the previous one before making
	/// another.
	/// </summary>
	GameObject previewedEquipment;

	public Action closeCallBack;

	/// <summary>
	/// Used both as the Resources path in Open and as the argument passed to Store.Open.
	/// </summary>
	const string prefabName = "CharacterView";

	/// <summary>
	/// playerLoaded is cleared in Awake when no Player instance exists yet, so Start loads the
	/// player instead; handleWorldHiding records whether this menu hid the world, so Close only
	/// undoes its own hiding.
	/// </summary>
	bool playerLoaded = true, handleWorldHiding, isOpponent;

	CharacterData opponent;

	/// <summary>
	/// Returns without any effect if the prefab cannot be loaded, and the close callback is
	/// assigned before Initialize runs.
	/// </summary>
	public static void Open(CareerData careerData, CharacterData character, Action closeCallBack, bool forOpponent, CharacterData opponent = null)
	{
		if (string.IsNullOrEmpty(prefabName))
		{
			return;
		}
		
		GameObject prefab = Resources.Load(prefabName) as GameObject;

		if (prefab == null)
		{
			return;
		}

		GameObject menuObject = Instantiate(prefab);

		CharacterMenu menu = menuObject.GetComponent<CharacterMenu>();
		menu.closeCallBack = closeCallBack;
		menu.Initialize(careerData, character, forOpponent, opponent);
	}

	/// <summary>
	/// Only acts in the builder scene: it unpauses the game and loads the player now if a Player
	/// instance exists, otherwise it defers loading to Start.
	/// </summary>
	void Awake()
	{
		if (SceneManager.GetActiveScene().name == "CharacterViewBuilder")
		{
			Game.Instance.SetPause(false);

			if (Player.Instance != null)
			{
				Player.Load();
			}
			else
			{
				playerLoaded = false;
			}
		}
	}

	void Start()
	{
		if (SceneManager.GetActiveScene().name == "CharacterViewBuilder")
		{
			if (!playerLoaded)
			{
				Player.Load();
			}

			LoadPlayer();
		}
	}

	void LoadPlayer()
	{
		CharacterData cd = Player.GetCharacterData();
		CareerData career = Player.GetCareerData();

		Initialize(career, cd, false, null);
	}

	/// <summary>
	/// Builds the generic character "_generic_random_hard_old" with a fresh, empty career and shows
	/// it in opponent mode.
	/// </summary>
	void LoadRandomOpponent()
	{
		CareerData career = new CareerData();
		CharacterData opponent = GenericOpponent.GetGenericCharacterData(new CharacterData { name = "_generic_random_hard_old" });

		// Default skin
		if (opponent.availableSkins == null || opponent.availableSkins.Count == 0 || string.IsNullOrEmpty(opponent.availableSkins[0].Trim()))
		{
			opponent.availableSkins = new List<string>() { "warrior_plain" };
			opponent.Texture = "warrior_plain";
		}

		opponent.AutoSelectEquipment();

		Initialize(career, opponent, true, null);
	}

	/// <summary>
	/// With a null character it logs only in debug builds and returns before hiding the world or
	/// changing game state, so nothing is displayed.
	/// </summary>
	public void Initialize(CareerData careerData, CharacterData characterData, bool forOpponent, CharacterData opponent)
	{
		this.isOpponent = forOpponent;
		this.career = careerData;
		this.character = characterData;
		this.opponent = opponent;

		if (character == null)
		{
			if (GameVersion.ShouldDebug())
			{
				Debug.LogError("Null character!");
			}

			return;
		}

		// The world is hidden only if it is visible now. For example, if another screen already
		// hid it, this flag stays false and Close leaves the world hidden.
		handleWorldHiding = !ScreenManager.IsWorldHidden;

		if (handleWorldHiding)
		{
			ScreenManager.HideWorld();
		}

		Game.Instance.State = Gamestate.Uninteractive;
		
		if (forOpponent)
		{
			for (int i = 0; i < hideInOpponentView.Length; i++)
			{
				hideInOpponentView[i].SetActive(false);
			}
		}

		Refresh();

		return;
	}

	void Update()
	{
		// Escape is handled only while RenderOnGUI is set. Back() is called last, and a true
		// result counts as handled inside the view, so the menu closes only when Back() returns
		// false.
		if (Input.GetKeyUp(KeyCode.Escape) && ScreenManager.RenderOnGUI && !mainViewController.Back())
		{
			Close();
		}
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the callback, asset unload and save below
	/// still run while this object exists.
	/// </summary>
	public void Close()
	{
		if (handleWorldHiding)
		{
			ScreenManager.ShowWorld();
		}

		Destroy(gameObject);

		if (closeCallBack != null)
		{
			closeCallBack();
		}
	
		// Free up memory everytime this closes, as it's possible it used lots of memory with full construction of warrior, etc.

		Resources.UnloadUnusedAssets();
		SaveManager.Instance.Save(false);
	}

	/// <summary>
	/// Assumes perks[0] is the clan perk whenever the clan isn't Clanless, and perks[1] is the
	/// religion perk whenever the religion isn't Worldly. The faction text starts with a space.
	/// Examples: clanless and worldly gives " warrior"; a clan and worldly gives " &lt;clan
	/// perk&gt; member"; a clan and a religion gives " &lt;clan perk&gt; &lt;religion perk&gt;".
	/// </summary>
	public void Refresh()
	{
		nameText.text = character.name;
		levelText.text = "Level " + character.level;

		string facCulture = string.Empty;

		if (character.clan != Clan.Clanless)
		{
			facCulture += " " + Perk.Get(character.perks[0]).name;
		}

		if (character.religion != Religion.Worldly)
		{
			facCulture += " " + Perk.Get(character.perks[1]).name;
		}
		else
		{
			if (character.clan != Clan.Clanless)
			{
				facCulture += " member";
			}
			else
			{
				facCulture += " warrior";
			}
		}

		factionText.text = facCulture;

		// Darkness characters always show "Ancient", whatever their aging value.
		if (character.clan == Clan.Darkness)
		{
			ageText.text = "Ancient";
		}
		else
		{
			ageText.text = Aging.GetAgeTitle(character.aging);
		}
		
		// Progress bars and currency are shown only for the player's own character; an opponent
		// gets an empty experience bar.
		if (!isOpponent) {
			float expForNextLevel = Experience.GetExpForNextLevel(character.level, career.version);
			// Multiplying by 1f forces float division; for example, 50 experience toward a
			// 200-point level fills a quarter of the bar.
			experienceFill.fillAmount = 1f * career.experience / expForNextLevel;

			float ageGainForNextAge = Aging.GetAgingPointsToAgeAmount(character.aging, career.version);
			// This is the size of the current age band: the threshold for aging+1 minus the
			// threshold for aging. For example, with thresholds 100 and 160 and 130 aging points,
			// the fill is (130-100)/(160-100) = 0.5.
			float ageGainForNextNextAge = Aging.GetAgingPointsToAgeAmount(character.aging + 1, career.version) - ageGainForNextAge;
			float characterAgeGain = Aging.GetAgingPoints(career, character) - ageGainForNextAge;
			ageFill.fillAmount = characterAgeGain / ageGainForNextNextAge;

			RefreshEpic();
			RefreshMoney();
		}
		else
		{
			experienceFill.fillAmount = 0;
		}

		// The fourth argument is true only for the player's own character.
		mainViewController.Initialize(character, career, this, !isOpponent, opponent);
		healthDisplay.SetCharacter(character);
		MakeCharacter();

		return;
	}

	public void RefreshEpic()
	{
		epicPointsText.text = "€ " + Player.GetPlayerData().epicPoints;
	}

	public void RefreshMoney()
	{
		silverText.text = "$ " + career.money;
	}
	
	/// <summary>
	/// Clears the old model and every child under the three weapon and shield mounts, so repeated
	/// refreshes don't stack models.
	/// </summary>
	public void MakeCharacter()
	{
		if (characterObject != null)
		{
			Destroy(characterObject);
		}

		foreach (Transform child in weaponPos)
		{
			Destroy(child.gameObject);
		}
		
		foreach (Transform child in weaponPosInvertedPos)
		{
			Destroy(child.gameObject);
		}
		
		foreach (Transform child in shieldPos)
		{
			Destroy(child.gameObject);
		}

		characterObject = CharacterFactory.Instance.GetPoseCharacter(character);
		Warrior warrior = characterObject.GetComponent<Warrior>();
		characterObject.transform.parent = warriorPos;
		characterObject.transform.position = warriorPos.position;
		characterObject.transform.rotation = warriorPos.rotation;

		warrior.Init();
		warrior.InitEquipment(false);

		// If either slot is empty after the first pass, equipment is auto-selected and applied
		// again. The code below then uses both weapon and shield without a null check.
		if (warrior.weapon == null || warrior.shield == null)
		{
			character.AutoSelectEquipment();
			warrior.InitEquipment(false);
		}

		SetLayerRecursively(characterObject, warriorPos.gameObject.layer);

		// Spears go to the inverted mount and every other weapon class to weaponPos. With
		// SetParent(..., false) the item keeps its local position and rotation, so it takes the
		// mount's pose.
		if (warrior.weapon.weaponClass == WeaponClass.Spear)
		{
			warrior.weapon.transform.SetParent(weaponPosInvertedPos, false);
		}
		else
		{
			warrior.weapon.transform.SetParent(weaponPos, false);
		}

		warrior.shield.transform.SetParent(shieldPos, false);
	}

	/// <summary>
	/// Subscribes before opening the store and hides this menu. OnReturnFromStore unsubscribes,
	/// shows the menu again and refreshes it so the silver and epic point totals update.
	/// </summary>
	public void OpenSilverStore()
	{
        Store.OnExitStore += OnReturnFromStore;
        Store.Open(StoreInstanceManager.Page.EpicPointsToSilverCoins, prefabName);
        gameObject.SetActive(false);
	}

	public void OpenEpicStore()
	{
        Store.OnExitStore += OnReturnFromStore;
        Store.Open(StoreInstanceManager.Page.EpicPoints, prefabName);
        gameObject.SetActive(false);
	}

    void OnReturnFromStore()
    {
        Store.OnExitStore -= OnReturnFromStore;

        // Uses Unity's destroyed-object check, so a menu destroyed while the store was open is not
        // reactivated.
        if (gameObject)
        {
            gameObject.SetActive(true);
        }

        Refresh();
    }

	/// <summary>
	/// Passing null only removes the current preview. Every call ends by reapplying the character's
	/// skin.
	/// </summary>
	public void PreviewEquipment(Equipment eq)
	{
		if (previewedEquipment != null)
		{
			Destroy(previewedEquipment);
		}

		if (eq != null)
		{
			previewedEquipment = CharacterFactory.GetEquipment(eq.id, true, character.gender == Gender.Female);

			Transform eqTransform = previewedEquipment.GetComponent<Transform>();

			eqTransform.parent = previewTransform;
			eqTransform.localPosition = Vector3.zero;
			
			if (eq.slot == Equipment.Slot.Chest)
			{
				// Chest items are flipped 180 degrees about the X axis for display.
				eqTransform.localEulerAngles += Vector3.right * 180;
			}

			// Scale down so it fits
			Renderer renderer = previewedEquipment.GetComponentInChildren<Renderer>();

			if (renderer != null)
			{
				// Scales by the inverse of the length of the world bounds diagonal; for example, a
				// diagonal of 2 gives a local scale of 0.5.
				float maxDimension = renderer.bounds.size.magnitude;

				eqTransform.localScale = Vector3.one / maxDimension;

				Vector3 offset = eqTransform.position - renderer.bounds.center;
				eqTransform.position += offset;
			}

			// Set layers

			SetLayerRecursively(previewedEquipment, warriorPos.gameObject.layer);
		}

		SetCharacterSkin(character.Texture);
	}

	/// <summary>
	/// Does nothing when no model exists, and keeps the current material when no material is found
	/// for the skin id.
	/// </summary>
	public void SetCharacterSkin(string skinId)
	{
		if (!characterObject)
		{
			return;
		}

		Warrior warrior = characterObject.GetComponent<Warrior>();

		var mat = CharacterSkinManager.GetMaterial(skinId);
		if (mat != null)
		{
			warrior.mainRenderer.material = mat;
		}
	}

	public static void SetLayerRecursively(GameObject go, int layerNumber)
	{
		// Passing true includes inactive children, so hidden parts also get the layer.
		foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = layerNumber;
		}
	}
}
