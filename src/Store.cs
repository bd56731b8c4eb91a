/*
 * The in-app store: one object kept across scenes, made on first use. It picks the billing of the
 * platform (Google Play through Prime31 on Android, the App Store stub on iOS, Unity IAP elsewhere),
 * hands the engine's messages on to it, and shows the store screen (the "Store" prefab) over the
 * current scene, whose cameras take no taps meanwhile. Open/Close show and hide the screen, Buy starts
 * a purchase, HandlePurchaseComplete passes the billing's answer on, GetSilverWithEpic changes epic
 * points into silver.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Store : MonoBehaviour {
	public static event Action OnExitStore;
	public static event Action<bool, string> OnPurchaseComplete;

	static Store instance;

	public bool isOpen;
	public bool isWaiting;
	public List<ProductContainer> products;

	IBillingImplementation billing;
	GameObject screen;
	// The cameras of the scene below that were on, which take no taps while the store is open.
	List<Camera> camerasBelow = new List<Camera>();

	public static Store Instance {
		get {
			if (instance == null)
				new GameObject("Store").AddComponent<Store>();
			return instance;
		}
	}

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
		if (Application.platform == RuntimePlatform.Android)
			billing = new GoogleBillingImplementation();
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
			billing = new AppleBillingImplementation();
		else
			billing = new UnityBillingImplementation();
	}

	void OnEnable() { billing.OnEnable(); }

	void Start() { billing.Start(); }

	void OnDisable() { billing.OnDisable(); }

	void OnApplicationQuit() { billing.OnApplicationQuit(); }

	void OnApplicationPause(bool paused) { billing.OnApplicationPaused(paused); }

	public static void Open(string origin) {
		Open(StoreInstanceManager.Page.Main, origin);
	}

	/// <summary>
	/// Shows the store screen on the given page; origin names the screen that asked, for the analytics.
	/// </summary>
	public static void Open(StoreInstanceManager.Page page, string origin) {
		Store store = Instance;
		if (store.screen == null) {
			GameObject prefab = Resources.Load("Store") as GameObject;
			if (prefab == null) {
				Debug.LogError("Store screen not found");
				return;
			}
			store.screen = Instantiate(prefab) as GameObject;
			store.screen.transform.parent = store.transform;
		}
		store.billing.StoreOpen();
		if (!store.isOpen)
			foreach (Camera below in FindObjectsOfType<Camera>())
				if (below.enabled && !below.transform.IsChildOf(store.transform)) {
					below.enabled = false;
					store.camerasBelow.Add(below);
				}
		store.isOpen = true;
		store.screen.SetActive(true);
		store.screen.GetComponentInChildren<StoreInstanceManager>().GoToStorePage(page);
		GameStats.Log("store_open", new Dictionary<string, string> { { "origin", origin } });
	}

	public static void Close() {
		Instance.billing.Close();
		Instance.CloseImmediate();
	}

	public void CloseImmediate() {
		if (!isOpen)
			return;
		isOpen = false;
		screen.SetActive(false);
		camerasBelow.ForEach(below => { if (below != null) below.enabled = true; });
		camerasBelow.Clear();
		if (OnExitStore != null)
			OnExitStore();
	}

	public void SetWaiting(bool waiting) {
		isWaiting = waiting;
	}

	public ProductContainer GetProduct(string id) {
		return products == null ? null : products.Find(p => p.identifier == id);
	}

	public static void Buy(ProductContainer product) {
		if (product == null)
			HandlePurchaseComplete(false, string.Empty);
		else
			Instance.billing.PurchaseProduct(product);
	}

	public static void HandlePurchaseComplete(bool success, string productId) {
		if (OnPurchaseComplete != null)
			OnPurchaseComplete(success, productId);
	}

	/// <summary>
	/// Turns €1 into $20 while the character has less than $10000 and at least €25.
	/// </summary>
	public static void GetSilverWithEpic(int silver) {
		CareerData career = Player.GetCareerData();
		if (career == null || career.money >= 10000 || Player.GetPlayerData().epicPoints < 25)
			return;
		if (Player.PayEpic(silver / 20)) {
			career.money += silver;
			GameStats.Log("use_epic", new Dictionary<string, string> { { "amount", (silver / 20).ToString() }, { "context", "store_silver" } });
			Player.Save(true);
		}
	}
}
