/*
 * Holds the callbacks the Applicasa library calls when an asynchronous request finishes, plus the
 * static flags that carry those results to waiting coroutines. Each handler logs the outcome and
 * stores any returned data in ApplicasaMgr or downloadedFile. It then records success in a Status
 * flag and sets the matching Done flag last. ApplicasaActions coroutines clear a Done flag, start
 * a call with one of these methods as the callback, and poll that flag each frame. All flags are
 * process-wide, so one pair serves every caller of an operation.
 */
using UnityEngine;
using Applicasa;

public static class ApplicasaHandlers {
	public static bool getPromotionsDone		= false;
	public static bool showPromotionDone		= false;
	/// <summary>
	/// Status fields hold the last reported success and mean something only once the paired Done
	/// flag is true. They are not cleared when a call starts, so until Done is true again they
	/// still hold the previous result.
	/// </summary>
	public static bool deviceLoginStatus		= false;
	public static bool deviceLoginDone			= false;
	public static bool registerUserStatus		= false;
	public static bool registerUserDone			= false;
	public static bool initIAPStatus			= false;
	public static bool initIAPDone				= false;
	public static bool initStatus				= false;
	public static bool initDone					= false;
	public static bool validateCurrencyStatus	= false;
	public static bool validateCurrencyDone		= false;
	public static bool refreshStoreStatus		= false;
	public static bool refreshStoreDone			= false;
	public static bool saveUserStatus			= false;
	public static bool saveUserDone				= false;
	public static bool getVirtualCurrenciesStatus	= false;
	public static bool getVirtualCurrenciesDone	    = false;
	public static bool getVirtualGoodsStatus		= false;
	/// <summary>
	/// getVirtualGoodDone pairs with getVirtualGoodsStatus, despite the different spelling.
	/// </summary>
	public static bool getVirtualGoodDone			= false;
	public static bool purchaseVirtualCurrencyStatus= false;
	public static bool purchaseVirtualCurrencyDone	= false;
	public static bool giveVirtualCurrencyStatus= false;
	public static bool giveVirtualCurrencyDone	= false;
	public static bool useVirtualCurrencyStatus	= false;
	public static bool useVirtualCurrencyDone	= false;
	public static bool uploadFileStatus			= false;
	public static bool uploadFileDone			= false;
	public static bool downloadFileStatus		= false;
	public static bool downloadFileDone			= false;
	/// <summary>
	/// Bytes from the last FileCache load, or null after a failed one; the value stays until the
	/// next load completes.
	/// </summary>
	public static byte[] downloadedFile;
	public static bool useVirtualGoodStatus		= false;
	public static bool useVirtualGoodDone		= false;
	public static bool giveVirtualGoodStatus	= false;
	public static bool giveVirtualGoodDone		= false;
	public static bool purchaseVirtualGoodStatus= false;
	public static bool purchaseVirtualGoodDone	= false;
	
