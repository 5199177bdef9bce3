using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheckRakooAction : SimpleAction {
	public UpdateRakooWorldmap rakoo;

	protected override IEnumerator Action() {
		// Waits only when Rakoo actually moves.
		if(rakoo.CheckMoveRakoo())
			// wait 2 seconds for the end of the animation
			yield return new WaitForSeconds(2);
		else {
			yield break;
		}
	}
}
