/*
 * Plays a boss intro as a coroutine. The hero walks in, a howl shakes the camera while he plays
 * the anxious animation, and then three cocoon prefabs are placed on grid cells. Each cocoon
 * slides sideways in its own LaunchCocoon coroutine after its own delay. After a second shake and
 * a wait, Play destroys any cocoons still present, starts the world music, and scrolls the camera
 * and hero together to their end positions. Each timed step checks the inherited immediate flag,
 * but the final scroll always runs for its full duration.
 */
using System.Collections;
using UnityEngine;

public class CutSceneBossSpider : CutScene
{	public Vector2 selrorixStand;
	public Vector2 selrorixJump;
	public float movingInDuration;
	/// <summary>
	/// Delays in seconds, counted from the moment all three LaunchCocoon coroutines are started
	/// together, so the defaults 1, 2 and 3 space the launches one second apart.
	/// </summary>
	public float durationBeforeCocoon1 = 1.0f;
	public float durationBeforeCocoon2 = 2.0f;
	public float durationBeforeCocoon3 = 3.0f;
	public float durationAfterAnxious;
	public float durationAfterCocoons = 3.0f;
	public int shakecamHowlingIntensity = 10;
	public float shakecamHowlingDuration = 2f;
	public int shakecamFirstCocoonLaunchIntensity = 10;
	public float shakecamFirstCocoonLaunchDuration = 2f;
	/// <summary>
	/// Seconds into the second shake at which the jump animation starts. The same timer then
	/// carries on to shakecamFirstCocoonLaunchDuration, so the two values overlap rather than add:
	/// with the defaults 1 and 2, the jump starts at 1 s and the shaking ends at 2 s.
	/// </summary>
	public float durationBeforeRakooWhileFirstCocoonLaunch = 1f;
	public string anxiousAnimationName;
	public string rakooWhileFirstCocoonLaunchAnimationName = "jump";
    public string panickAnimationName;
	public string spiderHowlingSound;
	public string cocoonSound;
	/// <summary>
	/// Grid cell where each cocoon starts, turned into a position by
	/// ABBSprite.SetPositionFromRowCol.
	/// </summary>
	public int cocoon1BeginRow;
	public int cocoon1BeginCol;
	public int cocoon2BeginRow;
	public int cocoon2BeginCol;
	public int cocoon3BeginRow;
	public int cocoon3BeginCol;

	private ABBSprite 			cocoon1ABB;
	private OTAnimatingSprite	cocoon1Sprite;
	private ABBSprite 			cocoon2ABB;
	private OTAnimatingSprite	cocoon2Sprite;
	private ABBSprite 			cocoon3ABB;
	private OTAnimatingSprite	cocoon3Sprite;

	public override void Awake()
	{
		// Assigned before base.Awake runs, so the sheet list is already in place during the base
		// setup.
		spriteSheetsToLoad = new string[] {"cutscene_boss"};
		base.Awake();
	}

