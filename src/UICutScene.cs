using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The cut-scene screen of a run, opened when the run starts. It plays the level's start scene (the
/// CutScene with playOnStart) with the run paused; its skip button makes the scene jump to its end
/// (immediate), and a retried level skips it at once. The run then goes on from where the scene
/// left the heroine and the view. Each of the run's timed scenes is started once the run's distance
/// reaches its distance. The screen closes when the run ends or nothing is left to play.
/// </summary>
public class UICutScene : UIWindow
{
	private static UICutScene _instance;
	private static string panelName = "CutScenePanel";

	public static UICutScene Cutscene
	{
		get
		{
			if (_instance == null)
				Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));

			return _instance;
		}
	}

	public GameObject skip;

	/// <summary>
	/// Whether the start scene can play (its sprite sheets are loaded), or there is none.
	/// </summary>
	[HideInInspector]
	public bool isCutsceneReady;

	private CutScene cutscene;
	private List<TimedCutscene> timedCutscenes = new List<TimedCutscene>();

	protected override void Awake()
	{
		base.Awake();
		_instance = this;
		SelrorixGlobal.EventGameEnd += OnGameEnd;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		SelrorixGlobal.EventGameEnd -= OnGameEnd;
	}

	protected override void OnOpening()
	{
		base.OnOpening();
		cutscene = null;
		foreach (CutScene scene in FindObjectsOfType<CutScene>())
		{
			if (scene.playOnStart)
				cutscene = scene;
		}
		timedCutscenes = new List<TimedCutscene>(SelrorixGlobal.KGO.timedCutscenes);
		isCutsceneReady = cutscene == null;
		skip.SetActive(cutscene != null);
	}

	protected override void OnOpened()
	{
		base.OnOpened();
		if (cutscene != null)
			StartCoroutine(PlayStartCutscene());
	}

	private IEnumerator PlayStartCutscene()
	{
		SelrorixGlobal kgo = SelrorixGlobal.KGO;
		kgo.Pause();
		// The scene plays her animations instead of her run.
		cutscene.selrorix.enabled = false;
		while (!cutscene.IsReady())
			yield return null;
		isCutsceneReady = true;

		cutscene.immediate = CutScene.OnRetry;
		CutScene.OnRetry = false;
		yield return cutscene.StartCoroutine(cutscene.Play());

		skip.SetActive(false);
		cutscene.selrorix.enabled = true;
		cutscene = null;
		kgo.Resume();
	}

	void Update()
	{
		SelrorixGlobal kgo = SelrorixGlobal.KGO;
		if (kgo == null)
		{
			Close();
			return;
		}
		if (state != EWindowState.opened || cutscene != null)
			return;

		for (int i = 0; i < timedCutscenes.Count; i++)
		{
			if (kgo.Distance >= timedCutscenes[i].distance)
			{
				CutScene scene = timedCutscenes[i].cutscene;
				timedCutscenes.RemoveAt(i--);
				scene.StartCoroutine(scene.Play());
			}
		}
		if (timedCutscenes.Count == 0)
			Close();
	}

	private void OnSkipPressed()
	{
		if (cutscene != null && skip.activeSelf)
			cutscene.immediate = true;
	}

	private void OnGameEnd()
	{
		Close();
	}
}
