using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A short goal counted during runs: a component that listens to its game event while enabled (each
/// kind subscribes in OnEnable and unsubscribes in OnDisable) and moves Progress. Reaching objective
/// completes it, which MissionsMgr announces; RewardMission then gives its rewards and MissionsMgr
/// puts the next mission in its place. Progress and state are kept in the save.
/// </summary>
public class Mission : MonoBehaviour
{
	public string id;
	/// <summary>
	/// What counts: "all", or the enemy class name or pet id the kind compares.
	/// </summary>
	public string target = "all";
	public int objective;
	/// <summary>
	/// The localization key of the description ("mission_kill"), where %objectif stands for the
	/// objective.
	/// </summary>
	public string desc;
	/// <summary>
	/// The world the mission belongs to ("w1"), or empty.
	/// </summary>
	public string worldID;
	public List<Reward> rewards = new List<Reward>();

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}

	/// <summary>
	/// Ignored once the mission is completed.
	/// </summary>
	public int Progress
	{
		get { return SaveGame.GetInt("mission_" + id + "_progress"); }
		set
		{
			if (Completed)
				return;
			SaveGame.SetInt("mission_" + id + "_progress", value);
			if (value >= objective)
				Completed = true;
		}
	}

	public bool Completed
	{
		get { return SaveGame.GetInt("mission_" + id + "_completed") == 1; }
		set
		{
			bool wasCompleted = Completed;
			SaveGame.SetInt("mission_" + id + "_completed", value ? 1 : 0);
			if (value && !wasCompleted)
				MissionsMgr.MissionCompleted(this);
		}
	}

	public bool Rewarded
	{
		get { return SaveGame.GetInt("mission_" + id + "_rewarded") == 1; }
	}

	public string FormatDescription()
	{
		return Localization.Localize(desc).Replace("%objectif", objective.ToString());
	}

	/// <summary>
	/// The description followed by the progress, "(3/10)".
	/// </summary>
	public string FormatProgressDescription()
	{
		return FormatDescription() + " (" + Mathf.Min(Progress, objective) + "/" + objective + ")";
	}

	/// <summary>
	/// Gives the rewards of a completed mission, once, and makes way for the next mission.
	/// </summary>
	public void RewardMission()
	{
		if (!Completed || Rewarded)
			return;

		foreach (Reward reward in rewards)
			reward.OnReward();

		SaveGame.SetInt("mission_" + id + "_rewarded", 1);
		MissionsMgr.GetActiveMissions();
	}
}
