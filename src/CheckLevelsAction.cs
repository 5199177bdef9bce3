/*
 * Asks every UpdateLevelWorldMap under levelGo to check its unlock, then pauses one second if any
 * of them returned true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheckLevelsAction : SimpleAction {
	[SerializeField] private GameObject levelGo;
	private UpdateLevelWorldMap[] levels;
	protected override IEnumerator Action() {
		// Components are looked up once and cached for later runs.
		if(levels == null)
			levels = levelGo.GetComponentsInChildren<UpdateLevelWorldMap>();

		bool wait = false;
		foreach(UpdateLevelWorldMap lvl in levels) {
			if(lvl.CheckUnlock())
				wait = true;
		}

		if (wait) {
			yield return new WaitForSeconds (1);
		}
	}
}
