/*
 * Places child elements on an arc or in a row from one value, State, whose whole multiples of
 * _stateStep each put one element in the centre. Dragging moves State. Releasing or pressing an
 * element sets _storeState, _offset and timer, and Update then eases State to the target over
 * adjustDelay and raises EventSelected. Opening and Closing coroutines ease State between
 * openingState and the selected element's position. _stateStep, _angleRange, _distanceRange and
 * activeElement are only read in this class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICaroussel : UIWindow {
	public delegate void carousselElementDelegate(UICarousselElement element);

	public event carousselElementDelegate EventSelected;
	public event voidDelegate EventSelecting;
	
	public enum ECarousselType {circular, horinzontal};
	public ECarousselType carousselType;
	
	public Transform rotatingPoint;
	
	public Transform childParent;
	
	public float radius = 250;
	public float mininumAngle = -90;
	public float maximumAngle = 90;
	public float angleStep = 30;
	public float distanceStep = 200;
	public float overcharge = 0.1f;
	public float adjustDelay = 0.5f;
	public float openingDelay = 2;
	public float openingState = 2;
	
	protected List<UICarousselElement> elements = new List<UICarousselElement>();
	
	public float sensibility = 0.3f;
	
	public float velocityFactor = 0.1f;
	
	float _offset = 0;
	
	float timer = 0;
	
	protected override IEnumerator Opening ()
	{   
		timer = 0;
		
		while (timer < openingDelay)
		{
			targetState = _stateStep*_selectedIndex;
			
			// The curve 1-(1-t/d)^2 starts fast and slows down. Halfway (t/d 0.5) it gives 0.75,
			// so State is three quarters of the way to the target. The target is recomputed each
			// step, so it follows the selection.
			_state = Mathf.Lerp(openingState, targetState, 1-Mathf.Pow( (1-timer/openingDelay), 2));
			
			UpdatePostion();
			timer += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
		
		_state = targetState;
		UpdatePostion();
		
		OnOpened();
	}
	
	bool _interaction = false;
	
	float _state = 0;
	
	protected float _stateStep;
	protected float _angleRange;
	protected float _distanceRange;
	public float State {
	
		get {
			return _state;
		}
		set{
			// The old value is kept to play the slide sound when State crosses a step. With
			// _stateStep 0.25, going from 0.24 to 0.26 gives remainders 0.24 and 0.01, which
			// differ by more than 0.125, so the sound plays.
			_storeSoundState = _state;
			
			// Clamping lets a drag stretch past either end by overcharge (default 0.1); OnRelease
			// then pulls State back into 0..1.
			_state = Mathf.Clamp(value, -overcharge, 1+overcharge);
			
			if (Mathf.Abs(_storeSoundState%_stateStep - _state%_stateStep) > _stateStep*.5f){
				new OTSound("menu_movingslidebar");
			}
			
			UpdatePostion();
		}
	}
	
	protected void UpdatePostion (){
		
		for (int i = 0 ; i < elements.Count ; i++)
		{
			if(elements[i].gameObject.activeSelf) // si l'element doit etre affichÃ©
			{
				if(carousselType == ECarousselType.circular) // si le type de caroussel est circulaire
				{
					// Each index sits angleStep degrees further back, and State*_angleRange turns
					// the whole set. With angleStep 30, _angleRange 60 and State 0.5, element 1 is
					// at 0 degrees and element 0 at 30, within -90..90.
					float carousselangle = Mathf.Clamp( -angleStep*i + State*_angleRange , mininumAngle, maximumAngle); // on calcule l'angle de placement de l'element courant
					Transform t = elements[i].transform;
					t.position = rotatingPoint.position;
					t.localPosition += new Vector3(0,radius,0);
					
					// 1 at the centre, falling to 0.6 one angleStep away; Lerp clamps, so elements
					// further out stay at 0.6. 15 of 30 degrees gives 0.8.
					float selectability = Mathf.Lerp(1, 0.6f, Mathf.Abs(carousselangle)/angleStep); // on calcule la selectabilitÃ©
					
					elements[i].Selectability = selectability;
					
					t.localScale = Vector3.one*selectability;
					
					// The element is placed radius above the pivot, turned around the pivot's
					// forward axis, then set upright again.
					t.RotateAround(rotatingPoint.position, rotatingPoint.forward, carousselangle);
					
					t.rotation = Quaternion.identity;
				}
				else if (carousselType == ECarousselType.horinzontal) // si le type de caroussel"
				{
					// Same layout in a line: element i is i*distanceStep from the pivot, shifted
					// by State*_distanceRange, and it is not scaled.
					float carousselposition = i*distanceStep - State*_distanceRange; // on calcule la position de l'element courant
					float selectability = Mathf.Lerp(1, 0.6f, Mathf.Abs(carousselposition)/distanceStep); // on calcule la selectabilitÃ©

					elements[i].Selectability = selectability;
					
					Transform t = elements[i].transform;
					t.position = rotatingPoint.position;
					t.localPosition += new Vector3(carousselposition,0,0);
				}
			}
		}
	}
	
	public virtual void OnElementPressed(UICarousselElement element)
	{
		Debug.Log("element pressed");
		_selectedIndex = elements.FindIndex(delegate(UICarousselElement lmt){return lmt==element;});

		timer = 0;

		_storeState = _state;
		
		// Distance from the current State to the pressed element's step, which Update eases
		// across. With _stateStep 0.25, index 2 and State 0.3, the offset is 0.2.
		_offset = _selectedIndex*_stateStep-_storeState;
		
		if (_offset != 0 && EventSelecting != null){EventSelecting();}
	}
	
	public void OnPress(bool pressed){
		if(state == EWindowState.opened){
			if (!pressed){ // si l'utilisateur arrete de toucher il est plus en interractino
				if (_interaction){
					OnRelease();
				}
			}
		}
	}
	protected void OnRelease(){
		Vector2 delta = Vector2.zero;
		
		if (UICamera.currentTouch != null){
			delta = UICamera.currentTouch.delta;
		}
		
		// Swipe speed is signed by horizontal direction; extraSteps is the number of extra whole
		// steps the fling adds.
		float value = delta.x > 0 ? delta.magnitude : -delta.magnitude;
		value = value*Time.deltaTime;
		
		// The int cast truncates, so slow flings add no steps. A rightward magnitude of 600 at
		// deltaTime 0.02 gives 12, and with velocityFactor 0.1 that is one step.
		int extraSteps = (int)(value*velocityFactor);
		
		// By default State snaps back by its distance past the last step. Past either end it
		// returns to 0 or 1, and past half a step it moves on. With step 0.25 and State 0.4,
		// floring is 0.15, so the offset is 0.1 and the target is 0.5.
		float floring = State%_stateStep + _stateStep*extraSteps;
		
		_offset = 	-floring;
		
		if(State < 0)
			_offset = -State;
		else if(State > 1)
			_offset = 1 - State;
		else if(floring > _stateStep*.5f)
			_offset = _stateStep - floring;
		
		_storeState = State;
		
		// Keeps the target within 0..1 after a fling: _storeState 0.9 with _offset 0.3 becomes an
		// offset of 0.1.
		if(_storeState + _offset > 1)
		{
			_offset += 1 - _storeState - _offset;
		}
		if(_storeState + _offset < 0)
		{
			_offset -= _storeState + _offset;
		}

		_selectedIndex = Mathf.Clamp( Mathf.RoundToInt((_storeState+_offset)/_stateStep) , 0, elements.Count-1);
		
		
		
		timer = 0;

		_interaction = false;
		
		// When State is already on a step, the selection is reported at once; otherwise Update
		// reports it when the easing ends.
		if (_offset == 0 && EventSelected != null && _selectedIndex < elements.Count)
			EventSelected(elements[_selectedIndex]);
	}
	
	protected int activeElement;
	protected int _selectedIndex;
	
	public void OnDrag(Vector2 delta) {
		if(state == EWindowState.opened){
			if (!_interaction)
			{
				if(activeElement > 1) // au moins 2 element pour etre visible
				{
					if (EventSelecting != null){EventSelecting();}
					
					_offset = 0;
					
					_interaction = true;
					
					if(state == EWindowState.opening){
						StopCoroutine("OpeningSequence");
						OnOpened();
					}
				}
			}
			
			if(activeElement > 1) // au moins 2 element pour etre visible
			{
				// Dragging right lowers State. With a screen width of 1000, 4 active elements and
				// sensibility 0.3, a delta.x of 100 moves State by 0.0075.
				State -= delta.x/(float)(Screen.width*activeElement)*sensibility;
			}
		}
	}
	
	protected override IEnumerator Closing ()
	{
		float targetState = State;
		
		timer = 0;
		
		while (timer < openingDelay)
		{
			// Same easing curve as Opening, from the current State back to openingState.
			_state = Mathf.Lerp(targetState, openingState, 1-Mathf.Pow( (1-timer/openingDelay), 2));
			
			UpdatePostion();
			timer += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
		
		_state = openingState;
		UpdatePostion();
		OnClosed();
	}
	
	void Update () {
		if(!_interaction && _offset != 0) // on lerp l'ajustement du caroussel
		{
			// Setting State through the property updates positions and sounds on every frame of
			// the easing.
			State = Mathf.Lerp (_storeState, _storeState+_offset, 1-Mathf.Pow( (1-timer/adjustDelay), 2));
			
			timer+=Time.deltaTime;
			
			if(timer > adjustDelay) // a la fin de l'ajustement on cale l'element sur la position cible
			{
				State = _storeState+_offset;
				// The index is clamped to the active elements, not to the full list.
				if(activeElement > 0)
					_selectedIndex = Mathf.Clamp(_selectedIndex, 0, activeElement-1);
				else
					_selectedIndex = 0;
				
				_offset = 0;
				
				if (EventSelected != null) EventSelected(elements[_selectedIndex]); // on previen les Ã©ventuels listener de la selection
			}
		}
	}
	
	float _storeState;
	
	protected override void OnOpened ()
	{
		base.OnOpened ();
		
		if (EventSelected != null)
			if(elements.Count > _selectedIndex)
				EventSelected(elements[_selectedIndex]);
	}
	
	[HideInInspector]
	public bool isSetting = false;
	
	/// <summary>
	/// StopCoroutine by name only stops coroutines started by name, so both calls use the string
	/// form.
	/// </summary>
	public virtual void SetElementsToDisplay()
	{
		if(isSetting)
			StopCoroutine("SettingElements");
		
		StartCoroutine("SettingElements");
	}
	
	/// <summary>
	/// This body only keeps isSetting true until the end of the frame.
	/// </summary>
	protected virtual IEnumerator SettingElements ()
	{   
		isSetting = true;
		
		yield return new WaitForEndOfFrame();
		
		isSetting = false;
		
		yield break;
	}
	
	float targetState;
	
	float _storeSoundState;
}
