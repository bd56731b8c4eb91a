using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests : EngineTest {
	/// <summary>
	/// The SaveManager is created first and Player.Load runs after it; the epic points and silver
	/// money are assigned after loading, so they replace whatever the load produced.
	/// </summary>
	static void NewPlayer(int epic, int money) {
		new GameObject("SaveManager").AddComponent<SaveManager>();
		Player.Load();
		Player.GetPlayerData().epicPoints = epic;
		Player.GetCareerData().money = money;
	}

	/// <summary>
	/// Sends the custom release message by name, so the button reacts as if tapped without any
	/// input, collider or camera taking part.
	/// </summary>
	static void Press(Component button) { button.SendMessage("OnMouseUpAsButtonCustom"); }

	/// <summary>
	/// Opens the store on the given page with the tag "test" and runs four engine frames before
	/// searching the scene for the screen; FindObjectOfType returns null if no screen was created
	/// by then.
	/// </summary>
	static StoreInstanceManager OpenScreen(StoreInstanceManager.Page page) {
		Store.Open(page, "test");
		EngineHost.Run(4);
		return Object.FindObjectOfType<StoreInstanceManager>();
	}

	/// <summary>
	/// Index i picks the i-th GenericButton under epicButtonsPos in hierarchy order; the cases use
	/// indexes 0, 1 and 3, so the epic page must hold at least four buttons.
	/// </summary>
	static GenericButton BuyButton(StoreInstanceManager screen, int i) {
		return screen.epicButtonsPos.GetComponentsInChildren<GenericButton>()[i];
	}

	/// <summary>
	/// Clears the paid flags for both billing paths and puts the platform back to Linux before the
	/// base cleanup runs, so the next case starts with unpaid purchases on a desktop platform.
	/// </summary>
	public override void Dispose() {
		Prime31.GoogleIAB.testPaid = false;
		UnityEngine.Purchasing.UnityPurchasing.testPaid = false;
		Application.platform = RuntimePlatform.LinuxPlayer;
		base.Dispose();
	}

	[Fact]
	public void J93_StoreScreenListsProductsAndAnUnpaidPurchaseFails() {
		// With 30 epic points and 100 silver, the displays read "€30" and "$100", and the first
		// product shows its id and price on two lines. No paid flag is set, so the press shows the
		// waiting text, fails after three steps with the product id, and leaves the balance at 30.
		NewPlayer(30, 100);
		StoreInstanceManager screen = OpenScreen(StoreInstanceManager.Page.EpicPoints);
		Assert.Equal("€30", screen.epicDisplays[0].text);
		Assert.Equal("$100", screen.silverDisplays[0].text);
		Assert.Equal("epic_points_c_3\n$0.99", BuyButton(screen, 0).GetComponentInChildren<TextMesh>().text);
		Press(BuyButton(screen, 0));
		Assert.Equal("Please wait..", screen.transactionScreenStatus.text);
		EngineHost.Step(3);
		Assert.Equal("Failed:\nepic_points_c_3", screen.transactionScreenStatus.text);
		Assert.Equal(30, Player.GetPlayerData().epicPoints);
	}

	[Fact]
	public void J93_EpicPointsTurnIntoSilverOnlyWhenShortOfSilver() {
		// The button offers 25 epic for 500 silver. Pressing it with 30 epic and 100 silver leaves
		// 30 - 25 = 5 epic and 100 + 500 = 600 silver, and with 5 left the label asks for at least
		// 25. The last part shows that a player holding 10000 silver keeps all 100 epic when
		// asking for 500.
		NewPlayer(30, 100);
		StoreInstanceManager screen = OpenScreen(StoreInstanceManager.Page.SilverCoins);
		Assert.Equal("Turn €25 into $500", screen.epicToSilverButton.GetComponentInChildren<TextMesh>().text);
		Press(screen.epicToSilverButton);
		Assert.Equal(5, Player.GetPlayerData().epicPoints);
		Assert.Equal(600, Player.GetCareerData().money);
		Assert.Equal("You need at least €25", screen.epicToSilverButton.GetComponentInChildren<TextMesh>().text);
		Player.GetPlayerData().epicPoints = 100;
		Player.GetCareerData().money = 10000;
		Store.GetSilverWithEpic(500);
		Assert.Equal(100, Player.GetPlayerData().epicPoints);
	}

	[Fact]
	public void J93_BuyButtonsStillWorkAfterTheStoreIsReopened() {
		// The screen reference taken before Close is pressed after the store reopens. Seeing the
		// waiting text on that same screen object shows that its buy buttons still respond after a
		// close and reopen.
		NewPlayer(0, 0);
		StoreInstanceManager screen = OpenScreen(StoreInstanceManager.Page.EpicPoints);
		Store.Close();
		Assert.False(Store.Instance.isOpen);
		OpenScreen(StoreInstanceManager.Page.EpicPoints);
		Press(BuyButton(screen, 1));
		Assert.Equal("Please wait..", screen.transactionScreenStatus.text);
	}

	[Fact] // J93: over a screen that takes taps the store takes them alone, through its own camera; Exit closes it short of €25.
	public void StoreScreenIsTappedThroughItsCamera() {
		NewPlayer(0, 0);
		// A second camera carrying TouchToMouseEvent and a boxed button at (0, -3, 10) form a
		// tappable layer beneath the store; hudTaps counts any press that reaches that button.
		Camera below = new GameObject("HudCamera").AddComponent<Camera>();
		below.gameObject.AddComponent<TouchToMouseEvent>();
		GameObject button = new GameObject("HudButton");
		button.transform.position = new Vector3(0, -3, 10);
		button.AddComponent<BoxCollider>();
		int hudTaps = 0;
		button.AddComponent<GenericButton>().OnButtonPress += b => hudTaps++;
		StoreInstanceManager screen = OpenScreen(StoreInstanceManager.Page.Main);
		// The exit button's world position is projected through the main camera to get the screen
		// point. Press and release happen on separate steps and two more steps follow. The store
		// must end closed, the lower button must see zero taps, and its camera must still be
		// enabled.
		Vector3 exit = Camera.main.WorldToScreenPoint(screen.exitButton.transform.position);
		Input.SetMouse(exit, true);
		EngineHost.Step();
		Input.SetMouse(exit, false);
		EngineHost.Step(2);
		Assert.False(Store.Instance.isOpen);
		Assert.Equal(0, hudTaps);
		Assert.True(below.enabled);
	}

	[Fact] // J93: in the editor the test products are bought as unpaid, as any product the billing does not sell.
	public void EditorTestProductEndsUnpaid() {
		// Application.isEditor is set before the player and screen exist. The first epic product
		// is then epic_points_250, and the press reports failure at once, with no extra steps,
		// leaving the balance at zero.
		Application.isEditor = true;
		NewPlayer(0, 0);
		StoreInstanceManager screen = OpenScreen(StoreInstanceManager.Page.EpicPoints);
		Press(BuyButton(screen, 0));
		Assert.Equal("Failed:\nepic_points_250", screen.transactionScreenStatus.text);
		Assert.Equal(0, Player.GetPlayerData().epicPoints);
	}

	[Fact] // J95: a declined Google Play purchase shows its failure.
	public void DeclinedGooglePlayPurchaseShowsTheFailure() {
		// On Android with the Google paid flag left false, the purchase ends in the "User
		// canceled" failure. RunUntil waits for the waiting flag to clear, and the case fails if
		// it never does.
		Application.platform = RuntimePlatform.Android;
		NewPlayer(0, 0);
		StoreInstanceManager screen = OpenScreen(StoreInstanceManager.Page.EpicPoints);
		Press(BuyButton(screen, 0));
		Assert.True(EngineHost.RunUntil(() => !Store.Instance.isWaiting));
		Assert.Equal("Failed:\nUser canceled", screen.transactionScreenStatus.text);
	}

	[Fact]
	public void J95_GooglePlayPurchaseOnAndroidCreditsAndConsumes() {
		Application.platform = RuntimePlatform.Android;
		// With the paid flag set, the product list is awaited and must give the amounts 800, 3000,
		// 10000 and 18000 in order. Each of the two purchases of epic_points_g_3 sets isWaiting at
		// once and clears it later. Two credits of 3000 make 6000, and two purchases are recorded.
		Prime31.GoogleIAB.testPaid = true;
		NewPlayer(0, 0);
		Store store = Store.Instance;
		Assert.True(EngineHost.RunUntil(() => store.products != null));
		Assert.Equal(new[] { 800, 3000, 10000, 18000 }, store.products.Select(p => p.amount));
		for (int i = 0; i < 2; i++) {
			Store.Buy(store.GetProduct("epic_points_g_3"));
			Assert.True(store.isWaiting);
			Assert.True(EngineHost.RunUntil(() => !store.isWaiting));
		}
		Assert.Equal(6000, Player.GetPlayerData().epicPoints);
		Assert.Equal(2, Player.Instance.totalStats.purchases.Count);
	}

	[Fact]
	public void J95_PausingAndroidClosesTheStoreUnlessAPurchaseIsUnderway() {
		Application.platform = RuntimePlatform.Android;
		NewPlayer(0, 0);
		OpenScreen(StoreInstanceManager.Page.Main);
		// The pause message is sent with true twice. While waiting is set the store stays open;
		// once waiting is cleared, the same message closes it.
		Store.Instance.SetWaiting(true);
		EngineHost.SendApplicationMessage("OnApplicationPause", true);
		Assert.True(Store.Instance.isOpen);
		Store.Instance.SetWaiting(false);
		EngineHost.SendApplicationMessage("OnApplicationPause", true);
		Assert.False(Store.Instance.isOpen);
	}

	[Fact]
	public void J96_UnityIapPurchaseCreditsThePack() {
		// The platform is not set here, and the Unity IAP paid flag is on. The fourth button buys
		// the 18000 pack: 10 + 18000 = 18010 epic, the status reads "Success.", and exactly one
		// purchase id is recorded.
		UnityEngine.Purchasing.UnityPurchasing.testPaid = true;
		NewPlayer(10, 0);
		StoreInstanceManager screen = OpenScreen(StoreInstanceManager.Page.EpicPoints);
		Press(BuyButton(screen, 3));
		EngineHost.Step(3);
		Assert.Equal("Success.", screen.transactionScreenStatus.text);
		Assert.Equal(18010, Player.GetPlayerData().epicPoints);
		Assert.Equal("epic_points_k_3", Player.Instance.totalStats.purchases.Single());
	}

	[Fact]
	public void J97_IosAndSamsungBillingSellNothing() {
		// The platform is iPhone with both paid flags on. One pack goes through Store.Buy and is
		// also handed straight to a SamsungBillingImplementation. After four frames there is no
		// product list, the completion handler never ran, and no points were credited. The handler
		// is removed before the asserts.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Prime31.GoogleIAB.testPaid = true;
		UnityEngine.Purchasing.UnityPurchasing.testPaid = true;
		NewPlayer(0, 0);
		bool answered = false;
		System.Action<bool, string> answer = (ok, id) => answered = true;
		Store.OnPurchaseComplete += answer;
		ProductContainer pack = new ProductContainer("epic_points_C", "800", "$0.99", "", ProductContainer.ProductClass.EpicPoints, ProductContainer.ProductType.Consumable, 800);
		Store.Buy(pack);
		((IBillingImplementation)new SamsungBillingImplementation()).PurchaseProduct(pack);
		EngineHost.Run(4);
		Store.OnPurchaseComplete -= answer;
		Assert.Null(Store.Instance.products);
		Assert.False(answered);
		Assert.Equal(0, Player.GetPlayerData().epicPoints);
	}
}

