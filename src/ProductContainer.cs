/*
 * One product of the store: its store id, title, price text and the amount of epic points or silver
 * it gives. Activate credits a bought product to the player and counts it among the purchases.
 */
public class ProductContainer {
	public enum ProductClass { EpicPoints, SilverCoins }

	public enum ProductType { Consumable }

	public string identifier;
	public string name;
	public string price;
	public int amount;
	public ProductClass productClass;

	public string costText {
		get { return price; }
	}

	public ProductContainer(string identifier, string name, string price, string description, ProductClass productClass, ProductType productType, int amount) {
		this.identifier = identifier;
		this.name = name;
		this.price = price;
		this.productClass = productClass;
		this.amount = amount;
	}

	public void Activate() {
		if (productClass == ProductClass.EpicPoints)
			Player.AddEpic(amount);
		else
			Player.GetCareerData().money += amount;
		Player.Instance.totalStats.purchases.Add(identifier);
	}
}
