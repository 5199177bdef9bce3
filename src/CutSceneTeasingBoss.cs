/*
 * Plays the boss-teasing cutscene as a coroutine: Selrorix walks to a standing point, reacts in
 * several one-shot animations while a dragon shadow crosses the screen with camera shake, then the
 * camera and Selrorix scroll to their end points. The `immediate` flag, shared with the parallel
 * shadow coroutine, cuts every wait and motion except the final scroll. `Play` owns the shadow
 * sprite and destroys it.
 */
using UnityEngine;

public class CutSceneTeasingBoss : CutScene {
	public Vector2 selrorixStand;
	public float movingInDuration;
	public Vector2 dragonShadowBegin;
	public Vector2 dragonShadowEnd;
	public float dragonShadowDuration;
	public float dragonShadowOpacity;
	public float shakeIntensityDragonFlying;
	public float durationAfterAnxious;
	public string anxiousAnimationName;
	public string paranoAnimationName;
	public  string soundDragonHowling = "menu_open";
	private OTSprite dragonShadowSprite;
	
	public override void Awake() {
		// Filled in before base.Awake runs.
		spriteSheetsToLoad = new string[1]{"cutscene_boss"};
		base.Awake ();
	}
	
	public override System.Collections.IEnumerator Play() {
		SelrorixGlobal.StartWorldMusic();
		float timer = 0.0f;
		// When `immediate` is set the loop is skipped and the position snaps to `selrorixStand`
		// right after.
		while(timer < movingInDuration && !immediate) {
			selrorixSprite.position = Vector2.Lerp(selrorixStart, selrorixStand, selrorixCurve.Evaluate(timer/movingInDuration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		selrorixSprite.position = selrorixStand;
		selrorix.GetShadow().gameObject.SetActive(false);
		selrorixSprite.PlayOnce("confiant_menu");
		while(selrorixSprite.isPlaying && !immediate)
			yield return new WaitForSeconds(0.0f);
		// The shadow is spawned only after the confident animation, so it appears as the anxious
		// reaction starts.
		GameObject dragonShadow = Instantiate(Resources.Load("Prefabs/CutScenes/Dragon_Shadow")) as GameObject;
		dragonShadowSprite = dragonShadow.GetComponent<OTSprite>();
		dragonShadowSprite.position = dragonShadowBegin;
		dragonShadowSprite.alpha = dragonShadowOpacity;
		// Started, not awaited, so the shadow flies while the reaction animations play.
		StartCoroutine(LaunchDragonShadow(dragonShadowSprite));
		selrorixSprite.PlayOnce(anxiousAnimationName);
		while(selrorixSprite.isPlaying && !immediate)
			yield return new WaitForSeconds(0.0f);
		if(!immediate)
			yield return new WaitForSeconds(durationAfterAnxious);
		selrorixSprite.PlayOnce(paranoAnimationName);
		while(selrorixSprite.isPlaying && !immediate)
			yield return new WaitForSeconds(0.0f);
		// The shadow may outlast its flight; the check avoids destroying an already destroyed
		// object.
		if(dragonShadowSprite)
			Destroy(dragonShadowSprite.gameObject);
		selrorixSprite.PlayLoop("confiant");
		timer = 0.0f;
		selrorix.GetShadow().gameObject.SetActive(true);
		UICutScene.Cutscene.skip.gameObject.SetActive(false);
		// This loop ignores `immediate`, so the scroll always takes `duration`; with the skip
		// button hidden it cannot be cut.
		while(timer < duration) {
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
	
	private System.Collections.IEnumerator LaunchDragonShadow(OTSprite dragonShadowSprite) {
		ShakeCam.Instance.Start(shakeIntensityDragonFlying);
		if(!immediate)
			new OTSound(soundDragonHowling);
		float timer = 0.0f;
		while(timer < dragonShadowDuration && !immediate && dragonShadowSprite) {
			// Linear, no curve: halfway through `dragonShadowDuration` the shadow sits midway
			// between begin and end.
			dragonShadowSprite.position = Vector2.Lerp(dragonShadowBegin, dragonShadowEnd, timer/dragonShadowDuration);
			timer += Time.deltaTime;
			ShakeCam.Instance.Shake();
			yield return new WaitForEndOfFrame();
		}
		// Runs after a skip too, or once Play has destroyed the shadow, so the shake started above is
		// always stopped.
		ShakeCam.Instance.End();
	}
}
