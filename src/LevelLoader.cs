using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the level being played when its run's scene starts: the level's patterns (files of
/// Resources/Patterns) one after another, each Size columns long, their LD objects instantiated from
/// Prefabs/LDPrefabs on their grid cells and their deco sprites, the finish line after the last one,
/// and the level's start and timed cut-scenes from Prefabs/CutScenes. UIMenu's test levels are scenes
/// named after the one pattern that makes them. Keeps the flowers of the level: totalFlowers placed
/// in it, and levelFlowers, those still to collect.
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
		if (LevelsMgr.activeLevel == null)
		{
			// Loaded without a level chosen (a test level, or the host's scene command), the run is the
			// first level's, for its end and result screen.
			LevelsMgr.activeWorld = LevelsMgr.WorldList[0];
			LevelsMgr.activeLevel = LevelsMgr.activeWorld.levels[0];
		}
		Level level = LevelsMgr.activeLevel;
		if (Application.loadedLevelName != "Start_Pattern")
			level = new Level { patterns = new string[] { Application.loadedLevelName } };

		int col = 0;
		foreach (string name in level.patterns)
		{
			PatternDataInfo pattern = new XMLSerializer<PatternDataInfo>().Deserialize(Application.dataPath + "/Resources/Patterns/" + name + ".xml");
			foreach (LDDataInfo ld in pattern.LDPatternInfo)
			{
				GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/LDPrefabs/" + ld.Name));
				ABBSprite abb = go.GetComponent<ABBSprite>();
				abb._row = ld.Row;
				abb._col = col + ld.Col;
				abb.SetPositionFromRowCol();
				if (abb is Flower)
					levelFlowers.Add(go);
			}
			foreach (DecoDataInfo deco in pattern.DecoPatternInfo)
			{
				OTSprite sprite = new GameObject(deco.Name).AddComponent<OTSprite>();
				sprite.image = (Texture)Resources.Load(deco.Name, typeof(Texture));
				sprite.position = new Vector2(col * kgo.LineH + deco.X, deco.Y);
				sprite.transform.localScale = new Vector3(deco.ScaleX, deco.ScaleY, 1);
				sprite.transform.eulerAngles = new Vector3(0, 0, deco.Rotation);
				sprite.flipHorizontal = deco.HorizontalFlip;
				sprite.flipVertical = deco.VerticalFlip;
			}
			col += pattern.Size;
		}
		totalFlowers = levelFlowers.Count;
		Finish.finishLine.transform.position = new Vector3(col * kgo.LineH, 0, 0);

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
