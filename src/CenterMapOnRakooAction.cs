/*
 * Brings a target into view on the scrollable map: rakoo by default, or on a retry the child of
 * levels named by the active level's id, if one exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Centers the game-screen's map on Rakoo, or on the active level when retrying.
/// </summary>
public class CenterMapOnRakooAction : SimpleAction {
	[SerializeField] private Transform rakoo, levels;
	[SerializeField] private ScrollableArea scrollable;
	[SerializeField] private float scrollSpeed = 500;

	// METHODS
	// ----------------------------------------------------------------------
	protected override IEnumerator Action() {
		Transform target = rakoo;
		if (LevelsMgr.isRetrying) {
			Transform level = levels.FindChild (LevelsMgr.activeLevel.id);
			if (level != null)
				target = level;
		}
		if (scrollSpeed > 0) {
			yield return StartCoroutine (scrollable.MoveTo (target.localPosition, scrollSpeed));
		} else {
			// Zero or negative speed snaps at once; x is negated but y is not.
			scrollable.scrollPosition = new Vector2(-target.localPosition.x, target.localPosition.y); 
		}
	}
}
