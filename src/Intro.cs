using UnityEngine;

public class Intro : MonoBehaviour {
	private enum States {none, logoIN, logo, logoOut, video, menu};
	public Texture[] logos;
	
	public GUITexture _logo;
	
	public GameObject _video;
	public float fadeDuration;
	public float standDuration;
	
	private int index;
	private float elaspedTime;
	private float factor;
	
	private float aspect;
	private float timer;
	
	/// <summary>
	/// Starts in video; Start switches to logoIN only when at least one logo is assigned.
	/// </summary>
	private States m_state = States.video;

	void Awake(){
		if (_video!=null){_video.SetActive(false);}
	}

	void SetAspectFit () {
		if (_logo.texture!=null){
			aspect = Camera.main.aspect;
			float textureAspect = (float)_logo.texture.width/(float)_logo.texture.height;
			// Scales only the height, so a 2:1 texture on a 16:9 screen gets y scaled by about
			// 0.89.
			float heightFactor = aspect/textureAspect;
			_logo.transform.localScale = new Vector3(1,1*heightFactor,1);
		}
	}
	void Start () {
		if (logos.Length > 0){
			_logo.texture = logos[0];
			SetAspectFit();
			State = States.logoIN;
			_logo.color = new Color (0.5f, 0.5f, 0.5f, 0);
		}
		else {State = States.video;}
	}

	/// <summary>
	/// Any change of state resets elaspedTime, so each fade or hold phase measures its own time
	/// from zero.
	/// </summary>
	private States State {
		get{
			return m_state; 
		}
		set{
			if (value != m_state)
				elaspedTime = 0;
			
			m_state = value;
		}
	}
	
	private bool NextScreen(){
		index++;
		if(logos.Length > index){
			_logo.texture = logos[index];
			SetAspectFit();
			_logo.color = new Color (0.5f, 0.5f, 0.5f, 0);
			// Alpha starts at 0 so the next logo fades in from invisible.
			_logo.color = new Color (0.5f, 0.5f, 0.5f, 0);
			return true;
		}
		return false;
	}
	
	void Update () {
		if(aspect != Camera.main.aspect){ // si l'aspect ration de la camÃ©ra a changÃ© on recalcule l'aspect ratio de l'image
			SetAspectFit();
		}
		
		// Nothing runs during the first second; taps in that time cannot skip the logos.
		if (timer > 1){
			if (Input.GetMouseButtonDown(0) && State != States.video){ // on appuit sur l'Ã©cran
					// A tap jumps straight to the fade-out of the current logo, which then moves
					// on to the next logo or the video.
					State = States.logoOut; //on skip la seq d'intro
			}
			if (State == States.logoIN){ //on fait apparaitre l'image
				// A zero fade duration would divide by zero, so the fade-in is skipped.
				if (fadeDuration == 0){
					State = States.logo;
				}
				else{
					elaspedTime += Time.deltaTime;
					factor = Mathf.Clamp01 (elaspedTime / fadeDuration);
					
					// set texture alpha
					if (_logo != null){
						_logo.color = new Color (0.5f, 0.5f, 0.5f, factor);
					}
					if(factor == 1){
						State = States.logo;
					}
				}
			}
			else if(State == States.logo){
				elaspedTime += Time.deltaTime;
				if (elaspedTime > standDuration){ //on attends le temps d'affichage
					State = States.logoOut;
				}
			}
			else if(State == States.logoOut){ // on fait disparaitre l'image
				elaspedTime += Time.deltaTime;
				// This divides by fadeDuration with no zero check, unlike the fade-in.
				factor = Mathf.Clamp01 (elaspedTime / fadeDuration);
				
				// set texture alpha
				if (_logo != null){
					_logo.color = new Color (0.5f, 0.5f, 0.5f, 1 - factor);
				}
				if(factor == 1){
					if (NextScreen()){ //si y a une image suivante on l'affiche
						State = States.logoIN;
					}
					else{ // sinon on passe Ã  la vidÃ©o
						State = States.video;
					}
				}
			}
			else if(State == States.video){ //dÃ©but de la video
				if (_video != null){
					// The video waits until Applicasa has finished loading; this script disables
					// itself once the video is shown.
					if (Applicasa.Core.isDoneLoading()){
						_video.SetActive(true);
						enabled = false;
					}
				}
			}
		}
		else{
			timer +=Time.deltaTime;
		}
	}
}
