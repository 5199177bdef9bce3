/*
 * A chest panel whose flower count rises gradually when flowers are collected, with open and
 * closed sprites, effects and sounds. The static accessor instantiates the prefab and relies on
 * Awake to store _instance. CollectFlowers adds to _flowersToAdd, and a coroutine moves that
 * amount into _initialFlowers at flowersPerSeconds, then raises EventCollectFlowersCompleted.
 * Opening the panel again applies any remainder at once. OpenChest is attached to EventOpened on
 * each opening to show the open chest and its effect.
 */
using UnityEngine;
using System.Collections;

public class UIChest : UIWindow {
	static string panelName = "ChestPanel";
	static UIChest _instance;
	public static UIChest Chest {
		get {
			Debug.Log("Getting Chest");
			if(_instance == null)
			{
				Object.Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
			}
			return _instance;
		}
	}
	public UILabel flowers;
	public UISprite _new;
	public UISprite chestOpen;
	public UISprite chestClose;
	public static event voidDelegate EventCollectFlowersCompleted;
	public static event voidDelegate EventCollectDiamondsCompleted;
	public int flowersPerSeconds;
	
	public delegate void VoidDelegate();
	public VoidDelegate ShopPressed;
	
	public static bool displayShop;
	public GameObject shopGrp;
	
	public Transform source;
	
	public bool opened;
	public GameObject fxloop;
	public GameObject fxabsorb;
	private UISpriteAnimation absorbAnimation;
	
	public static bool displayNew;

	protected override void Awake()
	{
		base.Awake();
		
		absorbAnimation = fxabsorb.GetComponent<UISpriteAnimation>();
		
		_instance = this;
		
		// The stored count is a float that grows by fractions, so it is rounded for display.
		flowers.text = TextFormatter.FormatNumber(Mathf.RoundToInt(_initialFlowers));
		
		opened = false;
		
		EventOpened += OpenChest;
	}

	void DisplayFlowers (int value)
	{
		flowers.text = TextFormatter.FormatNumber(value);
	}
	
	/// <summary>
	/// Sets the base count. Flowers still pending in _flowersToAdd are kept and added on top later.
	/// </summary>
	public void SetCurrencies(int iflowers, int idiamonds)
	{
		_initialFlowers = iflowers;
		
		flowers.text = TextFormatter.FormatNumber(Mathf.RoundToInt(_initialFlowers));
	}
	
	float _flowersToAdd;
	float _initialFlowers;
	
	protected override void OnOpening(){
		Debug.Log("Opening Chest");
		base.OnOpening();
		
		fxloop.SetActive(false);
		fxabsorb.SetActive(false);
		
		chestOpen.enabled = false;
		chestClose.enabled = true;
		
		_new.enabled = displayNew;

		// Flowers still counting up are applied at once, so each opening starts showing the full
		// total.
		_initialFlowers += _flowersToAdd;
		_flowersToAdd = 0;
		
		addingFlowers = false;
		
		flowers.text = TextFormatter.FormatNumber(Mathf.RoundToInt(_initialFlowers));
		
		// The shop group follows the static displayShop flag, which is read on each opening.
		shopGrp.SetActive(displayShop);
		
		// OpenChest removes itself after one call; it is removed first so that the one Awake added,
		// or one left by an opening that never completed, does not play the chest-open effect twice.
		EventOpened -= OpenChest;
		EventOpened += OpenChest;
		
		UpdateShopNotification();
		
		Debug.Log("shop Openened");
	}
	
	void OnShopPressed()
	{
		if(ShopPressed != null)
		{
			ShopPressed();
		}
	}
	
	void OpenChest ()
	{
		// Detaches itself, so the open effect and sound run only once per attachment.
		EventOpened -= OpenChest;
		
		chestOpen.enabled = true;
		chestClose.enabled = false;
		
		fxloop.SetActive(true);
		
		new OTSound("result_reward_box_open");
	}
	
	protected override void OnClosing()
	{
		base.OnClosing();
		
		chestOpen.enabled = false;
		chestClose.enabled = true;

		new OTSound("result_reward_box_close");
	}
	
	bool addingFlowers = false;
	IEnumerator CollectFlowers()
	{
		addingFlowers = true;
		while(_flowersToAdd > 0)
		{
			// Adds flowersPerSeconds scaled by frame time, capped at what remains. At 100 per
			// second and deltaTime 0.02 this adds 2; with 1.5 left it adds 1.5 and the loop ends.
			float flowersDelta = flowersPerSeconds*Time.deltaTime;
			if(_flowersToAdd-flowersDelta <= 0)
				flowersDelta = _flowersToAdd;
			
			_initialFlowers += flowersDelta;
			_flowersToAdd -= flowersDelta;
			
			flowers.text = TextFormatter.FormatNumber(Mathf.RoundToInt(_initialFlowers));
			
			yield return new WaitForFixedUpdate();
		}
		if(EventCollectFlowersCompleted != null) EventCollectFlowersCompleted();
		
		addingFlowers = false;
	}
	
	bool asborbing = false;
	IEnumerator Absorbing()
	{
		asborbing = true;
		
		fxloop.SetActive(false);
		fxabsorb.SetActive(true);
		
		// The animation is restarted, and the loop effect returns only after it stops playing.
		absorbAnimation.Reset();
		new OTSound("chest_absorb");
		while(absorbAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		
		fxabsorb.SetActive(false);
		fxloop.SetActive(true);
		
		asborbing = false;
	}
	
	public void Absorb(){
		
		// A call during absorption restarts it from the beginning.
		if(asborbing) StopCoroutine("Absorbing");
		StartCoroutine("Absorbing");
	}
	
	public void CollectFlowers(int value)
	{
		_flowersToAdd += value;
		
		// Only one counting coroutine runs; value added while it runs lengthens its loop.
		if(!addingFlowers)
			StartCoroutine("CollectFlowers");
	}
	
	public GameObject itemNotification;
	public UILabel numItems;
	
	private void UpdateShopNotification(){
		itemNotification.SetActive(false);
	}
}
