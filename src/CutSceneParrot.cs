/*
 * Plays the parrot cutscene. The hero walks to selrorixStand, and then a parrot, a bomb and a
 * target marker are spawned. SpawnParrot flies all three together from the start position to the
 * drop position and removes the target. It then plays the drop and hit animations, with the hero
 * jumping, and waits for them before Play destroys the parrot and scrolls the view and hero to
 * their end positions. The inherited immediate flag skips the waits and movement but not the final
 * scroll.
 */
using UnityEngine;
using System.Collections;

public class CutSceneParrot : CutScene
{
	public Vector2 selrorixStand;
	public float movingInDuration;
	public int shakeIntensity;

	public int shellRow;
	public int shellCol;

	public Vector2 parrot1BeginPosition;
	public Vector2 parrot1BombPosition;

	/// <summary>
	/// Played on the hero when the bomb hits, if SpawnParrot is told to make the hero jump.
	/// </summary>
	public string rakooJumpAnimationName = "jump";

	public float parrotMovingInDuration;
	public float parrotWaitBeforeBombDropDuration;

	private ABBSprite shellABB;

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

		while (timer < movingInDuration && !immediate)
		{
			selrorixSprite.position = Vector2.Lerp(selrorixStart, selrorixStand, selrorixCurve.Evaluate(timer/movingInDuration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		selrorixSprite.position = selrorixStand;
		selrorix.GetShadow().gameObject.SetActive(false);

		selrorixSprite.PlayLoop("confiant_menu");

        // First Parrot

        GameObject parrot1 = (GameObject) Instantiate(Resources.Load("Prefabs/FX/FX_Parrot"));
       	GameObject bomb1 = (GameObject) Instantiate(Resources.Load("Prefabs/LDPrefabs/C/LD_FallingBomb_1"));
		ABBSprite bomb1ABB = bomb1.GetComponent<ABBSprite>();
		// The bomb is kept from acting or animating on its own; SpawnParrot drives its animations
		// and position.
		bomb1ABB.enabled = false;
		bomb1.GetComponent<OTAnimatingSprite>().playOnStart = false;
		
        GameObject target1 = (GameObject) Instantiate(Resources.Load("Prefabs/FX/FX_ParrotTarget"));

        // Yielding the started coroutine makes Play wait until the whole parrot sequence has
        // finished.
        yield return StartCoroutine(SpawnParrot(parrot1, bomb1, target1, parrot1BeginPosition, parrot1BombPosition, true));
		
		// Clean
		if (parrot1 != null) Destroy(parrot1);

		selrorixSprite.PlayLoop("confiant");

		timer = 0f;

		selrorix.GetShadow().gameObject.SetActive(true);
		UICutScene.Cutscene.skip.gameObject.SetActive(false);

		string worldid = LevelsMgr.activeWorld.id;

		while (timer < duration)
		{  
			view.position = Vector2.Lerp(viewStart, viewEnd, scrollingCurve.Evaluate(timer/duration));
			view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);

			selrorixSprite.position = Vector2.Lerp(selrorixStand, selrorixEnd, selrorixCurve.Evaluate(timer/duration));

			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		view.position = viewEnd;
		view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);

		selrorixSprite.position = selrorixEnd;
	}

	private IEnumerator SpawnParrot(GameObject parrot, GameObject bomb, GameObject target, Vector2 parrotBeginPosition, Vector2 parrotBombPosition, bool rakooJumping)
	{
		OTAnimatingSprite parrotSprite = parrot.GetComponent<OTAnimatingSprite>();
		parrotSprite.position = parrotBeginPosition;

		OTAnimatingSprite bombSprite = bomb.GetComponent<OTAnimatingSprite>();

		ABBSprite bombABB = bomb.GetComponent<ABBSprite>();
		// Disabled again here, so the bomb stays inert whatever the caller did.
		bombABB.enabled = false;

		OTSprite targetSprite = target.GetComponent<OTSprite>();
		// The target starts on the parrot and follows it each frame until the drop.
		targetSprite.position = parrotSprite.position;

		parrotSprite.PlayLoop("parrot_fly");
		bombSprite.PlayLoop("bomb_fly");


		float timer = 0f;

		while (timer < parrotMovingInDuration && !immediate)
		{
			// Plain linear progress with no curve; at half of parrotMovingInDuration the parrot is
			// at the midpoint between the two positions.
			parrotSprite.position = Vector2.Lerp(parrotBeginPosition, parrotBombPosition, timer/parrotMovingInDuration);
			// The bomb and target are snapped to the parrot each frame, so they travel as one
			// group.
			bombSprite.position = parrotSprite.position;
			targetSprite.position = parrotSprite.position;

			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		if (!immediate)
			yield return new WaitForSeconds(parrotWaitBeforeBombDropDuration);
		
		// The target marker is removed just before the drop animations begin.
		if (targetSprite != null) Destroy(targetSprite.gameObject);

	   	parrotSprite.PlayOnce("parrot_drop");
		bombSprite.PlayOnce("bomb_drop");

		// bomb_hit is started only after bomb_drop finishes, unless immediate.
		while (bombSprite.isPlaying && !immediate)
			yield return new WaitForEndOfFrame();

		bombSprite.PlayOnce("bomb_hit");

		// The only call in this file passes true, so the hero jump plays.
		if (rakooJumping)
        	selrorixSprite.PlayOnce(rakooJumpAnimationName);
    	
    	if (!rakooJumping)
    	{
       		shellABB.Kill();
       	}

       	while (bombSprite.isPlaying && !immediate)
			yield return new WaitForEndOfFrame();

    	// Waits for parrot_drop to end before going back to the flying loop.
    	while (parrotSprite.isPlaying && !immediate)
			yield return new WaitForEndOfFrame();

		parrotSprite.PlayLoop("parrot_fly");
	}
}
