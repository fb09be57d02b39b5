// Stand-in for Prime31's in-app billing plug-in: a store that answers unpaid (purchases fail, restore finds nothing) unless a test sets IAP.answerPaid.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class IAPProduct
	{
		public string productId;
		public string price;
		public override string ToString() { return productId + " " + price; }
	}

	public class GooglePurchase
	{
		public enum GooglePurchaseState { Purchased, Canceled, Refunded }
		public string productId;
		public GooglePurchaseState purchaseState;
	}

	public static class IAP
	{
		public const string Price = "$0.99"; // every product's price
		public static bool answerPaid; // test-only: purchases succeed while true

		static IAP() { Host.Resetting += () => answerPaid = false; }

		// Nothing was ever bought from this store.
		public static List<GooglePurchase> androidPurchasedItems { get { return new List<GooglePurchase>(); } }

		public static void init(string androidPublicKey) { Debug.Log("[store] init"); }

		public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
		{
			// Products come straight from the Android SKUs passed in, at the fixed Price, and iOS
			// identifiers are ignored. The handler runs before this call returns, whereas the real
			// plug-in asks the store and answers later.
			List<IAPProduct> products = new List<IAPProduct>();
			foreach (string id in androidSkus ?? new string[0])
				products.Add(new IAPProduct { productId = id, price = Price });
			Debug.Log("[store] product data for " + products.Count + " ids: each " + Price);
			if (completionHandler != null) completionHandler(products);
		}

		public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler) { Purchase(productId, completionHandler); }

		public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler) { Purchase(productId, completionHandler); }

		static void Purchase(string productId, Action<bool, string> completionHandler)
		{
			Debug.Log("[store] purchase " + productId + ": " + (answerPaid ? "paid" : "failed"));
			if (completionHandler != null) completionHandler(answerPaid, answerPaid ? null : "payment not made");
		}

		public static void restoreCompletedTransactions(Action<string> completionHandler)
		{
			Debug.Log("[store] restore: nothing to restore");
		}
	}

	public static class Utils
	{
		public static void logObject(object obj)
		{
			IEnumerable list = obj as IEnumerable;
			if (list == null || obj is string) { Debug.Log(obj == null ? "null" : obj.ToString()); return; }
			List<string> parts = new List<string>();
			foreach (object o in list) parts.Add(o == null ? "null" : o.ToString());
			Debug.Log("[" + string.Join(", ", parts) + "]");
		}
	}
}
