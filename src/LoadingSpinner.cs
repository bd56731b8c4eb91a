/*
 * Shows and hides a loading overlay whose outer ring scales in and out through coroutines, while
 * the inner ring spins and a fill bar pulses every frame. Show and Hide each stop any running
 * animation before starting their own, so the last call wins. All timing uses unscaled time, so
 * the overlay keeps moving while the game's time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoadingSpinner : MonoBehaviour 
{
	private static LoadingSpinner _instance = null;
    public static LoadingSpinner Instance
    {
        get
        {
            if (_instance == null)
            {
                // Looked up lazily among Game's children, inactive ones included, so the lookup
                // works while the spinner is hidden.
                _instance = Game.Instance.gameObject.GetComponentInChildren<LoadingSpinner>(true);
            }
            return _instance;
        }
    }

	
	[SerializeField] private RectTransform innerSpinner;
	[SerializeField] private Image progressIndicator;
	[SerializeField] private Canvas canvas;
	[SerializeField] private float rotateSpeed = 10;
	[SerializeField] private Text label;

	private RectTransform _outerSpinner;
	private Coroutine _animationCoroutine;
	
	public void SetLabel(string text)
	{
		// A null or empty text hides the label rather than showing a blank one.
		if (string.IsNullOrEmpty(text))
		{
			label.gameObject.SetActive(false);
		}
		else
		{
			label.gameObject.SetActive(true);
			label.text = text;
		}
	}

	public void Hide()
	{
		if (_animationCoroutine != null)
		{
			StopCoroutine(_animationCoroutine);
			_animationCoroutine = null;
		}
        _animationCoroutine = StartCoroutine(AnimateOut_Coroutine());
	}

	public void Show(string text = null)
	{	
		SetLabel(text);

		canvas.enabled = true;
		gameObject.SetActive(true);

		if (_animationCoroutine != null)
		{
			StopCoroutine(_animationCoroutine);
			_animationCoroutine = null;
		}
        _animationCoroutine = StartCoroutine(AnimateIn_Coroutine());
    }
	
	// MonoBehaviour lifecycle methods
	// --------------------------------------------------

	void Awake()
	{
		// The spinner starts hidden: the shrink coroutine ends by disabling the canvas and
		// deactivating the object.
		Hide();
	}
	
	void OnEnable()
	{
		progressIndicator.fillAmount = 0;
		innerSpinner.localRotation = Quaternion.identity;

		_outerSpinner = progressIndicator.GetComponent<RectTransform>();
		_outerSpinner.localRotation = Quaternion.identity;
		// Each activation starts the ring at a tenth of full size. AnimateIn grows it to 1 at 3
		// units per second, which takes about 0.3 seconds.
		_outerSpinner.localScale = Vector3.one * 0.1f;
	}

	// Update is called once per frame
	void Update () 
	{
		if (innerSpinner)
		{
            float dt = Time.unscaledDeltaTime;
			innerSpinner.Rotate(Vector3.forward * rotateSpeed * dt);	
			_outerSpinner.Rotate(Vector3.forward * 180 * dt);
			// Maps the sine from −1..1 to 0..1, so the fill rises and falls over a cycle of about
			// 6.3 seconds.
			progressIndicator.fillAmount = Mathf.Clamp01(Mathf.Sin(Time.unscaledTime) * 0.5f + 0.5f);
		}	
	}

	private IEnumerator AnimateIn_Coroutine()
	{
        while (_outerSpinner.localScale.x < 1f)
        {
            _outerSpinner.localScale = Vector3.one * Mathf.MoveTowards(_outerSpinner.localScale.x, 1f, Time.unscaledDeltaTime * 3f);
            yield return null;
        }
	}

	private IEnumerator AnimateOut_Coroutine()
	{
        while (_outerSpinner == null)
        {
            // wait for the spinner to be setup if necessary since
            // LoadingSpinner.Hide()/Show() can be called before this becomes active
            // and therefore _outerSpinner will be null
            yield return null;
        }

		// Shrinks at 5 units per second, so from full size it falls below 0.1 in about 0.18
		// seconds.
		while (_outerSpinner.localScale.x >= 0.1f)
		{
			_outerSpinner.localScale = Vector3.one * Mathf.MoveTowards(_outerSpinner.localScale.x, 0f, Time.unscaledDeltaTime * 5f);
			yield return new WaitForEndOfFrame();
		}

		canvas.enabled = false;
		gameObject.SetActive(false);
	}

}
