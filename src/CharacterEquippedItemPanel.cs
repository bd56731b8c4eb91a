using UnityEngine;
using UnityEngine.UI;

public class CharacterEquippedItemPanel : CharacterPerkPanel
{
	[SerializeField] private Button changeButton;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
