using UnityEngine;

using Applicasa;

public static class OfferwallMgr
{
	private const string TAPJOY_ID_IOS = "YOUR_TAPJOY_APP_ID_IOS";
	private const string TAPJOY_SECRETKEY_IOS = "YOUR_TAPJOY_SECRET_KEY_IOS";	
	
	private const string TAPJOY_ID_ANDROID = "YOUR_TAPJOY_APP_ID_ANDROID";
	private const string TAPJOY_SECRETKEY_ANDROID = "YOUR_TAPJOY_SECRET_KEY_ANDROID";
	
	public static void Init()
	{
		Debug.Log("TapJoy - Init");
	
		UnsubscribeEvents();
		SubscribeEvents();
		
#if UNITY_ANDROID
		TapjoyAndroid.init(TAPJOY_ID_ANDROID, TAPJOY_SECRETKEY_ANDROID, true);
#endif
	}

	public static void ShowOffers()
	{
		Debug.Log("TapJoy - ShowOffers");
#if UNITY_ANDROID
		TapjoyAndroid.showOffers();
#endif
	}
	
	private static void SubscribeEvents()
	{
		TapjoyAndroidManager.earnedTapPointsEvent += tappointsEarnedEvent;
		
		TapjoyAndroidManager.getAwardPointsResponseFailedEvent += getAwardPointsResponseFailedEvent;
		TapjoyAndroidManager.getSpendPointsResponseFailedEvent += getSpendPointsResponseFailedEvent;
		TapjoyAndroidManager.getUpdatePointsFailedEvent += getUpdatePointsFailedEvent;
	}
	
	private static void UnsubscribeEvents()
	{
		TapjoyAndroidManager.earnedTapPointsEvent -= tappointsEarnedEvent;
		
		TapjoyAndroidManager.getAwardPointsResponseFailedEvent -= getAwardPointsResponseFailedEvent;
		TapjoyAndroidManager.getSpendPointsResponseFailedEvent -= getSpendPointsResponseFailedEvent;
		TapjoyAndroidManager.getUpdatePointsFailedEvent -= getUpdatePointsFailedEvent;
	}
		
	#region Shared
	private static void fullscreenAdDidLoadEvent()
	{
		Debug.Log("fullscreenAdDidLoadEvent");
	}
	
	private static void tapPointsReceived(int totalPoints, string currencyId, string currencyName)
	{
		Debug.Log(string.Format("tapPointsReceived: {0}, currencyId: {1}, currencyName: {2}", totalPoints, currencyId, currencyName)); 
	}
	
	private static void receiveTapPointsFailed()
	{
		Debug.Log("receiveTapPointsFailed");
		UIAlert.Alert.OpenAlert(Localization.Localize("Store_connection_failed"), null);
	}
	
	private static void displayAdResponseFailedEvent(string s)
	{
		Debug.Log("displayAdResponseFailedEvent : " + s);
		UIAlert.Alert.OpenAlert(Localization.Localize("Store_connection_failed"), null);
	}
	
	private static void getAwardPointsResponseFailedEvent(string s)
	{
		Debug.Log("getAwardPointsResponseFailedEvent : " + s);
		UIAlert.Alert.OpenAlert(Localization.Localize("Store_connection_failed"), null);
	}
	
	private static void getSpendPointsResponseFailedEvent(string s)
	{
		Debug.Log("getSpendPointsResponseFailedEvent : " + s);
		UIAlert.Alert.OpenAlert(Localization.Localize("Store_connection_failed"), null);
	}
	
	private static void getUpdatePointsFailedEvent(string s)
	{
		Debug.Log("getUpdatePointsFailedEvent : " + s);
		UIAlert.Alert.OpenAlert(Localization.Localize("Store_connection_failed"), null);
	}
	
	private static void tapPointsSpent(int totalPoints)
	{
		Debug.Log("tapPointsSpent.  total remaining: " + totalPoints);
	}

	private static void spendTapPointsFailed()
	{
		Debug.Log("spendTapPointsFailed");
	}

	private static void videoAdBeganEvent()
	{
		Debug.Log("videoAdBeganEvent");
	}

	private static void videoAdClosedEvent()
	{
		Debug.Log("videoAdClosed");
	}

	private static void viewClosedEvent()
	{
		Debug.Log("viewClosedEvent");
		
#if UNITY_ANDROID
		TapjoyBinding.getTapPoints();
#endif
	}

	private static void tappointsEarnedEvent(int tappoints)
	{
		Debug.Log("tappointsEarnedEvent: " + tappoints);
		ApplicasaMgr.GiveVirtualCurrency(tappoints, ApplicasaMgr.ConvertCurrency(ECurrency.flower));
	}

	private static void tappointsEarnedEvent(string s)
	{
		Debug.Log("tappointsEarnedEvent: <string>" + s);

		int val = 0;
		if(int.TryParse(s,out val))
		{
			tappointsEarnedEvent(val);
		}
	}

	private static void didReceiveAdEvent()
	{
		Debug.Log("didReceiveAdEvent");
	}

	private static void didFailToReceiveAdEvent(string error)
	{
		Debug.Log("didFailToReceiveAdEvent: " + error);
		UIAlert.Alert.OpenAlert(Localization.Localize("Offerwall_adeventreception_fail") + "\n" + error, null);		
	}
	#endregion
}
