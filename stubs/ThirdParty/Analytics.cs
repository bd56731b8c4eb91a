// Stands in for Unity Analytics (UnityEngine.Analytics.Analytics and AnalyticsResult), with only what src calls:
// every event is kept in Analytics.loggedEvents (name and parameters, in order) and written to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics {
	public enum AnalyticsResult { Ok }

	public static class Analytics {
		public static readonly List<KeyValuePair<string, Dictionary<string, object>>> loggedEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

		static AnalyticsResult Record(string name, Dictionary<string, object> parameters) {
			loggedEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(name, parameters));
			Debug.Log("Analytics: " + name + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) {
			return Record("Transaction", new Dictionary<string, object> { { "productId", productId }, { "amount", amount }, { "currency", currency }, { "receipt", receiptPurchaseData }, { "signature", signature } });
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			return Record(customEventName, eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData));
		}
	}
}
