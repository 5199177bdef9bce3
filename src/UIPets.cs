/*
 * Shows one widget per PetItem in ItemsMgr.ItemsList at the start of a run and lets the player
 * take one, then slides the other widgets out and closes. OnOpening binds pets to widgets that
 * already exist or are created from a prefab, Opening slides them in, and Update closes the panel
 * on its own after openDuration. OnRelease picks a path for the tapped pet: use one from stock,
 * buy it, or open the store. A purchase finishes in OnConsumableBought, and a store visit returns
 * through OnIAPClosed. The flags shopOpen, waitForBuy and viewSelected are shared across these
 * calls and gate both the timer and further taps.
 */
using UnityEngine;
using System.Collections;

public class UIPets : UIWindow {
	
	// SINGLETON ==================================================
	private static UIPets _instance;
	/// <summary>
	/// Creates the panel from its prefab when no instance exists; this relies on the prefab's
	/// Awake, which runs inside Instantiate, to set _instance before it is returned.
	/// </summary>
	public static UIPets Pets {
		get {
			if(_instance == null) {
				Instantiate(Resources.Load("Prefabs/UI/Panels/"+panelName));
			}
			return _instance;
		}
	}
	
	private static string panelName = "PetsPanel";
	
	// PUBLIC ==================================================
	public Transform viewsParent;
	public float	openDuration;
	
	// PRIVATE ==================================================
	private bool shopOpen;
	private UIPetView[] petViews;
	private float timer;
	
	private UIPetView selectedView;
	private bool waitForBuy;
	private bool viewSelected;
	private string freePetId;
	
	// INITIALIZE ==================================================
	protected override void Awake () {
		base.Awake ();
		_instance = this;
	}
	
	/// <summary>
	/// freePetId must be set before Open so OnOpening sees it; null or empty means no free offer.
	/// </summary>
	public void Open(string petId) {
		freePetId = petId;
		Open();
	}
	
	protected override void OnOpening() {
		base.OnOpening();
		
		selectedView = null;
		shopOpen = false;
		viewSelected = false;
		waitForBuy = false;
		
		timer = 0.0f;
		
		// This first fetch lets widgets already under viewsParent be reused before any new ones
		// are created.
		petViews = viewsParent.GetComponentsInChildren<UIPetView>();
		
		transform.localPosition = new Vector3(0, 0, -100);
		
		int i = 0;
		foreach(Item item in ItemsMgr.ItemsList) {
			if(item is PetItem) {
				PetItem pet = item as PetItem;
				
				if(petViews.Length > i) {
					petViews[i].Pet = pet;
					petViews[i].Selected = false;
					petViews[i].OnRelease = OnRelease;
					// Stacks widgets 160 units apart: index 0 at y 240, index 1 at 80, index 2 at
					// -80.
					petViews[i].SetInitPos(new Vector3(160, 240 - 160*i, 0));
					petViews[i].IsPromo = (pet.id == freePetId);
					// While a free pet is offered, only that pet can be selected.
					petViews[i].IsSelectable = (string.IsNullOrEmpty(freePetId) || pet.id == freePetId);
				} else {
					GameObject go = Instantiate(Resources.Load("Prefabs/UI/Widget/PetWidget")) as GameObject;
					go.transform.parent = viewsParent;
					go.transform.localScale = new Vector3(1, 1, 1);
					
					UIPetView petWidget = go.GetComponent<UIPetView>();
					petWidget.SetInitPos(new Vector3(160, 240 - 160*i, 0));
					if(petWidget) {
						petWidget.Pet = pet;
						petWidget.Selected = false;
						petWidget.OnRelease = OnRelease;
						petWidget.IsPromo = (pet.id == freePetId);
						petWidget.IsSelectable = (string.IsNullOrEmpty(freePetId) || pet.id == freePetId);
					}
				}
				++i;
			}
		}
		
		// Fetches again so new widgets are included, then hides the ones past the last bound
		// index.
		petViews = viewsParent.GetComponentsInChildren<UIPetView>();
		while(i<petViews.Length) {
			petViews[i].gameObject.SetActive(false);
			++i;
		}
	}
	
