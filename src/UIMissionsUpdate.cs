/*
 * Completed missions from MissionsMgr are queued, and a banner opens only from the closed state;
 * each close shows the next queued one, so banners follow one another until the queue is empty.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The banner telling that a mission has just been completed: each mission MissionsMgr reports
/// completed is shown in turn for delay seconds.
/// </summary>
public class UIMissionsUpdate : UIWindow
{
	private static UIMissionsUpdate _instance;
	private static string panelName = "MissionsUpdatePanel";

	public static UIMissionsUpdate MissionsUpdate
	{
		get
		{
			if (_instance == null)
				Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
			return _instance;
		}
	}

	public UILabel descr;
	public float delay = 2f;

	private List<Mission> queue = new List<Mission>();

	protected override void Awake()
	{
		_instance = this;
		base.Awake();
		MissionsMgr.EventMissionCompleted += OnMissionCompleted;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		MissionsMgr.EventMissionCompleted -= OnMissionCompleted;
	}

	private void OnMissionCompleted(Mission mission)
	{
		queue.Add(mission);
		// While the banner is opening, shown or closing, the mission only waits in the queue;
		// OnClosed picks it up.
		if (state == EWindowState.closed)
			ShowNext();
	}

	private void ShowNext()
	{
		// Both callers ensure the queue holds at least one mission here.
		descr.text = queue[0].FormatDescription();
		queue.RemoveAt(0);
		Open();
	}

	protected override void OnOpened()
	{
		base.OnOpened();
		// The delay counts from the end of the opening, not from Open.
		Invoke("Close", delay);
	}

	protected override void OnClosed()
	{
		base.OnClosed();
		if (queue.Count > 0)
			ShowNext();
	}
}
