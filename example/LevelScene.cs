using UnityEngine;

/// <summary>
/// The run's scene, one for every level, as its scene file would hold it, blank art: the persistent
/// managers, the sprite view's camera, the LevelLoader, the heroine (her animating sprite, collider,
/// collect trigger and shadow), the run (KGO) with its inactive result sequence, and the finish line
/// (the LevelLoader builds the active level and places it after the level's last pattern).
/// UIMenu's test levels are the same scene; "TestLevels" holds UIMenu.
/// </summary>
public static class LevelScene
{
	public const string Name = "Start_Pattern";
	public static readonly string[] TestLevels = { "Inertia_Level_Test", "ITW_Level_Test" };

	public static void Register()
	{
		EngineHost.RegisterScene(Name, Build);
		foreach (string level in TestLevels) EngineHost.RegisterScene(level, Build);
		EngineHost.RegisterScene("TestLevels", () => EngineHost.Activate(EngineHost.NewObject("UIMenu")).AddComponent<UIMenu>());
	}

	public static void Build()
	{
		Scenes.Managers();
		GameObject cam = EngineHost.NewObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().orthographicSize = 320;
		cam.AddComponent<OTView>();
		EngineHost.Activate(cam);
		EngineHost.Activate(EngineHost.NewObject("LevelLoader")).AddComponent<LevelLoader>();

		GameObject hero = EngineHost.NewObject("Selrorix");
		OTAnimatingSprite sprite = hero.AddComponent<OTAnimatingSprite>();
		sprite._animationName = "Selrorix_ani";
		sprite.collidable = true;
		hero.AddComponent<BoxCollider>();
		AKSprite heroine = hero.AddComponent<AKSprite>();
		heroine.shadow = EngineHost.NewObject("Shadow", hero).AddComponent<FXShadow>();
		GameObject trigger = EngineHost.NewObject("CollectTrigger", hero);
		trigger.AddComponent<OTSprite>();
		trigger.AddComponent<CollectTrigger>();
		EngineHost.Activate(hero);

		GameObject run = EngineHost.NewObject("KGO");
		SelrorixGlobal kgo = run.AddComponent<SelrorixGlobal>();
		kgo.selrorixSprite = heroine;
		GameObject result = EngineHost.NewObject("ResultSequence", run);
		result.SetActive(false);
		result.AddComponent<UIResultSequence>().uiCamera = result.AddComponent<Camera>();
		kgo.resultSequence = result;
		EngineHost.Activate(run);

		GameObject finish = EngineHost.NewObject("Finish");
		finish.AddComponent<Finish>();
		EngineHost.Activate(finish);
	}
}
