/// <summary>
/// Follows the medals collected in the world worldId, recounted after each level won, and
/// completes once they reach objectif.
/// </summary>
public class MedalsCondition : AchievementCondition
{
	private string worldId;

	public MedalsCondition(string worldId, int value)
	{
		objectif = value;
		this.worldId = worldId;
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
		World world = LevelsMgr.GetWorldById(worldId);
		if (world != null)
		{
			Progress = world.Medals;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
