/*
 * Plays a scripted scene in which the hero walks in and a sleeping pet wakes and moves to
 * petActivePosition. A crab and a hippo then spawn on the grid and walk in, while the pet circles
 * selrorixStand and kills every ABBSprite it collides with. Afterwards the pet slides off to
 * petEndPosition, and the pet and both creatures are destroyed. Awake builds the pet and hooks its
 * collision, and Play runs the phases in order, starting with BeginPetCutscene and running
 * LaunchCrab and LaunchHypo alongside. Timed phases check the inherited immediate flag. If the pet
 * item exists and is not Available, the pets window and two tutorials are opened, and Play waits
 * on their close events around the final camera scroll.
 */
using UnityEngine;
using System.Collections;

public class CutScenePetProtector : CutScene {
	public Vector2 selrorixStand;
	public float movingInDuration;

	public string petId;
	public Vector2 petPosition;
	public Vector2 petActivePosition;
	public Vector2 petEndPosition;
	public float petLeavingDuration = 1.0f;
	public float petMovingAtActivePositionDuration;
	public AnimationCurve petMovingCurve;

	public float durationBeforeRakooMovingIn = 1.0f;
	public float durationWaitBeforeAttacking = 1.0f;
	public float durationWaitBeforeSurprised = 1.0f;
	public float durationPetSleeping = 1.0f;
	public float durationBeforePetMoving = 1.0f;
	public float durationBetweenTwoPetAttacks = 0.8f;
	public float durationBeforePetLeaving = 1.0f;

	public int crabBeginRow;
	public int crabBeginCol;
	public int hypoBeginRow;
	public int hypoBeginCol;

	/// <summary>
	/// Radius of the attack circle in world units around its centre.
	/// </summary>
	public int distance = 100; 
	/// <summary>
	/// Revolutions per second of the attack circle: 0.7 gives one full turn in about 1.43 s.
	/// </summary>
	public float speed = .7f;

	private OTAnimatingSprite petSprite;

	private OTAnimatingSprite crabSprite;
	private ABBSprite crabABB;
	private OTAnimatingSprite hypoSprite;
	private ABBSprite hypoABB;

	private bool waitForPetSelected = false;
	private bool waitForTutorial = false;
	/// <summary>
	/// Starting angle on the circle in radians; 0 starts the pet at centre plus (distance, 0).
	/// </summary>
	public float initAngle = 0f;
	/// <summary>
	/// Length in seconds of the circling attack.
	/// </summary>
	public float attackDuration = 0f;

	public override void Awake () {
		spriteSheetsToLoad = new string[]{"cutscene_boss"};

		GameObject go = Instantiate(Resources.Load("Prefabs/Pet/pet_protector")) as GameObject;
		petSprite = go.GetComponent<OTAnimatingSprite>();
		ProtectorSprite petBehaviour = go.GetComponent<ProtectorSprite>();
		petBehaviour.enabled = false;

		petSprite.position = petPosition;
		petSprite.flipHorizontal = true;
		petSprite.playOnStart = false;
		// Hooked in Awake, so the pet can kill creatures at any moment it touches them, not only
		// during the attack phase.
		petSprite.onCollision = OnPetCollision;

		base.Awake();
	}

