/*
 * Shows one perk in a selectable list and switches material, mesh and label colour between
 * default, selected and locked looks. Init decides locked or unlocked from the player's total
 * glory, then writes the perk name with a lock prefix when locked and the epic cost when it is
 * above zero. Select and UnSelect swap the mesh and material but keep the locked colour. Start
 * sets the press message to the perk id.
 */
using UnityEngine;

public class PerkButton : GenericButton {
	public TextMesh textObject;
	public string id;
	public Material selectedMat;
	public Material defaultMat;
	public Material highlightMat;
	
	public bool isSelected;
	public bool isLocked;
	
	public Color textDefaultColor = Color.white;
	public Color textSelectedColor = Color.black;
	public Color textLockedColor = new Color(0.5f,0.5f,0.5f);
	
	public Mesh selectedMesh;
	private Mesh normalMesh;
	
	void Awake(){
		// Caches the starting mesh so that UnSelect can restore it after Select swaps in
		// selectedMesh.
		normalMesh = GetComponent<Renderer>().GetComponent<MeshFilter>().mesh;
	}
	protected override void OnMouseUpAsButtonCustom ()
	{	
		base.OnMouseUpAsButtonCustom ();
		// After a press, an unselected button returns to the default material and drops any
		// highlight. A selected button keeps its selected material.
		if(!isSelected){ // reset to default color
			GetComponent<Renderer>().sharedMaterial = defaultMat;
		}
		
	}
	
	
	
	// Use this for initialization
	private void Start () {
		// When no default material is assigned, the renderer's initial shared material becomes the
		// default.
		if (defaultMat == null) {
			defaultMat = GetComponent<Renderer>().sharedMaterial;
		}
		
		message = id;
	}
	
	public void Init(string id){
		this.id = id;
		if(UnlockManager.IsLockedPerk(id, Player.Instance.totalStats.totalGlory))
			Lock();
		else 
			Unlock();
		// Overwrites the label that Lock or Unlock just set. A locked perk costing 3 reads prefix,
		// name, cost mark, then 3; a cost of 0 adds nothing.
		textObject.text = (isLocked ? "¨ " : "") + Perk.Get(id).name + (Perk.Get(id).epicCost > 0 ? " €" + Perk.Get(id).epicCost : "");
	}
	
	public void Lock(){
		textObject.color = textLockedColor;
		isLocked = true;
		textObject.text = "¨ " + Perk.Get(id).name;
	}
	
	public void Unlock(){
		// Unlocking keeps the selected colour while the button is selected.
		if(isSelected){
			textObject.color = textSelectedColor;
		}else{
			textObject.color = textDefaultColor;
		}
		textObject.text = Perk.Get(id).name;
		isLocked = false;
	}
	
	public void Select(){
		isSelected = true;
		GetComponent<Renderer>().sharedMaterial = selectedMat;
		GetComponent<Renderer>().GetComponent<MeshFilter>().mesh = selectedMesh;
		if(isLocked){
			textObject.color = textLockedColor;
		}else{
			textObject.color = textSelectedColor;
		}
	}
	
	public void UnSelect(){
		isSelected = false;
		GetComponent<Renderer>().sharedMaterial = defaultMat;
		GetComponent<Renderer>().GetComponent<MeshFilter>().mesh = normalMesh;
		if(isLocked){
			textObject.color = textLockedColor;
		}else{
			textObject.color = textDefaultColor;
		}
	}
}