public class StoreFromPlayTests : EngineTest {
	/// <summary>
	/// Reads the current character's data fresh on each access, so it follows any character set
	/// later.
	/// </summary>
	static CharacterData Character { get { return Player.GetCharacterData(); } }

	/// <summary>
	/// Registers the Home scene builder under index 1, loads the save, installs a level-1
	/// character, adds choice 1 to the career and loads adventures. Each case therefore starts with
	/// a character ready for the Home scene.
	/// </summary>
	public StoreFromPlayTests() {
		while (!ScreenManager.RenderOnGUI) ScreenManager.RenderOnGUI = true; // GUI locks that earlier tests left
		EngineHost.RegisterScene("Home", 1, HomeScene.Build);
		new GameObject("SaveManager").AddComponent<SaveManager>();
		Player.Load();
		Player.SetNewCharacter(new CharacterData { name = "Ylva", level = 1, gender = Gender.Female });
		Player.GetCareerData().choices.Add(1);
		AdventureFactory.Load();
	}

	/// <summary>
	/// Loads Home and steps two frames so its objects exist before the case queries them.
	/// </summary>
	static void LoadHome() {
		UnityEngine.SceneManagement.SceneManager.LoadScene("Home");
		EngineHost.Step(2);
	}

	/// <summary>
	/// Queues a press on the GUI button with this exact label, then steps two frames so the press
	/// is handled and the GUI is redrawn.
	/// </summary>
	static void Press(string label) {
		GUI.QueuePress(label);
		EngineHost.Step(2);
	}

