/*
 * Wraps Google Play in-app billing in a static, poll-based message queue. Init loads the Android
 * product catalog from PurchaseItemData.xml, calls GoogleIAB.init and then waits for the
 * billing-supported or not-supported callback. On support it hooks the purchase and consume events
 * and queries inventory, and only a successful query (or debug mode) sets IsReady. Results reach
 * callers as MessageData entries appended to OutputMessageList, which callers read and empty with
 * ClearMessageData. Failures that need the user to dismiss an alert are parked in
 * _returnMessageDictionary by event type and moved to the output list only when that alert's "ok"
 * button event arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Xml;

public static class PurchaseUtility
{
	/// <summary>
	/// Values are cast to int and used both as MessageData.EventType and as keys of
	/// _returnMessageDictionary, so receivers of OutputMessageList depend on these exact numbers.
	/// </summary>
	public enum PurchaseEventType {
		PurchaseNotSupport = 0,
		PurchaseSupport = 1,
		QueryInventoryFailed = 2,
		PurchaseSuccess = 3,
		PurchaseFail = 4,
		ConsumeItemFail = 5,
		ConsumeItemSuccess = 6
	}

	/// <summary>
	/// Set only at the end of Init; it keeps Init from running twice and gates PurchaseItem,
	/// onPurchaseSuccess and InitStoreKit.
	/// </summary>
	private static bool _isInit = false;
	/// <summary>
	/// When true, Init forces IsReady to true and every PurchaseItem call also queues a fake
	/// PurchaseSuccess through SendDebugResult, alongside any real purchase it starts.
	/// </summary>
	private static bool _isDebug = false;
	/// <summary>
	/// Holds at most one pending message per PurchaseEventType; null means nothing is waiting.
	/// Failure callbacks fill a slot and the matching OK-button handler empties it.
	/// </summary>
	private static Dictionary<int,MessageData> _returnMessageDictionary = null;

	private static GooglePurchase _transaction = null;
	/// <summary>
	/// Both lists are replaced by the last successful inventory query.
	/// </summary>
	private static List<GoogleSkuInfo> _products = null;
	private static List<GooglePurchase> _purchasedItemList = null;
	private static string _marketKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	/// <summary>
	/// Sorted by the Index read from the XML, not by file order.
	/// </summary>
	public static List<PurchaseItemData> ItemList { get; private set; }
	/// <summary>
	/// True only after queryInventorySucceededEvent or in debug mode; queryInventoryFailedEvent
	/// sets it back to false, and PurchaseItem refuses to buy while it is false.
	/// </summary>
	public static bool IsReady { get; private set; }
	public static List<MessageData> OutputMessageList { get; private set; }

	/// <summary>
	/// Must run before any other member, since it creates ItemList, OutputMessageList and the
	/// pending-message table; ClearMessageData before Init throws a NullReferenceException.
	/// </summary>
	public static void Init()
	{
		if(false == _isInit)
		{
			IsReady = false;

			Utils.LogWarning ("PurchaseUtility.Init() Call");
			ItemList = new List<PurchaseItemData> ();
			// An exception while reading the XML leaves _isInit false, so a later Init call starts
			// over.
			ItemList = GetPurchaseItemListfromXml ();
			OutputMessageList = new List<MessageData> ();

			// Every event type is seeded with null so later indexer reads never throw
			// KeyNotFoundException; a null slot means no message is pending.
			_returnMessageDictionary = new Dictionary<int, MessageData>();
			_returnMessageDictionary.Add ((int)PurchaseEventType.PurchaseNotSupport, null);
			_returnMessageDictionary.Add ((int)PurchaseEventType.PurchaseSupport, null);
			_returnMessageDictionary.Add ((int)PurchaseEventType.QueryInventoryFailed, null);
			_returnMessageDictionary.Add ((int)PurchaseEventType.PurchaseSuccess, null);
			_returnMessageDictionary.Add ((int)PurchaseEventType.PurchaseFail, null);
			_returnMessageDictionary.Add ((int)PurchaseEventType.ConsumeItemFail, null);
			_returnMessageDictionary.Add ((int)PurchaseEventType.ConsumeItemSuccess, null);

			Utils.LogWarning ("PurchaseUtility.Init() : GoogleIAB.init(_marketKey) Call");
			GoogleIAB.init(_marketKey);
			// Setup continues asynchronously in InAppSupportReady or InAppNotSupport, depending on
			// which of these events the billing plugin raises.
			GoogleIABManager.billingSupportedEvent += InAppSupportReady;
			GoogleIABManager.billingNotSupportedEvent += InAppNotSupport;

			if(_isDebug)
			{
				IsReady = true;
			}
			
			Utils.LogWarning ("PurchaseUtility.Init() : EtceteraAndroid.initTTS() Call");
			EtceteraAndroid.initTTS ();
			
			_isInit = true;
		}
	}

	public static void ClearMessageData()
	{
		OutputMessageList.Clear ();
	}

	/// <summary>
	/// With Init done and IsReady true, it starts a Google purchase whose outcome arrives later via
	/// onPurchaseSuccess or onPurchaseFail. If not ready, it shows a connection alert whose OK
	/// press re-queries inventory. If Init was never called and debug is off, nothing happens.
	/// </summary>
	public static void PurchaseItem(PurchaseItemData item)
	{
		Utils.LogWarning ("PurchaseUtility.PurchaseItem()");
		Utils.LogWarning ("PurchaseUtility.PurchaseItem() Item:" + item.Id);
		if(_isInit)
		{
			if(IsReady)
			{
				Utils.LogWarning ("PurchaseUtility.PurchaseItem() Ready to Purchase");

				Utils.LogWarning ("PurchaseUtility.PurchaseItem() QueryInventory  Success");
				GoogleIAB.purchaseProduct(item.Id);
			}
			else
			{
				Utils.LogWarning ("PurchaseUtility.PurchaseItem() QueryInventory Fail");
				MessageData data = _returnMessageDictionary[(int)PurchaseEventType.QueryInventoryFailed];
				// The handler queues a message only if queryInventoryFailedEvent stored one;
				// otherwise an OK press does nothing and the handler stays subscribed.
				EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraQueryInventoryFailedOkPressed;
				EtceteraAndroid.showAlert ("Unable to Connect", "Please check your internet connection and try again.", "Ok");
			}
		}
		
		if(_isDebug)
		{
			Utils.LogWarning ("PurchaseUtility.PurchaseItem() Debug Purchase");
			SendDebugResult(item);
		}
	}

	/// <summary>
	/// Reads the Android element under the document's second top-level node (ChildNodes[1]). Each
	/// item needs Name, Id, Index, Quantity and Price children; a missing child throws
	/// NullReferenceException and a non-numeric Index, Quantity or Price throws FormatException.
	/// </summary>
	private static List<PurchaseItemData> GetPurchaseItemListfromXml()
	{
		Utils.LogWarning ("PurchaseUtility.GetPurchaseItemListfromXml() Call");
		List<PurchaseItemData> retList = new List<PurchaseItemData>();
		
		XmlDocument root = XML.LoadAppBundleXmlDocument ("PurchaseItemData.xml");
		XmlNodeList device_items = null;
		string device = string.Empty;
		device = "Android";
		device_items = root.ChildNodes [1] [device].ChildNodes;

		foreach (XmlNode item in device_items)
		{
			PurchaseItemData itemData = new PurchaseItemData();
			
			itemData.Name = item["Name"].InnerText;
			itemData.Id = item["Id"].InnerText;
			itemData.Index = Convert.ToInt32(item["Index"].InnerText);
			itemData.Quantity = Convert.ToInt32(item["Quantity"].InnerText);
			// Parsed as decimal and then narrowed to float, so "0.99" becomes 0.99f.
			itemData.Price = (float)Convert.ToDecimal(item["Price"].InnerText);
			
			Debug.LogWarning("PurchaseUtility.GetPurchaseItemListfromXml() Read data: " + itemData.Id);
			
			retList.Add(itemData);
		}

		// OrderBy is stable: items with Index 2, 1, 2 come out as 1 and then the two 2s in file
		// order.
		return retList.OrderBy(i=> i.Index).ToList();
	}

	/// <summary>
	/// Builds the same message shape as a real success, with Data holding the product id and then
	/// the PurchaseItemData, so receivers cannot tell the two apart.
	/// </summary>
	private static void SendDebugResult(PurchaseItemData item)
	{
		Utils.LogWarning ("PurchaseUtility.SendDebugResult()");
		Utils.LogWarning ("PurchaseUtility.SendDebugResult() ProductId: " + item.Id);

		MessageData data = new MessageData();
		data.From = (int)SendMessageProp.Sender.PurchaseUtility;
		data.To = (int)SendMessageProp.Sender.Main;
		data.EventType = (int)PurchaseEventType.PurchaseSuccess;
		List<object> msgData = new List<object> ();
		msgData.Add (item.Id);
		msgData.Add (item);
		data.Data = msgData;
		
		OutputMessageList.Add (data);
	}

	//-------------------------In App Message-------------------------//
	//OK Button press of not support.
	private static void onEtceteraInAppNotSupportOkPressed( string msg )
	{
		Utils.LogWarning("PurchaseUtility.onEtceteraInAppNotSupportOkPressed() call");

		// The button text is compared case-insensitively with "ok". A match with a pending message
		// moves it to the output queue, clears its slot and unsubscribes, so each alert yields at
		// most one message.
		if( msg.ToLowerInvariant() == "ok" && _returnMessageDictionary[(int)PurchaseEventType.PurchaseNotSupport]!=null)
		{
			OutputMessageList.Add(_returnMessageDictionary[(int)PurchaseEventType.PurchaseNotSupport]);
			Utils.LogWarning("PurchaseUtility.onEtceteraInAppNotSupportOkPressed() AddMessage To OutputList");
			_returnMessageDictionary[(int)PurchaseEventType.PurchaseNotSupport]=null;
			EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraInAppNotSupportOkPressed;
		}
	}

	//OK Button Press of Purchase Fail.
	private static void onEtceteraPurchaseFailOkPressed( string msg )
	{
		Utils.LogWarning("PurchaseUtility.onEtceteraPurchaseFailOkPressed() call");
		
		if( msg.ToLowerInvariant() == "ok" && _returnMessageDictionary[(int)PurchaseEventType.PurchaseFail]!=null)
		{
			OutputMessageList.Add(_returnMessageDictionary[(int)PurchaseEventType.PurchaseFail]);
			Utils.LogWarning("PurchaseUtility.onEtceteraPurchaseFailOkPressed() AddMessage To OutputList");
			_returnMessageDictionary[(int)PurchaseEventType.PurchaseFail]=null;
			EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraPurchaseFailOkPressed;
		}
	}

	//OK Button Press of Query Inventory Fail.
	private static void onEtceteraQueryInventoryFailedOkPressed( string msg )
	{
		Utils.LogWarning("PurchaseUtility.onEtceteraQueryInventoryFailedOkPressed() call");
		
		if( msg.ToLowerInvariant() == "ok" && _returnMessageDictionary[(int)PurchaseEventType.QueryInventoryFailed]!=null)
		{
			OutputMessageList.Add(_returnMessageDictionary[(int)PurchaseEventType.QueryInventoryFailed]);
			Utils.LogWarning("PurchaseUtility.onEtceteraQueryInventoryFailedOkPressed() AddMessage To OutputList");
			_returnMessageDictionary[(int)PurchaseEventType.QueryInventoryFailed]=null;
			EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraQueryInventoryFailedOkPressed;
			// Removes the inventory handlers before InitStoreKit subscribes them again, so a retry
			// does not leave two copies of each handler attached.
			GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;

			InitStoreKit();
		}
	}

	//-------------------------GoogleIAB Event-------------------------//
	private static void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent()");
		Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() GooglePlay.productListReceived total products: " + skus.Count);
		Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() purchases total products: " + purchases.Count);

		_purchasedItemList = purchases;
		_products = skus;

		Utils.LogWarning ("PurchaseUtility.queryInventorySucceededEvent() Google Skus Total : " + skus.Count);
		for(int i=0;i<skus.Count;i++)
		{
			Utils.LogWarning ("PurchaseUtility.queryInventorySucceededEvent() Google Skus Product[" + i + "].ProductId : " + skus[i].productId);
			Utils.LogWarning ("PurchaseUtility.queryInventorySucceededEvent() Google Skus Product[" + i + "].Price : " + skus[i].price);
		}

		Utils.LogWarning ("PurchaseUtility.queryInventorySucceededEvent() Google Purchase Total : " + purchases.Count);
		for(int i=0;i<purchases.Count;i++)
		{
			Utils.LogWarning ("PurchaseUtility.queryInventorySucceededEvent() Google purchases [" + i + "].ProductId : " + purchases[i].productId);
			Utils.LogWarning ("PurchaseUtility.queryInventorySucceededEvent() Google purchases [" + i + "].State : " + purchases[i].purchaseState);

			if(purchases[i].purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
			{
				Utils.LogWarning ("PurchaseUtility.queryInventorySucceededEvent() Google purchases [" + i + "] AutoConsume : " + purchases[i].productId);
				GoogleIAB.consumeProduct(purchases[i].productId);
			}
		}

		Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() Complete");
		IsReady = true;
	}
	
	/// <summary>
	/// Only parks the message and clears IsReady; the alert appears later, when PurchaseItem is
	/// called while not ready, and its OK press releases this message.
	/// </summary>
	private static void queryInventoryFailedEvent( string error )
	{
		Utils.LogWarning("PurchaseUtility.queryInventoryFailedEvent() Error:" + error);

		MessageData data = new MessageData();
		data.From = (int)SendMessageProp.Sender.PurchaseUtility;
		data.To = (int)SendMessageProp.Sender.Main;
		data.EventType = (int)PurchaseEventType.QueryInventoryFailed;
		List<object> msgData = new List<object> ();
		msgData.Add (error);
		data.Data = msgData;
		_returnMessageDictionary[(int)PurchaseEventType.QueryInventoryFailed] = data;
		IsReady = false;
	}

	/// <summary>
	/// Ignored before Init. A product id missing from ItemList leaves null in the second Data slot,
	/// so receivers must handle a null PurchaseItemData.
	/// </summary>
	private static void onPurchaseSuccess(GooglePurchase purchase)
	{
		if(_isInit)
		{
			Utils.LogWarning ("PurchaseUtility.onPurchaseSuccess()");
			Utils.LogWarning ("PurchaseUtility.onPurchaseSuccess() ProductId: " + purchase.productId);

			var itemData = ItemList.FirstOrDefault(i => i.Id == purchase.productId);

			MessageData data = new MessageData();
			data.From = (int)SendMessageProp.Sender.PurchaseUtility;
			data.To = (int)SendMessageProp.Sender.Main;
			data.EventType = (int)PurchaseEventType.PurchaseSuccess;
			List<object> msgData = new List<object> ();
			msgData.Add (purchase.productId);
			msgData.Add (itemData);
			data.Data = msgData;

			OutputMessageList.Add (data);

			// The consume result arrives through onConsumeSuccess or onConsumePurchaseFailed.
			GoogleIAB.consumeProduct(purchase.productId);
		}
	}

	/// <summary>
	/// Every failure is shown to the user as a cancellation alert, and its message reaches
	/// OutputMessageList only after OK is pressed. A second failure before that overwrites the
	/// stored message.
	/// </summary>
	private static void onPurchaseFail( string msg )
	{
		Utils.LogWarning("PurchaseUtility.onPurchaseFail()");
		Utils.LogWarning ("PurchaseUtility.onPurchaseFail() Error: " + msg);

		MessageData data = new MessageData();
		data.From = (int)SendMessageProp.Sender.PurchaseUtility;
		data.To = (int)SendMessageProp.Sender.Main;
		data.EventType = (int)PurchaseEventType.PurchaseFail;
		List<object> msgData = new List<object> ();
		msgData.Add (msg);
		data.Data = msgData;
		_returnMessageDictionary[(int)PurchaseEventType.PurchaseFail] = data;
		EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraPurchaseFailOkPressed;
		EtceteraAndroid.showAlert("Purchase Cancelled!","No money was removed from your account.", "Ok");
	}
	
	/// <summary>
	/// Unlike purchase failures, this one goes straight to the output queue without an alert.
	/// </summary>
	private static void onConsumePurchaseFailed(string error)
	{
		Utils.LogWarning("PurchaseUtility.onConsumePurchaseFailed()");
		Utils.LogWarning ("PurchaseUtility.onConsumePurchaseFailed() Error: " + error);

		MessageData data = new MessageData();
		data.From = (int)SendMessageProp.Sender.PurchaseUtility;
		data.To = (int)SendMessageProp.Sender.Main;
		data.EventType = (int)PurchaseEventType.ConsumeItemFail;;
		List<object> msgData = new List<object> ();
		msgData.Add (error);
		data.Data = msgData;

		OutputMessageList.Add (data);
	}

	/// <summary>
	/// Only logs; success is reported to callers when the purchase itself succeeds, not when it is
	/// consumed.
	/// </summary>
	private static void onConsumeSuccess(GooglePurchase purchase)
	{
		Utils.LogWarning("PurchaseUtility.onConsumeSuccess()");
		Utils.LogWarning ("PurchaseUtility.onConsumeSuccess() ProductId: " + purchase.productId);
	}

	/// <summary>
	/// Purchase and consume handlers are hooked before the inventory query starts.
	/// </summary>
	private static void InAppSupportReady()
	{
		Utils.LogWarning("PurchaseUtility.InAppSupportReady()");
		ActivateInAppPurchase();
		InitStoreKit();

	}

	/// <summary>
	/// Parks the message and waits for an alert button press; no alert is shown from here, so the
	/// message stays parked until some alert's OK event arrives.
	/// </summary>
	private static void InAppNotSupport( string error )
	{
		Utils.LogWarning ("PurchaseUtility.InAppNotSupport() Error: " + error);
		MessageData data = new MessageData();
		data.From = (int)SendMessageProp.Sender.PurchaseUtility;
		data.To = (int)SendMessageProp.Sender.Main;
		data.EventType = (int)PurchaseEventType.PurchaseNotSupport;
		List<object> msgData = new List<object> ();
		msgData.Add (error);
		data.Data = msgData;
		_returnMessageDictionary [(int)PurchaseEventType.PurchaseNotSupport] = data;

		EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraInAppNotSupportOkPressed;
	}

	/// <summary>
	/// Calls should be paired with DeActivateInAppPurchase; each extra call attaches another copy
	/// of every handler, so each event would then be handled once per copy.
	/// </summary>
	public static void ActivateInAppPurchase()
	{

		Utils.LogWarning("PurchaseUtility.ActivateInAppPurchase()");
		
		GoogleIABManager.purchaseSucceededEvent += onPurchaseSuccess;
		GoogleIABManager.purchaseFailedEvent += onPurchaseFail;
		GoogleIABManager.consumePurchaseFailedEvent += onConsumePurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += onConsumeSuccess;
	}
	
	public static void DeActivateInAppPurchase()
	{
		Utils.LogWarning("PurchaseUtility.DeActivateInAppPurchase()");
		
		GoogleIABManager.purchaseSucceededEvent -= onPurchaseSuccess;
		GoogleIABManager.purchaseFailedEvent -= onPurchaseFail;
		GoogleIABManager.consumePurchaseFailedEvent -= onConsumePurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent -= onConsumeSuccess;
	}

	/// <summary>
	/// Sends the catalog ids in ItemList order to the inventory query. The result comes back
	/// through the two handlers subscribed just after the call. Does nothing before Init.
	/// </summary>
	public static void InitStoreKit()
	{
		Utils.LogWarning("PurchaseUtility.InitAndroidStoreKit()");
		
		if(_isInit)
		{
			Utils.LogWarning("PurchaseUtility.InitAndroidStoreKit() AndroidVersion");
			Utils.LogWarning ("PurchaseUtility.InitAndroidStoreKit() ItemList Count:" + ItemList.Count);
			var prdIds = new string[ItemList.Count];
			for(int i = 0; i<ItemList.Count; i++)
			{
				Utils.LogWarning("PurchaseUtility.InitAndroidStoreKit() Product Id " + ItemList[i].Id);
				prdIds[i] = ItemList[i].Id;
			}
			GoogleIAB.queryInventory(prdIds);
			
			GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		}

	}

}
