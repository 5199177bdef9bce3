/*
 * Shows a life bar that follows the rider sprite, placed relative to the main camera. A second bar
 * shows life still to regenerate. BoostMount life events drive both bars, and the enemy-kill event
 * replays addBarTween. The handlers are subscribed in Awake and removed in OnDestroy, so events
 * stop once the panel is destroyed.
 */
using UnityEngine;

public class UIRidingBar : UIWindow {
	public UISlider lifeBar;
	public UISprite lifeBarSprite;
	
	public UISlider lifeAddBar;
	public UITweener addBarTween;
	
	public Vector2 offset;
	
	static UIRidingBar _instance;
	
	static string panelName = "RidingBarPanel";
	
	bool _display = true;
	
	public static UIRidingBar RidingBar {
		get {
			if (_instance == null)
				GameObject.Instantiate(Resources.Load("Prefabs/UI/Panels/"+panelName));
			
			return _instance;
		}
	}
	
	protected override void Awake() {
		base.Awake();
		
		_instance = this;
		
		BoostMount.EventLifeChanged += UpdateLife;
		BoostMount.EventLifeToRegenChanged += UpdateLifeAdd;
		
		SelrorixGlobal.EventEnnemyMountKilled += BumpBar;
		
		lifeAddBar.sliderValue = 0;
		lifeBar.sliderValue = 1;
	}
	
	protected override void OnDestroy() {
		
		base.OnDestroy();
		
		BoostMount.EventLifeChanged -= UpdateLife;
		BoostMount.EventLifeToRegenChanged -= UpdateLifeAdd;
		
		SelrorixGlobal.EventEnnemyMountKilled -= BumpBar;
	}
	
	// Update is called once per frame
	void Update () {
		if (_display) {
			Vector3 p = SelrorixGlobal.KGO.selrorixSprite.transform.position - Camera.main.transform.position;
			
			// The (int) cast truncates toward zero before the offset is added, so 12.7 becomes 12
			// + offset.x. This keeps the bar on whole units.
			p.x = (int)p.x+offset.x;
			p.y = (int)p.y+offset.y;
			
			p.z = 0;
			
			transform.localPosition = p;
		}
		else {
			if (gameObject.activeSelf)
				gameObject.SetActive(false);
		}
	}
	
	void UpdateLife(int value) {
		// The same ratio sets the fill and blends the color from red at 0 to green at 1.
		lifeBar.sliderValue = value/BoostMount.mountTotalLife;
		
        lifeBarSprite.color = Color.Lerp(Color.red,Color.green,value/BoostMount.mountTotalLife);
	}
	
	void UpdateLifeAdd(int value) {
		// The regen bar is limited to the space the life bar leaves empty. With life at 0.7, regen
		// can show at most 0.3, so the two never fill past the full bar.
		lifeAddBar.sliderValue = Mathf.Clamp(value/BoostMount.mountTotalLife,0,1-lifeBar.sliderValue);
		
		// The add bar's x is set to the life sprite's x scale, which in NGUI is the sprite's
		// width.
		lifeAddBar.transform.localPosition = new Vector3(lifeBarSprite.transform.localScale.x, 0,0);
	}

	void BumpBar(ABBSprite sprite) {
		// Reset restarts the tween from its start each kill, so kills close together each replay
		// it in full.
		addBarTween.Reset();
		addBarTween.Play(true);
	}
}
