using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

/// <summary>
/// The worlds and their levels, read from xml/levels; the levels' state is kept in the save.
/// </summary>
public static class LevelsMgr
{
	private static List<World> worlds;

	/// <summary>
	/// Worlds bought since the world map last showed them.
	/// </summary>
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

	public static void UnlockAllWorldById(string id)
	{
		World world = GetWorldById(id);
		if (world != null)
		{
			foreach (Level level in world.levels)
				level.Locked = false;
		}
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
			foreach (XmlElement levelNode in worldNode.ChildNodes.OfType<XmlElement>())
			{
				Level level = new Level();
				level.id = levelNode.GetAttribute("id");
				level.unlockedByDefault = levelNode.GetAttribute("unlocked") == "true";
				world.levels.Add(level);
			}
			worlds.Add(world);
		}
	}
}
