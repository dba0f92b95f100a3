// Plain stand-in for the OpenIAB billing plugin (OnePF, and its global OpenIABEventManager). Billing is not rebuilt:
// nothing is paid and nothing is verified. init reports billing supported on a later frame; an inventory query
// succeeds on a later frame with the mapped SKUs asked for (title, a price text) and no purchases; a purchase
// fails on a later frame as not paid; a consume succeeds. Only a test's own call to OpenIAB.TestCompletePurchase
// raises purchaseSucceeded; nothing in the game or in play/ calls it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public enum OptionsVerifyMode
	{
		VERIFY_ONLY_KNOWN = 2
	}

	public enum SearchStrategy
	{
		INSTALLER_THEN_BEST_FIT = 1
	}

	public class Options
	{
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public int checkInventoryTimeoutMs;
		public OptionsVerifyMode verifyMode;
		public SearchStrategy storeSearchStrategy;
		public string[] availableStoreNames;
		public string[] prefferedStoreNames;
		public Dictionary<string, string> storeKeys;
	}

	public class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public class SkuDetails
	{
		public string Sku { get; internal set; }
		public string Title { get; internal set; }
		public string PriceValue { get; internal set; }
		public string CurrencyCode { get; internal set; }
	}

	public class Purchase
	{
		public string Sku { get; internal set; }
	}

	public class Inventory
	{
		readonly List<SkuDetails> mSkus = new List<SkuDetails>();
		readonly List<Purchase> mPurchases = new List<Purchase>();

		internal Inventory(List<SkuDetails> skus)
		{
			mSkus = skus;
		}

		public List<SkuDetails> GetAllAvailableSkus()
		{
			return mSkus;
		}

		public List<Purchase> GetAllPurchases()
		{
			return mPurchases;
		}
	}

	public static class OpenIAB
	{
		static readonly HashSet<string> sMapped = new HashSet<string>();

		public static void mapSku(string sku, string storeName, string storeSku)
		{
			sMapped.Add(sku);
		}

		public static void init(Options options)
		{
			UnityStandIn.Host.Later(OpenIABEventManager.RaiseBillingSupported);
		}

		public static void queryInventory(string[] inAppSkus)
		{
			List<SkuDetails> skus = new List<SkuDetails>();
			foreach (string sku in inAppSkus)
			{
				if (!sMapped.Contains(sku)) continue;
				skus.Add(new SkuDetails { Sku = sku, Title = sku, PriceValue = "0.99", CurrencyCode = "USD" });
			}
			Inventory inventory = new Inventory(skus);
			UnityStandIn.Host.Later(() => OpenIABEventManager.RaiseQueryInventorySucceeded(inventory));
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			Debug.Log("Billing stand-in: purchase of " + sku + " is not paid");
			UnityStandIn.Host.Later(() => OpenIABEventManager.RaisePurchaseFailed(1, "Purchase not paid (billing is not available here)"));
		}

		public static void consumeProduct(Purchase purchase)
		{
			UnityStandIn.Host.Later(() => OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase));
		}

		// For tests only: completes a purchase of this SKU at once, as if it had been paid.
		public static void TestCompletePurchase(string sku)
		{
			OpenIABEventManager.RaisePurchaseSucceeded(new Purchase { Sku = sku });
		}
	}
}

public class OpenIABEventManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<OnePF.Inventory> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<OnePF.Purchase> purchaseSucceededEvent;
	public static event Action<int, string> purchaseFailedEvent;
	public static event Action<OnePF.Purchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void RaiseQueryInventorySucceeded(OnePF.Inventory inventory) { queryInventorySucceededEvent?.Invoke(inventory); }
	internal static void RaisePurchaseSucceeded(OnePF.Purchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
	internal static void RaisePurchaseFailed(int error, string message) { purchaseFailedEvent?.Invoke(error, message); }
	internal static void RaiseConsumePurchaseSucceeded(OnePF.Purchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
}
