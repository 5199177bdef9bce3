/*
 * Plays the mount cutscene. A rock is placed at a grid cell and the hero walks to selrorixStand.
 * After a delay the mount prefab is spawned facing the hero, and the camera shakes while it howls.
 * Then LaunchMount drives it leftward, and its collision callback kills any ABBSprite it touches.
 * Afterwards the mount is destroyed, the world's intro music starts with its loop queued, and the
 * view and hero scroll to their end positions. The inherited immediate flag skips the waits,
 * shakes and movement.
 */
using UnityEngine;
using System.Collections;

public class CutSceneMount : CutScene
{
	public Vector2 selrorixStand;
	public float movingInDuration;

	/// <summary>
	/// Whole seconds, passed straight to WaitForSeconds.
	/// </summary>
	public int durationBeforeMountHowl = 2;
	public int durationAfterMountHowl = 2;

	public int shakecamHowlingIntensity;
	public float shakecamHolwingDuration;
	public int shakeIntensity;

	public int rockRow;
	public int rockCol;

	public Vector2 mountBeginPosition;

	public string rakooWhileMountHowlingAnimationName;
	public string rakooWhileMountRuningAnimationName;
	public int durationBeforeRakooSuprised;

	public string mountRunningSound;

	private ABBSprite rockABB;
	private OTAnimatingSprite mountSprite;
	private Mount mountBehaviour;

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

		// Rock

		GameObject rock = (GameObject) Instantiate(Resources.Load("Prefabs/LDPrefabs/A/LD_Rock"));
		rockABB = rock.GetComponent<ABBSprite>();
	    rockABB._row = rockRow;
	   	rockABB._col = rockCol;
       	// SetPositionFromRowCol places the rock from _row and _col, so the cell must be assigned
       	// first.
       	rockABB.SetPositionFromRowCol();

       	while (timer < movingInDuration && !immediate)
		{
			selrorixSprite.position = Vector2.Lerp(selrorixStart, selrorixStand, selrorixCurve.Evaluate(timer/movingInDuration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		selrorixSprite.position = selrorixStand;
		selrorix.GetShadow().gameObject.SetActive(false);

		selrorixSprite.PlayLoop("confiant_menu");

		if (!immediate)
			yield return new WaitForSeconds(durationBeforeMountHowl);

		GameObject mount = (GameObject) Instantiate(Resources.Load("Prefabs/CutScenes/LD_Mount_Sprite"));

   		mountBehaviour = mount.GetComponent<Mount>();
   		
   		// A disabled component gets no Update calls from Unity; LaunchMount only reads
   		// runningSpeed from it.
   		if (mountBehaviour != null)
   			mountBehaviour.enabled = false;
		
   		mountSprite = mount.GetComponent<OTAnimatingSprite>();
   		mountSprite.position = mountBeginPosition;
   		mountSprite.flipHorizontal = true;

   		// The handler is attached before the mount starts moving, so any collision during its run
   		// reaches OnCollision.
   		mountSprite.onCollision = OnCollision;

		if (!immediate)
			ShakeCam.Instance.Start(shakecamHowlingIntensity);

		if (!immediate)
			MusicMgr.Instance.PlayMusicOnce("boostCutsceneMount", true);

		selrorixSprite.PlayOnce(rakooWhileMountHowlingAnimationName);

		timer = 0f;

		// Whenever the one-shot howl reaction ends, the idle loop is restarted so the hero keeps
		// animating until the shake time runs out.
		while (timer < shakecamHolwingDuration && !immediate)
		{
			if (!selrorixSprite.isPlaying)
				selrorixSprite.PlayLoop("confiant_menu");

			ShakeCam.Instance.Shake();

			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		while (selrorixSprite.isPlaying && !immediate)
			yield return new WaitForSeconds(0f);

		if (!immediate)
			ShakeCam.Instance.End();

		if (!immediate)
			yield return new WaitForSeconds(durationAfterMountHowl);

		if (!immediate)
			ShakeCam.Instance.Start(shakeIntensity);
		
   		// Runs alongside Play and keeps moving the mount until it is destroyed below or immediate
   		// is set.
   		StartCoroutine(LaunchMount(mountSprite, mountBehaviour));

   		while (timer < durationBeforeRakooSuprised && !immediate)
		{
			ShakeCam.Instance.Shake();

			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		// Shake continues each frame for as long as this reaction animation plays.
		selrorixSprite.PlayOnce(rakooWhileMountRuningAnimationName);

		while (selrorixSprite.isPlaying && !immediate)
		{
			ShakeCam.Instance.Shake();

			yield return new WaitForSeconds(0f);
		}

		ShakeCam.Instance.End();

		// Clean Mount
		if (mountSprite != null) 
			Destroy(mountSprite.gameObject);

		selrorixSprite.PlayLoop("confiant");

		timer = 0f;

		selrorix.GetShadow().gameObject.SetActive(true);
		UICutScene.Cutscene.skip.gameObject.SetActive(false);

		// Music names are built from the active world id with "_intro" and "_loop" suffixes; the
		// loop is queued to follow the intro.
		string worldid = LevelsMgr.activeWorld.id;
		MusicMgr.Instance.PlayMusicOnce(worldid+"_intro", true);
		MusicMgr.Instance.PlayMusicLoopNext(worldid+"_loop", false);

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

	private IEnumerator LaunchMount(OTAnimatingSprite mountSprite, Mount mountBehaviour)
	{
		if (!immediate) new OTSound(mountRunningSound);

		while (mountSprite != null && mountBehaviour != null && !immediate)
		{
			// Moving the mount
			float dX = - (Time.deltaTime * 100f) * mountBehaviour.runningSpeed;
			// dX is negative, so the mount moves left; with deltaTime 0.02 and runningSpeed 3 it
			// moves 6 units.
			mountSprite.position = mountSprite.position + new Vector2(dX, 0);

			yield return new WaitForEndOfFrame();
		}
	}

	void OnCollision(Collider other)
	{
		// Only objects carrying an ABBSprite are killed; other colliders are ignored.
		ABBSprite hitABB = other.GetComponent<ABBSprite>();
		if (hitABB != null)
			hitABB.Kill();
	}
}
