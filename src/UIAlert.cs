/*
 * Shows one shared pop-up in three modes: a message with an OK button, a yes/no question, or a
 * loading indicator. The Alert property creates the panel from its prefab when none exists. Each
 * Open method sets the mode flags and callbacks before Open, and OnOpening then uses the flags to
 * choose which buttons and the loading object are visible. Closing runs the alert's close
 * callback, while the Yes and No buttons report their answer through the confirmation delegate and
 * then close.
 */
using UnityEngine;

public class UIAlert : UIWindow {
	
	public delegate void BoolDelegate(bool confirm);
	private static UIAlert _instance;
	private static string panelName = "AlertPanel";
	
	/// <summary>
	/// Instantiating the prefab runs its Awake, which stores the new object in _instance, so this
	/// same call can return it and later calls reuse it.
	/// </summary>
	public static UIAlert Alert { get {
		if(_instance == null) {
				UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Panels/"+panelName));
		}
		return UIAlert._instance;
	}}

	public BoolDelegate confirmation;

	public delegate void voidDelegate();
	public voidDelegate onclose;

	public UILabel label;														
	public UITexture picture;												
	public GameObject btnNo;													
	public GameObject btnYes;		
	public GameObject btnOK;	
	public GameObject loading;			

	private bool isAlert;
	private bool isLoading;
	private bool isConfirmation;
	private Event _closeEvent;
	
	protected override void Awake() {
		base.Awake();
		UIAlert._instance = this;
	}
	
	public void OpenAlert(string message, voidDelegate _onclose) {
		label.text = message;
		isAlert = true;
		isLoading = false;
		isConfirmation = false;
		confirmation = null;
		onclose = _onclose;
		Open();
	}
	/// <summary>
	/// Sets the state to opened before Close, the same state the button handlers check before they
	/// close.
	/// </summary>
	public void ForceClose() {
		state = EWindowState.opened;
		Close();
	}
	
	/// <summary>
	/// Clears onclose, so a confirmation reports only through the bool delegate.
	/// </summary>
	public void OpenConfirmation(string message, BoolDelegate confirm) {
		label.text = message;
		isAlert = false;
		isLoading = false;
		isConfirmation = true;
		confirmation = confirm;
		onclose = null;
		Open();
	}
	
	public void OpenLoadind(string message) {
		label.text = message;
		isAlert = false;
		isLoading = true;
		isConfirmation = false;
		confirmation = null;
		onclose = null;
		Open();
	}
	
	protected override void OnOpening() {
		base.OnOpening();
		btnNo.SetActive(isConfirmation);
		btnYes.SetActive(isConfirmation);
		btnOK.SetActive(isAlert);
		gameObject.transform.localPosition = new Vector3(0,0,-500);
		loading.SetActive(isLoading);
	}

	/// <summary>
	/// Only OpenAlert sets onclose, and it runs before the base close handling.
	/// </summary>
	protected override void OnClosed() {
		if(onclose != null) {
			onclose();
		}
		base.OnClosed();
	}
	/// <summary>
	/// Only in alert mode does a press on the window close it; confirmations need a button and
	/// loading stays until ForceClose.
	/// </summary>
	private void OnPress(bool pressed) {
		if(pressed && state == EWindowState.opened && isAlert) {
			this.Close();
		}
	}
	private void OnConfirm() {
		// A click while the window is not opened does nothing, so the answer is reported once.
		if(state == EWindowState.opened) {
			if(confirmation != null) {
				confirmation(true);
			}
			this.Close();
		}
	}
	private void OnCancel() {
		if(state == EWindowState.opened) {
			if(confirmation != null) {
				confirmation(false);
			}
			this.Close();
		}
	}
}
