/*
 * Connects the store to Unity IAP. The constructor registers the listed consumable ids for Google
 * Play and starts initialization. OnInitialized turns the products that can be bought into
 * ProductContainers with epic point amounts and hands them to Store.Instance.products, which the
 * store screen polls for. PurchaseProduct starts a purchase by store-specific id. Unity IAP then
 * calls ProcessPurchase on success, which reports to Store, credits the product, saves the player
 * and logs analytics, or calls OnPurchaseFailed, which reports the failure and clears the waiting
 * flag. The controller and extension provider are static, so all instances share them.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;
using System.Collections.Generic;


public class UnityBillingImplementation : IBillingImplementation, IStoreListener 
{
	/// <summary>
	/// These are the ids registered at initialization, each as a consumable whose Google Play id
	/// equals the id itself.
	/// </summary>
	public static readonly string[] productIds = new string[] { "epic_points_c_3", "epic_points_g_3", "epic_points_j_3", "epic_points_k_3" };
	
	private static IStoreController _storeController;
	private static IExtensionProvider _storeExtensionProvider;


	public UnityBillingImplementation() 
	{
		Initialize();
	}


	/// <summary>
	/// Both are set together in OnInitialized; until then a purchase only logs and returns.
	/// </summary>
	private bool IsInitialized
	{
		get
		{
			return (_storeController != null && _storeExtensionProvider != null);
		}
	}


	private void Initialize()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		
		foreach(string pid in productIds)
		{
			builder.AddProduct(pid, ProductType.Consumable, new IDs(){
		        { pid, GooglePlay.Name }
		    });
		}
		
		
		builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		
		// This call is asynchronous: the outcome arrives later through OnInitialized or
		// OnInitializeFailed on this listener.
		UnityPurchasing.Initialize(this, builder);
	}


	public void Close()
	{
	}


	public void OnApplicationPaused(bool paused)
	{
	}


	public void OnApplicationQuit()
	{
	}


	public void OnDisable()
	{
	}


	public void OnEnable()
	{
	}


	public void PurchaseProduct(ProductContainer productContainer)
	{
		if (IsInitialized) 
		{
			// The lookup uses the store-specific id, the same value OnInitialized stores as the
			// container's identifier.
			Product product = _storeController.products.WithStoreSpecificID (productContainer.identifier);
			if (product != null && product.availableToPurchase) 
			{
				Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));
				_storeController.InitiatePurchase (product);
			} 
			else 
			{
				Debug.LogError ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		} 
		else 
		{
			Debug.Log ("BuyProductID FAIL. Not initialized.");
		}
	}


	public void Start()
	{
	}


	public void StoreOpen()
	{
		// This retries initialization when no earlier attempt has succeeded.
		if (IsInitialized == false) 
		{
			Initialize ();
		}
	}


	#region IStoreListener Interface
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) 
	{
		Debug.Log ("IAP initialized");
		
		_storeController = controller;
		_storeExtensionProvider = extensions;
		
		List<ProductContainer> products = new List<ProductContainer>();		
		
		foreach(Product p in controller.products.all)
		{
			if(p.availableToPurchase)
			{
				//also add to our product container store
				string lowerCode = p.definition.storeSpecificId.ToLower();
				int epicAmount = -1;
				if(lowerCode == "epic_points_c_3" || lowerCode == "epic_points_c")
				{
					epicAmount = 800;
				}
				if(lowerCode == "epic_points_e_3" || lowerCode == "epic_points_e")
				{
					epicAmount = 1000;
				}
				if(lowerCode == "epic_points_g_3" || lowerCode == "epic_points_g")
				{
					epicAmount = 3000;
				}
				if(lowerCode == "epic_points_j_3" || lowerCode == "epic_points_j")
				{
					epicAmount = 10000;
				}
				if(lowerCode == "epic_points_k_3" || lowerCode == "epic_points_k")
				{
					epicAmount = 18000;
				}
				if(lowerCode == "epic_points_m_3" || lowerCode == "epic_points_m")
				{
					epicAmount = 80000;
				}
				
				
				// Ids matching no code keep -1 and are left out of the list.
				if(epicAmount > 0)
				{
					products.Add(new ProductContainer(p.definition.storeSpecificId, p.metadata.localizedTitle, p.metadata.localizedPriceString, p.metadata.localizedDescription,
						ProductContainer.ProductClass.EpicPoints, ProductContainer.ProductType.Consumable, epicAmount));
				}
			}
		}

		// An empty result leaves Store.Instance.products as it was; if it is still null, the store
		// screen keeps polling.
		if(products.Count > 0)
		{
			Store.Instance.products = products;
		}
	}
	
	
	public void OnInitializeFailed(InitializationFailureReason error) 
	{
		Debug.LogError("IAP initialization failed: " + error);
	}
	
	
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		// The failure is reported with the store-specific id, which OnPurchaseComplete shows
		// beneath "Failed:".
		Store.HandlePurchaseComplete(false, i.definition.storeSpecificId);
		
		OverlayMessageManager.ShowMessage("Purchase failed", p.ToString());

		if(Store.Instance == null)
		{
			return;
		}
		Store.Instance.SetWaiting(false);
	}
	
	
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) 
	{
		Debug.Log("Processing purchase");
		
		Store.HandlePurchaseComplete(true, e.purchasedProduct.definition.storeSpecificId);
		
		// The product comes from Store's own list by id; Activate credits it, and Player.Save
		// afterwards persists the result.
		ProductContainer product = Store.Instance.GetProduct(e.purchasedProduct.definition.storeSpecificId);
		Debug.Log("Product " + e.purchasedProduct.definition.storeSpecificId + " purchased successfully.");
		product.Activate();
		OverlayMessageManager.ShowMessage("Purchase successful", "Bought " + product.name);
		Store.Instance.isWaiting = false;
		
		Player.Save();


		// The two branches log the same fields and differ only in the class value.
		if(product.productClass == ProductContainer.ProductClass.EpicPoints)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("class", "epic");
			parameters.Add("identifier", product.identifier);
			parameters.Add("price", product.price);
			parameters.Add("text", product.name);
			parameters.Add("size", product.amount.ToString());

			GameStats.Log("purchase_storeproduct", parameters);
		}
		else if(product.productClass == ProductContainer.ProductClass.SilverCoins)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("class", "silver");
			parameters.Add("identifier", product.identifier);
			parameters.Add("price", product.price);
			parameters.Add("text", product.name);
			parameters.Add("size", product.amount.ToString());
			
			GameStats.Log("purchase_storeproduct", parameters);
		}

		// With a receipt, the sale is logged as an Analytics transaction with the localized price
		// and currency. Without one, a custom event records the price text, title and platform.
		if (e.purchasedProduct.hasReceipt)
		{
			Product p = _storeController.products.WithStoreSpecificID(product.identifier);
			if (p != null)
			{
				ProductMetadata meta = p.metadata;
				if (meta != null)
				{
					Analytics.Transaction(e.purchasedProduct.definition.id, meta.localizedPrice, meta.isoCurrencyCode, e.purchasedProduct.receipt, null);
				}
			}
		}
		else
		{
			Dictionary<string, object> info = new Dictionary<string, object> ();
			Product p = _storeController.products.WithStoreSpecificID(product.identifier);
			if (p != null)
			{
				ProductMetadata meta = p.metadata;
				if (meta != null)
				{
					info.Add ("Price", meta.localizedPriceString);
					info.Add ("Title", meta.localizedTitle);
				}
			}
			
			info.Add ("Platform", Application.platform.ToString());
			Analytics.CustomEvent("Purchase without receipt data", info);
		}

		// Complete tells Unity IAP that the consumable has been delivered, so this transaction is
		// not handed to ProcessPurchase again.
		return PurchaseProcessingResult.Complete;
	}
	#endregion
}
