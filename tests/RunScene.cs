using UnityEngine;

/// <summary>A run of a level in the registered run scene, built from the level's data with its finish line off, and what stands in for the missing physics and for objects a test adds: sprite objects placed in it, a touch, a collect.</summary>
static class RunScene
{
	public static SelrorixGlobal Build(string level = "1_2")
	{
		UpgradesMgr.LoadUpgrades();
		LevelsMgr.activeWorld = LevelsMgr.GetWorldById("w" + level[0]);
		LevelsMgr.activeLevel = LevelsMgr.GetLevelById(level);
		Application.LoadLevel(LevelScene.Name);
		Finish.finishLine.enabled = false;
		EngineHost.Step(2);
		return SelrorixGlobal.KGO;
	}

	/// <summary>A sprite object of the level at x, y: collidable, damaging when damages is above 0.</summary>
	public static T Place<T>(float x, float y = 0, int damages = 1) where T : ABBSprite
	{
		GameObject go = EngineHost.NewObject(typeof(T).Name);
		go.transform.position = new Vector3(x, y, 0);
		go.AddComponent<OTSprite>().collidable = true;
		go.AddComponent<BoxCollider>();
		T abb = go.AddComponent<T>();
		abb._damages = damages;
		EngineHost.Activate(go);
		return abb;
	}

	/// <summary>A boost pickup of the level whose boost is the prefab Prefabs/Boosts/boost.</summary>
	public static BoostableObject Pickup(string boost, int level = 0, float x = 600)
	{
		GameObject go = EngineHost.NewObject("Pickup " + boost);
		go.transform.position = new Vector3(x, 0, 0);
		go.AddComponent<OTSprite>();
		go.AddComponent<BoxCollider>();
		BoostableObject pickup = go.AddComponent<BoostableObject>();
		pickup.boostGameObject = (GameObject)Resources.Load("Prefabs/Boosts/" + boost);
		pickup.level = level;
		EngineHost.Activate(go);
		return pickup;
	}

	/// <summary>The host's part of a collision: the sprite of a is told that it touches b.</summary>
	public static void Touch(Component a, Component b, bool enter = false)
	{
		OTObject sprite = a.GetComponent<OTObject>();
		(enter ? sprite.onEnter : sprite.onCollision)(b.GetComponent<Collider>());
	}

	public static void Collect(SelrorixGlobal kgo, ABBSprite pickup)
	{
		Touch(kgo.selrorixSprite.GetComponentInChildren<CollectTrigger>(), pickup, true);
	}
}
