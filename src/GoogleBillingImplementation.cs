/*
 * Connects the store to Google Play in-app billing through the GoogleIAB plugin and turns its
 * callbacks into Store and Player updates. Start, StoreOpen and resume call init, and the plugin's
 * billingSupported callback then queries inventory. The inventory handler rebuilds
 * Store.Instance.products and credits and consumes any pending purchases. PurchaseProduct sets the
 * store's waiting flag, which the purchase success and failure handlers clear, and that flag also
 * decides whether a pause unbinds the service. No callback reaches this class until OnEnable has
 * subscribed the handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Manging timed billing for Google Play
/// http://developer.android.com/google/play/billing/billing_integrate.html#billing-tasks
/// Using the Prime31GoogleIAB asset - https://assetstore.unity3d.com/en/#!?content=11012
/// </summary>
public class GoogleBillingImplementation : IBillingImplementation{
	private const string key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	/// <summary>
	/// Identifiers sent in the inventory query, and the filter for which returned products are
	/// listed and which pending purchases are credited.
	/// </summary>
	private static readonly List<string> productIdsGoogle3 = new List<string>(new string[]{"epic_points_c_3","epic_points_g_3", "epic_points_j_3", "epic_points_k_3"});
	/// <summary>
	/// Keeps OnEnable and OnDisable balanced, because each += adds another subscription and
	/// repeated enables would otherwise deliver every callback more than once.
	/// </summary>
	private bool listenersRegistered;

	private void Log(string text){
		if(Debug.isDebugBuild)
			Debug.Log(text);
	}

	public void Start(){
		// The connection result arrives later through billingSupportedEvent or
		// billingNotSupportedEvent, not as a return value.
		Prime31.GoogleIAB.init(key);
	}

	public void OnEnable(){
		if(!listenersRegistered){
			Prime31.GoogleIABManager.billingSupportedEvent += OnBillingSupportedEvent;
			Prime31.GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
			Prime31.GoogleIABManager.queryInventorySucceededEvent += HandleGoogleIABManagerqueryInventorySucceededEvent;
			Prime31.GoogleIABManager.queryInventoryFailedEvent += HandleGoogleIABManagerqueryInventoryFailedEvent;
			Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += HandleGoogleIABManagerpurchaseCompleteAwaitingVerificationEvent;
			Prime31.GoogleIABManager.purchaseSucceededEvent += HandleGoogleIABManagerpurchaseSucceededEvent;
			Prime31.GoogleIABManager.purchaseFailedEvent += HandleGoogleIABManagerpurchaseFailedEvent;
			Prime31.GoogleIABManager.consumePurchaseSucceededEvent += HandleGoogleIABManagerconsumePurchaseSucceededEvent;
			Prime31.GoogleIABManager.consumePurchaseFailedEvent += HandleGoogleIABManagerconsumePurchaseFailedEvent;
			listenersRegistered = true;
		}
	}

	public void OnDisable(){
		if(listenersRegistered){
			Prime31.GoogleIABManager.billingSupportedEvent -= OnBillingSupportedEvent;
			Prime31.GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;
			Prime31.GoogleIABManager.queryInventorySucceededEvent -= HandleGoogleIABManagerqueryInventorySucceededEvent;
			Prime31.GoogleIABManager.queryInventoryFailedEvent -= HandleGoogleIABManagerqueryInventoryFailedEvent;
			Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= HandleGoogleIABManagerpurchaseCompleteAwaitingVerificationEvent;
			Prime31.GoogleIABManager.purchaseSucceededEvent -= HandleGoogleIABManagerpurchaseSucceededEvent;
			Prime31.GoogleIABManager.purchaseFailedEvent -= HandleGoogleIABManagerpurchaseFailedEvent;
			Prime31.GoogleIABManager.consumePurchaseSucceededEvent -= HandleGoogleIABManagerconsumePurchaseSucceededEvent;
			Prime31.GoogleIABManager.consumePurchaseFailedEvent -= HandleGoogleIABManagerconsumePurchaseFailedEvent;
			listenersRegistered = false;
		}
	}

	/// <summary>
	/// Re-initializing on each store open triggers billingSupported again, and with it a fresh
	/// inventory query that rebuilds the product list.
	/// </summary>
	public void StoreOpen(){
		Prime31.GoogleIAB.init(key);
	}

	public void PurchaseProduct(ProductContainer product){
		// Marks a purchase as in flight before the plugin call; the purchaseSucceeded and
		// purchaseFailed handlers clear it.
		Store.Instance.SetWaiting(true);
		// The identifier is passed as both the product and the developer payload.
		Prime31.GoogleIAB.purchaseProduct(product.identifier, product.identifier );
	}

	public void Close(){}

	public void OnApplicationQuit(){
		Prime31.GoogleIAB.unbindService();
	}

	public void OnApplicationPaused(bool paused){
		// On pause the service is unbound and the store closed only when no purchase is waiting;
		// during a purchase both stay as they are.
		if(paused){
			if(!Store.Instance.isWaiting){
				Prime31.GoogleIAB.unbindService();
				Store.Instance.CloseImmediate();
			}
		}else{
			// Resuming re-initializes, which leads to a new inventory query in which any pending
			// purchases are credited.
			Prime31.GoogleIAB.init(key);		
		}
	}

	private void HandleGoogleIABManagerconsumePurchaseFailedEvent (string obj)
	{
		// Consume failures are only reported, and only in debug builds; the purchase has already
		// been handled by then.
		if(Debug.isDebugBuild){
			Debug.LogError("HandleGoogleIABManagerconsumePurchaseFailedEvent\n"+obj);
			OverlayMessageManager.ShowMessage("consumePurchaseFailed", obj);
		}
	}

	private void HandleGoogleIABManagerconsumePurchaseSucceededEvent (Prime31.GooglePurchase obj)
	{
		if(Debug.isDebugBuild)
			OverlayMessageManager.ShowMessage("consumePurchaseSucceeded", obj.productId+" "+obj.developerPayload);
	}

	private void HandleGoogleIABManagerpurchaseFailedEvent (string obj, int response)
	{
		if(Debug.isDebugBuild){
			OverlayMessageManager.ShowMessage("purchaseFailed "+response, obj);
			Debug.LogError("HandleGoogleIABManagerpurchaseFailedEvent"+response+"\n"+obj);
		}
		// The store is told about the failure before the waiting flag is cleared.
		Store.HandlePurchaseComplete(false, obj);
		Store.Instance.SetWaiting(false);
	}

	/// <summary>
	/// Success path: notify the store, then activate the product, save, and consume it so the
	/// consumable can be bought again.
	/// </summary>
	private void HandleGoogleIABManagerpurchaseSucceededEvent (Prime31.GooglePurchase obj)
	{
		string itemId = obj.productId;
		Store.HandlePurchaseComplete(true, itemId);

		// Without a store instance the handler stops here, so the product is neither activated nor
		// consumed on this path.
		if(Store.Instance == null)
			return;

		Store.Instance.SetWaiting(false);
		
		ProductContainer product = Store.Instance.GetProduct(itemId);
		product.Activate();
		// Saved before consuming, so the granted reward is stored before the purchase is released.
		Player.Save(true);
		Prime31.GoogleIAB.consumeProducts(new string[]{itemId});
		// Analytics are logged only for EpicPoints and SilverCoins products; other classes produce
		// no event.
		if(product.productClass == ProductContainer.ProductClass.EpicPoints){
			GameStats.Log("purchase_storeproduct", new Dictionary<string, string>{
				{"class","epic"},
				{"identifier", product.identifier},
				{"price", product.price},
				{"text", product.name},
				{"size", product.amount.ToString()}
			});
		} else if(product.productClass == ProductContainer.ProductClass.SilverCoins){
			GameStats.Log("purchase_storeproduct", new Dictionary<string, string>{
				{"class","silver"},
				{"identifier", product.identifier},
				{"price", product.price},
				{"text", product.name},
				{"size", product.amount.ToString()}
			});
		}
	}

	private void HandleGoogleIABManagerpurchaseCompleteAwaitingVerificationEvent (string arg1, string arg2)
	{
		if(Debug.isDebugBuild)
			OverlayMessageManager.ShowMessage("purchaseCompleteAwaitingVerification", arg1+arg2);
	}

	private void HandleGoogleIABManagerqueryInventoryFailedEvent (string obj)
	{
		if(Debug.isDebugBuild){
			OverlayMessageManager.ShowMessage("queryInventoryFailed", obj);
			Debug.LogError("HandleGoogleIABManagerqueryInventoryFailedEvent\n"+obj);
		}
	}

	/// <summary>
	/// arg1 holds the pending purchases and arg2 the product details returned for the queried
	/// identifiers; an empty result is logged as 0.
	/// </summary>
	private void HandleGoogleIABManagerqueryInventorySucceededEvent (List<Prime31.GooglePurchase> arg1, List<Prime31.GoogleSkuInfo> arg2)
	{
		Log("Store inventory received with "+(arg2 == null ? "0":arg2.Count.ToString())+" products and "+(arg1 == null ? "0":arg1.Count.ToString())+" pending purchases");

		// Clearing the existing list instead of replacing it keeps the same list object on the
		// store.
		if(Store.Instance.products == null){
			Store.Instance.products = new List<ProductContainer>();
		}else{
			Store.Instance.products.Clear();
		}
		        
		for(int i = 0; i < arg2.Count; i++){
			if(productIdsGoogle3.Contains(arg2[i].productId)){
				// Each listed identifier maps to a fixed amount; for example epic_points_j_3 gives
				// 10000 and the title "+10000 Epic Points", and any identifier not matched below,
				// such as epic_points_c_3, keeps 800.
				int amount = 800;
				if(arg2[i].productId == "epic_points_g_3"){
					amount = 3000;
				}else if(arg2[i].productId == "epic_points_j_3"){
					amount = 10000;
				}else if(arg2[i].productId == "epic_points_k_3"){
					amount = 18000;
				}else if(arg2[i].productId == "epic_points_m_3"){
					amount = 80000;
				}
				// The store's price and description strings are used as returned; only the title
				// and amount are built here.
				Store.Instance.products.Add(new ProductContainer(arg2[i].productId, "+"+amount+" Epic Points", arg2[i].price, arg2[i].description, ProductContainer.ProductClass.EpicPoints, ProductContainer.ProductType.Consumable, amount));
			}
		}
		
		// Pending purchases are credited straight to the player with the same amounts, shown as a
		// message, and not routed through Store.
		if(arg1 != null){
			for(int i = 0; i < arg1.Count; i++){
				if(productIdsGoogle3.Contains(arg1[i].productId)){
					int amount = 800;
					if(arg1[i].productId == "epic_points_g_3"){
						amount = 3000;
					}else if(arg1[i].productId == "epic_points_j_3"){
						amount = 10000;
					}else if(arg1[i].productId == "epic_points_k_3"){
						amount = 18000;
					}else if(arg1[i].productId == "epic_points_m_3"){
						amount = 80000;
					}
					Player.AddEpic(amount);
					OverlayMessageManager.ShowMessage("Got Epic!","You purchased "+amount+" Epic Points");
				}
			}
			
			if(arg1.Count > 0){
				// Saved before consuming, so the credited points are stored before Google Play
				// drops the purchases from later queries.
				Player.Save(true);
				// Every pending purchase is consumed by its product id, including any whose id is
				// not in the list and so was not credited above.
				string[] consumeart = new string[arg1.Count];
				for(int i = 0; i < arg1.Count; i++){
					consumeart[i] = arg1[i].productId;
				}
				Prime31.GoogleIAB.consumeProducts(consumeart);
			}
			
			if(Debug.isDebugBuild)
				OverlayMessageManager.ShowMessage("queryInventorySucceeded", "pending "+arg1.Count+" total "+arg2.Count);
		}
	}

	private void OnBillingSupportedEvent(){
		// Inventory is requested as soon as billing is confirmed, and signature auto-verification
		// is switched on right after.
		Prime31.GoogleIAB.queryInventory(productIdsGoogle3.ToArray());
		Prime31.GoogleIAB.setAutoVerifySignatures( true );
		Log("Connected to billing.");
		if(Debug.isDebugBuild)
			OverlayMessageManager.ShowMessage("BillingSupported",string.Empty);
	}

	private void OnBillingNotSupportedEvent(string error){
		if(Debug.isDebugBuild)
			OverlayMessageManager.ShowMessage("BillingNotSupported", error);
		Log("Billing not supported.\n"+error);
	}

	/// <summary>
	/// Handles a success by item id: it activates and logs like the GooglePurchase handler, also
	/// shows a confirmation message, and does not call consumeProducts.
	/// </summary>
	private void OnPurchaseSucceededEvent(string itemId, string payload){
		Store.HandlePurchaseComplete(true, itemId);
		if(Store.Instance == null)
			return;

		ProductContainer product = Store.Instance.GetProduct(itemId);
		Log("Product "+product.name+" (" + product.identifier + ") purchased successfully.");
		
		product.Activate();

		if(product.productClass == ProductContainer.ProductClass.EpicPoints){
			GameStats.Log("purchase_storeproduct", new Dictionary<string, string>{
				{"class","epic"},
				{"identifier", product.identifier},
				{"price", product.price},
				{"text", product.name},
				{"size", product.amount.ToString()}
			});
		} else if(product.productClass == ProductContainer.ProductClass.SilverCoins){
			GameStats.Log("purchase_storeproduct", new Dictionary<string, string>{
				{"class","silver"},
				{"identifier", product.identifier},
				{"price", product.price},
				{"text", product.name},
				{"size", product.amount.ToString()}
			});
		}

		OverlayMessageManager.ShowMessage("Purchase successful", "Bought "+product.name);

		// The waiting flag is cleared before saving, after the product has been activated.
		Store.Instance.SetWaiting(false);
		Player.Save(true);
	}

	private void OnPurchaseSignatureVerifiedEvent(Hashtable json){
	}
	
	/// <summary>
	/// The cancelled, confirmation-failed and failed handlers differ only in their message: each
	/// reports failure to Store first, then clears waiting if a store exists.
	/// </summary>
	private void OnPurchaseCancelledEvent(string itemId, string payload){
		Store.HandlePurchaseComplete(false, itemId);
		OverlayMessageManager.ShowMessage("Purchase cancelled", itemId);
		if(Store.Instance == null)
			return;
		Store.Instance.SetWaiting(false);
	}
	
	private void OnConfirmationFailedEvent(string itemId, string payload){
		Store.HandlePurchaseComplete(false, itemId);
		OverlayMessageManager.ShowMessage("Confirmation failed", itemId);
		if(Store.Instance == null)
			return;
		Store.Instance.SetWaiting(false);
	}
	
	private void OnPurchaseFailedEvent(string itemId, string payload){
		Store.HandlePurchaseComplete(false, itemId);
		OverlayMessageManager.ShowMessage("Purchase failed", itemId);
		if(Store.Instance == null)
			return;
		Store.Instance.SetWaiting(false);
	}
}