	/// <summary>
	/// Only the last MoveIn is awaited, so all widgets move in together and OnOpened fires when the
	/// last one finishes.
	/// </summary>
	protected override IEnumerator Opening(){
		for (int i = 0; i < petViews.Length; ++i){
			if(i < petViews.Length-1)
				StartCoroutine(petViews[i].MoveIn());
			else
				yield return StartCoroutine(petViews[i].MoveIn());
		}
		
		OnOpened();
	}
	
	protected override IEnumerator Closing() {
		if(!viewSelected) {
			for (int i = 0; i < petViews.Length; ++i){
				StartCoroutine(petViews[i].MoveOut());
			}
		} else {
			StartCoroutine(selectedView.MoveOut());
		}
		
		yield return new WaitForSeconds(1);
		
		OnClosed();
	}
	
	void	Update () {
		if(state == EWindowState.opened 
			&& !shopOpen
			&& !waitForBuy
			&& string.IsNullOrEmpty(freePetId)) {
			timer += Time.deltaTime;
			// Disables the colliders so no tap can reach OnRelease while the panel closes.
			if(timer > openDuration) {
				for(int i=0; i<petViews.Length; ++i)
					petViews[i].collider.enabled = false;
				Close();
			}
		}
	}
	
	private void OnRelease(UIPetView view) {
		if(!viewSelected && state == EWindowState.opened) {
			// After a free pet is taken, the timer is set to two seconds before openDuration and
			// freePetId is cleared, which lets Update run again. With openDuration 5, the timer
			// becomes 3 and the panel closes two seconds later.
			if(view.Pet.id == freePetId) {
				viewSelected = true;
				view.Selected = true;
				view.Pet.UseForFree();
				selectedView = view;
				CloseAllViewButSelected();
				timer = openDuration - 2.0f;
				freePetId = null;
			} else if(view.Pet.Available) {
				viewSelected = true;
				selectedView = view;
				if(view.Pet.Quantity > 0) {
					view.Selected = true;
					view.Pet.Use();
					CloseAllViewButSelected();
				} else if(view.Pet.Affordable) {
					waitForBuy = true;
					ShopGood.EventGoodBought += OnConsumableBought;
					view.Pet.Buy();
				} else {
					DisplayIAP();
				}
			}
		}
	}
	
	private void CloseAllViewButSelected() {
		for (int i = 0; i < petViews.Length; ++i){
			if(petViews[i] != selectedView) {
				StartCoroutine(petViews[i].MoveOut());
			}
		}
	}

	/// <summary>
	/// Hides the widgets and calls SelrorixGlobal.KGO.Pause() while the store is shown; OnIAPClosed
	/// reverses both.
	/// </summary>
	private void DisplayIAP() {
		shopOpen = true;
		SelrorixGlobal.KGO.Pause();
		
		viewsParent.gameObject.SetActive(false);
		
		UIShop.Shop.EventCompleted += OnIAPClosed;
		UIShop.Shop.OpenSpecialShop(new System.Type[]{}, typeof(Purchase));
	}
	
	private void OnIAPClosed() {
		viewsParent.gameObject.SetActive(true);
		
		UIShop.Shop.EventCompleted -= OnIAPClosed;
		
		UIShop.Shop.Close();
		
		// If funds are now enough, the buy is retried; otherwise the selection is cleared so the
		// player can tap again.
		if(selectedView && selectedView.Pet.Affordable) {
			waitForBuy = true;
			ShopGood.EventGoodBought += OnConsumableBought;
			selectedView.Pet.Buy();
		} else {
			viewSelected = false;
			selectedView = null;
		}
		
		SelrorixGlobal.KGO.Resume();
		shopOpen = false;
	}
	
	private void OnConsumableBought(ShopGood good) {
		// Ignores goods other than the selected pet and stays subscribed until that pet arrives.
		if(good == selectedView.Pet) {
			selectedView.Selected = true;
			ShopGood.EventGoodBought -= OnConsumableBought;
			selectedView.Pet.Use();
			CloseAllViewButSelected();
			waitForBuy = false;
		}
	}
}
