using System.Collections.Generic;

/// <summary>
/// A world ("w1".."w4") and its levels in playing order; its lock is kept in the save.
/// </summary>
public class World
{
	public string id;
	public string name;
	public List<Level> levels = new List<Level>();
	/// <summary>
	/// Open from the start (the first world), without a save entry.
	/// </summary>
	public bool unlockedByDefault;

	public bool Locked
	{
		get { return !unlockedByDefault && SaveGame.GetInt("world_" + id + "_unlocked") != 1; }
		set { SaveGame.SetInt("world_" + id + "_unlocked", value ? 0 : 1); }
	}

	/// <summary>
	/// Medals collected in all the world's levels.
	/// </summary>
	public int Medals
	{
		get
		{
			int sum = 0;
			foreach (Level level in levels)
				sum += level.NumMedals;
			return sum;
		}
	}
}
