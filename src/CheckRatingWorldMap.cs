/*
 * Forces the rating prompt when any level completion waiting to be displayed matches one of the
 * twelve listed level ids, by setting UniRate's event count to its prompt threshold and then
 * logging an event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Checks if display the UniRate popup.
/// </summary>
public class CheckRatingWorldMap : SimpleAction {

	protected override IEnumerator Action() {
		if(DeviceInfo.IsAmazon) {
			// Forget about UniRate on Amazon : it doesn't allow to ask for ratings anyway
			yield break;
		}

		// The Count check skips the id lookups on an empty list, and the null check covers a
		// missing UniRate instance.
		if(LevelsMgr.levelsCompletedToDisplay.Count > 0 && UniRate.Instance != null) {
			if(LevelsMgr.levelsCompletedToDisplay.Contains("1_4") ||
			   LevelsMgr.levelsCompletedToDisplay.Contains("1_8") ||
			   LevelsMgr.levelsCompletedToDisplay.Contains("1_11") ||
			   LevelsMgr.levelsCompletedToDisplay.Contains("2_4") ||
			   LevelsMgr.levelsCompletedToDisplay.Contains("2_8") ||
			   LevelsMgr.levelsCompletedToDisplay.Contains("2_11") ||
			   LevelsMgr.levelsCompletedToDisplay.Contains("3_4") ||
			   LevelsMgr.levelsCompletedToDisplay.Contains("3_8") ||
			   LevelsMgr.levelsCompletedToDisplay.Contains("3_11") ||
			   LevelsMgr.levelsCompletedToDisplay.Contains("4_4") ||
			   LevelsMgr.levelsCompletedToDisplay.Contains("4_8") ||
			   LevelsMgr.levelsCompletedToDisplay.Contains("4_11")) {
				// eventCount is overwritten rather than incremented, so whatever count was reached
				// before is discarded.
				UniRate.Instance.eventCount = UniRate.Instance.eventsUntilPrompt;
				UniRate.Instance.LogEvent(true);
			}
		}
		yield break;
	}
}
