using UnityEngine;

/// <summary>
/// The options screen opened from the main menu. Its back button completes it; the caller then
/// closes it.
/// </summary>
public class UIOption : UIWindow
{
	private static UIOption _instance;
	private static string panelName = "OptionPanel";

	public static UIOption Options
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
	}

	private void OnBackPressed()
	{
		if (state == EWindowState.opened)
			OnCompleted();
	}
}
