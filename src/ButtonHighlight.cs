/*
 * Swaps a renderer's material and mesh between default and highlight versions in response to
 * custom mouse messages. With highlightAlways, OnMouseCustom has to arrive every frame to keep the
 * highlight, because Update clears the flag right after applying it. Otherwise a press sets the
 * flag and a release clears it.
 */
using UnityEngine;

public class ButtonHighlight : MonoBehaviour {

	public Material defaultMat;
	public Material highlightMat;
	public Renderer objectRenderer;
	public Mesh defaultMesh;
	public Mesh highlightMesh;
	public bool highlightAlways;
	
	private MeshFilter filter;
	
	private bool highlight;
	
	/// <summary>
	/// Any default left unassigned is taken from the object's current renderer material and mesh.
	/// </summary>
	void Start () 
	{
		if(!objectRenderer)
			objectRenderer = GetComponent<Renderer>();
		
		filter = objectRenderer.GetComponent<MeshFilter>();
			
		if(!defaultMat)
			defaultMat = objectRenderer.material;
		
		if(!defaultMesh)
			defaultMesh = filter.mesh;
	}
	
	void Update () 
	{
		if(highlight)
		{
			if(highlightMat && objectRenderer)
				objectRenderer.sharedMaterial = highlightMat;
			
			if(highlightMesh && filter)
				filter.sharedMesh = highlightMesh;
		}else
		{
			if(objectRenderer && defaultMat)
				objectRenderer.sharedMaterial = defaultMat;
			
			if(filter && defaultMesh)
				filter.sharedMesh = defaultMesh;
		}
		
		// Clears a press highlight once the left button is no longer held, even if no up message
		// arrives.
		if(highlightAlways || !Input.GetMouseButton(0))
			highlight = false;
	}
	
	
	void OnMouseCustom()
	{
		if(highlightAlways)
			highlight = true;
	}
	
	void OnMouseDownCustom()
	{
		if(!highlightAlways)
			highlight = true;
	}
	
	void OnMouseUpCustom()
	{
		if(!highlightAlways)
			highlight = false;
	}
	
	
}
