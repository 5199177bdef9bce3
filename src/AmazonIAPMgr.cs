/*
 * Keeps the Amazon in-app purchase state for the game. Init asks the store for item data on a
 * fixed SKU list and for the user id. The handlers attached in Awake store the answers in static
 * fields and pass purchase results to PurchaseMgr and ApplicasaMgr. The static getters return null
 * until the matching response arrives.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AmazonIAPMgr : MonoBehaviour
{
	/// <summary>
	/// SKU identifiers sent in the item data request; the store's reply splits them into available
	/// items and unavailable SKUs.
	/// </summary>
	private static string[] skus = new string[] 
	{
		"Passionate",
		"Romantic",
		"Gentleman",
		"SuperFlowerPack",
		"TrueLovePack",
		"Paradise_Beach",
		"Enchanted_Forest",
		"Flowers_Multiplier",
		"Haunted_Forest",
		"Wonderland",
	};
	
	/// <summary>
	/// These stay null until itemDataRequestFinishedEvent or onGetUserIdResponseEvent fills them,
	/// so callers of the getters must handle null.
	/// </summary>
	private static List<AmazonItem> availableItems = null;
	private static List<string> unavailableSkus = null;
	private static string userId = null;

	public static List<AmazonItem> AvailableItems
	{
		get { return availableItems; }
	}
	public static List<string> UnavailableSkus
	{
		get { return unavailableSkus; }
	}
	public static string UserId
	{
		get { return userId;}
	}
	/// <summary>
	/// Both requests are answered asynchronously through AmazonIAPManager events, which reach this
	/// class only while an instance has run Awake and not yet OnDestroy.
	/// </summary>
	public static void Init() {
		Debug.Log("Init Amazon IAP");
		AmazonIAP.initiateItemDataRequest(skus);
		AmazonIAP.initiateGetUserIdRequest();
	}

	
	void Awake() {
		AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
		AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
		AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
		AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
		AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
		AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
		AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
		AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
	}

	
	void OnDestroy() {
		AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
		AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
		AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
		AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
		AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
		AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
		AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
		AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;
	}
	


	void itemDataRequestFailedEvent() {
		AmazonIAP.Log("itemDataRequestFailedEvent");
	}
	
	
	void itemDataRequestFinishedEvent( List<string> _unavailableSkus, List<AmazonItem> _availableItems ) {
		availableItems = _availableItems;
		unavailableSkus = _unavailableSkus;

		// Loads the store's item list into PurchaseMgr as soon as the reply arrives.
		PurchaseMgr.LoadAmazonIAP(availableItems);
		AmazonIAP.Log( "itemDataRequestFinishedEvent. unavailable skus: " + unavailableSkus.Count + ", avaiable items: " + availableItems.Count );
	}
	
	
	void purchaseFailedEvent( string reason ) {
		AmazonIAP.Log("purchaseFailedEvent: " + reason);

		// An already-entitled answer is reported as a successful purchase of the last SKU
		// PurchaseMgr requested; any other reason reports failure with an empty SKU.
		if (reason == "Already Entitled")
		{
			ApplicasaMgr.instance.OnAmazonCurrencyPurchased(true, PurchaseMgr.lastSkuCalled);
		}
		else
		{
			ApplicasaMgr.instance.OnAmazonCurrencyPurchased(false, string.Empty);
		}
	}
	
	
	void purchaseSuccessfulEvent( AmazonReceipt receipt ) {
		AmazonIAP.Log("purchaseSuccessfulEvent: " + receipt);
		
		// Success is reported with the SKU from the receipt rather than the last requested one.
		ApplicasaMgr.instance.OnAmazonCurrencyPurchased(true, receipt.sku);
	}
	
	
	void purchaseUpdatesRequestFailedEvent() {
		AmazonIAP.Log("purchaseUpdatesRequestFailedEvent");
	}
	
	
	/// <summary>
	/// Revoked SKUs are only counted in the log. Each receipt is matched to a Purchase by its SKU
	/// and restored with RecoverPurchase, skipping receipts that are null, have an empty SKU, have
	/// no matching purchase, or whose purchase is already Bought.
	/// </summary>
	void purchaseUpdatesRequestSuccessfulEvent( List<string> revokedSkus, List<AmazonReceipt> receipts ) {
		AmazonIAP.Log( "purchaseUpdatesRequestSuccessfulEvent. revoked skus: " + revokedSkus.Count );
		AmazonIAP.Log( "purchaseUpdatesRequestSuccessfulEvent. receipt skus: " + receipts.Count );

		foreach (AmazonReceipt receipt in receipts)
		{
			if (receipt != null && !string.IsNullOrEmpty(receipt.sku))
			{
				Debug.Log(receipt.sku);

				Purchase purchase = PurchaseMgr.GetPurchaseByAmazonID(receipt.sku);
				if (purchase != null && !purchase.Bought)
				{
					purchase.RecoverPurchase();
				}
				else
				{
					Debug.Log("Purchase not found or already Bought");
				}
			}
			else
			{
				Debug.Log("Invalid receipt");
			}
		}
	}


	void onSdkAvailableEvent( bool isTestMode ) {
		AmazonIAP.Log("onSdkAvailableEvent. isTestMode: " + isTestMode);
	}


	void onGetUserIdResponseEvent( string id ) {
		userId = id;
		AmazonIAP.Log("onGetUserIdResponseEvent: " + userId);
	}
}
