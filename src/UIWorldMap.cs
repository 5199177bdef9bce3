using UnityEngine;
using System.Collections;

/// <summary>
/// The world choice: a carousel of UIWorldWidget elements, one per world, opening on the active
/// world. The world the carousel settles on becomes the active world, kept in the save for the next menu. Play starts
/// the run of an unlocked world's next level through the loading screen. Back closes it and brings the main menu back.
/// </summary>
public class UIWorldMap : UICaroussel
{
	private static UIWorldMap _instance;
	private static string panelName = "WorldMapPanel";

	public static UIWorldMap Map
	{
		get
		{
			if (_instance == null)
				Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
			return _instance;
		}
	}

	protected override void Awake()
	{
		_instance = this;
		base.Awake();
		EventSelected += OnWorldSelected;
	}

	protected override void OnOpening()
	{
		base.OnOpening();
		SetElementsToDisplay();
	}

	protected override IEnumerator SettingElements()
	{
		isSetting = true;

		for (int i = 0; i < LevelsMgr.WorldList.Count; i++)
		{
			if (i == elements.Count)
			{
				GameObject widget = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Widget/WorldWidget"));
				widget.transform.parent = childParent;
				widget.transform.localScale = Vector3.one;
				UIWorldWidget view = widget.GetComponent<UIWorldWidget>();
				view.Caroussel = this;
				elements.Add(view);
			}
			(elements[i] as UIWorldWidget).World = LevelsMgr.WorldList[i];
		}

		activeElement = elements.Count;
		_stateStep = activeElement > 1 ? 1f / (activeElement - 1) : 1f;
		_angleRange = angleStep * (activeElement - 1);
		_distanceRange = distanceStep * (activeElement - 1);
		_selectedIndex = Mathf.Max(0, LevelsMgr.WorldList.IndexOf(LevelsMgr.activeWorld));

		isSetting = false;
		yield break;
	}

	private void OnWorldSelected(UICarousselElement element)
	{
		LevelsMgr.activeWorld = (element as UIWorldWidget).World;
		SaveGame.SetString("activeWorld", LevelsMgr.activeWorld.id);
	}

	/// <summary>
	/// The world's next level to play: its first unlocked level not yet completed, else its last unlocked one.
	/// </summary>
	private void OnPlayPressed()
	{
		if (state != EWindowState.opened || LevelsMgr.activeWorld.Locked)
			return;
		foreach (Level level in LevelsMgr.activeWorld.levels)
		{
			if (level.Locked)
				continue;
			LevelsMgr.activeLevel = level;
			if (!level.Completed)
				break;
		}
		UILoadingScreen.levelToLoad = "Start_Pattern";
		EventClosed += OnPlayClosed;
		Close();
	}

	private void OnPlayClosed()
	{
		EventClosed -= OnPlayClosed;
		UILoadingScreen.LoadingScreen.Open();
	}

	private void OnBackPressed()
	{
		if (state == EWindowState.opened)
		{
			EventClosed += OnBackClosed;
			Close();
		}
	}

	private void OnBackClosed()
	{
		EventClosed -= OnBackClosed;
		UIMainMenu.MainMenu.Open();
	}
}
