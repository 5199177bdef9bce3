using UnityEngine;

/// <summary>Builds the scenes the way their scene files would, with blank placeholder art.</summary>
public static class Scenes
{
	public const string Start = "Start";
	public const string Menu = "Menu";

	public static void Register()
	{
		EngineHost.RegisterScene(Start, BuildStart);
		EngineHost.RegisterScene(Menu, BuildMenu);
		EngineHost.RegisterScene(WorldMapScene.Name, WorldMapScene.Build);
		LevelScene.Register();
		EngineHost.RegisterScene(TestScenes.Touch, TestScenes.BuildTouch);
		EngineHost.RegisterScene(TestScenes.Video, TestScenes.BuildVideo);
	}

	static void Camera()
	{
		GameObject cam = EngineHost.NewObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		EngineHost.Activate(cam);
	}

	/// <summary>The persistent managers: ApplicasaMgr, with the action queue, the Amazon store's listener, the local notifications and the music as children.</summary>
	public static void Managers()
	{
		GameObject applicasa = EngineHost.NewObject("ApplicasaMgr");
		applicasa.AddComponent<ApplicasaMgr>();
		EngineHost.NewObject("ApplicasaActionMgr", applicasa).AddComponent<ApplicasaActionMgr>();
		EngineHost.NewObject("AmazonIAPMgr", applicasa).AddComponent<AmazonIAPMgr>();
		EngineHost.NewObject("LocalNotesMgr", applicasa).AddComponent<RakooLocalNotesMgr>().notes = new[] {
			Note("pet_turret"), Note("pet_protector"), Note("pet_scream"), Note("pet_heart"), Note("next_life"), Note("max_life") };
		EngineHost.NewObject("MusicMgr", applicasa).AddComponent<MusicMgr>();
		EngineHost.Activate(applicasa);
	}

	static LocalNote Note(string id)
	{
		return new LocalNote { id = id, text = "note_" + id };
	}

	/// <summary>The start scene: the persistent managers, the Intro splash with two logos, then the video object; the persistent soft patcher.</summary>
	public static void BuildStart()
	{
		Camera();
		Managers();
		GameObject intro = EngineHost.NewObject("Intro");
		GameObject logo = EngineHost.NewObject("Logo", intro);
		GameObject video = EngineHost.NewObject("Video", intro);
		video.SetActive(false);
		video.AddComponent<IntroVideo>().subtitles = Resources.Load<TextAsset>("Subtitles/Intro");
		Intro script = intro.AddComponent<Intro>();
		script.logos = new Texture[] { new Texture2D(512, 256) { name = "logo1" }, new Texture2D(512, 256) { name = "logo2" } };
		script._logo = logo.AddComponent<GUITexture>();
		script._video = video;
		script.fadeDuration = 0.5f;
		script.standDuration = 1f;
		EngineHost.Activate(intro);
		Patcher();
	}

	static void Patcher()
	{
		GameObject patcher = EngineHost.NewObject("SoftPatcher");
		SoftPatcher softPatcher = patcher.AddComponent<SoftPatcher>();
		softPatcher._settingsXml = Resources.Load<TextAsset>("SoftPatcher/Settings");
		softPatcher._schemaXml = Resources.Load<TextAsset>("SoftPatcher/Schema");
		EngineHost.Activate(patcher);
	}

	/// <summary>
	/// The menu scene: the persistent managers and soft patcher of the start scene, the sprite view's camera, and
	/// UIMenuAnimations with the backdrop it drives (the heroine and the event characters, the four worlds, the logo
	/// with its clips and button, the title). UIMenuAnimations creates the menu's windows and opens the main menu.
	/// </summary>
	public static void BuildMenu()
	{
		Managers();
		Patcher();
		GameObject view = EngineHost.NewObject("View");
		view.tag = "MainCamera";
		view.AddComponent<Camera>().orthographicSize = 320;
		view.AddComponent<OTView>();
		EngineHost.Activate(view);

		GameObject menu = EngineHost.NewObject("Menu");
		UIMenuAnimations script = menu.AddComponent<UIMenuAnimations>();
		script.world1 = World(menu, "World1");
		script.world2 = World(menu, "World2");
		script.world3 = World(menu, "World3");
		script.world4 = World(menu, "World4");
		script.selrorix = Character(menu, "Selrorix", "Menu_Selrorix_ani", true);
		script.heart = Character(menu, "Heart", "Menu_Heart_ani", true);
		script.kirookette = Character(menu, "Kirookette", "Menu_Kirookette_ani", true);
		script.stars = Character(menu, "Stars", "Menu_Stars_ani", true);
		script.pig = Character(menu, "Pig", "Menu_Pig_ani", false);
		script.dodo = Character(menu, "Dodo", "Menu_Dodo_ani", false);
		script.standPos = script.selrorix.position = new Vector2(-200, -150);
		script.jumpinPos = new Vector2(0, -250);
		script.timeEventMin = 6;
		script.timeEventMax = 12;
		script.pigSpeed = 400;
		script.dodoSpeedx = 300;
		script.dodoSpeedy = 300;

		GameObject logo = EngineHost.NewObject("Logo", menu);
		logo.tag = "logo";
		logo.AddComponent<BoxCollider>();
		Animation clips = script.logoAnimation = logo.AddComponent<Animation>();
		clips.AddClip(new AnimationClip("logoStart", 1f), "logoStart");
		clips.AddClip(new AnimationClip("logoClose", 0.5f), "logoClose");
		clips.AddClip(new AnimationClip("logoClick", 0.5f), "logoClick");
		UIButtonMessage button = logo.AddComponent<UIButtonMessage>();
		button.target = menu;
		button.functionName = "OnLogoPressed";
		script.title = EngineHost.NewObject("Title", menu).AddComponent<UITexture>();
		EngineHost.Activate(menu);
	}

	static Transform World(GameObject parent, string name)
	{
		GameObject world = EngineHost.NewObject(name, parent);
		EngineHost.NewObject("Sky", world).AddComponent<OTSprite>();
		EngineHost.NewObject("Ground", world).AddComponent<OTSprite>();
		return world.transform;
	}

	static OTAnimatingSprite Character(GameObject parent, string name, string animation, bool visible)
	{
		OTAnimatingSprite sprite = EngineHost.NewObject(name, parent).AddComponent<OTAnimatingSprite>();
		sprite._animationName = animation;
		sprite.playOnStart = false;
		sprite.visible = visible;
		return sprite;
	}
}
