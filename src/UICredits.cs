using UnityEngine;

/// <summary>
/// The credits screen: the credits text, closed by its back button.
/// </summary>
public class UICredits : UIWindow
{
	private static UICredits _instance;
	private static string panelName = "CreditsPanel";

	public static UICredits Credits
	{
		get
		{
			if (_instance == null)
				Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
			return _instance;
		}
	}

	public UILabel text;

	protected override void Awake()
	{
		_instance = this;
		base.Awake();
	}

	protected override void OnOpening()
	{
		base.OnOpening();
		text.text = Localization.Localize("credits_text");
	}

	private void OnBackPressed()
	{
		if (state == EWindowState.opened)
			Close();
	}
}
