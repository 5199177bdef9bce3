/*
 * Shows the booster tutorial when some pet is available and the cooldown tutorial when some pet
 * has quantity below one, waiting for each to close before continuing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheckTutorialBoosterAction : SimpleAction {

	private bool wait;

	protected override IEnumerator Action() {
		// Both flags are read before any tutorial opens.
		bool boosterAvailble = ItemsMgr.ItemsList.Find (i => i is PetItem && (i as PetItem).Available) != null;
		bool cooldown = ItemsMgr.ItemsList.Find (i => i is PetItem && (i as PetItem).Quantity < 1) != null;

		if(boosterAvailble && DisplayTutorialAction.DisplayTutorial("booster", this.onCloseTuto)) {
			wait = true;
			while (wait)
				yield return new WaitForEndOfFrame ();
		}

		if(cooldown && DisplayTutorialAction.DisplayTutorial("cooldown", this.onCloseTuto)) {
			wait = true;
			while (wait)
				yield return new WaitForEndOfFrame ();
		}
	}
	void onCloseTuto() {
		wait = false;
	}
}
