using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SettingsTests : BootTest {
	[Fact] // J112, J113: Escape at home pauses into the menu; its switches keep the settings; Title Menu goes back to the title.
	// A debug build offers the fight cheats (J118) in a fight alone.
	public void PauseMenuSettingsAndReturnToTitle() {
		Debug.isDebugBuild = true;
		SaveLivingCharacter();
		Boot("Home");
		Game.Instance.State = Gamestate.Play;
		Input.PressKey(KeyCode.Escape);
		EngineHost.Step(2);
		PauseMenu pause = Object.FindObjectOfType<PauseMenu>();
		Assert.True(Game.IsPaused);
		Assert.False(ScreenManager.RenderOnGUI);
		Assert.Equal("Sword & Glory v" + GameVersion.VersionInfo.versionCode, GameObject.Find("versionText").GetComponent<UnityEngine.UI.Text>().text);
		Assert.True(GameObject.Find("soundsToggle").GetComponent<UnityEngine.UI.Toggle>().isOn);
		Assert.Null(GameObject.Find("winFightButton"));
		Assert.Null(GameObject.Find("aiCheatToggle"));
		pause.SoundsOn(false);
		pause.MusicOn(false);
		pause.ReplaysOn(true);
		pause.SetCombatInfoVisibility(true);
		Assert.False(SoundManager.isSoundsOn);
		Assert.Equal(0, PlayerPrefs.GetInt("sounds_on"));
		Assert.Equal(0, PlayerPrefs.GetInt("music_on"));
		Assert.Equal(1, PlayerPrefs.GetInt("replays_allowed"));
		Assert.True(Player.GetPlayerData().enableCombatInfo);
		EngineHost.Step();
		Assert.False(GameObject.Find("Game").GetComponent<AudioSource>().isPlaying);
		Press("Title Menu");
		Assert.False(Game.IsPaused);
		Assert.Null(GameObject.Find("Root"));
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		Game.IsPaused = true;
		Assert.Null(GameObject.Find("Root"));
		Game.IsPaused = false;
	}

	[Fact] // J117: contact the developers by mail with the device in the body.
	public void ContactDevelopersWritesMail() {
		SaveLivingCharacter();
		Boot("Home");
		Object.FindObjectOfType<PauseMenu>().ContactDevelopers();
		string mail = Application.openedUrls[Application.openedUrls.Count - 1];
		Assert.StartsWith("mailto:support@studio.example?subject=Message%20from%20Sword%20%26%20Glory%20player&body=My%20device%3A%20" + SystemInfo.deviceModel, mail);
	}

	[Fact] // J114: menu music on the title screen; at home the clan's music replaces it.
	public void MusicFollowsSceneAndClan() {
		Boot();
		AmbientMusic music = AmbientMusic.Instance;
		AudioSource source = music.GetComponent<AudioSource>();
		Assert.Same(music.menuMusic, source.clip);
		Assert.True(source.isPlaying);
		CharacterData c = new CharacterData();
		c.perks = new List<string> { "bear_clan", "christian", "stable" };
		c.AddPerk("bear_clan");
		c.level = 1;
		Player.SetNewCharacter(c);
		Player.ContinueGame();
		EngineHost.Step(2);
		Assert.Same(music.ambientBear, source.clip);
	}

	[Fact] // J115: the saved quality is applied at boot, sets the replay default once, and quality-bound objects follow it.
	public void QualityIsAppliedAtBoot() {
		PlayerPrefs.SetInt("quality_level", 1);
		Boot();
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.Equal(0, PlayerPrefs.GetInt("replays_allowed", -1));
		Material low = Resources.Load<Material>("Materials/water_low"), high = Resources.Load<Material>("Materials/water_high");
		GameObject fancy = null;
		QualityMaterialChanger changer = null;
		Cloth cloth = null;
		EngineHost.Build(() => {
			fancy = new GameObject("Fancy");
			fancy.AddComponent<QualityDestroyer>().minQuality = 2;
			changer = new GameObject("Water").AddComponent<QualityMaterialChanger>();
			changer.gameObject.AddComponent<MeshRenderer>();
			changer.materials = new[] { low, high };
			cloth = new GameObject("Cape").AddComponent<Cloth>();
			cloth.gameObject.AddComponent<ClothPauser>();
		});
		EngineHost.Step();
		Assert.True(fancy == null);
		Assert.Same(high, changer.GetComponent<Renderer>().sharedMaterial);
		Assert.False(cloth.enabled);
		QualityMenu.SetQuality(0);
		Assert.Same(low, changer.GetComponent<Renderer>().sharedMaterial);
		QualityMenu.SetQuality(3);
		Assert.True(cloth.enabled);
		Game.IsPaused = true;
		Assert.False(cloth.enabled);
		Game.IsPaused = false;
	}

	[Fact] // J116: the IMGUI skin sized by the saved font scale, within its limits; the world hidden and shown again.
	public void ScreenManagerSkinFontAndWorld() {
		Boot();
		ScreenManager.SetGUISkin();
		Assert.Equal("guiSkinGlobal", GUI.skin.name);
		Assert.Equal(22, GUI.skin.label.fontSize);
		ScreenManager.Instance.IncreaseFontScale();
		Assert.Equal(26, GUI.skin.GetStyle("title").fontSize);
		for (int i = 0; i < 10; i++) ScreenManager.Instance.IncreaseFontScale();
		Assert.Equal(0.045f, PlayerPrefs.GetFloat("fontscale", 0f), 4);
		float far = Camera.main.farClipPlane;
		ScreenManager.HideWorld();
		Assert.True(ScreenManager.IsWorldHidden);
		Assert.Equal(Camera.main.nearClipPlane + 0.1f, Camera.main.farClipPlane, 3);
		ScreenManager.ShowWorld();
		Assert.Equal(far, Camera.main.farClipPlane);
	}

	[Fact] // J123: a 3D button reports down, up and a press; a release elsewhere is no press; a disabled key stays silent.
	public void ButtonsReportTouches() {
		Boot();
		Tap("Back");
		GenericButton website = GameObject.Find("Website").GetComponent<GenericButton>();
		List<string> events = new List<string>();
		website.OnButtonDown += b => events.Add("down");
		website.OnButtonUp += b => events.Add("up");
		website.OnButtonPress += b => events.Add("press");
		Tap("Website");
		Assert.Equal(new[] { "down", "up", "press" }, events);
		events.Clear();
		Vector3 at = Camera.main.WorldToScreenPoint(website.transform.position);
		Input.SetMouse(at, true);
		EngineHost.Step();
		Input.SetMouse(Vector3.zero, false);
		EngineHost.Step();
		Assert.Equal(new[] { "down", "up" }, events);

		KeyboardButton key = Object.FindObjectOfType<NameChangeMenu>().keyButtons[0];
		KeyCode pressed = KeyCode.None;
		key.OnPress += k => pressed = k;
		key.enabled = false;
		key.OnMouseUpAsButtonCustom();
		Assert.Equal(KeyCode.None, pressed);
		key.enabled = true;
		key.OnMouseUpAsButtonCustom();
		Assert.Equal(KeyCode.A, pressed);
	}

	[Fact] // J123: dragging over the first-perk list scrolls it, within its limits.
	public void DragScrollsThePerkList() {
		Boot();
		Tap("Next");
		Transform list = GameObject.Find("PerkPage/PerkList").transform;
		float top = list.position.y;
		Vector3 at = Camera.main.WorldToScreenPoint(GameObject.Find("PerkPage/DragArea").transform.position);
		for (int i = 0; i < 10; i++) {
			Input.SetMouse(at + Vector3.up * 40 * i, true);
			EngineHost.Step();
		}
		Input.SetMouse(at, false);
		EngineHost.Run(1f);
		Assert.True(list.position.y > top);
		for (int i = 0; i < 40; i++) {
			Input.SetMouse(at + Vector3.up * 40 * i, true);
			EngineHost.Step();
		}
		Input.SetMouse(at, false);
		EngineHost.Run(1f);
		Assert.True(list.position.y <= top + 11 * 17 + 0.01f);
	}

	[Fact] // J123, S68: on a desktop the pointer reading follows the mouse, in screen fractions.
	public void PointerReadingFollowsTheMouse() {
		TouchOrMouseInput pointer = new TouchOrMouseInput();
		Input.SetMouse(new Vector3(640, 360, 0), true);
		EngineHost.Step();
		pointer.Update();
		Assert.True(pointer.isTouching);
		Assert.Equal(TouchPhase.Began, pointer.phase);
		Assert.Equal(new Vector2(0.5f, 0.5f), pointer.position);
		Input.SetMouse(new Vector3(1280, 360, 0), true);
		EngineHost.Step();
		pointer.Update();
		Assert.Equal(TouchPhase.Moved, pointer.phase);
		Assert.Equal(0.5f, pointer.deltaPosition.x, 3);
		Input.SetMouse(new Vector3(1280, 360, 0), false);
		EngineHost.Step();
		pointer.Update();
		Assert.Equal(TouchPhase.Ended, pointer.phase);
		EngineHost.Step();
		pointer.Update();
		Assert.False(pointer.isTouching);
		Assert.Equal(Vector2.zero, pointer.deltaPosition);
	}
}
