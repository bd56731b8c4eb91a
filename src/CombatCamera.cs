/*
 * Moves the combat camera every LateUpdate. The two warriors are looked up lazily from
 * Combat.Instance, and a decaying random shake offset is added each frame. In the Play state the
 * camera eases toward a spot beside the fighters, aims at a weighted point between them, zooms in
 * when they are close and sways away from hits. In the Intro state a timed sequence of fixed shots
 * runs instead. Hit events hooked up after PlayerController initializes feed Sway with the damage,
 * signed by which warrior was hit.
 */
using System;
using UnityEngine;

public class CombatCamera : MonoBehaviour
{
	private const float moveSpeed = 12f;

	/// <summary>
	/// Only y (height above the focus) and z (distance at full zoom-out) are read, in LateUpdate.
	/// </summary>
	public Vector3 baseDistance = new Vector3(0f, 4.8f, 6f);

	public float baseFocusHeight = 1f;

	public float moveSpeedIntro = 2f;

	private Vector3 shakePos = Vector3.zero;

	private Vector3 lastShakePos = Vector3.zero;

	/// <summary>
	/// Fraction along the line from warriorOne to warriorTwo where the focus point sits; 0 is on
	/// warriorOne and 1 is on warriorTwo.
	/// </summary>
	private float distanceX = 0.75f;

	private float swayScale = 0.01f;

	private float swayAmount = 7f;

	private float swayReduction = 0.15f;

	private float minDistForZoom = 8f;

	private float maxZoom = 4f;

	private float zoomFalloff = 0.05f;

	private Warrior warriorOne;

	private Warrior warriorTwo;

	private Vector3 focusPos;

	private Vector3 targetPos;

	private float shakeAmount;

	private const float shakeReduction = 1.25f;

	private float timer;

	private Transform transformPointer;

	private float sway;

	private Vector3 swayPos;

	private void Start()
	{
		targetPos = transform.position;
		transformPointer = transform;
	}

	private void OnEnable()
	{
		PlayerController.OnInitialized += Combat_OnLoadCombat;
	}

	private void OnDisable()
	{
		PlayerController.OnInitialized -= Combat_OnLoadCombat;
	}

	private void Combat_OnLoadCombat()
	{
		// A hit on warriorOne pushes sway negative and a hit on warriorTwo pushes it positive, so
		// the camera drifts away from whoever was hit.
		Combat.Instance.warriorOne.OnTakeHit += delegate(Warrior victim, Attack.Type attack, CombatStatusDisplayText.ResultType result, float damage)
		{
			Sway(-damage);
		};
		Combat.Instance.warriorTwo.OnTakeHit += delegate(Warrior victim, Attack.Type attack, CombatStatusDisplayText.ResultType result, float damage)
		{
			Sway(damage);
		};
	}

