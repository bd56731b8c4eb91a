/*
 * Fills one achievement card, a text mesh and an optional icon, from SocialManager data. Start
 * calls Init, which uses the achievement set in the inspector unless it is none. The achievement
 * overload finds that achievement's description by id and picks the achieved or unachieved text,
 * then hands off to the string overloads. The icon loaded for the card is unloaded on disable.
 */
using UnityEngine;

public class CustomAchievementBox : MonoBehaviour {
	
	public SocialManager.Achievement achievement;
	public TextMesh textObject;
	public Renderer imageRenderer;
	public Renderer bgRenderer;
	
	public Texture imageTexture; 
	
	void Start() {
		Init();
	}
	
	public void Init() {
		if (achievement != SocialManager.Achievement.none) {
			Init(achievement);
		}
	}
	
	public void Init(SocialManager.Achievement achievement) {
		SocialManager.AchievementWrapper theWrapper = null;
		// Returns silently, leaving the card as it was, when the manager or its descriptions are
		// absent.
		if (SocialManager.Instance == null) return;
		if (SocialManager.Instance.achievementsDescriptions == null) return;
		for (int i=0; i < SocialManager.Instance.achievementsDescriptions.Length; i++) {
			if (SocialManager.Instance.achievementsDescriptions[i].id == SocialManager.achievementIds[achievement]) {
				theWrapper = SocialManager.Instance.achievementsDescriptions[i];
				break;
			}
		}
		bool achieved = SocialManager.Instance.completedAchievements.Contains(achievement);
		// Achieved cards pass 0 points, so no points suffix appears, and load a 64-pixel icon
		// named after the id.
		if (achieved) {
			Init (theWrapper.title, theWrapper.achievedDescription, 0, Resources.Load("Achievements/64/" + theWrapper.id + "_64") as Texture);
		} else {
			Init (theWrapper.title, theWrapper.unachievedDescription, theWrapper.points);
			bgRenderer.enabled = false;
		}
	}
	
	public void Init(string title, string text, int points) {
		Init (title, text, points, null); 
	}
	
	public void Init(string title, string text, int points, Texture texture) {
		textObject.text = (title);
		// Points are appended only when above zero.
		if (points > 0) textObject.text += (" €" + points.ToString());
		textObject.text += ("\n" + CharacterCreation.FormatString(text, 32));
		imageTexture = texture;
		// A null texture leaves the material's current texture in place.
		if (imageTexture != null) imageRenderer.material.mainTexture = imageTexture;
	}
	
	void OnDisable() {
		if (imageTexture != null) Resources.UnloadAsset(imageTexture);
	}
		
}
