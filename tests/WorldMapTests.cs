using System.Linq;
using UnityEngine;
using Xunit;

public class WorldMapTests : BackendTest
{
	static void Close(UIWindow window)
	{
		Assert.True(EngineHost.WaitUntil(() => window.state == EWindowState.opened));
		window.Close();
		EngineHost.Wait(0.5f);
	}

	static void NextTutorial(string text)
	{
		Assert.True(EngineHost.WaitUntil(() => UITutorial.Tutorial.state == EWindowState.opened));
		Assert.Equal(text, UITutorial.Tutorial.text.text);
		EngineHost.Press("TutorialPanel", "OnNextPressed");
		EngineHost.Wait(0.5f);
	}

	[Fact]
	public void OpeningTheMapRunsItsChainOfActionsInOrder()
	{
		StartBackend();
		LevelsMgr.GetLevelById("1_1").Completed = true;
		LevelsMgr.GetLevelById("1_2").Locked = false;
		LevelsMgr.GetLevelById("1_4").Locked = false;
		LevelsMgr.GetLevelById("1_4").Completed = true;
		AchievementsMgr.stageRewardToDisplay.Add(new DiamondReward(5));
		AchievementsMgr.stageRewardToDisplay.Add(new BoosterReward("pet_heart"));
		Application.LoadLevel(WorldMapScene.Name);
		UIWindow reward = SimpleUIManager.GetWindow("Reward");
		ScrollableArea map = Object.FindObjectOfType<ScrollableArea>();
		Transform rakoo = GameObject.Find("Rakoo").transform;

		EngineHost.Wait(1.5f);
		Assert.Equal(-rakoo.localPosition.x, map.scrollPosition.x, 1);
		Assert.True(LevelsMgr.GetLevelById("1_2").UnlockDisplayed);
		Assert.Equal("unlock", GameObject.Find("WorldMap/Map/Levels/1_2/State").GetComponent<SimpleUIStateSelector>().State);
		Assert.False(LevelsMgr.GetLevelById("1_4").CompletionDisplayed);
		EngineHost.Wait(1f);
		Assert.True(LevelsMgr.GetLevelById("1_4").CompletionDisplayed);
		Assert.Equal("", SaveGame.GetString("rakoo_level"));
		EngineHost.Wait(4f);
		Assert.Equal("1_4", SaveGame.GetString("rakoo_level"));
		Assert.Equal(EWindowState.closed, reward.state);
		EngineHost.Wait(2.5f);
		Assert.Equal(GameObject.Find("WorldMap/Map/Levels/1_4").transform.localPosition, rakoo.localPosition);

		Assert.Equal("diamond", reward.GetComponentInChildren<SimpleUIStateSelector>().State);
		Assert.Equal("x5", reward.GetComponentInChildren<UILabel>().text);
		Close(reward);
		Assert.Equal("pet_heart", reward.GetComponentInChildren<SimpleUIStateSelector>().State);
		Close(reward);
		Assert.Empty(AchievementsMgr.stageRewardToDisplay);

		NextTutorial("Choose a level on the map to start a run.");
		NextTutorial("Each run costs a life. Lives come back over time.");
		Assert.True(EngineHost.WaitUntil(() => UIRating.Rating.state == EWindowState.opened));
		EngineHost.Wait(1f);
		Assert.Equal(EWindowState.closed, UITutorial.Tutorial.state);
		Assert.Equal(EWindowState.closed, UIPets.Pets.state);

		LevelsMgr.isRetrying = true;
		LevelsMgr.activeLevel = LevelsMgr.GetLevelById("1_2");
		Application.LoadLevel(WorldMapScene.Name);
		Assert.True(EngineHost.WaitUntil(() => UIPets.Pets.state != EWindowState.closed));
		Assert.Equal(GameObject.Find("WorldMap/Map/Levels/1_2").transform.localPosition.x, -map.scrollPosition.x, 1);
		Assert.Equal(EWindowState.closed, UITutorial.Tutorial.state);
	}

	[Fact]
	public void TutorialsShowOnceAndTheLivesAndHatOnesLeadOnToTheirActions()
	{
		StartBackend();
		GlobalConfig.Instance.Lives = 0;
		ApplicasaMgr.GiveVirtualCurrency(CustomsMgr.GetCustomById("hat_cowboy").Price, Applicasa.Currency.MainCurrency);
		Drain();
		Assert.True(DisplayTutorialAction.DisplayTutorial("worldmap", null));
		Close(UITutorial.Tutorial);
		Assert.False(DisplayTutorialAction.DisplayTutorial("worldmap", null));
		Application.LoadLevel(WorldMapScene.Name);
		NextTutorial("Each run costs a life. Lives come back over time.");
		NextTutorial("Out of lives? Press the heart to get more.");
		Assert.True(EngineHost.WaitUntil(() => UIAlert.Alert.state == EWindowState.opened));
		Assert.Equal("You do not have enough diamonds.", UIAlert.Alert.label.text);
		EngineHost.Press("AlertPanel", "OnPress", true);
		NextTutorial("You can now afford a hat in the shop.");
		Assert.True(EngineHost.WaitUntil(() => CustomsMgr.GetCustomById("hat_cowboy").Bought));
	}

	[Fact]
	public void VideoButtonsPlayWhenTheirLevelIsOpenUnlessThePressBecomesADrag()
	{
		StartBackend();
		Application.LoadLevel(WorldMapScene.Name);
		EngineHost.Wait(0.5f);
		VideoElement video = Object.FindObjectOfType<VideoElement>();
		video.SendMessage("OnPress");
		video.SendMessage("OnRelease");
		Assert.False(Logged("ELRENORVideo.Play w1_story.mp4"));

		LevelsMgr.GetLevelById("1_2").Locked = false;
		video.Init();
		Assert.True(video.icon.visible);
		Vector3 at = video.transform.position;
		Vector2 onScreen = new Vector2((at.x / 7.5f + 1) / 2 * Screen.width, (at.y / 5 + 1) / 2 * Screen.height);
		EngineHost.Touch(TouchPhase.Began, onScreen);
		EngineHost.Touch(TouchPhase.Moved, onScreen + new Vector2(-300, 0));
		EngineHost.Touch(TouchPhase.Ended, onScreen + new Vector2(-300, 0));
		EngineHost.Step(4);
		Assert.False(Logged("ELRENORVideo.Play w1_story.mp4"));
		EngineHost.Touch(TouchPhase.Began, onScreen);
		EngineHost.Touch(TouchPhase.Ended, onScreen);
		EngineHost.Step(3);
		Assert.True(Logged("ELRENORVideo.Play w1_story.mp4"));
		Assert.False(Object.FindObjectOfType<ScrollableArea>().Interactive);
	}
}
