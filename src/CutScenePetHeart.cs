/*
 * Plays a scripted scene in which the hero walks in, a pet moves from petPosition to
 * petActivePosition, and a hedgehog is spawned on the grid and walked toward them. Play then waits
 * until the hedgehog sprite reports a collision before the hero reacts and the pet slides off to
 * petEndPosition and is destroyed. Awake builds the pet, and Play runs every phase in order,
 * starting with BeginPetCutscene and running LaunchHedgehog alongside. Timed phases check the
 * inherited immediate flag, so a skip ends them at once. If the pet item exists and is not
 * Available, the pets window and two tutorials are opened, and Play waits on their close events
 * around the final camera scroll.
 */
using UnityEngine;
using System.Collections;

public class CutScenePetHeart : CutScene {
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
	public float durationBeforePetLeaving = 1.0f;

	public int hedgehogBeginRow;
	public int hedgehogBeginCol;

	/// <summary>
	/// Created in Awake and destroyed by Play once the leaving slide ends.
	/// </summary>
	private OTAnimatingSprite petSprite;
	private PetSprite petBehaviour;
	/// <summary>
	/// Raised just before the pets window opens and cleared only by OnPetsClosed; Play polls it
	/// once per frame.
	/// </summary>
	private bool waitForPetSelected = false;
	private bool waitForTutorial = false;
	/// <summary>
	/// Set only by OnCollision and never reset here; it is what ends the attack wait in Play.
	/// </summary>
	private bool hit = false;
	public float durationPetAttack = 6f;


	public override void Awake () {
		spriteSheetsToLoad = new string[]{"cutscene_boss"};

		// The pet's own PetSprite is disabled so its logic does not run while the scene moves it,
		// and playOnStart is off so only the explicit PlayLoop calls animate it.
		GameObject go = Instantiate(Resources.Load("Prefabs/Pet/pet_heart")) as GameObject;
		petSprite = go.GetComponent<OTAnimatingSprite>();
		petBehaviour = go.GetComponent<PetSprite>();
		petBehaviour.enabled = false;

		petSprite.position = petPosition;
		petSprite.flipHorizontal = true;
		petSprite.playOnStart = false;

		base.Awake();
	}

