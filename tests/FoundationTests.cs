/*
 * Covers pieces the game is built on: the intro logo sequence, pattern serialization, asset bundle
 * loading, the queued action runner, number formatting and the test level menu. Each test drives
 * the engine host directly, by loading a scene, stepping frames or starting coroutines on an
 * object it creates, then checks the visible result.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;
using Xunit;

public class FoundationTests : HostTest
{
	[Fact]
	public void IntroFadesLogosThenShowsVideoOnceBackendLoaded()
	{
		Application.LoadLevel(Scenes.Start);
		GUITexture logo = EngineHost.Find("Logo").GetComponent<GUITexture>();
		Intro intro = Object.FindObjectOfType<Intro>();
		EngineHost.Tap();
		EngineHost.Wait(0.5f);
		// At 0.5 s the first logo is still transparent; between 1.3 s and 1.5 s it is fading in,
		// and by 2.5 s it is opaque.
		Assert.Equal(0f, logo.color.a);
		Assert.Equal("logo1", logo.texture.name);
		EngineHost.Wait(0.8f);
		float early = logo.color.a;
		EngineHost.Wait(0.2f);
		Assert.True(early > 0 && logo.color.a > early);
		EngineHost.Wait(1f);
		Assert.Equal(1f, logo.color.a);
		EngineHost.Tap();
		EngineHost.Wait(0.6f);
		// After the second tap logo2 shows, and about 2.5 s later the video is active and the
		// intro disabled.
		Assert.Equal("logo2", logo.texture.name);
		EngineHost.Wait(2.5f);
		Assert.True(EngineHost.Find("Video").activeSelf);
		Assert.False(intro.enabled);
	}

	[Fact]
	public void PatternsRoundTripThroughBothSerializersAndBinaryRefusesForeignTypes()
	{
		Directory.CreateDirectory(Folder);
		PatternDataInfo pattern = new PatternDataInfo { Size = 12 };
		pattern.LDPatternInfo.Add(new LDDataInfo { Name = "rock", Row = 2, Col = 7 });
		pattern.DecoPatternInfo.Add(new DecoDataInfo { Name = "tree", X = 1.5f, Y = -2f, HorizontalFlip = true, Rotation = 90 });
		foreach (ISerializer<PatternDataInfo> s in new ISerializer<PatternDataInfo>[] { new BinarySerializer<PatternDataInfo>(), new XMLSerializer<PatternDataInfo>() })
		{
			string file = Path.Combine(Folder, s.GetType().Name);
			s.Serialize(pattern, file);
			PatternDataInfo back = s.Deserialize(file);
			Assert.Equal(12, back.Size);
			// Comparing tuples checks every field in one assertion.
			Assert.Equal(("rock", 2, 7), (back.LDPatternInfo[0].Name, back.LDPatternInfo[0].Row, back.LDPatternInfo[0].Col));
			Assert.Equal(("tree", 1.5f, -2f, true, 90f), (back.DecoPatternInfo[0].Name, back.DecoPatternInfo[0].X, back.DecoPatternInfo[0].Y, back.DecoPatternInfo[0].HorizontalFlip, back.DecoPatternInfo[0].Rotation));
		}
		string foreign = Path.Combine(Folder, "foreign");
		// A Uri is not a pattern type, and reading it back through the binary serializer must
		// throw SerializationException, even with object as the type.
		new BinarySerializer<object>().Serialize(new System.Uri("http://127.0.0.1/"), foreign);
		Assert.Throws<SerializationException>(() => new BinarySerializer<object>().Deserialize(foreign));
	}

	[Fact]
	public void AssetBundlesLoadFromTheFolderAndAFailedOneCanBeLoadedAgain()
	{
		AssetBundleManager.UnloadAll();
		AssetBundleManager.AssetBundlesFolder = Folder;
		Directory.CreateDirectory(Folder);
		File.WriteAllBytes(Path.Combine(Folder, "w1.bundle"), new byte[] { 1, 2, 3 });
		// ApplicasaActionMgr serves here only as a MonoBehaviour to run the loading coroutines on.
		MonoBehaviour runner = EngineHost.Activate(EngineHost.NewObject("runner")).AddComponent<ApplicasaActionMgr>();
		runner.StartCoroutine(AssetBundleManager.Load("w1"));
		runner.StartCoroutine(AssetBundleManager.Load("w9"));
		// w9 has no file, so its load logs an error and leaves it neither loading nor loaded,
		// which lets the later Load retry once w9.bundle exists.
		Assert.True(EngineHost.WaitUntil(() => AssetBundleManager.IsLoaded("w1") && Logged("Error Loading Bundle")));
		// The bundle's bytes are the file's own bytes.
		Assert.Equal(new byte[] { 1, 2, 3 }, AssetBundleManager.Get("w1").bytes);
		Assert.False(AssetBundleManager.IsLoading("w9") || AssetBundleManager.IsLoaded("w9"));
		AssetBundleManager.Unload("w1", true);
		Assert.False(AssetBundleManager.IsLoaded("w1"));
		File.WriteAllBytes(Path.Combine(Folder, "w9.bundle"), new byte[] { 9 });
		runner.StartCoroutine(AssetBundleManager.Load("w9"));
		Assert.True(EngineHost.WaitUntil(() => AssetBundleManager.IsLoaded("w9")));
		AssetBundleManager.UnloadAll();
	}

	[Fact]
	public void QueuedActionsRunOneAfterAnotherInOrder()
	{
		List<string> order = new List<string>();
		EngineHost.Activate(EngineHost.NewObject("ApplicasaActionMgr")).AddComponent<ApplicasaActionMgr>();
		// Do returns consecutive numbers; a's three frames and its callback all finish before b
		// starts.
		int first = ApplicasaActionMgr.Do(Routine("a", 3, order), () => order.Add("a done"));
		int second = ApplicasaActionMgr.Do(Routine("b", 1, order), () => order.Add("b done"));
		EngineHost.Step(10);
		Assert.Equal(first + 1, second);
		Assert.Equal(new[] { "a0", "a1", "a2", "a done", "b0", "b done" }, order);
	}

	static IEnumerator Routine(string name, int frames, List<string> order)
	{
		for (int i = 0; i < frames; i++)
		{
			order.Add(name + i);
			yield return null;
		}
	}

	[Fact]
	public void NumbersGetADotEveryThreeDigits()
	{
		// Dots separate thousands: 1234567 gives 1.234.567, while 999 gets none.
		Assert.Equal("1.234.567 pts", TextFormatter.FormatScore(1234567));
		Assert.Equal("12.345 m", TextFormatter.FormatDistance(12345));
		Assert.Equal("999", TextFormatter.FormatNumber(999));
		Assert.Equal("1.000", TextFormatter.FormatNumber(1000));
	}

	[Fact]
	public void TestLevelMenuLoadsTheClickedLevel()
	{
		Application.LoadLevel("TestLevels");
		EngineHost.Step();
		Assert.Contains("[ITW_Level_Test]", EngineHost.GuiDrawn);
		// The button drawn as [ITW_Level_Test] loads that scene by the next frame, and
		// LoadedScenes keeps both scene names in load order.
		EngineHost.ClickGui("ITW_Level_Test");
		EngineHost.Step();
		Assert.Equal(new[] { "TestLevels", "ITW_Level_Test" }, EngineHost.LoadedScenes);
		EngineHost.Wait(0.5f);
		Assert.True(SelrorixGlobal.KGO.selrorixSprite.transform.position.x > 0);
		Assert.Equal(40 * 64, Finish.finishLine.transform.position.x); // its one pattern, 40 columns long
	}
}
