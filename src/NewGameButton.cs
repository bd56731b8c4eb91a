/*
 * Plays a click sound and then moves the camera. It goes to the new-game menu when there is no
 * character, the player is dead or the character is not alive, and to the inherited target
 * otherwise, logging the destination when GameVersion.ShouldDebug() is true.
 */
using UnityEngine;

public class NewGameButton : MoveCameraFrontButton {

    public Transform newGameMenu;
	
	protected override void OnMouseUpAsButtonCustom () {
		SoundManager.PlaySound(SoundManager.SoundEffect.ClickBig);
		// The null check comes first, so the later character-data reads only run when data exists.
		if (Player.GetCharacterData() == null ||	Player.GetPlayerData().playerState == PlayerState.Dead || ! Player.GetCharacterData().isAlive) {

            if( GameVersion.ShouldDebug() ) {
		        Debug.Log("Moving to new game menu " + (newGameMenu.position + offset) );    
            }

            MoveTo(newGameMenu);

        } else {

            if( GameVersion.ShouldDebug() ) {
		        Debug.Log("Moving to play menu " + (target.position + offset) + " alive: " + Player.GetCharacterData().isAlive);    
            }

            MoveTo(target);
		}
			
	}
	
}