	public override IEnumerator Play () {
		SelrorixGlobal.StartWorldMusic();
		yield return StartCoroutine(BeginPetCutscene());

		GameObject hedgehogGO = Instantiate(Resources.Load(
			"Prefabs/LDPrefabs/D/LD_HegdehogWalk_FromRight")) as GameObject;
		OTAnimatingSprite hedgehogSprite = hedgehogGO.GetComponent<OTAnimatingSprite>();
		ABBSprite hedgehogABB = hedgehogGO.GetComponent<ABBSprite>();
		hedgehogABB.enabled = true;
		// The hedgehog is placed by grid row and column rather than by a world position;
		// SetPositionFromRowCol turns those into its sprite position.
		hedgehogABB._row = hedgehogBeginRow;
		hedgehogABB._col = hedgehogBeginCol;
		hedgehogABB.SetPositionFromRowCol();
		hedgehogSprite.visible = true;
		// The hit flag is set by this callback; the wait for the hit ends only through it or
		// through immediate.
		hedgehogSprite.onCollision = OnCollision;

		// Started without yield, so the hedgehog keeps walking frame by frame while Play goes on
		// through the attack and reaction phases.
		StartCoroutine(LaunchHedgehog(hedgehogSprite, hedgehogABB));

		if(immediate == false) {
			yield return new WaitForSeconds(durationWaitBeforeAttacking);
		}

		petSprite.PlayLoop("attack");
		while(hit == false && immediate == false) {
			yield return new WaitForEndOfFrame();
		}

		AKSprite rakoo = SelrorixGlobal.KGO.selrorixSprite;
		OTAnimatingSprite rakooSprite = rakoo.GetComponent<OTAnimatingSprite>();
		rakooSprite.PlayOnce("hit2");

		petSprite.PlayLoop("regen");
		// Polls isPlaying so the next animation starts only after the one-shot hit2 has finished;
		// a skip cuts the wait.
		while(rakooSprite.isPlaying && immediate == false) {
			yield return new WaitForEndOfFrame();
		}

		rakooSprite.PlayOnce("confiant_menu");
		while(rakooSprite.isPlaying && immediate == false) {
			yield return new WaitForEndOfFrame();
		}

		if(immediate == false) {
			yield return new WaitForSeconds(durationBeforePetLeaving);
		}

		petSprite.PlayLoop("ready");
		petSprite.flipHorizontal = true;
		float timer = 0f;
		// The pet is not snapped to petEndPosition when this loop ends, since it is destroyed
		// right after.
		while(timer < petLeavingDuration && immediate == false) {
			petSprite.position = Vector2.Lerp(petActivePosition, petEndPosition, petMovingCurve.Evaluate(timer / petLeavingDuration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		selrorixSprite.PlayLoop("confiant_menu");
		
		if(petSprite) {
			Destroy(petSprite.gameObject);
		}

		if(hedgehogSprite != null) {
			Destroy(hedgehogSprite.gameObject);
		}

		// The skip button is hidden here, so the pets window, the scroll and the tutorial that
		// follow cannot be skipped.
		UICutScene.Cutscene.skip.gameObject.SetActive(false);


		PetItem item = ItemsMgr.GetItemById(petId) as PetItem;
		// Runs only when the item exists and Available is false; a null item or an available one
		// skips both the pets window and the later tutorial.
		if(item != null && !item.Available) {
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

		if(item != null && !item.Available) {
			waitForTutorial = true;
			UITutorial.Tutorial.EventClosed += OnTutorialClose;
			UITutorial.Tutorial.Open("use_" + petId);
			while(waitForTutorial) {
				yield return new WaitForEndOfFrame();
			}
		}

		// The loop stops as soon as timer reaches duration, usually before the curve is evaluated
		// at 1, so camera and hero are snapped to their exact end values here.
		view.position = viewEnd;
		view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);
		selrorixSprite.position = selrorixEnd;
	}

    /// <summary>
    /// Unsubscribes itself, so one close event releases the wait once.
    /// </summary>
    private void OnTutorialClose()
    {
        waitForTutorial = false;
        UITutorial.Tutorial.EventClosed -= OnTutorialClose;
    }
    private void OnPetsClosed()
    {
        UIPets.Pets.EventClosed -= OnPetsClosed;
        waitForPetSelected = false;

    }
    IEnumerator LaunchHedgehog(OTAnimatingSprite hedgehogSprite, ABBSprite hedgehogABB) {
		while(hedgehogSprite != null && hedgehogABB != null && immediate == false) {
			if(hedgehogABB.runningSpeed != 0f) {
				// Speeds are scaled by 100 per second: with runningSpeed -2 the hedgehog moves 200
				// units left each second, about 3.3 per frame at 60 fps.
				float dX = Time.deltaTime * 100f * hedgehogABB.runningSpeed;
				hedgehogSprite.position += new Vector2(dX, 0f);
			}

			if(hedgehogABB.runningSpeedY != 0f) {
				float dY = Time.deltaTime * 100f * hedgehogABB.runningSpeedY;
				// Vertical motion also shifts x by dY times GetAngleOffset()/LineH, so a vertical
				// step drifts sideways in that ratio.
				hedgehogSprite.position += new Vector2(dY * (SelrorixGlobal.KGO.GetAngleOffset() / SelrorixGlobal.KGO.LineH), dY);
			}

			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Any collider counts as the hit; the collider itself is ignored.
	/// </summary>
	private void OnCollision(Collider item) {
		hit = true;
	}

	#region Begin

	/// <summary>
	/// Opening shared with the protector scene: the hero walks to selrorixStand, the pet moves to
	/// its active spot, and the hero looks startled.
	/// </summary>
	public IEnumerator BeginPetCutscene() {
		float timer = 0f;

		petSprite.position = petPosition;
		petSprite.PlayLoop("ready");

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
