using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The missions screen: the active missions as UIMissionWidget rows, with the chest beside them.
/// Once opened, each completed mission is validated in turn (its rewards fly to the chest) and its
/// row renewed with the next mission. The next and close buttons show as the caller asks; either
/// one closes the screen.
/// </summary>
public class UIMissions : UIWindow
{
	private static UIMissions _instance;
	private static string panelName = "MissionsPanel";

	public static UIMissions Missions
	{
		get
		{
			if (_instance == null)
				Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
			return _instance;
		}
	}

	public bool displayNextButton = false;
	public bool displayCloseButton = true;
	public GameObject nextButton;
	public GameObject closeButton;
	public UIMissionWidget[] rows;

	private bool _rowDone;

	protected override void Awake()
	{
		_instance = this;
		base.Awake();
		foreach (UIMissionWidget row in rows)
		{
			row.EventMissionValidated += OnRowDone;
			row.EventMissionRenewed += OnRowDone;
		}
	}

	protected override void OnOpening()
	{
		base.OnOpening();
		nextButton.SetActive(displayNextButton);
		closeButton.SetActive(displayCloseButton);

		List<Mission> missions = MissionsMgr.GetActiveMissions();
		for (int i = 0; i < rows.Length; i++)
			rows[i].Mission = i < missions.Count ? missions[i] : null;

		UIChest.Chest.Open();
	}

	protected override void OnOpened()
	{
		base.OnOpened();
		StartCoroutine("ValidateMissions");
	}

	private IEnumerator ValidateMissions()
	{
		foreach (UIMissionWidget row in rows)
		{
			_rowDone = false;
			if (!row.CheckMission(false))
				continue;
			while (!_rowDone)
				yield return null;

			// The rewarded mission has left the active ones; the row takes the one no row shows.
			Mission next = MissionsMgr.GetActiveMissions().Find(delegate(Mission m) { return System.Array.Find(rows, r => r.Mission == m) == null; });
			_rowDone = false;
			if (!row.SetNewMission(next))
				continue;
			while (!_rowDone)
				yield return null;
		}
	}

	private void OnRowDone()
	{
		_rowDone = true;
	}

	protected override void OnClosing()
	{
		base.OnClosing();
		UIChest.Chest.Close();
	}

	private void OnNextPressed()
	{
		if (state == EWindowState.opened)
			Close();
	}

	private void OnClosePressed()
	{
		if (state == EWindowState.opened)
			Close();
	}
}
