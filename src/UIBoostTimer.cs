/*
 * Shows the active boost's icon and a bar of its remaining time. The static accessor instantiates
 * the panel prefab when no instance exists and relies on the new instance's Awake having stored
 * itself in _instance. OnOpening picks the icon from the boost type and level. Update refreshes
 * the bar each frame and closes the window once no boost is active. Two global events drive a
 * second bar for the mount's life to regenerate and a bump tween.
 */
using UnityEngine;

public class UIBoostTimer : UIWindow {
	
	static string panelName = "BoostTimerPanel";
	static UIBoostTimer _instance;
	public static UIBoostTimer BoostTimer {
		get {
			if(_instance == null)
			{
				// The Instantiate result is not kept; the return value comes only from Awake
				// setting _instance.
				Object.Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
			}
			return _instance;
		}
	}

	public UISprite icon;
	public UISlider timeBar;
	public UISprite timeBarSprite;
	public UISlider timeAddBar;
	public UITweener addBarTween;
	public Vector2 offset;

	protected override void Awake ()
	{
		base.Awake ();
		_instance = this;
		
		// These handlers are attached for the panel's whole lifetime, even while it is closed, and
		// are detached in OnDestroy.
		SelrorixGlobal.EventEnnemyMountKilled += BumpBar;
		BoostMount.EventLifeToRegenChanged += UpdateLifeAdd;
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		BoostMount.EventLifeToRegenChanged -= UpdateLifeAdd;
		SelrorixGlobal.EventEnnemyMountKilled -= BumpBar;
	}
	
	bool dirtyIcon = false;
	protected override void OnOpening ()
	{
		base.OnOpening ();
	
		if(Boost.CurrentBoost != null)
		{
			string level = Boost.CurrentBoost.level.ToString();

			if(Boost.CurrentBoost is BoostAimant)
				icon.spriteName = "power_magnet_" + level;
			else if (Boost.CurrentBoost is BoostDash)
			{
				if(LevelsMgr.activeWorld != null && LevelsMgr.activeWorld.id == "w3")
					icon.spriteName = "power_broom_" + level;
				else
					icon.spriteName = "power_dash_" + level;
			}
			else if (Boost.CurrentBoost is BoostLove)
				icon.spriteName = "power_love_" + level;
			else if (Boost.CurrentBoost is BoostMount)
				icon.spriteName = "power_mount_" + level;
			
			// MakePixelPerfect runs in the next Update through this flag, not right after the
			// sprite name changes.
			dirtyIcon = true;
		}
		
		timeAddBar.sliderValue = 0;
	}

	void Update () {
		if(dirtyIcon)
		{
			icon.MakePixelPerfect();
			dirtyIcon = false;
		}
		
		if(Boost.CurrentBoost != null){
			
			// The bar shows the fraction of time left: TimeLeft 3 of Duration 12 gives 0.25, and
			// the bar colour is a quarter of the way from red to green.
			float factor = Boost.CurrentBoost.TimeLeft/Boost.CurrentBoost.Duration;
			timeBar.sliderValue = factor;
			
			timeBarSprite.color = Color.Lerp(Color.red, Color.green, timeBar.sliderValue);
		}
		else{
			timeBar.sliderValue = 0;
			timeAddBar.sliderValue = 0;
			Close();
		}
	}
	
	void UpdateLifeAdd (int value)
	{
			// The add bar is clamped to the room left by the time bar, so together they never pass
			// a full slider. It is placed at an x equal to the time bar sprite's x scale, on the
			// time bar's y.
			timeAddBar.sliderValue = Mathf.Clamp(value/BoostMount.mountTotalLife, 0, 1-timeBar.sliderValue);
			timeAddBar.transform.localPosition = new Vector3(timeBarSprite.transform.localScale.x, timeBar.transform.localPosition.y, 0);
	}
	
	void BumpBar (ABBSprite sprite)
	{
		// Only the mount boost reacts to a kill. The tween is reset before playing, so repeated
		// kills restart it.
		if (Boost.CurrentBoost is BoostMount)
		{
			addBarTween.Reset();
			addBarTween.Play(true);
		}
	}
}
