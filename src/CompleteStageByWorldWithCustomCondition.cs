/// <summary>
/// Counts levels of the world worldID won wearing the hat customID and completes once the count
/// reaches objectif.
/// </summary>
public class CompleteStageByWorldWithCustomCondition : AchievementCondition
{
	private string worldID;
	private string customID;

	public CompleteStageByWorldWithCustomCondition(int value, string worldID, string customID)
	{
		objectif = value;
		this.worldID = worldID;
		this.customID = customID;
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
		World world = LevelsMgr.GetWorldById(worldID);
		Hat hat = CustomsMgr.EquipedHat;
		if (world != null && world.levels.Contains(level) && hat != null && hat.id == customID)
		{
			Progress++;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
