/*
 * Queues rewards announced by AchievementsMgr.EventDisplayReward and shows them one at a time on a
 * panel that stays disabled between shows. Update starts the display coroutine only while the
 * displaying flag is false, and the coroutine clears the flag when it ends. The static accessor loads
 * the panel prefab on demand, and the new copy's Awake sets _instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class UIRewardUpdate : UIWindow {
	
	static UIRewardUpdate _instance;
	
	public UISprite icon;
	public UILabel descr;
	public float delay;
	
	UIPanel panel;
	
	static string panelName = "RewardUpdatePanel";
	/// <summary>
	/// Instantiate runs Awake on the new object at once, so _instance is already set when this
	/// getter returns it.
	/// </summary>
	public static UIRewardUpdate RewardUpdate {
		get {
			if (_instance == null) {
				Instantiate(Resources.Load("Prefabs/UI/Panels/"+panelName));
			}
			return _instance;
		}
		
	}
	
	protected override void Awake() {
		base.Awake();
		// The panel works with its object active; only the UIPanel is off between shows.
		gameObject.SetActive(true);
				
		_instance = this;
		
		panel = gameObject.GetComponent<UIPanel>();
		panel.enabled = false;
		
	}
	
	// Use this for initialization
	void Start () {
		AchievementsMgr.EventDisplayReward += RefreshView;

	}
	
	bool displaying;
	
	List<Reward> Queue = new List<Reward>();
	
	void Update () {
		// Rewards that arrive during a show wait here in arrival order until displaying is cleared.
		if (Queue.Count > 0 && !displaying) {
			displaying = true;
			panel.enabled = true;
			StartCoroutine(display(Queue[0]));
			Queue.RemoveAt(0);
		}
	}
	
	IEnumerator display(Reward reward) {
		new OTSound("ingame_diamond_reward");
		icon.spriteName = reward.icon;
		descr.text = reward.description;
		openingTween.Play(true);
		// The reward stays up for the tween's length plus delay, for example 0.5 + 2 = 2.5
		// seconds.
		yield return new WaitForSeconds(openingTween.duration+delay);
		openingTween.Play(false);
		// Clearing displaying lets the next Update take the next queued reward.
		displaying = false;
		panel.enabled = false;
	}
	
	void RefreshView (Reward reward) {
		Queue.Add(reward);
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		AchievementsMgr.EventDisplayReward -= RefreshView;
	}
}
