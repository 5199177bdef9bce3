using System;
using UnityEngine;

/// <summary>A level scene with a cut-scene, as its scene file would hold it: the view's camera, the music, the heroine with her shadow, the scene T (its inspector values set by setup, the heroine walking from 0,0 to 300,0 while the view scrolls from 0,0 to 400,0 in a second), and the run (KGO), which opens the cut-scene screen on its first frame.</summary>
static class CutSceneLevel
{
	public static SelrorixGlobal Kgo { get { return SelrorixGlobal.KGO; } }

	public static T Build<T>(Action<T> setup, bool playOnStart = true, int distance = 0) where T : CutScene
	{
		UpgradesMgr.LoadUpgrades();
		LevelsMgr.activeWorld = LevelsMgr.GetWorldById("w1");
		LevelsMgr.activeLevel = LevelsMgr.activeWorld.levels[0];

		GameObject cam = EngineHost.NewObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().orthographicSize = 320;
		OTView view = cam.AddComponent<OTView>();
		EngineHost.Activate(cam);
		EngineHost.Activate(EngineHost.NewObject("MusicMgr")).AddComponent<MusicMgr>();

		GameObject hero = EngineHost.NewObject("Selrorix");
		OTAnimatingSprite sprite = hero.AddComponent<OTAnimatingSprite>();
		sprite._animationName = "Selrorix_ani";
		hero.AddComponent<BoxCollider>();
		AKSprite heroine = hero.AddComponent<AKSprite>();
		heroine.shadow = EngineHost.NewObject("Shadow", hero).AddComponent<FXShadow>();
		EngineHost.Activate(hero);

		GameObject go = EngineHost.NewObject(typeof(T).Name);
		T scene = go.AddComponent<T>();
		scene.selrorix = heroine;
		scene.selrorixSprite = sprite;
		scene.view = view;
		scene.selrorixEnd = new Vector2(300, 0);
		scene.viewEnd = new Vector2(400, 0);
		scene.duration = 1;
		scene.playOnStart = playOnStart;
		setup(scene);

		GameObject run = EngineHost.NewObject("KGO");
		SelrorixGlobal kgo = run.AddComponent<SelrorixGlobal>();
		kgo.selrorixSprite = heroine;
		if (!playOnStart)
			kgo.timedCutscenes = new[] { new TimedCutscene { distance = distance, cutscene = scene } };
		EngineHost.Activate(go);
		EngineHost.Activate(run);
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
