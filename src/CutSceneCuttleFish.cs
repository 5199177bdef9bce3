/*
 * Plays a cuttlefish intro as a coroutine. Play spawns the fish at a fixed world position, with an
 * ink effect sprite placed on it, and waits until both sprites report ready. The hero then walks
 * in and plays a one-shot idle animation, and only then does Play start LaunchCuttleFish. That
 * coroutine moves the fish from its begin to its middle position while dropping ink copies,
 * switches to the out animation, moves the fish to its end position, and destroys the fish and
 * ink. Meanwhile Play runs the hero's smell, jump and final scroll, then destroys the fish and ink
 * itself if they still exist.
 */
using System.Collections;
using UnityEngine;

public class CutSceneCuttleFish : CutScene
{	public Vector2 selrorixStand;
	public Vector2 selrorixStandAfterJump;
	public float movingInDuration;
	public float jumpDuration;
	/// <summary>
	/// Path points in world coordinates, used instead of a grid cell; the fish moves between them
	/// linearly, with no curve.
	/// </summary>
	public Vector2 cuttleFishBeginPosition;
	public Vector2 cuttleFishMiddlePosition;
	public Vector2 cuttleFishEndPosition;
	public float durationCuttleFishMove;
	public float durationCuttleFishLeave;
	/// <summary>
	/// A drop happens once more than this many seconds have passed since the last drop, and the
	/// counter then restarts at zero.
	/// </summary>
	public float durationBetweenTwoInkDrop;
	public float durationBeforeRakooSmell;
	public float durationBeforeRakooJump;
	public float durationAfterRakooJump;
	
	public string rakooSmellAnimationName;
	public string rakooJumpAnimationName;
	public string cuttleFishOutAnimationName;
	
	private OTAnimatingSprite cuttleFishSprite;
	private ABBSprite cuttleFishABB;
	private GameObject inkGo;
	private OTAnimatingSprite cuttleFishInkSprite;
	
	public override void Awake()
	{
		spriteSheetsToLoad = new string[] {"cutscene_boss"};
		base.Awake();
	}

