/*
 * Replaces the WorldMap window with Boosters unless a tutorial or reward was shown, provided an
 * unlocked level awaits display or a retry is underway.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheckOpenPreScreen : SimpleAction {

	protected override IEnumerator Action() {

		// Display booster panel
		if(!CheckTutorialWorldMapAction.tutorialOpened && !CheckRewardAction.rewardOpened) {
			if(LevelsMgr.levelsUnlockedToDisplay.Count > 0) {
				// Only the first pending id is used, and the list is left unchanged here.
				string id = LevelsMgr.levelsUnlockedToDisplay[0];
				LevelsMgr.activeLevel = LevelsMgr.GetLevelById(id);
				// The world id takes only the first character of the level id, so "3_8" gives
				// "w3".
				LevelsMgr.activeWorld = LevelsMgr.GetWorldById("w" + id[0]);
				SimpleUIManager.CloseWindow("WorldMap");
				SimpleUIManager.OpenWindow("Boosters");
			} else if(LevelsMgr.isRetrying) {
				SimpleUIManager.CloseWindow("WorldMap");
				SimpleUIManager.OpenWindow("Boosters");
			}
		}

		yield break;
	}
}
