/*
 * Drives the screens before and after a run with the backend started: choosing pets at the start,
 * the result sequence and result screen, and the loading screen's scene changes. Kgo loads the run
 * scene for a level. Played then freezes that run with a chosen outcome and flower count, and
 * Shown opens the result screen with its sequence skipped. The tests press buttons by object name
 * and check window states, save keys, currencies and UILoadingScreen.levelToLoad. Some values are
 * static and are reset inside the tests that change them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The screens around a run: the pets at its start, the loading screen, the result sequence and screen after it.</summary>
public class ResultScreenTests : BackendTest
{
	/// <summary>
	/// OnPress with false is the release of a press, which the pet views handle as a tap.
	/// </summary>
	static void Tap(Component view)
	{
		view.gameObject.SendMessage("OnPress", false);
	}

	/// <summary>The run of the level in the registered run scene, its finish line off; it starts on the next frame.</summary>
	static SelrorixGlobal Kgo(string level = "1_2")
	{
		// The level and world are set before LoadLevel. The world id is "w" plus the level id's
		// first character, so "1_2" gives "w1".
		LevelsMgr.activeLevel = LevelsMgr.GetLevelById(level);
		LevelsMgr.activeWorld = LevelsMgr.GetWorldById("w" + level[0]);
		Application.LoadLevel(LevelScene.Name);
		// Disabling the finish line keeps the run from ending on its own.
		Finish.finishLine.enabled = false;
		return SelrorixGlobal.KGO;
	}

	[Fact]
	public void PetsAtARunStartAreTakenFromStockBoughtOrWaitForThePurchaseShopAndTheFreeOneIsTakenForFree()
	{
		StartBackend();
		LevelsMgr.GetLevelById("1_5").Completed = true;
		Kgo();
		UIPets pets = UIPets.Pets;
		// A short openDuration lets the panel close on its own within the 2.5 s waits below.
		pets.openDuration = 1;
		pets.Open(null);
		EngineHost.Wait(0.5f);
		UIPetView[] views = pets.viewsParent.GetComponentsInChildren<UIPetView>();
		Assert.Equal(new[] { "pet_heart", "pet_protector", "pet_scream", "pet_turret" }, views.Select(v => v.Pet.id));
		UIPetView heart = views[0];
		Assert.Equal(new Vector3(160, 240, 0), heart.transform.localPosition);
		// Tapping the protector and then the heart leaves only the heart selected, and its
		// quantity reads 0 after the choice.
		Tap(views[1]);
		Tap(heart);
		Assert.True(heart.Selected && !views[1].Selected);
		Assert.Equal(0, heart.Pet.Quantity);
		EngineHost.Wait(2.5f);
		Assert.Equal(EWindowState.closed, pets.state);

		// With 3 diamonds and no heart in stock, the tap buys the heart. All 3 diamonds are spent,
		// the heart is selected, and the quantity stays 0.
		ApplicasaMgr.GiveVirtualCurrency(3, Applicasa.Currency.SecondaryCurrency);
		Drain();
		pets.Open(null);
		EngineHost.Wait(0.5f);
		Tap(heart);
		Drain();
		Assert.True(heart.Selected);
		Assert.Equal(0, GlobalConfig.Instance.Diamonds);
		Assert.Equal(0, heart.Pet.Quantity);
		EngineHost.Wait(2.5f);

		// With neither stock nor diamonds, the tap opens the shop, pauses the game and hides the
		// pet views while the panel stays open. Once diamonds arrive and the shop is closed, the
		// heart is bought and selected, and the game resumes.
		pets.Open(null);
		EngineHost.Wait(0.5f);
		Tap(heart);
		EngineHost.Wait(2f);
		Assert.Equal(EWindowState.opened, pets.state);
		Assert.Equal(EWindowState.opened, UIShop.Shop.state);
		Assert.True(SelrorixGlobal.KGO.isGamePause() && !pets.viewsParent.gameObject.activeSelf);
		ApplicasaMgr.GiveVirtualCurrency(3, Applicasa.Currency.SecondaryCurrency);
		Drain();
		EngineHost.Press("ShopPanel", "OnBackPressed");
		Drain();
		Assert.True(heart.Selected && !SelrorixGlobal.KGO.isGamePause());
		Assert.Equal(0, GlobalConfig.Instance.Diamonds);
		EngineHost.Wait(2.5f);
		Assert.Equal(EWindowState.closed, pets.state);

		// Opening with a pet id makes it the promo. Other pets cannot be chosen, and the panel
		// stays open past 4 s with its longer openDuration until the promo is tapped.
		pets.openDuration = 3;
		pets.Open("pet_heart");
		EngineHost.Wait(0.5f);
		Assert.True(heart.IsPromo && !views[1].IsPromo && !views[1].IsSelectable);
		Tap(views[1]);
		Assert.False(views[1].Selected);
		EngineHost.Wait(4f);
		Assert.Equal(EWindowState.opened, pets.state);
		Tap(heart);
		Assert.True(heart.Selected);
		Assert.Equal(0, heart.Pet.Quantity);
		EngineHost.Wait(3.5f);
		Assert.Equal(EWindowState.closed, pets.state);
	}

	[Fact]
	public void ASecondTapOnTheFreePetTakenUsesNoneFromStock()
	{
		StartBackend();
		LevelsMgr.GetLevelById("1_5").Completed = true;
		Kgo();
		UIPets pets = UIPets.Pets;
		pets.openDuration = 3;
		pets.Open("pet_heart");
		EngineHost.Wait(0.5f);
		UIPetView heart = pets.viewsParent.GetComponentsInChildren<UIPetView>()[0];
		int stock = heart.Pet.Quantity;
		Assert.True(stock > 0);
		// Tapping the free pet twice leaves the stock as it was and spawns only one PetSprite.
		Tap(heart);
		Tap(heart);
		Assert.Equal(stock, heart.Pet.Quantity);
		Assert.Single(Object.FindObjectsOfType<PetSprite>());
		Assert.True(EngineHost.WaitUntil(() => pets.state == EWindowState.closed, 5));
	}

	/// <summary>A run of the level that ended, stopped where it is, with the flowers collected.</summary>
	static SelrorixGlobal Played(string level, bool won, int flowers)
	{
		SelrorixGlobal kgo = Kgo(level);
		// One step lets the run start. Disabling the controller then stops its updates, so the
		// flowers and victory set here are what the result screens read.
		EngineHost.Step();
		kgo.enabled = false;
		kgo.Flowers = flowers;
		kgo.victory = won;
		return kgo;
	}

	/// <summary>Opens the result screen and makes its sequence immediate.</summary>
	static UIResultScreenStory Shown()
	{
		UIResultScreenStory screen = UIResultScreenStory.ResultScreenStory;
		screen.Open();
		EngineHost.Wait(0.4f);
		// This press comes after the 0.4 s opening. The screen reaches its final state within the
		// following 1.5 s.
		EngineHost.Press("ResultScreenStoryPanel", "OnPress", true);
		EngineHost.Wait(1.5f);
		return screen;
	}

	[Fact]
	public void ResultSequenceReportsSetsTheChestToTheFlowersBeforeTheRunAndShowsCompletedMissionsFirst()
	{
		StartBackend();
		SelrorixGlobal kgo = Played("1_1", true, 50);
		// initFlowers is the count before the run. The chest shows 1.200 from it, not the 50
		// collected.
		kgo.initFlowers = 1200;
		Mission kill = MissionsMgr.GetActiveMissions()[0];
		// Raising the first active mission to its objective completes it. The missions panel then
		// opens before the result screen, which stays closed until Next is pressed there.
		kill.Progress = kill.objective;
		kgo.resultSequence.SetActive(true);
		EngineHost.Step();
		Assert.Equal("1.200", UIChest.Chest.flowers.text);
		Assert.Equal("resultScreen", MusicMgr.Instance.music);
		Assert.Equal(EWindowState.opening, UIMissions.Missions.state);
		Assert.Equal(EWindowState.closed, UIResultScreenStory.ResultScreenStory.state);
		EngineHost.Wait(0.5f);
		EngineHost.Press("MissionsPanel", "OnNextPressed");
		EngineHost.Step();
		Assert.NotEqual(EWindowState.closed, UIResultScreenStory.ResultScreenStory.state);
	}

	[Fact]
	public void WonResultShowsTheRunsMedalsInTurnStampsTheRanksDoublesTheFlowersForTheUltimateItemAndGivesThem()
	{
		StartBackend();
		SaveGame.SetInt("first_rank", 1);
		SelrorixGlobal kgo = Played("1_1", true, 120);
		// Medals 1 and 3 are collected. They appear in turn, medal 1 by 0.45 s and medal 3 by 0.75
		// s, while medal 2 stays hidden.
		kgo.CollectMedal(1);
		kgo.CollectMedal(3);
		LevelLoader.levelFlowers.Clear();
		// An inventory of 1 for the ultimate purchase doubles the flowers: the total counts up to
		// 120 and then shows 240.
		PurchaseMgr.GetPurchaseById("ultimate").virtualGood = new Applicasa.VirtualGood { VirtualGoodUserInventory = 1 };
		// Of the three queued rewards, the flower and diamond ones become widgets and the
		// consumable does not. The queue ends empty.
		AchievementsMgr.stageRewardToDisplay.Add(new FlowerReward(100));
		AchievementsMgr.stageRewardToDisplay.Add(new DiamondReward(1));
		AchievementsMgr.stageRewardToDisplay.Add(new ConsumableReward("pet_heart", 1));
		UIResultScreenStory screen = UIResultScreenStory.ResultScreenStory;
		screen.Open();
		Assert.Equal("Stage clear!", screen.victoryStateLabel.text);
		Assert.False(screen.medal1Tween.gameObject.activeSelf || screen.medal3Tween.gameObject.activeSelf);
		EngineHost.Wait(0.45f);
		Assert.True(screen.medal1Tween.gameObject.activeSelf && !screen.medal3Tween.gameObject.activeSelf);
		EngineHost.Wait(0.3f);
		Assert.True(screen.medal3Tween.gameObject.activeSelf && !screen.medal2Tween.gameObject.activeSelf);

		List<string> stamps = new List<string>();
		// The loop steps until the count reaches 120 and records each rank sprite the first time
		// it shows. Each stamp must appear when the percent label is within 4 above the next
		// multiple of 25: wood near 25 %, bronze near 50 %, silver near 75 %, gold near 100 %.
		while (screen.flowersTotal.text != "120")
		{
			EngineHost.Step();
			if (screen.rank.enabled && !stamps.Contains(screen.rank.spriteName))
			{
				stamps.Add(screen.rank.spriteName);
				Assert.InRange(int.Parse(screen.flowers.text.Replace(" %", "")), 25 * stamps.Count, 25 * stamps.Count + 4);
			}
		}
		Assert.Equal(new[] { "icon_flowerbar_wood", "icon_flowerbar_bronze", "icon_flowerbar_silver", "icon_flowerbar_gold" }, stamps);
		Assert.Equal(0.89f, screen.flowersSlider.fillAmount, 3);
		// The dot sits 80 units from the center at −20 degrees.
		Assert.Equal(new Vector3(80 * Mathf.Cos(-20 * Mathf.Deg2Rad), 80 * Mathf.Sin(-20 * Mathf.Deg2Rad), 0), screen.fillingDot.transform.localPosition);
		EngineHost.Wait(3f);
		Assert.Equal("240", screen.flowersTotal.text);
		UIRewardWidget[] rewards = screen.rewardsParent.GetComponentsInChildren<UIRewardWidget>();
		Assert.Equal(new[] { "100", "1" }, rewards.Select(r => r.description.text));
		Assert.Empty(AchievementsMgr.stageRewardToDisplay);
		// The chest opens and counts to 240, and once Drain has run the saved flowers are 240.
		Assert.True(EngineHost.WaitUntil(() => UIChest.Chest.chestOpen.enabled, 5));
		EngineHost.Wait(1.5f);
		Assert.Equal("240", UIChest.Chest.flowers.text);
		Drain();
		Assert.Equal(240, GlobalConfig.Instance.Flowers);
		Assert.True(screen.btnNext.activeSelf && !screen.btnSkip.activeSelf);
	}

	[Fact]
	public void WonResultShopComesBackToTheScreenNextGoesToTheMapAndReplayLoadsTheRunMarkedWon()
	{
		StartBackend();
		SaveGame.SetInt("first_rank", 1);
		Played("1_1", true, 10);
		UIResultScreenStory screen = Shown();
		// The shop hides the screen and closes the chest, and going back reopens both.
		EngineHost.Press("Shop", "OnClick");
		EngineHost.Wait(0.5f);
		Assert.Equal(EWindowState.opened, UIShop.Shop.state);
		Assert.Equal(EWindowState.closed, UIChest.Chest.state);
		Assert.False(screen.gameObject.activeSelf);
		EngineHost.Press("ShopPanel", "OnBackPressed");
		EngineHost.Wait(0.5f);
		Assert.Equal(EWindowState.opened, screen.state);
		Assert.True(screen.btnNext.activeSelf && UIChest.Chest.state == EWindowState.opened);

		// Next closes the screen, opens the world map and clears the music.
		EngineHost.Press("BtnNext", "OnClick");
		EngineHost.Wait(0.5f);
		Assert.Equal(EWindowState.closed, screen.state);
		Assert.NotEqual(EWindowState.closed, UIWorldMap.Map.state);
		Assert.Null(MusicMgr.Instance.music);

		Shown();
		// Restart loads Start_Pattern through the loading screen. The level stays completed, and
		// the won run adds nothing to LevelRetryNb1_1.
		EngineHost.Press("BtnRestart", "OnClick");
		Assert.True(EngineHost.WaitUntil(() => UILoadingScreen.LoadingScreen.gameObject.activeSelf, 5));
		Assert.Equal("Start_Pattern", UILoadingScreen.levelToLoad);
		Assert.Equal(1, SaveGame.GetInt("CompletedLevel1_1"));
		Assert.Equal(0, SaveGame.GetInt("LevelRetryNb1_1"));
	}

	[Fact]
	public void LostResultRunsTheMarkerToTheDistanceOffersTheSkipPaidInFlowersOrTheShopAndCountsRetries()
	{
		StartBackend();
		SelrorixGlobal kgo = Played("1_1", false, 0);
		// The marker moves in from the left and is still short of x 0 after 0.45 s. The press puts
		// it at 0 within two frames.
		kgo.Distance = kgo.Objectif / 2;
		UIResultScreenStory screen = UIResultScreenStory.ResultScreenStory;
		screen.Open();
		Assert.Equal("Try again", screen.victoryStateLabel.text);
		Assert.True(screen.loseObject.activeSelf && !screen.winObject.activeSelf);
		EngineHost.Wait(0.45f);
		Assert.InRange(screen.selrorix.transform.localPosition.x, -280f, -1f);
		EngineHost.Press("ResultScreenStoryPanel", "OnPress", true);
		EngineHost.Step(2);
		Assert.Equal(0f, screen.selrorix.transform.localPosition.x);
		EngineHost.Wait(1f);
		Assert.True(screen.btnSkip.activeSelf && !screen.btnNext.activeSelf);
		// A lost run offers Skip, priced at 250 flowers, instead of Next.
		Assert.Equal("250", screen.lblSkipValue.text);

		// Without enough flowers, Skip opens the shop. After 300 flowers are given, the second
		// Skip pays 250, unlocks 1_2, closes the screen and opens the map.
		EngineHost.Press("BtnSkip", "OnClick");
		EngineHost.Wait(0.5f);
		Assert.Equal(EWindowState.opened, UIShop.Shop.state);
		Assert.False(screen.gameObject.activeSelf);
		EngineHost.Press("ShopPanel", "OnBackPressed");
		EngineHost.Wait(0.5f);
		ApplicasaMgr.GiveVirtualCurrency(300, Applicasa.Currency.MainCurrency);
		Drain();
		EngineHost.Press("BtnSkip", "OnClick");
		EngineHost.Wait(0.5f);
		Drain();
		Assert.Equal(300 + 100 - 250, GlobalConfig.Instance.Flowers); // entering the shop earned 100
		Assert.False(LevelsMgr.GetLevelById("1_2").Locked);
		Assert.Equal(EWindowState.closed, screen.state);
		Assert.NotEqual(EWindowState.closed, UIWorldMap.Map.state);

		// After the paid skip, the same lost run shows Next and no Skip.
		kgo.victory = false;
		Shown();
		Assert.True(screen.btnNext.activeSelf && !screen.btnSkip.activeSelf);
		EngineHost.Press("BtnMap", "OnClick");
		EngineHost.Wait(0.5f);
		// A lost boss level offers neither Next nor Skip. Restart counts a retry under
		// LevelRetryNb plus the level id and sets CutScene.OnRetry, which is cleared so later
		// tests start without it.
		LevelsMgr.activeLevel = LevelsMgr.GetLevelById("1_boss");
		Shown();
		Assert.False(screen.btnNext.activeSelf || screen.btnSkip.activeSelf);
		EngineHost.Press("BtnRestart", "OnClick");
		Assert.Equal(1, SaveGame.GetInt("LevelRetryNb1_boss"));
		Assert.True(CutScene.OnRetry);
		CutScene.OnRetry = false;
	}

	[Fact]
	public void LoadingScreenStartsTheBackendAndTheSaveLoadsTheSceneWaitsForItsSpritesThenClosesAndReleasesItsBackground()
	{
		// Reflection clears SaveGame's private static loaded flag, so the loading screen has to
		// load the save again.
		typeof(SaveGame).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		// With no active world, the background is the w0 texture.
		LevelsMgr.activeWorld = null;
		int completed = 0;
		UILoadingScreen.voidDelegate onCompleted = () => completed++;
		UILoadingScreen.EventLoadingComplete += onCompleted;
		UILoadingScreen.levelToLoad = Scenes.Menu;
		UILoadingScreen screen = UILoadingScreen.LoadingScreen;
		screen.Open();
		EngineHost.Step(2);
		Assert.NotNull(screen.background.mainTexture);
		Assert.Same(SpriteSheetMgr.GetTexture("w0"), screen.background.mainTexture);
		// The menu scene has up to 30 s to load. By then the backend is initialized, the user
		// registered, the save loaded, and the TapJoy and Chartboost inits logged.
		Assert.True(EngineHost.WaitUntil(() => EngineHost.LoadedScenes.Contains(Scenes.Menu), 30));
		Assert.True(ApplicasaMgr.Initialized && User.UserIsRegistered && SaveGame.Loaded);
		Assert.True(Logged("TapJoy - Init") && Logged("Chartboost - Init"));
		OTSprite sprite = Object.FindObjectOfType<OTSprite>();
		// One sprite that is not ready holds the screen open with the event unfired. Once it is
		// ready, the screen closes within 0.5 s, fires the event once and releases the w0 texture.
		sprite._isReady = false;
		EngineHost.Wait(1f);
		Assert.True(screen.gameObject.activeSelf);
		Assert.Equal(0, completed);
		sprite._isReady = true;
		EngineHost.Wait(0.5f);
		UILoadingScreen.EventLoadingComplete -= onCompleted;
		Assert.Equal(1, completed);
		Assert.False(screen.gameObject.activeSelf);
		Assert.Null(SpriteSheetMgr.GetTexture("w0"));
	}

	[Fact]
	public void LoadingARunOpensTheStartStageFirstWaitsForTheStartSceneAndLetsTheStartStageCloseIt()
	{
		Object.Destroy(Object.FindObjectOfType<Intro>().gameObject); // its video would ask the loading screen for the menu meanwhile
		LevelsMgr.activeWorld = LevelsMgr.GetWorldById("w2");
		LevelsMgr.activeLevel = LevelsMgr.GetLevelById("2_3");
		// For level 2_3, the w2 background is used and the start stage opens titled Level 3 before
		// Start_Pattern has loaded.
		UILoadingScreen.levelToLoad = "Start_Pattern";
		UILoadingScreen screen = UILoadingScreen.LoadingScreen;
		screen.Open();
		EngineHost.Step(2);
		Assert.Same(SpriteSheetMgr.GetTexture("w2"), screen.background.mainTexture);
		Assert.True(EngineHost.WaitUntil(() => UIStartStage.StartStage.state == EWindowState.opening, 30));
		Assert.Equal("Level 3", UIStartStage.StartStage.title.text);
		Assert.DoesNotContain("Start_Pattern", EngineHost.LoadedScenes);
		// The scene loads within 0.5 s of the stage opening. The loading screen stays up while the
		// stage is open and the cut scene ready, and hides when the stage closes.
		EngineHost.Wait(0.5f);
		Assert.Contains("Start_Pattern", EngineHost.LoadedScenes);
		EngineHost.Wait(1f);
		Assert.Equal(EWindowState.opened, UIStartStage.StartStage.state);
		Assert.True(UICutScene.Cutscene.isCutsceneReady);
		Assert.True(screen.gameObject.activeSelf);
		EngineHost.Wait(1.5f);
		Assert.Equal(EWindowState.closed, UIStartStage.StartStage.state);
		Assert.False(screen.gameObject.activeSelf);
	}

	[Fact]
	public void MenuLeavesForTheMainMenuAndAnyButtonAfterTheLastBossPlaysTheEndVideoThenTheCredits()
	{
		StartBackend();
		SaveGame.SetInt("first_rank", 1);
		Played("1_1", false, 0);
		// Credits is set as the active window so that Menu can be shown resetting it to mainmenu.
		UIMenuAnimations.activeWindow = "credits";
		Shown();
		EngineHost.Press("BtnMenu", "OnClick");
		Assert.True(EngineHost.WaitUntil(() => UILoadingScreen.LoadingScreen.gameObject.activeSelf, 5));
		Assert.Equal("Menu", UILoadingScreen.levelToLoad);
		Assert.Equal("mainmenu", UIMenuAnimations.activeWindow);
		Assert.True(EngineHost.WaitUntil(() => UIMainMenu.MainMenu.state == EWindowState.opened, 30));
		UIMainMenu.MainMenu.Close();
		Assert.True(EngineHost.WaitUntil(() => UIMainMenu.MainMenu.state == EWindowState.closed, 30));

		// levelToLoad is cleared so the next check shows that Restart after the last boss loads no
		// level directly. It plays the end video and opens the credits, and Menu is set only after
		// that.
		UILoadingScreen.levelToLoad = null;
		Played("4_boss", true, 0);
		Shown();
		EngineHost.Press("BtnRestart", "OnClick");
		Assert.Null(UILoadingScreen.levelToLoad);
		Assert.True(EngineHost.WaitUntil(() => UICredits.Credits.state == EWindowState.opened, 30));
		Assert.True(Logged("ELRENORVideo.Play End.mp4"));
		Assert.Equal("Menu", UILoadingScreen.levelToLoad);
	}
}
