/// <summary>
/// A level of a world, with an id like "1_1", "1_boss" or "1_b1"; its state is kept in the save.
/// </summary>
public class Level
{
	public string id;
	/// <summary>
	/// Unlocked from the start (the first level), without a save entry.
	/// </summary>
	public bool unlockedByDefault;

	public bool Locked
	{
		get { return !unlockedByDefault && SaveGame.GetInt("level_" + id + "_unlocked") != 1; }
		set { SaveGame.SetInt("level_" + id + "_unlocked", value ? 0 : 1); }
	}

	public bool Completed
	{
		get { return SaveGame.GetInt("level_" + id + "_completed") == 1; }
		set { SaveGame.SetInt("level_" + id + "_completed", value ? 1 : 0); }
	}
}
