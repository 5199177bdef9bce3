using UnityEngine;

/// <summary>Builds the scenes the way their scene files would, with blank placeholder art.</summary>
public static class Scenes
{
	public const string Start = "Start";

	public static void Register()
	{
		EngineHost.RegisterScene(Start, BuildStart);
	}

	static void Camera()
	{
		GameObject cam = EngineHost.NewObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		EngineHost.Activate(cam);
	}

	/// <summary>The persistent backend managers: ApplicasaMgr, with the action queue, the Amazon store's listener and the local notifications as children.</summary>
	static void Managers()
	{
		GameObject applicasa = EngineHost.NewObject("ApplicasaMgr");
		applicasa.AddComponent<ApplicasaMgr>();
		EngineHost.NewObject("ApplicasaActionMgr", applicasa).AddComponent<ApplicasaActionMgr>();
		EngineHost.NewObject("AmazonIAPMgr", applicasa).AddComponent<AmazonIAPMgr>();
		EngineHost.NewObject("LocalNotesMgr", applicasa).AddComponent<RakooLocalNotesMgr>().notes = new[] {
			Note("pet_turret"), Note("pet_protector"), Note("pet_scream"), Note("pet_heart"), Note("next_life"), Note("max_life") };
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
		Intro script = intro.AddComponent<Intro>();
		script.logos = new Texture[] { new Texture2D(512, 256) { name = "logo1" }, new Texture2D(512, 256) { name = "logo2" } };
		script._logo = logo.AddComponent<GUITexture>();
		script._video = video;
		script.fadeDuration = 0.5f;
		script.standDuration = 1f;
		EngineHost.Activate(intro);

		GameObject patcher = EngineHost.NewObject("SoftPatcher");
		SoftPatcher softPatcher = patcher.AddComponent<SoftPatcher>();
		softPatcher._settingsXml = Resources.Load<TextAsset>("SoftPatcher/Settings");
		softPatcher._schemaXml = Resources.Load<TextAsset>("SoftPatcher/Schema");
		EngineHost.Activate(patcher);
	}
}
