/*
 * Pins an object to an edge or the center of a camera's view, at start and optionally every frame.
 * It converts the world position to viewport coordinates, overrides x and y according to the
 * alignment, adds a fractional offset and converts back. A None alignment leaves that axis
 * unchanged.
 */
using UnityEngine;

public class ScreenAnchor : MonoBehaviour
{
	private void Start()
	{
		this.SetToPosition();
	}

	private void Update()
	{
		if (this.doUpdate)
		{
			this.SetToPosition();
		}
	}

	public void SetToPosition()
	{
		if (this.tr == null)
		{
			this.tr = base.transform;
		}
		if (this.referenceCamera == null)
		{
			this.referenceCamera = Camera.main;
		}
		// The viewport z holds the distance from the camera and is kept, so the object stays at
		// its depth.
		Vector3 viewportPoint = this.referenceCamera.WorldToViewportPoint(this.tr.position);
		if (this.horizontal == ScreenAnchor.HorizontalAlignment.Middle)
		{
			viewportPoint.x = 0.5f;
		}
		else if (this.horizontal == ScreenAnchor.HorizontalAlignment.Left)
		{
			viewportPoint.x = 0f;
		}
		else if (this.horizontal == ScreenAnchor.HorizontalAlignment.Right)
		{
			viewportPoint.x = 1f;
		}
		if (this.vertical == ScreenAnchor.VerticalAlignment.Center)
		{
			viewportPoint.y = 0.5f;
		}
		else if (this.vertical == ScreenAnchor.VerticalAlignment.Top)
		{
			viewportPoint.y = 1f;
		}
		else if (this.vertical == ScreenAnchor.VerticalAlignment.Bottom)
		{
			viewportPoint.y = 0f;
		}
		// Offsets are in viewport fractions, so 0.1 shifts the object by a tenth of the view.
		viewportPoint.x += this.percentageOffset.x;
		viewportPoint.y += this.percentageOffset.y;
		this.tr.position = this.referenceCamera.ViewportToWorldPoint(viewportPoint);
	}

	public ScreenAnchor.HorizontalAlignment horizontal;

	public ScreenAnchor.VerticalAlignment vertical;

	public bool doUpdate;

	public Camera referenceCamera;

	public Vector2 percentageOffset;

	private Transform tr;

	public enum HorizontalAlignment
	{
		None,
		Right,
		Middle,
		Left
	}

	public enum VerticalAlignment
	{
		None,
		Top,
		Center,
		Bottom
	}
}
