/*
 * Scales a carousel item by its selectability and fades it in each time it is enabled. It sends
 * taps and drags to its carousel, or sends taps to its own delegate when no carousel is set.
 */
using UnityEngine;

public class UICarousselElement : MonoBehaviour {

	public delegate void UICarousselElementDelegate(UICarousselElement lmt);
	private UIPanel panel;

	public UICarousselElementDelegate OnElementPressed; 
	public UICaroussel Caroussel { get; set; }
	private bool dragged = false;
	private float _selectability = 1;
	public float Selectability {
		get {
			return _selectability;
		}
		set {
			_selectability = value;
			Refresh();
		}
	}
	
	private bool fadingIn = true;
	
	protected virtual void Awake() {
		panel = GetComponent<UIPanel>();
	}
	
	/// <summary>
	/// Alpha follows selectability only after the fade-in, so a change during the fade does not cut
	/// it short.
	/// </summary>
	protected virtual void Refresh() {
		transform.localScale = Vector3.one * Selectability;
		if(!fadingIn) {
			panel.alpha = Selectability;
		}
		
	}
	private void OnEnable() {
		fadingIn = true;
		panel.alpha = 0.1f;
	}

	/// <summary>
	/// On release, a drag ends the carousel's press, and a tap is reported as a selection.
	/// </summary>
	private void OnPress(bool pressed) {
		if(!pressed) {
			if(dragged && Caroussel != null) {
				Caroussel.OnPress(false);
			}
			if(!dragged) {
				if(Caroussel != null) {
					Caroussel.OnElementPressed(this);
				} else {
					if(OnElementPressed != null) {
						OnElementPressed(this);
					}
				}
			}
			dragged = false;
		}
	}
	
	private void OnDrag(Vector2 delta) {
		if(Caroussel != null) {
			if(!dragged) {
				dragged = true;
				Caroussel.OnPress(true);
			}
			Caroussel.OnDrag(delta);
		}
	}
	protected virtual void Update() {
		if(fadingIn) {
			// Alpha rises by 2 per second, so going from 0.1 to a selectability of 0.7 takes 0.3
			// s. It is then clamped, and Refresh controls it from then on.
			panel.alpha += Time.deltaTime*2;
			if(panel.alpha >= Selectability) {
				panel.alpha = Selectability;
				fadingIn = false;
			}
		}
	}
}
