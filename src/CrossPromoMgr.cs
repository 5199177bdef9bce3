using UnityEngine;

using Applicasa;

public static class CrossPromoMgr
{
	private const string CHARTBOOST_ID_IOS = "YOUR_CHARTBOOST_APP_ID_IOS";
	private const string CHARTBOOST_SIGNATURE_IOS = "YOUR_CHARTBOOST_APP_SIGNATURE_IOS";
	
	private const string CHARTBOOST_ID_ANDROID = "YOUR_CHARTBOOST_APP_ID_ANDROID";
	private const string CHARTBOOST_SIGNATURE_ANDROID = "YOUR_CHARTBOOST_APP_SIGNATURE_ANDROID";
	
	public static void Init()
	{
		Debug.Log("Chartboost - Init");

		UnsubscribeEvents();
		SubscribeEvents();

#if UNITY_ANDROID
		ChartboostAndroid.init(CHARTBOOST_ID_ANDROID, CHARTBOOST_SIGNATURE_ANDROID, true);
#endif
		
		foreach(CrossPromoLocation location in System.Enum.GetValues(typeof(CrossPromoLocation)))
		{
			CacheInterstitial(location);
		}
	}

	private static void CacheInterstitial(CrossPromoLocation location)
	{
		Debug.Log("Chartboost - Cache Interstitial : " + location);
#if UNITY_ANDROID		
		ChartboostAndroid.cacheInterstitial(location.ToString());
#endif
	}

	private static bool HasCachedInterstitial(CrossPromoLocation location)
	{
		Debug.Log("Chartboost - Is Interstitial Cached ? " + location);
		bool result = false;
#if UNITY_ANDROID
		result = ChartboostAndroid.hasCachedInterstitial(location.ToString());
#endif
		return result;
	}

	public static void ShowInterstitial(CrossPromoLocation location)
	{
		Debug.Log("Chartboost - Show Interstitial " + location);
#if UNITY_ANDROID
		if(HasCachedInterstitial(location))
		{
			ChartboostAndroid.showInterstitial(location.ToString());
		}

		CacheInterstitial(location);
#endif
	}
	
	private static void SubscribeEvents()
	{
		ChartboostAndroidManager.didFailToCacheInterstitialEvent += didFailToLoadInterstitialEvent;
		ChartboostAndroidManager.didFinishInterstitialEvent += didFinishInterstitialEvent;
		ChartboostAndroidManager.didCacheInterstitialEvent += didCacheInterstitialEvent;
	}
	
	private static void UnsubscribeEvents()
	{
		ChartboostAndroidManager.didFailToCacheInterstitialEvent -= didFailToLoadInterstitialEvent;
		ChartboostAndroidManager.didFinishInterstitialEvent -= didFinishInterstitialEvent;
		ChartboostAndroidManager.didCacheInterstitialEvent -= didCacheInterstitialEvent;
	}

	private static void didFailToLoadInterstitialEvent(string location)
	{
		Debug.Log("didFailToLoadInterstitialEvent: " + location);
	}
	private static void didFinishInterstitialEvent(string reason)
	{
		Debug.Log("didFinishInterstitialEvent: " + reason);
	}
	private static void didCacheInterstitialEvent(string location)
	{
		Debug.Log("didCacheInterstitialEvent: " + location);
	}	
}
