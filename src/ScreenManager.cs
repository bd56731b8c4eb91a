/*
 * Keeps one scene-wide screen helper: Awake registers the instance, picks a default font scale for
 * the device and loads the saved one, and Start locks the app to the two landscape orientations
 * and sets the frame rate. GUI code calls SetGUISkin, which loads the skin from Resources once and
 * sizes its fonts from the font scale; the scale methods then resize that same loaded skin.
 * LateUpdate records the held mouse position so GetScrollPos can turn the next frame's movement
 * into a drag scroll. HideWorld and ShowWorld share one static camera and its saved far clip
 * plane, so each hide must be followed by a show.
 */
using UnityEngine;

public class ScreenManager : MonoBehaviour
{
	
	/// <summary>
	/// Read through RenderOnGUI; it is true only while no lock is held.
	/// </summary>
	static bool _renderOnGUI = true;
	
	static int _renderOnGUILockCount = 0;
	
	public static bool RenderOnGUI
	{
		get
		{
			return _renderOnGUI;
		}
		set
		{
			// Setting false takes a lock and setting true releases one, never going below zero. A
			// value equal to the current state is ignored, so a repeated false while already off
			// adds nothing. Example: false gives count 1 and off, false again changes nothing, and
			// true gives count 0 and on.
			if (value != _renderOnGUI)
			{
				if (value)
				{
					_renderOnGUILockCount--;
					if (_renderOnGUILockCount < 0)
						_renderOnGUILockCount = 0;
				}
				else
					_renderOnGUILockCount++;
				
				_renderOnGUI = (_renderOnGUILockCount == 0);
			}
		}
	}
	
	
	
	
	public Material combatGUIMat;
	public Material combatGUIMatHL;
	
	public static readonly Color black = Color.black;
	public static readonly Color white = Color.white;
	public static readonly Color red = Color.red;
	public static readonly Color green = Color.green;
	public static readonly Color blue = Color.blue;
	public static readonly Color brown = new Color(0.56f, 0.4f, 0.24f);
	
	
	public Vector3 lastMousePos;
	
	
	public bool wasMouseDownLastFrame;

	private GUISkin guiSkin;


	/// <summary>
	/// Applied to Application.targetFrameRate in Start.
	/// </summary>
	private int targetFrameRate = 60;

	int fontSize = 20;

	public static ScreenManager Instance { get; private set; }

