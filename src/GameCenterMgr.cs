using UnityEngine;

/// <summary>
/// Signs the player in to the platform's game service through the engine's social API and opens
/// its achievements screen. AchievementsMgr reports only while isAuthenticated.
/// </summary>
public static class GameCenterMgr
{
	public static bool isAuthenticated;

	/// <summary>
	/// True from AuthenticateUser until the service answers.
	/// </summary>
	public static bool authenticating;

	public static void AuthenticateUser()
	{
		if (authenticating)
			return;
		authenticating = true;
		Social.localUser.Authenticate(OnAuthenticated);
	}

	private static void OnAuthenticated(bool success)
	{
		Debug.Log("GameCenter authentication " + (success ? "succeeded" : "failed"));
		isAuthenticated = success;
		authenticating = false;
	}

	public static void ShowAchievementsUI()
	{
		Social.ShowAchievementsUI();
	}
}
