/*
 * Drives camera behaviour and small scene effects frame by frame through the engine host, then
 * reads transforms and components to check them. The tests feed simulated keys or mouse positions
 * through Input and advance time with Step or Run before asserting. Camera tests use the base
 * fixture's scene, while effect tests build bare game objects carrying only the components under
 * test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CameraTests : SheetTest {
	/// <summary>
	/// Looked up on every access rather than cached, so each read returns the CameraController
	/// present at that moment.
	/// </summary>
	static CameraController Controller { get { return Object.FindObjectOfType<CameraController>(); } }

	[Fact] // J119: home opens in top view; keypad minus lowers it to 5; follow chases the warrior; zoom and unzoom return to follow.
	public void HomeCameraModes() {
		CameraController cam = Controller;
		Assert.Equal(CameraController.Mode.TopView, cam.mode);
		Assert.True(cam.topView.enabled);
		// The key is held for five seconds of simulated time before release, and one more frame
		// lets the controller settle before the height of 5 and the 45-degree pitch are read.
		Input.SetKey(KeyCode.KeypadMinus, true);
		EngineHost.Run(5);
		Input.SetKey(KeyCode.KeypadMinus, false);
		EngineHost.Step();
		Assert.Equal(5f, cam.transform.position.y, 2);
		Assert.Equal(45f, cam.transform.eulerAngles.x, 1);

		Transform target = HomeWarrior.transform;
		cam.Follow(target);
		EngineHost.Run(5);
		Assert.Equal(target.position + cam.characterFollow.offset, cam.transform.position);
		// Zoom must take the game out of play and stop the follow; UnZoom must restore both the
		// follow mode and Gamestate.Play.
		cam.Zoom(target);
		Assert.Equal(Gamestate.Uninteractive, Game.Instance.State);
		Assert.False(cam.characterFollow.enabled);
		cam.UnZoom();
		Assert.Equal(CameraController.Mode.CharacterFollow, cam.mode);
		Assert.Equal(Gamestate.Play, Game.Instance.State);
	}

	[Fact] // J119: a drag pans the top view the other way; the fling coasts on after release.
	public void DragPansTheTopView() {
		float x = Controller.transform.position.x;
		Input.SetMouse(new Vector3(300, 300, 0), true);
		EngineHost.Step();
		Input.SetMouse(new Vector3(400, 300, 0), true);
		EngineHost.Step();
		float dragged = Controller.transform.position.x;
		// Worked value: a 100-pixel drag to the right, times 0.0045 and times 10, moves the camera
		// 4.5 units the other way along x.
		Assert.Equal(x - 100 * 0.0045f * 10, dragged, 2);
		Input.SetMouse(new Vector3(400, 300, 0), false);
		// The button is released at the same position, so any further drop in x over the next
		// second comes from the fling's coasting.
		EngineHost.Run(1);
		Assert.True(Controller.transform.position.x < dragged);
	}

	[Fact] // J122: billboards face away from the camera, spinners turn, rivers scroll, the guide flies to its target, one detail shows.
	public void SceneEffectsMove() {
		GameObject board = new GameObject("Board");
		board.AddComponent<LookAtCamera>();
		GameObject spinner = new GameObject("Spinner");
		ConstantRotation spin = spinner.AddComponent<ConstantRotation>();
		// The spin rate is a non-public field, so it is set through reflection; 90 about y over
		// one second should give a 90-degree yaw.
		typeof(ConstantRotation).GetField("rotation", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(spin, new Vector3(0, 90, 0));
		GameObject river = new GameObject("River");
		river.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		river.AddComponent<RiverRenderer>().speed = new Vector2(0.1f, 0);
		DirectionIndicator guide = new GameObject("Guide").AddComponent<DirectionIndicator>();
		guide.particles = guide.gameObject.AddComponent<ParticleSystem>();
		Transform goal = new GameObject("Goal").transform;
		goal.position = new Vector3(0, 0, 10);
		guide.MoveTo(Vector3.zero, goal);
		MapFlyThrough map = new GameObject("Map").AddComponent<MapFlyThrough>();
		map.details = new[] { new GameObject("A"), new GameObject("B") };
		foreach (GameObject d in map.details)
			d.SetActive(false);
		map.SetDetail(1);
		// Index 5 is beyond the two details, and the final check expects detail 1 to stay the only
		// active one.
		map.SetDetail(5);

		EngineHost.Run(1);
		Vector3 away = board.transform.position - Camera.main.transform.position;
		Assert.Equal(away.normalized, board.transform.forward);
		Assert.Equal(90f, spinner.transform.eulerAngles.y, 0);
		Assert.True(river.GetComponent<Renderer>().material.properties.Single(p => p.name == "_MainTex").offset.x > 0);
		Assert.True(guide.transform.position.z > 4);
		// After three seconds in all, the guide must have cleared its target and stopped its
		// particles.
		EngineHost.Run(2);
		Assert.Null(guide.target);
		Assert.False(guide.particles.isPlaying);
		Assert.Equal(new[] { false, true }, map.details.Select(d => d.activeSelf));
	}

	[Fact] // J122: the showcase shows a catalogue item with its perk texts and swaps it after its time.
	public void ShowcaseSwapsItems() {
		EquipmentShowCase show = null;
		EngineHost.Build(() => {
			show = new GameObject("ShowCase").AddComponent<EquipmentShowCase>();
			show.prefabs = new[] { "sword_hawk", "hat_fur", "shield_dragon", "necklace_thor" }.Select(id => Resources.Load<GameObject>("Equipment/" + id)).ToArray();
			show.objectPos = show.objectPosHat = show.objectPosWeapon = show.objectPosShield = show.transform;
			show.title = new GameObject("Title").AddComponent<TextMesh>();
			show.description = new GameObject("Description").AddComponent<TextMesh>();
			// With a one-second display time, the five seconds run below span several swaps, yet
			// only one item may remain a child.
			show.time = 1;
		});
		EngineHost.Step();
		Equipment shown = show.GetComponentInChildren<Equipment>();
		Assert.Equal(shown.GetPerk().name, show.title.text);
		Assert.StartsWith(CharacterCreation.FormatString(Perk.GetEffectText(shown.GetPerk()), 34), show.description.text);
		EngineHost.Run(5);
		Assert.Single(show.GetComponentsInChildren<Equipment>());
	}
}
