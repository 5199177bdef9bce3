using UnityEngine;




/// <summary>

/// Boss that comes and catch the player

/// </summary>

[RequireComponent(typeof(OTSprite))]

[ExecuteInEditMode]

public class Arachnide : ABBSprite {

	/// <summary>
	/// States advance only in this order: Waiting, Entering, Running, Leaving; Leaving ends by
	/// destroying the object.
	/// </summary>
	private enum BossState {

		Waiting,

		Entering,

		Running,

		Leaving

	}

	

	public float xMaxProgress = 0;	// distance in px where the boss will catch the player, compared to the screen x

	public float yMin = 0;			// y when the boss is lucky

	public int distanceDuration = 0;	// how far the boss will go before to leave



	public float attackDuration = 0;



	public float shakeCamIntensity = 5;

	public float additionalGameSpeed = 4;

	public float gameSpeedDelay = 5;		// how long (in sec) it had to gain top speed

	public float entryDelay = 5;			// duration of the phase before he goes

	public float recoveryDelay = 2;		// gameSpeed decrease time

	private float additionalGameSpeedIncrease = 0;

	private float gameSpeed;				// gameSpeed when the phaseIn is finish

	private float timer;					// timer var

	private float timerRecovery;			// recovery timer

	private BossState state = BossState.Waiting;

	private FXShadow dragonShadow;

	private OTAnimatingSprite aniSprite;

	private OTAnimatingSprite eye;

	private OTAnimatingSprite leg;



	public Vector2 startPosition = new Vector2(-200, 150);

	public float xMax = 270;

	public float yMax = 300;



	private int runStartFrame = -1;

	private int eyeStartFrame = -1;

	private int legStartFrame = -1;



	private int startPos;

	private float initY;

	private Transform camXf;



	private float attackTimer = 0;



	private Vector2 leavingPos;

	

	protected override void Awake() {

		base.Awake ();

		// Both static event subscriptions are removed again in OnDestroy so a destroyed boss is
		// not called back.
		SelrorixGlobal.EventGameEnd += OnEndGame;



		// we expect an animating sprite, not any sprite

		aniSprite = sprite as OTAnimatingSprite;

	

		Cocoon.EventCocoonSpawned += OnCocoonSpawned;

	}



	protected override void OnDestroy() {

		base.OnDestroy();



		if(Application.isPlaying) {

			updateSpeed = false;

			// The eye and leg made in Start go with the body.
			if(eye != null) { Destroy(eye.gameObject); }

			if(leg != null) { Destroy(leg.gameObject); }

		}

		SelrorixGlobal.EventGameEnd -= OnEndGame;

		Cocoon.EventCocoonSpawned -= OnCocoonSpawned;

	}



	private void OnCocoonSpawned(Cocoon cocoon) {

		// Restarting the timer keeps the attack look for attackDuration after each new cocoon,
		// even if one is already running.
		attackTimer = 0;	// reset duration timer

		if(eye !=null) {

			eye.animationFrameset = "eye_attack";

			// -1 makes OnAnimationFrame read the start frame of the new frameset on the next
			// frame.
			eyeStartFrame = -1;

		}

	}



	protected override void Start () {

		base.Start ();

		if(Application.isPlaying) {

			initY = sprite.position.y;



			// cancel current boost

			if(Boost.CurrentBoost != null) { Boost.CurrentBoost.CancelBoost(); }



			// add eye

			GameObject eyeGo = Instantiate(Resources.Load("Prefabs/FX/FX_ArachnidEye")) as GameObject;

			eye = eyeGo.GetComponent<OTAnimatingSprite>();



			// add leg

			GameObject legGo = Instantiate(Resources.Load("Prefabs/FX/FX_ArachnidLeg")) as GameObject;

			leg = legGo.GetComponent<OTAnimatingSprite>();



			camXf = OT.view.camera.transform;

			startPos = (int)camXf.position.x;



			sprite.onOutOfView = null;



			sprite.position = OT.view.position + startPosition;

			aniSprite.onAnimationFrame = OnAnimationFrame;



			// Target minimum speed. Example: gameSpeedMin 10, additionalGameSpeed 4,
			// gameSpeedDelay 5 gives a target of 14, reached by adding 0.8 per second for 5
			// seconds.
			gameSpeed = SelrorixGlobal.KGO.gameSpeedMin + additionalGameSpeed;			

			SelrorixGlobal.KGO.gameSpeedMax += additionalGameSpeed;		

			additionalGameSpeedIncrease = additionalGameSpeed / gameSpeedDelay;

			

			// The shake lasts as long as the entry phase.
			ShakeCam.Instance.Start(0, shakeCamIntensity, entryDelay);



			// callback instead of OT.EventTouch for the player only

			sprite.onEnter = OnCollision;




			// OnDestroy sets this back to false.
			updateSpeed = true;

			AKSprite.runFrameset = "panick";

			SelrorixGlobal.KGO.selrorixSprite.sprite.PlayLoop("panick");

		}		

	}



