/*
 * Runs CheckUnlock on every UpdateMetagoal under metagaolGo, then waits four seconds if at least
 * one returned true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheckMetagoalsAction : SimpleAction {
	[SerializeField] private GameObject metagaolGo;
	private UpdateMetagoal[] metagoals;
	protected override IEnumerator Action() {
		// The lookup runs once; later runs reuse the cached array.
		if(metagoals == null)
			metagoals = metagaolGo.GetComponentsInChildren<UpdateMetagoal>();

		bool wait = false;
		foreach(UpdateMetagoal meta in metagoals) {
			if(meta.CheckUnlock())
				wait = true;
		}

		if (wait) {
			yield return new WaitForSeconds (4);
		}
	}
}
