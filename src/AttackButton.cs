/*
 * Each frame during play, reads a touch, the 2 key or a mouse press inside a lower-right screen
 * rectangle, and turns how long it is held into an attack for combatManager.warriorOne. Holding
 * past quickReleaseTime sets AttackPower; releasing sooner sets AttackFast. pushTimer grows while
 * held and resets on release, and wasDown carries the previous frame's press. The same pass swaps
 * the sprite, eases the scale and tints the button by the warrior's tiredness. Game state changes
 * hide the button and its collider, or show it again half a second after play begins.
 */
using UnityEngine;

public class AttackButton : MonoBehaviour 
{
	public Combat combatManager;
	
	public SpriteRenderer buttonRenderer;
	public Sprite buttonSprite;
	public Sprite buttonDownSprite;
	public Transform buttonTransform;
	
	public float quickReleaseTime = 0.1f;
	
	private float pushTimer;
	private Rect buttonArea;
	
	private bool isDown;
	private bool wasDown;
	
	[SerializeField] private GameObject tired;
	[SerializeField] private GameObject exhausted;
	
	private void Start ()
	{
		combatManager = Combat.Instance;
		
		// The rect is in top-left-origin GUI coordinates, so touch and mouse y are flipped below;
		// on 1920x1080 it starts at (1056, 540).
		buttonArea = new Rect(Screen.width * 0.55f, Screen.height * 0.5f, Screen.width * 0.55f, Screen.height * 0.5f);
	}
	
	private void OnEnable()
	{
		// Clearing both flags keeps a press left over from before disabling from being read as a
		// release that fires AttackFast.
		isDown = false;
		wasDown = false;
		
		Game.OnStateChange += OnGameStateChange;
	}
	
	private void OnGUI()
	{
	}
	
	private void OnDisable()
	{
		Game.OnStateChange -= OnGameStateChange;
	}
	
	private void OnGameStateChange(Gamestate newState)
	{
		if(Game.Instance.State == Gamestate.Play)
		{
			Invoke("EnableDelayed", 0.5f);
		}
		else
		{
			buttonRenderer.gameObject.SetActive(false);
			GetComponent<Collider>().enabled = false;
		}
	}
	
	private void EnableDelayed()
	{
		buttonRenderer.gameObject.SetActive(true);
	}
	
	private void Update()
	{
		if(Game.Instance.State == Gamestate.Play && (!Game.IsPaused) && buttonRenderer.enabled && combatManager.combatTime > 0.1f)
		{
			isDown = false;
			
			// first see if it's touch held down
			for(int t = 0; t < Input.touches.Length; t++)
			{
				// Touch positions have a bottom-left origin, so y is subtracted from Screen.height
				// to match buttonArea; any one touch inside counts.
				if(buttonArea.Contains(new Vector2(Input.touches[t].position.x, Screen.height - Input.touches[t].position.y)))
				{
					isDown = true;
				}
			}
			
			// Keyboard and mouse are read only when there are no touches at all.
			if((!isDown) && (Input.touchCount == 0))
			{
				// DEBUG BUTTON 2 ON KEYBOARD
				if(Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKey(KeyCode.Alpha2))
				{
					isDown = true;
				}
				// then check for mouse located within the button rect
				else if(Input.GetMouseButton(0))
				{
					if(buttonArea.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
					{
						isDown = true;
					}
				}
			}
			
			if(isDown)
			{
				pushTimer += Time.deltaTime;
				
				// With 0.1 s at 60 fps (about 0.0167 s a frame), the sixth held frame reaches the
				// threshold, and AttackPower is then set again on every further held frame.
				if(pushTimer >= quickReleaseTime)
				{
					combatManager.warriorOne.SetAction(Warrior.Action.AttackPower);
				}
			}
			else
			{
				// Only a release edge after a short tap gives AttackFast; a release after a long
				// hold sets no action.
				if(wasDown && pushTimer < quickReleaseTime)
				{
					combatManager.warriorOne.SetAction(Warrior.Action.AttackFast);
				}
				
				pushTimer = 0;
			}
			
			if(isDown)
			{
				buttonRenderer.sprite = buttonDownSprite;
			}
			else if(!isDown)
			{
				buttonRenderer.sprite = buttonSprite;
			}
			
			float scaleTo = isDown ? 1.075f : 1f;
			// Moving at 0.5 per second, growing from 1 to 1.075 takes 0.15 s.
			buttonTransform.localScale = Vector3.one * Mathf.MoveTowards(buttonTransform.localScale.x, scaleTo, Time.deltaTime * 0.5f);
		}
		
		if(Game.Instance.State == Gamestate.Play && combatManager.warriorOne)
		{
			tired.SetActive(false);
			exhausted.SetActive(false);
			
			if(combatManager.warriorOne.IsExhausted)
			{
				buttonRenderer.color = Color.red;
			}
			else if(combatManager.warriorOne.IsTired)
			{
				buttonRenderer.color = Color.yellow;
			}
			else
			{
				buttonRenderer.color = Color.white;
			}
		}
		else
		{
			buttonRenderer.color = Color.white;
		}
		
		// When the input block is skipped, isDown keeps its last value, so no release edge is
		// produced.
		wasDown = isDown;
	}
}
