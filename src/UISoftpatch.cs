using UnityEngine;

/// <summary>
/// Downloads the HD content: opening starts SoftPatcher's AutoPatch, and each frame shows its stage,
/// the files left and its error. Cancel aborts the download; once it has ended, back closes the
/// window and brings the main menu back.
/// </summary>
public class UISoftpatch : UIWindow
{
	private static UISoftpatch _instance;
	private static string panelName = "SoftpatchPanel";

	public static UISoftpatch Softpatch
	{
		get
		{
			if (_instance == null)
				Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
			return _instance;
		}
	}

	public UILabel stage;
	public UILabel files;
	public UILabel error;
	public GameObject cancelButton;
	public GameObject backButton;

	protected override void Awake()
	{
		_instance = this;
		base.Awake();
	}

	protected override void OnOpening()
	{
		base.OnOpening();
		// The patcher outlives the menu's scene, so the download runs on it.
		SoftPatcher.Instance.StartCoroutine(SoftPatcher.Instance.AutoPatch());
		Refresh();
	}

	private void Update()
	{
		Refresh();
	}

	private void Refresh()
	{
		SoftPatcher patcher = SoftPatcher.Instance;
		bool ended = !patcher.IsPatching;

		stage.text = patcher.IsComplete ? "Complete" : patcher.PatchingStage;
		files.text = patcher.StatFilesLeft + " / " + patcher.StatFilesTotal;
		error.text = patcher.IsError ? patcher.PatchingError : string.Empty;
		cancelButton.SetActive(!ended);
		backButton.SetActive(ended);
	}

	private void OnCancelPressed()
	{
		SoftPatcher.Instance.IsAborting = true;
	}

	private void OnBackPressed()
	{
		if (state == EWindowState.opened && !SoftPatcher.Instance.IsPatching)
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
