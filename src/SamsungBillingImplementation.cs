/*
 * Implements the billing interface with empty method bodies, so every call through it returns
 * without doing anything.
 */
using UnityEngine;

public class SamsungBillingImplementation : IBillingImplementation{
	public void Start(){}

	public void OnEnable(){}

	public void OnDisable(){}

	public void StoreOpen(){}

	public void PurchaseProduct(ProductContainer product){}

	public void Close(){}

	public void OnApplicationQuit(){}

	public void OnApplicationPaused(bool paused){}
}
