/*
 * Runs the world-map tutorials in a fixed order, each only if its condition holds and
 * DisplayTutorial returns true, then waits frame by frame until the close callback clears wait.
 * Closing any tutorial sets tutorialOpened, which CheckOpenPreScreen reads to hold back the
 * Boosters window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheckTutorialWorldMapAction : SimpleAction {
	[SerializeField] protected SimpleAction moreLivesAction;
	[SerializeField] protected SimpleAction shopAction;
	private bool wait;
	public static bool tutorialOpened = false;

	protected override IEnumerator Action() {
		tutorialOpened = false;

		if(DisplayTutorialAction.DisplayTutorial("worldmap", this.onCloseTuto)) {
			wait = true;
			while (wait)
				yield return new WaitForEndOfFrame ();
		}

		if(DisplayTutorialAction.DisplayTutorial("lifebar", this.onCloseTuto)) {
			wait = true;
			while (wait)
				yield return new WaitForEndOfFrame ();
		}

		// The lock check runs first, so DisplayTutorial is not called while the level is locked.
		if(!LevelsMgr.GetLevelById("1_b1").Locked && DisplayTutorialAction.DisplayTutorial("bonus", this.onCloseTuto)) {
			wait = true;
			while (wait)
				yield return new WaitForEndOfFrame ();
		}

		if(!LevelsMgr.GetLevelById("1_boss").Locked && DisplayTutorialAction.DisplayTutorial("boss", this.onCloseTuto)) {
			wait = true;
			while (wait)
				yield return new WaitForEndOfFrame ();
		}

		if(GlobalConfig.Instance.Lives <= 0 && DisplayTutorialAction.DisplayTutorial("pressheartplus", this.onCloseTuto)) {
			wait = true;
			while (wait)
				yield return new WaitForEndOfFrame ();

			// The follow-up action runs only after the tutorial has closed.
			moreLivesAction.Do();
		}


		// Shown once the flower count reaches the price of the hat_cowboy custom.
		if(GlobalConfig.Instance.Flowers >= CustomsMgr.GetCustomById("hat_cowboy").Price && DisplayTutorialAction.DisplayTutorial("hat", this.onCloseTuto)) {
			wait = true;
			while (wait)
				yield return new WaitForEndOfFrame ();

			shopAction.Do();
		}
	}
	void onCloseTuto() {
		tutorialOpened = true;
		wait = false;
	}

}
