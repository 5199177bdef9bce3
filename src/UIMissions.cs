using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The missions screen: the active missions, with the chest beside them. Its next and close buttons
/// show as the caller asks; either one closes the screen.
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
	public UILabel[] rows;

	protected override void Awake()
	{
		_instance = this;
		base.Awake();
	}

	protected override void OnOpening()
	{
		base.OnOpening();
		nextButton.SetActive(displayNextButton);
		closeButton.SetActive(displayCloseButton);

		List<Mission> missions = MissionsMgr.GetActiveMissions();
		for (int i = 0; i < rows.Length; i++)
			rows[i].text = i < missions.Count ? missions[i].FormatProgressDescription() : string.Empty;

		UIChest.Chest.Open();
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
