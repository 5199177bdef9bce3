using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

/// <summary>
/// The missions of xml/missions, in order, as components of a persistent object. The first
/// ACTIVE_MISSIONS not yet rewarded are the active ones and are enabled; the others are disabled
/// and ignore the game. A mission whose kind is not in the build is skipped.
/// </summary>
public static class MissionsMgr
{
	public delegate void MissionDelegate(Mission mission);
	public static event MissionDelegate EventMissionCompleted;

	private const int ACTIVE_MISSIONS = 3;

	private static GameObject holder;
	private static List<Mission> missions;

	/// <summary>
	/// True when an active mission is completed and waits for its rewards.
	/// </summary>
	public static bool HasMissionCompleted
	{
		get { return GetActiveMissions().Exists(m => m.Completed); }
	}

	/// <summary>
	/// The active missions, enabling them and disabling the others as the save says.
	/// </summary>
	public static List<Mission> GetActiveMissions()
	{
		if (!holder)
			LoadMissions();

		List<Mission> active = missions.FindAll(m => !m.Rewarded);
		if (active.Count > ACTIVE_MISSIONS)
			active.RemoveRange(ACTIVE_MISSIONS, active.Count - ACTIVE_MISSIONS);

		foreach (Mission mission in missions)
			mission.enabled = active.Contains(mission);
		return active;
	}

	public static void MissionCompleted(Mission mission)
	{
		if (EventMissionCompleted != null)
			EventMissionCompleted(mission);
	}

	private static void LoadMissions()
	{
		holder = new GameObject("MissionsMgr");
		UnityEngine.Object.DontDestroyOnLoad(holder);
		missions = new List<Mission>();

		TextAsset txt = Resources.Load("xml/missions") as TextAsset;
		if (txt == null)
		{
			Debug.LogWarning("Missions xml File not found");
			return;
		}
		XmlDocument xDoc = new XmlDocument();
		xDoc.XmlResolver = null;
		xDoc.LoadXml(txt.text);

		foreach (XmlElement node in xDoc.DocumentElement.ChildNodes.OfType<XmlElement>())
		{
			Type type = Type.GetType(node.GetAttribute("type"));
			if (type == null || !type.IsSubclassOf(typeof(Mission)))
			{
				Debug.LogWarning("Mission type not found : " + node.GetAttribute("type"));
				continue;
			}
			Mission mission = (Mission)holder.AddComponent(type);
			mission.id = node.GetAttribute("id");
			if (node.HasAttribute("target"))
				mission.target = node.GetAttribute("target");
			mission.objective = int.Parse(node.GetAttribute("objective"));
			mission.desc = node.GetAttribute("desc");
			mission.worldID = node.GetAttribute("world");
			foreach (XmlElement reward in node.ChildNodes.OfType<XmlElement>())
				mission.rewards.Add(Reward.GetRewardFromXml(reward));
			missions.Add(mission);
		}
	}
}
