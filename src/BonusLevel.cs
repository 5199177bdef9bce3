/// <summary>
/// A bonus level of a world ("1_b1"), whose lock the world's medals open.
/// </summary>
public class BonusLevel : Level
{
	/// <summary>
	/// Set once the medals have opened the level's lock.
	/// </summary>
	public bool MedalUnlock
	{
		get { return SaveGame.GetInt("level_" + id + "_medalunlock") == 1; }
		set { SaveGame.SetInt("level_" + id + "_medalunlock", value ? 1 : 0); }
	}

	/// <summary>
	/// Set once the world map has shown that opening.
	/// </summary>
	public bool MedalUnlockDisplayed
	{
		get { return SaveGame.GetInt("level_" + id + "_medalunlockdisplayed") == 1; }
		set { SaveGame.SetInt("level_" + id + "_medalunlockdisplayed", value ? 1 : 0); }
	}
}
