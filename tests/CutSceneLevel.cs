using UnityEngine;

/// <summary>The run of a level with a cut-scene in the registered run scene, as the level's data makes it; the run (KGO) opens the cut-scene screen on its first frame, as the level is built.</summary>
static class CutSceneLevel
{
	public static SelrorixGlobal Kgo { get { return SelrorixGlobal.KGO; } }

	/// <summary>The level's run after its first frame, and its cut-scene T.</summary>
	public static T Build<T>(string level) where T : CutScene
	{
		UpgradesMgr.LoadUpgrades();
		LevelsMgr.activeWorld = LevelsMgr.GetWorldById("w" + level[0]);
		LevelsMgr.activeLevel = LevelsMgr.GetLevelById(level);
		Application.LoadLevel(LevelScene.Name);
		EngineHost.Step();
		return Object.FindObjectOfType<T>();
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