	[Fact] // J94: short of points in the sauna, the heal button opens the epic page; the sauna returns when the store closes.
	public void SaunaShortfallOpensTheEpicStore() {
		// One wound and no epic points make healing unaffordable. The case waits up to 60 frames
		// for the €5 heal button. Pressing it opens the store on the epic page, which is checked
		// by the menu mover sitting at its target plus offset. The heal button is hidden while the
		// store is open. After closing, the wound is still there and the button returns.
		Character.wounds = 1;
		LoadHome();
		Assert.True(EngineHost.RunUntil(() => GUI.ButtonLabels().Contains("Heal 1 wound €5"), 60));
		Press("Heal 1 wound €5");
		StoreInstanceManager screen = Object.FindObjectOfType<StoreInstanceManager>();
		Assert.True(Store.Instance.isOpen);
		Assert.Equal(screen.toEpicMenuButton.target.position + screen.toEpicMenuButton.offset, screen.toEpicMenuButton.moveObject.transform.position);
		Assert.DoesNotContain("Heal 1 wound €5", GUI.ButtonLabels());
		screen.Close();
		EngineHost.Step(2);
		Assert.Equal(1, Character.wounds);
		Assert.Contains("Heal 1 wound €5", GUI.ButtonLabels());
	}

	[Fact] // J94: Escape closes the store alone: over the hunt menu, which stays, and over home play (its buttons hidden), which does not pause.
	public void EscapeClosesOnlyTheStore() {
		// The hunt menu at BearSpot opens the store through get-more, and Escape must close the
		// store while hunts stays open. Opening the store from home play hides Adventures; Escape
		// must then close the store without pausing and bring that button back.
		Scenes.BuildGame();
		LoadHome();
		HuntManager hunts = Object.FindObjectOfType<HuntManager>();
		hunts.Activate(GameObject.Find("BearSpot").GetComponent<HuntingEntryPoint>());
		hunts.getMoreButton.SendMessage("OnMouseUpAsButtonCustom");
		Input.PressKey(KeyCode.Escape);
		EngineHost.Step(2);
		Assert.False(Store.Instance.isOpen);
		Assert.True(hunts.isOpen);
		hunts.cancelButton.SendMessage("OnMouseUpAsButtonCustom");
		Store.Open("homegui");
		EngineHost.Step();
		Assert.DoesNotContain("Adventures", GUI.ButtonLabels());
		Input.PressKey(KeyCode.Escape);
		EngineHost.Step(2);
		Assert.False(Store.Instance.isOpen);
		Assert.False(Game.IsPaused);
		Assert.Contains("Adventures", GUI.ButtonLabels());
	}

