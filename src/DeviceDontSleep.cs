using UnityEngine;

/// <summary>
/// The screen is kept awake while nobody touches it; input hands sleeping back to the device's own
/// timeout.
/// </summary>
public static class DeviceDontSleep
{
	public static void RestoreSleeping()
	{
		Screen.sleepTimeout = false;
	}
}
