/*
 * Switches the camera between three behaviour components on the same object, enabling exactly one
 * and setting the game state to match: Play for follow and top view, Uninteractive while zoomed.
 * Zoom records the mode it interrupts so that UnZoom can return to following or to the top view.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	public CameraCharacterZoom characterZoom;
	public CameraFollowCharacter characterFollow;
	public CameraTopView topView;
	
	public enum Mode { CharacterFollow, CharacterZoom, TopView };
	
	public Mode mode = Mode.TopView;
	public Mode lastMode = Mode.TopView;
	
	// Use this for initialization
	void Start ()
	{
		// Overwrites any inspector references with the components on this object, and every mode
		// method needs all three to be present.
		characterZoom = GetComponent<CameraCharacterZoom>();
		characterFollow = GetComponent<CameraFollowCharacter>();
		topView = GetComponent<CameraTopView>();
		
		if(Region.current == RegionId.Home)
		{
			TopView();
		}
	}
	
	public void Follow()
	{
		Follow(null);
	}
	
	public void Follow(Transform target)
	{
		characterFollow.enabled = true;
		// A null target keeps the previous follow target, which is how UnZoom resumes following.
		if(target != null)
			characterFollow.target = target;
		
		topView.enabled = false;
		characterZoom.enabled = false;

		mode = Mode.CharacterFollow;

		Game.Instance.State = Gamestate.Play;
	}
	
	public void Zoom(Transform target)
	{
		// Calling Zoom twice in a row stores CharacterZoom here, so the next UnZoom falls through
		// to TopView.
		lastMode = mode;
		
		characterZoom.enabled = true;
		if(target != null)
			characterZoom.target = target;
		
		topView.enabled = false;
		characterFollow.enabled = false;
		
		mode = Mode.CharacterZoom;
		
		Game.Instance.State = Gamestate.Uninteractive;
	}
	
	public void UnZoom()
	{
		if(lastMode == Mode.CharacterFollow)
		{
			Follow(characterFollow.target);
		}
		else
		{
			TopView();
		}

	}

	public void TopView()
	{
		characterZoom.enabled = false;
		characterFollow.enabled = false;
		topView.enabled = true;
		
		mode = Mode.TopView;

		Game.Instance.State = Gamestate.Play;
	}
}
