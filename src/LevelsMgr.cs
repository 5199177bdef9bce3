using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

/// <summary>
/// The worlds and their levels (their patterns and cut-scenes), read from xml/levels; the levels'
/// state is kept in the save. Holds the level and world being played and the lists of what the world
/// map has still to display.
/// </summary>
public static class LevelsMgr
{
	public delegate void worldDelegate(World world);
	public static event worldDelegate EventWorldChanged;

	public delegate void levelDelegate(Level level);
	/// <summary>
	/// Raised when a run's victory completes the active level.
	/// </summary>
	public static event levelDelegate EventLevelCompleted;

	private static List<World> worlds;

	private static World _activeWorld;

	public static Level activeLevel;

	/// <summary>
	/// Set while the player replays the active level after losing it.
	/// </summary>
	public static bool isRetrying;

	/// <summary>
	/// Ids of the levels unlocked, of the levels completed for the first time and of the worlds
	/// bought since the world map last showed them.
	/// </summary>
	public static List<string> levelsUnlockedToDisplay = new List<string>();
	public static List<string> levelsCompletedToDisplay = new List<string>();
	public static List<string> worldsBoughtToDisplay = new List<string>();

	public static List<World> WorldList
	{
		get
		{
			if (worlds == null)
				LoadLevels();
			return worlds;
		}
	}

	public static World activeWorld
	{
		get { return _activeWorld; }
		set
		{
			if (_activeWorld != value)
			{
				_activeWorld = value;
				if (EventWorldChanged != null)
					EventWorldChanged(value);
			}
		}
	}

	public static World GetWorldById(string id)
	{
		return WorldList.Find(delegate(World w) { return w.id == id; });
	}

	public static Level GetLevelById(string id)
	{
		foreach (World world in WorldList)
		{
			Level level = world.levels.Find(delegate(Level l) { return l.id == id; });
			if (level != null)
				return level;
		}
		return null;
	}

	/// <summary>
	/// The level after the active one in its world's order; null after the world's last level.
	/// </summary>
	public static Level GetNextLevel()
	{
		if (activeLevel == null)
			return null;
		foreach (World world in WorldList)
		{
			int index = world.levels.IndexOf(activeLevel);
			if (index >= 0)
				return index + 1 < world.levels.Count ? world.levels[index + 1] : null;
		}
		return null;
	}

	/// <summary>
	/// Opens a bought world and all its levels.
	/// </summary>
	public static void UnlockAllWorldById(string id)
	{
		World world = GetWorldById(id);
		if (world != null)
		{
			world.Locked = false;
			foreach (Level level in world.levels)
				level.Locked = false;
		}
	}

	/// <summary>
	/// A run won: the active level keeps the medals collected (medals[0..2] for medals 1..3) and its
	/// best rank, is marked completed and EventLevelCompleted is raised.
	/// </summary>
	public static void CompleteActiveLevel(GameMode rank, bool[] medals)
	{
		Level level = activeLevel;
		if (level == null)
			return;

		for (int i = 0; i < medals.Length; i++)
		{
			if (medals[i])
				level.SetMedal(i + 1);
		}
		if (rank > level.records.Rank)
			level.records.Rank = rank;
		level.Completed = true;

		if (EventLevelCompleted != null)
			EventLevelCompleted(level);
	}

	public static void ClearLists()
	{
		levelsUnlockedToDisplay.Clear();
		levelsCompletedToDisplay.Clear();
		worldsBoughtToDisplay.Clear();
	}

	private static void LoadLevels()
	{
		worlds = new List<World>();
		TextAsset txt = Resources.Load("xml/levels") as TextAsset;
		if (txt == null)
		{
			Debug.LogWarning("Levels xml File not found");
			return;
		}
		XmlDocument xDoc = new XmlDocument();
		xDoc.XmlResolver = null;
		xDoc.LoadXml(txt.text);

		foreach (XmlElement worldNode in xDoc.DocumentElement.ChildNodes.OfType<XmlElement>())
		{
			World world = new World();
			world.id = worldNode.GetAttribute("id");
			world.name = worldNode.GetAttribute("name");
			world.unlockedByDefault = worldNode.GetAttribute("unlocked") == "true";
			foreach (XmlElement levelNode in worldNode.ChildNodes.OfType<XmlElement>())
			{
				Level level = levelNode.Name == "bonus" ? new BonusLevel() : new Level();
				level.id = levelNode.GetAttribute("id");
				level.name = levelNode.GetAttribute("name");
				level.unlockedByDefault = levelNode.GetAttribute("unlocked") == "true";
				if (levelNode.HasAttribute("skip"))
					level.skipValue = int.Parse(levelNode.GetAttribute("skip"));
				level.patterns = levelNode.GetAttribute("patterns").Split(',');
				if (levelNode.HasAttribute("cutscene"))
					level.cutscene = levelNode.GetAttribute("cutscene");
				foreach (XmlElement timed in levelNode.ChildNodes.OfType<XmlElement>())
					level.timedCutscenes.Add(new TimedCutsceneName { cutsceneName = timed.GetAttribute("cutscene"), distance = int.Parse(timed.GetAttribute("distance")) });
				world.levels.Add(level);
			}
			worlds.Add(world);
		}
	}
}
