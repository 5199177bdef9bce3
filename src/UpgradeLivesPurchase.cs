using UnityEngine;

/// <summary>
/// Bought once the current life limit already reaches this purchase's cap, so a lower upgrade reads
/// as bought after a higher one.
/// </summary>
public class UpgradeLivesPurchase : Purchase {

	public int _maxLives;
	private bool restoring;

	public override bool Bought {
		get { return GlobalConfig.Instance.MaxLives >= _maxLives; }
	}

	public override bool Buyable {
		get { return !Bought; }
	}

	protected override void OnBuy() {
		// Only raises the limit; buying a smaller upgrade never lowers a larger one already owned.
		if(GlobalConfig.Instance.MaxLives < _maxLives) {
			GlobalConfig.Instance.MaxLives = _maxLives;
		}

		base.OnBuy();

		if(!restoring) {
			// Feedback
			DisplayMessageAction.DisplayMessage(Localization.Localize("info_upgradelife_desc"));
		}
	}

	// Overriding Restore to know when a purchase is restored, in order to not display any feedback (as a real buy would do)
	// ----------------------------------------------------------------------
	public override void Restore() {
		// Flag stays set only for the duration of base.Restore, so OnBuy skips the feedback
		// message during a restore.
		restoring = true;

		base.Restore();

		restoring = false;
	}
}
