/*
 * Shows a single reward as an icon and an amount, then flies it into the chest. Setting Reward
 * clears the collected flag, fills in the icon and text, and opens the widget with the display
 * tween. Closing sends collectTween to the chest's source point and then calls CollectDone.
 * CollectDone credits flowers, makes the chest absorb, parks the widget, marks it closed and may
 * destroy it. CollectNow skips the flight.
 */
using UnityEngine;
using System.Collections;

public class UIRewardWidget : UIWindow {
	
	public UILabel description;
	public UISprite icon;
	
	
	
	
	public TweenPosition collectTween;
	public TweenPosition displayTween;
	
	public bool destroyOnCollect = true;
	public bool addToChest = true;
	
	public Transform target {
		get { 
			return UIChest.Chest.source;
		}
	}
	
	void Refresh() {
		
		icon.spriteName = _reward.icon;
		// The text is chosen by exact runtime type, so a subclass of these reward types leaves the
		// previous text in place.
		if (Reward.GetType() == typeof(FlowerReward))
			description.text = TextFormatter.FormatNumber((Reward as FlowerReward).iValue);
		else if (Reward.GetType() == typeof(DiamondReward))
			description.text = TextFormatter.FormatNumber((Reward as DiamondReward).iValue);
		else if (Reward.GetType() == typeof(ConsumableReward))
			description.text = TextFormatter.FormatNumber((Reward as ConsumableReward).quantity);
		
		Open();
	}
	
	protected override void OnOpening() {
		base.OnOpening();
		displayTween.Reset();
	}
	
	Reward _reward;
	
	public Reward Reward {
		get { return _reward; }
		set { 
			_reward = value;
			collected = false;
			Refresh();
		}
	}
	
	bool immediate;
	bool collected;
	
	protected override IEnumerator Closing() {
		collectTween.Reset();
		// The chest's world position is converted into the tween parent's local space, because the
		// tween's to value is a local position. One unit is then taken off z.
		collectTween.to = collectTween.transform.parent.InverseTransformPoint(UIChest.Chest.source.position) - new Vector3(0,0,1);
		collectTween.Play(true);
		
		yield return new WaitForSeconds(collectTween.duration);
		CollectDone();
		OnClosed();
	}
	
	protected override IEnumerator Opening() {
		if (!immediate) {
			displayTween.Reset();
			displayTween.Play(true);
			yield return new WaitForSeconds(displayTween.duration);
		}
		// Both callbacks fire whether or not the tween ran, so OpenImmediate finishes in the same
		// frame.
		OnOpened();
		OnCompleted();
	}
	
	public void OpenImmediate() {
		immediate = true;
		Open();
	}
	
	public override void Open() {
		immediate = false;
		base.Open();
	}
	
	public void CollectNow() {
		CollectDone();
	}
	
	void CollectDone() {
		// The collected flag makes flowers count once, even when CollectNow and Closing both reach
		// this method on a widget that is not destroyed.
		if (Reward.GetType() == typeof(FlowerReward) && !collected) {
			collected =  true;
			if (addToChest)
				UIChest.Chest.CollectFlowers((Reward as FlowerReward).iValue);
		}
		else if (Reward.GetType() == typeof(DiamondReward) && !collected) {
			collected = true;
		}
		
		UIChest.Chest.Absorb();
		
		// The widget is moved to local x 2048 rather than hidden, so it can be reused when
		// destroyOnCollect is false.
		transform.localPosition = new Vector3(2048,0,0);
				
		state = EWindowState.closed;
		
		if (destroyOnCollect)
			Destroy(gameObject);
	}
}
