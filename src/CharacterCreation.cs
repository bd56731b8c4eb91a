/*
 * Builds a new character from a clan, a religion and a personality choice and starts a game with
 * it. Start reads the perk id lists, lays out one column of PerkButtons per category, selects the
 * first button in each and then subscribes the selection handlers. Each handler writes its id into
 * a fixed slot of tempChar.perks, refreshes text and visuals and recomputes epicPrice, which
 * Update shows every frame. StartGame charges epicPrice, fills in tempChar's perks, equipment and
 * skin, installs it as the player's character, unlocks paid perks, logs analytics and loads the
 * home region. Start must run before any handler, because the handlers index the arrays and slots
 * it creates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class CharacterCreation : MonoBehaviour 
{
	/// <summary>
	/// Entry i is the cost of the i-th level in SetCharacterPrice. Entry 0 is zero, so level 1 is
	/// free and level 2 costs 20 in total; levels past the end repeat the last entry.
	/// </summary>
	public static readonly int[] levelUpPrice = new int[] {0,20,30,50,100};

	/// <summary>
	/// Only Goto sets this; nothing in this class reads it.
	/// </summary>
	public int phase;
	/// <summary>
	/// Resized by UpdatePerks and kept apart from tempChar.perks, which holds the ids that
	/// StartGame uses.
	/// </summary>
	public string[] perks;
	public int level = 1;
	
	public CharacterData tempChar = new CharacterData();
	
	public PerkButton perkButtonPrefab;
	public Transform clanButtonPos;
	public Transform religionButtonPos;
	public Transform personalityButtonPos;
	
	public GenericButton toFirstPerkButton;
	public GenericButton startGameButton;
	
	public Renderer clanRenderer;
	public Material clanMatEagle;
	public Material clanMatElk;
	public Material clanMatBear;
	public Material clanMatClanless;
	
	public GameObject religionObjChristian;
	public GameObject religionObjPagan;
	
	/// <summary>
	/// Rebuilt from zero by SetCharacterPrice after every selection change, and charged in
	/// StartGame.
	/// </summary>
	public int epicPrice;
	public FinalizeCharacter finalizationMenu;
	public PerkSelectionMenu firstPerkSelectionMenu;
	
	private PerkButton[] clanButtons;
	private PerkButton[] religionButtons;
	private PerkButton[] personalityButtons;
	
	public PerkButton tempClan;
	public PerkButton tempReligion;
	public PerkButton tempPersonality;
	public GameObject	lockedPersonalityObject;
	public TextMesh		lockedPersonalityText;
	
	public TextMesh clanDesc;
	public TextMesh religionDesc;
	public TextMesh personlityDesc;
	
	public TextMesh[] priceDisplays;

    public bool reuseEquipment;

	void Start()
	{
		// Without a player no buttons are built and the button arrays stay null, which OnDisable
		// checks for.
		if (Player.Instance == null) return;

		//1. Create initial character (select clan, personality, religion)
		string[] tempClanIds = Perk.playerClanPerks;
		// Dictionary values are copied in enumeration order, and the first copied entry becomes
		// the default selection.
		string[] tempRelIds = new string[Perk.religionPerks.Count];
		Perk.religionPerks.Values.CopyTo(tempRelIds, 0);
		string[] tempPerIds = new string[Perk.personalityPerks.Count];
		Perk.personalityPerks.Values.CopyTo(tempPerIds, 0);
		
		// Level 2 needs both maxLevel above 1 and enough points for levelUpPrice[1]; with 15
		// points the character starts at level 1.
		if (Player.Instance.totalStats.maxLevel > 1
				&& Player.GetPlayerData().epicPoints >= levelUpPrice[1])
			level = 2;
		else 
			level = 1;
		tempChar.level = level;
		// Slots 0, 1 and 2 hold the clan, religion and personality ids set by the handlers;
		// StartGame also reads a fourth entry, perks[3].
		tempChar.perks = new System.Collections.Generic.List<string>();
		tempChar.perks.Add(string.Empty);
		tempChar.perks.Add(string.Empty);
		tempChar.perks.Add(string.Empty);
		tempChar.gender = Player.Instance.playerData.preferredGender;
		if (tempChar.gender == Gender.Male)
		{
			tempChar.name = Player.GetPlayerData ().defaultNameChristianMale;
		} else
		{
			tempChar.name = Player.GetPlayerData ().defaultNameChristianFemale;
		}
		
		//2. Create clan button set
		clanButtons = new PerkButton[tempClanIds.Length];
		for (int i = 0; i < tempClanIds.Length; i++)
		{
			// Each button sits one unit below the previous one, measured from the anchor.
			clanButtons[i] = MakePerkButton(tempClanIds[i],
			                                clanButtonPos,
			                                -(float)i*Vector3.up );
		}
		// Requires at least one clan id. The handlers are called directly here, before the press
		// events are subscribed, so every category has a valid default.
		SetTempClan(clanButtons[0]);
		
		//3. Create religion button set
		religionButtons = new PerkButton[tempRelIds.Length];
		for (int i = 0; i < tempRelIds.Length; i++)
		{
			religionButtons[i] = MakePerkButton(tempRelIds[i],
			                                    religionButtonPos,
			                                    -(float)i*Vector3.up );
		}
		SetTempReligion(religionButtons[0]);
		
		//4. Create personality button set
		personalityButtons = new PerkButton[tempPerIds.Length];
		for (int i = 0; i < tempPerIds.Length; i++)
		{
			personalityButtons[i] = MakePerkButton(tempPerIds[i],
			                                       personalityButtonPos,
			                                       -(float)i*Vector3.up );
		}
		SetTempPersonality(personalityButtons[0]);
		
		
		//5. Set clanbutton event handlers
		foreach (PerkButton button in clanButtons)
		{
			// Unity's bool conversion is false for destroyed objects as well as null ones.
			if (button)
				button.OnButtonPress += SetTempClan;
		}
		
		//6. Set religionbutton event handlers
		foreach (PerkButton button in religionButtons)
		{
			if (button)
			button.OnButtonPress += SetTempReligion;
		}
		
		//7. Set personalitybutton event handlers
		foreach (PerkButton button in personalityButtons)
		{
			if (button)
				button.OnButtonPress += SetTempPersonality;
		}
	}
	
	/// <summary>
	/// Spawns the prefab at the anchor's world position plus the offset, parents it to the anchor,
	/// matches the anchor's rotation and binds it to the perk id.
	/// </summary>
	PerkButton MakePerkButton (string id, Transform pos, Vector3 offset)
	{
		PerkButton perkButton = Instantiate (perkButtonPrefab.gameObject, pos.position + offset, Quaternion.identity).GetComponent<PerkButton>();
		perkButton.transform.parent = pos;
		perkButton.transform.localRotation = Quaternion.identity;
		perkButton.Init(id);
		return perkButton;
	}
	
	void Update()
	{
		// Redrawn every frame, so a balance change made elsewhere shows at once.
		SetPriceDisplay();
	}
	
	void OnEnable()
	{
		if (Player.Instance == null) return;
		// Paired with the removals in OnDisable, so enabling the object again does not subscribe
		// twice.
		toFirstPerkButton.OnButtonPress += InitFirstPerkMenu;
		startGameButton.OnButtonPress += StartGame;
	}
	
	void OnDisable()
	{
		if (Player.Instance == null) return;
		if (clanButtons != null)
		{
			foreach (PerkButton button in clanButtons)
			{
				if (button)
					button.OnButtonPress -= SetTempClan;
			}
		}
		
		if (religionButtons != null)
		{
			foreach (PerkButton button in religionButtons)
			{
				if (button)
					button.OnButtonPress -= SetTempReligion;
			}
		}
		
		if (personalityButtons != null)
		{
			foreach (PerkButton button in personalityButtons)
			{
				if (button)
					button.OnButtonPress -= SetTempPersonality;
			}
		}
		toFirstPerkButton.OnButtonPress -= InitFirstPerkMenu;
		startGameButton.OnButtonPress -= StartGame;
	}
	

	/// <summary>
	/// Adds up the epicCost of the clan, religion, personality and first-perk selection, the unlock
	/// price of a locked personality or selection (which depends on totalGlory), and one
	/// levelUpPrice per level. With zero-cost perks at level 7 the total is 0+20+30+50+100+100+100
	/// = 400.
	/// </summary>
	public void SetCharacterPrice ()
	{
		epicPrice = 0;
		if (tempClan != null)
		{
			epicPrice += Perk.Get (tempClan.id).epicCost;
		}
		if (tempReligion != null)
		{
			epicPrice += Perk.Get (tempReligion.id).epicCost;
		}
		if (tempPersonality != null)
		{
			epicPrice += Perk.Get (tempPersonality.id).epicCost;
			if (tempPersonality.isLocked)
			{
				epicPrice += UnlockManager.GetPerkPrice(tempPersonality.id, Player.Instance.totalStats.totalGlory);
			}
		}
		// The null check covers an empty selection, but firstPerkSelectionMenu itself must be
		// assigned.
		if (firstPerkSelectionMenu.selection != null)
		{
			epicPrice += Perk.Get (firstPerkSelectionMenu.selection.id).epicCost;
			if (firstPerkSelectionMenu.selection.isLocked)
			{
				epicPrice += UnlockManager.GetPerkPrice(firstPerkSelectionMenu.selection.id, Player.Instance.totalStats.totalGlory);
			}
		}
		for (int i = 0; i < tempChar.level; i++)
		{
			if (i < levelUpPrice.Length)
				epicPrice += levelUpPrice[i];
			else
				epicPrice += levelUpPrice[levelUpPrice.Length - 1];
		}
	}
	
	
	public void SetPriceDisplay ()
	{
		for (int i = 0; i < priceDisplays.Length; i++)
		{
			if (priceDisplays[i] != null && Player.GetPlayerData() != null)
				priceDisplays[i].text = "Character Cost €"+ epicPrice+"\nCurrent €"+Player.GetPlayerData().epicPoints;
		}
	}
	
	public void InitFirstPerkMenu (GenericButton button)
	{
		InitPerkMenu (firstPerkSelectionMenu);
		SetCharacterPrice();
	}
	
	public void InitPerkMenu (PerkSelectionMenu menu)
	{
		// Re-initialises the menu with its own number before the price is recomputed.
		menu.Init (menu.number);
		SetCharacterPrice();
	}

	void StartGame(GenericButton button)
	{
		// This method changes nothing when a load is in progress or when PayEpic fails, so a
		// failed payment leaves the player's character untouched.
		if (LoadingScreen.loading) return;
		
		if (Debug.isDebugBuild)
			Debug.Log("Paying for the character " + epicPrice);
		if (!Player.PayEpic(epicPrice)) return;
	
        string equip = null;
		// Every slot goes through AddPerk, and a perk's equipment is appended only when
		// CharacterFactory returns one.
		for (int i = 0; i < tempChar.perks.Count; i++)
        {
			tempChar.AddPerk(tempChar.perks[i]);
            equip = CharacterFactory.GetPerkEquipment(tempChar.perks[i]);
            if (equip != null)
                tempChar.equipment.Add(equip);
        }
        
        List<string> unlocks = EquipmentPersistentData.GetUnlocks();
        for (int i = 0; i < unlocks.Count; i++)
        {
        	tempChar.equipment.Add(unlocks[i]);
    	}

        string skin;

		// Only female characters get a model set here; male characters keep tempChar's existing
		// model.
		if (tempChar.gender == Gender.Female)
		{
			tempChar.model = "BasicWarriorFemale";
			skin = "warrior_female_ordinary";
		} else
		{
			skin = "warrior_plain";
		}

        tempChar.availableSkins = new List<string> { skin };

        if (reuseEquipment)
        {
            // Copies the current character's selected equipment, leaving out any item whose name
            // contains beard_ when the new character is not male.
            foreach (string equipment in Player.GetCharacterData().selectedEquipment)
            {
                if (tempChar.gender == Gender.Male || !equipment.Contains("beard_")) // dont re-use beard with female char
                {
                    tempChar.selectedEquipment.Add(equipment);
                }
            }

            // The old texture is kept only when the gender is unchanged.
            if (tempChar.gender == Player.GetCharacterData().gender)
            {
                tempChar.Texture = Player.GetCharacterData().Texture;
            }
        }
        else
        {
            // availableSkins always holds the one skin added above, so that skin becomes the
            // texture.
            if (tempChar.availableSkins.Count > 0)
                tempChar.Texture = tempChar.availableSkins[tempChar.availableSkins.Count - 1]; //set skin before making equipment
        	tempChar.SelectBasicEquipment();
        }
    	// Set only after perks, equipment and texture are complete.
    	Player.SetNewCharacter(tempChar);
        
        if (AdventureManager.Instance)
            AdventureManager.Instance.Clear();
        
        // Unlike SetCharacterPrice, these lines do not check for null, so a personality and a
        // first-perk selection must exist by now.
        if (tempPersonality.isLocked)
        {
			UnlockManager.UnlockPerk(tempPersonality.id);
		}
        
        if (firstPerkSelectionMenu.selection.isLocked)
        {
			UnlockManager.UnlockPerk(firstPerkSelectionMenu.selection.id);
		}
        
        GenericOpponent.ClearOpponents();
		
		
		string eventId = "game_started";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("clan", tempChar.clan.ToString());
		parameters.Add("religion", tempChar.religion.ToString());
		parameters.Add("personality", tempChar.personality.ToString());
		// Reading index 3 requires tempChar.perks to have a fourth entry by this point.
		parameters.Add("startingperk", tempChar.perks[3]);
		parameters.Add("startinglevel", tempChar.level.ToString());
		GameStats.Log(eventId,parameters, false);
		
		// A spend event is logged only when something was charged.
		if (epicPrice > 0)
		{
			string purchaseevent = "use_epic";
			parameters = new Dictionary<string, string>();
			parameters.Add("amount", epicPrice.ToString());
			parameters.Add("context", "startlevels");
			GameStats.Log(purchaseevent,parameters, false);
		}
    	Region.LoadRegion (RegionId.Home);
	}

	/// <summary>
	/// Clears the highlight on every clan button, then selects the pressed one. The cast requires
	/// the sender to be a PerkButton, and the id chooses the banner material; an unmatched id hides
	/// the renderer.
	/// </summary>
	void SetTempClan(GenericButton button)
	{
		for (int i = 0; i < clanButtons.Length; i++)
		{
			clanButtons[i].UnSelect();
		}
		tempClan = (PerkButton)button;
		tempClan.Select();
		clanDesc.text = FormatString(Perk.Get (tempClan.id).GetDescription (tempChar)
			+ "\n\n" + Perk.GetEffectText(tempClan.id), 40);
		tempChar.perks[0] = tempClan.id;
		
		if (tempClan.id == "elk_clan")
		{
			clanRenderer.enabled = true;
    		clanRenderer.material = clanMatElk;
		} else if (tempClan.id == "eagle_clan")
		{
			clanRenderer.enabled = true;
    		clanRenderer.material = clanMatEagle;
		} else if (tempClan.id == "bear_clan")
		{
			clanRenderer.enabled = true;
    		clanRenderer.material = clanMatBear;
		} else
		{
			clanRenderer.enabled = false;
		}

        SetCharacterPrice();
	}
	
	/// <summary>
	/// The religion id sets the religion enum and the visible object. The default name is then
	/// looked up by religion and gender, and the finalization menu refreshes its name.
	/// </summary>
	void SetTempReligion(GenericButton button)
	{
		for (int i = 0; i < religionButtons.Length; i++)
		{
			religionButtons[i].UnSelect();
		}
		tempReligion = (PerkButton)button;
		tempReligion.Select();
		religionDesc.text = FormatString(Perk.Get (tempReligion.id).GetDescription (tempChar)
			+ "\n\n" + Perk.GetEffectText(tempReligion.id), 40);
		tempChar.perks[1] = tempReligion.id;

		if (tempReligion.id == "christian")
		{
			religionObjChristian.SetActive(true);
			religionObjPagan.SetActive(false);
			tempChar.religion = Religion.Christian;
		} else if (tempReligion.id == "pagan")
		{
			religionObjChristian.SetActive(false);
			religionObjPagan.SetActive(true);
			tempChar.religion = Religion.Pagan;
		} else 
		{
			religionObjChristian.SetActive(false);
			religionObjPagan.SetActive(false);
			tempChar.religion = Religion.Worldly;
		}
		tempChar.name = Player.GetPlayerData().GetDefaultName(tempChar.religion, tempChar.gender);
		finalizationMenu.SetDefaultName();
        SetCharacterPrice();
	}
	
	/// <summary>
	/// A locked personality can still be chosen: its lock text is shown, and SetCharacterPrice adds
	/// its unlock price.
	/// </summary>
	void SetTempPersonality(GenericButton button)
	{
		for (int i = 0; i < personalityButtons.Length; i++)
		{
			personalityButtons[i].UnSelect();
		}
		tempPersonality = (PerkButton)button;
		tempPersonality.Select();

		if (tempPersonality.isLocked)
		{
			lockedPersonalityObject.SetActive(true);
			lockedPersonalityText.text = UnlockManager.GetPerkLockText(tempPersonality.id, Player.Instance.totalStats.totalGlory);
		} 
		else
		{
			lockedPersonalityObject.SetActive(false);
		}
		personlityDesc.text = FormatString(Perk.Get (tempPersonality.id).GetDescription (tempChar)
			+ "\n\n" + Perk.GetEffectText(tempPersonality.id), 40);
		personlityDesc.text = FormatString(Perk.Get (tempPersonality.id).GetDescription (tempChar)
			+ "\n\n" + Perk.GetEffectText(tempPersonality.id), 40);
		tempChar.perks[2] = tempPersonality.id;
		SetCharacterPrice();
	}
	
	/// <summary>
	/// Resizes perks to level+3 while keeping the entries that fit. For example, level 2 gives five
	/// slots with the new ones null, and shrinking drops the entries at the end.
	/// </summary>
	public void UpdatePerks()
	{
		string[] newTitles = new string[level + 3];
		for (int i = 0; i < perks.Length && i < newTitles.Length; i++)
		{
			newTitles[i] = perks[i];
		}
		perks = newTitles;
		SetCharacterPrice();
	}
	
	public void Goto (int phase)
	{
		this.phase = phase;
	}

	/// <summary>
	/// Stores the name under tempChar's religion and the gender passed in, which may differ from
	/// tempChar.gender.
	/// </summary>
	public void SetDefaultName (string newName, Gender gender)
	{
		tempChar.name = newName;
		finalizationMenu.nameMesh.text = newName;
		Player.GetPlayerData().SetDefaultName(newName, tempChar.religion, gender);
		if (Debug.isDebugBuild)
		{
			Debug.Log ("Name set to " + finalizationMenu.nameMesh.text);
		}
	}

	/// <summary>
	/// Word-wraps text so that lines stay within maxLength where possible, splitting only on
	/// spaces. count tracks the length of the current line. For example, with maxLength 10, "hello
	/// big world" gives hello (5), then big (5+4=9, stays), then world (9+6=15, wraps), producing
	/// "hello big\nworld". Empty input returns an empty string.
	/// </summary>
	public static string FormatString(string text, int maxLength)
	{
		string formatted = string.Empty;
		int count = 0;
		string[] words = text.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);

		string built = string.Empty;
		for (int i = 0; i < words.Length; i++)
		{
			string s = words[i].Trim();
			if (i == 0)
			{
				built += words[0];
				formatted = built;
				// For a word with no newline, LastIndexOf gives -1, so count becomes the word's
				// full length.
				count = s.Length - s.LastIndexOf('\n') - 1;
				continue;
			}

			// The word's part before its first line break still goes on the current line.
			int head = s.Contains("\n") ? s.IndexOf('\n') : s.Length;
			// The +1 counts the joining space.
			count += head+1;

			if (count <= maxLength)
			{
				built = built + " "+ s;
			}
			else
			{
				// After a wrap the new line holds only the word's text before its first newline.
				count = head;
				built = built +"\n"+ s;
			}
			if (s.Contains("\n"))
			{
				// If the word contains a newline, only the text after its last newline stays on
				// the current line.
				count = s.Length - s.LastIndexOf('\n') - 1;
			}
			formatted = built;
		}
		return formatted;
	}
}