	void Awake()
	{
		Instance = this;
		// Device defaults are 0.025 of screen height on iPad, 0.04 on other iOS devices and 0.03
		// elsewhere; they are only used until a scale has been saved.
		float defaultFS = defaultFontScale;
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (SystemInfo.deviceModel.Contains("iPad"))
			{	// Hack, text overlaps on iPad otherwise
				defaultFS = defaultFontScaleiPad;
			}
			else
			{	// Another hack, to ensure larger text on retina screens...
				defaultFS = defaultFontScaleiPhone;	
			}
		}
		// The flag and its count are static and outlive this object, so this releases a lock left
		// by earlier code; it has no effect when rendering is already on.
		RenderOnGUI = true;
		currentFontScale = PlayerPrefs.GetFloat(fontScaleSaveKey, defaultFS);
	}
	
	private void Start()
	{
		// Only the two landscape orientations may autorotate; a portrait start is turned to
		// LandscapeLeft once, after which autorotation keeps it landscape.
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		
		if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		
		Application.targetFrameRate = targetFrameRate;
		
	}
	
	/// <summary>
	/// Runs after every Update, so scroll code in the next frame compares the current mouse
	/// position with the one stored here.
	/// </summary>
	void LateUpdate()
	{
		if (Input.GetMouseButton(0))
		{
			lastMousePos = Input.mousePosition;
			wasMouseDownLastFrame = true;
		}
		else
		{
			wasMouseDownLastFrame = false;
		}
	}
	
	/// <summary>
	/// Static entry for GUI code; when no instance has registered yet it only logs in debug builds
	/// and leaves GUI.skin unchanged.
	/// </summary>
	public static void SetGUISkin()
	{
		if (Instance == null)
		{
			if (Debug.isDebugBuild)
				Debug.Log("Null ScreenManager instance at " + Game.Instance.State);
			return;
		}
		
		Instance.SetSkin();
	}
	
	/// <summary>
	/// Font size as a fraction of screen height, clamped to 0.02 to 0.045 and moved in steps of
	/// 0.005; it is static, so it is shared across instances.
	/// </summary>
	static float currentFontScale;
	const float minFontScale = 0.02f;
	const float defaultFontScale = .03f;
	const float defaultFontScaleiPad = .025f;
	const float defaultFontScaleiPhone = .04f;
	const float maxFontScale = .045f;
	const float fontScaleStep = 0.005f;
	
	const string fontScaleSaveKey = "fontscale";

	string lookupSkin = "guiSkinGlobal";
	public void SetSkin()
	{
		// Loads only when no skin is held or the held skin's name differs from lookupSkin;
		// otherwise the cached skin is reused.
		if (guiSkin == null || guiSkin.name != lookupSkin)
		{
			if (Debug.isDebugBuild)
				Debug.Log("Setting gui skin to " + lookupSkin);
			Object skinObj = Resources.Load("GuiSkins/" + lookupSkin);
			
			// The custom skin did not exist
			if (!skinObj)
			{
				Debug.Log("Could not find guiskin " + lookupSkin + ", using default");
				skinObj = Resources.Load("GuiSkins/guiSkin768");
			}
			
			// If neither asset loads, guiSkin stays as it was and SetFontScale is not called.
			if (skinObj)
			{
				guiSkin = skinObj as GUISkin;
				
				// Set the global font scale
				SetFontScale(currentFontScale);
			}
		}
	
		// Assigned on every call, not only after a load, so the caller's GUI pass always draws
		// with this skin.
		GUI.skin = guiSkin;
	}
		
	/// <summary>
	/// The camera whose far plane HideWorld shrank; null means the world is shown.
	/// </summary>
	static Camera hiddenCam = null;
	public static bool IsWorldHidden
	{
		get
		{
			return hiddenCam != null;
		}
	}
	
	static float hiddenFarClipPlane = 1000;
	public static void HideWorld()
	{
		if (Camera.main)
		{
			// Skips a repeat hide of the same camera, which would otherwise overwrite the saved
			// far plane with the shrunken one.
			if (Camera.main != hiddenCam)
			{
				Debug.Log("Hide world from cam " + Camera.main.gameObject.name + " " + Camera.main.farClipPlane);
				hiddenCam = Camera.main;
			hiddenFarClipPlane = hiddenCam.farClipPlane;
			// With the far plane just past the near plane, almost nothing falls inside the view
			// volume, so the scene stops rendering while the camera stays active.
			hiddenCam.farClipPlane = hiddenCam.nearClipPlane + 0.1f;
		}
		}
		else if (Debug.isDebugBuild)
			Debug.LogWarning("No main camera to hide!");
	}
	
	public static void ShowWorld()
	{
		if (hiddenCam)
		{
			if (GameVersion.ShouldDebug())
				Debug.Log("Show world with cam " + hiddenCam.gameObject.name + " " + hiddenFarClipPlane);
			// Restores the saved far plane and clears hiddenCam, so IsWorldHidden turns false.
			hiddenCam.farClipPlane = hiddenFarClipPlane;
			hiddenCam = null;
		}
		else if (GameVersion.ShouldDebug())
			Debug.LogWarning("No main camera to show!");
			
	}
	
	/// <summary>
	/// Projects only the min and max corners of the box; the rect is in screen pixels with a
	/// bottom-left origin, which is the frame WorldToScreenPoint uses.
	/// </summary>
	public static Rect BoundsToScreenRect(Bounds bounds)
	{
		//Converting the bounding box to screen point
		Vector3 bottomLeft = Camera.main.WorldToScreenPoint(new Vector3(bounds.min.x, bounds.min.y,bounds.min.z));
		Vector3 topRight  = Camera.main.WorldToScreenPoint(new Vector3(bounds.max.x,bounds.max.y,bounds.max.z));		
		if (Debug.isDebugBuild)
		Debug.Log(bottomLeft + " " + topRight);
		return new Rect(bottomLeft.x, bottomLeft.y, topRight.x - bottomLeft.x, topRight.y-bottomLeft.y);
	}
	
	public static Vector2 GetScrollPos(Vector2 oldScrollPos, Rect area, Vector2 oldMousePos, float contentHeight)
	{
		// area is in GUI coordinates with y pointing down, so the mouse y is flipped with
		// Screen.height before the hit test.
		if (Input.GetMouseButton(0) &&
			Input.mousePosition.x > area.x && Input.mousePosition.x < area.x + area.width &&
			Screen.height - Input.mousePosition.y > area.y && Screen.height - Input.mousePosition.y < area.y + area.height)
		{
			// The drag delta comes from the position LateUpdate stored last frame: moving the
			// pointer from y 300 to 320 adds 20 to the scroll. The first frame of a press only
			// clamps.
			if (Instance.wasMouseDownLastFrame)
				oldScrollPos.y += Input.mousePosition.y - Instance.lastMousePos.y;
				
			// Keeps the offset between 0 and the height of the content that lies beyond the
			// visible area.
			oldScrollPos.y = Mathf.Clamp(oldScrollPos.y, 0, Mathf.Max(0, contentHeight - area.height));
		}
		
		return oldScrollPos;
	}
	
	public void IncreaseFontScale()
	{
		SetFontScale(currentFontScale + fontScaleStep);
	}
	
	public void DecreaseFontScale()
	{
		SetFontScale(currentFontScale - fontScaleStep);
	}
	
	/// <summary>
	/// Clamps the scale, saves it to PlayerPrefs and resizes the named skin styles; it works on
	/// guiSkin, so SetSkin must have loaded a skin first.
	/// </summary>
	public void SetFontScale(float scale)
	{
		currentFontScale = Mathf.Clamp(scale, minFontScale, maxFontScale);
		PlayerPrefs.SetFloat(fontScaleSaveKey, currentFontScale);
		
		// Pixel size comes from screen height: 1080 * 0.03 = 32.4, rounded up to 33.
		fontSize = Mathf.CeilToInt(Screen.height * currentFontScale);
		if (GameVersion.ShouldDebug())
			Debug.Log("ScreenManager fontsize: " + fontSize);
		
		// Only these styles follow the scale; other styles in the skin keep their own sizes.
		guiSkin.label.fontSize = fontSize;
		guiSkin.button.fontSize = fontSize;
		guiSkin.GetStyle("adventureText").fontSize = fontSize;
		guiSkin.GetStyle("title").fontSize = fontSize;
		
		// Buttons
		guiSkin.GetStyle("btn_8x1").fontSize = fontSize;
		guiSkin.GetStyle("button8x1black_selected").fontSize = fontSize;
		guiSkin.GetStyle("button10x1black").fontSize = fontSize;
		
	}
	
}
