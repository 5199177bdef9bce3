/// <summary>
/// Opens the world worldId and lists it for display.
/// </summary>
public class WorldUnlockReward : Reward
{
	public string worldId;

	public WorldUnlockReward(string worldId)
	{
		this.worldId = worldId;
	}

	public override string description
	{
		get
		{
			// If LevelsMgr knows no world with this id, the raw worldId fills the "%value" slot in
			// place of the world's name.
			World world = LevelsMgr.GetWorldById(worldId);
			return Localization.Localize("reward_world").Replace("%value", world != null ? world.name : worldId);
		}
	}

	public override string icon
	{
		get { return "icon_world"; }
	}

	public override void OnReward()
	{
		World world = LevelsMgr.GetWorldById(worldId);
		// An unknown id unlocks nothing and lists nothing.
		if (world != null)
		{
			// Stores 1 under "world_<id>_unlocked" in the save, which the Locked getter reads as
			// open.
			world.Locked = false;
			AchievementsMgr.worldUnlockToDisplay.Add(world);
		}
	}
}
