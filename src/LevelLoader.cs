using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sets up the level being played when its run's scene starts: the level's start and timed
/// cut-scenes from Prefabs/CutScenes. Keeps the flowers of the level: totalFlowers placed in it, and
/// levelFlowers, those still to collect. Each level scene starts them afresh.
/// </summary>
public class LevelLoader : MonoBehaviour
{
	public static int totalFlowers;
	public static List<GameObject> levelFlowers = new List<GameObject>();

	void Awake()
	{
		totalFlowers = 0;
		levelFlowers.Clear();
	}

	void Start()
	{
		SelrorixGlobal kgo = SelrorixGlobal.KGO;
		Level level = LevelsMgr.activeLevel;
		if (level == null)
			return;

		if (level.cutscene != null)
			AddCutScene(level.cutscene).playOnStart = true;
		List<TimedCutscene> timed = new List<TimedCutscene>();
		foreach (TimedCutsceneName t in level.timedCutscenes)
			timed.Add(new TimedCutscene { distance = t.distance, cutscene = AddCutScene(t.cutsceneName) });
		kgo.timedCutscenes = timed.ToArray();
	}

	/// <summary>
	/// The named cut-scene of Prefabs/CutScenes, moving the run's heroine and view.
	/// </summary>
	private CutScene AddCutScene(string name)
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/CutScenes/" + name));
		CutScene scene = go.GetComponentInChildren<CutScene>();
		scene.selrorix = SelrorixGlobal.KGO.selrorixSprite;
		scene.selrorixSprite = scene.selrorix.sprite;
		scene.view = OT.view;
		return scene;
	}
}
