/*
 * Keeps one persistent service object alive across scenes and holds shared static state: init
 * flags set by ApplicasaMasterActions.Initialize, the fetched currencies, goods and promotions,
 * and the current user read live from the SDK. It maps game currencies to service currencies,
 * queues currency changes followed by a balance refresh, drains push notifications every frame,
 * ends the session on quit and handles the Amazon purchase result.
 */
using UnityEngine;
using System.Collections.Generic;

using Applicasa;

public class ApplicasaMgr : MonoBehaviour
{
	public delegate void stringDelegate(string id);
	public static event stringDelegate EventAvatarDownloaded;
	
	public delegate void boolStringDelegate(bool succeed, string itemID);
	public static event boolStringDelegate EventPurchaseCurrency;
	public static event boolStringDelegate EventGiveCurrency;
	public static event boolStringDelegate EventUseCurrency;
	public static event boolStringDelegate EventUseVirtualGood;
	public static event boolStringDelegate EventGiveVirtualGood;
	public static event boolStringDelegate EventPurchaseVirtualGood;
	
	public static Dictionary<string, Texture2D> avatars = new Dictionary<string, Texture2D>();
	
	static bool initializedWithIAP = false;
	
	public static bool InitializedWithIAP
	{
		get
		{
			return initializedWithIAP;
		}
		set
		{
			initializedWithIAP = value;
		}
	}

	static bool initialized = false;
	
	public static bool Initialized
	{
		get
		{
			return initialized;
		}
		set
		{
			initialized = value;
		}
	}
	
	/// <summary>
	/// flower maps to MainCurrency and diamond to SecondaryCurrency; every other value, such as
	/// money, becomes RealMoney, and the reverse mapping turns it back into money.
	/// </summary>
	public static Currency ConvertCurrency(ECurrency currency)
	{
		if(currency == ECurrency.flower)
		{
			return Currency.MainCurrency;
		}
		else if(currency == ECurrency.diamond)
		{
			return Currency.SecondaryCurrency;
		}
		else
		{
			return Currency.RealMoney;
		}
	}
	
	public static ECurrency ConvertCurrency(Currency currency)
	{
		if(currency == Currency.MainCurrency)
		{
			return ECurrency.flower;
		}
		else if(currency == Currency.SecondaryCurrency)
		{
			return ECurrency.diamond;
		}
		else
		{
			return ECurrency.money;
		}
	}
	
	public static User User
	{
		get
		{
			return Applicasa.User.GetCurrentUser();
		}
	}
	
	public static VirtualCurrency[] virtualCurrencies;
	
	public static VirtualGood[] virtualGoods;

	public static Promotion[] promotions;

	/// <summary>
	/// Queues the change and then a balance refresh, for both giving and using currency.
	/// </summary>
	public static void GiveVirtualCurrency(int balanceToGive, Currency currencyType)
	{
		ApplicasaActionMgr.Do(ApplicasaActions.GiveVirtualCurrency(balanceToGive, currencyType));
		ApplicasaActionMgr.Do(ApplicasaActions.UpdateBalance());
	}
	public static void UseVirtualCurrency(int balanceToUse, Currency currencyType)
	{
		ApplicasaActionMgr.Do(ApplicasaActions.UseVirtualCurrency(balanceToUse, currencyType));
		ApplicasaActionMgr.Do(ApplicasaActions.UpdateBalance());
	}
	
	/// <summary>
	/// An instance method because coroutines need a MonoBehaviour to run on; it is reached through
	/// the static instance.
	/// </summary>
	public void SaveGame()
	{
		StartCoroutine(ApplicasaMasterActions.SavingGame());
	}
	
	#region singleton
	public static ApplicasaMgr instance;
	#endregion
	
	#region settings
	void Awake()
	{
		// The first instance survives scene loads; any later copy destroys its game object at
		// once.
		if(instance == null)
		{
			DontDestroyOnLoad(this);
			instance = this;
		}
		else
		{
			DestroyImmediate(gameObject);
		}
	}
	
	// Use this for initialization
	void Start ()
	{		
		PromotionManager.SetLiKitPromotionDelegate(ApplicasaHandlers.PromotionsAvailable);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Logs every pending push message, then clears the remote notifications.
		if(PushNotification.PendingNotificationCount() > 0)
		{
			Debug.Log("LiLog_Unity you have "+PushNotification.PendingNotificationCount()+" :messages waiting for you ");
			for(int i=0; i<PushNotification.PendingNotificationCount(); i++)
			{
				// cycle through all messages
				PushNotification pn=PushNotification.pullMessage(i);
				
				Debug.Log(string.Format("PushNot {0}\n-------\nmessage : {1}\nbadge : {2}\ndispastchTime : {3}\ntag : {4}\n------------\n", i, pn.message,  pn.badge,   pn.dispatch_time,  pn.tag));
			}
			//erase the badgecount
			PushNotification.ClearRemoteNotifications();
		}
	}

	void OnApplicationQuit()
	{
		Session.SessionEnd();
		Manager.Stop();
	}
	
	#endregion
	
	#region AmazonIAP

	/// <summary>
	/// Closes the open alert, then on success hands the item to the purchase found by its Amazon
	/// ID; a failure shows the transaction-failed alert.
	/// </summary>
	public void OnAmazonCurrencyPurchased(bool success, string itemId)
	{
		UIAlert.Alert.Close();
		
		if(success)
		{
			Purchase purchase = PurchaseMgr.GetPurchaseByAmazonID(itemId);

			if(purchase != null)
			{
				purchase.OnAmazonIAPPurchased();
			}
			else
			{
				Debug.LogError("Purchase not found : " + itemId);
			}
		}
		else
		{
			UIAlert.Alert.OpenAlert(Localization.Localize("Store_transaction_fail"), null);
		}
	}
	
	#endregion
}
