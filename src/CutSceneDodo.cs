/*
 * Plays the dodo cutscene. Two dodo sprites are spawned at grid cells and moved every frame by
 * their own LaunchDodo coroutines while the hero walks to selrorixStand. Play then waits until the
 * shared OnCollision callback kills both dodos and raises OnDodoHit, plays the hit sound and the
 * hero's surprised animation, destroys the dodos, and scrolls the view and hero to their end
 * positions. The inherited immediate flag skips every wait and movement except that final scroll.
 */
using UnityEngine;
using System.Collections;

public class CutSceneDodo : CutScene
{
	public Vector2 selrorixStand;
	public float movingInDuration;

	public int dodoFromUpBeginRow;
	public int dodoFromUpBeginCol;

	public int dodoFromDownBeginRow;
	public int dodoFromDownBeginCol;

	public float durationBeforeRakooEntry;
	public float durationAfterDodoHit;
	
	public string rakooSurprisedAnimationName;
	public float durationAfterRakooSuprised;

	public string dodoHitSound;

	private OTAnimatingSprite dodoFromUpSprite;
	private OTAnimatingSprite dodoFromDownSprite;

	private ABBSprite dodoFromUpABB;
	private ABBSprite dodoFromDownABB;

	/// <summary>
	/// Set only by OnCollision and polled each frame by Play, so Play cannot pass its hit wait
	/// until a dodo collides.
	/// </summary>
	private bool OnDodoHit = false;

	public override void Awake()
	{
		spriteSheetsToLoad = new string[] {
			"cutscene_boss",
		};

		base.Awake();
	}

	public override IEnumerator Play()
	{
		SelrorixGlobal.StartWorldMusic();

		float timer = 0f;

		// Dodo From Up

		GameObject dodoFromUp = (GameObject) Instantiate(Resources.Load("Prefabs/LDPrefabs/A/LD_Dodo_FromUp"));
		dodoFromUpSprite = dodoFromUp.GetComponent<OTAnimatingSprite>();
		// Both dodos share one collision handler, so a hit by either one ends the wait for both.
		dodoFromUpSprite.onCollision = OnCollision;
		dodoFromUpSprite.playOnStart = false;
		dodoFromUpABB = dodoFromUp.GetComponent<ABBSprite>();
	    dodoFromUpABB._row = dodoFromUpBeginRow;
	   	dodoFromUpABB._col = dodoFromUpBeginCol;
       	// The start cell must be set before SetPositionFromRowCol, which places the sprite from
       	// _row and _col.
       	dodoFromUpABB.SetPositionFromRowCol();

		// Dodo From Down

		GameObject dodoFromDown = (GameObject) Instantiate(Resources.Load("Prefabs/LDPrefabs/A/LD_Dodo_FromDown"));
		dodoFromDownSprite = dodoFromDown.GetComponent<OTAnimatingSprite>();
		dodoFromDownSprite.onCollision = OnCollision;
		dodoFromDownSprite.playOnStart = false;
		dodoFromDownABB = dodoFromDown.GetComponent<ABBSprite>();
	    dodoFromDownABB._row = dodoFromDownBeginRow;
	   	dodoFromDownABB._col = dodoFromDownBeginCol;
       	dodoFromDownABB.SetPositionFromRowCol();

       	// Waiting for sprites to be ready

    	while(!dodoFromUpSprite._isReady || !dodoFromDownSprite._isReady) 
   			yield return new WaitForSeconds(0f);

   		// Launching dodos

    	dodoFromUpSprite.Play();
    	dodoFromDownSprite.Play();

    	// These coroutines run alongside Play; each stops once its sprite or ABBSprite is
    	// destroyed, since destroyed Unity objects compare equal to null.
    	StartCoroutine(LaunchDodo(dodoFromUpSprite, dodoFromUpABB));
    	StartCoroutine(LaunchDodo(dodoFromDownSprite, dodoFromDownABB));

    	// Waiting the right time to get selrorix in the dodos' antennas

    	if (!immediate)
    		yield return new WaitForSeconds(durationBeforeRakooEntry);

		// Skipped entirely when immediate; the hero is then snapped to selrorixStand below.
		while (timer < movingInDuration && !immediate)
		{
			// The curve reshapes linear progress from 0 to just under 1, and the Lerp maps it
			// between selrorixStart and selrorixStand; a movingInDuration of 0 skips the loop
			// entirely.
			selrorixSprite.position = Vector2.Lerp(selrorixStart, selrorixStand, selrorixCurve.Evaluate(timer/movingInDuration));

			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		// The loop exits before progress reaches 1, so the exact stand position is set here.
		selrorixSprite.position = selrorixStand;
		selrorix.GetShadow().gameObject.SetActive(false);
		
		selrorixSprite.PlayLoop("confiant_menu");

		// Wait for Dodos to hit Rakoo

		while (!OnDodoHit && !immediate)
			yield return new WaitForEndOfFrame();

    	// The sound object is created only once the dodos have hit, on the non-immediate path.
    	if (!immediate) new OTSound(dodoHitSound);

		if (!immediate)
    		yield return new WaitForSeconds(durationAfterDodoHit);

		selrorixSprite.PlayOnce(rakooSurprisedAnimationName);

		while (selrorixSprite.isPlaying && !immediate)
			yield return new WaitForSeconds(0f);

		if (!immediate)
			yield return new WaitForSeconds(durationAfterRakooSuprised);

		// Clean Dodos
		if (dodoFromUpSprite != null) 
			Destroy(dodoFromUpSprite.gameObject);

		if (dodoFromDownSprite != null) 
			Destroy(dodoFromDownSprite.gameObject);

		selrorixSprite.PlayLoop("confiant");
		selrorix.GetShadow().gameObject.SetActive(true);

		timer = 0f;

		UICutScene.Cutscene.skip.gameObject.SetActive(false);

		// Unlike the earlier steps this scroll does not check immediate, so it always runs for the
		// full duration.
		while (timer < duration)
		{  
			view.position = Vector2.Lerp(viewStart, viewEnd, scrollingCurve.Evaluate(timer/duration));
			view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);

			// Starts from selrorixStand, where the hero was left, rather than selrorixStart.
			selrorixSprite.position = Vector2.Lerp(selrorixStand, selrorixEnd, selrorixCurve.Evaluate(timer/duration));

			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		view.position = viewEnd;
		view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);

		selrorixSprite.position = selrorixEnd;
	}

	void OnCollision(Collider other) 	
	{
		// Kills both dodos whichever one collided; the other argument is not read.
		ABBSprite fromUpABB = dodoFromUpSprite.GetComponent<ABBSprite>();
		if (fromUpABB != null) fromUpABB.Kill();

		ABBSprite fromDownABB = dodoFromDownSprite.GetComponent<ABBSprite>();
		if (fromDownABB != null) fromDownABB.Kill();

		OnDodoHit = true;
	}

	private IEnumerator LaunchDodo(OTAnimatingSprite dodoSprite, ABBSprite dodoABB)
	{
		while (dodoSprite != null && dodoABB != null && !immediate)
		{
			if (dodoABB.runningSpeedY != 0f)
			{
				// Frame time is scaled by 100 and by runningSpeedY; with deltaTime 0.02 and
				// runningSpeedY 3, dY is 6 and x moves by 6 times Dodo.offsetAngle.
				float dY = (Time.deltaTime * 100f) * dodoABB.runningSpeedY;

				dodoSprite.position = dodoSprite.position + new Vector2(dY * Dodo.offsetAngle, dY);
			}

			yield return new WaitForEndOfFrame();
		}
	}
}
