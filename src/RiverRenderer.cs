/*
 * Scrolls this object's renderer texture each frame at a set speed, using a private material copy
 * so that renderers sharing the original stay still.
 */
using System;
using UnityEngine;

public class RiverRenderer : MonoBehaviour
{
	private void Start()
	{
		this.target = base.GetComponent<Renderer>();
		this.mat = UnityEngine.Object.Instantiate<Material>(this.target.sharedMaterial);
		this.target.material = this.mat;
	}

	private void Update()
	{
		this.offset += Time.deltaTime * this.speed * 2f;
		// The remainder keeps its sign, so -1.3 wraps to -0.3.
		this.offset.x = this.offset.x % 1f;
		this.offset.y = this.offset.y % 1f;
		this.mat.SetTextureOffset("_MainTex", this.offset);
	}

	public Vector2 speed;

	private Renderer target;

	private Vector2 offset;

	private Material mat;
}
