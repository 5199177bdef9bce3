/*
 * Shows each pending stage reward in turn in the Reward window, waiting for it to close before the
 * next, then empties the pending list. rewardOpened tells CheckOpenPreScreen whether any reward
 * was shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheckRewardAction : SimpleAction {
	[SerializeField] protected SimpleUIStateSelector rewardSelector;
	[SerializeField] protected SimpleUIText quantity;
	public static bool rewardOpened = false;

	protected override IEnumerator Action() {
		// Display reward panel?
		UIWindow rewardWindow = SimpleUIManager.GetWindow("Reward");
		// Reset on each run so a previous run's value does not carry over.
		rewardOpened = false;
		// Rewards of other types are skipped but still cleared below.
		foreach(Reward reward in AchievementsMgr.stageRewardToDisplay) {
			if(reward is DiamondReward) {
				// Display
				rewardSelector.State = "diamond";
				quantity.Text = "x" + (reward as DiamondReward).iValue.ToString();
				rewardOpened = true;
				rewardWindow.Open();
				while(rewardWindow.state != EWindowState.closed)
					yield return new WaitForEndOfFrame();
			} else if(reward is BoosterReward) {
				// Display
				rewardSelector.State = (reward as BoosterReward).boosterId;
				rewardOpened = true;
				rewardWindow.Open();
				while(rewardWindow.state != EWindowState.closed)
					yield return new WaitForEndOfFrame();
			}
		}
		AchievementsMgr.stageRewardToDisplay.Clear();
	}
}
