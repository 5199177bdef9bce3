/*
 * Plays through the world map scene with a running backend. It checks the ordered chain of actions
 * that runs when the map opens, the pre-screen launching a newly unlocked level, tutorials that
 * show only once, buying lives and items with currency, the glide after a drag, and the video
 * buttons. Answer and NextTutorial wait for a window to finish opening, press its control, and
 * then let half a second of closing pass, so a test can step through queued windows one after
 * another.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldMapTests : BackendTest
{
	/// <summary>Once the window is open, presses its button.</summary>
	static void Answer(UIWindow window, string button)
	{
		// The WaitUntil result is asserted, so a window that never opens fails here rather than at
		// the press.
		Assert.True(EngineHost.WaitUntil(() => window.state == EWindowState.opened));
		EngineHost.Press(button, "OnClick");
		EngineHost.Wait(0.5f);
	}

	static void NextTutorial(string text)
	{
		Assert.True(EngineHost.WaitUntil(() => UITutorial.Tutorial.state == EWindowState.opened));
		// The text is checked before advancing, so the order of the tutorials is verified as well.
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
		// Two rewards are queued, and each is shown in its own pass of the reward window later in
		// the chain.
		AchievementsMgr.stageRewardToDisplay.Add(new DiamondReward(5));
		AchievementsMgr.stageRewardToDisplay.Add(new BoosterReward("pet_heart"));
		Application.LoadLevel(WorldMapScene.Name);
		UIWindow reward = SimpleUIManager.GetWindow("Reward");
		ScrollableArea map = Object.FindObjectOfType<ScrollableArea>();
		Transform rakoo = GameObject.Find("Rakoo").transform;
		MetagoalElement metagoal = Object.FindObjectOfType<MetagoalElement>();
		EngineHost.Step();
		// Before the chain runs, the metagoal sprite is tinted dark.
		Assert.Equal(new Color(0.1f, 0.1f, 0.1f, 1f), metagoal.sprite.tintColor);

		EngineHost.Wait(1.5f);
		// After 1.5 s the map has scrolled to Rakoo: the scroll x equals Rakoo's x negated.
		Assert.Equal(-rakoo.localPosition.x, map.scrollPosition.x, 1);
		Assert.True(LevelsMgr.GetLevelById("1_2").UnlockDisplayed);
		Assert.Equal("unlock", GameObject.Find("WorldMap/Map/Levels/1_2/State").GetComponent<SimpleUIStateSelector>().State);
		// The unlock of 1_2 is displayed first, and the completion of 1_4 follows one second
		// later.
		Assert.False(LevelsMgr.GetLevelById("1_4").CompletionDisplayed);
		EngineHost.Wait(1f);
		Assert.True(LevelsMgr.GetLevelById("1_4").CompletionDisplayed);
		// Rakoo's saved level is still empty at this point and is written only after the
		// completion display.
		Assert.Equal("", SaveGame.GetString("rakoo_level"));
		EngineHost.Wait(4f);
		Assert.Equal("1_4", SaveGame.GetString("rakoo_level"));
		// By then the metagoal has switched to white and the transparent material.
		Assert.Equal(Color.white, metagoal.sprite.tintColor);
		Assert.Equal("transparent", metagoal.sprite.materialReference);
		// The reward window stays closed while Rakoo walks to 1_4.
		Assert.Equal(EWindowState.closed, reward.state);
		EngineHost.Wait(2.5f);
		Assert.Equal(GameObject.Find("WorldMap/Map/Levels/1_4").transform.localPosition, rakoo.localPosition);

		// The first reward is the 5 diamonds, shown as "x5", and answering it brings up the pet
		// reward.
		Assert.Equal("diamond", reward.GetComponentsInChildren<SimpleUIStateSelector>(true)[0].State);
		Assert.Equal("x5", reward.GetComponentInChildren<UILabel>().text);
		Answer(reward, "RewardPanel");
		Assert.Equal("pet_heart", reward.GetComponentsInChildren<SimpleUIStateSelector>(true)[0].State);
		Answer(reward, "RewardPanel");
		// Answering both rewards empties the queue.
		Assert.Empty(AchievementsMgr.stageRewardToDisplay);

		NextTutorial("Choose a level on the map to start a run.");
		NextTutorial("Each run costs a life. Lives come back over time.");
		// The rating prompt follows the two tutorials, and Later closes it.
		Answer(UIRating.Rating, "BtnLater");
		Assert.Equal(EWindowState.closed, UIRating.Rating.state);
		Assert.Equal(EWindowState.closed, UITutorial.Tutorial.state);
		Assert.Equal(EWindowState.closed, UILoadingScreen.LoadingScreen.state);

		// Retrying 1_2 and reloading the map opens the rating prompt first. The map then centres
		// on 1_2, and no tutorial opens.
		LevelsMgr.isRetrying = true;
		LevelsMgr.activeLevel = LevelsMgr.GetLevelById("1_2");
		Application.LoadLevel(WorldMapScene.Name);
		Answer(UIRating.Rating, "BtnNo");
		Assert.Equal(EWindowState.closed, UIRating.Rating.state);
		Assert.True(EngineHost.WaitUntil(() => UILoadingScreen.LoadingScreen.state != EWindowState.closed));
		map = Object.FindObjectOfType<ScrollableArea>();
		Assert.Equal(GameObject.Find("WorldMap/Map/Levels/1_2").transform.localPosition.x, -map.scrollPosition.x, 0);
		Assert.Equal(EWindowState.closed, UITutorial.Tutorial.state);
	}

	[Fact]
	public void ThePreScreenStartsTheRunOfTheFirstNewlyUnlockedLevel()
	{
		StartBackend();
		// Marking these three tutorials as seen keeps them from interrupting, so the chain reaches
		// the pre-screen.
		foreach (string tutorial in new[] { "worldmap", "lifebar", "booster" }) SaveGame.SetInt("tutorial_" + tutorial, 1);
		LevelsMgr.GetLevelById("1_1").Completed = true;
		LevelsMgr.GetLevelById("1_2").Locked = false;
		Application.LoadLevel(WorldMapScene.Name);
		// The map goes on to load the level scene for 1_2, the level that is unlocked but not
		// completed.
		Assert.True(EngineHost.WaitUntil(() => EngineHost.LoadedScenes.Contains(LevelScene.Name), 30));
		Assert.Equal("1_2", LevelsMgr.activeLevel.id);
		EngineHost.Wait(3f);
		// Three seconds into the run the sprite has moved to a positive x, and no exception was
		// logged.
		Assert.True(SelrorixGlobal.KGO.selrorixSprite.transform.position.x > 0);
		Assert.False(Logged("Exception"));
	}

	[Fact]
	public void TutorialsShowOnceAndTheLivesAndHatOnesLeadOnToTheirActions()
	{
		StartBackend();
		GlobalConfig.Instance.Lives = 0;
		// The main currency granted here is exactly the hat's price, which is what the hat
		// tutorial later relies on.
		ApplicasaMgr.GiveVirtualCurrency((int)CustomsMgr.GetCustomById("hat_cowboy").Price, Applicasa.Currency.MainCurrency);
		Drain();
		Assert.True(DisplayTutorialAction.DisplayTutorial("worldmap", null));
		Answer(UITutorial.Tutorial, "BtnNext");
		// DisplayTutorial returns true the first time and false once the tutorial has been shown.
		Assert.False(DisplayTutorialAction.DisplayTutorial("worldmap", null));
		Application.LoadLevel(WorldMapScene.Name);
		NextTutorial("Each run costs a life. Lives come back over time.");
		NextTutorial("Out of lives? Press the heart to get more.");
		// With zero lives, the heart tutorial leads on to a refill, which here ends in the
		// not-enough-diamonds alert.
		Assert.True(EngineHost.WaitUntil(() => UIAlert.Alert.state == EWindowState.opened));
		Assert.Equal("You do not have enough diamonds.", UIAlert.Alert.label.text);
		EngineHost.Press("AlertPanel", "OnPress", true);
		NextTutorial("You can now afford a hat in the shop.");
		// Closing the alert brings up the hat tutorial, whose action buys the hat with the granted
		// currency.
		Assert.True(EngineHost.WaitUntil(() => CustomsMgr.GetCustomById("hat_cowboy").Bought));
	}

	[Fact]
	public void TheMapsLivesRechargeRefillsTheLivesForFiveDiamondsAndWithFewerRunsTheNoDiamondAction()
	{
		StartBackend();
		ApplicasaMgr.GiveVirtualCurrency(3, Applicasa.Currency.SecondaryCurrency);
		Drain();
		GlobalConfig.Instance.Lives = 2;
		Application.LoadLevel(WorldMapScene.Name);
		SimpleAction recharge = GameObject.Find("WorldMap/SideActions/BuyGoodAction").GetComponent<BuyGoodAction>();
		recharge.Do();
		Assert.True(EngineHost.WaitUntil(() => UIAlert.Alert.state == EWindowState.opened));
		// Three diamonds fall short of the refill price, so the alert opens, and the lives (2) and
		// diamonds (3) stay unchanged.
		Assert.Equal("You do not have enough diamonds.", UIAlert.Alert.label.text);
		Drain();
		Assert.Equal(2, GlobalConfig.Instance.Lives);
		Assert.Equal(3, GlobalConfig.Instance.Diamonds);

		EngineHost.Press("BtnOK", "OnClick");
		ApplicasaMgr.GiveVirtualCurrency(57, Applicasa.Currency.SecondaryCurrency);
		Drain();
		recharge.Do();
		Drain();
		// Adding 57 makes 60 diamonds, and the refill then raises lives to 5 and leaves 55, so it
		// costs five.
		Assert.Equal(5, GlobalConfig.Instance.Lives);
		Assert.Equal(55, GlobalConfig.Instance.Diamonds);
	}

	[Fact]
	public void AFingerLiftedWhileDraggingGlidesTheMapOnInWorldUnits()
	{
		StartBackend();
		Application.LoadLevel(WorldMapScene.Name);
		EngineHost.Wait(5);
		ScrollableArea map = Object.FindObjectOfType<ScrollableArea>();
		Vector2 start = new Vector2(480, 600);
		EngineHost.Touch(TouchPhase.Began, start);
		EngineHost.Step();
		float before = map.scrollPosition.x;
		EngineHost.Touch(TouchPhase.Moved, start + new Vector2(-40, 0));
		EngineHost.Step();
		EngineHost.Touch(TouchPhase.Moved, start + new Vector2(-80, 0));
		EngineHost.Step();
		// Eighty pixels at 320 pixels per 5 units is 1.25 units.
		Assert.Equal(before - 80 * 5 / 320f, map.scrollPosition.x, 3);
		// The last move's 40 pixels a frame glide on, fading, as the drag's world units.
		EngineHost.Touch(TouchPhase.Ended, start + new Vector2(-120, 0));
		EngineHost.Step(10);
		// The lower bound is the 120 pixels actually dragged plus ten more frames at 40 pixels.
		// The upper bound is the dragged distance alone.
		Assert.InRange(map.scrollPosition.x, before - (120 + 40 * 10) * 5 / 320f, before - 120 * 5 / 320f);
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
		// While 1_2 is locked, a press and release on the video button play nothing.
		Assert.False(Logged("ELRENORVideo.Play w1_story.mp4"));

		LevelsMgr.GetLevelById("1_2").Locked = false;
		video.Init();
		Assert.True(video.icon.visible);
		// Converts the button's world position to screen pixels. The view spans ±7.5 units across
		// and ±5 units up, so x = 0 lands at half the screen width.
		System.Func<Vector2> onScreen = () => new Vector2((video.transform.position.x / 7.5f + 1) / 2 * Screen.width, (video.transform.position.y / 5 + 1) / 2 * Screen.height);
		Vector2 start = onScreen();
		EngineHost.Touch(TouchPhase.Began, start);
		EngineHost.Touch(TouchPhase.Moved, start + new Vector2(-300, 0));
		EngineHost.Touch(TouchPhase.Ended, start + new Vector2(-300, 0));
		EngineHost.Step(4);
		// A 300-pixel move turns the press into a drag, so the video does not play.
		Assert.False(Logged("ELRENORVideo.Play w1_story.mp4"));
		EngineHost.Touch(TouchPhase.Began, onScreen());
		EngineHost.Touch(TouchPhase.Ended, onScreen());
		EngineHost.Step(3);
		Assert.True(Logged("ELRENORVideo.Play w1_story.mp4"));
		// Playing the video also switches off map interaction.
		Assert.False(Object.FindObjectOfType<ScrollableArea>().Interactive);
	}

	[Fact]
	public void BuyingFromTheMapRunsTheSuccessOrTheMissingCurrencysActionAndWaitsForIt()
	{
		StartBackend();
		GameObject go = EngineHost.NewObject("Buy");
		BuyGoodAction buy = go.AddComponent<BuyGoodAction>();
		DisplayMessageAction done = go.AddComponent<DisplayMessageAction>(), noFlower = go.AddComponent<DisplayMessageAction>();
		// Both message actions start with the no-flower message, and the success action is changed
		// to hat_bought before the second purchase.
		EngineHost.Set(done, "message", "info_noflower");
		EngineHost.Set(noFlower, "message", "info_noflower");
		EngineHost.Set(buy, "_itemID", "hat_cowboy");
		EngineHost.Set(buy, "onBuySucceedAction", done);
		EngineHost.Set(buy, "onBuyFailedNoFlowerAction", noFlower);
		EngineHost.Activate(go);
		bool finished = false;
		buy.DoRecursive(() => finished = true);
		Assert.True(EngineHost.WaitUntil(() => UIAlert.Alert.state == EWindowState.opened));
		Assert.False(CustomsMgr.GetCustomById("hat_cowboy").Bought);
		EngineHost.Wait(1f);
		// finished stays false while the alert is open, because DoRecursive waits for the chained
		// action to end.
		Assert.False(finished);
		EngineHost.Press("AlertPanel", "OnPress", true);
		Assert.True(EngineHost.WaitUntil(() => finished));

		// Granting the hat's price lets the second purchase succeed and run the success action.
		ApplicasaMgr.GiveVirtualCurrency((int)CustomsMgr.GetCustomById("hat_cowboy").Price, Applicasa.Currency.MainCurrency);
		Drain();
		finished = false;
		EngineHost.Set(done, "message", "hat_bought");
		buy.DoRecursive(() => finished = true);
		Assert.True(EngineHost.WaitUntil(() => UIAlert.Alert.state == EWindowState.opened));
		Assert.True(CustomsMgr.GetCustomById("hat_cowboy").Bought);
		Assert.Equal("hat_bought", UIAlert.Alert.label.text);
		EngineHost.Press("AlertPanel", "OnPress", true);
		Assert.True(EngineHost.WaitUntil(() => finished));
	}
}