	/// <summary>
	/// MonoPInvokeCallback marks a static method that native code calls back into, which
	/// ahead-of-time compiled Unity builds need before such a method can be passed as a native
	/// callback.
	/// </summary>
	[MonoPInvokeCallback(typeof(Promotion.PromotionsAvailable))]
	public static void PromotionsAvailable(Promotion.PromotionArray promotionArrayPtr) {
		// The native promotion array is converted to managed objects before the flag is set, so a
		// poller that sees Done finds the new promotions already stored.
		ApplicasaMgr.promotions = Promotion.GetPromotionArray(promotionArrayPtr);
		getPromotionsDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Promotion.PromotionResultDelegate))]
	public static void PromoResult(PromotionAction promoAction, PromotionResult result, PromotionResultInfo info) {
		Debug.Log(result);
		Debug.Log(info.stringResult);
		// Only logs; the action and result are not stored, so pollers learn only that the
		// promotion finished.
		showPromotionDone = true;
	}
	
	/// <summary>
	/// Every handler of this four-argument shape uses only success and error. The item id and
	/// action arguments are ignored throughout.
	/// </summary>
	[MonoPInvokeCallback(typeof(Action))]
	public static void HandleDeviceLogin(bool success, Error error, string itemID, Actions action) {
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Applicasa Device Logged In");
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Applicasa Device didn't Log In");
		}
		// Status is written before Done, so a coroutine that sees Done reads the new status.
		// LoginDevice depends on this order to decide whether to register.
		deviceLoginStatus = success;
		deviceLoginDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Action))]
	public static void HandleRegisterUser(bool success, Error error, string itemID, Actions action) {
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Applicasa User Registered");
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Applicasa User failed to register : "+ error.Message);
		}
		registerUserStatus = success;
		registerUserDone = true;
	}

	[MonoPInvokeCallback(typeof(Manager.CallbackInitializeIAP))]
	public static void HandleInitIAP(bool success, Error error) {
		Debug.Log("Applicasa Init IAP : " + success);
		// Initialization results follow the same Status-then-Done order as the other handlers.
		initIAPStatus = success;
		initIAPDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Manager.CallbackInitialize))]
	public static void HandleInit(bool success, Error error) {
		Debug.Log("Applicasa Init : " + success);
		initStatus = success;
		initDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Manager.CallbackInitializeIAP))]
	public static void HandleRevalidateCurrency(bool success, Error error) {
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Revalidate IAP Finish ");
		}
		else {
			// On failure the current IAP status from Core is logged alongside the message.
			Debug.Log("Revalidate Failed " + Core.IAPStatus());
		}
		validateCurrencyStatus = success;
		validateCurrencyDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Manager.CallbackInitializeIAP))]
	public static void HandleRefreshStore(bool success, Error error) {
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Refresh IAP Finish ");
		}
		else {
			Debug.Log("Refresh Failed " + Core.IAPStatus());
		}
		refreshStoreStatus = success;
		refreshStoreDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Action))]
	public static void HandleSaveUser(bool success, Error error, string itemID, Actions action) {
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": User saved");
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": User didn't saved " + error.Message);
		}
		saveUserStatus = success;
		saveUserDone = true;
	}
	
	[MonoPInvokeCallback(typeof(VirtualCurrency.GetVirtualCurrencyArrayFinished))]
	public static void HandleGetVirtualCurrencies(bool success, Error error, VirtualCurrency.VirtualCurrencyArray virtualCurrencyArrayPtr){
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Get virtual currencies success");
			// The currency list is replaced only on success; after a failure
			// ApplicasaMgr.virtualCurrencies keeps its previous array.
			ApplicasaMgr.virtualCurrencies = VirtualCurrency.GetVirtualCurrencyArray(virtualCurrencyArrayPtr);
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Get virtual currency error " + error.Id + "-" + error.Message);
		}
		getVirtualCurrenciesStatus = success;
		getVirtualCurrenciesDone = true;
	}
	
	[MonoPInvokeCallback(typeof(VirtualGood.GetVirtualGoodArrayFinished))]
	public static void HandleGetVirtualGood(bool success, Error error, VirtualGood.VirtualGoodArray virtualGoodArrayPtr) {
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Get virtual goods success");
			// The goods list is likewise replaced only on success, and the count is logged after
			// conversion.
			ApplicasaMgr.virtualGoods = VirtualGood.GetVirtualGoodArray(virtualGoodArrayPtr);
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Virtual Goods item count = " + ApplicasaMgr.virtualGoods.Length);
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Get virtual good error " + error.Id + "-" + error.Message);
		}
		getVirtualGoodsStatus = success;
		getVirtualGoodDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Action))]
	public static void HandlePurchaseVirtualCurrency(bool success, Error error, string itemId, Actions action) {
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Store Purchase success");
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Store Purchase error: " + error.Id + "-" + error.Message);
		}
		purchaseVirtualCurrencyStatus = success;
		purchaseVirtualCurrencyDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Action))]
	public static void HandleGiveVirtualCurrency(bool success, Error error, string itemId, Actions action) {
		if(success) {
			Debug.Log("GiveVirtualCurrency succeed");
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Currency Give error: " + error.Id + "-" + error.Message);
		}
		giveVirtualCurrencyStatus = success;
		giveVirtualCurrencyDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Action))]
	public static void HandleUseVirtualCurrency(bool success, Error error, string itemId, Actions action) {
		if(success) {
			Debug.Log("UseVirtualCurrency succeed");
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Currency Use error: " + error.Id + "-" + error.Message);
		}
		useVirtualCurrencyStatus = success;
		useVirtualCurrencyDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Action))]
	public static void HandleUploadFile(bool success, Error error, string itemId, Actions action) {
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": SaveGame Upload suceed.");
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": SaveGame Upload error: " + error.Id + "-" + error.Message);
		}
		uploadFileStatus = success;
		uploadFileDone = true;
	}
	
	[MonoPInvokeCallback(typeof(FileCache.GetFileData))]
	public static void HandleDownloadFile(bool success, Error error, FileCache.ByteArray bytes) {
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Loading SaveGame success");
			// The native byte wrapper is converted into a managed array before downloadFileDone is
			// set, so DownloadFile's caller finds it ready.
			downloadedFile = FileCache.GetByteArray(bytes);
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Loading SaveGame error: " + error.Id + "-" + error.Message);
			// Cleared on failure so that bytes from an earlier load are not mistaken for this
			// load's result.
			downloadedFile = null;
		}
		downloadFileStatus = success;
		downloadFileDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Action))]
	public static void HandleUseVirtualGood(bool success, Error error, string itemId, Actions action) {
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Good use success");
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Good use error: " + error.Id + "-" + error.Message);
		}
		useVirtualGoodStatus = success;
		useVirtualGoodDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Action))]
	public static void HandleGiveVirtualGood(bool success, Error error, string itemId, Actions action) {
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Store Give success");
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Store Give error: " + error.Id + "-" + error.Message);
		}
		giveVirtualGoodStatus = success;
		giveVirtualGoodDone = true;
	}
	
	[MonoPInvokeCallback(typeof(Action))]
	public static void HandlePurchaseVirtualGood(bool success, Error error, string itemId, Actions action) {
		if(success) {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Store Good Purchase success");
		}
		else {
			Debug.Log("LiLog_Unity " + System.DateTime.Now.ToShortTimeString() + ": Store Give error: " + error.Id + "-" + error.Message);
		}
		purchaseVirtualGoodStatus = success;
		// Done is set last, matching every other handler, so PurchaseVirtualGood's wait ends only
		// after the status is written.
		purchaseVirtualGoodDone = true;
	}
}
