/*
 * Sets this object's material from the player's clan a quarter second after Start. Bear, Elk and
 * Eagle each get their own material; any other clan gets the lynx material when the LYNX_BANNER
 * memory exists and that material is assigned, otherwise the clanless one.
 */
using UnityEngine;

public class BannerSwitcher : MonoBehaviour
{
	public Material elkMat;
	public Material bearMat;
	public Material eagleMat;
	public Material clanlessMat;
	public Material lynxMat;
	
	// Use this for initialization
	void Start ()
	{
		Invoke ("SetMaterial", 0.25f);
	}
	
	void SetMaterial()
	{		
		// This runs once only, so if the renderer or character data is missing at this moment the
		// material stays as authored.
		Renderer ourRenderer = GetComponent<Renderer> ();
		if (ourRenderer == null || Player.GetCharacterData () == null)
			return;
		
		if (Player.GetCharacterData ().clan == Clan.Bear) {
			ourRenderer.material = bearMat;
		} else if (Player.GetCharacterData ().clan == Clan.Elk) {
			ourRenderer.material = elkMat;
		} else if (Player.GetCharacterData ().clan == Clan.Eagle) {
			ourRenderer.material = eagleMat;
		} else {
			if(Player.HasMemory ("LYNX_BANNER") && lynxMat)
				ourRenderer.material = lynxMat;
			else
				ourRenderer.material = clanlessMat;
		}
	}
}
