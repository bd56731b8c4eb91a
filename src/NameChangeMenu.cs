/*
 * Lets the player type a character name on an on-screen keyboard and mirrors each change into a
 * text mesh. OnEnable hooks the backspace, OK and cancel buttons to one handler and every key
 * button to another, and OnDisable removes the same hooks, so input is handled only while the menu
 * is active. Confirming passes the name to the creation manager, and cancelling restores the
 * temporary character's current name.
 */
using UnityEngine;

public class NameChangeMenu : MonoBehaviour {
	
	public CharacterCreation creationManager;
	public TextMesh nameObject;
	public KeyboardButton[] keyButtons;
	public GenericButton cancelButton;
	public GenericButton okButton;
	public GenericButton backspace;
	
	public string characterName = "Morningthaw";
	
	public int maxLength = 20;
	
	void OnEnable () {
		
		if(backspace){
			backspace.OnButtonPress += OnButtonPress;
		}
		if(okButton){
			okButton.OnButtonPress += OnButtonPress;
		}
		if(cancelButton){
			cancelButton.OnButtonPress += OnButtonPress;
		}
		
		for(int i = 0; i < keyButtons.Length; i++){
			if(keyButtons[i] != null){
				keyButtons[i].OnPress += OnKeyPress;
			}
		}
		
	}
	
	void OnDisable () {
		if(backspace){
			backspace.OnButtonPress -= OnButtonPress;
		}
		if(okButton){
			okButton.OnButtonPress -= OnButtonPress;
		}
		if(cancelButton){
			cancelButton.OnButtonPress -= OnButtonPress;
		}
		
		for(int i = 0; i < keyButtons.Length; i++){
			if(keyButtons[i] != null){
				keyButtons[i].OnPress -= OnKeyPress;
			}
		}
	}
	
	/// <summary>
	/// Backspace on an empty name leaves it empty but still refreshes the displayed text.
	/// </summary>
	private void OnButtonPress(GenericButton button){
		if(button == backspace){
			if(characterName.Length > 0){
				characterName = characterName.Substring(0,characterName.Length-1);
			}
			nameObject.text = characterName;
		}else if(button == okButton){
			Ok();
		}else if(button == cancelButton){
			Cancel();
		}
	}
	
	private void OnKeyPress(KeyCode key){
		// Keys are ignored once maxLength is reached. The first letter is upper-cased and later
		// ones lower-cased, so pressing A then B gives "Ab".
		if(characterName.Length < maxLength){
			if(characterName.Length == 0){
				characterName = key.ToString().ToUpper();
			}else{
				characterName = characterName + key.ToString().ToLower();
			}
			nameObject.text = characterName;
		}
	}
	
	private void Ok(){
		// An empty name is never confirmed, and the menu is left as it is.
		if(characterName.Length > 0){
			creationManager.SetDefaultName(characterName, creationManager.tempChar.gender);
		}
	}
	
	private void Cancel(){
		characterName = creationManager.tempChar.name;
		nameObject.text = characterName;
	}
}
