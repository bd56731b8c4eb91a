/*
 * Moves the menu camera through a list of highlight positions, either orbiting a target for a set
 * time or following an animation. Update picks a starting spot once, then each frame ShowPosition
 * moves the camera and decides whether to advance. NextPosition deactivates the old spot and
 * StartShowPosition sets up the next one. Other positions can join at runtime through the static
 * Instance and RegisterLocation, but only after Start has built _positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuCamera : MonoBehaviour
{
	public CameraHighlightPosition[] positions;
	public CameraHighlightPosition firstPosition;
	/// <summary>
	/// Starts at -1 so that the first increment in NextPosition gives index 0.
	/// </summary>
	int positionIndex = -1;
	float showTimer;
	CameraHighlightPosition current;
	public bool randomize = true;

	/// <summary>
	/// Working copy of positions, built in Start; runtime additions go here and leave the
	/// serialized array unchanged.
	/// </summary>
	public List<CameraHighlightPosition> _positions { get; private set; }

	void OnEnable()
	{
		Instance = this;
	}

	void OnDisable()
	{
		Instance = null;
	}

	void Start()
	{
		_positions = new List<CameraHighlightPosition>(positions);
	}

	public static MainMenuCamera Instance { get; private set; }

	void Update()
	{
		if ( _positions.Count == 0 )
			return;

		if ( current == null ) 
		{
			// firstPosition is used only above the lowest quality level, and it is appended to the
			// cycle. Example: [A, B] becomes [A, B, first]; positionIndex is still -1, so the next
			// advance shows A.
			if ( firstPosition && QualitySettings.GetQualityLevel() > 0 )
			{
				current = firstPosition;
				_positions.Add(firstPosition);
				StartShowPosition(firstPosition);
			}
			else
			{
				NextPosition(null);
			}
		}

		ShowPosition(current);
		// Incremented after ShowPosition, so the time check uses the time accumulated before this
		// frame.
		showTimer += Time.deltaTime;
	}

	void StartShowPosition(CameraHighlightPosition position)
	{
		position.gameObject.SendMessage("ActivatePosition", SendMessageOptions.DontRequireReceiver);

		showTimer = 0;

		GetComponent<Camera>().farClipPlane = position.cameraFar;

		// An animated position parents the camera with a zeroed local pose so the animation drives
		// it; otherwise the camera is detached and ShowRotatePosition places it in world space.
		if ( position.type == CameraHighlightPosition.CameraType.Animation )
		{
			transform.parent = position.animationParent;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			position.animationParent.GetComponent<Animation>().Play();
		}
		else
		{
			transform.parent = null;
		}
	}

	void ShowPosition(CameraHighlightPosition position)
	{
		if ( position.type == CameraHighlightPosition.CameraType.Animation )
		{
			ShowAnimatedPosition(position);
		}
		else
		{
			ShowRotatePosition(position);
		}
	}

	void ShowRotatePosition(CameraHighlightPosition position)
	{
		// Orbits at angle Time.time * rotateSpeed. For example, with distance 10 and angle 0, the
		// offset is (0, height, 10). Because this uses global time, the angle does not restart for
		// each position.
		transform.position = position.transform.position + new Vector3(Mathf.Sin(Time.time * position.rotateSpeed) * position.distance, position.height, Mathf.Cos(Time.time * position.rotateSpeed) * position.distance);
		transform.LookAt(position.transform);
	
		if ( showTimer > position.time )
		{
			NextPosition(position);
		}
	}

	void ShowAnimatedPosition(CameraHighlightPosition position)
	{
		if ( !position.animationParent.GetComponent<Animation>().isPlaying )
		{
			NextPosition(position);
		}
		else if ( position.time > 0 && showTimer > position.time )
		{
			NextPosition(position);
		}
	}

	void NextPosition(CameraHighlightPosition position)
	{
		if ( position )
		{
			position.gameObject.SendMessage("DeactivatePosition", SendMessageOptions.DontRequireReceiver);
		}

		if ( position != null && position.type == CameraHighlightPosition.CameraType.Animation )
		{
			// current is still the position being left at this point, so this stops its animation.
			current.animationParent.GetComponent<Animation>().Stop();
		}

		do
		{
			// Wraps to the start and skips null slots.
			if ( ++positionIndex >= _positions.Count )
			{
				positionIndex = 0;
			}

			current = _positions[positionIndex];
			
		} while (current == null );
		
		StartShowPosition(current);
	}

	public static void RegisterLocation(CameraHighlightPosition position)
	{
		// Ignored before Start creates the list. firstPosition is excluded because Update adds it
		// itself. Random.Range with integers excludes the maximum, so a randomized insert never
		// lands at the very end.
		if ( Instance && Instance._positions != null && position != Instance.firstPosition ) 
		{
			if ( Instance.randomize )
			{
				Instance._positions.Insert(Random.Range(0, Instance._positions.Count), position);
			}
			else
			{
				Instance._positions.Add(position);
			}
		}
	}
}
