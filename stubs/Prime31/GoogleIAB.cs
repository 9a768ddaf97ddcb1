// Stand-in for Prime31's Google in-app billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). It answers unpaid, on a later frame as the store would:
//   init                -> billingSupportedEvent;
//   queryInventory(skus) -> queryInventorySucceededEvent with a GoogleSkuInfo per sku asked (no price:
//                          the store's catalogue is not here) and the purchases not yet consumed
//                          (none, unless a marked purchase is between purchase and consume);
//   purchaseProduct(sku) -> purchaseFailedEvent, unless the sku was marked paid with
//                          GoogleIAB.MarkPaidForTest(sku) (an extra member, for tests only): then one
//                          mark pays one purchase, raising purchaseSucceededEvent with a GooglePurchase;
//   consumeProduct(sku)  -> consumePurchaseSucceededEvent for a purchased, unconsumed sku, else
//                          consumePurchaseFailedEvent.
using System;
using System.Collections.Generic;

public static class GoogleIAB
{
	private static readonly List<string> _paidMarks = new List<string>();
	private static readonly List<GooglePurchase> _owned = new List<GooglePurchase>();

	// Not a Prime31 member: the next purchase of sku is paid. The only way a purchase succeeds.
	public static void MarkPaidForTest(string sku)
	{
		_paidMarks.Add(sku);
	}

	public static void init(string publicKey)
	{
		StandInCallbacks.Later(GoogleIABManager.RaiseBillingSupported);
	}

	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>(_owned);
		List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
			skuInfos.Add(new GoogleSkuInfo(sku));
		StandInCallbacks.Later(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos));
	}

	public static void purchaseProduct(string sku)
	{
		if (_paidMarks.Remove(sku))
		{
			GooglePurchase purchase = new GooglePurchase(sku);
			_owned.Add(purchase);
			StandInCallbacks.Later(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
		}
		else
		{
			StandInCallbacks.Later(() => GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " not paid"));
		}
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = _owned.Find(p => p.productId == sku);
		if (purchase != null)
		{
			_owned.Remove(purchase);
			StandInCallbacks.Later(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
		}
		else
		{
			StandInCallbacks.Later(() => GoogleIABManager.RaiseConsumePurchaseFailed("No purchase of " + sku + " to consume"));
		}
	}
}

public static class GoogleIABManager
{
#pragma warning disable 0067	// never raised: billing is always supported here
	public static event Action<string> billingNotSupportedEvent;
	// never raised: the inventory is always answered
	public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore 0067
	public static event Action billingSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null)
			billingSupportedEvent();
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
			queryInventorySucceededEvent(purchases, skus);
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(purchase);
	}

	internal static void RaisePurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error);
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null)
			consumePurchaseSucceededEvent(purchase);
	}

	internal static void RaiseConsumePurchaseFailed(string error)
	{
		if (consumePurchaseFailedEvent != null)
			consumePurchaseFailedEvent(error);
	}
}

public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased
	}

	public string productId { get; private set; }
	public GooglePurchaseState purchaseState { get; private set; }

	internal GooglePurchase(string productId)
	{
		this.productId = productId;
		purchaseState = GooglePurchaseState.Purchased;
	}
}

public class GoogleSkuInfo
{
	public string productId { get; private set; }
	public string price { get; private set; }

	internal GoogleSkuInfo(string productId)
	{
		this.productId = productId;
		price = string.Empty;
	}
}