	public override IEnumerator Play()
	{
		// Selrorix walking
		float timer = 0;
		// When immediate is set the walk is skipped and the hero snaps straight to selrorixStand.
		while (timer < movingInDuration && !immediate)
		{
			// The curve is sampled at normalized time; with movingInDuration 2 and timer 0.5 it is
			// evaluated at 0.25, and its output is the lerp factor.
			selrorixSprite.position = Vector2.Lerp(selrorixStart, selrorixStand, selrorixCurve.Evaluate(timer / movingInDuration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// Snaps to the exact target, because the loop stops short of t = 1 and is skipped entirely
		// when immediate is set.
		selrorixSprite.position = selrorixStand;
		// The shadow stays hidden while the hero stands and is switched back on just before the
		// final scroll.
		selrorix.GetShadow().gameObject.SetActive(false);
		selrorixSprite.PlayLoop("confiant_menu");
		
		// Spider howling, Selrorix anxious
		if (!immediate)
			new OTSound(spiderHowlingSound);
		// The shake is started even when immediate is set; End then follows at once because the
		// shake loop is skipped.
		ShakeCam.Instance.Start(shakecamHowlingIntensity);
		selrorixSprite.PlayOnce(anxiousAnimationName);
		timer = 0;
		while (timer < shakecamHowlingDuration && !immediate)
		{
			// When the one-shot anxious animation finishes, the hero returns to the looping idle
			// pose for the rest of the shake.
			if (!selrorixSprite.isPlaying)
				selrorixSprite.PlayLoop("confiant_menu");	
			
			ShakeCam.Instance.Shake();
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		ShakeCam.Instance.End();
		if (!immediate)
			yield return new WaitForSeconds(durationAfterAnxious);

		// Each cocoon's ABBSprite is enabled only long enough to set its row and column and
		// position it, then disabled again. From then on LaunchCocoon moves the cocoon by writing
		// its position directly.
		GameObject cocoon1 = Instantiate(Resources.Load("Prefabs/LDPrefabs/B/LD_Cocoon")) as GameObject;
		cocoon1Sprite = cocoon1.GetComponent<OTAnimatingSprite>();
		cocoon1ABB = cocoon1.GetComponent<ABBSprite>();
		cocoon1ABB.enabled = true;
		cocoon1ABB._row = cocoon1BeginRow;
		cocoon1ABB._col = cocoon1BeginCol;
		cocoon1ABB.SetPositionFromRowCol();
		cocoon1ABB.enabled = false;
		cocoon1Sprite.visible = true;
		
		GameObject cocoon2 = Instantiate(Resources.Load("Prefabs/LDPrefabs/B/LD_Cocoon")) as GameObject;
		cocoon2Sprite = cocoon2.GetComponent<OTAnimatingSprite>();
		cocoon2ABB = cocoon2.GetComponent<ABBSprite>();
		cocoon2ABB.enabled = true;
		cocoon2ABB._row = cocoon2BeginRow;
		cocoon2ABB._col = cocoon2BeginCol;
		cocoon2ABB.SetPositionFromRowCol();
		cocoon2ABB.enabled = false;
		cocoon2Sprite.visible = true;
		
		GameObject cocoon3 = Instantiate(Resources.Load("Prefabs/LDPrefabs/B/LD_Cocoon")) as GameObject;
		cocoon3Sprite = cocoon3.GetComponent<OTAnimatingSprite>();
		cocoon3ABB = cocoon3.GetComponent<ABBSprite>();
		cocoon3ABB.enabled = true;
		cocoon3ABB._row = cocoon3BeginRow;
		cocoon3ABB._col = cocoon3BeginCol;
		cocoon3ABB.SetPositionFromRowCol();
		cocoon3ABB.enabled = false;
		cocoon3Sprite.visible = true;

		// These coroutines are started without waiting, so they run alongside the rest of Play,
		// and each one waits out its own delay.
		StartCoroutine(LaunchCocoon(cocoon1Sprite, cocoon1ABB, durationBeforeCocoon1));
		StartCoroutine(LaunchCocoon(cocoon2Sprite, cocoon2ABB, durationBeforeCocoon2));
		StartCoroutine(LaunchCocoon(cocoon3Sprite, cocoon3ABB, durationBeforeCocoon3));

		ShakeCam.Instance.Start(shakecamFirstCocoonLaunchIntensity);
		// One timer is shared by the next two loops, so the second loop continues from where the
		// first one stopped.
		timer = 0;
		while (timer < durationBeforeRakooWhileFirstCocoonLaunch && !immediate)
		{
			ShakeCam.Instance.Shake();
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		selrorixSprite.PlayOnce(rakooWhileFirstCocoonLaunchAnimationName);

		while (timer < shakecamFirstCocoonLaunchDuration && !immediate)
		{
			if (!selrorixSprite.isPlaying)
				selrorixSprite.PlayLoop("confiant_menu");	
			
			ShakeCam.Instance.Shake();
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		ShakeCam.Instance.End();
		if (!immediate)
			yield return new WaitForSeconds(durationAfterCocoons);

		// Destroying a cocoon also ends its LaunchCocoon loop, since the sprite then compares
		// equal to null under Unity's rules.
		if (cocoon1Sprite != null)
			Destroy(cocoon1Sprite.gameObject);
		
		if (cocoon2Sprite != null)
			Destroy(cocoon2Sprite.gameObject);				

		if (cocoon3Sprite != null)
			Destroy(cocoon3Sprite.gameObject);																			

		SelrorixGlobal.StartWorldMusic();

		// Selrorix Scrolling from left to right
		selrorixSprite.PlayLoop(panickAnimationName);
		AKSprite.runFrameset = panickAnimationName;

		timer = 0;
		selrorix.GetShadow().gameObject.SetActive(true);
		// The skip button is hidden because this scroll ignores immediate and always lasts
		// duration seconds.
		UICutScene.Cutscene.skip.gameObject.SetActive(false);
		while (timer < duration) 
		{
			view.position = Vector2.Lerp(viewStart, viewEnd, scrollingCurve.Evaluate(timer / duration));
			view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);
			
			// The hero starts from selrorixStand, where the walk-in left him, and shares the
			// camera's normalized time.
			selrorixSprite.position = Vector2.Lerp(selrorixStand, selrorixEnd, selrorixCurve.Evaluate(timer / duration));
			
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		view.position = viewEnd;
		view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);
		selrorixSprite.position = selrorixEnd;
	}

	/// <summary>
	/// Waits the given delay, plays the cocoon sound, then moves the cocoon sideways every frame
	/// until it is destroyed or immediate is set. When immediate is already set it does nothing.
	/// </summary>
	private IEnumerator LaunchCocoon(OTAnimatingSprite cocoonSprite, ABBSprite cocoonABB, float delay)
	{
		if (!immediate)
			yield return new WaitForSeconds(delay);
		if (!immediate)
			new OTSound(cocoonSound);
		while (cocoonSprite != null && !immediate)
		{
			// Moves 200 * runningSpeed units per second, and the sign of runningSpeed sets the
			// direction; for example, runningSpeed 1 at deltaTime 0.016 gives 3.2 units per frame.
			float deltaX = Time.deltaTime * 100f * 2f * cocoonABB.runningSpeed;
			cocoonSprite.position += new Vector2(deltaX, 0);
			yield return new WaitForEndOfFrame();			
		}
	}
}
