// Stand-in for the Tapjoy offerwall plugin (Android): plain ads, nothing to show and nothing earned.
// Answers reach the game through TapjoyAndroidManager's events, raised by its receiver methods as
// the native side would call them.
using System;
using UnityEngine;

public static class TapjoyAndroid
{
	public static void init(string appId, string secretKey, bool enableLogging)
	{
		Debug.Log("Tapjoy: init " + appId);
	}

	public static void showOffers()
	{
		Debug.Log("Tapjoy: no offers to show");
	}
}

public static class TapjoyBinding
{
	public static void getTapPoints()
	{
	}
}

public static class TapjoyAndroidManager
{
	public static event Action<int> earnedTapPointsEvent;
	public static event Action<string> getAwardPointsResponseFailedEvent;
	public static event Action<string> getSpendPointsResponseFailedEvent;
	public static event Action<string> getUpdatePointsFailedEvent;

	public static void earnedTapPoints(string amount)
	{
		if (earnedTapPointsEvent != null) earnedTapPointsEvent(int.Parse(amount));
	}

	public static void getUpdatePointsFailed(string error)
	{
		if (getUpdatePointsFailedEvent != null) getUpdatePointsFailedEvent(error);
	}
}
