using System;

/// <summary>
/// A local notification: shown after delay (in delayUnit) when the game is in the background, if
/// enabled. The text is a localization key.
/// </summary>
[Serializable]
public class LocalNote {

	public enum DelayUnit { Seconds, Minutes, Hours, Days };

	public string id;
	public int delay;
	public DelayUnit delayUnit = DelayUnit.Seconds;
	public bool enabled = true;
	public string text;

	public int DelayInSeconds {
		get {
			switch(delayUnit) {
				case DelayUnit.Minutes: return delay * 60;
				case DelayUnit.Hours: return delay * 3600;
				case DelayUnit.Days: return delay * 86400;
				default: return delay;
			}
		}
	}
}
