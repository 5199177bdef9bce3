/*
 * Drives input components with the engine host's simulated touches and clock. The cases are a
 * scrollable map that follows drags within its bounds and eases along an animation curve, a touch
 * test scene that moves, scales and jumps a cube, and a video scene whose subtitles and finished
 * notice are checked. Build creates an object that already carries the input control component.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TouchAndVideoTests : HostTest
{
	static GameObject Build(string name)
	{
		GameObject go = EngineHost.NewObject(name);
		go.AddComponent<ELRENORInputControl>();
		return go;
	}

	[Fact]
	public void MapFollowsADragWithinItsBoundsAndEasesWithItsCurve()
	{
		GameObject cam = Build("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.localPosition = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>().orthographicSize = 5;
		cam.AddComponent<KView>().customSize = 5;
		GameObject map = EngineHost.NewObject("Map");
		map.AddComponent<BoxCollider>().size = new Vector3(40, 10, 1);
		ScrollableArea area = map.AddComponent<ScrollableArea>();
		area.moveCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.8f), new Keyframe(1, 1));
		EngineHost.Activate(cam);
		EngineHost.Activate(map);
		EngineHost.Step();
		// Bounds are set up after a step, once the camera and collider are active. The map starts
		// at 12.5: half of the 40-unit collider (20) minus half of the 15-unit-wide view (7.5).
		area.InitBound();
		area.Interactive = true;
		Assert.Equal(12.5f, map.transform.localPosition.x, 3);

		// 64 screen pixels make a world unit (half of 640 pixels covers 5 units).
		EngineHost.Touch(TouchPhase.Began, new Vector2(480, 320));
		EngineHost.Touch(TouchPhase.Moved, new Vector2(160, 320));
		EngineHost.Step(2);
		// The 320 pixels dragged to the left are 5 units, so 12.5 becomes 7.5.
		Assert.Equal(7.5f, map.transform.localPosition.x, 3);
		EngineHost.Touch(TouchPhase.Moved, new Vector2(-1500, 400));
		EngineHost.Touch(TouchPhase.Ended, new Vector2(-1500, 400));
		EngineHost.Step(4);
		// The drag of a further 1660 pixels, about 26 units, would reach roughly -18.4, but it is
		// clamped at -12.5, the mirror of the starting bound.
		Assert.Equal(new Vector3(-12.5f, 0, 0), map.transform.localPosition);

		// 17.5 units at 10 a second, plus a second: 2.75 s, 80% of the way at half time.
		area.StartCoroutine(area.MoveTo(new Vector3(-5, 0, 0), 10));
		EngineHost.Wait(1.375f);
		// At half time the curve gives 0.8, so x is about -12.5 + 0.8 × 17.5 = 1.5.
		Assert.InRange(map.transform.localPosition.x, 1.2f, 1.9f);
		EngineHost.Wait(1.5f);
		// After 2.875 s the move is over, and the map rests near 5, which is the target's x
		// negated.
		Assert.InRange(map.transform.localPosition.x, 4.9f, 5f);
	}

	[Fact]
	public void TestSceneMovesWithADragGrowsWithPressTimeResetsOnReleaseAndJumpsOnTap()
	{
		Application.LoadLevel(TestScenes.Touch);
		GameObject go = GameObject.Find("Cube");
		EngineHost.Step();
		EngineHost.Touch(TouchPhase.Began, new Vector2(100, 100));
		EngineHost.Touch(TouchPhase.Moved, new Vector2(130, 80));
		EngineHost.Step(2);
		Assert.True(Logged("start"));
		// A drag of (30, -20) pixels moves the cube by the same amount in its local position.
		Assert.Equal(new Vector3(30, -20, 0), go.transform.localPosition);
		EngineHost.Wait(2);
		// Holding the press for two seconds roughly doubles the cube's scale.
		Assert.InRange(go.transform.localScale.x, 1.9f, 2.2f);
		EngineHost.Touch(TouchPhase.Ended, new Vector2(130, 80));
		EngineHost.Step();
		Assert.True(Logged("end"));
		Assert.Equal(Vector3.one, go.transform.localScale);
		Assert.Equal(new Vector3(30, -20, 0), go.transform.localPosition);

		EngineHost.Touch(TouchPhase.Began, new Vector2(200, 200));
		// A movement of 3 by 1 pixels still counts as a tap, and a tap sends the cube to (0, 0,
		// 50).
		EngineHost.Touch(TouchPhase.Ended, new Vector2(203, 201));
		EngineHost.Step(2);
		Assert.True(Logged("Tap"));
		Assert.Equal(new Vector3(0, 0, 50), go.transform.localPosition);
	}

	[Fact]
	public void VideoScreenLocalizesSubtitlesPlaysAndShowsTheFinishedNoticeForThreeSeconds()
	{
		Application.LoadLevel(TestScenes.Video);
		EngineHost.Step();
		Assert.Equal(new[] { "[Play Video Intro.mp4]", "[Play Video video.mp4]" }, EngineHost.GuiDrawn);
		EngineHost.ClickGui("Play Video Intro.mp4");
		EngineHost.Step();
		Assert.True(Logged("ELRENORVideo.Play Intro.mp4"));
		string srt;
		// The host log is shared, so it is searched while its lock is held.
		lock (EngineHost.Log) srt = EngineHost.Log.Single(l => l.StartsWith("sLocalizedSRT"));
		Assert.Contains("00:00:02,500 --> 00:00:04,000\nIntro subtitle two.", srt);
		Assert.Contains("Intro subtitle one.", srt);

		Assert.True(EngineHost.WaitUntil(() => Logged("Received finished")));
		Assert.Contains("Received Finished Event!", EngineHost.GuiDrawn);
		// The notice is still drawn at 2.5 s and is gone by 3.1 s, which brackets its three-second
		// display.
		EngineHost.Wait(2.5f);
		Assert.Contains("Received Finished Event!", EngineHost.GuiDrawn);
		EngineHost.Wait(0.6f);
		Assert.DoesNotContain("Received Finished Event!", EngineHost.GuiDrawn);
	}
}
