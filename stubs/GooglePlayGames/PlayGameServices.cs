// Stand-in for the Google Play game services plugin (PlayGameServices, GPGAchievementMetadata): the
// service's side of the achievements. The ones set up on the service are listed below with their
// steps (0 for a plain one); it remembers the steps and unlocks it is sent, an incremental one
// unlocking when its steps are all done.
using System.Collections.Generic;
using UnityEngine;

public class GPGAchievementMetadata
{
	public string achievementId;
	public int completedSteps;
	public int numberOfSteps;
	public bool unlocked;
}

public static class PlayGameServices
{
	private static readonly Dictionary<string, GPGAchievementMetadata> achievements = new Dictionary<string, GPGAchievementMetadata>();

	static PlayGameServices()
	{
		Add("gpgs_levelup", 0);
		Add("gpgs_distance", 100000);
		Add("gpgs_kill", 500);
		Add("gpgs_missions", 20);
	}

	private static void Add(string id, int steps)
	{
		achievements[id] = new GPGAchievementMetadata { achievementId = id, numberOfSteps = steps };
	}

	/// <summary>The service's achievements with the player's state in each, as they stand now: later
	/// reports don't change the entries handed out.</summary>
	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		List<GPGAchievementMetadata> list = new List<GPGAchievementMetadata>();
		foreach (GPGAchievementMetadata a in achievements.Values)
			list.Add(new GPGAchievementMetadata { achievementId = a.achievementId, completedSteps = a.completedSteps, numberOfSteps = a.numberOfSteps, unlocked = a.unlocked });
		return list;
	}

	public static void incrementAchievement(string achievementId, int numSteps)
	{
		GPGAchievementMetadata a;
		if (!achievements.TryGetValue(achievementId, out a) || a.numberOfSteps == 0)
		{
			Debug.Log("PlayGameServices: no incremental achievement " + achievementId);
			return;
		}
		a.completedSteps = Mathf.Min(a.completedSteps + numSteps, a.numberOfSteps);
		a.unlocked = a.completedSteps == a.numberOfSteps;
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		GPGAchievementMetadata a;
		if (!achievements.TryGetValue(achievementId, out a))
		{
			Debug.Log("PlayGameServices: no achievement " + achievementId);
			return;
		}
		a.unlocked = true;
		a.completedSteps = a.numberOfSteps;
	}
}