	private void OnAnimationFrame(OTObject owner) {

		// Start frames are looked up once and cached; -1 means not yet read.
		if (runStartFrame == -1) {

			runStartFrame = aniSprite._animation.GetFrameset("run").startFrame;

		}

		if (eyeStartFrame == -1) {

			eyeStartFrame = eye._animation.GetFrameset(eye.animationFrameset).startFrame;

		}

		if (legStartFrame == -1) {

			legStartFrame = leg._animation.GetFrameset("leg").startFrame;

		}



		// The body's offset inside its run frameset is applied to the eye and leg so all three
		// animate in step.
		int relFrame = sprite.frameIndex - runStartFrame;

		



		if (eye != null) {

			eye.frameIndex = eyeStartFrame + relFrame;

		}

		if (leg != null) {

			leg.frameIndex = legStartFrame + relFrame;

		}



	}



	public override void UpdatePos () 

	{



		if(SelrorixGlobal.KGO.isGamePause()) { return; }

		

		Vector2 camPos = OT.view.position; 



		// Scaled by speedFactor like the other phase timers, so it follows slow motion.
		attackTimer += Time.deltaTime * SelrorixGlobal.KGO.speedFactor;

		if(attackTimer > attackDuration) {

			if (eye.animationFrameset == "eye_attack") {

				eye.animationFrameset = "eye_normal";

				eyeStartFrame = -1;

			}

		}





		if(state == BossState.Waiting) {

			if(SelrorixGlobal.KGO.gameSpeedMin < gameSpeed) {

				SelrorixGlobal.KGO.gameSpeedMin += additionalGameSpeedIncrease * Time.deltaTime;

				SelrorixGlobal.KGO.gameSpeed += additionalGameSpeedIncrease * Time.deltaTime;

			}

			// Clamp the overshoot of the last step so the equality test below can become true.
			if(SelrorixGlobal.KGO.gameSpeedMin > gameSpeed) {

				SelrorixGlobal.KGO.gameSpeedMin = gameSpeed;

			}

			sprite.position = OT.view.position + startPosition;

			// The boss only starts entering once the minimum speed has reached its target exactly.
			if(this.state != BossState.Entering && SelrorixGlobal.KGO.gameSpeedMin == gameSpeed) {

				state = BossState.Entering;

				timer = 0;

				}

		} else if(state == BossState.Entering) {

			// timer / entryDelay runs from 0 to 1, moving from the start offset to xMax px behind
			// the view at the original height.
			sprite.position = Vector2.Lerp(camPos+startPosition, new Vector2(camPos.x - xMax, initY), timer / entryDelay);

			timer += Time.deltaTime * SelrorixGlobal.KGO.speedFactor;

			if(timer >= entryDelay) {

				// Snap to the exact end point, since the last lerp step can stop short of 1.
				sprite.position = new Vector2(OT.view.position.x - xMax, initY);

				state = BossState.Running;

				timer = 0;

			}

		} else if(state == BossState.Running){

			sprite.position = new Vector2(OT.view.position.x - xMax, initY);



			// Distance is counted in camera x travelled since Start.
			if(camXf.position.x - startPos > distanceDuration) {

				Leave();

			}



		} else if(state == BossState.Leaving){

			// leavingPos is the view offset taken in Leave, so the exit starts where the boss was.
			sprite.position = Vector2.Lerp(OT.view.position - leavingPos, OT.view.position + startPosition, timer / entryDelay);

			timer += Time.deltaTime * SelrorixGlobal.KGO.speedFactor;

			if(timer >= entryDelay) {

				Destroy(this.gameObject);

			}

		}



		// Eye and leg follow the body after it has moved this frame.
		if(leg != null) leg.position = sprite.position;

		if(eye != null) eye.position = sprite.position;

		ShakeCam.Instance.Shake();

	}



	public override void OnCollision (Collider collidingObject) {



		// don't really care about trigger kind of object since they are not even missile

		ABBSprite abbSprite = collidingObject.GetComponent<ABBSprite>();

		if(abbSprite != null) {

	

			if(abbSprite._damages > 0) {

				abbSprite.Kill();

			}

		}

	}





	/// <summary>
	/// Left empty so nothing can kill the boss.
	/// </summary>
	public override void Kill () {

		// I know that fella'. Does not die... we just wish umpf!

	}



	private void OnEndGame() {

		Leave();

	}



	private void Leave() {

		if(state == BossState.Leaving) { return; }

		timer = 0;

		state = BossState.Leaving;

		// Removes the speed bonus added in Start; of the minimum, only what the waiting phase has
		// added so far.
		SelrorixGlobal.KGO.gameSpeedMin -= additionalGameSpeed - Mathf.Max(0, gameSpeed - SelrorixGlobal.KGO.gameSpeedMin);

		SelrorixGlobal.KGO.gameSpeedMax -= additionalGameSpeed;

		if(eye != null) eye.animationFrameset = "eye_sad";

		leavingPos = OT.view.position - sprite.position;

		// Stops killing damaging objects while leaving.
		sprite.collidable = false;



		ShakeCam.Instance.End();

		AKSprite.runFrameset = "confiant";

	}

}
