using System;
using UnityEngine;

/// <summary>The registered run scene with a cut-scene of the level: the scene T (its inspector values set by setup, the heroine walking from 0,0 to 300,0 while the view scrolls from 0,0 to 400,0 in a second); the run (KGO) opens the cut-scene screen on its first frame.</summary>
static class CutSceneLevel
{
	public static SelrorixGlobal Kgo { get { return SelrorixGlobal.KGO; } }

	public static T Build<T>(Action<T> setup, bool playOnStart = true, int distance = 0) where T : CutScene
	{
		UpgradesMgr.LoadUpgrades();
		LevelsMgr.activeWorld = LevelsMgr.GetWorldById("w1");
		LevelsMgr.activeLevel = LevelsMgr.activeWorld.levels[0];

		Application.LoadLevel(LevelScene.Name);
		AKSprite heroine = Kgo.selrorixSprite;
		OTView view = OT.view;

		GameObject go = EngineHost.NewObject(typeof(T).Name);
		T scene = go.AddComponent<T>();
		scene.selrorix = heroine;
		scene.selrorixSprite = heroine.sprite;
		scene.view = view;
		scene.selrorixEnd = new Vector2(300, 0);
		scene.viewEnd = new Vector2(400, 0);
		scene.duration = 1;
		scene.playOnStart = playOnStart;
		setup(scene);

		if (!playOnStart)
			Kgo.timedCutscenes = new[] { new TimedCutscene { distance = distance, cutscene = scene } };
		EngineHost.Activate(go);
		EngineHost.Step();
		return scene;
	}

	/// <summary>Runs the start scene until the screen hands the run back; true when it did within the seconds given.</summary>
	public static bool PlayToEnd(float seconds = 20)
	{
		return EngineHost.WaitUntil(() => !Kgo.isGamePause(), seconds);
	}

	/// <summary>The heroine and the view are where the scene ends.</summary>
	public static bool AtEnd(CutScene scene)
	{
		return scene.selrorixSprite.position == scene.selrorixEnd && scene.view.position == scene.viewEnd
			&& (Vector2)scene.view.camera.transform.position == scene.viewEnd;
	}
}
