using System.Collections.Generic;

/// <summary>
/// A level of a world, with an id like "1_1", "1_boss" or "1_b1"; its state is kept in the save.
/// Unlocking and a first completion list the level for the world map to display.
/// </summary>
public class Level
{
	public string id;
	/// <summary>
	/// The level's number in its world ("4" for "1_4").
	/// </summary>
	public string name;
	/// <summary>
	/// Flowers that skip the level after a lost run; null when it cannot be skipped.
	/// </summary>
	public int? skipValue;
	/// <summary>
	/// Unlocked from the start (the first level), without a save entry.
	/// </summary>
	public bool unlockedByDefault;
	/// <summary>
	/// The pattern files (Resources/Patterns) that make the level, in their order.
	/// </summary>
	public string[] patterns = new string[0];
	/// <summary>
	/// The cut-scene prefab (Prefabs/CutScenes) played at the run's start; null without one.
	/// </summary>
	public string cutscene;
	/// <summary>
	/// The cut-scene prefabs played once the run reaches their distance.
	/// </summary>
	public List<TimedCutsceneName> timedCutscenes = new List<TimedCutsceneName>();

	private LevelRecord _records;

	public LevelRecord records
	{
		get
		{
			if (_records == null)
				_records = new LevelRecord(id);
			return _records;
		}
	}

	public bool Locked
	{
		get { return !unlockedByDefault && SaveGame.GetInt("level_" + id + "_unlocked") != 1; }
		set
		{
			if (Locked && !value && !LevelsMgr.levelsUnlockedToDisplay.Contains(id))
				LevelsMgr.levelsUnlockedToDisplay.Add(id);
			SaveGame.SetInt("level_" + id + "_unlocked", value ? 0 : 1);
		}
	}

	public bool Completed
	{
		get { return SaveGame.GetInt("level_" + id + "_completed") == 1; }
		set
		{
			if (!Completed && value && !LevelsMgr.levelsCompletedToDisplay.Contains(id))
				LevelsMgr.levelsCompletedToDisplay.Add(id);
			SaveGame.SetInt("level_" + id + "_completed", value ? 1 : 0);
		}
	}

	/// <summary>
	/// Set once the world map has shown the level's unlock.
	/// </summary>
	public bool UnlockDisplayed
	{
		get { return SaveGame.GetInt("level_" + id + "_unlockdisplayed") == 1; }
		set { SaveGame.SetInt("level_" + id + "_unlockdisplayed", value ? 1 : 0); }
	}

	/// <summary>
	/// Set once the world map has shown the level's completion.
	/// </summary>
	public bool CompletionDisplayed
	{
		get { return SaveGame.GetInt("level_" + id + "_completiondisplayed") == 1; }
		set { SaveGame.SetInt("level_" + id + "_completiondisplayed", value ? 1 : 0); }
	}

	/// <summary>
	/// Whether medal 1, 2 or 3 of the level has been collected in some run.
	/// </summary>
	public bool GetMedal(int medal)
	{
		return SaveGame.GetInt("level_" + id + "_medal" + medal) == 1;
	}

	public void SetMedal(int medal)
	{
		SaveGame.SetInt("level_" + id + "_medal" + medal, 1);
	}

	public int NumMedals
	{
		get
		{
			int count = 0;
			for (int i = 1; i <= 3; i++)
			{
				if (GetMedal(i))
					count++;
			}
			return count;
		}
	}
}