	public override IEnumerator Play () {
		SelrorixGlobal.StartWorldMusic();
		yield return StartCoroutine(BeginPetCutscene());

		GameObject crab = Instantiate(Resources.Load(
			"Prefabs/LDPrefabs/C/LD_CrabWalk_FromRight")) as GameObject;
		crabSprite = crab.GetComponent<OTAnimatingSprite>();
		crabABB = crab.GetComponent<ABBSprite>();
		crabABB.enabled = true;
		// Both creatures are placed by grid row and column; SetPositionFromRowCol turns those into
		// sprite positions.
		crabABB._row = crabBeginRow;
		crabABB._col = crabBeginCol;
		crabABB.SetPositionFromRowCol();
		crabSprite.visible = true;

		GameObject hypo = Instantiate(Resources.Load(
			"Prefabs/LDPrefabs/C/LD_Hyppo_FromUp")) as GameObject;
		hypoSprite = hypo.GetComponent<OTAnimatingSprite>();
		hypoABB = hypo.GetComponent<ABBSprite>();
		hypoABB.enabled = true;
		hypoABB._row = hypoBeginRow;
		hypoABB._col = hypoBeginCol;
		hypoABB.SetPositionFromRowCol();
		hypoSprite.visible = true;

		// Started without yield; each loop ends by itself once its sprite is destroyed or
		// immediate is set.
		StartCoroutine(LaunchCrab());
		StartCoroutine(LaunchHypo());

		if(immediate == false) {
			yield return new WaitForSeconds(durationWaitBeforeAttacking);
		}

		petSprite.PlayLoop("attack");
		float timer = 0f;
		// Like every other phase, a skip ends the circle at once; with attackDuration 0 it does not
		// run at all.
		while(timer < attackDuration && immediate == false) {
			// Both ends are selrorixStand, so the circle centre never moves; the lerp always yields
			// selrorixStand.
			UpdatePetPos(Vector2.Lerp(selrorixStand, selrorixStand, timer / attackDuration), timer);
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}		

		// The leaving slide starts from wherever the circle left the pet, so it does not jump back
		// to petActivePosition.
		Vector2 petEndOfAttackPosition = petSprite.position;
		petSprite.PlayLoop("ready");

		if(immediate == false) {
			yield return new WaitForSeconds(durationBeforePetLeaving);
		}

		petSprite.flipHorizontal = true;
		timer = 0.0f;
		while(timer < petLeavingDuration && immediate == false) {
			petSprite.position = Vector2.Lerp(petEndOfAttackPosition, petEndPosition, petMovingCurve.Evaluate(timer / petLeavingDuration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		selrorixSprite.PlayLoop("confiant_menu");
		
		if(petSprite) {
			Destroy(petSprite.gameObject);
		}

		// The unity null check also passes over creatures already destroyed by Kill.
		if(crabSprite) {
			Destroy(crabSprite.gameObject);
		}

		if(hypoSprite) {
			Destroy(hypoSprite.gameObject);
		}

		// The skip button is hidden here, so the pets window, the scroll and the tutorial that
		// follow cannot be skipped.
		UICutScene.Cutscene.skip.gameObject.SetActive(false);


		PetItem item = ItemsMgr.GetItemById(petId) as PetItem;
        // Runs only when the item exists and Available is false; otherwise both the pets window
        // and the later tutorial are skipped.
        if (item != null && !item.Available)
        {
			UITutorial.Tutorial.Open("intro_" + petId);

			waitForPetSelected = true;
			UIPets.Pets.EventClosed += OnPetsClosed;
			UIPets.Pets.Open(petId);
			while(waitForPetSelected) {
				yield return new WaitForEndOfFrame();
			}
		}

		selrorixSprite.PlayLoop("confiant");
		selrorix.GetShadow().gameObject.SetActive(true);

		timer = 0f;
		// This scroll does not check immediate, so it lasts the full duration even after a skip.
		while(timer < duration) {
			view.position = Vector2.Lerp(viewStart, viewEnd, scrollingCurve.Evaluate(timer / duration));
			view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);

			selrorixSprite.position = Vector2.Lerp(selrorixStand, selrorixEnd, selrorixCurve.Evaluate(timer / duration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

        if (item != null && !item.Available)
        {
			waitForTutorial = true;
			UITutorial.Tutorial.EventClosed += OnTutorialClose;
			UITutorial.Tutorial.Open("use_" + petId);
			while(waitForTutorial) {
				yield return new WaitForEndOfFrame();
			}
		}

		// Snaps camera and hero to their exact end values, since the scroll loop exits before the
		// curve reaches 1.
		view.position = viewEnd;
		view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);
		selrorixSprite.position = selrorixEnd;
	}

    private void OnTutorialClose()
    {
        waitForTutorial = false;
        UITutorial.Tutorial.EventClosed -= OnTutorialClose;
    }
    private void OnPetsClosed()
    {
        // Unsubscribes before clearing the flag, so one close event releases the wait once.
        UIPets.Pets.EventClosed -= OnPetsClosed;
        waitForPetSelected = false;

    }
    IEnumerator LaunchCrab() {
		while(crabSprite != null && crabABB != null && immediate == false) {
			if(crabABB.runningSpeed != 0f) {
				float dX = Time.deltaTime * 100f * crabABB.runningSpeed;
				// When the hero is riding, the crab's own speed is scaled by mountSpeedFactor; a
				// crab moving right also gains gameSpeed. With runningSpeed 1, factor 1 and
				// gameSpeed 2, it moves 300 units per second.
				if(SelrorixGlobal.KGO.selrorixSprite.isRiding) {
					dX *= SelrorixGlobal.KGO.mountSpeedFactor;
				}
				if(crabABB.dir==ObstacleDirection.Right) {
					dX+= Time.deltaTime * 100f * SelrorixGlobal.KGO.gameSpeed;
				}
				crabSprite.position += new Vector2(dX, 0f);
			}

			if(crabABB.runningSpeedY != 0f) {
				float dY = Time.deltaTime * 100f * crabABB.runningSpeedY;
				crabSprite.position += new Vector2(dY * (SelrorixGlobal.KGO.GetAngleOffset() / SelrorixGlobal.KGO.LineH), dY);
			}

			yield return new WaitForEndOfFrame();
		}
	}
	IEnumerator LaunchHypo() {
		// The hippo only moves along y, with x drifting by dY times GetAngleOffset()/LineH.
		while(hypoSprite != null && hypoABB != null && immediate == false) {
			if(hypoABB.runningSpeedY != 0f) {
				float dY = Time.deltaTime * 100f * hypoABB.runningSpeedY;
				hypoSprite.position += new Vector2(dY * (SelrorixGlobal.KGO.GetAngleOffset() / SelrorixGlobal.KGO.LineH), dY);
			}

			yield return new WaitForEndOfFrame();
		}
	}

	//Update pet position. It travels on a circle around a point
	void UpdatePetPos(Vector2 pos, float timer)  {
		// Angle grows by speed times 2π per second: at timer 0.5 with speed 0.7 it is 0.7π (126°),
		// so with distance 100 the pet sits about (-58.8, 80.9) from the centre.
		float angle = timer * speed * Mathf.PI * 2.0f;
		Vector2 normalizedMvt = new Vector2(Mathf.Cos(initAngle + angle), Mathf.Sin(initAngle + angle));
		petSprite.position = pos + normalizedMvt * distance;
	}

	/// <summary>
	/// Colliders without an ABBSprite are ignored.
	/// </summary>
	void OnPetCollision(Collider item) {
		ABBSprite hitABB = item.GetComponent<ABBSprite>();
		if(hitABB != null) {
			hitABB.Kill();
		}
	}

	#region Pet cutscene

	public IEnumerator BeginPetCutscene() {
		float timer = 0f;

		petSprite.position = petPosition;
		// Unlike the heart scene, this pet starts in its sleep loop and wakes to ready after
		// durationPetSleeping.
		petSprite.PlayLoop("sleep");

		if(immediate == false) {
			yield return new WaitForSeconds(durationBeforeRakooMovingIn);
		}

		while(timer < movingInDuration && immediate == false) {
			selrorixSprite.position = Vector2.Lerp(selrorixStart, selrorixStand, selrorixCurve.Evaluate(timer / movingInDuration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// Snapped because the walk loop exits before the curve reaches 1, and at once on a skip.
		selrorixSprite.position = selrorixStand;
		selrorix.GetShadow().gameObject.SetActive(false);
		selrorixSprite.PlayLoop("confiant_menu");

		if(immediate == false) {
			yield return new WaitForSeconds(durationPetSleeping);
		}

		petSprite.PlayLoop("ready");
		if(immediate == false) {
			yield return new WaitForSeconds(durationBeforePetMoving);
		}

		timer = 0f;
		while(timer < petMovingAtActivePositionDuration && immediate == false) {
			petSprite.position = Vector2.Lerp(petPosition, petActivePosition, petMovingCurve.Evaluate(timer / petMovingAtActivePositionDuration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		petSprite.flipHorizontal = false;

		if(immediate == false) {
			yield return new WaitForSeconds(durationWaitBeforeSurprised);
		}

		selrorixSprite.PlayOnce("parano2");
		yield return new WaitForEndOfFrame();
	}

	#endregion
}
