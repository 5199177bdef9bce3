/*
 * Builds the world map scene. It sets up a map camera with touch input and a draggable map holding
 * the first world's level buttons, a metagoal, a video element and Rakoo. Startup actions are
 * chained through their nextAction fields, starting with centring on Rakoo. WorldMap receives the
 * chain's head. Two buy actions stand outside that chain; only the tutorial check refers to them.
 * The Reward window must already exist in SimpleUIManager, since its first state selector and text
 * are taken from it.
 */
using UnityEngine;

/// <summary>
/// The world map scene as its scene file would hold it, blank art: the draggable map with the
/// first world's level buttons, a metagoal picture, a video button and Rakoo, and the chain of
/// actions that runs when the map starts.
/// </summary>
public static class WorldMapScene
{
	public const string Name = "WorldMap";
	public static readonly string[] Levels = { "1_1", "1_2", "1_3", "1_4", "1_b1", "1_boss" };

	static T Add<T>(string name, GameObject parent, Vector3 position) where T : Component
	{
		GameObject go = EngineHost.NewObject(name, parent);
		go.transform.localPosition = position;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Names the new action after its type and links the previous action to it. It then moves
	/// previous forward, so repeated calls with the same ref build a chain in call order.
	/// </summary>
	static T Action<T>(GameObject parent, ref SimpleAction previous) where T : SimpleAction
	{
		T action = Add<T>(typeof(T).Name, parent, Vector3.zero);
		if (previous != null) EngineHost.Set(previous, "nextAction", action);
		previous = action;
		return action;
	}

	public static void Build()
	{
		GameObject cam = EngineHost.NewObject("Map Camera");
		cam.tag = "MainCamera";
		cam.transform.localPosition = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>().orthographicSize = 5;
		cam.AddComponent<KView>().customSize = 5;
		cam.AddComponent<ELRENORInputControl>();
		EngineHost.Activate(cam);

		GameObject root = EngineHost.NewObject("WorldMap");
		GameObject map = EngineHost.NewObject("Map", root);
		map.AddComponent<BoxCollider>().size = new Vector3(60, 10, 1);
		ScrollableArea area = map.AddComponent<ScrollableArea>();
		area.moveCurve = new AnimationCurve();
		GameObject levels = EngineHost.NewObject("Levels", map);
		// Buttons are spaced 6 units apart starting at -20, so "1_1" sits at -20 and "1_boss" at
		// 10.
		for (int i = 0; i < Levels.Length; i++)
		{
			UpdateLevelWorldMap button = Add<UpdateLevelWorldMap>(Levels[i], levels, new Vector3(-20 + 6 * i, 0, 0));
			button.levelID = Levels[i];
			button.state = Add<SimpleUIStateSelector>("State", button.gameObject, Vector3.zero);
			// Each button's state selector gets one child per state.
			foreach (string state in new[] { "locked", "open", "completed", "unlock" }) EngineHost.NewObject(state, button.state.gameObject);
		}
		GameObject metagoals = EngineHost.NewObject("Metagoals", map);
		MetagoalElement metagoal = Add<MetagoalElement>("Metagoal_1_4", metagoals, new Vector3(0, 3, 0));
		metagoal.levelID = "1_4";
		metagoal.fadeDuration = 1;
		metagoal.sprite = metagoal.gameObject.AddComponent<OTSprite>();
		metagoal.gameObject.AddComponent<UpdateMetagoal>().metagoal = metagoal;
		VideoElement video = Add<VideoElement>("Video_1_2", map, new Vector3(-14, -3, -1));
		video.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
		video.levelID = "1_2";
		video.videoName = "w1_story.mp4";
		video.subtitles = Resources.Load<TextAsset>("Subtitles/Intro");
		video.sprite = video.gameObject.AddComponent<OTSprite>();
		video.icon = Add<OTSprite>("Icon", video.gameObject, Vector3.zero);
		// Rakoo starts at -20, on the first button.
		UpdateRakooWorldmap rakoo = Add<UpdateRakooWorldmap>("Rakoo", map, new Vector3(-20, 0, 0));
		rakoo.levels = levels.transform;

		UIWindow reward = SimpleUIManager.GetWindow("Reward");
		GameObject actions = EngineHost.NewObject("Actions", root);
		SimpleAction last = null;
		CenterMapOnRakooAction center = Action<CenterMapOnRakooAction>(actions, ref last);
		EngineHost.Set(center, "rakoo", rakoo.transform);
		EngineHost.Set(center, "levels", levels.transform);
		EngineHost.Set(center, "scrollable", area);
		EngineHost.Set(Action<CheckLevelsAction>(actions, ref last), "levelGo", levels);
		EngineHost.Set(Action<CheckMetagoalsAction>(actions, ref last), "metagaolGo", metagoals);
		Action<CheckRakooAction>(actions, ref last).rakoo = rakoo;
		CheckRewardAction rewards = Action<CheckRewardAction>(actions, ref last);
		// Passing true includes inactive children of the window.
		EngineHost.Set(rewards, "rewardSelector", reward.GetComponentsInChildren<SimpleUIStateSelector>(true)[0]);
		EngineHost.Set(rewards, "quantity", reward.GetComponentsInChildren<SimpleUIText>(true)[0]);
		CheckTutorialWorldMapAction tutorials = Action<CheckTutorialWorldMapAction>(actions, ref last);
		Action<CheckRatingWorldMap>(actions, ref last);
		Action<CheckTutorialBoosterAction>(actions, ref last);
		Action<CheckOpenPreScreen>(actions, ref last);

		GameObject side = EngineHost.NewObject("SideActions", root);
		// Resetting none before each buy action keeps the two actions unlinked from each other and
		// from the startup chain.
		SimpleAction none = null;
		BuyGoodAction moreLives = Action<BuyGoodAction>(side, ref none);
		EngineHost.Set(moreLives, "_itemID", "lives_recharge");
		EngineHost.Set(moreLives, "onBuyFailedNoDiamondAction", Message(side, "info_nodiamond"));
		none = null;
		BuyGoodAction hat = Action<BuyGoodAction>(side, ref none);
		EngineHost.Set(hat, "_itemID", "hat_cowboy");
		EngineHost.Set(hat, "onBuyFailedNoFlowerAction", Message(side, "info_noflower"));
		EngineHost.Set(tutorials, "moreLivesAction", moreLives);
		EngineHost.Set(tutorials, "shopAction", hat);

		WorldMap world = root.AddComponent<WorldMap>();
		world.map = area;
		// Hands WorldMap the head of the chain; the rest is reached through nextAction.
		world.actions = center;
		EngineHost.Activate(root);
	}

	static DisplayMessageAction Message(GameObject parent, string key)
	{
		DisplayMessageAction message = Add<DisplayMessageAction>("Message_" + key, parent, Vector3.zero);
		EngineHost.Set(message, "message", key);
		return message;
	}
}
