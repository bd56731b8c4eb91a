// Stands in for Unity IAP (UnityEngine.Purchasing) and its bundled MiniJSON (UnityEngine.Purchasing.MiniJSON), with only
// what src calls. A billing stand-in that answers unpaid: Initialize answers OnInitialized on a later frame with every
// configured product available, with a display price and no receipt; InitiatePurchase ends on a later frame through
// OnPurchaseFailed(product, UserCancelled). Only tests set UnityPurchasing.testPaid, which makes a purchase arrive
// through ProcessPurchase with a receipt instead.
// MiniJSON's Json is handed on to Newtonsoft.Json, giving what MiniJSON gives: Dictionary<string, object>,
// List<object>, string, long, double, bool or null (and null for text that is not JSON).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete }
	public enum InitializationFailureReason { NoProductsAvailable }
	public enum PurchaseFailureReason { UserCancelled }

	public interface IPurchasingModule { }
	public interface IStoreConfiguration { }
	public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
	public interface IExtensionProvider { }

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class StandardPurchasingModule : IPurchasingModule {
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public static class GooglePlay {
		public const string Name = "GooglePlay";
	}

	// Store-specific ids of one product: { id, store names... }.
	public class IDs : IEnumerable<KeyValuePair<string, string>> {
		readonly List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();
		public void Add(string id, params string[] stores) { foreach (string s in stores) ids.Add(new KeyValuePair<string, string>(s, id)); }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ConfigurationBuilder {
		class GoogleConfig : IGooglePlayConfiguration { internal string key; public void SetPublicKey(string key) { this.key = key; } }
		readonly GoogleConfig google = new GoogleConfig();
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		// The stand-in store is Google Play: a product's store-specific id is its GooglePlay id, else its own id.
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) {
			string specific = storeIDs.Where(p => p.Key == GooglePlay.Name).Select(p => p.Value).FirstOrDefault() ?? id;
			products.Add(new ProductDefinition { id = id, storeSpecificId = specific });
			return this;
		}

		public T Configure<T>() where T : IStoreConfiguration { return (T)(object)google; }
	}

	public class ProductDefinition {
		public string id;
		public string storeSpecificId;
	}

	public class ProductMetadata {
		public string localizedTitle, localizedDescription, localizedPriceString, isoCurrencyCode;
		public decimal localizedPrice;
	}

	public class Product {
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public bool availableToPurchase;
		public string receipt;
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}

	public class ProductCollection {
		public Product[] all;
		public Product WithStoreSpecificID(string id) { return all.FirstOrDefault(p => p.definition.storeSpecificId == id); }
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct;
	}

	public static class UnityPurchasing {
		// Tests only: purchases succeed (default false: every purchase ends unpaid).
		public static bool testPaid;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			var all = builder.products.Select(d => new Product {
				definition = d, availableToPurchase = true,
				metadata = new ProductMetadata { localizedTitle = d.id, localizedDescription = d.id, localizedPriceString = "$0.99", localizedPrice = 0.99m, isoCurrencyCode = "USD" }
			}).ToArray();
			if (all.Length == 0) ThirdPartyDriver.Later(() => listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
			else ThirdPartyDriver.Later(() => listener.OnInitialized(new Controller(listener, new ProductCollection { all = all }), new Extensions()));
		}

		class Extensions : IExtensionProvider { }

		class Controller : IStoreController {
			readonly IStoreListener listener;
			public ProductCollection products { get; private set; }
			public Controller(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

			public void InitiatePurchase(Product product) {
				if (!testPaid) { ThirdPartyDriver.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled)); return; }
				var bought = new Product { definition = product.definition, metadata = product.metadata, availableToPurchase = true,
					receipt = JsonConvert.SerializeObject(new Dictionary<string, string> { { "Store", GooglePlay.Name }, { "TransactionID", Guid.NewGuid().ToString() }, { "Payload", product.definition.storeSpecificId } }) };
				ThirdPartyDriver.Later(() => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = bought }));
			}
		}
	}
}

namespace UnityEngine.Purchasing.MiniJSON {
	public static class Json {
		public static object Deserialize(string json) {
			if (json == null) return null;
			try {
				using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double }) {
					JToken token = JToken.ReadFrom(reader);
					return reader.Read() ? null : Plain(token);
				}
			} catch (JsonException) {
				return null;
			}
		}

		static object Plain(JToken t) {
			switch (t.Type) {
				case JTokenType.Object: return ((JObject)t).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
				case JTokenType.Array: return t.Select(Plain).ToList();
				case JTokenType.Integer: return t.Value<long>();
				case JTokenType.Float: return t.Value<double>();
				case JTokenType.Boolean: return t.Value<bool>();
				case JTokenType.Null: return null;
				default: return t.Value<string>();
			}
		}

		public static string Serialize(object obj) { return JsonConvert.SerializeObject(obj); }
	}
}
