/*
 * Runs each Applicasa user, store and file operation as a Unity coroutine, so callers can yield on
 * it until the result arrives. Most methods clear a Done flag in ApplicasaHandlers, start the
 * library call with one of that class's handlers as the callback, then yield once per frame until
 * the handler sets the flag. Afterwards the matching Status flag or data field holds the outcome.
 * Because the flags are shared static state, two overlapping runs of the same operation would
 * reset and wait on one flag. SetHighestProgress is different: it only compares level ids and
 * writes the local user object, with no callback or waiting.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Applicasa;
using Action = Applicasa.Action;

public class ApplicasaActions {
	
	/*! @brief login user by device identifier
	 *  @remarks try to login users device.
	 *	@remarks if user with device username doesn't exists, create it.
	 *	@remarks after login attemp succeeded, update local user object as logged in user
	 */
	public static IEnumerator LoginDevice() {
		if(ApplicasaMgr.User.UserIsRegistered) {
			Debug.LogWarning("Already Login user");
		}
		else {
			yield return new WaitForSeconds(0.5f);
			// The flag must be cleared before the call starts. The handler may fire before the
			// loop runs, and a leftover true from an earlier call would end the wait at once.
			ApplicasaHandlers.deviceLoginDone = false;
			Applicasa.User.Login(SystemInfo.deviceUniqueIdentifier, "password", new Action(ApplicasaHandlers.HandleDeviceLogin));
			while(!ApplicasaHandlers.deviceLoginDone) {
				yield return new WaitForEndOfFrame();
			}
			// deviceLoginStatus is read only after deviceLoginDone is true. Any failed login falls
			// through to registering with the same device id and password.
			if(!ApplicasaHandlers.deviceLoginStatus) {
				ApplicasaHandlers.registerUserDone = false;
				ApplicasaMgr.User.Register(SystemInfo.deviceUniqueIdentifier, "password", new Action(ApplicasaHandlers.HandleRegisterUser));
				while(!ApplicasaHandlers.registerUserDone)
				{
					yield return new WaitForEndOfFrame();
				}
				// A failed registration is only logged and the coroutine still ends normally, so a
				// caller that needs the outcome has to check registerUserStatus or
				// UserIsRegistered itself.
				if (!ApplicasaHandlers.registerUserStatus) {
					Debug.LogError("Failed to register user !");
				}
			}
			yield return new WaitForSeconds(2);
		}
	}

	/*! @brief get local user balance
	 *  @remarks get info from core and update balance label
	 */
	public static IEnumerator UpdateBalance() {
		// The balance work is done synchronously by GlobalConfig; the coroutine then yields one
		// frame and ends.
		GlobalConfig.Instance.UpdateBalance();
		yield return new WaitForEndOfFrame();
	}

	public static IEnumerator RevalidateCurrency() {
		ApplicasaHandlers.validateCurrencyDone = false;
		// There is no wait loop here. The enumerator the library returns is handed back, so the
		// caller's coroutine runs it. validateCurrencyDone is cleared so that
		// HandleRevalidateCurrency can mark completion for anything polling it.
		return Applicasa.IAP.RevalidateVirtualCurrency(new Manager.CallbackInitializeIAP(ApplicasaHandlers.HandleRevalidateCurrency));
	}
	
	public static IEnumerator RefreshStore()
	{
		ApplicasaHandlers.refreshStoreDone = false;
		// Follows the same pattern as RevalidateCurrency, with refreshStoreDone set later by
		// HandleRefreshStore.
		return Applicasa.IAP.RefreshStore(new Manager.CallbackInitializeIAP(ApplicasaHandlers.HandleRefreshStore));
	}

	public static IEnumerator SaveUser () {
		// With no current user nothing is saved, the coroutine ends at once, and saveUserDone is
		// left as it was.
		if(ApplicasaMgr.User != null) {
			ApplicasaHandlers.saveUserDone = false;
			ApplicasaMgr.User.Save(new Action(ApplicasaHandlers.HandleSaveUser));
			while(!ApplicasaHandlers.saveUserDone) {
				yield return new WaitForEndOfFrame();
			}
		}
	}
	
	public static IEnumerator GetVirtualCurrencies() {
		ApplicasaHandlers.getVirtualCurrenciesDone = false;
		Applicasa.IAP.GetVirtualCurrencies(new VirtualCurrency.GetVirtualCurrencyArrayFinished(ApplicasaHandlers.HandleGetVirtualCurrencies));
		while(!ApplicasaHandlers.getVirtualCurrenciesDone) {
			yield return new WaitForEndOfFrame();
		}
	}
	
	
	public static IEnumerator GetVirtualGoods() {
		ApplicasaHandlers.getVirtualGoodDone = false;
		// VirtualGoodType.All asks for every type. On success the handler stores the converted
		// array in ApplicasaMgr.virtualGoods.
		Applicasa.IAP.GetVirtualGoods(VirtualGoodType.All, new VirtualGood.GetVirtualGoodArrayFinished(ApplicasaHandlers.HandleGetVirtualGood));
		while(!ApplicasaHandlers.getVirtualGoodDone) {
			yield return new WaitForEndOfFrame();
		}
	}
	
	public static IEnumerator PurchaseVirtualCurrency(VirtualCurrency item) {
		ApplicasaHandlers.purchaseVirtualCurrencyDone = false;
		Applicasa.IAP.BuyVirtualCurrency(item, new Action(ApplicasaHandlers.HandlePurchaseVirtualCurrency));
		while(!ApplicasaHandlers.purchaseVirtualCurrencyDone) {
			yield return new WaitForEndOfFrame();
		}
	}
	
	public static IEnumerator GiveVirtualCurrency(int amount, Currency kind) {
		ApplicasaHandlers.giveVirtualCurrencyDone = false;
		IAP.GiveCurrency(amount, kind, new Action(ApplicasaHandlers.HandleGiveVirtualCurrency));
		while(!ApplicasaHandlers.giveVirtualCurrencyDone) {
			yield return new WaitForEndOfFrame();
		}
	}
	
	public static IEnumerator UseVirtualCurrency(int amount, Currency kind) {
		ApplicasaHandlers.useVirtualCurrencyDone = false;
		IAP.UseCurrency(amount, kind, new Action(ApplicasaHandlers.HandleUseVirtualCurrency));
		while(!ApplicasaHandlers.useVirtualCurrencyDone) {
			yield return new WaitForEndOfFrame();
		}
	}
	
	public static IEnumerator PurchaseVirtualGood(VirtualGood item, int amount, Currency kind) {
		ApplicasaHandlers.purchaseVirtualGoodDone = false;
		Applicasa.IAP.BuyVirtualGood(item, amount, kind, new Action(ApplicasaHandlers.HandlePurchaseVirtualGood));
		while(!ApplicasaHandlers.purchaseVirtualGoodDone) {
			yield return new WaitForEndOfFrame();
		}
	}
	
	public static IEnumerator GiveVirtualGood(VirtualGood item, int amount) {
		ApplicasaHandlers.giveVirtualGoodDone = false;
		Applicasa.IAP.GiveVirtualGood(item, amount, new Action(ApplicasaHandlers.HandleGiveVirtualGood));
		while(!ApplicasaHandlers.giveVirtualGoodDone) {
			yield return new WaitForEndOfFrame();
		}
	}
	
	public static IEnumerator UseVirtualGood(VirtualGood item, int amount) {
		// A good with a related virtual good is treated as a pack and refused. Only goods whose
		// related id is null or empty are used.
		if(string.IsNullOrEmpty(item.VirtualGoodRelatedVirtualGood)) {
			ApplicasaHandlers.useVirtualGoodDone = false;
			Applicasa.IAP.UseVirtualGood(item, amount, new Action(ApplicasaHandlers.HandleUseVirtualGood));
			while(!ApplicasaHandlers.useVirtualGoodDone) {
				yield return new WaitForEndOfFrame();
			}
		}
		else {
			Debug.LogWarning("Can't use pack of virtual good");
		}
	}
	
	public static IEnumerator UploadFile(byte[] data, Fields field, AMAZON_FILE_TYPES fileType, string ext) {
		if(ApplicasaMgr.User != null) {
			ApplicasaHandlers.uploadFileDone	  = false;
	        ApplicasaMgr.User.UploadFile(data, field, fileType, ext, new Action(ApplicasaHandlers.HandleUploadFile));
			while(!ApplicasaHandlers.uploadFileDone) {
				yield return new WaitForEndOfFrame();
			}
		}
	}

	public static IEnumerator DownloadFile(string url) {
		ApplicasaHandlers.downloadFileDone = false;
		// The bytes come through FileCache. When the wait ends, ApplicasaHandlers.downloadedFile
		// holds them, or null if the load failed.
		FileCache.GetCachedData(url, new FileCache.GetFileData(ApplicasaHandlers.HandleDownloadFile));
		while(!ApplicasaHandlers.downloadFileDone) {
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Keeps UserHighestLevel at the furthest id of the form world_level. Each id splits on '_'
	/// into an integer world and a level that is either an integer or the word boss, which ranks as
	/// 100. The new id replaces the stored one when its world is higher, or when the worlds are
	/// equal and its level is higher. Example: stored 2_boss gives (2,100); 2_5 gives (2,5) and is
	/// rejected, while 3_1 gives (3,1) and replaces it.
	/// </summary>
	public static IEnumerator SetHighestProgress( string levelId ) {
		if(ApplicasaMgr.User != null) {

			string higher = ApplicasaMgr.User.UserHighestLevel;
			// 4_b3 is handled as the terminal id. Once it is stored nothing replaces it, and it is
			// written directly because its level part would otherwise fail the parse below.
			if( higher == "4_b3" ) { yield break; } //all is complete... no point continuing
			if( levelId == "4_b3" ) {  //last level will not be saved... but all is complete so set this as highest
				ApplicasaMgr.User.UserHighestLevel = levelId;
				Debug.Log( "Setting highest level : " + levelId );
				yield break;
			}

			string[] names = levelId.Split( '_' );
			if( names.Length != 2 ) { Debug.LogError( "Invalid level id : " + levelId ); yield break; }

			int inputWorld = 0;
			int inputLevel = 0;

			try { inputWorld = int.Parse( names[0] ); }catch { Debug.LogError( "Invalid input, cannot parse world number : " + levelId ); yield break; }

			try {
				inputLevel = int.Parse( names[1] );
			} catch { //only boss levels have letters in them
				if( names[1] != "boss" ) {
					Debug.Log( "Not main flow level : " + levelId );
					yield break;
				}
				inputLevel = 100;
			}

			/////////////////////// from here on we are either main flow or boss!!!

			if( string.IsNullOrEmpty( higher ) ) { 
				// With no stored value, the first main-flow or boss id becomes the highest.
				ApplicasaMgr.User.UserHighestLevel = levelId;
				Debug.Log( "Setting highest level : " + levelId );
				yield break;
			}

			string[] higherNames = higher.Split( '_' );
			if( higherNames.Length != 2 ) {
				// A stored id without exactly two parts is overwritten by the valid input rather
				// than blocking progress.
				ApplicasaMgr.User.UserHighestLevel = levelId;
                Debug.LogError( "Invalid highest id : " + higher );
				Debug.Log( "Setting highest level : " + levelId );
				yield break;
			}

			int highestWorld = 0;
			int highestLevel = 0;
			// Set by a parse failure in either part, so a malformed stored id is overwritten in
			// one place below.
			bool invalidHighest = false;

			try { highestWorld = int.Parse( higherNames[0] ); }
			catch { Debug.LogError( "Invalid input, cannot parse world number : " + levelId ); invalidHighest = true; }

			try {
				highestLevel = int.Parse( higherNames[1] );
			} catch {
				if( higherNames[1] != "boss" ) {
					Debug.Log( "Not main flow level : " + levelId );
					invalidHighest = true;
				} else {
					highestLevel = 100;
				}
			}

			if( invalidHighest ) {
				ApplicasaMgr.User.UserHighestLevel = levelId;
                Debug.LogError( "Invalid highest id : " + higher );
				Debug.Log( "Setting highest level : " + levelId );
				yield break;
			}

			bool replace = false;

			// An equal world and level does not replace, so reporting the current highest again
			// changes nothing.
			if( inputWorld > highestWorld ) { replace = true; }
			else if( inputWorld == highestWorld && inputLevel > highestLevel ) { replace = true; }

			if( replace ) {
				ApplicasaMgr.User.UserHighestLevel = levelId;
				Debug.Log( "Setting new highest : " + levelId );
			} else {
				Debug.Log( "Current highest " + highestLevel + "remains." );
			}
		}
	}

	public static IEnumerator SetUserSaveTime( DateTime time ) {
		// No save is started here; SaveUser is the shown way to save the user object.
		ApplicasaMgr.User.UserSaveTime = time;
		yield break;
	}


}
