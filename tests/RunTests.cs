/*
 * Plays parts of a level run inside the host: the love, mount, dash and magnet boosts, the spider
 * boss, the HUD, hits that end the run, level building from patterns, pets, and mission and
 * achievement progress. Each test builds the run scene through RunScene.Build and adds objects
 * with RunScene.Place or Pickup. RunScene.Touch and Collect play out contacts, and the test then
 * advances time and checks states, speeds, timers and which objects were destroyed. Static event
 * handlers are attached in try blocks and detached in finally.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests : HostTest
{
	public RunTests()
	{
		// Each test starts from an empty SaveGame.
		SaveGame.DeleteAll();
	}

	static GameObject Live(string name)
	{
		// Returns the first object with that exact name, or null. The g check skips objects Unity
		// reports as destroyed.
		return EngineHost.Objects.FirstOrDefault(g => g && g.name == name);
	}

	/// <summary>The missions of those ids, made active.</summary>
	static Mission[] Active(params string[] ids)
	{
		// GetActiveMissions runs before the lookup. Every Mission whose id is listed is then
		// enabled, whether it was active or not.
		MissionsMgr.GetActiveMissions();
		Mission[] missions = EngineHost.Find("MissionsMgr").GetComponents<Mission>().Where(m => ids.Contains(m.id)).ToArray();
		foreach (Mission m in missions) m.enabled = true;
		return missions;
	}

	[Fact]
	public void LoveBoostCutsInThenItsAuraKillsWhatItTouchesForTheUpgradedDurationAtTheRunsSpeed()
	{
		SelrorixGlobal kgo = RunScene.Build();
		AKSprite heroine = kgo.selrorixSprite;
		// The upgrade is applied before the pickup exists, and the duration asserted later
		// includes it.
		UpgradesMgr.UpgradeItem(EUpgrades.boostLove);
		BoostableObject pickup = RunScene.Pickup("BoostLove");
		EngineHost.Step();
		// One step after the pickup is placed there is exactly one BoostLove, triggered by the
		// pickup's sprite.
		BoostLove love = Object.FindObjectsOfType<BoostLove>().Single();
		Assert.Same(pickup.sprite, love.triggerSprite);

		// Collecting hides the pickup, puts her in LoveCut and starts opening the love cut scene.
		// The pickup object is gone one frame later, while the boost lives on.
		RunScene.Collect(kgo, pickup);
		UIBoostCutScene panel = UIBoostCutScene.LoveCutScene;
		Assert.False(pickup.sprite.visible);
		Assert.Equal(State.LoveCut, heroine.state);
		Assert.Equal(EWindowState.opening, panel.state);
		EngineHost.Step();
		Assert.False(pickup);
		Assert.True(love);

		// The aura grows: it is under 480 wide when Loving begins and reaches 480 by 320 within
		// 0.4 s.
		Assert.True(EngineHost.WaitUntil(() => heroine.state == State.Loving, 3));
		OTSprite aura = Live("BoostLoveSprite(Clone)").GetComponent<OTSprite>();
		Assert.InRange(aura.size.x, 1, 479);
		EngineHost.Wait(0.4f);
		Assert.Equal(new Vector2(480, 320), aura.size);

		List<ABBSprite> polKills = new List<ABBSprite>();
		BoostLove.abbSpriteDelegate onPolKill = polKills.Add;
		BoostLove.EventPolKill += onPolKill;
		try
		{
			ABBSprite ennemy = RunScene.Place<ABBSprite>(900);
			CarnivorPlant plant = RunScene.Place<CarnivorPlant>(950);
			// A plant whose sprite does not collide is still killed by the aura. Both kills reach
			// EventPolKill in contact order, and both objects are destroyed on the next frame.
			plant.sprite.collidable = false;
			RunScene.Touch(aura, ennemy, true);
			RunScene.Touch(aura, plant, true);
			Assert.Equal(new ABBSprite[] { ennemy, plant }, polKills);
			EngineHost.Step();
			Assert.False(ennemy);
			Assert.False(plant);
		}
		finally
		{
			BoostLove.EventPolKill -= onPolKill;
		}

		// 8 s x 1.25 at speed factor 2, counted from the end of the charge.
		kgo.speedFactor = 2;
		// From here Loving lasts past 4.5 s but not to 4.9 s. The boost stays current while the
		// aura shrinks, and both are gone 0.6 s later.
		Assert.Equal(10f, love.Duration);
		EngineHost.Wait(4.5f);
		Assert.Equal(State.Loving, heroine.state);
		EngineHost.Wait(0.4f);
		Assert.Equal(State.Running, heroine.state);
		Assert.Same(love, Boost.CurrentBoost);
		Assert.InRange(aura.size.x, 1, 479);
		EngineHost.Wait(0.6f);
		Assert.Null(Boost.CurrentBoost);
		Assert.False(aura);
		Assert.False(love);
	}

	[Fact]
	public void MountBoostRidesFasterDrainsLifeRefillsOnHitsAndEndsAfterTheLastChance()
	{
		SelrorixGlobal kgo = RunScene.Build();
		AKSprite heroine = kgo.selrorixSprite;
		int started = 0, ended = 0;
		// Both riding events are static and are counted here, then detached in finally.
		BoostMount.VoidDelegate onStart = () => started++, onEnd = () => ended++;
		BoostMount.EventStartRiding += onStart;
		BoostMount.EventEndRiding += onEnd;
		try
		{
			BoostableObject pickup = RunScene.Pickup("BoostMount");
			EngineHost.Step();
			RunScene.Collect(kgo, pickup);
			// Collecting puts her in FruitRunning. The mount appears between 2.8 and 3.1 s later,
			// with its smoke tinted.
			Assert.Equal(State.FruitRunning, heroine.state);
			EngineHost.Wait(2.8f);
			Assert.Null(Live("Mount(Clone)"));
			EngineHost.Wait(0.3f);
			GameObject mount = Live("Mount(Clone)");
			Assert.Equal(new Color(1, 0.9f, 0.7f, 1), Live("FX_MountSmoke(Clone)").GetComponent<OTSprite>().tintColor);

			// The mount touching her starts the ride. EventStartRiding fires once, the speeds go
			// from 10/10/20 to 15/15/30, and the riding bar opens.
			RunScene.Touch(mount.transform, heroine);
			BoostMount boost = (BoostMount)Boost.CurrentBoost;
			Assert.Equal(1, started);
			Assert.True(heroine.isRiding);
			Assert.Equal(new[] { 15f, 15f, 30f }, new[] { kgo.gameSpeed, kgo.gameSpeedMin, kgo.gameSpeedMax });
			UIRidingBar bar = UIRidingBar.RidingBar;
			Assert.Equal(EWindowState.opening, bar.state);

			EngineHost.Wait(1);
			// A second in, the time left is about 90 and the life bar about 0.9, which is TimeLeft
			// / 100.
			Assert.InRange(boost.TimeLeft, 89, 91);
			Assert.InRange(bar.lifeBar.sliderValue, 0.89f, 0.91f);

			ABBSprite ennemy = RunScene.Place<ABBSprite>(900);
			// A hit on an enemy worth 30 shows first on the add bar at about 0.1. Within 1.5 s it
			// lifts the time left to 97–100, and the enemy is destroyed.
			ennemy._passionGainOnMountHit = 30;
			RunScene.Touch(heroine, ennemy);
			Assert.InRange(bar.lifeAddBar.sliderValue, 0.09f, 0.11f);
			EngineHost.Wait(1.5f);
			Assert.InRange(boost.TimeLeft, 97, 100);
			EngineHost.Step();
			Assert.False(ennemy);

			// Below 20 the crisis sets in: crisis music, a gray tint and a partly transparent
			// material.
			Assert.True(EngineHost.WaitUntil(() => boost.TimeLeft < 20, 20));
			EngineHost.Step(2);
			Assert.Equal("mountCrisis", MusicMgr.Instance.music);
			Assert.Equal(Color.gray, heroine.sprite.tintColor);
			Assert.True(heroine.renderer.material.color.a < 1);

			// At 0 she rides on for a last chance of about a second: still riding at 0.9 s, not at
			// 1.1 s. Then EventEndRiding fires, she runs again and the speeds fall back to 10 and
			// 20.
			Assert.True(EngineHost.WaitUntil(() => boost.TimeLeft == 0, 20));
			EngineHost.Wait(0.9f);
			Assert.True(heroine.isRiding);
			EngineHost.Wait(0.2f);
			Assert.False(heroine.isRiding);
			Assert.Equal(1, ended);
			Assert.Equal(State.Running, heroine.state);
			Assert.Equal(10, kgo.gameSpeedMin, 3);
			Assert.Equal(20, kgo.gameSpeedMax, 3);
			Assert.Null(Boost.CurrentBoost);
		}
		finally
		{
			BoostMount.EventStartRiding -= onStart;
			BoostMount.EventEndRiding -= onEnd;
		}
	}

	[Fact]
	public void MountBoostWithoutAMountToSpawnRidesOnceAndItsDrainRampsOnlyAfterTheAdditiveDelay()
	{
		SelrorixGlobal kgo = RunScene.Build();
		BoostableObject pickup = RunScene.Pickup("BoostMount");
		EngineHost.Step();
		BoostMount boost = Object.FindObjectsOfType<BoostMount>().Single();
		// With mountObject cleared there is no mount to spawn, yet she still rides after 3.1 s.
		boost.mountObject = null;
		RunScene.Collect(kgo, pickup);
		EngineHost.Wait(3.1f);
		Assert.True(kgo.selrorixSprite.isRiding);
		EngineHost.Wait(1);
		Assert.Equal(new[] { 15f, 15f, 30f }, new[] { kgo.gameSpeed, kgo.gameSpeedMin, kgo.gameSpeedMax });
		Assert.InRange(boost.TimeLeft, 89, 91);

		// 10 a second for 5 s, then from 10 up to 20 over the next 1.5 s.
		EngineHost.Wait(5.5f);
		// The ride started about 3 s after the collect, and the time left was about 90 a second
		// later. Four more seconds at 10 bring it to about 50. The 1.5 s ramp from 10 to 20 then
		// takes about 15 × 1.5 = 22.5, leaving near 27.5.
		Assert.InRange(boost.TimeLeft, 26, 29);
	}

	[Fact]
	public void MountBoostCancelledWhileItsMountComesGivesTheSpeedBackAndTakesTheMountAway()
	{
		SelrorixGlobal kgo = RunScene.Build();
		BoostableObject pickup = RunScene.Pickup("BoostMount");
		EngineHost.Step();
		RunScene.Collect(kgo, pickup);
		EngineHost.Wait(3.1f);
		Assert.NotNull(Live("Mount(Clone)"));

		// As the spider boss does when it comes.
		Boost.CurrentBoost.CancelBoost();
		// Cancelled while the mount is out but not yet ridden, the mount is gone within a frame.
		// No boost is current, the speeds are 10/10/20 and she is Running.
		EngineHost.Step();
		Assert.Null(Live("Mount(Clone)"));
		Assert.Null(Boost.CurrentBoost);
		Assert.Equal(new[] { 10f, 10f, 20f }, new[] { kgo.gameSpeed, kgo.gameSpeedMin, kgo.gameSpeedMax });
		Assert.Equal(State.Running, kgo.selrorixSprite.state);
	}

	[Fact]
	public void PickupsShareTheirLevelsSignSheetAndShowTheirBoostsTexture()
	{
		SelrorixGlobal kgo = RunScene.Build("3_2");
		// Two level-1 love pickups share FX_BoostSign_1, loaded as soon as they exist. The pickup
		// made from the Mount prefab is gone within two frames.
		BoostableObject first = RunScene.Pickup("BoostLove", 1);
		BoostableObject second = RunScene.Pickup("BoostLove", 1);
		BoostableObject dash = RunScene.Pickup("BoostDash", 2);
		BoostableObject empty = RunScene.Pickup("Mount", 2);
		Assert.True(SpriteSheetMgr.IsSpriteSheetLoaded("FX_BoostSign_1"));
		EngineHost.Step(2);
		Assert.False(empty);
		// The sign image is named from the boost and the pickup level: love at level 1 gives
		// boostLove_1, dash at level 2 gives boostBroom_2.
		Assert.Equal("boostLove_1", first.sprite.image.name);
		Assert.Equal("boostBroom_2", dash.sprite.image.name);

		// A sheet stays loaded while any pickup still uses it and unloads when the last one goes.
		// The level-2 sheet is kept apart from the level-1 sheet.
		Object.Destroy(first.gameObject);
		EngineHost.Step();
		Assert.True(SpriteSheetMgr.IsSpriteSheetLoaded("FX_BoostSign_1"));
		Object.Destroy(second.gameObject);
		EngineHost.Step();
		Assert.False(SpriteSheetMgr.IsSpriteSheetLoaded("FX_BoostSign_1"));
		Assert.True(SpriteSheetMgr.IsSpriteSheetLoaded("FX_BoostSign_2"));
		Object.Destroy(dash.gameObject);
		EngineHost.Step();
		Assert.False(SpriteSheetMgr.IsSpriteSheetLoaded("FX_BoostSign_2"));
	}

	[Fact]
	public void SpiderBossSpeedsTheRunUpFollowsBehindKillsAndLeaves()
	{
		SelrorixGlobal kgo = RunScene.Build();
		BoostableObject pickup = RunScene.Pickup("BoostLove");
		EngineHost.Step();
		RunScene.Collect(kgo, pickup);

		GameObject go = EngineHost.NewObject("Arachnide");
		go.transform.position = new Vector3(0, 100, 0);
		OTAnimatingSprite body = go.AddComponent<OTAnimatingSprite>();
		body._animationName = "Arachnide_ani";
		body.animationFrameset = "run";
		body.collidable = true;
		go.AddComponent<BoxCollider>();
		Arachnide spider = go.AddComponent<Arachnide>();
		spider.additionalGameSpeed = 4;
		spider.gameSpeedDelay = 1;
		spider.entryDelay = 1;
		spider.distanceDuration = 5000;
		spider.attackDuration = 0.5f;
		EngineHost.Activate(go);
		EngineHost.Step();
		// When the spider arrives, the running love boost is cancelled, and she runs with the
		// panick frameset.
		Assert.Null(Boost.CurrentBoost);
		Assert.Equal(State.Running, kgo.selrorixSprite.state);
		Assert.Equal("panick", kgo.selrorixSprite.sprite.animationFrameset);

		EngineHost.Wait(0.5f);
		// Halfway through the 1 s gameSpeedDelay the minimum speed is near 10 + 4 × 0.5 = 12,
		// while the view is off 0 in y. By 1.1 s the speeds are 14 and 24.
		Assert.InRange(kgo.gameSpeedMin, 11.5f, 12.5f);
		Assert.NotEqual(0, OT.view.position.y);
		EngineHost.Wait(0.6f);
		Assert.Equal(14, kgo.gameSpeedMin);
		Assert.Equal(24, kgo.gameSpeedMax);
		EngineHost.Wait(1.1f);
		// Once it has entered, the body sits 270 left of the view at y 100, and the view is back
		// at y 0.
		Assert.Equal(0, OT.view.position.y);
		Assert.Equal(new Vector2(OT.view.position.x - 270, 100), body.position);

		ABBSprite ennemy = RunScene.Place<ABBSprite>(body.position.x);
		// A contact with the spider kills the enemy, and Kill on the spider itself leaves it
		// alive.
		RunScene.Touch(spider, ennemy, true);
		spider.Kill();
		EngineHost.Step();
		Assert.False(ennemy);
		Assert.True(spider);

		OTAnimatingSprite eye = Live("FX_ArachnidEye(Clone)").GetComponent<OTAnimatingSprite>();
		// A cocoon placed at the spider's x switches the eye to eye_attack for about half a
		// second.
		RunScene.Place<Cocoon>(body.position.x, 0, 0);
		EngineHost.Step();
		Assert.Equal("eye_attack", eye.animationFrameset);
		EngineHost.Wait(0.6f);
		Assert.Equal("eye_normal", eye.animationFrameset);

		// The spider's sprite stops colliding once the view has gone about 5000 units. The speeds
		// are back to 10 and 20 and the eye is sad. 1.1 s later the spider is gone and her
		// frameset is confiant, and the eye and leg effects go a step after.
		Assert.True(EngineHost.WaitUntil(() => !body.collidable, 10));
		Assert.InRange(OT.view.position.x, 5000, 5200);
		Assert.Equal(10, kgo.gameSpeedMin);
		Assert.Equal(20, kgo.gameSpeedMax);
		Assert.Equal("eye_sad", eye.animationFrameset);
		EngineHost.Wait(1.1f);
		Assert.False(spider);
		Assert.Equal("confiant", kgo.selrorixSprite.sprite.animationFrameset);
		EngineHost.Step();
		Assert.Null(Live("FX_ArachnidEye(Clone)"));
		Assert.Null(Live("FX_ArachnidLeg(Clone)"));
	}

	[Fact]
	public void HudFollowsFlowersMedalsAndTheWayToTheFinish()
	{
		// A medal saved on 1_2 before the run shows full at half alpha, while one collected during
		// the run shows full and opaque.
		LevelsMgr.GetLevelById("1_2").SetMedal(1);
		SelrorixGlobal kgo = RunScene.Build();

		// Setting Flowers updates the HUD label at once, dot-grouped.
		kgo.Flowers = 1234;
		UIFlowers flowers = UIFlowers.Flowers;
		Assert.Equal("1.234", flowers.flowers.text);
		EngineHost.Wait(0.5f);
		// Absorb restarts the bump tween from factor 0.
		flowers.Absorb();
		Assert.True(flowers.bump.enabled);
		Assert.Equal(0, flowers.bump.tweenFactor);

		UIMedal medals = UIMedal.Medal;
		Assert.Equal(new[] { "medal_full", "medal_empty", "medal_empty" }, new[] { medals.medal1, medals.medal2, medals.medal3 }.Select(m => m.spriteName));
		Assert.Equal(0.5f, medals.medal1.alpha);
		kgo.CollectMedal(2);
		Assert.Equal("medal_full", medals.medal2.spriteName);
		Assert.Equal(1, medals.medal2.alpha);

		UIMiniMap map = UIMiniMap.Minimap;
		EngineHost.Wait(1);
		// The face's x is the bar's x plus 295 times the share of the way to the finish. A share
		// of 0.4 puts it 118 to the right.
		float percent = OT.view.camera.transform.localPosition.x / Finish.finishLine.transform.position.x;
		Assert.InRange(percent, 0.3f, 0.5f);
		Assert.Equal(map._spLineBar.transform.localPosition.x + 295 * percent, map._spFace.transform.localPosition.x, 0);
	}

	[Fact]
	public void HudShowsTheBoostTimerAndTheCutScenePanelsComeAndGo()
	{
		SelrorixGlobal kgo = RunScene.Build("3_2");
		BoostableObject pickup = RunScene.Pickup("BoostLove");
		EngineHost.Step();
		RunScene.Collect(kgo, pickup);
		UIBoostCutScene panel = UIBoostCutScene.LoveCutScene;
		TweenPosition top = panel.topEnter;
		// The love cut scene is open by 0.35 s with its top near 35. It is closing by 1.35 s,
		// slides up, and is destroyed by 1.75 s.
		EngineHost.Wait(0.35f);
		Assert.Equal(EWindowState.opened, panel.state);
		Assert.InRange(top.transform.localPosition.y, 30, 40);
		EngineHost.Wait(1);
		Assert.Equal(EWindowState.closing, panel.state);
		EngineHost.Wait(0.2f);
		Assert.InRange(top.transform.localPosition.y, 100, 499);
		EngineHost.Wait(0.2f);
		Assert.False(panel);

		// The timer then shows the love icon and a bar equal to TimeLeft / Duration, 0.6–0.8 two
		// seconds on, and closes once the boost ends.
		UIBoostTimer timer = UIBoostTimer.BoostTimer;
		Assert.Equal(EWindowState.opened, timer.state);
		Assert.Equal("power_love_0", timer.icon.spriteName);
		EngineHost.Wait(2);
		Boost love = Boost.CurrentBoost;
		Assert.Equal(love.TimeLeft / love.Duration, timer.timeBar.sliderValue);
		Assert.InRange(timer.timeBar.sliderValue, 0.6f, 0.8f);
		Assert.True(EngineHost.WaitUntil(() => timer.state == EWindowState.closed, 10));

		// A dash opens the broom cut scene and, 1.7 s later, puts the broom icon on the timer.
		pickup = RunScene.Pickup("BoostDash");
		EngineHost.Step();
		RunScene.Collect(kgo, pickup);
		Assert.Equal(EWindowState.opening, UIBoostCutScene.BroomCutScene.state);
		EngineHost.Wait(1.7f);
		Assert.Equal("power_broom_0", timer.icon.spriteName);
	}

	[Fact]
	public void ABoostOfTheRunningKindRefillsItAnotherKindReplacesItAndNoneStartsOnceTheRunIsOver()
	{
		SelrorixGlobal kgo = RunScene.Build();
		BoostableObject first = RunScene.Pickup("BoostLove");
		BoostableObject second = RunScene.Pickup("BoostLove");
		BoostableObject dash = RunScene.Pickup("BoostDash");
		BoostableObject late = RunScene.Pickup("BoostLove");
		EngineHost.Step();
		RunScene.Collect(kgo, first);
		BoostLove love = (BoostLove)Boost.CurrentBoost;
		Assert.True(EngineHost.WaitUntil(() => kgo.selrorixSprite.state == State.Loving, 3));
		EngineHost.Wait(1);
		Assert.True(love.TimeLeft < love.Duration);

		// The second love pickup refills the current boost to nearly its full duration. Its own
		// BoostLove is gone, leaving the current one and the one tied to the still uncollected
		// late pickup.
		RunScene.Collect(kgo, second);
		EngineHost.Step(2);
		Assert.Same(love, Boost.CurrentBoost);
		Assert.True(love.TimeLeft > love.Duration - 0.1f);
		Assert.False(second);
		Assert.Equal(2, Object.FindObjectsOfType<BoostLove>().Length);

		// A dash replaces the love boost: the boost and its aura are destroyed, and she is
		// Running.
		RunScene.Collect(kgo, dash);
		EngineHost.Step();
		Assert.IsType<BoostDash>(Boost.CurrentBoost);
		Assert.False(love);
		Assert.Null(Live("BoostLoveSprite(Clone)"));
		Assert.Equal(State.Running, kgo.selrorixSprite.state);

		// After Victory a collected pickup is removed but starts nothing. The dash stays current
		// and she stays in Victory.
		kgo.Victory();
		RunScene.Collect(kgo, late);
		EngineHost.Step();
		Assert.IsType<BoostDash>(Boost.CurrentBoost);
		Assert.Equal(State.Victory, kgo.selrorixSprite.state);
		Assert.False(late);
	}

	[Fact]
	public void TheRunEndsWhenADamagingObjectHitsHerUnguarded()
	{
		SelrorixGlobal kgo = RunScene.Build();
		AKSprite heroine = kgo.selrorixSprite;
		int ends = 0;
		SelrorixGlobal.VoidDelegate onEnd = () => ends++;
		SelrorixGlobal.EventGameEnd += onEnd;
		try
		{
			// Of the three objects at x 300, one deals no damage, one does not collide, and the
			// third is a damaging rock.
			ABBSprite flower = RunScene.Place<ABBSprite>(300, 0, 0);
			ABBSprite ghost = RunScene.Place<ABBSprite>(300);
			ghost.sprite.collidable = false;
			ABBSprite rock = RunScene.Place<ABBSprite>(300);
			RunScene.Touch(heroine, flower);
			RunScene.Touch(heroine, ghost);
			// For the one-second guard her sprite is faded and the rock hit is ignored. Afterwards
			// alpha is back to 1, and the same rock kills her.
			heroine.SetInvicible(1, true);
			RunScene.Touch(heroine, rock);
			EngineHost.Step();
			Assert.True(heroine.sprite.alpha < 1);
			Assert.False(heroine.isDead());
			EngineHost.Wait(1);
			Assert.Equal(1, heroine.sprite.alpha);
			RunScene.Touch(heroine, rock);
			Assert.True(heroine.isDead());
			Assert.True(kgo.IsGameOver());
			Assert.Same(rock, kgo.LastHitObstacle);
			// After death the view stops scrolling, and EventGameEnd has fired once.
			float x = OT.view.position.x;
			EngineHost.Step();
			Assert.Equal(x, OT.view.position.x);
			Assert.Equal(1, ends);
		}
		finally
		{
			SelrorixGlobal.EventGameEnd -= onEnd;
		}
	}

	static Vector2[] Placed(string name)
	{
		// Instances carry Unity's (Clone) suffix, so only placed copies of that prefab match.
		return Object.FindObjectsOfType<ABBSprite>().Where(a => a.name == name + "(Clone)").Select(a => a.sprite.position).ToArray();
	}

	[Fact]
	public void LevelsOfTwoWorldsBuildTheirOwnPatternsAndEndAtTheirOwnFinishLines()
	{
		RunScene.Build("1_1");
		// Patterns w1_1 then w1_2, 30 columns of 64 pixels each.
		Assert.Equal(new[] { new Vector2(12 * 64, 64), new Vector2(22 * 64, -64), new Vector2(40 * 64, 0), new Vector2(54 * 64, 64) }, Placed("LD_CrabWalk_FromRight"));
		Assert.Equal(16, LevelLoader.totalFlowers);
		OTSprite palm = Object.FindObjectsOfType<OTSprite>().Last(d => d.name == "w1_palm");
		// This palm belongs to w1_2: the pattern's 1920 offset plus 1280, flipped horizontally and
		// scaled 1.5.
		Assert.Equal(new Vector2(30 * 64 + 1280, -192), palm.position);
		Assert.True(palm.flipHorizontal && !palm.flipVertical && palm.transform.localScale == new Vector3(1.5f, 1.5f, 1));
		// Two 30-column patterns end at column 60.
		Assert.Equal(60 * 64, Finish.finishLine.transform.position.x);

		RunScene.Build("2_2");
		// w2_2 (40 columns) then w2_1.
		Assert.Empty(Placed("LD_CrabWalk_FromRight"));
		// The hedgehogs are at column 26 of w2_2 and at column 14 of w2_1, which starts after 40
		// columns.
		Assert.Equal(new[] { new Vector2(26 * 64, -64), new Vector2(54 * 64, 64) }, Placed("LD_HegdehogWalk_FromRight"));
		// 72 columns in all, so w2_1 spans 32.
		Assert.Equal(72 * 64, Finish.finishLine.transform.position.x);
	}

	[Fact]
	public void ARunThatCollectsThreeOfTheLevelsFlowersShowsThemOnTheHudAndTheResultScreenCountsThemOutOfTheLevels()
	{
		SelrorixGlobal kgo = RunScene.Build();
		// With the finish line on again, the run ends by itself and opens the result sequence.
		Finish.finishLine.enabled = true;
		int total = LevelLoader.totalFlowers;
		// ToArray copies the first three flowers before collecting them. Each collect takes a
		// flower out of levelFlowers and the scene.
		foreach (GameObject flower in LevelLoader.levelFlowers.Take(3).ToArray())
			RunScene.Collect(kgo, flower.GetComponent<Flower>());
		EngineHost.Step();
		Assert.Equal("3", UIFlowers.Flowers.flowers.text);
		Assert.Equal(total - 3, LevelLoader.levelFlowers.Count);
		Assert.Equal(total - 3, Object.FindObjectsOfType<Flower>().Length);

		Assert.True(EngineHost.WaitUntil(() => kgo.resultSequence.activeSelf, 10));
		EngineHost.Wait(0.5f);
		EngineHost.Press("ResultScreenStoryPanel", "OnPress", true);
		EngineHost.Wait(1.5f);
		UIResultScreenStory screen = UIResultScreenStory.ResultScreenStory;
		Assert.Equal("3", screen.flowersTotal.text);
		// The percent is the share of the level's total, rounded. With 16 flowers, 300 / 16 =
		// 18.75 would give 19 %.
		Assert.Equal(Mathf.RoundToInt(300f / total) + " %", screen.flowers.text);
	}

	[Fact]
	public void TheRunIsWonWhenSheReachesTheFinishLine()
	{
		SelrorixGlobal kgo = RunScene.Build();
		GameObject finish = EngineHost.NewObject("Finish");
		// A finish 1000 units ahead sets the objective to its x divided by 100, truncated. She
		// reaches it between 0.9 and 1.1 s.
		finish.transform.position = new Vector3(kgo.selrorixSprite.transform.position.x + 1000, 0, 0);
		finish.AddComponent<Finish>();
		EngineHost.Activate(finish);
		// An inactive result sequence of its own shows that it switches on only after resultDelay.
		kgo.resultSequence = EngineHost.NewObject("ResultSequence", kgo.gameObject);
		kgo.resultSequence.SetActive(false);
		kgo.resultSequence.AddComponent<UIResultSequence>().uiCamera = Camera.main;
		EngineHost.Activate(kgo.resultSequence);
		Assert.Equal((int)(finish.transform.position.x / 100), kgo.Objectif);
		EngineHost.Wait(0.9f);
		Assert.False(kgo.IsGameOver());
		EngineHost.Wait(0.2f);
		Assert.True(kgo.victory);
		Assert.True(kgo.IsGameOver());
		Assert.Equal(State.Victory, kgo.selrorixSprite.state);
		Assert.True(LevelsMgr.activeLevel.Completed);
		Assert.False(kgo.resultSequence.activeSelf);
		EngineHost.Wait(kgo.resultDelay);
		Assert.True(kgo.resultSequence.activeSelf);
		Assert.Same(kgo.resultSequence.GetComponent<UIResultSequence>(), UIResultSequence.resultSequence);
		EngineHost.Wait(0.5f);
		Assert.NotEqual(EWindowState.closed, UIResultScreenStory.ResultScreenStory.state);
	}

	[Fact]
	public void KillsDashKillsEvadesMountKillsAndLoveKillsMoveTheirMissionsAndAchievements()
	{
		AchievementsMgr.LoadAchievements();
		MissionsMgr.GetActiveMissions();
		Mission[] missions = EngineHost.Find("MissionsMgr").GetComponents<Mission>();
		foreach (Mission m in missions) m.enabled = true;
		SelrorixGlobal kgo = RunScene.Build();
		AKSprite heroine = kgo.selrorixSprite;

		// In order: a direct kill, a dash kill, an enemy left out of view, a kill while riding,
		// and a love kill of a plant. m1 and A_kill count the four kills.
		RunScene.Place<ABBSprite>(500).Kill();
		heroine.state = State.Dashing;
		RunScene.Touch(heroine, RunScene.Place<ABBSprite>(500));
		heroine.state = State.Running;
		ABBSprite evaded = RunScene.Place<ABBSprite>(500);
		EngineHost.Step();
		evaded.sprite.onOutOfView(evaded.sprite);

		BoostableObject pickup = RunScene.Pickup("BoostMount");
		EngineHost.Step();
		RunScene.Collect(kgo, pickup);
		EngineHost.Wait(3.1f);
		RunScene.Touch(Live("Mount(Clone)").transform, heroine);
		RunScene.Touch(heroine, RunScene.Place<ABBSprite>(500));

		pickup = RunScene.Pickup("BoostLove");
		EngineHost.Step();
		RunScene.Collect(kgo, pickup);
		Assert.True(EngineHost.WaitUntil(() => heroine.state == State.Loving, 3));
		RunScene.Touch(Live("BoostLoveSprite(Clone)").transform, RunScene.Place<CarnivorPlant>(500), true);

		Dictionary<string, int> progress = missions.ToDictionary(m => m.id, m => m.Progress);
		Assert.Equal(4, progress["m1"]);
		Assert.Equal(1, progress["m2"]);
		Assert.Equal(1, progress["m4"]);
		Assert.Equal(1, progress["m5"]);
		Assert.Equal(1, progress["m7"]);
		Assert.Equal(1, progress["m11"]);
		Assert.Equal(4, AchievementsMgr.GetAchievementByID("A_kill").GetConditions()[0].Progress);
		Assert.Equal(1, AchievementsMgr.GetAchievementByID("A_vampire").GetConditions()[0].Progress);
	}

	[Fact]
	public void ADashPickupInW3RidesTheBroomForTheUpgradedDurationKillingTheRockInHerWay()
	{
		Mission m4 = Active("m4")[0];
		// Upgrade bonuses are read alike where the decimal separator is a comma.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		UpgradesMgr.LoadUpgrades();
		UpgradesMgr.UpgradeItem(EUpgrades.boostDash);
		SelrorixGlobal kgo = RunScene.Build("3_2");
		CultureInfo.CurrentCulture = culture;
		AKSprite heroine = kgo.selrorixSprite;
		// This single pickup starts the dash, and the de-DE culture was restored right after the
		// scene was built.
		RunScene.Collect(kgo, Object.FindObjectsOfType<BoostableObject>().Single());
		Boost dash = Boost.CurrentBoost;
		// The 6.25 s start after the 1.7 s cut scene, 1.7 + 6.25 = 7.95. She is still dashing at
		// 7.7 s and running by 8.0 s.
		Assert.Equal(6.25f, dash.Duration);
		EngineHost.Wait(1.7f);
		Assert.Equal(State.Dashing, heroine.state);
		Assert.Equal("broom", heroine.sprite.animationFrameset);

		ABBSprite rock = Live("LD_Rock(Clone)").GetComponent<ABBSprite>();
		// On the broom the rock is destroyed on contact, she survives, and m4 counts it.
		RunScene.Touch(heroine, rock);
		EngineHost.Step();
		Assert.False(rock);
		Assert.False(heroine.isDead());
		Assert.Equal(1, m4.Progress);

		EngineHost.Wait(6);
		Assert.Equal(State.Dashing, heroine.state);
		EngineHost.Wait(0.3f);
		Assert.Equal(State.Running, heroine.state);
		Assert.Equal("confiant", heroine.sprite.animationFrameset);
		Assert.Null(Boost.CurrentBoost);
	}

	[Fact]
	public void AMagnetPickupDrawsTheFlowersWithinItsReachToHerCollectTrigger()
	{
		SelrorixGlobal kgo = RunScene.Build();
		Transform heroine = kgo.selrorixSprite.transform;
		// After the 1.7 s cut, the test waits until more than one flower is within 400 units. 0.5
		// s later those flowers sit at her position, and collecting them counts each.
		RunScene.Collect(kgo, Object.FindObjectsOfType<BoostableObject>().Single());
		EngineHost.Wait(1.7f);
		List<GameObject> near = null;
		// near is assigned inside the predicate, so it keeps the list from the last check.
		Assert.True(EngineHost.WaitUntil(() => (near = LevelLoader.levelFlowers.Where(f => Vector3.Distance(f.transform.position, heroine.position) <= 400).ToList()).Count > 1, 2));
		EngineHost.Wait(0.5f);
		Assert.All(near, f => Assert.Equal(heroine.position, f.transform.position));
		foreach (GameObject flower in near) RunScene.Collect(kgo, flower.GetComponent<Flower>());
		Assert.Equal(near.Count, kgo.Flowers);
	}

	[Fact]
	public void RunningTenSecondsLeavesFootprintsThatCompleteTheFootprintMission()
	{
		Mission m3 = MissionsMgr.GetActiveMissions().Single(m => m.id == "m3");
		RunScene.Build();
		EngineHost.Wait(1);
		// m3 reads 2–4 after one second of running and is complete after ten.
		Assert.InRange(m3.Progress, 2, 4);
		EngineHost.Wait(9);
		Assert.True(m3.Completed);
	}

	[Fact]
	public void TouchingARootMasterSetsItsRootsOffOnce()
	{
		Mission m8 = Active("m8")[0];
		SelrorixGlobal kgo = RunScene.Build("2_2");
		RootMaster root = Live("LD_RootMaster(Clone)").GetComponent<RootMaster>();
		Assert.False(root.roots.activeSelf);
		RunScene.Collect(kgo, root);
		// The second touch does nothing more: the roots are on and m8 counts 1.
		RunScene.Collect(kgo, root);
		Assert.True(root.roots.activeSelf);
		Assert.Equal(1, m8.Progress);
	}

	[Fact]
	public void ThePetTakenAtTheStartRunsBesideHerATapOnItHealsHerOfAHitAndTheFreeOneJoinsWithoutStock()
	{
		Mission m6 = Active("m6")[0];
		LevelsMgr.GetLevelById("1_5").Completed = true;
		SelrorixGlobal kgo = RunScene.Build();
		AKSprite heroine = kgo.selrorixSprite;
		PetItem heart = (PetItem)ItemsMgr.GetItemById("pet_heart");
		UIPets pets = UIPets.Pets;
		// The free promo heart joins and leaves the quantity at 1. Choosing it again from stock
		// uses that one, dropping the quantity to 0, and a second pet joins.
		pets.Open("pet_heart");
		EngineHost.Wait(0.5f);
		pets.viewsParent.GetComponentsInChildren<UIPetView>()[0].gameObject.SendMessage("OnPress", false);
		EngineHost.Wait(3.5f);
		Assert.Equal(1, heart.Quantity);
		Assert.NotNull(Live("pet_heart(Clone)"));
		pets.Open(null);
		EngineHost.Wait(0.5f);
		pets.viewsParent.GetComponentsInChildren<UIPetView>()[0].gameObject.SendMessage("OnPress", false);
		Assert.Equal(0, heart.Quantity);
		PetSprite[] joined = Object.FindObjectsOfType<PetSprite>();
		Assert.Equal(2, joined.Length);
		EngineHost.Wait(1);
		// After a second the joined pet holds its offset from her.
		Assert.Equal(heroine.sprite.position + joined[1].offset, joined[1].sprite.position);

		// A tap arms the heal and moves m6. The next hit does not kill her, and the pet shows
		// regen. A second tap during regen counts nothing and arms nothing, so the next hit kills
		// her.
		joined[1].sprite.SendMessage("OnClick");
		Assert.Equal(1, m6.Progress);
		RunScene.Touch(heroine, RunScene.Place<ABBSprite>(heroine.sprite.position.x + 50));
		Assert.False(heroine.isDead());
		Assert.Equal("regen", joined[1].sprite.animationFrameset);
		joined[1].sprite.SendMessage("OnClick");
		Assert.Equal(1, m6.Progress);
		RunScene.Touch(heroine, RunScene.Place<ABBSprite>(heroine.sprite.position.x + 50));
		Assert.True(heroine.isDead());
	}

	[Fact]
	public void TheScreamPetScaresThePlantAheadAndAJumpOverABitingPlantFreaksIt()
	{
		Mission[] plants = Active("m9", "m10");
		SelrorixGlobal kgo = RunScene.Build("3_2");
		AKSprite heroine = kgo.selrorixSprite;
		((PetItem)ItemsMgr.GetItemById("pet_scream")).UseForFree();
		CarnivorPlant[] level = Object.FindObjectsOfType<CarnivorPlant>().OrderBy(p => p.transform.position.x).ToArray();
		CarnivorPlant ahead = level[0], far = level[1];
		Assert.True(EngineHost.WaitUntil(() => ahead.transform.position.x - heroine.transform.position.x < 300, 5));
		// With the nearest plant under 300 ahead, tapping the scream pet makes that plant stop
		// colliding, leaves the farther one alone and moves m9.
		EngineHost.Press("pet_scream(Clone)", "OnClick");
		Assert.False(ahead.sprite.collidable);
		Assert.True(far.sprite.collidable);
		Assert.Equal(1, plants[0].Progress);

		// The tap makes her jump. Touching the far plant mid-jump does not kill her and moves m10,
		// and she lands within 0.6 s.
		EngineHost.Tap();
		EngineHost.Step(2);
		Assert.Equal(State.Jumping, heroine.state);
		RunScene.Touch(heroine, far);
		Assert.False(heroine.isDead());
		Assert.Equal(1, plants[1].Progress);
		EngineHost.Wait(0.6f);
		Assert.Equal(State.Running, heroine.state);
	}
}
