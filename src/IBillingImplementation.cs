/*
 * One billing service (a platform's in-app purchases). Store makes the one of its platform, hands it
 * its own engine messages (Start, OnEnable, OnDisable, OnApplicationQuit, OnApplicationPause), tells
 * it when the store screen opens and closes, and asks it to buy products.
 */
public interface IBillingImplementation {
	void Start();
	void OnEnable();
	void OnDisable();
	void StoreOpen();
	void PurchaseProduct(ProductContainer product);
	void Close();
	void OnApplicationQuit();
	void OnApplicationPaused(bool paused);
}
