/*
 * Plays the tail cutscene. A tail sprite is spawned hidden at the right edge of the view while the
 * hero walks to selrorixStand. It is then shown and played once while the hero plays "seduced".
 * After that animation the tail is removed, and the view and hero scroll to their end positions;
 * immediate skips the walk and animation wait.
 */
using UnityEngine;
using System.Collections;

public class CutSceneSelrorixkette : CutScene
{
	public Vector2 selrorixStand;
	public float movingInDuration;
	
	public override void Awake()
	{
		spriteSheetsToLoad = new string[] {
			"cutscene_kirookette",
			"cutscene_boss",
		};

		// An extra animation set loaded by the base Awake along with the sprite sheets.
		animationToLoad = new string[] {
			"menu_other_ani",
		};
		
		base.Awake();
	}

	public override IEnumerator Play()
	{
		SelrorixGlobal.StartWorldMusic();

		float timer = 0f;

		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Cutscenes/tail"));
		OTAnimatingSprite kirookette = go.GetComponent<OTAnimatingSprite>();

		Camera cam = OT.view.camera;
		// orthographicSize times aspect is half the view's width in world units, for example 5 ×
		// 1.5 = 7.5, which is the right edge when the camera is centred on x = 0.
		kirookette.position = new Vector2(cam.orthographicSize * cam.aspect, 1);
		kirookette.visible = false;

		while (timer < movingInDuration && !immediate)
		{
			selrorixSprite.position = Vector2.Lerp(selrorixStart, selrorixStand, selrorixCurve.Evaluate(timer/movingInDuration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		selrorixSprite.position = selrorixStand;
		selrorix.GetShadow().gameObject.SetActive(false);

		kirookette.visible = true;
		// The tail may remove itself after its one-shot, which is why the later Destroy first
		// checks for null.
		kirookette.destroyWhenFinished = true;
		kirookette.PlayOnce("seduced_tail");
		
		selrorixSprite.PlayOnce("seduced");

		// Polls once per frame until the hero's one-shot "seduced" animation ends.
		while (selrorixSprite.isPlaying && !immediate) 
			yield return new WaitForSeconds(0f);

		selrorixSprite.PlayLoop("confiant");

		timer = 0f;

		if (kirookette != null)
			Destroy(kirookette.gameObject);

		UICutScene.Cutscene.skip.gameObject.SetActive(false);
		selrorix.GetShadow().gameObject.SetActive(true);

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
}
