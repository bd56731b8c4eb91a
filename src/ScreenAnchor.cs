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
		Vector3 vector = this.referenceCamera.WorldToViewportPoint(this.tr.position);
		if (this.horizontal == ScreenAnchor.HorizontalAlignment.Middle)
		{
			vector.x = 0.5f;
		}
		else if (this.horizontal == ScreenAnchor.HorizontalAlignment.Left)
		{
			vector.x = 0f;
		}
		else if (this.horizontal == ScreenAnchor.HorizontalAlignment.Right)
		{
			vector.x = 1f;
		}
		if (this.vertical == ScreenAnchor.VerticalAlignment.Center)
		{
			vector.y = 0.5f;
		}
		else if (this.vertical == ScreenAnchor.VerticalAlignment.Top)
		{
			vector.y = 1f;
		}
		else if (this.vertical == ScreenAnchor.VerticalAlignment.Bottom)
		{
			vector.y = 0f;
		}
		vector.x += this.percentageOffset.x;
		vector.y += this.percentageOffset.y;
		this.tr.position = this.referenceCamera.ViewportToWorldPoint(vector);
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
