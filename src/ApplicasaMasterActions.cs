/*
 * Drives the online start-up, save and restore flow as coroutines. Every public coroutine first
 * waits on the shared processing flag, so only one runs at a time. Each remote call is queued
 * through ApplicasaActionMgr.Do with a callback that sets a static flag, and the coroutine polls
 * that flag once per frame. LoadGame ends by splitting the fetched goods and currencies into the
 * game's store managers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Applicasa;

public class ApplicasaMasterActions
{
	#region Actions

	/// <summary>
	/// Shared gate: each public coroutine waits until it is false, sets it, and clears it when
	/// finished, so Initialize, DeviceLogin, SavingGame and LoadGame never overlap.
	/// </summary>
	static bool processing = false;

	static bool goodDone;
	
	/// <summary>
	/// Set just before an alert opens and cleared by OnConfirm when the player dismisses it; the
	/// coroutine polls it to pause until then.
	/// </summary>
	static bool waitingConfirm;

	static void OnConfirm()
	{
		waitingConfirm = false;
	}

	static void OnGetGoodsDone()
	{
		goodDone = true;
	}

	static bool waitingLoginDevice;

	static void OnLoginDeviceDone()
	{
		waitingLoginDevice = false;
	}

	public static IEnumerator Initialize()
	{
		while(processing)
		{
			yield return new WaitForEndOfFrame();
		}
		
		processing = true;
		
		// The gate must be released before leaving, or every later coroutine would spin forever in
		// its wait loop.
		if(ApplicasaMgr.Initialized)
		{
			Debug.LogWarning("Already Initialized");
			processing = false;
			yield break;
		}
		
		// The key is written only after initialization succeeds, so the connectivity probe runs
		// only until the first success.
		if(!PlayerPrefs.HasKey("ApplicasaInit"))
		{
			bool connected = false;
			// Retries the request until it returns without error; each failure shows the warning
			// and waits for the player to dismiss it before trying again.
			while(!connected)
			{
				WWW www = new WWW("http://www.google.com");
				yield return www;
				
				if(!string.IsNullOrEmpty(www.error))
				{
					waitingConfirm = true;
					UIAlert.Alert.OpenAlert(Localization.Localize("connection_initialization_warning"), OnConfirm);
					while(waitingConfirm)
					{
						yield return new WaitForEndOfFrame();
					}
				}				
				else
				{
					connected = true;
				}
			}
		}
		
		while(!ApplicasaMgr.Initialized)
		{					
			// Cleared before each dispatch so the wait below cannot be satisfied by a previous
			// attempt's completion.
			ApplicasaHandlers.initIAPDone = false;
			
			ApplicasaActionMgr.Do(Applicasa.Manager.initApplicasaIAP(ApplicasaHandlers.HandleInitIAP));
			
			while(!ApplicasaHandlers.initIAPDone)
			{
				yield return new WaitForEndOfFrame();
			}
			
			// If the purchase-enabled init fails, falls back to a plain init; if that fails too,
			// the player is warned and the outer loop retries from the purchase-enabled init.
			if(!ApplicasaHandlers.initIAPStatus)
			{
				Debug.LogWarning("Failed to init IAP, trying normal Init");
				
				ApplicasaHandlers.initDone = false;
	
				ApplicasaActionMgr.Do(Applicasa.Manager.initApplicasa(ApplicasaHandlers.HandleInit));
				
				while(!ApplicasaHandlers.initDone)
				{
					yield return new WaitForEndOfFrame();
				}
				
				if(!ApplicasaHandlers.initStatus)
				{
					Debug.LogError("Failed to init Applicasa");
					waitingConfirm = true;
					UIAlert.Alert.OpenAlert(Localization.Localize("connection_initialization_warning"), OnConfirm);
					while(waitingConfirm)
					{
						yield return new WaitForEndOfFrame();
					}
				}
				else
				{
					ApplicasaMgr.Initialized = true;
				}
			}
			else
			{
				ApplicasaMgr.Initialized = true;
				ApplicasaMgr.InitializedWithIAP = true;
			}
		}

		PlayerPrefs.SetInt("ApplicasaInit",1);
		PlayerPrefs.Save();
		
		while(!ApplicasaMgr.User.UserIsRegistered)
		{
			waitingLoginDevice = true;
			ApplicasaActionMgr.Do(ApplicasaActions.LoginDevice(), OnLoginDeviceDone);
			while(waitingLoginDevice)
			{
				yield return new WaitForEndOfFrame();
			}
			
			// The warning is shown only when device login, user registration and the registered
			// state all show failure; otherwise the loop simply retries.
			if(!ApplicasaHandlers.deviceLoginStatus && !ApplicasaHandlers.registerUserStatus && !ApplicasaMgr.User.UserIsRegistered)
			{
				waitingConfirm = true;
				UIAlert.Alert.OpenAlert(Localization.Localize("connection_initialization_warning"), OnConfirm);
				while(waitingConfirm)
				{
					yield return new WaitForEndOfFrame();
				}
			}
		}
		// Only the goods request is awaited; the currency request is queued first but its
		// completion is not checked here.
		goodDone = false;
		ApplicasaActionMgr.Do(ApplicasaActions.GetVirtualCurrencies());
		ApplicasaActionMgr.Do(ApplicasaActions.GetVirtualGoods(), OnGetGoodsDone);
		
		while(!goodDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		processing = false;
		
	}
	
	static bool deviceLogIn;
	
	static void OnDeviceLoginDone()
	{
		deviceLogIn = true;
	}
	
	/// <summary>
	/// Only logs when there is no user or the user is already registered; otherwise it waits on the
	/// balance callback queued after the login request.
	/// </summary>
	public static IEnumerator DeviceLogin()
	{
		while(processing)
		{
			yield return new WaitForEndOfFrame();
		}
		
		processing = true;
		
		if(ApplicasaMgr.User != null && !ApplicasaMgr.User.UserIsRegistered)
		{
			deviceLogIn = false;
			
			ApplicasaActionMgr.Do(ApplicasaActions.LoginDevice());
			ApplicasaActionMgr.Do(ApplicasaActions.UpdateBalance(), OnDeviceLoginDone);
			while(!deviceLogIn)
			{
				yield return new WaitForEndOfFrame();
			}
			
			if(ApplicasaHandlers.deviceLoginStatus)
			{
				Debug.Log("Log to device !");
			}
			else
			{
				Debug.LogError("Failed to log to device");
			}
		}
		else
		{
			Debug.Log("Already registered device");
		}
		
		processing = false;
		
	}	
	
	public static bool uploadFileDone;
	
	static void OnUploadCompleted()
	{
		uploadFileDone = true;
	}
	
	public static bool saving = false;
	
	public static bool saveCompleted;
	
	static void OnSaveCompleted()
	{
		saveCompleted = true;
	}
		
	public static IEnumerator SavingGame()
	{
		while(processing)
		{
			yield return new WaitForEndOfFrame();
		}
		
		processing = true;
		
		while(saving)
		{
			yield return new WaitForEndOfFrame();
		}
		
		saving = true;
		
		Debug.Log("Starting saving game");
		
		uploadFileDone = false;

		// Uploads only when the local save succeeds and leaves its bytes in lastSaveBytes;
		// otherwise the error is logged and nothing is sent.
		if(SaveGame.Save() && SaveGame.lastSaveBytes != null)
		{
			DateTime saveTime = DateTime.UtcNow;		
			ApplicasaActionMgr.Do(ApplicasaActions.UploadFile(SaveGame.lastSaveBytes, Fields.UserSaveGame, AMAZON_FILE_TYPES.TEXT, ".sgb"), OnUploadCompleted);
			
			while(!uploadFileDone)
			{
				yield return new WaitForEndOfFrame();
			}
			
			if(ApplicasaHandlers.uploadFileStatus)
			{
				Debug.Log("upload Sucessful");
				
				// The save time is recorded and the user saved only after a successful upload;
				// LoadGame later compares this time with the local save time to pick the newer
				// copy.
				ApplicasaActionMgr.Do(ApplicasaActions.SetUserSaveTime(saveTime));
				
				saveCompleted = false;
				ApplicasaActionMgr.Do(ApplicasaActions.SaveUser(), OnSaveCompleted);
				while(!saveCompleted)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			else
			{
				Debug.LogWarning("upload Failed");
			}
		}
		else
		{
			Debug.LogError("Save Failed !");
		}
		
		Debug.Log("Saving game done");
		
		saving = false;
		
		processing = false;
		
	}
	
	static bool downloadCompleted;
	
	static void OnDownloadCompleted()
	{
		downloadCompleted = true;
	}

	static bool loadGameDone;
	
	static void OnLoadGameDone()
	{
		loadGameDone = true;
	}

	/// <summary>
	/// Sorts the fetched goods by main category name: hat goes to CustomsMgr, consumable and pet to
	/// ItemsMgr, purchase to PurchaseMgr; other categories are dropped. Does nothing if goods were
	/// never fetched.
	/// </summary>
	public static void UpdateGameGoods()
	{
		if(ApplicasaMgr.virtualGoods != null)
		{
			List<VirtualGood> customs = new List<VirtualGood>();
			List<VirtualGood> consumables = new List<VirtualGood>();
			List<VirtualGood> purchases = new List<VirtualGood>();
			
			foreach(VirtualGood good in ApplicasaMgr.virtualGoods)
			{
				if(good.VirtualGoodMainCategory.VirtualGoodCategoryName == "hat")
				{
					customs.Add(good);
				}
				else if(good.VirtualGoodMainCategory.VirtualGoodCategoryName == "consumable" || good.VirtualGoodMainCategory.VirtualGoodCategoryName == "pet")
				{
					consumables.Add(good);
				}
				else if(good.VirtualGoodMainCategory.VirtualGoodCategoryName == "purchase")
				{
					purchases.Add(good);
				}
			}
			PurchaseMgr.LoadGoodsFromApplicasa(purchases.ToArray());
			CustomsMgr.LoadFromApplicasa(customs.ToArray());
			ItemsMgr.LoadFromApplicasa(consumables.ToArray());
		}
	}

	public static void UpdateGameCurrencies()
	{
		if(ApplicasaMgr.virtualCurrencies != null)
		{
			PurchaseMgr.LoadApplicasaIAP(ApplicasaMgr.virtualCurrencies);
		}
		
		if(DeviceInfo.IsAmazon)
			AmazonIAPMgr.Init();
	}

	public static IEnumerator LoadGame()
	{
		
		while(processing)
		{
			yield return new WaitForEndOfFrame();
		}
		
		processing = true;
		
		loadGameDone = false;
		
		// The config is unloaded before the save is replaced and initialized again once loading is
		// done.
		GlobalConfig.Unload();
		
		if(ApplicasaMgr.User != null)
		{
			Debug.Log("UserSaveTime : " + ApplicasaMgr.User.UserSaveTime.ToLocalTime());
			Debug.Log("LocalSaveTime : " + SaveGame.GetLocalSaveTime());
			Debug.Log("UserSaveGame : " + ApplicasaMgr.User.UserSaveGame);
			// An empty online save loads locally; a download happens only when the online save is
			// newer than the local one, starts with http and the server time is above zero. Every
			// other case, including a failed download, loads locally.
			if(string.IsNullOrEmpty(ApplicasaMgr.User.UserSaveGame))
			{
				Debug.Log("No online savegame found, loading localy");

				SaveGame.LoadFromLocal();
			}
			else if(ApplicasaMgr.User.UserSaveTime.ToLocalTime() > SaveGame.GetLocalSaveTime() && ApplicasaMgr.User.UserSaveGame.StartsWith("http")
				&& Applicasa.Core.GetServerTime() > 0)
			{
				Debug.Log("Downloading saveGame");
				downloadCompleted = false;
				ApplicasaActionMgr.Do(ApplicasaActions.DownloadFile(ApplicasaMgr.User.UserSaveGame), OnDownloadCompleted);
				while(!downloadCompleted)
				{
					yield return new WaitForEndOfFrame();
				}
				
				if(ApplicasaHandlers.downloadFileStatus)
				{
					// A value ending in txt is read with the older format loader; anything else
					// uses the newer one.
					if(ApplicasaMgr.User.UserSaveGame.EndsWith("txt"))
					{
						SaveGame.OldLoadFromApplicasa(ApplicasaHandlers.downloadedFile);
					}
					else
					{
						SaveGame.NewLoadFromApplicasa(ApplicasaHandlers.downloadedFile);
					}
				}
				else
				{
					Debug.LogError("Failed to download save game");

					SaveGame.LoadFromLocal();
				}
			}
			else
			{
				Debug.Log("Local Save Game more recent or Offline");

				SaveGame.LoadFromLocal();
			}
		}
		else
		{
			Debug.LogError("User is null");
		}
		
		GlobalConfig.Init();

		ApplicasaActionMgr.Do(ApplicasaActions.GetVirtualCurrencies());
		ApplicasaActionMgr.Do(ApplicasaActions.GetVirtualGoods());
		ApplicasaActionMgr.Do(ApplicasaActions.UpdateBalance(), OnLoadGameDone);
		
		while(!loadGameDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		UpdateGameGoods();
		
		UpdateGameCurrencies();
		
		processing = false;
		
	}
	#endregion
}
