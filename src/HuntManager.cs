/*
 * Runs the hunting screen. Activate opens it for one entry point, hides the main camera and lays
 * out the hunt's rewards with their chances, and UpdateState then shows either the hunt button or
 * the unlock and get-more buttons. Hunt charges silver, draws a weighted reward, grants it,
 * animates the list and destroys the used entry point. Close restores the camera and play state.
 * The reward objects list is kept index-aligned with currentHunt.rewards, which the animation
 * relies on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HuntManager : MonoBehaviour
{
	public GameObject[] entryPointObjects;
	/// <summary>
	/// Built in Start from entryPointObjects, skipping null slots; entries are removed as each hunt
	/// is used.
	/// </summary>
	List<HuntingEntryPoint> entrypoints;
	
	public GenericButton cancelButton;
	public GenericButton huntButton;
	public GenericButton okButton;
	public GenericButton unlockButton;
	public GenericButton getMoreButton;
	
	public TextMesh titleText;
	public TextMesh descriptionText;
	public TextMesh availableTitle;
	
	public GameObject huntResultObjectPrefab;
	
	public ParticleSystem rewardParticles;
	
	public HuntState state;
	public bool isOpen;
	
	public Camera huntCamera;
	
	public Transform rewardObjectsPosition;
	
	public Transform okButtonPosition;
	public Transform okButtonRestPosition;
	
	public GameObject menuObject;

	Camera previousCamera;
	
	List<GameObject> huntResultsObjects;

	Hunt currentHunt;
	
	HuntingEntryPoint currentEntryPoint;
	
	public enum HuntState 
	{
		Undefined,
		Main,
		Hunting,
		ShowRewards,
	}
	
	void Start()
	{
		entrypoints = new List<HuntingEntryPoint>();
		
		for(int i = 0; i < entryPointObjects.Length; i++)
		{
			if(entryPointObjects[i] != null)
				entrypoints.Add(entryPointObjects[i].GetComponent<HuntingEntryPoint>());
		}
		
		// The delay lets the entry points run their own setup before their activation is checked.
		Invoke("CheckActivations", 0.1f);
	}
	
	void OnEnable()
	{
		// These handlers are added on enable and removed on disable, so a disabled manager ignores
		// button presses and store closing.
		cancelButton.OnButtonPress += RegisterButtonPress;
		huntButton.OnButtonPress += RegisterButtonPress;
		okButton.OnButtonPress += RegisterButtonPress;
		if(unlockButton) unlockButton.OnButtonPress += RegisterButtonPress;
		if(getMoreButton) getMoreButton.OnButtonPress += RegisterButtonPress;
		
		Store.OnExitStore += OnStoreClose;
	}
	
	void OnDisable()
	{
		cancelButton.OnButtonPress -= RegisterButtonPress;
		huntButton.OnButtonPress -= RegisterButtonPress;
		okButton.OnButtonPress -= RegisterButtonPress;
		if(unlockButton) unlockButton.OnButtonPress -= RegisterButtonPress;
		if(getMoreButton) getMoreButton.OnButtonPress -= RegisterButtonPress;
		
		Store.OnExitStore -= OnStoreClose;
	}
	
	/// <summary>
	/// After the store closes, the player may now afford a paid hunt, so its activation is checked
	/// again and the hunt button is shown if it became active.
	/// </summary>
	void OnStoreClose()
	{
		if(currentEntryPoint == null)
			return;

		currentEntryPoint.CheckActivation();
		if(Debug.isDebugBuild) Debug.Log("Store closed "+isOpen+" "+currentEntryPoint+" "+currentEntryPoint.costMoney+" "+currentEntryPoint.isActive);
		if(isOpen && currentEntryPoint != null && currentEntryPoint.costMoney > 0 && currentEntryPoint.isActive)
			SetCurrentActive();
	}
	
	void RegisterButtonPress(GenericButton button)
	{
		// Every press is ignored while the screen is closed.
		if(isOpen)
		{
			if(button == cancelButton)
			{
				Close();
			}
			else if(button == huntButton)
			{
				Hunt();
			}
			else if(state == HuntState.ShowRewards && button == okButton)
			{
				Close();
			}
			else if(button == getMoreButton)
			{
				Store.Open("hunting");
			}
			else if(button == unlockButton && currentEntryPoint != null && currentEntryPoint.requiredGlory > 0 && UnlockManager.IsLockedhunt(currentEntryPoint.id.ToString(),Player.Instance.totalStats.totalGlory))
			{
				if(Player.PayEpic(UnlockManager.GetHuntPrice(currentEntryPoint.id.ToString(),Player.Instance.totalStats.totalGlory))) {
					UnlockManager.UnlockHunt(currentEntryPoint.id.ToString());
					UpdateState();
				}
			}
		}
	}
	
	public void Activate(HuntingEntryPoint entryPoint)
	{
		isOpen = true;
		
		// The camera is stored here because Close reactivates it, so Close must not run before
		// Activate.
		previousCamera = Camera.main;
		previousCamera.gameObject.SetActive(false);
		
		menuObject.SetActive(true);
		
		Game.Instance.State = Gamestate.Uninteractive;
		
		currentEntryPoint = entryPoint;
		
		// CreateHunt needs currentEntryPoint, so this assignment has to come first.
		CreateHunt();
		
		state = HuntState.Main;
		
		// Resets the state left by a previous hunt: OK back at rest, and the description, cancel
		// button and title visible again.
		okButton.transform.position = okButtonRestPosition.position;
		descriptionText.gameObject.SetActive(true);
		cancelButton.gameObject.SetActive(true);
		availableTitle.gameObject.SetActive(true);
		
		if(Debug.isDebugBuild) Debug.Log("Hunting screen opened.");
	}
	
	void Close()
	{
		isOpen = false;
		
		menuObject.SetActive(false);
		
		previousCamera.gameObject.SetActive(true);
		
		Game.Instance.State = Gamestate.Play;

		// Stops any OK button movement still running from AnimateRewards before snapping it back.
		iTween.Stop (okButton.gameObject);
		okButton.transform.position = okButtonRestPosition.position;
		
		CheckActivations();
		
		if(Debug.isDebugBuild) Debug.Log("Hunting screen closed.");
	}

	void CreateHunt()
	{
		HuntFactory factory = new HuntFactory();

		currentHunt = factory.GetHunt(currentEntryPoint.id);

		currentEntryPoint.CheckActivation();
		
		// Reward objects from an earlier opening are destroyed, so only the current hunt's list
		// exists.
		if(huntResultsObjects != null)
		{
			for(int i = 0; i < huntResultsObjects.Count; i++)
			{
				Destroy(huntResultsObjects[i]);
			}
			
			huntResultsObjects.Clear();
		}
		else
		{
			huntResultsObjects = new List<GameObject>();
		}

		float totalWeight = 0;
		for(int i = 0; i < currentHunt.rewards.Length; i++)
		{
			totalWeight += currentHunt.rewards[i].weight;
		}

		for(int j = 0; j < currentHunt.rewards.Length; j++)
		{
			GameObject resultObject = Instantiate(huntResultObjectPrefab);
			
			resultObject.transform.parent = menuObject.transform;
			
			// Each row sits half a unit below the previous one, so the third row (j = 2) is one
			// unit below the anchor.
			resultObject.transform.position = rewardObjectsPosition.position - Vector3.up * 0.5f * j;
			resultObject.transform.rotation = rewardObjectsPosition.rotation;
			
			// The displayed chance is weight over total weight; weights 3 and 1 show 0.75 and
			// 0.25.
			resultObject.GetComponent<HuntRewardObject>().Init(currentHunt.rewards[j].ToString(), currentHunt.rewards[j].weight/totalWeight);
			
			huntResultsObjects.Add(resultObject);
		}

		UpdateState();
	}
	
	void UpdateState()
	{
		currentEntryPoint.CheckActivation();

		if(currentEntryPoint.isActive)
		{
			SetCurrentActive();
		}
		else
		{
			// Get-more appears for a silver shortfall here and can be turned on again below when
			// the epic unlock price exceeds the player's epic points.
			if(currentEntryPoint.costMoney > 0 && Player.GetCareerData().money < currentEntryPoint.costMoney)
			{
				getMoreButton.gameObject.SetActive(true);
			}
			else
				getMoreButton.gameObject.SetActive(false);
			
			int totalGlory = Player.Instance.totalStats.totalGlory;

			if(currentEntryPoint.requiredGlory > 0 && UnlockManager.IsLockedhunt(currentEntryPoint.id.ToString(),totalGlory))
			{
				int price = UnlockManager.GetHuntPrice(currentEntryPoint.id.ToString(), totalGlory);
				unlockButton.gameObject.SetActive(true);
				unlockButton.GetComponentInChildren<TextMesh>().text = "Unlock now €"+price;
				if(price > Player.GetPlayerData().epicPoints)
					getMoreButton.gameObject.SetActive(true);
			}
			else
			{
				unlockButton.gameObject.SetActive(false);
			}
			
			huntButton.gameObject.SetActive(false);
			titleText.text = currentHunt.title;
			descriptionText.text = currentEntryPoint.GetRequirementsText();
		}
	}

	void Hunt()
	{
		// A free hunt skips payment; a paid hunt goes ahead only if PaySilver succeeds, and
		// otherwise nothing happens.
		if(currentEntryPoint.costMoney <= 0 || Player.PaySilver(currentEntryPoint.costMoney))
		{
			state = HuntState.Hunting;

			if(currentEntryPoint.id == HuntId.Fishing)
			{
				// The fishing memory is added only while the stored fishing count is missing or
				// zero, which holds because AddHunt runs after this check.
				if(!Player.GetCareerData().huntCounts.data.ContainsKey(HuntId.Fishing.ToString()) || Player.GetCareerData().huntCounts.data[HuntId.Fishing.ToString()] == 0)
				{
					if(!Player.GetCareerData().memories.Contains ("HUNTED_FISHING"))
						PlayerController.Instance.AddMemory("HUNTED_FISHING");
				}
			}
			else
			{
				if(!Player.GetCareerData().memories.Contains ("HUNTED_ANY"))
					PlayerController.Instance.AddMemory("HUNTED_ANY");
			}

			Player.GetCareerData().AddHunt(currentEntryPoint.id.ToString());

			availableTitle.gameObject.SetActive(false);
			
			huntButton.gameObject.SetActive(false);
			cancelButton.gameObject.SetActive(false);
			
			float totalWeight = 0;
			for(int j = 0; j < currentHunt.rewards.Length; j++)
			{
				totalWeight += currentHunt.rewards[j].weight;
			}
			
			// The draw walks the running weight total. With weights 3 and 1, a value of 2.5 falls
			// under 3 and picks index 0, while 3.2 passes 3, falls under 4 and picks index 1. If
			// no index is reached, the first reward is used.
			float selection = Random.Range(0f, totalWeight);
			
			int finalSelection = 0;
			int cumulativeWeight = 0;
			for(int i = 0; i < currentHunt.rewards.Length; i++)
			{
				cumulativeWeight += currentHunt.rewards[i].weight;
				if(selection < cumulativeWeight)
				{
					finalSelection = i;
					if(Debug.isDebugBuild) Debug.Log("Hunting - totalWeight: "+totalWeight+" selectionNumber: "+selection+" selection: "+finalSelection+" cumulativeWeight: "+cumulativeWeight);
					break;
				}
			}

			if(currentHunt.rewards[finalSelection].baseReward.trophyId == "bear")
			{
				// The bear achievement is reported only the first time, because the memory is
				// checked before it is added.
				if(!Player.GetCareerData().memories.Contains ("HUNTED_BEAR"))
					SocialManager.ReportAchievement(SocialManager.Achievement.HuntedBear, 100);

				PlayerController.Instance.AddMemory("HUNTED_BEAR");
			}

			SocialManager.ReportAchievement(SocialManager.Achievement.Hunter, 100);

			if(currentHunt.rewards[finalSelection].GetRewardMoney() > 0)
			{
				PlayerController.Instance.AddMoney(currentHunt.rewards[finalSelection].GetRewardMoney());
			}
			if(currentHunt.rewards[finalSelection].GetRewardGlory() > 0)
			{
				PlayerController.Instance.AddGlory(currentHunt.rewards[finalSelection].GetRewardGlory());
			}
			
			{
				string name = "hunt";
				
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("hunt_id", currentEntryPoint.id.ToString());
				parameters.Add("catch", currentHunt.rewards[finalSelection].ToString());
				
				GameStats.Log(name, parameters);
			}

			// The coroutine finishes later and sets ShowRewards. The code below runs immediately
			// after it starts.
			StartCoroutine(AnimateRewards(currentHunt.rewards[finalSelection]));

			// Text
			titleText.text = string.Empty;
			descriptionText.gameObject.SetActive(false);
			
			// Remove current
			if(entrypoints != null)
			{
				// First check if current entry point is in the remaining entry point list
				if(entrypoints.Contains(currentEntryPoint))
				{
					// Remove from the list
					entrypoints.Remove(currentEntryPoint);
				}
			}
			Destroy(currentEntryPoint.gameObject);
			
			CheckActivations();
		}
	}
	
	void SetCurrentActive()
	{
		titleText.text = currentHunt.title;
		descriptionText.text = CharacterCreation.FormatString(currentHunt.description,32);
		huntButton.gameObject.SetActive(true);
		huntButton.GetComponentInChildren<TextMesh>().text = "Hunt!"+(currentEntryPoint.costMoney > 0 ? " $"+currentEntryPoint.costMoney : string.Empty);
		getMoreButton.gameObject.SetActive(false);
		unlockButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Walks the rewards from last to first and waits half a second before each one until the
	/// winner is reached. The winner moves toward the hunt camera with a particle burst, trophies
	/// and a level-up sound. Each remaining reward, including those after the winner, slides
	/// forward. Afterwards, OK moves into view and becomes usable.
	/// </summary>
	IEnumerator AnimateRewards(HuntRewardContainer winner)
	{
		bool winnerFound = false;
		
		yield return null;
		
		for(int i = currentHunt.rewards.Length-1; i >= 0; i--)
		{			
			if(!winnerFound)
			{
				yield return new WaitForSeconds(0.5f);
			}

			HuntRewardObject tempObject = huntResultsObjects[i].GetComponent<HuntRewardObject>();
			
			tempObject.probabilityText.text = string.Empty;

			if(currentHunt.rewards[i] == winner)
			{
				winnerFound = true;
				titleText.text = winner.ToString();
				
				rewardParticles.Emit(100);
				
				tempObject.MakeTrophies(winner.baseReward.trophyId, winner.count);

				iTween.MoveTo(huntResultsObjects[i], huntCamera.transform.position + (huntButton.transform.forward * 4.5f), 0.5f);
				
				SoundManager.PlaySound(SoundManager.SoundEffect.Levelup);
			}
			else
			{
				iTween.MoveBy(huntResultsObjects[i], Vector3.forward * 2f, 0.75f);

				SoundManager.PlaySound(SoundManager.SoundEffect.Click);
			}
		}
		
		state = HuntState.ShowRewards;
		
		iTween.MoveTo(okButton.gameObject, okButtonPosition.position, 1f);
	}
	
	void CheckActivations()
	{
		for(int i = 0; i < entrypoints.Count; i++)
		{
			// The null check covers entry points destroyed by Unity but still held in the list.
			if( entrypoints[i] != null )
				entrypoints[i].CheckActivation();
		}
	}
	
	void Update()
	{
		// Escape closes the screen only while OnGUI rendering is on and the store is not open over
		// it.
		if(isOpen && Input.GetKeyUp(KeyCode.Escape) && ScreenManager.RenderOnGUI && !Store.Instance.isOpen)
		{
        	Close();
        }
	}
}
