/*
 * Builds the perk choice list for one level of the temporary character, taking buttons from a
 * recycler and storing the chosen perk id at index number + 2 of the character's perk list. Init
 * can run again for any level: it frees the old buttons and unhooks their handlers, rebuilds from
 * Perk.GetPerkList, and reselects the earlier choice if it is still offered, otherwise the first
 * perk. SetPerk updates the description, the lock notice and the character price.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerkSelectionMenu : MonoBehaviour {
	
	public Transform perkButtonsPos;
	public TextMesh titleObject;
	public TextMesh descObject;
	public DragArea dragArea;
	public CharacterCreation creationManager;
	public GenericButton nextButton;
	public GenericButton backButton;
    public GameObject lockedPerkObject;
    public TextMesh lockedPerkText;

	public int number;
	
	private ObjectRecycler buttonRecycler;
	private List<PerkButton> perkButtons;
	private List<Perk> perks;

    public PerkButton selection { get; private set; }
	
	public void Init(int number){
		this.number = number;
		
		titleObject.text = "Choose Perk for level " + number;

		if(buttonRecycler == null){
			buttonRecycler = new ObjectRecycler(creationManager.perkButtonPrefab.gameObject, 10);
		}
		
		string prevSelection = string.Empty;
		
		// Level 1 uses index 3, so the list must hold 4 entries. A list shorter than 3 + number
		// gets one slot appended; otherwise the slot already exists and the current selection's id
		// is kept so it can be restored.
		if(creationManager.tempChar.perks.Count < 3 + number){
			creationManager.tempChar.perks.Add(string.Empty);
		}else{
			prevSelection = this.selection.id;
		}
		
		// The slot is blanked before the list is fetched. SetPerk fills it again below.
		creationManager.tempChar.perks[number+2] = string.Empty;
		perks = Perk.GetPerkList(creationManager.tempChar);
		
		selection = null;
		
		if(perkButtons == null){
			perkButtons = new List<PerkButton>(perks.Count);
		}else{
			for(int i = 0; i < perkButtons.Count; i++){
				perkButtons[i].OnButtonPress -= SetPerk;
				if(perkButtons[i].isSelected){
					perkButtons[i].UnSelect();
				}
				buttonRecycler.FreeObject(perkButtons[i].gameObject);
			}
		}	
		perkButtons.Clear();
		
		PerkButton button;
		for(int i = 0; i < perks.Count; i++){
			
			button = buttonRecycler.NextFree().GetComponent<PerkButton>();
			perkButtons.Add(button);
			button.transform.parent = perkButtonsPos;
			// Buttons stack downward, one unit apart in local space.
			button.transform.localPosition = new Vector3(0, -i,0);
			button.transform.localRotation = Quaternion.identity;
			button.Init(perks[i].id);
			button.OnButtonPress += SetPerk;
			
			// Restoring the earlier pick through SetPerk also rewrites the slot and the
			// description.
			if(perks[i].id == prevSelection){
				SetPerk(button);
			}
		}
		
		if(this.selection == null){
			SetPerk(perkButtons[0]);
		}
		
		// The drag range covers the perks beyond six: 9 perks give 3, and 4 perks give 0.
		dragArea.Init(perks.Count, Mathf.Max(0,perks.Count-6));
	}
	
	private void SetPerk(GenericButton button){
		// Only one button stays selected, because the previous one is unselected before the new
		// one is selected.
		if(selection){
			selection.UnSelect();
		}
		
		selection = (PerkButton)button;
		selection.Select();
		creationManager.tempChar.perks[number + 2] = selection.id;
		
		descObject.text = CharacterCreation.FormatString(Perk.Get(selection.id).GetDescription(creationManager.tempChar), 40) + "\n\n " + CharacterCreation.FormatString(Perk.GetEffectText(selection.id), 39);
        // Locked perks can still be selected. A notice then shows the unlock requirement.
        if (selection.isLocked) {
            lockedPerkObject.SetActive(true);
            lockedPerkText.text = UnlockManager.GetPerkLockText(selection.id, Player.Instance.totalStats.totalGlory);
        }
        else {
            lockedPerkObject.SetActive(false);
        }
        
        creationManager.SetCharacterPrice();
	}
		
}
