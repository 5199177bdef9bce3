// Stand-in for the rating plugin (UniRate): counts events and, once enough have been logged, its
// prompt opens the game's rating panel; rating records the choice and opens the store page.
using UnityEngine;

public class UniRate : MonoBehaviour
{
	private static UniRate _instance;

	public static UniRate Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("UniRate");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<UniRate>();
			}
			return _instance;
		}
	}

	public int eventCount;
	public int eventsUntilPrompt = 5;
	public string ratingUrl = "market://details";
	private bool declined;
	private bool rated;

	public void LogEvent(bool canPromptForRating)
	{
		eventCount++;
		if (canPromptForRating && ShouldPromptForRating())
			ShowPrompt();
	}

	public bool ShouldPromptForRating()
	{
		return !declined && !rated && eventCount >= eventsUntilPrompt;
	}

	public void ShowPrompt()
	{
		UIRating rating = UIRating.Rating;
		rating.onRatePressed = () => { rated = true; Application.OpenURL(ratingUrl); };
		rating.onNoPressed = () => { declined = true; };
		rating.onLaterPressed = () => { eventCount = 0; };
		rating.Open();
	}
}