	public override IEnumerator Play()
	{
		SelrorixGlobal.StartWorldMusic();

		// Selrorix walking forward
		float timer = 0;
		GameObject cuttleFish = Instantiate(Resources.Load("Prefabs/LDPrefabs/C/LD_CuttleFish_FromRight")) as GameObject;		cuttleFish.SetActive(true);
		cuttleFishABB = cuttleFish.GetComponent<ABBSprite>();
		// The ABBSprite is disabled; the fish is moved only through the position writes in
		// LaunchCuttleFish.
		cuttleFishABB.enabled = false;
		cuttleFishSprite = cuttleFish.GetComponent<OTAnimatingSprite>();
		cuttleFishSprite.position = cuttleFishBeginPosition;
		cuttleFishSprite.visible = true;
		
		// Holds the loaded prefab, not an instance; it is the template cloned for each ink drop.
		inkGo = Resources.Load("Prefabs/LDPrefabs/C/LD_InkSmall") as GameObject;
		GameObject cuttleFishInk = Instantiate(Resources.Load("Prefabs/FX/FX_CuttleFish_Ink")) as GameObject;
		cuttleFishInkSprite = cuttleFishInk.GetComponent<OTAnimatingSprite>();
		cuttleFishInkSprite.flipHorizontal = cuttleFishSprite.flipHorizontal;
		cuttleFishInkSprite.position = cuttleFishSprite.position;
		
		// WaitForSeconds(0) yields, so the readiness check runs again on a later frame until both
		// sprites are ready.
		while((!cuttleFishSprite._isReady || !cuttleFishInkSprite._isReady) && !immediate)
		{
			yield return new WaitForSeconds(0);
		}

		// Selrorix walking
		while (timer < movingInDuration && !immediate)
		{
			selrorixSprite.position = Vector2.Lerp(selrorixStart, selrorixStand, selrorixCurve.Evaluate(timer / movingInDuration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		selrorixSprite.position = selrorixStand;
		selrorix.GetShadow().gameObject.SetActive(false);
		selrorixSprite.PlayOnce("confiant_menu");
		while (selrorixSprite.isPlaying && !immediate)
			yield return new WaitForSeconds(0);

		// Started only after the hero has arrived, so the smell and jump timings below run
		// alongside the fish's movement.
		StartCoroutine(LaunchCuttleFish());

		// Wait before rakoo smells
		if (!immediate)
			yield return new WaitForSeconds(durationBeforeRakooSmell);
		
		selrorixSprite.PlayOnce(rakooSmellAnimationName);
		while (selrorixSprite.isPlaying && !immediate)
			yield return new WaitForSeconds(0);
		
		if (!immediate)
			yield return new WaitForSeconds(durationBeforeRakooJump);
		
		// Selrorix jumps
		selrorixSprite.PlayOnce(rakooJumpAnimationName);
		timer = 0;
		while (timer < jumpDuration && !immediate)
		{
			// Jump start is selrorixStand, so it must match where the walk ended.
			selrorixSprite.position = Vector2.Lerp(selrorixStand, selrorixStandAfterJump, selrorixCurve.Evaluate(timer / jumpDuration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		selrorixSprite.position = selrorixStandAfterJump;
		// The shadow stays hidden after the landing and is switched back on at the start of the
		// scroll.
		selrorix.GetShadow().gameObject.SetActive(false);

		
		// Wait after selrorix jump
		if (!immediate)
			yield return new WaitForSeconds(durationAfterRakooJump);

		// Selrorix Scrolling from left to right
		selrorixSprite.PlayLoop("confiant");
		selrorix.GetShadow().gameObject.SetActive(true);
		timer = 0;
		UICutScene.Cutscene.skip.gameObject.SetActive(false);
		while (timer < duration) 
		{
			view.position = Vector2.Lerp(viewStart, viewEnd, scrollingCurve.Evaluate(timer / duration));
			view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);
			
			// Scroll starts from selrorixStandAfterJump, the hero's position after the jump, not
			// selrorixStand.
			selrorixSprite.position = Vector2.Lerp(selrorixStandAfterJump, selrorixEnd, selrorixCurve.Evaluate(timer / duration));

			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		view.position = viewEnd;
		view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);
		selrorixSprite.position = selrorixEnd;

		// The null checks cover the case where LaunchCuttleFish has already destroyed these
		// objects.
		if (cuttleFish != null)
			Destroy(cuttleFish);

		if (cuttleFishInk != null)
			Destroy (cuttleFishInk);
	}

	private IEnumerator LaunchCuttleFish()
	{
		float timer = 0;
		float timerDrop = 0;
		while(timer < durationCuttleFishMove && !immediate)
		{
			// The lerp is linear here; timer / durationCuttleFishMove runs from 0 toward 1.
			cuttleFishSprite.position = Vector2.Lerp(cuttleFishBeginPosition, cuttleFishMiddlePosition, timer / durationCuttleFishMove);
			cuttleFishInkSprite.position = cuttleFishSprite.position;
			
			// Strictly greater than, so an interval of 0.5 fires on the first frame after
			// timerDrop passes 0.5. Each drop is placed at the fish's x and y with z fixed at 2.
			if (timerDrop > durationBetweenTwoInkDrop)
			{
				float depth = 2f;
				Instantiate(inkGo, new Vector3(cuttleFishSprite.position.x, cuttleFishSprite.position.y, depth), Quaternion.identity);
				timerDrop = 0;
			}
			
			timer += Time.deltaTime;
			timerDrop += Time.deltaTime;
			yield return new WaitForEndOfFrame();			
		}
		cuttleFishSprite.PlayLoop(cuttleFishOutAnimationName);
		
		timer = 0;
		while(timer < durationCuttleFishLeave && !immediate)
		{
			cuttleFishSprite.position = Vector2.Lerp(cuttleFishMiddlePosition, cuttleFishEndPosition, timer / durationCuttleFishLeave);
			cuttleFishInkSprite.position = cuttleFishSprite.position;			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();			
		}
		// Frees the fish and ink once the fish has left; Play skips its own Destroy calls on
		// objects already gone.
		if (cuttleFishSprite != null)
			Destroy(cuttleFishSprite.gameObject);
		if (cuttleFishInkSprite != null)
			Destroy(cuttleFishInkSprite.gameObject);
	}
}