	/// <summary>
	/// Creates a named GameObject under parent, or at the root when parent is null, and returns the
	/// added component.
	/// </summary>
	static T Make<T>(string name, Transform parent = null) where T : Component {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Each button gets a child TextMesh named Label, because the cases read button text through
	/// GetComponentInChildren&lt;TextMesh&gt;.
	/// </summary>
	static GenericButton Button(string name, Transform parent) {
		GenericButton button = Make<GenericButton>(name, parent);
		Make<TextMesh>("Label", button.transform);
		return button;
	}

	// A hunt menu as HuntManager's fields ask for it, with one spot of the given glory and silver cost.
	static HuntManager HuntMenu(HuntId id, int glory, int cost, out HuntingEntryPoint spot) {
		// The camera is tagged so Camera.main finds it. Game is added only when Game.Instance is
		// null, so just one instance exists.
		Make<Camera>("Main Camera").tag = "MainCamera";
		if (Game.Instance == null) Make<Game>("Game");
		GameObject huntObject = new GameObject("Hunting");
		// Unity delays Awake and OnEnable of components on an inactive object until it is
		// activated. HuntManager therefore first runs with all of the fields below already set.
		huntObject.SetActive(false);
		HuntManager hunts = huntObject.AddComponent<HuntManager>();
		Transform menu = new GameObject("Menu").transform;
		hunts.menuObject = menu.gameObject;
		hunts.cancelButton = Button("Cancel", menu);
		hunts.huntButton = Button("Hunt", menu);
		hunts.okButton = Button("Ok", menu);
		hunts.unlockButton = Button("Unlock", menu);
		hunts.getMoreButton = Button("GetMore", menu);
		hunts.titleText = Make<TextMesh>("Title", menu);
		hunts.descriptionText = Make<TextMesh>("Description", menu);
		hunts.availableTitle = Make<TextMesh>("Available", menu);
		// The reward position and both ok-button positions share the single menu transform.
		hunts.rewardObjectsPosition = hunts.okButtonPosition = hunts.okButtonRestPosition = menu;
		HuntRewardObject reward = Make<HuntRewardObject>("Reward");
		reward.titleText = Make<TextMesh>("Title", reward.transform);
		reward.probabilityText = Make<TextMesh>("Chance", reward.transform);
		hunts.huntResultObjectPrefab = reward.gameObject;
		// The spot carries the glory requirement and silver cost for its one hunt, and is the only
		// entry point the manager knows.
		spot = Make<HuntingEntryPoint>("Spot");
		spot.manager = hunts;
		spot.id = id;
		spot.requiredGlory = glory;
		spot.costMoney = cost;
		spot.symbolRenderer = spot.gameObject.AddComponent<MeshRenderer>();
		hunts.entryPointObjects = new[] { spot.gameObject };
		huntObject.SetActive(true);
		// Two frames run after activation, then Activate opens the menu for this spot.
		EngineHost.Step(2);
		hunts.Activate(spot);
		return hunts;
	}

	[Fact] // J70: a glory-locked hunt spot is unlocked for its epic price.
	public void UnlockingAHuntSpotCostsEpicPoints() {
		// 1000 epic is given against a 5000 glory requirement with no silver cost, so the spot
		// starts locked. The label shows GetHuntPrice("RuinedVillage2", 0). Pressing unlock
		// subtracts exactly that price, activates the spot and reveals the hunt button.
		Player.GetPlayerData().epicPoints = 1000;
		HuntingEntryPoint spot;
		HuntManager hunts = HuntMenu(HuntId.RuinedVillage2, 5000, 0, out spot);
		int price = UnlockManager.GetHuntPrice("RuinedVillage2", 0);
		Assert.Equal("Unlock now €" + price, hunts.unlockButton.GetComponentInChildren<TextMesh>().text);
		hunts.unlockButton.SendMessage("OnMouseUpAsButtonCustom");
		Assert.Equal(1000 - price, Player.GetPlayerData().epicPoints);
		Assert.True(spot.isActive);
		Assert.True(hunts.huntButton.gameObject.activeSelf);
	}

	[Fact] // J70, J94: short of silver, "get more" opens the store; silver bought there makes the hunt ready on return.
	public void SilverFromTheStoreReadiesTheHunt() {
		// 25 epic and no silver against a 300 cost show get-more. Converting in the opened store
		// yields 500 silver, which covers 300 after Close, so the hunt button reads "Hunt! $300"
		// and get-more is hidden.
		Player.GetPlayerData().epicPoints = 25;
		HuntingEntryPoint spot;
		HuntManager hunts = HuntMenu(HuntId.Beaver, 0, 300, out spot);
		Assert.True(hunts.getMoreButton.gameObject.activeSelf);
		hunts.getMoreButton.SendMessage("OnMouseUpAsButtonCustom");
		Assert.True(Store.Instance.isOpen);
		Store.GetSilverWithEpic(500);
		Store.Close();
		Assert.Equal(500, Player.GetCareerData().money);
		Assert.Equal("Hunt! $300", hunts.huntButton.GetComponentInChildren<TextMesh>().text);
		Assert.False(hunts.getMoreButton.gameObject.activeSelf);
	}
}
