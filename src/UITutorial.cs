using UnityEngine;

/// <summary>
/// Shows a tutorial of TipsMgr by id: its title, then its tips one page at a time. Next turns the
/// page and closes the window after the last one.
/// </summary>
public class UITutorial : UIWindow
{
	private static UITutorial _instance;
	private static string panelName = "TutorialPanel";

	public static UITutorial Tutorial
	{
		get
		{
			if (_instance == null)
				Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
			return _instance;
		}
	}

	public UILabel title;
	public UILabel text;

	private Tutorial _tutorial;
	private int _page;

	protected override void Awake()
	{
		_instance = this;
		base.Awake();
	}

	public void Open(string id)
	{
		// The tutorials are read the first time one is asked for.
		if (TipsMgr.tutorials.Count == 0)
			TipsMgr.LoadTips();

		_tutorial = TipsMgr.GetTutorial(id);
		_page = 0;
		title.text = _tutorial.id != null ? _tutorial.desc : string.Empty;
		ShowPage();
		Open();
	}

	private void ShowPage()
	{
		text.text = _tutorial.tips != null && _page < _tutorial.tips.Count ? _tutorial.tips[_page].desc : string.Empty;
	}

	private void OnNextPressed()
	{
		if (state != EWindowState.opened)
			return;

		_page++;
		if (_tutorial.tips != null && _page < _tutorial.tips.Count)
			ShowPage();
		else
			Close();
	}
}
