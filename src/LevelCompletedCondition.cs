/// <summary>
/// Completes when the level levelId is won.
/// </summary>
public class LevelCompletedCondition : AchievementCondition
{
	public string levelId;

	public LevelCompletedCondition(string levelId)
	{
		// One win is all it needs.
		objectif = 1;
		this.levelId = levelId;
	}

	public override void Register()
	{
		LevelsMgr.EventLevelCompleted += OnLevelCompleted;
	}

	public override void Unregister()
	{
		LevelsMgr.EventLevelCompleted -= OnLevelCompleted;
	}

	private void OnLevelCompleted(Level level)
	{
		// Every won level raises the event. Only a matching id counts, and it sets Progress to 1
		// directly.
		if (level.id == levelId)
		{
			Progress = 1;
			Completed();
		}
	}
}
