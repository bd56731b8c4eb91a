// Stands in for Prime31's Google In-App Billing plugin (GoogleIAB, the GoogleIABManager events, GooglePurchase,
// GoogleSkuInfo), with only what src calls. A billing stand-in that answers unpaid: the service binds, an inventory
// query returns every asked-for product with a display price and only the purchases still owned (none, unless paid),
// and a purchase ends through purchaseFailedEvent as cancelled by the user (response 1). Every answer comes on a later
// frame, as the store's would. Only tests set GoogleIAB.testPaid, which makes purchases succeed and stay owned until
// consumed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
	public class GooglePurchase {
		public string productId;
		public string developerPayload;
	}

	public class GoogleSkuInfo {
		public string productId;
		public string price;
		public string description;
	}

	public static class GoogleIABManager {
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void InventorySucceeded(List<GooglePurchase> owned, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(owned, skus); }
		internal static void InventoryFailed(string error) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error); }
		internal static void PurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void PurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
		internal static void ConsumeSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
		internal static void ConsumeFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
	}

	public static class GoogleIAB {
		// Tests only: purchases succeed (default false: every purchase ends unpaid).
		public static bool testPaid;
		const string displayPrice = "$0.99";
		static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();
		static bool bound;

		public static void init(string publicKey) {
			bound = true;
			ThirdPartyDriver.Later(GoogleIABManager.BillingSupported);
		}

		public static void unbindService() { bound = false; }

		// The stand-in's purchases carry no signature to verify.
		public static void setAutoVerifySignatures(bool shouldVerify) { }

		public static void queryInventory(string[] skus) {
			if (!bound) { ThirdPartyDriver.Later(() => GoogleIABManager.InventoryFailed("Billing service is not bound")); return; }
			var purchases = new List<GooglePurchase>();
			var infos = new List<GoogleSkuInfo>();
			foreach (string sku in skus) {
				infos.Add(new GoogleSkuInfo { productId = sku, price = displayPrice, description = sku });
				if (owned.ContainsKey(sku)) purchases.Add(owned[sku]);
			}
			ThirdPartyDriver.Later(() => GoogleIABManager.InventorySucceeded(purchases, infos));
		}

		public static void purchaseProduct(string sku, string developerPayload) {
			if (!bound) ThirdPartyDriver.Later(() => GoogleIABManager.PurchaseFailed("Billing service is not bound", 3));
			else if (owned.ContainsKey(sku)) ThirdPartyDriver.Later(() => GoogleIABManager.PurchaseFailed("Item already owned: " + sku, 7));
			else if (!testPaid) ThirdPartyDriver.Later(() => GoogleIABManager.PurchaseFailed("User canceled", 1));
			else {
				var p = new GooglePurchase { productId = sku, developerPayload = developerPayload };
				owned[sku] = p;
				ThirdPartyDriver.Later(() => GoogleIABManager.PurchaseSucceeded(p));
			}
		}

		public static void consumeProducts(string[] skus) {
			foreach (string sku in skus) {
				GooglePurchase p;
				if (owned.TryGetValue(sku, out p)) {
					owned.Remove(sku);
					ThirdPartyDriver.Later(() => GoogleIABManager.ConsumeSucceeded(p));
				} else {
					string s = sku;
					ThirdPartyDriver.Later(() => GoogleIABManager.ConsumeFailed("Item not owned: " + s));
				}
			}
		}
	}
}
