/*
 * Implements the billing interface with empty methods, so every store call on this platform does
 * nothing. Only the public list of product identifiers holds data.
 */
using UnityEngine;

public class AppleBillingImplementation : IBillingImplementation{
	/// <summary>
	/// Six product identifiers, static so other code can read them without an instance.
	/// </summary>
	public static readonly string[] productIds = new string[]{"epic_points_C", 
															  "epic_points_E",
															  "epic_points_G",
															  "epic_points_J",
															  "epic_points_K",
															  "epic_points_M"
															 };
	void IBillingImplementation.Start(){}

	void IBillingImplementation.OnEnable(){}

	void IBillingImplementation.OnDisable(){}

	void IBillingImplementation.StoreOpen(){}

	void IBillingImplementation.PurchaseProduct(ProductContainer product){}

	void IBillingImplementation.Close(){}

	void IBillingImplementation.OnApplicationQuit(){}

	void IBillingImplementation.OnApplicationPaused(bool paused){}
}
