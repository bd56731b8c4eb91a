/*
 * Shows the fight's location name and cause when combat starts. Init resolves the name and fills
 * the cause label. It then fades the labels in while fading out the black background, or destroys
 * the object when there is no cause to show. Hide and ForceHide fade the whole canvas group once
 * and then destroy the object.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CombatSceneNameRenderer : MonoBehaviour
{
	[SerializeField]
	private Text label;

	[SerializeField]
	private Text causeLabel;

	[SerializeField]
	public Image background;

	[SerializeField]
	private CanvasGroup _canvasGroup;

	[SerializeField]
	private CanvasGroup _labelRoot;

	private Combat _combatManager;

	private bool _isTransitionOut;

	/// <summary>
	/// Maps location tags to display names; two tags share the name "Village".
	/// </summary>
	private readonly Dictionary<Adventure.Tag, string> sceneNames = new Dictionary<Adventure.Tag, string>
	{
		{
			Adventure.Tag.CombatCampsite,
			"Camp Site"
		},
		{
			Adventure.Tag.CombatCliffside,
			"Cliffside"
		},
		{
			Adventure.Tag.CombatCursedForest,
			"Cursed Forest"
		},
		{
			Adventure.Tag.CombatDarkForest,
			"Dark Forest"
		},
		{
			Adventure.Tag.CombatForeignChieftainsHall,
			"In front of Chieftain's Hall"
		},
		{
			Adventure.Tag.CombatForeignPlatform,
			"The Platform"
		},
		{
			Adventure.Tag.CombatForeignSacredStones,
			"Sacred Stone"
		},
		{
			Adventure.Tag.CombatForeignWild,
			"Foreign Wilderness"
		},
		{
			Adventure.Tag.CombatForest,
			"Forest"
		},
		{
			Adventure.Tag.CombatGathering,
			"The Gathering Circle"
		},
		{
			Adventure.Tag.CombatHallLarge,
			"Broadhouse"
		},
		{
			Adventure.Tag.CombatHill,
			"Lichen Hills"
		},
		{
			Adventure.Tag.CombatHillfort,
			"Hillfort of Stag's Peak"
		},
		{
			Adventure.Tag.CombatHome,
			"Home"
		},
		{
			Adventure.Tag.CombatHuntingCabin,
			"Hunting Cabin"
		},
		{
			Adventure.Tag.CombatKantele,
			"The Kantele"
		},
		{
			Adventure.Tag.CombatNight,
			"Darkness"
		},
		{
			Adventure.Tag.CombatRuinsCabin,
			"Cabin"
		},
		{
			Adventure.Tag.CombatRuinsEastForest,
			"East Forest"
		},
		{
			Adventure.Tag.CombatRuinsEastRuins,
			"East Ruins"
		},
		{
			Adventure.Tag.CombatRuinsEastShelter,
			"East Shelter"
		},
		{
			Adventure.Tag.CombatRuinsHarbor,
			"Ruined Village Harbor"
		},
		{
			Adventure.Tag.CombatRuinsWestForest,
			"West Forest"
		},
		{
			Adventure.Tag.CombatRuinsWestRuins,
			"West Ruins"
		},
		{
			Adventure.Tag.CombatRuinsWestShelter,
			"West Shelter"
		},
		{
			Adventure.Tag.CombatSmallVillage,
			"Village"
		},
		{
			Adventure.Tag.CombatThickwoodBridge,
			"Bridge"
		},
		{
			Adventure.Tag.CombatThickwoodClearing,
			"Thickwood Clearing"
		},
		{
			Adventure.Tag.CombatThickwoodHill,
			"Thickwood Hill"
		},
		{
			Adventure.Tag.CombatThickwoodHuntingCabin,
			"Thickwood Hunting Cabin"
		},
		{
			Adventure.Tag.CombatThickwoodLoneCabin,
			"A Lone Cabin in Thickwood"
		},
		{
			Adventure.Tag.CombatThickwoodPit,
			"Thickwood Kettle Hole"
		},
		{
			Adventure.Tag.CombatDarkTree,
			"The Tree on the Hill"
		},
		{
			Adventure.Tag.CombatVillage,
			"Village"
		}
	};

	private void Awake()
	{
		// The screen starts covered in black until Init's tween fades the background out.
		background.color = Color.black;
	}

	public void Init(Combat combatManager)
	{
		_combatManager = combatManager;
		label.text = GetSceneName();
		_labelRoot.alpha = 0f;
		if (SetCauseText())
		{
			Debug.Log("Showing combat scene name " + label.text);
			// Labels fade in over 0.6 s after a 0.3 s delay; the background fades over 0.6 s after
			// 1.8 s.
			LTDescr backgroundFade = LeanTween.alpha(background.GetComponent<RectTransform>(), 0f, 0.6f);
			backgroundFade.delay = 1.8f;
			backgroundFade.setEase(LeanTweenType.easeInQuad);
			LTDescr labelFade = LeanTween.alphaCanvas(_labelRoot, 1f, 0.6f);
			labelFade.delay = 0.3f;
			labelFade.setEase(LeanTweenType.easeInQuad);
		}
		else
		{
			Debug.Log("No combat cause to show.");
			Destroy(gameObject);
		}
	}

	private string GetSceneName()
	{
		string sceneName = string.Empty;
		Adventure.Tag tag = Adventure.Tag.Nothing;
		// The combat location's tag wins. Otherwise, in array order, the first tag of the last
		// adventure choice that has a name is used. A tag with no name falls back to the scene
		// name.
		if (_combatManager.currentLocation != null)
		{
			tag = _combatManager.currentLocation.id;
		}
		else if (AdventureManager.Instance != null && AdventureManager.Instance.LastChoice != null)
		{
			for (int i = 0; i < AdventureManager.Instance.LastChoice.tags.Length; i++)
			{
				if (sceneNames.ContainsKey(AdventureManager.Instance.LastChoice.tags[i]))
				{
					tag = AdventureManager.Instance.LastChoice.tags[i];
					break;
				}
			}
		}
		if (sceneNames.ContainsKey(tag))
		{
			sceneName = sceneNames[tag];
		}
		else
		{
			// For example, "Arena-DarkForest" becomes "DarkForest", then " Dark Forest", which the
			// Trim below turns into "Dark Forest".
			sceneName = SceneManager.GetActiveScene().name;
			sceneName = sceneName.Replace("Arena-", string.Empty);
			sceneName = Regex.Replace(sceneName, "[A-Z]", " $0");
		}
		sceneName = sceneName.Trim();
		// A bare arena scene, in any letter case, shows no name.
		if (sceneName.ToLower() == "arena")
		{
			sceneName = string.Empty;
		}
		return sceneName;
	}

	public void Hide()
	{
		// Calls in the first second after the level loads are ignored unless combat is already in
		// the Play state.
		if (Time.timeSinceLevelLoad > 1f || Combat.state == Gamestate.Play)
		{
			ForceHide();
		}
	}

	public void ForceHide()
	{
		// The flag lets only the first call start the fade; the object destroys itself when the
		// fade ends.
		if (!_isTransitionOut && isActiveAndEnabled)
		{
			_isTransitionOut = true;
			LTDescr fadeOut = LeanTween.alphaCanvas(_canvasGroup, 0f, 0.25f);
			fadeOut.onComplete = delegate
			{
				Destroy(gameObject);
			};
		}
	}

	private bool SetCauseText()
	{
		// The test scene always shows a fixed cause, even with no adventure data.
		if (SceneManager.GetActiveScene().name == "CombatProto")
		{
			causeLabel.text = "For Test";
			return true;
		}
		if (AdventureManager.Instance == null || AdventureManager.Instance.LastChoice == null)
		{
			return false;
		}
		string causeString = AutomaticPerkManager.GetCauseString(AdventureManager.Instance.LastChoice.tags);
		if (!string.IsNullOrEmpty(causeString))
		{
			causeLabel.text = causeString;
			return true;
		}
		// No cause text leads Init to destroy the whole display.
		causeLabel.text = string.Empty;
		return false;
	}
}
