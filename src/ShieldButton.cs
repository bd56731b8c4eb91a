/*
 * Turns a hold on the lower-left screen area, the 1 key, or a mouse press in that area into guard
 * and bash actions for warrior one. Each frame in play, it works out whether the button is down
 * and compares that with the previous frame. A new press calls Guard. A release after a hold of at
 * most quickReleaseTime bashes, and a longer hold releases the guard. The same frame also updates
 * the sprite, the scale, and the low and broken indicators.
 */
using UnityEngine;

public class ShieldButton : MonoBehaviour
{
	public Combat combatManager;

	public SpriteRenderer buttonRenderer;
	public Transform buttonTransform;

	public Sprite buttonSprite;
	public Sprite buttonDownSprite;

	float pushTimer;

	bool isDown;
	bool wasDown;

	public GameObject low;
	public GameObject broken;

    private Rect buttonArea;
	public float quickReleaseTime = 0.1f;
	
	void Start()
	{
		combatManager = Combat.Instance;
		isDown = false;
		wasDown = false;
		broken.SetActive(false);
	}

    void OnEnable()
    {
        // The rect uses top-down coordinates and covers the left 45% of the width and the bottom
        // half of the height.
        buttonArea = new Rect(0, Screen.height * .5f, Screen.width * .45f, Screen.height * .5f);
        Game.OnStateChange += OnGameStateChange;
    }

    void OnDisable()
    {
        Game.OnStateChange -= OnGameStateChange;
    }

    void OnGameStateChange(Gamestate newState)
    {
        if (Game.Instance.State == Gamestate.Play)
        {
            // In play, the button graphic is shown again after half a second; any other state
            // hides it and disables the collider.
            Invoke("EnableDelayed", .5f);
        }
        else
        {
            buttonRenderer.gameObject.SetActive(false);
            GetComponent<Collider>().enabled = false;
        }
    }

    void EnableDelayed()
    {
        buttonRenderer.gameObject.SetActive(true);
    }
	
	void Update ()
	{
		// Input is ignored during the first tenth of a second of combat.
		if (Game.Instance.State == Gamestate.Play && !Game.IsPaused && buttonRenderer.enabled && combatManager.combatTime > 0.1f)
		{
			// Send action values if used
			isDown = false;

		    for (int i = 0; i < Input.touches.Length; i++)
		    {
                // Input positions are bottom-up, so y is flipped. On an 800-pixel-high screen, a
                // touch at y 200 becomes 600, which lies inside the 400 to 800 range.
                if(buttonArea.Contains(new Vector2(Input.touches[i].position.x, Screen.height - Input.touches[i].position.y)))
                {
                    isDown = true;
                }
		    }

            // The keyboard and mouse are checked only when there are no touches.
            if(!isDown && Input.touchCount == 0)
            {
                if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKey(KeyCode.Alpha1))
                {
                    isDown = true;
                }
                else if (Input.GetMouseButton(0))
                {
                    if(buttonArea.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
                    {
                        isDown = true;
                    }
                }
            }

			if(wasDown && !isDown)
			{
                // pushTimer was last updated in the previous frame, so it holds the hold time up
                // to the frame before release.
                if(pushTimer <= quickReleaseTime)
                {
                    combatManager.warriorOne.SetAction(Warrior.Action.Bash);
                }
                else
                {
                    combatManager.warriorOne.ReleaseGuard();
                }
			}
			else if(!wasDown && isDown)
			{
				combatManager.warriorOne.Guard();
			}

			if(isDown)
			{
				pushTimer += Time.deltaTime;
			}
			else
			{
				pushTimer = 0;
			}

			if (isDown)
			{
				buttonRenderer.sprite = buttonDownSprite;
			}
			else if (!isDown)
			{
				buttonRenderer.sprite = buttonSprite;
			}

			wasDown = isDown;

			float targetScale = isDown ? 1.075f : 1.00f;
			// The scale grows 0.5 per second, so the 0.075 rise to 1.075 takes 0.15 seconds.
			buttonTransform.localScale = Vector3.one * Mathf.MoveTowards(buttonTransform.localScale.x, targetScale, Time.deltaTime * 0.5f);
		}

		if(Game.Instance.State == Gamestate.Play && combatManager.warriorOne)
		{
			broken.SetActive(combatManager.warriorOne.IsBroken);
			// The broken indicator takes priority: low shows only while the defence is not broken.
			low.SetActive(!combatManager.warriorOne.IsBroken && combatManager.warriorOne.IsDefenseLow);
		}
		else
		{
			low.SetActive(false);
			broken.SetActive(false);
		}
	}
}
