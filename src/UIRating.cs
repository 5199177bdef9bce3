/*
 * Shows a localized prompt asking the player to rate the game, with rate, remind-later and decline
 * buttons. Each handler calls the caller-supplied delegate for its button when one is set, then
 * closes the panel. Callers get the panel through the Rating property and assign the delegates
 * themselves.
 */
using UnityEngine;

public class UIRating : UIWindow {

	public delegate void voidDelegate();
	
	// SINGLETON =================================================================
	private static UIRating _instance;
	/// <summary>
	/// Creates the panel from its prefab on first access, the same way as the pets panel.
	/// </summary>
	public static UIRating Rating {
		get {
			if(_instance == null) {
				Instantiate(Resources.Load("Prefabs/UI/Panels/"+panelName));
			}
			return _instance;
		}
	}
	
	private static string panelName = "RatingPanel";
	
	// PUBLIC =====================================================================
	public voidDelegate onRatePressed;
	public voidDelegate onNoPressed;
	public voidDelegate onLaterPressed;
	
	public UILabel	label;
	public UILabel	labelNo;
	public UILabel	labelYes;
	public UILabel	labelLater;
	
	// INITIALIZE ==================================================================
	protected override void Awake () {
		base.Awake ();
		_instance = this;
	}
	
	void Start() {
		labelNo.text = Localization.Localize("rating_cancel");
		labelLater.text = Localization.Localize("rating_remind");
		labelYes.text = Localization.Localize("rating_rate");
		label.text = Localization.Localize("rating_message");
	}

	protected override void OnOpening() {
		transform.localPosition = new Vector3(0, 0, -500);
	}
	
	// DELEGATES =====================================================================
	private void OnRatePressed() {
		// Handles presses only while the panel is fully open, so extra presses during closing
		// neither call the delegate again nor close twice.
		if(state == EWindowState.opened) {
			if(onRatePressed != null)
				onRatePressed();
			
			Close();
		}
	}
	
	private void OnNoPressed() {
		if(state == EWindowState.opened) {
			if(onNoPressed != null)
				onNoPressed();
			
			Close();
		}
	}
	
	private void OnLaterPressed() {
		if(state == EWindowState.opened) {
			if(onLaterPressed != null)
				onLaterPressed();
			
			Close();
		}
	}
}
