using UnityEngine;
using System.Collections;

/// <summary>
/// The panel of a run's start: the level's title over the loading screen. Opened by the loading
/// screen with waitForLoading set, it stays until the level is loaded, then after displayDuration it
/// completes and closes, which lets the loading screen close behind it.
/// </summary>
public class UIStartStage : UIWindow
{
	private static UIStartStage _instance;
	private static string panelName = "StartStagePanel";

	public static bool waitForLoading;

	public UILabel title;
	public float displayDuration = 1f;

	public static UIStartStage StartStage
	{
		get
		{
			if (_instance == null)
			{
				Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
			}
			return _instance;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_instance = this;
	}

	protected override void OnOpening()
	{
		base.OnOpening();
		title.text = LevelsMgr.activeLevel != null
			? Localization.Localize("stage_start").Replace("%value", LevelsMgr.activeLevel.name)
			: string.Empty;
		if (waitForLoading)
		{
			UILoadingScreen.EventLoadingComplete += OnLoadingComplete;
		}
	}

	protected override void OnOpened()
	{
		base.OnOpened();
		if (!waitForLoading)
		{
			StartCoroutine(Finish());
		}
	}

	private void OnLoadingComplete()
	{
		UILoadingScreen.EventLoadingComplete -= OnLoadingComplete;
		waitForLoading = false;
		StartCoroutine(Finish());
	}

	private IEnumerator Finish()
	{
		yield return new WaitForSeconds(displayDuration);
		OnCompleted();
		Close();
	}
}
