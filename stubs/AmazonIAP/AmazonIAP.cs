// Stand-in for the Amazon in-app purchasing plugin: plain billing. Item data comes back for the
// skus asked about (no price is known here), a purchase always fails as unpaid, and purchase
// updates hold no receipts. Answers reach the game through AmazonIAPManager's events, raised by its
// receiver methods as the native side would call them.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmazonItem
{
	public string sku;
	public string price = string.Empty;
}

public class AmazonReceipt
{
	public string sku;

	public override string ToString()
	{
		return "AmazonReceipt " + sku;
	}
}

public static class AmazonIAP
{
	public static void initiateItemDataRequest(string[] skus)
	{
		List<AmazonItem> items = new List<AmazonItem>();
		foreach (string sku in skus) items.Add(new AmazonItem { sku = sku });
		AmazonIAPManager.itemDataRequestFinished(new List<string>(), items);
	}

	public static void initiateGetUserIdRequest()
	{
		AmazonIAPManager.onGetUserIdResponse(Environment.UserName);
	}

	public static void initiatePurchaseRequest(string sku)
	{
		AmazonIAPManager.purchaseFailed("FAILED: payment not completed for " + sku);
	}

	public static void initiatePurchaseUpdatesRequest()
	{
		AmazonIAPManager.purchaseUpdatesRequestSuccessful(new List<string>(), new List<AmazonReceipt>());
	}

	public static void Log(string message)
	{
		Debug.Log("AmazonIAP: " + message);
	}
}

public static class AmazonIAPManager
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;

	public static void itemDataRequestFinished(List<string> unavailableSkus, List<AmazonItem> availableItems)
	{
		if (itemDataRequestFinishedEvent != null) itemDataRequestFinishedEvent(unavailableSkus, availableItems);
	}

	public static void purchaseFailed(string reason)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(reason);
	}

	public static void purchaseUpdatesRequestSuccessful(List<string> revokedSkus, List<AmazonReceipt> receipts)
	{
		if (purchaseUpdatesRequestSuccessfulEvent != null) purchaseUpdatesRequestSuccessfulEvent(revokedSkus, receipts);
	}

	public static void onGetUserIdResponse(string userId)
	{
		if (onGetUserIdResponseEvent != null) onGetUserIdResponseEvent(userId);
	}
}
