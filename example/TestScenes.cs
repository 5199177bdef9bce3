using UnityEngine;

/// <summary>The test screens as their scene files would hold them: the touch test and the video test.</summary>
public static class TestScenes
{
	public const string Touch = "TouchTest";
	public const string Video = "VideoTest";

	/// <summary>A cube with the touch-input component and the test script that moves, grows and jumps it on touches.</summary>
	public static void BuildTouch()
	{
		GameObject cube = EngineHost.NewObject("Cube");
		cube.AddComponent<ELRENORInputControl>();
		cube.AddComponent<TestScript>();
		EngineHost.Activate(cube);
	}

	/// <summary>The video test screen with the intro's subtitles.</summary>
	public static void BuildVideo()
	{
		GameObject video = EngineHost.NewObject("Video");
		video.AddComponent<TestELRENORVideo>()._subtitlesSrt = Resources.Load<TextAsset>("Subtitles/Intro");
		EngineHost.Activate(video);
	}
}
