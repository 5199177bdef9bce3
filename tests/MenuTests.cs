/*
 * Drives the menu scene through the engine host by stepping frames and pressing named objects,
 * then checks window states, animation clips, logged sounds, the active world and saved values.
 * Each test loads the scene with Menu, which fills the menu and main fields that the helpers and
 * assertions read, so Menu must run before those are used. Click, Until and Visit are built on
 * EngineHost.Press, Step and WaitUntil, and Sounds counts lines in the shared log under its lock.
 * The constructor and Dispose reset static fields, because statics outlive a single test instance
 * and would otherwise carry into the next test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The menu scene as the example builds it: the backdrop, the main menu and the screens its buttons open.</summary>
public class MenuTests : BackendTest
{
	/// <summary>
	/// Set by Menu and null until a test loads the scene; main is filled in the same call.
	/// </summary>
	UIMenuAnimations menu;
	UIMainMenu main;

	public MenuTests()
	{
		// Clears the statics that decide the world, sign-in and debug menu, so each test starts
		// from what it sets itself.
		LevelsMgr.activeWorld = null;
		GameCenterMgr.isAuthenticated = GameCenterMgr.authenticating = false;
		EngineHost.DebugBuild = false;
	}

	public override void Dispose()
	{
		// Puts the static window back to the main menu before the base cleanup, because the
		// credits test sets it and the scene reads it to choose which window opens first.
		UIMenuAnimations.activeWindow = "mainmenu";
		base.Dispose();
	}

	/// <summary>Loads the menu scene; with opened, runs until the main menu has opened.</summary>
	void Menu(bool opened = true)
	{
		Application.LoadLevel(Scenes.Menu);
		menu = Object.FindObjectOfType<UIMenuAnimations>();
		// Read through the static accessor after the load, so it is the main menu that the newly
		// loaded scene created.
		main = UIMainMenu.MainMenu;
		// With opened false, the caller can check the closed and opening states before the opening
		// finishes.
		if (opened) Assert.True(EngineHost.WaitUntil(() => main.state == EWindowState.opened));
	}

	static int Sounds(string name)
	{
		// Counts exact matches only, so a log line with extra text after the sound name is not
		// counted.
		lock (EngineHost.Log) return EngineHost.Log.Count(l => l == "OTSound " + name);
	}

	static void Click(string button)
	{
		// Press must find the named object; the single Step lets the click's effects show before
		// the caller asserts.
		Assert.True(EngineHost.Press(button, "OnClick"));
		EngineHost.Step();
	}

	static bool Until(UIWindow window, EWindowState state)
	{
		// Returns WaitUntil's result instead of asserting, so callers wrap it in Assert.True.
		return EngineHost.WaitUntil(() => window.state == state);
	}

	[Fact]
	public void MenuOpensOnTheSheetsLogoFirstThenEachButtonWithItsSoundOnTheSavedWorldAndSignsIn()
	{
		// The scene picks up the saved world: after the opening, w3 is active, only the third
		// backdrop is shown and w3's loop music plays.
		SaveGame.SetString("activeWorld", "w3");
		Menu(false);
		Assert.Equal(EWindowState.closed, main.state);
		// One frame after loading, the main menu has gone from closed to opening, the logoStart
		// clip is playing and the collider is enabled.
		EngineHost.Step();
		Assert.Equal(EWindowState.opening, main.state);
		Assert.Equal("logoStart", menu.logoAnimation.clip.name);
		Assert.True(menu.logoAnimation.isPlaying);
		Assert.True(main.collider.enabled);

		UITweener[] buttons = { main.playBtnTweener, main.socialBtnTweener, main.shopBtnTweener, main.missionsBtnTweener, main.optionsBtnTweener };
		List<string> order = new List<string>();
		// Each frame records a button the first time its scale rises above zero, so order holds
		// the order in which the buttons appear. The collider must stay enabled until all five
		// have appeared.
		while (main.state == EWindowState.opening)
		{
			EngineHost.Step();
			foreach (UITweener button in buttons)
				if (button.transform.localScale.x > 0 && !order.Contains(button.name)) order.Add(button.name);
			Assert.True(order.Count == 5 || main.collider.enabled);
		}
		// Buttons appear in the reverse of the array: options first and play last.
		Assert.Equal(new[] { "BtnOptions", "BtnMissions", "BtnShop", "BtnSocial", "BtnPlay" }, order);
		Assert.Equal(5, Sounds("menu_button_pop"));
		// The collider is disabled once the menu has fully opened.
		Assert.False(main.collider.enabled);

		Assert.Equal("w3", LevelsMgr.activeWorld.id);
		Assert.Equal(new[] { false, false, true, false }, new[] { menu.world1, menu.world2, menu.world3, menu.world4 }.Select(w => w.gameObject.activeSelf));
		Assert.Equal("menu_w3_loop", MusicMgr.Instance.music);
		Assert.True(GameCenterMgr.isAuthenticated);
	}

	[Fact]
	public void CreditsComeFirstWhenAskedThenTheMenuWithoutSignInOnAmazon()
	{
		// The static window makes credits open first. With the Amazon flag set, the menu does not
		// sign the player in, unlike the default run.
		UIMenuAnimations.activeWindow = "credits";
		DeviceInfo.IsAmazon = true;
		Menu(false);
		Assert.True(Until(UICredits.Credits, EWindowState.opened));
		Assert.Equal(EWindowState.closed, main.state);
		Click("BtnBack");
		Assert.True(Until(main, EWindowState.opened));
		// Going back from credits also resets the static window to mainmenu.
		Assert.Equal("mainmenu", UIMenuAnimations.activeWindow);
		Assert.False(GameCenterMgr.isAuthenticated);
	}

	[Fact]
	public void BackdropReplaysIdlesFiresTheFirstEventAfterTheTimerAndAnswersTaps()
	{
		// Achievements are loaded before the scene, so the tap on Selrorix has a condition to
		// count.
		AchievementsMgr.LoadAchievements();
		Menu();
		OTAnimatingSprite selrorix = menu.selrorix;
		// Waits for the current idle to end; one frame later a new idle has started from one of
		// the four framesets.
		EngineHost.WaitUntil(() => !selrorix.isPlaying);
		EngineHost.Step();
		Assert.True(selrorix.isPlaying);
		Assert.Contains(selrorix.animationFrameset, new[] { "confiant_menu", "parano1", "parano2", "parano3" });

		int pressed = 0;
		// The counting handler is attached only around one tap and then removed, so it cannot
		// outlive the test on the static event.
		UIMenuAnimations.voidDelegate count = () => pressed++;
		UIMenuAnimations.EventSelrorixPressed += count;
		selrorix.PlayOnce("confiant_menu");
		Click("Selrorix");
		UIMenuAnimations.EventSelrorixPressed -= count;
		Assert.Equal(1, pressed);
		// A tap during confiant_menu switches to parano2 and adds one to the A_selrorix condition.
		Assert.Equal("parano2", selrorix.animationFrameset);
		Assert.Equal(1, AchievementsMgr.GetAchievementByID("A_selrorix").GetConditions()[0].Progress);

		Assert.False(menu.kirookette.visible);
		// Within five seconds, the first backdrop event has fired: the second character appears
		// with seduced_tail and the main one plays seduced.
		EngineHost.Wait(5);
		Assert.True(menu.kirookette.visible);
		Assert.Equal("seduced_tail", menu.kirookette.animationFrameset);
		Assert.Equal("seduced", selrorix.animationFrameset);

		Click("Pig");
		Assert.True(menu.pig.visible);
		Assert.Equal("run", menu.pig.animationFrameset);
		// The pig runs while visible and is hidden again within four seconds.
		EngineHost.Wait(4);
		Assert.False(menu.pig.visible);

		// Waits for the logo's clip to stop before tapping it; the tap then plays logoClick and
		// one home_logo_touch sound.
		Assert.True(EngineHost.WaitUntil(() => !menu.logoAnimation.isPlaying));
		Click("Logo");
		Assert.Equal("logoClick", menu.logoAnimation.clip.name);
		Assert.True(menu.logoAnimation.isPlaying);
		Assert.Equal(1, Sounds("home_logo_touch"));
	}

	[Fact]
	public void PlayOpensTheWorldChoiceOrMissionsFirstAndAnotherWorldTakesOverTheBackdropAndMusic()
	{
		Menu();
		Click("BtnPlay");
		Assert.Equal(1, Sounds("home_play"));
		Assert.True(Until(UIWorldMap.Map, EWindowState.opened));
		Assert.Equal(EWindowState.closed, main.state);
		// With the world cleared in the constructor and nothing saved, Play makes w1 active.
		Assert.Equal("w1", LevelsMgr.activeWorld.id);

		// Press with false sends OnPress(false), a release, to the w2 world object. Selecting w2
		// saves it, and within a second the backdrop and music switch to w2.
		Assert.True(EngineHost.Press("w2", "OnPress", false));
		Assert.True(EngineHost.WaitUntil(() => LevelsMgr.activeWorld.id == "w2"));
		Assert.Equal("w2", SaveGame.GetString("activeWorld"));
		EngineHost.Wait(1);
		Assert.True(menu.world2.gameObject.activeSelf);
		Assert.False(menu.world1.gameObject.activeSelf);
		Assert.Equal("menu_w2_loop", MusicMgr.Instance.music);

		Click("BtnBack");
		Assert.True(Until(main, EWindowState.opened));
		// With the backend started, the first active mission is marked completed, so Play opens
		// the missions screen instead of the world map.
		StartBackend();
		Mission done = MissionsMgr.GetActiveMissions()[0];
		done.Completed = true;
		Click("BtnPlay");
		Assert.True(Until(UIMissions.Missions, EWindowState.opened));
		Assert.Equal(EWindowState.closed, UIWorldMap.Map.state);
		// After the reward, the first row shows the mission that is now third in the active list,
		// the one added in place of the rewarded mission.
		Assert.True(EngineHost.WaitUntil(() => UIMissions.Missions.rows[0].Mission == MissionsMgr.GetActiveMissions()[2]));
		Assert.True(done.Rewarded);
		Assert.False(MissionsMgr.HasMissionCompleted);
		EngineHost.Wait(3);
		Assert.Equal("Defeat 5 enemies with a dash (0/5)", UIMissions.Missions.rows[0].descr.text);
		// The chest shows the 200 flowers that the mission reward brought.
		Assert.Equal("200", UIChest.Chest.flowers.text);
		// Closing missions moves on to the world map, the screen Play would have opened.
		Click("BtnClose");
		Assert.True(Until(UIWorldMap.Map, EWindowState.opened));
		Assert.Equal(EWindowState.closed, UIMissions.Missions.state);
	}

	[Fact]
	public void AWorldChangeFadesItsBackdropFullyInAndAChangeBackWithinTheFadeEndsOnTheWorldChosenLast()
	{
		Menu();
		Click("BtnPlay");
		Assert.True(Until(UIWorldMap.Map, EWindowState.opened));
		EngineHost.Wait(1);
		Assert.True(EngineHost.Press("w2", "OnPress", false));
		Assert.True(EngineHost.WaitUntil(() => LevelsMgr.activeWorld.id == "w2"));
		EngineHost.Wait(1);
		// A second after switching, every sprite of the w2 backdrop has full alpha, so the fade
		// ran to the end.
		Assert.All(menu.world2.GetComponentsInChildren<OTSprite>(), s => Assert.Equal(1, s.alpha));

		// The carousel reports w3, then w2 again a few frames later (a frame that comes late lets
		// the second report fall within the fade).
		UIWorldWidget[] widgets = UIWorldMap.Map.GetComponentsInChildren<UIWorldWidget>();
		menu.SendMessage("OnWorldChanged", widgets.Single(w => w.World.id == "w3"));
		EngineHost.Step(5);
		menu.SendMessage("OnWorldChanged", widgets.Single(w => w.World.id == "w2"));
		// The last report wins: w2 stays active and w3 is off, and w2's sprites finish at full
		// alpha instead of stopping partway through the fade.
		EngineHost.Wait(1);
		Assert.True(menu.world2.gameObject.activeSelf);
		Assert.False(menu.world3.gameObject.activeSelf);
		Assert.All(menu.world2.GetComponentsInChildren<OTSprite>(), s => Assert.Equal(1, s.alpha));
	}

	[Fact]
	public void StartReachesTheMainMenuThroughTheLoadingScreenWithTheBackendLoggedIn()
	{
		EngineHost.DebugBuild = true;
		// The test loads no scene itself; it waits, with a limit of 60, for the menu scene to show
		// up in the loaded list.
		Assert.True(EngineHost.WaitUntil(() => EngineHost.LoadedScenes.Contains(Scenes.Menu), 60));
		Assert.True(ApplicasaMgr.Initialized && User.UserIsRegistered);
		Assert.True(Until(UIMainMenu.MainMenu, EWindowState.opened));
		// The debug window is opened through its version-labelled button; its flower button gives
		// 1000, read after Drain.
		Gui("Debug 1.0");
		Gui("+ Flowers");
		Drain();
		Assert.Equal(1000, GlobalConfig.Instance.Flowers);
	}

	[Fact]
	public void PlayOnAnUnlockedWorldRunsItsNextLevelWhoseResultLeadsToTheFollowingOne()
	{
		StartBackend();
		Menu();
		Click("BtnPlay");
		Assert.True(Until(UIWorldMap.Map, EWindowState.opened));
		// In a fresh save w2 is still locked, so after selecting it, Play leaves the world map
		// open. Switching to w1 and pressing Play starts level 1_1.
		Assert.True(EngineHost.Press("w2", "OnPress", false));
		Assert.True(EngineHost.WaitUntil(() => LevelsMgr.activeWorld.id == "w2"));
		Click("BtnPlay");
		EngineHost.Wait(1);
		Assert.Equal(EWindowState.opened, UIWorldMap.Map.state);
		Assert.True(EngineHost.Press("w1", "OnPress", false));
		Assert.True(EngineHost.WaitUntil(() => LevelsMgr.activeWorld.id == "w1"));
		Click("BtnPlay");
		Assert.True(EngineHost.WaitUntil(() => EngineHost.LoadedScenes.Contains(LevelScene.Name), 30));
		Assert.Equal("1_1", LevelsMgr.activeLevel.id);
		UIResultScreenStory result = UIResultScreenStory.ResultScreenStory;
		// Waits for the result screen's next button; by then the level is completed.
		Assert.True(EngineHost.WaitUntil(() => result.btnNext.activeInHierarchy, 60));
		Assert.True(LevelsMgr.activeLevel.Completed);
		Click("BtnNext");
		Assert.True(Until(UIWorldMap.Map, EWindowState.opened));
		Click("BtnPlay");
		// A second entry for the level scene in the loaded list means a new level load, and it
		// runs 1_2.
		Assert.True(EngineHost.WaitUntil(() => EngineHost.LoadedScenes.Count(s => s == LevelScene.Name) == 2, 30));
		Assert.Equal("1_2", LevelsMgr.activeLevel.id);
	}

	/// <summary>Presses a menu button, checks the screen it opens while the menu hides, closes that screen with its button and waits for the menu.</summary>
	void Visit(string button, UIWindow screen, string back, System.Action check = null)
	{
		Click(button);
		// The screen must be open before the menu has closed. The final state check makes sure the
		// screen is closed again once the menu is back.
		Assert.True(Until(screen, EWindowState.opened));
		Assert.True(Until(main, EWindowState.closed));
		if (check != null) check();
		Click(back);
		Assert.True(Until(main, EWindowState.opened));
		Assert.Equal(EWindowState.closed, screen.state);
	}

	[Fact]
	public void OptionsCreditsMissionsAndShopOpenOverTheMenuAndBringItBack()
	{
		StartBackend();
		// With 1234 flowers, the chest shows the grouped text 1.234.
		GlobalConfig.Instance.GiveCurrency(1234, ECurrency.flower);
		Drain();
		Menu();
		Visit("BtnOptions", UIOption.Options, "BtnBack");
		// Opening credits plays the logoClose clip on the logo.
		Visit("BtnCredits", UICredits.Credits, "BtnBack", () => Assert.Equal("logoClose", menu.logoAnimation.clip.name));
		Visit("BtnMissions", UIMissions.Missions, "BtnClose", () =>
		{
			// The chest opens together with missions and closes with it, as the check after this
			// Visit shows.
			Assert.Equal(EWindowState.opened, UIChest.Chest.state);
			Assert.Equal("1.234", UIChest.Chest.flowers.text);
			Assert.False(UIMissions.Missions.nextButton.activeSelf);
			Assert.Equal(MissionsMgr.GetActiveMissions()[0].FormatProgressDescription(), UIMissions.Missions.rows[0].descr.text);
		});
		Assert.Equal(EWindowState.closed, UIChest.Chest.state);
		// The cowboy hat tile is found by name and must hold a Hat item.
		Visit("BtnShop", UIShop.Shop, "BtnBack", () => Assert.IsType<Hat>(EngineHost.Find("hat_cowboy").GetComponent<UIItemView>().Item));
	}

	[Fact]
	public void AScreenClosedWhileTheMenuIsStillClosingBringsTheMenuBack()
	{
		Menu();
		Click("BtnMissions");
		// Closes missions half a second after opening it, while the main menu is still closing,
		// and expects the menu to come back anyway.
		EngineHost.Wait(0.5f);
		Click("BtnClose");
		Assert.True(Until(main, EWindowState.opened));
	}

	[Fact]
	public void SocialSoftPatchAchievementsPublisherFastForwardAndEscape()
	{
		StartBackend();
		Menu(false);
		EngineHost.Step();
		// A press on the menu panel during the opening fast-forwards it, so 1.2 seconds later the
		// menu is open.
		EngineHost.Press("MainMenuPanel", "OnPress", true);
		EngineHost.Wait(1.2f);
		Assert.Equal(EWindowState.opened, main.state);

		Click("BtnSocial");
		// The social button toggles a submenu. The first press tweens it to factor 1 with the icon
		// at 0 degrees, and the second press tweens back to 0 with the icon at 180.
		Assert.Equal(0, main.subMenuIcon.transform.eulerAngles.z, 3);
		Assert.Equal(1, Sounds("menu_button_menuopen"));
		EngineHost.Wait(0.5f);
		Assert.Equal(1, main.subMenuTween.tweenFactor);
		Click("BtnSocial");
		EngineHost.Wait(0.5f);
		Assert.Equal(0, main.subMenuTween.tweenFactor);
		Assert.Equal(180, main.subMenuIcon.transform.eulerAngles.z, 3);

		Click("BtnAchievements");
		Assert.True(Logged("Social: achievements UI"));
		// When signed out, the press signs the player in and does not show the achievements UI.
		// The log is cleared so only this press is checked.
		GameCenterMgr.isAuthenticated = false;
		EngineHost.Log.Clear();
		Click("BtnAchievements");
		Assert.True(GameCenterMgr.isAuthenticated);
		Assert.False(Logged("Social: achievements UI"));

		Click("BtnPublisher");
		// Two quick presses open the publisher link only once. After the app regains focus, a
		// press opens it again.
		Click("BtnPublisher");
		Assert.Single(EngineHost.OpenedUrls);
		EngineHost.SendToAll("OnApplicationFocus", true);
		Click("BtnPublisher");
		Assert.Equal(2, EngineHost.OpenedUrls.Count);

		Assert.NotEqual(0, Applicasa.Core.GetServerTime());
		// After Escape and two frames, the server time reads zero.
		EngineHost.Key("Escape");
		EngineHost.Step(2);
		Assert.Equal(0, Applicasa.Core.GetServerTime());

		// The HD button asks through an alert first. Yes opens the soft patch screen and closes
		// the menu.
		Click("BtnHD");
		Assert.True(Until(UIAlert.Alert, EWindowState.opened));
		Click("BtnYes");
		Assert.True(Until(UISoftpatch.Softpatch, EWindowState.opened));
		Assert.True(Until(main, EWindowState.closed));
		Assert.True(EngineHost.WaitUntil(() => SoftPatcher.Instance.IsError));
		// One frame after the patcher reports an error, the screen shows the patcher's error text,
		// which must not be empty.
		EngineHost.Step();
		Assert.Equal(SoftPatcher.Instance.PatchingError, UISoftpatch.Softpatch.error.text);
		Assert.NotEmpty(UISoftpatch.Softpatch.error.text);
		Click("BtnBack");
		Assert.True(Until(main, EWindowState.opened));
	}

	static UIItemView Tile(string id)
	{
		// Tiles are named after their good's id, as the tile list check shows, so a lookup by id
		// finds the tile.
		return EngineHost.Find(id).GetComponent<UIItemView>();
	}

	[Fact]
	public void ShopShowsATilePerGoodSelectedTypeFirstWithItsStatesBuysAndSnapsToTheNearestTile()
	{
		StartBackend();
		// 600 flowers cover the cowboy hat's price of 500 but not the pirate hat, which shows the
		// wrong-price color. Level 3 is below the crown's level requirement of 5.
		GlobalConfig.Instance.GiveCurrency(600, ECurrency.flower);
		Drain();
		GlobalConfig.Instance.PlayerLevel = 3;
		UIShop shop = UIShop.Shop;
		// PetItem is the selected type, so pet tiles come first, followed by customs and then the
		// purchases.
		shop.OpenSpecialShop(UIShop.defaultAvailableTypes, typeof(PetItem));
		Assert.True(Until(shop, EWindowState.opened));
		List<UIItemView> tiles = shop.GetComponentsInChildren<UIItemView>().ToList();
		IEnumerable<string> expected = ItemsMgr.ItemsList.OfType<PetItem>().Select(g => g.id)
			.Concat(CustomsMgr.Customs.Select(g => g.id))
			.Concat(PurchaseMgr.Purchases.Concat(ItemsMgr.Purchases).Select(g => g.id));
		Assert.Equal(expected, tiles.Select(t => t.name));

		UIItemView cowboy = Tile("hat_cowboy"), pirate = Tile("hat_pirate"), crown = Tile("hat_crown");
		Assert.Equal(cowboy.priceColor, cowboy.price.color);
		Assert.Equal("500", cowboy.price.text);
		Assert.Equal("icon_flower", cowboy.currency.spriteName);
		Assert.True(cowboy.new_.enabled);
		Assert.False(cowboy.lock_.enabled || cowboy.equipped.enabled || cowboy.stockObj.activeSelf);
		Assert.Equal(cowboy.priceColorWrong, pirate.price.color);
		Assert.True(crown.lock_.enabled);
		Assert.Equal("5", crown.price.text);
		Assert.Equal("icon_level", crown.currency.spriteName);

		// Clicking the tile's upgrade object buys the hat and equips it, and the price is hidden
		// afterward.
		cowboy.upgradeTween.gameObject.SendMessage("OnClick");
		EngineHost.Step();
		Assert.True(CustomsMgr.GetCustomById("hat_cowboy").Bought);
		Assert.True(cowboy.equipped.enabled && cowboy.full.enabled);
		Assert.False(cowboy.price.enabled);

		UICarousselElement selected = null;
		shop.EventSelected += e => selected = e;
		cowboy.SendMessage("OnDrag", new Vector2(-4000, 0));
		float dragged = shop.State;
		cowboy.SendMessage("OnPress", false);
		EngineHost.Wait(1);
		// With n tiles the state runs from 0 to 1 in steps of 1/(n-1). For example, with 11 tiles
		// and a dragged state of 0.33, the step is 0.1, the nearest index is 3 and the state
		// settles at 0.3.
		float step = 1f / (tiles.Count - 1);
		int nearest = Mathf.RoundToInt(dragged / step);
		// The drag must stop past the first tile and off any tile's exact position, so the snap
		// really has work to do.
		Assert.True(nearest > 0 && nearest * step != dragged);
		Assert.Same(tiles[nearest], selected);
		Assert.Equal(nearest * step, shop.State, 3);

		shop.Close();
		Assert.True(Until(shop, EWindowState.closed));
		// Reopened with Hat selected, the bought cowboy hat is listed first and no longer marked
		// new.
		shop.OpenSpecialShop(UIShop.defaultAvailableTypes, typeof(Hat));
		EngineHost.Step();
		Assert.False(Tile("hat_cowboy").new_.enabled);
		Assert.Equal("hat_cowboy", shop.GetComponentsInChildren<UIItemView>()[0].name);
	}

	static void Gui(string button)
	{
		EngineHost.ClickGui(button);
		// Steps two frames after the GUI click, before the caller checks the results.
		EngineHost.Step(2);
	}

	[Fact]
	public void DebugMenuGivesFlowersCompletesMissionsAndStagesShowsTutorialsResetsAndTogglesGodMode()
	{
		EngineHost.DebugBuild = true;
		StartBackend();
		Menu();
		Gui("Debug 1.0");
		// Once the version button has opened the debug window, it draws its action buttons.
		Assert.Contains("[+ Flowers]", EngineHost.GuiDrawn);

		Gui("+ Flowers");
		Drain();
		Assert.Equal(1000, GlobalConfig.Instance.Flowers);

		Gui("Complete Missions");
		Assert.True(MissionsMgr.GetActiveMissions().All(m => m.Completed));

		Gui("Unlocks all stages");
		Assert.True(LevelsMgr.WorldList.All(w => !w.Locked && w.levels.All(l => !l.Locked && l.UnlockDisplayed)));
		Assert.All(LevelsMgr.WorldList.SelectMany(w => w.levels).OfType<BonusLevel>(), b => Assert.True(b.MedalUnlock && b.MedalUnlockDisplayed));
		Gui("Complete all stages");
		Assert.True(LevelsMgr.WorldList.All(w => w.levels.All(l => l.Completed && l.CompletionDisplayed)));

		Gui("Display All Tutorials");
		List<string> shown = new List<string>();
		// Loops until the tutorial window is closed and as many titles have been seen as there are
		// tutorials. Each pass waits for the window to open, records the title, presses next and
		// waits for it to close.
		while (UITutorial.Tutorial.state != EWindowState.closed || shown.Count < TipsMgr.tutorials.Count)
		{
			Assert.True(Until(UITutorial.Tutorial, EWindowState.opened));
			shown.Add(UITutorial.Tutorial.title.text);
			Click("BtnNext");
			Assert.True(Until(UITutorial.Tutorial, EWindowState.closed));
			EngineHost.Step();
		}
		// The titles must match each tutorial's desc in list order.
		Assert.Equal(TipsMgr.tutorials.Select(t => t.desc), shown);
		Assert.Contains("Worldmap", shown);

		Gui("God Mode");
		Assert.True(GlobalConfig.Instance.InfiniteLifeNumber);
		// Reset turns god mode off and leaves no mission completed.
		Gui("ResetGame");
		Assert.False(GlobalConfig.Instance.InfiniteLifeNumber);
		Assert.False(MissionsMgr.GetActiveMissions().Any(m => m.Completed));
	}
}
