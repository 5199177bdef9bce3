/*
 * Scrolls the view and the hero from their start to their end positions over duration, each shaped
 * by its own curve, then snaps both to the end values; nothing here checks immediate.
 */
using UnityEngine;
using System.Collections;

public class CutSceneIntro : CutScene
{	
	public override IEnumerator Play()
	{
		SelrorixGlobal.StartWorldMusic();

		selrorixSprite.position = selrorixStart;
		view.position = viewStart;

		float timer = 0f;

		while (timer < duration)
		{  
			view.position = Vector2.Lerp(viewStart, viewEnd, scrollingCurve.Evaluate(timer/duration));
			view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);

			selrorixSprite.position = Vector2.Lerp(selrorixStart, selrorixEnd, selrorixCurve.Evaluate(timer/duration));

			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		view.position = viewEnd;
		selrorixSprite.position = selrorixEnd;
	}
}
