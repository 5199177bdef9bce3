// Stand-in for the Chartboost cross-promotion plugin (Android): plain ads with nothing to show.
// Caching an interstitial fails at once (didFailToCacheInterstitialEvent), so none is ever cached
// or shown.
using System;
using UnityEngine;

public static class ChartboostAndroid
{
	public static void init(string appId, string appSignature, bool startSession)
	{
		Debug.Log("Chartboost: init " + appId);
	}

	public static void cacheInterstitial(string location)
	{
		ChartboostAndroidManager.didFailToCacheInterstitial(location);
	}

	public static bool hasCachedInterstitial(string location)
	{
		return false;
	}

	public static void showInterstitial(string location)
	{
	}
}

public static class ChartboostAndroidManager
{
	public static event Action<string> didFailToCacheInterstitialEvent;
	public static event Action<string> didFinishInterstitialEvent;
	public static event Action<string> didCacheInterstitialEvent;

	public static void didFailToCacheInterstitial(string location)
	{
		if (didFailToCacheInterstitialEvent != null) didFailToCacheInterstitialEvent(location);
	}
}