	private void LateUpdate()
	{
		if (!warriorOne)
		{
			warriorOne = Combat.Instance.warriorOne;
		}
		if (!warriorTwo)
		{
			warriorTwo = Combat.Instance.warriorTwo;
		}
		// Shake decays by 1.25 per second, so Shake(0.5) lasts about 0.4 s. This runs before the
		// pause check, so shake keeps decaying while paused.
		if (shakeAmount > 0f)
		{
			shakePos = Vector3.one * UnityEngine.Random.value * shakeAmount;
			shakeAmount -= Time.deltaTime * shakeReduction;
		}
		else
		{
			shakePos = Vector3.zero;
		}
		// Returning here also skips applying the shake delta, so lastShakePos keeps the last
		// applied offset and the next unpaused frame applies the whole difference.
		if (Game.IsPaused)
		{
			return;
		}
		if (warriorOne && warriorTwo)
		{
			if (Combat.state == Gamestate.Intro)
			{
				Intro();
			}
			else if (Combat.state == Gamestate.Play)
			{
				// The focus drifts toward the losing side at 0.5 per second: 0.2 when warriorOne
				// is losing, 0.8 when warriorTwo is losing, and centred otherwise.
				float targetDistanceX = 0.5f;
				if (warriorOne.IsLosing)
				{
					targetDistanceX = 0.2f;
				}
				else if (warriorTwo.IsLosing)
				{
					targetDistanceX = 0.8f;
				}
				distanceX = Mathf.MoveTowards(distanceX, targetDistanceX, Time.deltaTime * 0.5f);
				swayPos = warriorOne.transformPointer.forward * swayAmount * sway;
				focusPos = Vector3.Lerp(warriorOne.transformPointer.position, warriorTwo.transformPointer.position, distanceX) + Vector3.up * baseFocusHeight;
				float sqrMagnitude = (warriorOne.transformPointer.position - warriorTwo.transformPointer.position).sqrMagnitude;
				// Squared distances up to minDistForZoom (8) give the closest zoom of 4, rising to
				// baseDistance.z at a squared distance of 28. For example, 18 gives t = 0.5 and z
				// = 5 with the default 6.
				float z = Mathf.Lerp(maxZoom, baseDistance.z, Mathf.Clamp01((sqrMagnitude - minDistForZoom) * zoomFalloff));
				float height = focusPos.y + baseDistance.y;
				// Caps the camera's height above the focus so it is never greater than its
				// horizontal offset z.
				if (height > focusPos.y + z)
				{
					height = focusPos.y + z;
				}
				// Places the camera z units along warriorOne's right, then pulls it against
				// warriorOne's forward by sway times swayAmount (up to 7 units).
				targetPos = focusPos + warriorOne.transformPointer.right * z - swayPos;
				targetPos.y = height;
				transformPointer.position = Vector3.MoveTowards(transformPointer.position, targetPos, moveSpeed * Time.deltaTime);
				transformPointer.LookAt(focusPos + shakePos - lastShakePos, Vector3.up);
				sway = Mathf.MoveTowards(sway, 0f, Time.deltaTime * swayReduction);
			}
		}
		// Only the change since last frame is added, so the total shake offset equals shakePos and
		// does not build up.
		transformPointer.position += shakePos - lastShakePos;
		lastShakePos = shakePos;
	}

	public void Shake(float amount)
	{
		shakeAmount = amount;
	}

	private void Intro()
	{
		// Phases: 0–4 s orbit warriorTwo, 4–8 s warriorOne, and 8–12 s reuse targetPos from the
		// previous phase while looking at the midpoint. Then 12–18 s dolly forward from behind
		// warriorOne, 18–24 s pull back from warriorOne, and after that the timer resets and the
		// sequence loops.
		timer += Time.deltaTime;
		if (timer < 4f)
		{
			targetPos = warriorTwo.transform.position + Vector3.up * 2f;
			transformPointer.position = targetPos + warriorTwo.transformPointer.forward * 2f * (1f + timer * 0.2f) + Vector3.up * (timer - 1f) * 0.3f;
			transformPointer.LookAt(targetPos);
		}
		else if (timer < 8f)
		{
			targetPos = warriorOne.transform.position + Vector3.up * 1.5f;
			transformPointer.position = targetPos + warriorOne.transformPointer.forward * 2f * (1f + (timer - 5f) * 0.2f) + Vector3.up * (timer - 6f) * 0.5f;
			transformPointer.LookAt(targetPos);
		}
		else if (timer < 12f)
		{
			transformPointer.position = targetPos + warriorTwo.transformPointer.forward * 2f * (1f + timer * 0.2f) + Vector3.up * (timer - 1f) * 0.3f;
			transformPointer.LookAt((warriorOne.transformPointer.position + warriorTwo.transformPointer.position) * 0.5f);
		}
		else if (timer < 18f)
		{
			transformPointer.LookAt(warriorTwo.transformPointer.position + Vector3.up);
			transformPointer.position = warriorOne.transformPointer.position - warriorOne.transformPointer.forward * 3f + warriorOne.transformPointer.right + Vector3.up + (timer - 12f) * warriorOne.transformPointer.forward;
		}
		else if (timer < 24f)
		{
			targetPos = warriorOne.transformPointer.position + Vector3.up * 2f;
			// Because timer − 24 is negative here, the distance grows from 1.2 at 18 s to 3 at 24
			// s, and the height rises from −1.5 to 0.
			transformPointer.position = targetPos + warriorOne.transformPointer.forward * 3f * (1f + (timer - 24f) * 0.1f) + Vector3.up * (timer - 24f) * 0.25f;
			transformPointer.LookAt(targetPos);
		}
		else
		{
			timer = 0f;
		}
	}

	private void Sway(float amount)
	{
		// Scales damage by 0.01 and clamps to ±1, so a 30-damage hit moves sway by 0.3.
		sway = Mathf.Clamp(sway + amount * swayScale, -1f, 1f);
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawSphere(targetPos, 1f);
	}
}
