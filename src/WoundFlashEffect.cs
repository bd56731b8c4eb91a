/*
 * Flashes a red gradient strip on the left or right screen edge when the first or second warrior
 * is wounded. The wound events are subscribed once PlayerController reports initialization. Each
 * wound sets that side's intensity to 1, Update fades it at 2 per second (to zero in half a
 * second), and OnGUI draws the strip using that intensity as alpha.
 */
using UnityEngine;

public class WoundFlashEffect : MonoBehaviour {
	
	Texture textureOne;
	Texture textureTwo;
	
	float flashOne = 0f, flashTwo = 0f;
	
	private const float flashDiminshSpeed = 2f;
	
	void OnEnable()
	{
		PlayerController.OnInitialized += Combat_OnLoadCombat;	
	}
	
	void OnDisable()
	{
		PlayerController.OnInitialized -= Combat_OnLoadCombat;	
	}
		
	
	void Start()
	{
		// Each strip is an eighth of the screen height wide and full height. The left one is
		// opaque at the screen edge and fades towards the centre, and the right one is mirrored.
		textureOne = MakeFadeTexture(Mathf.RoundToInt(Screen.height*0.125f),Mathf.RoundToInt(Screen.height),false);
		textureTwo = MakeFadeTexture(Mathf.RoundToInt(Screen.height*0.125f),Mathf.RoundToInt(Screen.height),true);
	}
	
	void Combat_OnLoadCombat()
	{
		
		if(GameVersion.ShouldDebug())
			Debug.Log("Woundeffect Combat_OnLoadCombat");
		
		Combat.Instance.warriorOne.OnWound += WarriorOne_OnWound;
		Combat.Instance.warriorTwo.OnWound += WarriorTwo_OnWound;
		
	}
	
	
	
	private void WarriorOne_OnWound()
	{
		if(GameVersion.ShouldDebug())
			Debug.Log("WarriorOne_OnWound");
		
		flashOne = 1;
	
	}
	
	
	private void WarriorTwo_OnWound()
	{
		if(GameVersion.ShouldDebug())
			Debug.Log("WarriorTwo_OnWound");
		
		flashTwo = 1;
	
	}
	
	void Update()
	{
		flashOne = Mathf.MoveTowards(flashOne, 0, flashDiminshSpeed*Time.deltaTime);
		flashTwo = Mathf.MoveTowards(flashTwo, 0, flashDiminshSpeed*Time.deltaTime);
	}
	
	void OnGUI()
	{
		
		
		if(flashOne > 0)
		{
			Color color = Color.red;
			color.a = flashOne;
			// GUI.color tints the white texture red and supplies the fading alpha.
			GUI.color = color;
			
			
			GUI.DrawTexture(new Rect(0, 0, Screen.height*0.125f, Screen.height),textureOne);
		}
		if(flashTwo > 0)
		{
			Color color = Color.red;
			color.a = flashTwo;
			GUI.color = color;
			GUI.DrawTexture(new Rect(Screen.width-Screen.height*0.125f, 0, Screen.height*0.125f, Screen.height),textureTwo);
		}
		
	}
	
	protected Texture2D MakeFadeTexture( int width, int height, bool inverse ) {

   		Color[] pixels = new Color[width * height];
		for(int i = 0; i < pixels.Length; i++)
		{
			Color color = new Color(1,1,1,1);
			
			if(!inverse)
			{
				// Alpha depends only on the column, i % width; with a width of 100, column 0 has
				// alpha 1 and column 99 has alpha 0.
				color.a = 1 - (i % width) / (width-1f);
			}else
			{
				color.a =  (i % width) / (width-1f);
			}
		    	
		    pixels[i] = color;
	   	}
			
		Texture2D tex = new Texture2D(width,height);
		tex.SetPixels(pixels);
		tex.Apply();
		
		return tex;
	}
	
}
