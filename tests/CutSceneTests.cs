/*
 * Checks each level's start scene by building the level through CutSceneLevel.Build, stepping or
 * waiting the engine host, and inspecting the scene's sprites, music and windows. Most tests end
 * by letting the scene run until the game is no longer paused, then checking that the heroine and
 * the view sit at the scene's end positions. The constructor deletes all saved data first, and
 * Live finds the spawned copies that are currently active. Tests that listen to the static
 * EventEnnemyKilled remove their handler in a finally block, so later tests do not feed this
 * test's list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CutSceneTests : HostTest
{
	public CutSceneTests()
	{
		// Each test starts with no saved progress left over from earlier tests.
		SaveGame.DeleteAll();
	}

	static GameObject[] Live(string name)
	{
		// The bare g uses Unity's bool conversion, which is false for destroyed objects; the
		// "(Clone)" suffix is the name Unity gives to instantiated copies, so only spawned, active
		// objects match.
		return EngineHost.Objects.Where(g => g && g.activeInHierarchy && g.name == name + "(Clone)").ToArray();
	}

	[Fact]
	public void IntroScrollsTheViewAndTheHeroineAlongTheirCurves()
	{
		CutSceneIntro intro = CutSceneLevel.Build<CutSceneIntro>("1_1");
		// The run is paused while the scene plays, and the world's intro music is on.
		Assert.True(CutSceneLevel.Kgo.isGamePause());
		Assert.Equal("w1_intro", MusicMgr.Instance.music);
		EngineHost.Wait(0.4f);
		// The heroine travels 400 units starting from x = -100, so t is her share of the way; for
		// example, x = 60 gives t = 0.4, and the view's x must then equal 400 times the curve at
		// 0.4, to two decimals.
		float t = (intro.selrorixSprite.position.x + 100) / 400;
		Assert.InRange(t, 0.3f, 0.5f);
		Assert.Equal(400 * intro.scrollingCurve.Evaluate(t), intro.view.position.x, 2);

		Assert.True(CutSceneLevel.PlayToEnd());
		Assert.True(CutSceneLevel.AtEnd(intro));
		Assert.True(intro.selrorix.enabled);
	}

	[Fact]
	public void SpiderBossHowlsWithTheCameraShakingAndThrowsThreeCocoons()
	{
		CutSceneBossSpider spider = CutSceneLevel.Build<CutSceneBossSpider>("3_boss");
		EngineHost.Wait(0.5f);
		// By half a second the heroine stands still with the parano1 frames while the view is
		// shaken off zero.
		Assert.Equal(spider.selrorixStand, spider.selrorixSprite.position);
		Assert.Equal("parano1", spider.selrorixSprite.animationFrameset);
		Assert.NotEqual(Vector2.zero, spider.view.position);

		EngineHost.Wait(0.5f);
		Cocoon[] cocoons = Object.FindObjectsOfType<Cocoon>();
		Assert.Equal(3, cocoons.Length);
		// Three cocoons exist, one of them at (-256, 64), and over the next 0.4 s each one's x
		// must grow, compared in the order FindObjectsOfType returns them.
		Assert.Contains(cocoons, c => c.sprite.position == new Vector2(-256, 64));
		float[] x = cocoons.Select(c => c.sprite.position.x).ToArray();
		EngineHost.Wait(0.4f);
		Assert.True(cocoons.Select(c => c.sprite.position.x).Zip(x, (now, before) => now > before).All(b => b));

		Assert.True(CutSceneLevel.PlayToEnd());
		Assert.Empty(Object.FindObjectsOfType<Cocoon>());
		// After the scene no cocoon is left, and the run's frameset has become panick.
		Assert.Equal("panick", AKSprite.runFrameset);
		Assert.True(CutSceneLevel.AtEnd(spider));
	}

	[Fact]
	public void CaterpillarsCrawlWithTheirBodiesUntilOneHitsARock()
	{
		CutSceneCaterpillar scene = CutSceneLevel.Build<CutSceneCaterpillar>("2_1");
		EngineHost.Wait(1);
		// The head is the caterpillar with a positive bodyPartOffset, and a body part sits 60
		// units to its right.
		Caterpillar head = Object.FindObjectsOfType<Caterpillar>().Single(c => c.bodyPartOffset > 0);
		Assert.InRange(head.sprite.position.x, 0, 767);
		CaterpillarBody[] body = Object.FindObjectsOfType<CaterpillarBody>();
		Assert.Equal(5, body.Length);
		Assert.Contains(body, b => b.head == head && b.sprite.position == head.sprite.position + new Vector2(60, 0));
		Assert.Equal("confiant_menu", scene.selrorixSprite.animationFrameset);

		// Touching the head to the first live rock makes the heroine look up within two frames;
		// after the scene the caterpillars are gone and three rocks remain.
		RunScene.Touch(head, Live("LD_RockValentine")[0].GetComponent<ABBSprite>());
		EngineHost.Step(2);
		Assert.Equal("lookup", scene.selrorixSprite.animationFrameset);
		Assert.True(CutSceneLevel.PlayToEnd());
		Assert.Empty(Object.FindObjectsOfType<Caterpillar>());
		Assert.Empty(Object.FindObjectsOfType<CaterpillarBody>());
		Assert.Equal(3, Live("LD_RockValentine").Length);
		Assert.True(CutSceneLevel.AtEnd(scene));
	}

	[Fact]
	public void ABroomCollectedAsTheRunStartsIsBackOnceTheStartSceneIsOverWhileSheStillDashes()
	{
		CutSceneCuttleFish scene = CutSceneLevel.Build<CutSceneCuttleFish>("3_1");
		EngineHost.Step();
		// A broom collected while the scene plays must leave her dashing with the broom frames one
		// frame after the run resumes.
		RunScene.Collect(CutSceneLevel.Kgo, Object.FindObjectOfType<BoostableObject>());
		Assert.True(CutSceneLevel.PlayToEnd());
		EngineHost.Step();
		Assert.Equal(State.Dashing, scene.selrorix.state);
		Assert.Equal("broom", scene.selrorixSprite.animationFrameset);
	}

	[Fact]
	public void CuttleFishDropsInkAsItDriftsAndTheHeroineJumpsAside()
	{
		CutSceneCuttleFish scene = CutSceneLevel.Build<CutSceneCuttleFish>("3_1");
		// After 2.6 s three small inks lie between x 200 and 600, drawn at depth 2.
		EngineHost.Wait(2.6f);
		GameObject[] ink = Live("LD_InkSmall");
		Assert.Equal(3, ink.Length);
		Assert.All(ink, i => Assert.InRange(i.transform.position.x, 200, 600));
		Assert.Equal(2, ink[0].transform.position.z);

		Assert.True(CutSceneLevel.PlayToEnd());
		Assert.Empty(Live("LD_CuttleFish_FromRight"));
		Assert.Empty(Live("FX_CuttleFish_Ink"));
		Assert.True(CutSceneLevel.AtEnd(scene));
	}

	[Fact]
	public void DodosRunAtEachOtherAndAreKilledWhenTheyCollide()
	{
		CutSceneDodo scene = CutSceneLevel.Build<CutSceneDodo>("1_3");
		List<ABBSprite> killed = new List<ABBSprite>();
		// EventEnnemyKilled is static, so the handler is removed in finally to keep it out of
		// later tests.
		SelrorixGlobal.ABBSpriteDelegate onKill = killed.Add;
		SelrorixGlobal.EventEnnemyKilled += onKill;
		try
		{
			EngineHost.Wait(1);
			// The two dodos run toward each other: the one moving up starts below the middle and
			// the one moving down starts above it.
			Dodo up = Object.FindObjectsOfType<Dodo>().Single(d => d.runningSpeedY < 0);
			Dodo down = Object.FindObjectsOfType<Dodo>().Single(d => d.runningSpeedY > 0);
			Assert.InRange(up.sprite.position.y, 1, 255);
			Assert.InRange(down.sprite.position.y, -255, -1);
			Assert.Equal(scene.selrorixStand, scene.selrorixSprite.position);

			// A single collision must kill both, up first, and the step that follows lets their
			// removal take effect before the checks.
			Program.Collide("LD_Dodo_FromDown", "Selrorix");
			Assert.Equal(new ABBSprite[] { up, down }, killed);
			EngineHost.Step();
			Assert.False(up);
			Assert.False(down);
			Assert.True(CutSceneLevel.PlayToEnd());
			Assert.True(CutSceneLevel.AtEnd(scene));
		}
		finally
		{
			SelrorixGlobal.EventEnnemyKilled -= onKill;
		}
	}

	[Fact]
	public void MountHowlsChargesThroughTheRockAndTheHeroineRidesOff()
	{
		CutSceneMount scene = CutSceneLevel.Build<CutSceneMount>("1_7");
		EngineHost.Wait(0.5f);
		// The mount brings its own music, and after the scene the world's loop music returns.
		Assert.Equal("boostCutsceneMount", MusicMgr.Instance.music);
		Mount mount = Object.FindObjectOfType<Mount>();
		ABBSprite rock = Live("LD_Rock")[0].GetComponent<ABBSprite>();
		// The rock starts at (320, 0); touching the mount to it removes the rock one frame later.
		Assert.Equal(new Vector2(320, 0), rock.sprite.position);

		EngineHost.Wait(1);
		Assert.InRange(mount.sprite.position.x, 0, 699);
		Assert.Equal("mount_cut", scene.selrorixSprite.animationFrameset);
		RunScene.Touch(mount, rock);
		EngineHost.Step();
		Assert.False(rock);

		Assert.True(CutSceneLevel.PlayToEnd());
		// The mount loses its animating sprite before it is destroyed.
		Assert.Null(mount.GetComponent<OTAnimatingSprite>());
		Assert.False(mount);
		Assert.Equal("w1_loop", MusicMgr.Instance.music);
		Assert.True(CutSceneLevel.AtEnd(scene));
	}

	[Fact]
	public void ParrotCarriesItsBombToTheDropPointAndDropsIt()
	{
		CutSceneParrot scene = CutSceneLevel.Build<CutSceneParrot>("1_9");
		EngineHost.Wait(0.6f);
		OTAnimatingSprite bomb = Live("LD_FallingBomb_1")[0].GetComponent<OTAnimatingSprite>();
		// While the parrot flies, the bomb and the target marker both sit at the parrot's
		// position; after the drop the marker is gone and the bomb lies within 25 units of the
		// drop point.
		Assert.Equal(Live("FX_Parrot")[0].GetComponent<OTSprite>().position, bomb.position);
		Assert.Equal(bomb.position, Live("FX_ParrotTarget")[0].GetComponent<OTSprite>().position);
		Assert.Equal("bomb_fly", bomb.animationFrameset);

		EngineHost.Wait(0.7f);
		Assert.Empty(Live("FX_ParrotTarget"));
		Assert.Equal("bomb_drop", bomb.animationFrameset);
		Assert.True((bomb.position - scene.parrot1BombPosition).magnitude < 25);
		Assert.True(CutSceneLevel.PlayToEnd());
		Assert.Equal("bomb_hit", bomb.animationFrameset);
		Assert.Empty(Live("FX_Parrot"));
		Assert.True(CutSceneLevel.AtEnd(scene));
	}

	[Fact]
	public void SelrorixketteSeducesTheHeroineThenTheViewScrollsOn()
	{
		CutSceneSelrorixkette scene = CutSceneLevel.Build<CutSceneSelrorixkette>("2_9");
		Assert.True(SpriteSheetMgr.IsSpriteSheetLoaded("cutscene_kirookette"));
		OTAnimatingSprite tail = Live("tail")[0].GetComponent<OTAnimatingSprite>();
		Assert.False(tail.visible);
		// The tail starts hidden at x = 320 × the camera's aspect (480 at an aspect of 1.5) and
		// shows by half a second.
		Assert.Equal(320 * Camera.main.aspect, tail.position.x);
		EngineHost.Wait(0.5f);
		Assert.True(tail.visible);
		Assert.Equal("seduced", scene.selrorixSprite.animationFrameset);
		Assert.Equal("seduced_tail", tail.animationFrameset);

		Assert.True(CutSceneLevel.PlayToEnd());
		Assert.False(tail);
		Assert.True(CutSceneLevel.AtEnd(scene));
		// After the scene the heroine's shadow is active again.
		Assert.True(scene.selrorix.GetShadow().gameObject.activeSelf);
	}

	[Fact]
	public void TeasingBossShadowSweepsPastWhileTheCameraShakes()
	{
		CutSceneTeasingBoss scene = CutSceneLevel.Build<CutSceneTeasingBoss>("1_12");
		EngineHost.Wait(1.5f);
		OTSprite shadow = Live("Dragon_Shadow")[0].GetComponent<OTSprite>();
		// Half a second into the sweep, the shadow is drawn at half alpha and the view is shaken.
		Assert.Equal(0.5f, shadow.alpha);
		Assert.InRange(shadow.position.x, -799, 799);
		Assert.NotEqual(Vector2.zero, scene.view.position);
		Assert.Equal("parano1", scene.selrorixSprite.animationFrameset);

		Assert.True(CutSceneLevel.PlayToEnd());
		Assert.False(shadow);
		Assert.True(CutSceneLevel.AtEnd(scene));
	}

	[Fact]
	public void TeasingBossShadowSweepOutlastingTheHeroinesReactionEndsWithTheShadowAndItsShake()
	{
		CutSceneTeasingBoss scene = CutSceneLevel.Build<CutSceneTeasingBoss>("1_12");
		// Making the shadow last 3 s has it outlast the heroine's reaction; after the end, a new
		// shake must leave the view's y at 0.
		scene.dragonShadowDuration = 3;
		Assert.True(CutSceneLevel.PlayToEnd());
		Assert.True(CutSceneLevel.AtEnd(scene));
		EngineHost.Step(3);
		Assert.False(Logged("LaunchDragonShadow"));
		ShakeCam.Instance.Shake();
		Assert.Equal(0, scene.view.position.y);
	}

	[Fact]
	public void CutSceneScreenPlaysTheLevelsStartSceneAndAPressSkipsIt()
	{
		CutSceneTeasingBoss scene = CutSceneLevel.Build<CutSceneTeasingBoss>("1_12");
		UICutScene screen = UICutScene.Cutscene;
		EngineHost.Step();
		Assert.Equal(EWindowState.opened, screen.state);
		// On the first frame the screen is open, ready and showing Skip, and the heroine's control
		// is off.
		Assert.True(screen.isCutsceneReady);
		Assert.True(screen.skip.activeSelf);
		Assert.True(CutSceneLevel.Kgo.isGamePause());
		Assert.False(scene.selrorix.enabled);

		// Skip sets immediate, hides the button and puts her straight at selrorixStand, so the
		// scene ends within 1.5 s.
		EngineHost.Press("Skip", "OnClick");
		EngineHost.Step();
		Assert.True(scene.immediate);
		Assert.False(screen.skip.activeSelf);
		Assert.Equal(scene.selrorixStand, scene.selrorixSprite.position);
		Assert.True(CutSceneLevel.PlayToEnd(1.5f));
		Assert.True(CutSceneLevel.AtEnd(scene));
		Assert.True(scene.selrorix.enabled);

		// The run goes on from there.
		EngineHost.Step();
		Assert.Equal(EWindowState.closed, screen.state);
		// One frame later the screen is closed and the view has moved past the end position.
		Assert.True(scene.view.position.x > scene.viewEnd.x);
	}

	[Fact]
	public void RetriedLevelSkipsItsStartSceneOnce()
	{
		// OnRetry is read and reset by the first scene built, so only this run starts immediately,
		// without the Skip button.
		CutScene.OnRetry = true;
		CutSceneTeasingBoss scene = CutSceneLevel.Build<CutSceneTeasingBoss>("1_12");
		EngineHost.Step();
		Assert.True(scene.immediate);
		Assert.False(CutScene.OnRetry);
		Assert.False(UICutScene.Cutscene.skip.activeSelf);
		Assert.True(CutSceneLevel.PlayToEnd(1.5f));
		Assert.True(CutSceneLevel.AtEnd(scene));
	}

	[Fact]
	public void ScreamPetComesAtItsDistanceAndItsScreamHitsTheBirdOnce()
	{
		CutSceneBossPetScream scene = CutSceneLevel.Build<CutSceneBossPetScream>("3_5");
		OTAnimatingSprite pet = scene.GetComponent<OTAnimatingSprite>();
		OTAnimatingSprite bird = scene.BirdBehaviour.GetComponent<OTAnimatingSprite>();
		Assert.False(pet.visible);
		// The pet appears once the run's distance is 3, parented to the view while it plays and
		// unparented when it ends.
		Assert.True(EngineHost.WaitUntil(() => pet.visible, 2));
		Assert.Equal(3, CutSceneLevel.Kgo.Distance);
		Assert.Same(OT.view.transform, scene.transform.parent);

		Assert.True(EngineHost.WaitUntil(() => Live("FXScream").Length > 0, 2));
		OTSprite scream = Live("FXScream")[0].GetComponent<OTSprite>();
		EngineHost.Wait(0.2f);
		// The scream grows and fades. A first touch hits the bird at speed 2; a second touch 0.3 s
		// later must not hit again, so the bird returns to flying at speed 1.
		Assert.True(scream.transform.localScale.x > 1 && scream.alpha < 1);
		RunScene.Touch(scream, scene.BirdBehaviour);
		Assert.Equal("hit", bird.animationFrameset);
		Assert.Equal(2, bird.speed);
		EngineHost.Wait(0.3f);
		RunScene.Touch(scream, scene.BirdBehaviour);
		EngineHost.Wait(0.3f);
		Assert.Equal("fly", bird.animationFrameset);
		Assert.Equal(1, bird.speed);

		Assert.True(EngineHost.WaitUntil(() => !scene.gameObject.activeSelf, 5));
		Assert.Null(scene.transform.parent);
		Assert.Empty(Live("FXScream"));
	}

	[Fact]
	public void TurretPetFiresItsShotsAndTheBirdIsHit()
	{
		CutSceneBossPetTurret scene = CutSceneLevel.Build<CutSceneBossPetTurret>("4_5");
		OTAnimatingSprite bird = scene.BirdBehaviour.GetComponent<OTAnimatingSprite>();
		HashSet<GameObject> shots = new HashSet<GameObject>();
		float hitSpeed = 0;
		// Each frame, the predicate checks every newly seen projectile's spawn position
		// (HashSet.Add is true only the first time a shot is seen) and records the bird's speed
		// while it is hit, until the scene object deactivates.
		Assert.True(EngineHost.WaitUntil(() =>
		{
			foreach (GameObject shot in Live("FX_Projectile"))
				if (shots.Add(shot))
					Assert.Equal(scene.transform.position + scene.projectileOffset, shot.transform.position);
			if (bird.animationFrameset == "hit")
				hitSpeed = bird.speed;
			return !scene.gameObject.activeSelf;
		}, 5));
		// Three shots were fired, all are destroyed, and the bird was hit at speed 3.
		Assert.Equal(3, shots.Count);
		Assert.All(shots, shot => Assert.False(shot));
		Assert.Equal(3, hitSpeed);
		Assert.Equal("fly", bird.animationFrameset);
	}

	[Fact]
	public void HeartPetHealsTheHeroineAndOpensThePetTutorialsWhileThePetIsNotAvailable()
	{
		CutScenePetHeart scene = CutSceneLevel.Build<CutScenePetHeart>("1_5");
		OTAnimatingSprite pet = Live("pet_heart")[0].GetComponent<OTAnimatingSprite>();
		// The pet's own behaviour stays off while the scene moves it.
		Assert.False(pet.GetComponent<PetSprite>().enabled);
		Assert.True(EngineHost.WaitUntil(() => Live("LD_HegdehogWalk_FromRight").Length > 0, 2));
		Assert.True((scene.petActivePosition - pet.position).magnitude < 40);
		ABBSprite hedgehog = Live("LD_HegdehogWalk_FromRight")[0].GetComponent<ABBSprite>();
		EngineHost.Wait(0.5f);
		Assert.InRange(hedgehog.sprite.position.x, 400, 639);
		Assert.Equal("attack", pet.animationFrameset);

		// The hedgehog's hit leaves the heroine hurt but alive while the pet regenerates her.
		Program.Collide("LD_HegdehogWalk_FromRight", "Selrorix");
		EngineHost.Step();
		Assert.Equal("hit2", scene.selrorixSprite.animationFrameset);
		Assert.Equal("regen", pet.animationFrameset);
		Assert.False(scene.selrorix.isDead());

		UITutorial tutorial = UITutorial.Tutorial;
		UIPets pets = UIPets.Pets;
		Assert.True(EngineHost.WaitUntil(() => pets.state == EWindowState.opened, 5));
		Assert.False(pet);
		Assert.False(hedgehog);
		Assert.Equal(TipsMgr.GetTutorial("intro_pet_heart").desc, tutorial.title.text);
		// Past the intro tutorial, the promoted view in the pets window is pet_heart; pressing it
		// leads to the use tutorial, with the run paused and the heroine between x 250 and 300.
		EngineHost.Press("TutorialPanel", "OnNextPressed");
		UIPetView heart = pets.viewsParent.GetComponentsInChildren<UIPetView>().Single(v => v.IsPromo);
		Assert.Equal("pet_heart", heart.Pet.id);
		heart.gameObject.SendMessage("OnPress", false);

		Assert.True(EngineHost.WaitUntil(() => tutorial.state == EWindowState.opened, 10));
		Assert.Equal(TipsMgr.GetTutorial("use_pet_heart").desc, tutorial.title.text);
		Assert.InRange(scene.selrorixSprite.position.x, 250, 300);
		Assert.True(CutSceneLevel.Kgo.isGamePause());
		EngineHost.Press("TutorialPanel", "OnNextPressed");
		Assert.True(CutSceneLevel.PlayToEnd());
		Assert.True(CutSceneLevel.AtEnd(scene));
	}

	[Fact]
	public void ProtectorPetCirclesTheHeroineAndKillsTheCrabAndTheHippo()
	{
		LevelsMgr.GetLevelById("2_5").Completed = true;
		CutScenePetProtector scene = CutSceneLevel.Build<CutScenePetProtector>("2_5");
		OTAnimatingSprite pet = Live("pet_protector")[0].GetComponent<OTAnimatingSprite>();
		Assert.Equal("sleep", pet.animationFrameset);
		Assert.True(EngineHost.WaitUntil(() => pet.animationFrameset == "attack", 3));
		EngineHost.Step(3);
		// Three frames after it wakes, the pet circles at 100 units from where the heroine stands,
		// to two decimals.
		Assert.Equal(100, (pet.position - scene.selrorixStand).magnitude, 2);

		List<ABBSprite> killed = new List<ABBSprite>();
		SelrorixGlobal.ABBSpriteDelegate onKill = killed.Add;
		SelrorixGlobal.EventEnnemyKilled += onKill;
		try
		{
			ABBSprite crab = Live("LD_CrabWalk_FromRight")[0].GetComponent<ABBSprite>();
			ABBSprite hippo = Live("LD_Hyppo_FromUp")[0].GetComponent<ABBSprite>();
			Assert.InRange(crab.sprite.position.x, 0, 511);
			Assert.InRange(hippo.sprite.position.y, 0, 255);
			// Each touch of the pet kills its target, in the order touched.
			RunScene.Touch(pet, crab);
			RunScene.Touch(pet, hippo);
			Assert.Equal(new[] { crab, hippo }, killed);
		}
		finally
		{
			SelrorixGlobal.EventEnnemyKilled -= onKill;
		}

		Assert.True(CutSceneLevel.PlayToEnd());
		Assert.False(pet);
		// After the scene the pet is gone and the pets window stays closed.
		Assert.Equal(EWindowState.closed, UIPets.Pets.state);
		Assert.True(CutSceneLevel.AtEnd(scene));
	}
}
