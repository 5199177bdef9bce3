/*
 * Refills lives on purchase, runs the base purchase step, then shows a localized full-life
 * message.
 */
using UnityEngine;

public class RechageLivesPurchase : Purchase
{
	protected override void OnBuy()
	{
		GlobalConfig.Instance.RechargeLives();
		base.OnBuy();
		DisplayMessageAction.DisplayMessage(Localization.Localize("info_fulllife_desc"));
	}
}
