using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuyGoodAction : SimpleAction {
	[SerializeField] protected string _itemID;
	[SerializeField] protected SimpleAction onBuySucceedAction;										// Action to perform when the buy won
	[SerializeField] protected SimpleAction onBuyFailedNoFlowerAction, onBuyFailedNoDiamondAction;		// Action to perform when the buy failed (typically displaying a popup)
	private bool wait;
	/// <summary>
	/// Reset because the same action instance can run again after an earlier run.
	/// </summary>
	protected override IEnumerator Action() {
		wait = false;

		// Get the good to buy
		ShopGood item = ShopGood.GetGoodById(_itemID);
		if(item != null) {
			// Buy
			if(item.Buy()) {
				// Execute any on buy succeed action
				if(onBuySucceedAction != null) {
					// Set before DoRecursive so a callback returning synchronously clears it and
					// the loop below does not spin forever.
					wait = true;
					onBuySucceedAction.DoRecursive(this.onReturned);
					while (wait)
						yield return new WaitForEndOfFrame ();
				}
			} else {
				// What were we trying to buy?
				switch (item.Currency) {
					// Didn't have enough flowers!
					case ECurrency.flower:
						if(onBuyFailedNoFlowerAction != null) {
							wait = true;
							onBuyFailedNoFlowerAction.DoRecursive(this.onReturned);
						}
						break;

					// Didn't have enough diamonds!
					case ECurrency.diamond:
						if(onBuyFailedNoDiamondAction != null) {
							wait = true;
							onBuyFailedNoDiamondAction.DoRecursive(this.onReturned);
						}
						break;
				}

				// When the currency matches neither case or no failure action is set, wait is
				// false and this exits at once.
				while (wait)
					yield return new WaitForEndOfFrame ();
			}
		}
	}
	/// <summary>
	/// Callback passed to the chained actions; ends the frame-by-frame wait.
	/// </summary>
	void onReturned() {
		wait = false;
	}
}
