/*
 * Checks level progress, achievements and missions loaded from the shipped data by calling the
 * managers directly, without loading a scene. The constructor clears the level lists and the
 * active level and world, resets sign-in, puts a fresh SelrorixGlobal in KGO and loads the
 * achievements, so every test starts from the same data. Raise fires a game event by reading its
 * private static delegate field with reflection and invoking it, so tests can trigger events the
 * way the declaring class does. Sprite builds bare components to pass as event arguments, Win
 * completes a level at GOLD, and Condition reads an achievement's first condition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Levels, achievements and missions from the shipped data, with the run's state object in the scene.</summary>
public class ProgressionTests : BackendTest
{
	public ProgressionTests()
	{
		LevelsMgr.ClearLists();
		LevelsMgr.activeLevel = null;
		LevelsMgr.activeWorld = null;
		GameCenterMgr.isAuthenticated = GameCenterMgr.authenticating = false;
		// Game-end handlers read distance, flowers and victory from this object, which the tests
		// set before raising EventGameEnd.
		SelrorixGlobal.KGO = new GameObject("KGO").AddComponent<SelrorixGlobal>();
		AchievementsMgr.LoadAchievements();
	}

	/// <summary>Raises a game event as the class that declares it does.</summary>
	static void Raise(Type type, string name, params object[] args)
	{
		// The field must be static and non-public. For any other name GetField returns null and
		// GetValue throws. A null delegate means no handler is attached, so nothing is invoked.
		Delegate handlers = (Delegate)type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		if (handlers != null) handlers.DynamicInvoke(args);
	}

	static T Sprite<T>(string id = null) where T : Component
	{
		T sprite = new GameObject(typeof(T).Name).AddComponent<T>();
		// Only a PetSprite takes the id; for other types the id is ignored.
		if (sprite is PetSprite) (sprite as PetSprite).id = id;
		return sprite;
	}

	static void Win(string levelId, params bool[] medals)
	{
		LevelsMgr.activeLevel = LevelsMgr.GetLevelById(levelId);
		// Always GOLD; with no medal flags, an empty array is passed.
		LevelsMgr.CompleteActiveLevel(GameMode.GOLD, medals);
	}

	static AchievementCondition Condition(string id)
	{
		// Takes the first condition only, so it fails for an achievement whose conditions were
		// removed after completion.
		return AchievementsMgr.GetAchievementByID(id).GetConditions()[0];
	}

	[Fact]
	public void LevelsLoadFourWorldsAWinCompletesTheActiveLevelInOrderAndTheStateSurvivesASave()
	{
		StartBackend();
		Assert.Equal(new[] { "w1", "w2", "w3", "w4" }, LevelsMgr.WorldList.Select(w => w.id));
		Level first = LevelsMgr.GetLevelById("1_1");
		// In fresh data only 1_1 and w1 are open. 1_1 has a skipValue of 250, while the boss has
		// none.
		Assert.False(first.Locked || LevelsMgr.GetWorldById("w1").Locked);
		Assert.True(LevelsMgr.GetLevelById("1_2").Locked && LevelsMgr.GetWorldById("w2").Locked);
		Assert.IsType<BonusLevel>(LevelsMgr.GetLevelById("1_b1"));
		Assert.Equal(250, first.skipValue);
		Assert.Null(LevelsMgr.GetLevelById("1_boss").skipValue);

		World changed = null;
		LevelsMgr.worldDelegate onWorld = w => changed = w;
		LevelsMgr.EventWorldChanged += onWorld;
		// Setting activeWorld raises EventWorldChanged with the new world.
		LevelsMgr.activeWorld = LevelsMgr.GetWorldById("w1");
		LevelsMgr.EventWorldChanged -= onWorld;
		Assert.Same(LevelsMgr.activeWorld, changed);

		Level completed = null;
		LevelsMgr.levelDelegate onLevel = l => completed = l;
		LevelsMgr.EventLevelCompleted += onLevel;
		// The medal flags true, false, true set medals 1 and 3, so w1 counts 2.
		Win("1_1", true, false, true);
		LevelsMgr.EventLevelCompleted -= onLevel;
		Assert.Same(first, completed);
		Assert.True(first.Completed && first.GetMedal(1) && !first.GetMedal(2) && first.GetMedal(3));
		Assert.Equal(2, LevelsMgr.GetWorldById("w1").Medals);
		Assert.Equal(new[] { "1_1" }, LevelsMgr.levelsCompletedToDisplay);
		// Its level-completed achievement unlocks the next level, which is listed too.
		Assert.Equal(new[] { "1_2" }, LevelsMgr.levelsUnlockedToDisplay);
		Assert.Equal("1_2", LevelsMgr.GetNextLevel().id);

		// A later, poorer win keeps the best rank and the medals and is not listed again.
		LevelsMgr.CompleteActiveLevel(GameMode.WOOD, new[] { false, true });
		// GOLD stays over WOOD, and medals add up: 1 and 3 from the first win plus 2 from this one
		// make 3.
		Assert.Equal(GameMode.GOLD, first.records.Rank);
		Assert.Equal(3, first.NumMedals);
		Assert.Single(LevelsMgr.levelsCompletedToDisplay);

		LevelsMgr.activeLevel = LevelsMgr.GetLevelById("1_boss");
		// The bonus level follows the boss, and nothing follows the bonus level.
		Assert.Equal("1_b1", LevelsMgr.GetNextLevel().id);
		LevelsMgr.activeLevel = LevelsMgr.GetLevelById("1_b1");
		Assert.Null(LevelsMgr.GetNextLevel());

		((WorldPurchase)PurchaseMgr.GetPurchaseById("haunted_forest")).RecoverPurchase();
		Assert.False(LevelsMgr.GetWorldById("w3").Locked);
		Assert.Contains("3_boss", LevelsMgr.levelsUnlockedToDisplay);
		LevelsMgr.ClearLists();
		// ClearLists empties all three display lists.
		Assert.Empty(LevelsMgr.levelsUnlockedToDisplay.Concat(LevelsMgr.levelsCompletedToDisplay).Concat(LevelsMgr.worldsBoughtToDisplay));

		first.CompletionDisplayed = true;
		// Save stores the state, and DeleteAll wipes the live values so 1_1 reads as not
		// completed. LoadFromLocal then restores completion, the displayed flag, unlocks, rank and
		// medals.
		SaveGame.Save();
		SaveGame.DeleteAll();
		Assert.False(first.Completed);
		SaveGame.LoadFromLocal();
		Assert.True(first.Completed && first.CompletionDisplayed && !LevelsMgr.GetLevelById("1_2").Locked && !LevelsMgr.GetLevelById("3_7").Locked);
		Assert.Equal(GameMode.GOLD, first.records.Rank);
		Assert.Equal(3, first.NumMedals);
	}

	[Fact]
	public void LoadingBuildsEveryConditionRestoresProgressReappliesFinishedLevelUnlocksAndLogsBadIds()
	{
		string[] types = { "LevelUpCondition", "DistanceCondition", "LevelCompletedCondition", "MedalsCondition", "BoostCollectCondition",
			"ShopCondition", "DistanceCustomCondition", "CollecteCondition", "FollowingVictoryCondition", "SelrorixMenuCondition",
			"FullLevelCompletedCondition", "LevelCompletedWithPetCondition", "PurchaseCondition", "CompleteStageWithHeartCondition",
			"UseItemCondition", "BuyShopGoodCondition", "BuyShopGoodCategoryCondition", "CurrencySpentCondition",
			"CompletedMissionCondition", "KillCondition", "BoostCollectWithCustomCondition", "CompleteStageByWorldWithCustomCondition",
			"VampireCondition", "DistancePetAndCustomCondition" };
		// Compares sorted distinct sets: every listed condition type occurs among the shipped
		// achievements, and no other type does.
		Assert.Equal(types.OrderBy(t => t), AchievementsMgr.achievements.Select(a => a.GetConditions()[0].GetType().Name).Distinct().OrderBy(t => t));
		Assert.All(AchievementsMgr.achievements, a => Assert.NotEmpty(a.GetRewards()));

		// Saved progress uses keys of the form achievement_, id, _, condition type; reloading
		// restores the kill count of 125 to the condition.
		SaveGame.SetInt("achievement_A_kill_KillCondition", 125);
		SaveGame.SetInt("achievement_L1_boss_LevelCompletedCondition", 1);
		Assert.True(AchievementsMgr.LoadAchievements());
		Assert.Equal(125, Condition("A_kill").Progress);
		Assert.Equal(25, AchievementsMgr.GetAchievementByID("A_kill").Progress);
		Achievement boss = AchievementsMgr.GetAchievementByID("L1_boss");
		// A saved completed level achievement comes back completed with its conditions cleared. It
		// reapplies its unlocks of w2 and 2_1 without queueing rewards or videos.
		Assert.True(boss._completed);
		Assert.Empty(boss.GetConditions());
		Assert.False(LevelsMgr.GetWorldById("w2").Locked || LevelsMgr.GetLevelById("2_1").Locked);
		Assert.Empty(AchievementsMgr.stageRewardToDisplay.Concat(AchievementsMgr.rewardToDisplay));
		Assert.Empty(AchievementsMgr.videoToDisplay);

		string resources = Path.Combine(Folder, "Resources");
		Directory.CreateDirectory(Path.Combine(resources, "xml"));
		// The file holds two entries with id A1 and one entry with no id.
		File.WriteAllText(Path.Combine(resources, "xml", "achievements.xml"), "<achievements><achievement id=\"A1\" type=\"levelup\" value=\"2\"><flower value=\"1\" /></achievement>" +
			"<achievement id=\"A1\" type=\"kill\" value=\"3\" target=\"all\" /><achievement type=\"enterShop\" value=\"1\" /></achievements>");
		EngineHost.ResourcesFolder = resources;
		try
		{
			Assert.True(AchievementsMgr.LoadAchievements());
		}
		finally
		{
			// The finally block restores the default folder even if loading throws, so later loads
			// read the shipped data.
			EngineHost.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		}
		// All three entries are kept, but the duplicate loses its id. The log records both
		// problems.
		Assert.Equal(new[] { "A1", null, null }, AchievementsMgr.achievements.Select(a => a.id));
		Assert.True(Logged("Duplicate id  : A1") && Logged("Achievement doesn't have an id"));
	}

	[Fact]
	public void MetConditionsGrantTheRewardsOnceQueuedByConditionTypeReportedWhileSignedInAndThenDetach()
	{
		StartBackend();
		List<Reward> displayed = new List<Reward>();
		AchievementsMgr.RewardDelegate onDisplay = r => displayed.Add(r);
		AchievementsMgr.EventDisplayReward += onDisplay;
		GameCenterMgr.AuthenticateUser();
		// Looks up, by achievement id, the metadata that PlayGameServices returns.
		Func<string, GPGAchievementMetadata> service = id => PlayGameServices.getAllAchievementMetadata().Find(m => m.achievementId == id);

		GlobalConfig.Instance.PlayerLevel = 3;
		// At level 3 the level-up achievement is not unlocked. Raising the level to 6 unlocks it,
		// queues its diamond reward and clears its conditions.
		AchievementsMgr.ReportAllAchievementsProgress(true);
		Assert.False(service("gpgs_levelup").unlocked);
		GlobalConfig.Instance.PlayerLevel = 5;
		GlobalConfig.Instance.PlayerLevel = 6;
		Assert.True(service("gpgs_levelup").unlocked);
		Assert.IsType<DiamondReward>(Assert.Single(AchievementsMgr.rewardToDisplay));
		Assert.Empty(AchievementsMgr.GetAchievementByID("A_levelup").GetConditions());

		SelrorixGlobal.KGO.Distance = 100000;
		Raise(typeof(SelrorixGlobal), "EventGameEnd");
		// Two game ends at distance 100000 display the 1000-flower reward only once.
		Raise(typeof(SelrorixGlobal), "EventGameEnd");
		AchievementsMgr.EventDisplayReward -= onDisplay;
		Assert.Equal(1000, ((FlowerReward)Assert.Single(displayed)).iValue);
		Assert.True(service("gpgs_distance").unlocked);

		Win("1_4");
		// Winning 1_4 queues a 400-flower stage reward and unlocks 1_5. After Drain the flowers
		// total 1400, which is 1000 plus 400.
		Assert.Equal(400, ((FlowerReward)Assert.Single(AchievementsMgr.stageRewardToDisplay)).iValue);
		Assert.False(LevelsMgr.GetLevelById("1_5").Locked);
		Drain();
		Assert.Equal(5, GlobalConfig.Instance.Diamonds);
		Assert.Equal(1400, GlobalConfig.Instance.Flowers);

		Achievement kill = AchievementsMgr.GetAchievementByID("A_kill");
		for (int i = 0; i < 7; i++) Raise(typeof(SelrorixGlobal), "EventEnnemyKilled", Sprite<ABBSprite>());
		AchievementsMgr.ReportAchievementProgress(kill);
		// Seven kills reported give 7 steps. A second report with no new kills adds nothing, and
		// three plant kills then bring it to 10.
		Assert.Equal(7, service("gpgs_kill").completedSteps);
		AchievementsMgr.ReportAchievementProgress(kill);
		for (int i = 0; i < 3; i++) Raise(typeof(SelrorixGlobal), "EventEnnemyKilled", Sprite<CarnivorPlant>());
		AchievementsMgr.ReportAllAchievementsProgress(false);
		Assert.Equal(10, service("gpgs_kill").completedSteps);

		DeviceInfo.IsAmazon = true;
		Raise(typeof(SelrorixGlobal), "EventEnnemyKilled", Sprite<ABBSprite>());
		Win("1_5");
		AchievementsMgr.ReportAllAchievementsProgress(false);
		// On Amazon, progress goes to AGSAchievementsClient. After an eleventh kill A_kill reads
		// 2.2, and the won level L1_5 is not reported.
		Assert.Equal(2.2f, AGSAchievementsClient.progress["A_kill"], 3);
		Assert.False(AGSAchievementsClient.progress.ContainsKey("L1_5"));
	}

	[Fact]
	public void SigningInLetsTheWaitingProgressReport()
	{
		DeviceInfo.IsAmazon = true;
		for (int i = 0; i < 10; i++) Raise(typeof(SelrorixGlobal), "EventEnnemyMountKilled", Sprite<ABBSprite>());
		AchievementsMgr.ReportAllAchievementsProgress(false);
		// On Amazon without sign-in, the vampire progress from ten mount kills is not reported.
		// After signing in, the same report sends 10.
		Assert.False(AGSAchievementsClient.progress.ContainsKey("A_vampire"));

		GameCenterMgr.AuthenticateUser();
		Assert.True(GameCenterMgr.isAuthenticated);
		Assert.False(GameCenterMgr.authenticating);
		AchievementsMgr.ReportAllAchievementsProgress(false);
		Assert.Equal(10f, AGSAchievementsClient.progress["A_vampire"]);
	}

	[Fact]
	public void LevelRewardsAreGivenWithoutTheAchievementAndOnlyWhileTheyUnlockSomething()
	{
		Assert.True(AchievementsMgr.HasNextLockedLevels("1_4"));
		// The reward unlocks 1_5 without counting progress or queueing a reward. Once nothing
		// after 1_4 is locked, HasNextLockedLevels turns false.
		AchievementsMgr.GiveLevelReward("1_4");
		Assert.False(LevelsMgr.GetLevelById("1_5").Locked);
		Assert.False(AchievementsMgr.HasNextLockedLevels("1_4"));
		Assert.Equal(0, Condition("L1_4").Progress);
		Assert.Empty(AchievementsMgr.stageRewardToDisplay);

		// The boss reward opens w2 and 2_1 and queues the w1_end video and the w2 unlock.
		AchievementsMgr.GiveLevelReward("1_boss");
		Assert.False(LevelsMgr.GetWorldById("w2").Locked || LevelsMgr.GetLevelById("2_1").Locked);
		Assert.Equal(new[] { "w1_end" }, AchievementsMgr.videoToDisplay);
		Assert.Equal(new[] { "w2" }, AchievementsMgr.worldUnlockToDisplay.Select(w => w.id));
		Assert.False(AchievementsMgr.HasNextLockedLevels("1_boss"));
		Assert.False(AchievementsMgr.HasNextLockedLevels("1_b1"));
	}

	[Fact]
	public void ConditionsCountOnlyTheirOwnCases()
	{
		StartBackend();
		SelrorixGlobal.KGO.Distance = 800;
		SelrorixGlobal.KGO.Flowers = 120;
		SelrorixGlobal.KGO.victory = true;
		Raise(typeof(SelrorixGlobal), "EventGameEnd");
		Raise(typeof(SelrorixGlobal), "EventGameEnd");
		// Two victories with 120 flowers each count 2 and 240. A loss resets the victory count to
		// 0.
		Assert.Equal(2, Condition("A_victories").Progress);
		Assert.Equal(240, Condition("A_flowers").Progress);
		// Custom distance counts only with a hat equipped: 0 before the hat, 800 after.
		Assert.Equal(0, Condition("A_distancecustom").Progress);
		SelrorixGlobal.KGO.victory = false;
		CustomsMgr.EquipedHat = (Hat)CustomsMgr.GetCustomById("hat_cowboy");
		Raise(typeof(SelrorixGlobal), "EventGameEnd");
		Assert.Equal(0, Condition("A_victories").Progress);
		Assert.Equal(800, Condition("A_distancecustom").Progress);

		Sprite<PetSprite>("pet_protector");
		Win("1_1", true, true);
		// With a pet sprite in the scene, the win counts for the pet condition, and the two true
		// medal flags count 2.
		Assert.Equal(1, Condition("A_pet").Progress);
		Assert.Equal(0, Condition("A_heart").Progress);
		Assert.Equal(2, Condition("A_medals").Progress);

		GlobalConfig.Instance.GiveCurrency(1000, ECurrency.flower);
		Drain();
		Assert.True(GlobalConfig.Instance.Spend(300, ECurrency.flower));
		Assert.False(GlobalConfig.Instance.Spend(1, ECurrency.diamond));
		Assert.False(CustomsMgr.GetCustomById("hat_pirate").Buy());
		Assert.True(CustomsMgr.GetCustomById("hat_cowboy").Buy());
		// The 300 spent and the 500 hat make 800. The failed diamond spend and the failed pirate
		// purchase add nothing.
		Assert.Equal(800, Condition("A_spent").Progress);
		Assert.Equal(1, Condition("A_category").Progress);
		Assert.Equal(0, Condition("A_goodbought").Progress);

		Item scream = ItemsMgr.GetItemById("pet_scream");
		scream.Use();
		scream.Use();
		// Two uses leave the condition at 1.
		Assert.Equal(1, Condition("A_itemused").Progress);

		Raise(typeof(UIMenuAnimations), "EventSelrorixPressed");
		Raise(typeof(UIShop), "EventShopEntered");
		Raise(typeof(Boost), "EventBoostCollected", Sprite<Boost>());
		Assert.Equal(1, Condition("A_selrorix").Progress);
		Assert.Equal(1, Condition("A_boost").Progress);
		Assert.Equal(0, Condition("A_boostcustom").Progress);
		// Entering the shop once completes A_shop.
		Assert.True(AchievementsMgr.GetAchievementByID("A_shop")._completed);
	}

	[Fact]
	public void ActiveMissionsCountOnlyTheirEventCompleteAndAreRewardedThenReplaced()
	{
		StartBackend();
		List<Mission> active = MissionsMgr.GetActiveMissions();
		Assert.Equal(new[] { "KillMission", "EvadeMission", "FootprintMission" }, active.Select(m => m.GetType().Name));
		Mission[] all = EngineHost.Find("MissionsMgr").GetComponents<Mission>();
		// The active list holds three missions, while the object carries 11 mission components.
		Assert.Equal(11, all.Length);

		// Every mission is enabled so that each one counts the events it listens to; progress is
		// read in component order.
		foreach (Mission m in all) m.enabled = true;
		Raise(typeof(SelrorixGlobal), "EventEnnemyKilled", Sprite<ABBSprite>());
		Raise(typeof(SelrorixGlobal), "EventEnnemyKilled", Sprite<CarnivorPlant>());
		Raise(typeof(SelrorixGlobal), "EventEnnemyEvade", Sprite<ABBSprite>());
		Raise(typeof(SelrorixGlobal), "EventEnnemyMountKilled", Sprite<ABBSprite>());
		Raise(typeof(AKSprite), "EventDashKill", Sprite<ABBSprite>());
		Raise(typeof(AKSprite), "EventFootprint");
		Raise(typeof(PetSprite), "EventActivated", Sprite<PetSprite>("pet_protector"));
		Raise(typeof(PetSprite), "EventActivated", Sprite<PetSprite>("pet_heart"));
		Raise(typeof(RootMaster), "EventRootsActivated");
		Raise(typeof(CarnivorPlant), "EventScared");
		Assert.Equal(new[] { 2, 1, 1, 1, 1, 1, 0, 1, 1, 0, 1 }, all.Select(m => m.Progress));

		Assert.Same(active[0], MissionsMgr.GetActiveMissions()[0]);
		// The active list is unchanged, and the last mission is no longer enabled after these
		// events, so EventFreaked leaves mission 9 at 0.
		Assert.False(all.Last().enabled);
		Raise(typeof(CarnivorPlant), "EventFreaked");
		Assert.Equal(0, all[9].Progress);
		Assert.False(MissionsMgr.HasMissionCompleted);

		List<Mission> done = new List<Mission>();
		MissionsMgr.MissionDelegate onDone = m => done.Add(m);
		MissionsMgr.EventMissionCompleted += onDone;
		Mission kill = active[0];
		// Ten more kills complete the kill mission exactly once at 10 and add one to A_missions.
		for (int i = 0; i < 10; i++) Raise(typeof(SelrorixGlobal), "EventEnnemyKilled", Sprite<ABBSprite>());
		MissionsMgr.EventMissionCompleted -= onDone;
		Assert.Equal(new[] { kill }, done);
		Assert.True(kill.Completed && MissionsMgr.HasMissionCompleted);
		Assert.Equal(10, kill.Progress);
		Assert.Equal(1, Condition("A_missions").Progress);
		Assert.Equal("Defeat 10 enemies", kill.FormatDescription());
		Assert.Equal("Dodge 5 enemies (1/5)", active[1].FormatProgressDescription());

		kill.RewardMission();
		// Rewarding twice pays 200 flowers only once. The rewarded mission is disabled and
		// dropped, and DashKillMission fills the third slot.
		kill.RewardMission();
		Drain();
		Assert.Equal(200, GlobalConfig.Instance.Flowers);
		Assert.Equal(new[] { "EvadeMission", "FootprintMission", "DashKillMission" }, MissionsMgr.GetActiveMissions().Select(m => m.GetType().Name));
		Assert.False(kill.enabled || MissionsMgr.HasMissionCompleted);
	}
}
