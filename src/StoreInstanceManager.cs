/*
 * Runs the in-game store screen. On enable it hooks the exit, converter, menu and buy buttons and
 * the static purchase-complete event to shared handlers. It builds buy buttons from the store's
 * product list, or from fixed test products in the editor or debug builds. Each frame it refreshes
 * the balances and the waiting status. A buy button carries its product identifier in its message:
 * RegisterButtonHit looks it up, moves to the confirmation page and starts the purchase, and
 * OnPurchaseComplete writes the outcome. OnDisable undoes the subscriptions made in OnEnable, so
 * repeated enable and disable cycles do not stack handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class StoreInstanceManager : MonoBehaviour
{
	/// <summary>
	/// GoToStorePage only acts on EpicPoints, SilverCoins and EpicPointsToSilverCoins; the other
	/// pages leave the camera where it is.
	/// </summary>
	public enum Page
	{
		Main,
		EpicPoints,
		SilverCoins,
		EpicPointsToSilverCoins,
		Confirmation,
		Processing,
	}
	
	#region Public
	public GenericButton exitButton;
	public GenericButton epicToSilverButton;
	
	public MoveCameraFrontButton toSilverMenuButton;
	public MoveCameraFrontButton toEpicMenuButton;
	
	public GenericButton[] switchMenuButtons;
	public TextMesh[] epicDisplays;
	public TextMesh[] silverDisplays;
	public TextMesh[] statusDisplays;
	public TextMesh currentItemDisplay;
	public TextMesh transactionScreenStatus;
	public TextMesh noConnectionText;
	
	/// <summary>
	/// The code sends these OnMouseUpAsButtonCustom to trigger their camera moves: the confirmation
	/// one when a buy button is hit, the back one after a successful purchase.
	/// </summary>
	public MoveCameraFrontButton dummyBackButton;
	public MoveCameraFrontButton dummyToConfirmationButton;
	
	public Transform epicButtonsPos;
	public Transform silverButtonsPos;

	/// <summary>
	/// Its localScale.y sets the spacing between generated buttons, and it needs a TextMesh among
	/// its children for the product label.
	/// </summary>
	public GameObject buttonPrefab; 
	#endregion


	/// <summary>
	/// Containers placed at the anchor transforms; generated buttons become their children, so
	/// childCount gives each new button its slot.
	/// </summary>
	private GameObject epicButtonsMaster;
	private GameObject silverButtonsMaster;
	
	//list of buy buttons for epic point and silver $ purchases
	private List<GenericButton> buyButtons;


	private void OnEnable()
	{
		if(exitButton != null)
		{
			exitButton.OnButtonPress += RegisterButtonHit;
		}
		
		if(epicToSilverButton != null)
		{
			epicToSilverButton.OnButtonPress += RegisterButtonHit;
		}
		
		SetDisplays();
		InitEpicPointToSilverButton();
		
		// Buttons built during an earlier enable had their handlers removed in OnDisable, so they
		// are hooked again here; new buttons are only built while buyButtons is still null.
		if(buyButtons != null) buyButtons.ForEach(b => b.OnButtonPress += RegisterButtonHit);
		//if we're jsut opening the scene, initialize the buy buttons
		if(Store.Instance != null)
		{
			if(buyButtons == null)
			{
				//if it's the editor, just put in some testing buttons instead
				if(Application.isEditor)
				{
					List<ProductContainer> testProducts = new List<ProductContainer>();
					testProducts.Add(new ProductContainer("epic_points_250", "test 250", "$1.99", string.Empty, ProductContainer.ProductClass.EpicPoints, ProductContainer.ProductType.Consumable, 250));
					testProducts.Add(new ProductContainer("epic_points_600", "test 600", "$3.99", string.Empty, ProductContainer.ProductClass.EpicPoints, ProductContainer.ProductType.Consumable, 600));
			
					MakeProductButtons(testProducts);
				}
				else if(Store.Instance.products == null)
				{
					// With no product list yet, WaitForProductsFound polls until the billing side
					// fills it.
					StartCoroutine(WaitForProductsFound());
				}
				else
				{
					MakeProductButtons(Store.Instance.products);
				}
			}
		}
		else if(Debug.isDebugBuild || Application.isEditor)
		{
			//if we don't have a store instance yet, just make silly test buttons
			List<ProductContainer> testProducts = new List<ProductContainer>();
			testProducts.Add(new ProductContainer("epic_points_250", "test 250", "$1.99", string.Empty, ProductContainer.ProductClass.EpicPoints, ProductContainer.ProductType.Consumable, 250));
			testProducts.Add(new ProductContainer("epic_points_600", "test 600", "$3.99", string.Empty, ProductContainer.ProductClass.EpicPoints, ProductContainer.ProductType.Consumable, 600));
			
			MakeProductButtons(testProducts);
		}

		if(switchMenuButtons != null)
		{
			for(int i = 0; i < switchMenuButtons.Length; i++)
			{
				if(switchMenuButtons[i] != null)
				{
					switchMenuButtons[i].OnButtonPress += RegisterButtonHit;
				}
			}
		}
		
		//set up callback for purchase
		Store.OnPurchaseComplete += OnPurchaseComplete;
	}
	
	
	private void OnDisable()
	{
		if(exitButton != null)
		{
			exitButton.OnButtonPress -= RegisterButtonHit;
		}
		
		if(epicToSilverButton != null)
		{
			epicToSilverButton.OnButtonPress -= RegisterButtonHit;
		}
		
		if(buyButtons != null)
		{
			for(int i = 0; i < buyButtons.Count; i++)
			{
				buyButtons[i].OnButtonPress -= RegisterButtonHit;
			}
		}

		if(switchMenuButtons != null)
		{
			for(int i = 0; i < switchMenuButtons.Length; i++)
			{
				if(switchMenuButtons[i] != null)
				{
					switchMenuButtons[i].OnButtonPress -= RegisterButtonHit;
				}
			}
		}
		
		//remove callback for purchase
		Store.OnPurchaseComplete -= OnPurchaseComplete;
	}
	
	
	/// <summary>
	/// id is the product identifier and is shown under "Failed:" on failure. On success the back
	/// button's press message is sent.
	/// </summary>
	private void OnPurchaseComplete(bool success, string id)
	{
		if(success)
		{
			transactionScreenStatus.text = "Success.";
			dummyBackButton.SendMessage("OnMouseUpAsButtonCustom");
		}
		else
		{
			transactionScreenStatus.text = "Failed:\n" + id;
		}
	}
	
	
	/// <summary>
	/// The do-while waits 3 seconds before its first check, so buttons appear no sooner than that
	/// even if the list is already filled.
	/// </summary>
	private IEnumerator WaitForProductsFound()
	{
		//if we don't have an immediate list yet (like for Chinese Android), ask again continuously
		do{
			
			if(Debug.isDebugBuild)
			{
				Debug.Log("Waiting for products list...");
			}
			
			yield return new WaitForSeconds(3);
		
		} while(Store.Instance.products == null);
		
		
		MakeProductButtons(Store.Instance.products);
	}
	
	
	
	private void MakeProductButtons(List<ProductContainer> productContainers)
	{
		// A null or empty list only shows the no-products text and keeps any buttons built
		// earlier.
		if(productContainers == null || productContainers.Count == 0)
		{
			if(Debug.isDebugBuild)
			{
				Debug.LogWarning("Trying to make 0 buy buttons!");
			}
			
			noConnectionText.text = "No products found.\nPlease try again later.";
			
			return;
		}
		
		noConnectionText.GetComponent<Renderer>().enabled = false;
		
		if(Debug.isDebugBuild)
		{
			Debug.Log("Making " + productContainers.Count + " buy buttons");
		}
		
		
		//destroy old stuff
		if(silverButtonsMaster != null)
		{
			Destroy(silverButtonsMaster);
		}
		
		if(buyButtons == null)
		{
			buyButtons = new List<GenericButton>();
		}
		else 
		{
			//if we already have buy buttons, disconnect listeners and clear
			for(int i = 0; i < buyButtons.Count; i++)
			{
				// Old buttons are unhooked before the list is cleared, so they stop calling
				// RegisterButtonHit.
				buyButtons[i].OnButtonPress -= RegisterButtonHit;
			}
			buyButtons.Clear();
		}
	
		if(epicButtonsPos != null)
		{
			epicButtonsMaster = new GameObject("Epic Buttons");
			epicButtonsMaster.transform.parent = epicButtonsPos;
			epicButtonsMaster.transform.rotation = epicButtonsPos.rotation;
			epicButtonsMaster.transform.position = epicButtonsPos.position;		
		}
		
		if(silverButtonsPos != null)
		{
			silverButtonsMaster = new GameObject("Silver Buttons");
			silverButtonsMaster.transform.parent = silverButtonsPos;
			silverButtonsMaster.transform.position = silverButtonsPos.position;
			silverButtonsMaster.transform.rotation = silverButtonsPos.rotation;
		}
		
		//create buton offset vector
		Vector3 offset = -Vector3.up * buttonPrefab.transform.localScale.y * 1.05f;
		for(int i = 0; i < productContainers.Count; i++)
		{
			// Products of any other class, or whose anchor is unset, get no button.
			if(productContainers[i].productClass == ProductContainer.ProductClass.EpicPoints && epicButtonsPos != null)
			{
				// MakeProductButton parents the new button at once, so childCount has already
				// grown for the next product of the same class.
				MakeProductButton(productContainers[i], epicButtonsMaster.transform, epicButtonsMaster.transform.childCount * offset);
			}
			else
			if(productContainers[i].productClass == ProductContainer.ProductClass.SilverCoins && silverButtonsPos != null)
			{
				MakeProductButton(productContainers[i], silverButtonsMaster.transform, silverButtonsMaster.transform.childCount * offset);
			}
		}
	}
	
	
	/// <summary>
	/// Balances are rewritten every frame, so they follow purchases and conversions without any
	/// explicit refresh call.
	/// </summary>
	private void Update()
	{
		//Handle "waiting" status
		if(Store.Instance != null && statusDisplays != null)
		{
			for(int i = 0; i < statusDisplays.Length; i++)
			{
				if(Store.Instance.isWaiting)
				{
					statusDisplays[i].text = "Please wait...";
				}
				else
				{
					statusDisplays[i].text = string.Empty;
				}
			}
		}
		
		SetDisplays();
	}


	//after every Update, so that the screens below see the store open and leave the Escape to it
	private void LateUpdate()
	{
		if(Input.GetKeyUp(KeyCode.Escape) && ScreenManager.RenderOnGUI)
		{
			Close();
		}
	}
	
	
	private GameObject MakeProductButton(ProductContainer product, Transform parent, Vector3 offset)
	{
		// The offset is added in world space, while the button takes the parent's rotation.
		GameObject newButton = Instantiate(buttonPrefab, parent.position + offset, parent.rotation) as GameObject;
		newButton.transform.parent = parent;
		
		TextMesh text = newButton.GetComponentInChildren<TextMesh>();
		text.text = product.name + "\n" + product.costText;
		
		GenericButton gb = newButton.GetComponent<GenericButton>();
		if(gb != null)
		{
			gb.OnButtonPress += RegisterButtonHit;
			// RegisterButtonHit uses this identifier to find the product in Store.Instance.
			gb.message = product.identifier;
			buyButtons.Add(gb);
		}
		
		return newButton;
	}


	/// <summary>
	/// The exit button returns early. Every other press falls through to the buy check and then
	/// refreshes the converter button.
	/// </summary>
	private void RegisterButtonHit(GenericButton button)
	{
		if(button == exitButton)
		{
			Close();
			return;
		}
		else if(button == epicToSilverButton)
		{
			// The 500 matches the amount on the converter button's label.
			Store.GetSilverWithEpic(500);
		}
		
		
		if(buyButtons != null)
		{
			// Buttons with a null or empty message are ignored, even if they are buy buttons.
			if(buyButtons.Contains(button) && button.message != null && button.message != string.Empty)
			{
				ProductContainer product = Store.Instance.GetProduct(button.message);
				currentItemDisplay.text = product != null ? product.name : button.message;
				transactionScreenStatus.text = "Please wait..";
				// Status and page are set before the purchase call, so a result reported through
				// OnPurchaseComplete replaces "Please wait.." instead of being overwritten by it.
				dummyToConfirmationButton.SendMessage("OnMouseUpAsButtonCustom");
				//a product the billing does not sell (the editor's test buttons) ends as an unpaid buy
				if(product != null) Store.Buy(product);
				else Store.HandlePurchaseComplete(false, button.message);
			}
		}
		
		//update the epic to silver button
		InitEpicPointToSilverButton();
	}
	
	
	//sets the state of the converter button according to the current $ and epic point money player has
	private void InitEpicPointToSilverButton()
	{
		// The money cap is checked first, so 10000 or more disables the button even with enough
		// epic points. For example, money 9999 with 30 epic points enables it, money 10000
		// disables it, and money 500 with 20 points shows the "need at least" text.
		if(Player.Instance != null && epicToSilverButton != null)
		{
			if(Player.GetCareerData().money >= 10000)
			{
				epicToSilverButton.enabled = false;
				epicToSilverButton.GetComponentInChildren<TextMesh>().text = "You have quite enough already.";
			}
			else if(Player.GetPlayerData().epicPoints < 25)
			{
				epicToSilverButton.enabled = false;
				epicToSilverButton.GetComponentInChildren<TextMesh>().text = "You need at least €" + 25;
			}
			else
			{
				epicToSilverButton.enabled = true;
				epicToSilverButton.GetComponentInChildren<TextMesh>().text = "Turn €" + 25 + " into $500";
			}
		}
	}
	

	//updates the silver & epic displays according to the player's cash supply	
	private void SetDisplays()
	{
		// Without a Player instance, both displays show 100.
		int silverVal = 100;
		int epicVal = 100;
		if(Player.Instance != null)
		{
			silverVal = Player.GetCareerData().money;
			epicVal = Player.GetPlayerData().epicPoints;
		}
		
		for(int i = 0; i < epicDisplays.Length; i++)
		{
			epicDisplays[i].text = "€" + epicVal;
		}
		
		for(int i = 0; i < silverDisplays.Length; i++)
		{
			silverDisplays[i].text = "$" + silverVal;
		}
	}
	

	public void GoToStorePage(Page page)
	{
		if(page == Page.EpicPoints)
		{
			toEpicMenuButton.Jump();
		}
		else if(page == Page.SilverCoins || page == Page.EpicPointsToSilverCoins)
		{
			// EpicPointsToSilverCoins shares the silver page, where the converter lives.
			toSilverMenuButton.Jump();
		}
	}
	
	
	/// <summary>
	/// Reached both from the exit button and from Escape in LateUpdate.
	/// </summary>
	public void Close()
	{
		Store.Close();
	}
	
	
}
