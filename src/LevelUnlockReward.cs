/// <summary>
/// Unlocks the level levelId and lists it for display.
/// </summary>
public class LevelUnlockReward : Reward
{
	public string levelId;

	public LevelUnlockReward(string levelId)
	{
		this.levelId = levelId;
	}

	public override string description
	{
		// The level id, such as "1_4", replaces %value, not the level's name.
		get { return Localization.Localize("reward_level").Replace("%value", levelId); }
	}

	public override string icon
	{
		get { return "icon_level"; }
	}

	public override void OnReward()
	{
		Level level = LevelsMgr.GetLevelById(levelId);
		// An unknown id does nothing. Otherwise the Locked setter also lists the level for the
		// world map if it was still locked.
		if (level != null)
		{
			level.Locked = false;
			AchievementsMgr.levelUnlockToDisplay.Add(level);
		}
	}
}
