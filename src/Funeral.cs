/*
 * Builds the screen shown after a character dies. Start loads player, career, character and combat
 * data, or builds sample data in editor debug runs. It then settles a life title, prebuilds the
 * stats and graveyard text, and poses the dead warrior with weapon and shield at scene anchors.
 * OnGUI draws an immediate-mode menu chosen by menuState, which ViewCharacter, ViewStats and
 * ViewGraveyard switch while moving the main camera. The character view leads to stats, graveyard,
 * social panels, a screenshot coroutine tied to a saved callback through screenshotState, and a
 * delayed New Game button that saves GameOver and loads the main menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Funeral : MonoBehaviour
{
	/// <summary>
	/// Selects which OnGUI branch draws; Main and Screenshot draw no controls, so while a
	/// screenshot is taken the menu buttons are hidden.
	/// </summary>
	public enum MenuState
	{
		Main,
		Stats,
		Character,
		Screenshot,
		Achievements,
		Leaderboards,
		Graveyard
	}


	/// <summary>
	/// None shows the Take Screenshot button, Taking shows nothing in that spot, and Done shows the
	/// saved label; nothing here sets it back to None.
	/// </summary>
	private ScreenshotState screenshotState=ScreenshotState.None;
	[SerializeField] public MenuState menuState=MenuState.Main;
	public Texture textBg;
	public Transform mainCamPos;
	public Transform characterCamPos;
	public Warrior warrior;
	public Transform warriorPos,weaponPos,weaponPosAlt,shieldPos;
	public TextMesh nameTextObject;
	public TextMesh characterViewStatsObject;
	public GameObject screenshotDecorations;

	public GenericButton[] backToMainButtons;
	public bool generateTestData;

	private CareerData career;
	private PlayerData player;
	private CharacterData character;
	private string statsTitlesString,statsDataString;
	private Vector2 statsScrollPos;
	/// <summary>
	/// These start null and are built by appending one line per valid grave in Start; appending to
	/// null in C# yields just the appended string.
	/// </summary>
	private string graveyardNames,graveyardLevels,graveyardGlories,graveyardTimes;

	private LifeTitle lifeTitle;
	private CombatStats combat;
	private Rect achievementsArea,leaderboardArea,backButtonArea;
	/// <summary>
	/// Starts below the screen (y is 1.2 × height) and slides up in OnGUI to 0.87 × height; with a
	/// 1000 px tall screen it starts at y=1200 and is 400×100 px.
	/// </summary>
	private Rect continueButtonRect=new Rect(Screen.width*.5f-Screen.height*.18f,Screen.height*1.2f,Screen.height*.4f,Screen.height*.1f);
	private Rect groupRect;

	private enum ScreenshotState
	{
		None,
		Taking,
		Done
	}

	/// <summary>
	/// Data must be loaded before the title, text and posing steps below, since each of them reads
	/// career, character or combat.
	/// </summary>
	void Start()
	{


		// Sample data is used only when the inspector flag is set and this is both a debug build
		// and the editor; otherwise the real save data is read and the Funeral state is saved.
		if ((generateTestData && Debug.isDebugBuild) && Application.isEditor)
		{
			CreateDummyData();
		}
		else
		{
			player=Player.GetPlayerData();
			career=Player.GetCareerData();
			character=Player.GetCharacterData();
			combat=Player.GetCareerData().combatStats;
			AdventureManager.Instance.SaveState(PlayerData.State.Funeral);
		}

		// A stored title is reused; only when it is null or empty is a new one built from career
		// and character.
		lifeTitle=career.title; //get title too
		//check if title exists
		if (lifeTitle.title==null || lifeTitle.title==string.Empty)
		{
			LifeTitleFactory titleFactory=new LifeTitleFactory();
			lifeTitle=titleFactory.GetTitle(career,character);
		}

		statsTitlesString=CreateStatsTitles();
		statsDataString=CreateStatsData();

		// The posed warrior is set up with Init, marked not alive, equipped, and then its shield
		// and weapon are reparented to scene anchors with zeroed local transforms so each sits
		// exactly on its anchor.
		GameObject newWarriorGO=CharacterFactory.Instance.GetPoseCharacter(character);
		warrior=newWarriorGO.GetComponent<Warrior>();
		newWarriorGO.transform.position=warriorPos.position;
		newWarriorGO.transform.rotation=warriorPos.rotation;
		warrior.Init();
		warrior.IsAlive=false;
		warrior.InitEquipment(false);
		//position weapon and shield
		warrior.shield.transform.parent=shieldPos;
		warrior.shield.transform.localPosition=Vector3.zero;
		warrior.shield.transform.localRotation=Quaternion.identity;
		// Spears go to the alternate weapon anchor; every other weapon class uses weaponPos.
		if (warrior.weapon.weaponClass==WeaponClass.Spear)
		{
			warrior.weapon.transform.parent=weaponPosAlt;
		}
		else
		{
			warrior.weapon.transform.parent=weaponPos;
		}
		warrior.weapon.transform.localPosition=Vector3.zero;
		warrior.weapon.transform.localRotation=Quaternion.identity;

		nameTextObject.text=character.name + " " + lifeTitle.title;
		characterViewStatsObject.text=CreateMainText()+" \n\nGlory: "+career.glory+" - Victories: "+career.victories;

		//Graveyard list
		Graveyard graveyard=new Graveyard();
		// Invalid memories are skipped, and each column gets one line per kept grave so rows line
		// up across columns.
		List<CharacterMemory> memories=graveyard.GetCharactersSorted();
		for (int i=0; i<memories.Count; i++)
		{
			if (memories[i].isValid)
			{
				graveyardNames+=memories[i].Name+"\n";
				graveyardGlories+=memories[i].Glory+" Glory\n";
				graveyardTimes+=memories[i].TimeOfDeath.ToString()+"\n";
				graveyardLevels+=memories[i].Level+"\n";
			}
		}

		// Sizes scale with screen height and offsets mix width and height; at 1920×1080 the back
		// button is at x=744, y=939.6, 324×81. They are computed once here, so later resolution
		// changes are not reflected.
		achievementsArea=new Rect(Screen.width*.1f+Screen.height*.3f,Screen.height*.57f,Screen.height*.075f,Screen.height*.075f);
		leaderboardArea=new Rect(Screen.width*.15f+Screen.height*.375f,Screen.height*.57f,Screen.height*.075f,Screen.height*.075f);
		backButtonArea=new Rect(Screen.width*.5f-Screen.height*.2f,Screen.height*.87f,Screen.height*.3f,Screen.height*.075f);
		// Centred panel: at 1920×1080 it is x=528, y=108, 864×648.
		groupRect=new Rect(Screen.width*.5f-Screen.height*.4f,Screen.height*.1f,Screen.height*.8f,Screen.height*.6f);

		// The scene opens on the character view, which also places the camera.
		ViewCharacter();
	}

	void OnGUI()
	{
		// When ScreenManager reports that IMGUI should not render, nothing on this screen is drawn
		// or clickable.
		if (!ScreenManager.RenderOnGUI)
		{
			return;
		}

		ScreenManager.SetGUISkin();

		if (menuState==MenuState.Main)
		{

		}
		else if (menuState==MenuState.Stats)
		{
			// Content height comes from the titles column; the data column has the same 28 lines,
			// so one height fits both labels in the scroll view.
			float groupHeight=GUI.skin.GetStyle("funeralstats").CalcHeight(new GUIContent(statsTitlesString),groupRect.width*.98f);
			// statsScrollPos is shared with the graveyard view, so a scroll offset carries over
			// when switching between them.
			statsScrollPos=ScreenManager.GetScrollPos(statsScrollPos,new Rect(groupRect.x+groupRect.width*.11f,groupRect.y+groupRect.height*.1f,groupRect.width*.89f,groupRect.height*.88f),Vector2.zero,groupHeight);
			GUI.Box(groupRect,character.name+" "+lifeTitle.title,"boxSquareBlack");
			GUI.BeginScrollView(new Rect(groupRect.x+groupRect.width*.11f,groupRect.y+groupRect.height*.1f,groupRect.width*.89f,groupRect.height*.88f),statsScrollPos,new Rect(0,0,groupRect.width*.98f,groupHeight));
			GUI.Label(new Rect(0,0,groupRect.width*.48f,groupHeight),statsTitlesString,"funeralstats");
			GUI.Label(new Rect(groupRect.width*.49f,0,groupRect.width*.45f,groupHeight),statsDataString,"funeralstats");
			GUI.EndScrollView();

			if (GUI.Button(backButtonArea,"Back"))
			{
				ViewCharacter();
			}
		}
		else if (menuState==MenuState.Character)
		{
			if (GUI.Button(new Rect(Screen.width*.05f,Screen.height*.57f,Screen.height*.3f,Screen.height*.075f),"Show Stats"))
			{
				ViewStats();
			}

			// Social buttons need an active social interface and either an authenticated user or
			// the editor.
			if (SocialManager.ActiveSocialInterface!=SocialManager.SocialInterface.None)
			{
				if (SocialManager.IsAuthenticated() || Application.isEditor)
				{
					if (GUI.Button(achievementsArea,string.Empty,"achievements"))
					{
						SocialManager.ShowAchievements();
					}

					if (GUI.Button(leaderboardArea,string.Empty,"leaderboards"))
					{
						SocialManager.ShowLeaderboards();
					}
				}
			}

			// Clicking starts the coroutine, which immediately moves screenshotState to Taking and
			// hides this button.
			if (screenshotState==ScreenshotState.None)
			{
				if (GUI.Button(new Rect(Screen.width*.05f,Screen.height*.87f,continueButtonRect.width,continueButtonRect.height),"Take Screenshot"))
				{
					StartCoroutine(TakeScreenshot());
				}
			}
			else if (screenshotState==ScreenshotState.Done)
			{
				GUI.Label(new Rect(Screen.width*.05f,Screen.height*.87f,continueButtonRect.width,continueButtonRect.height),"Screenshot saved!");
			}

			if (GUI.Button(new Rect(Screen.width*.05f,Screen.height*.72f,Screen.height*.3f,Screen.height*.075f),"Graveyard"))
			{
				ViewGraveyard();
			}

			// The New Game button appears three seconds after scene load and rises by deltaTime ×
			// 0.1 × height on each OnGUI call until it reaches 0.87 × height.
			if (Time.timeSinceLevelLoad>3)
			{
				if (continueButtonRect.y>Screen.height*.87f)
				{
					continueButtonRect.y-=Time.deltaTime*Screen.height*.1f;
				}

				// Disabling this component stops OnGUI and triggers OnDisable's unsubscribing; the
				// scene load is deferred 0.1 s through Invoke, which still fires on a disabled
				// component.
				if (GUI.Button(continueButtonRect,"New Game"))
				{
					AdventureManager.Instance.SaveState(PlayerData.State.GameOver);
					LoadingScreen.SetLoading(true,"Title Menu");
					this.enabled=false;

					Invoke("LoadMain",.1f);
				}
			}
		}
		else if (menuState==MenuState.Graveyard)
		{
			// Height comes from the names column, which has the same line count as the glories
			// column.
			float groupHeight=GUI.skin.GetStyle("funeralstats").CalcHeight(new GUIContent(graveyardNames),groupRect.width*.98f);
			statsScrollPos=ScreenManager.GetScrollPos(statsScrollPos,new Rect(groupRect.x+groupRect.width*.11f,groupRect.y+groupRect.height*.1f,groupRect.width*.89f,groupRect.height*.88f),Vector2.zero,groupHeight);
			GUI.Box(groupRect,"They Are Remembered","boxSquareBlack");
			GUI.BeginScrollView(new Rect(groupRect.x+groupRect.width*.03f,groupRect.y+groupRect.height*.1f,groupRect.width*.94f,groupRect.height*.88f),statsScrollPos,new Rect(0,0,groupRect.width*.98f,groupHeight));
			GUI.Label(new Rect(0,0,groupRect.width*.6f,groupHeight),graveyardNames,"funeralstats");
			GUI.Label(new Rect(groupRect.width*.61f,0,groupRect.width*.34f,groupHeight),graveyardGlories,"funeralstats");
			GUI.EndScrollView();

			if (GUI.Button(backButtonArea,"Back"))
			{
				ViewCharacter();
			}
		}

	}

	/// <summary>
	/// Subscriptions here are paired with removals in OnDisable so re-enabling never stacks
	/// duplicate handlers; null array entries are skipped.
	/// </summary>
	void OnEnable()
	{
		for (int i=0; i<backToMainButtons.Length; i++)
		{
			if (backToMainButtons[i]!=null)
			{
				backToMainButtons[i].OnButtonPress+=RegisterButton;
			}
		}
	}

	void OnDisable()
	{
		for (int i=0; i<backToMainButtons.Length; i++)
		{
			if (backToMainButtons[i]!=null)
			{
				backToMainButtons[i].OnButtonPress-=RegisterButton;
			}
		}
	}

	/// <summary>
	/// Any of the assigned back buttons returns to the character view.
	/// </summary>
	private void RegisterButton(GenericButton button)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log(button.gameObject.name+" pressed");
		}
		ViewCharacter();
	}

	/// <summary>
	/// The file name joins the character name, the title with spaces removed and the millisecond
	/// part (0–999) of the UTC time, e.g. "Morningthaw_theFar-Traveler_417.png". Decorations are
	/// shown and the menu hidden, then one frame passes so the capture sees those changes. The
	/// saved handler is attached before the save call, and after one second the menu and
	/// decorations are restored.
	/// </summary>
	IEnumerator TakeScreenshot()
	{
		Debug.Log("Taking screenshot...");

		screenshotState=ScreenshotState.Taking;
		string fileName = character.name+"_"+lifeTitle.title.Replace(" ",string.Empty)+"_"+DateTime.UtcNow.Millisecond+".png";
		screenshotDecorations.SetActive(true);
		menuState=MenuState.Screenshot;

		yield return null;

		ScreenshotManager.OnScreenshotSaved+=ScreenshotManager_OnScreenshotSaved;
		ScreenshotManager.SaveScreenshot(fileName,"SwordAndGlory","jpg");

		yield return new WaitForSeconds(1);

		menuState=MenuState.Character;
		screenshotDecorations.SetActive(false);

		SoundManager.PlaySound(SoundManager.SoundEffect.Click);
		Debug.Log("Screenshot coroutine done.");
	}


	/// <summary>
	/// Removes itself on the first saved event, so each screenshot's handler runs once and sets the
	/// Done label.
	/// </summary>
	private void ScreenshotManager_OnScreenshotSaved(string path)
	{
		Debug.Log("Image saved to path "+path);
		screenshotState=ScreenshotState.Done;
		ScreenshotManager.OnScreenshotSaved-=ScreenshotManager_OnScreenshotSaved;
		OverlayMessageManager.ShowMessage("Screenshot taken","Check your device's photo gallery");

	}

	/// <summary>
	/// Only the character view uses characterCamPos and a white background; the stats, graveyard
	/// and main views share mainCamPos on black.
	/// </summary>
	private void ViewCharacter()
	{
		menuState=MenuState.Character;
		Camera.main.transform.position=characterCamPos.position;
		Camera.main.transform.rotation=characterCamPos.rotation;
		Camera.main.backgroundColor=Color.white;
	}

	private void ViewGraveyard()
	{
		menuState=MenuState.Graveyard;
		Camera.main.transform.position=mainCamPos.position;
		Camera.main.transform.rotation=mainCamPos.rotation;
		Camera.main.backgroundColor=Color.black;
	}


	private void ViewMain()
	{
		menuState=MenuState.Main;
		Camera.main.transform.position=mainCamPos.position;
		Camera.main.transform.rotation=mainCamPos.rotation;
		Camera.main.backgroundColor=Color.black;
	}

	private void ViewStats()
	{
		menuState=MenuState.Stats;
		Camera.main.transform.position=mainCamPos.position;
		Camera.main.transform.rotation=mainCamPos.rotation;
		Camera.main.backgroundColor=Color.black;
	}

	/// <summary>
	/// Sets the loading screen again before the scene switch.
	/// </summary>
	private void LoadMain()
	{
		LoadingScreen.SetLoading(true,"Title Menu");
		SceneManager.LoadScene("MainMenu");
	}


	/// <summary>
	/// Builds the epitaph with bracketed tokens such as [He], [his] and [King] that TokenReplacer
	/// resolves from the character's gender. The title line reads perks[0] for a clan member and
	/// perks[1] for a religious one, so those entries must exist in that case. A clanless worldly
	/// level 10 character gets "Level 10 warrior", and a clanned worldly one gets the clan perk
	/// name plus "member".
	/// </summary>
	private string CreateMainText()
	{

		string body = string.Empty;
		body+="Level "+character.level;

		if (character.clan!=Clan.Clanless)
		{
			body+=" "+Perk.Get(character.perks[0]).name;
		}

		if (character.religion!=Religion.Worldly)
		{
			body+=" "+Perk.Get(character.perks[1]).name;
		}
		else if (character.clan!=Clan.Clanless)
		{
			body+=" member";
		}
		else
		{
			body+=" warrior";
		}

		body+="\nhas joined the company of [his] ancestors.\n";

		// Glory under 50 reads "without Glory"; at 50 or more the description from
		// Glory.GetGloryDescription is inserted after "with".
		body+="\n[He] died "+(career.glory<50 ? "without" : "with "+Glory.GetGloryDescription(career.glory))+" Glory at "+Aging.GetAgeTitle(character.aging)+",\n";
		body+="and took "+GetWealthTitle(career.money)+" Wealth with [him] to the grave";

		if (character.perks.Contains("tribal_king"))
		{
			body+="\n[He] was once the [King] of Silver Valley.";
		}

		//He was married, and he <other ending cause>.
		if (AdventureManager.Instance.LastChoice!=null)
		{
			if (career.tags.Contains(Adventure.Tag.Married))
			{
				body+="\n[He] was married, and [he] ";
			}
			else
			{
				body+="\n[He] ";
			}
			string causeOfDeathString=AutomaticPerkManager.GetCauseString(AdventureManager.Instance.LastChoice.tags);
			if (causeOfDeathString!=null)
			{
				body+="died "+causeOfDeathString+".";
			}
			else
			{
				body+="died fighting.";
			}
		}

		TokenReplacer.Options textOptions=new TokenReplacer.Options();
		textOptions.gender=character.gender;
		TokenReplacer tokenReplacer=new TokenReplacer(textOptions);

		return tokenReplacer.Detokenize(body);
	}

	/// <summary>
	/// Same content as CreateMainText but with literal male pronouns, no token pass, and an empty
	/// cause string treated like a null one.
	/// </summary>
	private string CreateFacebookText()
	{
		string body=character.name+" "+lifeTitle.title+", ";
		body+="Level "+character.level;
		if (character.clan!=Clan.Clanless)
		{
			body+=" "+Perk.Get(character.perks[0]).name;
		}
		if (character.religion!=Religion.Worldly)
		{
			body+=" "+Perk.Get(character.perks[1]).name;
		}
		else if (character.clan!=Clan.Clanless)
		{
			body+=" member";
		}
		else
		{
			body+=" warrior";
		}

		body+=" has joined the company of his ancestors.\n";

		body+="\nHe died "+(career.glory<50 ? "without" : "with "+Glory.GetGloryDescription(career.glory))+" Glory at "+Aging.GetAgeTitle(character.aging)+", ";
		body+="and took "+GetWealthTitle(career.money)+" Wealth with him to the grave";

		if (character.perks.Contains("tribal_king"))
		{
			body+="\nHe was once the King of Silver Valley.";
		}

		//He was married, and he <other ending cause>.
		if (AdventureManager.Instance.LastChoice!=null)
		{
			if (career.tags.Contains(Adventure.Tag.Married))
			{
				body+=" He was married, and he ";
			}
			else
			{
				body+=" He ";
			}
			string causeOfDeathString=AutomaticPerkManager.GetCauseString(AdventureManager.Instance.LastChoice.tags);
			if (causeOfDeathString!=null && causeOfDeathString!=string.Empty)
			{
				body+="died "+causeOfDeathString+".";
			}
			else
			{
				body+="died fighting.";
			}
		}

		return body;
	}

	/// <summary>
	/// Upper bounds are exclusive: 9 gives "no", 100 gives "considerable", 2499 gives "too much"
	/// and 2500 or more "legendary"; negative amounts give "no".
	/// </summary>
	public static string GetWealthTitle(int amount)
	{
		if (amount<10)
		{
			return "no";
		}
		else if (amount<100)
		{
			return "some";
		}
		else if (amount<200)
		{
			return "considerable";
		}
		else if (amount<500)
		{
			return "abundant";
		}
		else if (amount<1000)
		{
			return "immense";
		}
		else if (amount<2500)
		{
			return "too much";
		}
		else
		{
			return "legendary";
		}
	}

	/// <summary>
	/// The 28 labels here must stay in the same order and count as the values in CreateStatsData,
	/// because the two strings are drawn as side-by-side columns.
	/// </summary>
	private string CreateStatsTitles()
	{
		string newLine="\n";

		string keyText="Victories: ";
		keyText+=newLine+"Glory: ";
		keyText+=newLine+"Wealth: ";
		keyText+=newLine+"Choices made: ";
		keyText+=newLine+"Best Glory from a fight: ";
		keyText+=newLine+"Best Glory opponent: ";
		keyText+=newLine+"1st most acquired tag: ";
		keyText+=newLine+"2nd most acquired tag: ";
		keyText+=newLine+"3rd most acquired tag: ";
		keyText+=newLine+"Times hit opponent: ";
		keyText+=newLine+"Accuracy: ";
		keyText+=newLine+"Hits received: ";
		keyText+=newLine+"Favorite Attack: ";
		keyText+=newLine+"Most common hit received: ";
		keyText+=newLine+"Wounds received: ";
		keyText+=newLine+"Wounds inflicted: ";
		keyText+=newLine+"Highest kill hit damage: ";
		keyText+=newLine+"Shortest fight: ";
		keyText+=newLine+"Average fight length: ";
		keyText+=newLine+"Longest fight: ";
		keyText+=newLine+"Most movement in a fight: ";
		keyText+=newLine+"Total fight movement: ";
		keyText+=newLine+"Elks defeated: ";
		keyText+=newLine+"Eagles defeated: ";
		keyText+=newLine+"Bears defeated: ";
		keyText+=newLine+"Clanless defeated: ";
		keyText+=newLine+"Foreigners defeated: ";
		keyText+=newLine+"Darkness defeated: ";

		return keyText;
	}

	private string CreateStatsData()
	{
		// Builds one value per line in the label order of CreateStatsTitles.
		Adventure.Tag[] mostAcquiredTags=GetMostAcquiredTags();

		string valueText=career.victories.ToString();
		valueText+="\n"+career.glory.ToString();
		valueText+="\n"+career.money+" Silver Coins";
		valueText+="\n"+career.choices.Count.ToString();
		valueText+="\n"+combat.maxGlory;
		valueText+="\n"+combat.maxGloryOpponent;
		valueText+="\n"+mostAcquiredTags[0];
		valueText+="\n"+mostAcquiredTags[1];
		valueText+="\n"+mostAcquiredTags[2];
		valueText+="\n"+combat.GetTotalHits();
		// Accuracy is a fraction scaled to a rounded percent, e.g. 0.456 shows as 46%.
		valueText+="\n"+Mathf.RoundToInt(combat.GetAccuracy()*100f)+"%";
		valueText+="\n"+combat.GetTotalHitsReceived();
		valueText+="\n"+GetFavoriteAttack();
		valueText+="\n"+GetMostHitBy();
		valueText+="\n"+combat.wounds;
		valueText+="\n"+combat.woundsInflicted;
		valueText+="\n"+combat.killHitDamage;
		valueText+="\n"+combat.matchTimeMin+"s";
		// Average length divides the total by victories plus one; with 0 victories the divisor is
		// 1, with 39 it is 40.
		valueText+="\n"+combat.matchTimeTotal/(career.victories+1)+"s";
		valueText+="\n"+combat.matchTimeMax+"s";
		valueText+="\n"+combat.maxMovement+"m";
		valueText+="\n"+combat.movement+"m";
		// Per-clan defeat counts are read by casting the Clan value to an array index.
		valueText+="\n"+career.defeatedClans[(int)Clan.Elk];
		valueText+="\n"+career.defeatedClans[(int)Clan.Eagle];
		valueText+="\n"+career.defeatedClans[(int)Clan.Bear];
		valueText+="\n"+career.defeatedClans[(int)Clan.Clanless];
		valueText+="\n"+career.defeatedClans[(int)Clan.Foreigner];
		valueText+="\n"+career.defeatedClans[(int)Clan.Darkness];


		return valueText;
	}


	/// <summary>
	/// Counts how often each tag appears in the career, skipping tags whose name contains "combat"
	/// in any case, then ranks the counts into three slots. A tag that beats a slot shifts the
	/// lower entries down, and ties keep the earlier tag because comparisons are strict. With
	/// counts A=1, B=2, C=3 met in that dictionary order, the result is C, B, A. Slots no tag
	/// reaches keep the array's default value.
	/// </summary>
	private Adventure.Tag[] GetMostAcquiredTags()
	{
		// With no career data, three default-valued entries are returned so the stats text still
		// has its three tag lines.
		if (Player.GetCareerData()==null)
		{
			return new Adventure.Tag[3];
		}

		Adventure.Tag[] mostAcquiredTags=new Adventure.Tag[3];
		Dictionary<Adventure.Tag,int> tags=new Dictionary<Adventure.Tag,int>();

		for (int i=0; i<Player.GetCareerData().tags.Count; i++)
		{
			if (Player.GetCareerData().tags[i].ToString().ToLower().Contains("combat"))
			{
				continue;
			}

			// Each distinct tag is counted once by scanning the whole list when it is first seen,
			// so later duplicates are skipped.
			if (!tags.ContainsKey(Player.GetCareerData().tags[i]))
			{
				tags.Add(Player.GetCareerData().tags[i],0);
				for (int j=0; j<Player.GetCareerData().tags.Count; j++)
				{
					if (Player.GetCareerData().tags[i]==Player.GetCareerData().tags[j])
					{
						tags[Player.GetCareerData().tags[i]]+=1;
					}
				}
			}

		}

		foreach (KeyValuePair<Adventure.Tag,int> entry in tags)
		{
			if (!tags.ContainsKey(mostAcquiredTags[0]) || entry.Value>tags[mostAcquiredTags[0]])
			{
				if (mostAcquiredTags[0]!=Adventure.Tag.None)
				{
					if (mostAcquiredTags[1]!=Adventure.Tag.None)
					{
						mostAcquiredTags[2]=mostAcquiredTags[1];
					}

					mostAcquiredTags[1]=mostAcquiredTags[0];
				}
				mostAcquiredTags[0]=entry.Key;
			}
			else if (!tags.ContainsKey(mostAcquiredTags[1]) || entry.Value>tags[mostAcquiredTags[1]])
			{
				if (mostAcquiredTags[1]!=Adventure.Tag.None)
				{
					mostAcquiredTags[2]=mostAcquiredTags[1];
				}

				mostAcquiredTags[1]=entry.Key;
			}
			else if (!tags.ContainsKey(mostAcquiredTags[2]) || entry.Value>tags[mostAcquiredTags[2]])
			{
				mostAcquiredTags[2]=entry.Key;
			}
		}

		return mostAcquiredTags;
	}

	/// <summary>
	/// The career data is ignored; the same scene name is always returned.
	/// </summary>
	public static string GetFuneralScene(CareerData careerData)
	{
		return "Funeral-1";
	}

	/// <summary>
	/// Attaches a Player component to a new GameObject, sets Player.Instance.playerData, and fills
	/// career, character and combat with fixed sample values. Setting career.title to a non-empty
	/// title means Start skips the title factory.
	/// </summary>
	private void CreateDummyData()
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("No player character found, creating dummy data for funeral");
		}

		// PLAYER DATA

		GameObject g=new GameObject();
		g.AddComponent<Player>();
		player=new PlayerData();
		Player.Instance.playerData=player;
		player.epicPoints=9;

		// CAREER DATA
		career=new CareerData();
		career.adventures=new List<int>() { 1,2 };

		career.choices=new List<int>() { 1,2,3,4 };
		career.AddGlory(68512);
		career.money=100;
		career.tags=new List<Adventure.Tag>() { Adventure.Tag.Altruist,Adventure.Tag.Family,Adventure.Tag.Heroic,Adventure.Tag.Travel,Adventure.Tag.Wealth,Adventure.Tag.Soft,Adventure.Tag.Largesse,Adventure.Tag.Trading,Adventure.Tag.GoodChristian,
			Adventure.Tag.MotivationChristian,Adventure.Tag.MotivationChristian,Adventure.Tag.MotivationPride,Adventure.Tag.MotivationPride,Adventure.Tag.MotivationSurvival };
		career.victories=39;

		//CHARACTER DATA
		character=new CharacterData();
		character.aging=1;
		character.AddPerk("eagle_clan");
		character.AddPerk("pagan");
		character.AddPerk("stable");
		character.AddPerk("fighting_style_balanced");
		character.AddPerk("warrior");
		character.AddPerk("consistent_to_a_fault");
		character.id=0;
		character.level=10;
		character.name="Morningthaw";
		character.Texture="warrior_trader";
		character.equipment.Add("shield_white_cross");
		character.equipment.Add("sword_fang");
		character.equipment.Add("bracelet_2");
		character.equipment.Add("hat_simple");
		character.equipment.Add("necklace_thor");
		character.equipment.Add("beard_double_braided_blond");
		character.AutoSelectEquipment();

		//COMBAT STATS
		combat = new CombatStats();
		combat.attacksBash=1;
		combat.attacksFast=1;
		combat.hitCountDomination=10;//times hit opponent without opponent hitting self
		combat.hitReceivedCountDomination=6;
		combat.hitsBash=1;
		combat.wounds=2;
		combat.woundsInflicted=10;
		combat.movement=100;
		combat.maxMovement=10;
		combat.maxGlory=68512;
		combat.maxGloryOpponent="Josephus";
		career.title=new LifeTitle("the Far-Traveler",1000);
	}

	/// <summary>
	/// Picks the largest attack counter; strict comparisons resolve ties in the order Bash, Fast,
	/// Power, CarefulFast, CarefulPower, so all zeros, or the sample data's Bash 1 and Fast 1, both
	/// yield Bash.
	/// </summary>
	private string GetFavoriteAttack()
	{
		Attack.Type favoriteAttack=Attack.Type.Bash;
		int attackCount=combat.attacksBash;
		if (combat.attacksFast>attackCount)
		{
			attackCount=combat.attacksFast;
			favoriteAttack=Attack.Type.Fast;
		}
		if (combat.attacksPower>attackCount)
		{
			attackCount=combat.attacksPower;
			favoriteAttack=Attack.Type.Power;
		}
		if (combat.attacksCFast>attackCount)
		{
			attackCount=combat.attacksCFast;
			favoriteAttack=Attack.Type.CarefulFast;
		}
		if (combat.attacksCPower>attackCount)
		{
			attackCount=combat.attacksCPower;
			favoriteAttack=Attack.Type.CarefulPower;
		}

		return Attack.names[favoriteAttack];
	}

	/// <summary>
	/// Same ranking as GetFavoriteAttack but over hits received, with all zeros falling back to
	/// Bash.
	/// </summary>
	private string GetMostHitBy()
	{
		Attack.Type mostHitBy=Attack.Type.Bash;
		int hitCount=combat.hitsReceivedBash;
		if (combat.hitsReceivedFast>hitCount)
		{
			hitCount=combat.hitsReceivedFast;
			mostHitBy=Attack.Type.Fast;
		}
		if (combat.hitsReceivedPower>hitCount)
		{
			hitCount=combat.hitsReceivedPower;
			mostHitBy=Attack.Type.Power;
		}
		if (combat.hitsReceivedCFast>hitCount)
		{
			hitCount=combat.hitsReceivedCFast;
			mostHitBy=Attack.Type.CarefulFast;
		}
		if (combat.hitsReceivedCPower>hitCount)
		{
			hitCount=combat.hitsReceivedCPower;
			mostHitBy=Attack.Type.CarefulPower;
		}

		return Attack.names[mostHitBy];
	}

}
