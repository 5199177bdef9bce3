// Stand-in for the Amazon GameCircle achievements client: it remembers the percentage it is sent
// for each achievement, the highest one counting as the service does.
using System.Collections.Generic;

public static class AGSAchievementsClient
{
	/// <summary>Percentage reached by achievement id.</summary>
	public static readonly Dictionary<string, float> progress = new Dictionary<string, float>();

	public static void UpdateAchievementProgress(string achievementId, float progressPercent)
	{
		float held;
		if (!progress.TryGetValue(achievementId, out held) || progressPercent > held)
			progress[achievementId] = progressPercent;
	}
}
