/// <summary>
/// The best a level has been done, kept in the save.
/// </summary>
public class LevelRecord
{
	private string key;

	public LevelRecord(string levelId)
	{
		key = "level_" + levelId + "_rank";
	}

	public GameMode Rank
	{
		get { return (GameMode)SaveGame.GetInt(key); }
		set { SaveGame.SetInt(key, (int)value); }
	}
}
