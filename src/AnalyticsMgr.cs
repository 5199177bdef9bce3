using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The analytics calls the scripts make. This machine has no analytics service, so each event is
/// written to the log.
/// </summary>
public static class AnalyticsMgr
{
	public static void LogEvent(string eventName, bool timed)
	{
		Debug.Log("Analytics : " + eventName + (timed ? " (timed)" : string.Empty));
	}

	public static void LogEventWithParameter(string eventName, string key, string value)
	{
		Debug.Log("Analytics : " + eventName + " {" + key + " = " + value + "}");
	}

	public static void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool timed)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in parameters)
			pairs.Add(pair.Key + " = " + pair.Value);
		Debug.Log("Analytics : " + eventName + " {" + string.Join(", ", pairs.ToArray()) + "}" + (timed ? " (timed)" : string.Empty));
	}

	/// <summary>
	/// The player's standing as app info: level, currencies, flowers bought and paying state.
	/// </summary>
	public static void LogAppInfo()
	{
		Dictionary<string, string> info = new Dictionary<string, string>();
		info["player level"] = GlobalConfig.Instance.PlayerLevel.ToString();
		info["flowers"] = GlobalConfig.Instance.Flowers.ToString();
		info["diamonds"] = GlobalConfig.Instance.Diamonds.ToString();
		info["flowers bought"] = GlobalConfig.GetTotalFlowersBought().ToString();
		info["paying user"] = GlobalConfig.IsPayingUser().ToString();
		LogEventWithParameters("App info", info, false);
	}

	public static void TrackBackToMenu()
	{
		LogEvent("Back to menu", false);
	}
}
