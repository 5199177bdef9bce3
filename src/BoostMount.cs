/*
 * Runs the mount boost. Collecting it plays the mount cut and arms a delay. When the delay ends, a
 * mount prefab is spawned and riding starts once selrorix touches it, or, with no prefab, riding
 * starts at once. While riding, life drains over game-speed-scaled time at a rate that ramps from
 * degenBase to degenMax. Hits passed to Collide bank life that is refilled after a pause. When
 * life reaches zero, a last-chance timer ends the ride. Riding multiplies the game speeds by
 * mountSpeedFactor, and EndRiding divides them back, while MountFading switches the crisis music
 * and tints.
 */
using UnityEngine;

public class BoostMount : Boost
{
	private BoostMount()
	{
		upgrade = EUpgrades.boostMount;
	}
    public delegate void intDelegate(int value);
    public static event BoostMount.intDelegate EventLifeChanged;
    public static event BoostMount.intDelegate EventLifeToRegenChanged;
    public delegate void VoidDelegate();
    public static event BoostMount.VoidDelegate EventEndRiding;
    public static event BoostMount.VoidDelegate EventStartRiding;

	public float delayBeforeMount = 3f;
	public int totalLife = 100;
	public float regenTimer; //stop lerping life to regen when this hit 0
	/// <summary>
	/// A hit pauses draining for regenDelay plus regenTimer seconds. After the first regenDelay
	/// seconds, refilling runs for regenTimer seconds.
	/// </summary>
	public float regenDelay;
	public int degenBase = 10;
	public int degenMax = 30;
	public float delayBeforeDegenAdditif = 5f;
	public float degenBaseToMaxTime = 3f;
    public float mountCrisis = 20.0f;
    public float mountLastChanceTime = 1.0f;
	
	private bool timerActivated = false ;
	private float time = 0;
    private GameObject mount;
	private	AKSprite selrorix;
	private bool riding = false;
	private float timerDegen = 0;
	private float timerRegen = 0;
	private float timerDelayDegen = 0;
	private float lifeToRegen = 0;
	private float degenFactor = 0;
	private float life = 0;
	private float timerFillingBar = 0;
    private float _fadingTime;
    private float lastChanceTimer;

    public GameObject mountObject;
    public GameObject smokeObject;
    public GameObject speedLines;
    public Vector3 speedlinesOffset;

    public Color smokeW1Color;
    public Color smokeW2Color;
    private OTSprite smoke;
    private OTSprite mountSprite;
    private Transform speedxf;

    /// <summary>
    /// Copied from totalLife by the last BoostMount to awake, so other code can read the maximum
    /// life.
    /// </summary>
    public static float mountTotalLife;



    protected override void Awake()
    {
        base.Awake();
        mountTotalLife = totalLife;
    }

    public override float Duration
    {
        // Duration and TimeLeft report life rather than time, so anything that shows the boost's
        // time left shows the mount's life.
        get { return totalLife; }
    }

    public override float TimeLeft
    {
        get { return life; }
    }

    protected override void OpenCutScene()
    {
        UIBoostCutScene.MountCutScene.Open();
    }

	public override void StartBoost( OTSprite boostObjectSprite )
	{
		base.StartBoost( boostObjectSprite );

		selrorix = SelrorixGlobal.KGO.selrorixSprite;
		
	}

	public override void StartBoostCollect()
	{
        base.StartBoostCollect();
        
        // A collect while the mount is already colliding or running, or one the base cancelled,
        // leaves the current ride alone.
        if (selrorix.state != State.MountColliding && selrorix.state != State.MountRunning && !cancelStart)
        {
            selrorix.sprite.PlayOnce("mount_cut");
            selrorix.state = State.FruitRunning;
            timerActivated = true;
            time = 0;
        }
        if (triggerSprite != null)
        {
            triggerSprite.visible = false;
            Destroy(triggerSprite.gameObject);
        }
	}

	public override void EndBoostCollect()
	{
        base.EndBoostCollect();

	}

	public override void CancelBoost()
	{
        EndRiding();
		// Disarmed after EndRiding, so a mount that is still pending is never spawned later.
		timerActivated =  false;
	}

    public override void ResetBoost()
    {
        base.ResetBoost();
        life = totalLife;
        timerDegen = 0;
        timerRegen = 0;
        timerDelayDegen = 0;
        // The fill timer starts at regenTimer, matching StartRiding, and every crisis effect is
        // cleared through the property setter.
        timerFillingBar = regenTimer;
        lastChanceTimer = mountLastChanceTime;
        degenFactor = degenBase;
        MountFading = false;
    }

	protected override void Update()
	{
		base.Update();
		if( timerActivated )
		{
			if( time >= delayBeforeMount )
			{
                if (mountObject != null) // if a mount object is specified, then we spawn it and waits it to spawn selrorix
                {
                    mount = Object.Instantiate(mountObject) as GameObject;
                    smoke = (Object.Instantiate(smokeObject) as GameObject).GetComponent<OTSprite>();
                    speedxf = (Object.Instantiate(speedLines) as GameObject).transform;
                    
                    // World "w1" uses smokeW1Color, and every other world uses smokeW2Color.
                    if (LevelsMgr.activeWorld.id == "w1")
                    {
                        smoke.tintColor = smokeW1Color;
                    }
                    else
                    {
                        smoke.tintColor = smokeW2Color;
                    }

                    mountSprite = mount.GetComponent<OTSprite>();
                    mountSprite.onCollision = OnMountCollide;

                    timerActivated = false;
                }
                else // otherwise, the mount is already on, the boost just ends
                {
                    timerActivated = false;
                    StartRiding();
                    EndBoostCollect();
                }
				
			}
			else
			{
				// Unscaled time is used, so the mount delay does not depend on game speed. The
				// frame that reaches the delay only spawns on the next frame.
				time += Time.deltaTime;
			}
		}
		
		if( riding ) 
		{
            if (smoke != null)
            {
                smoke.position = selrorix.sprite.position + new Vector2(0, -8);
            }
            if (speedxf != null)
            {
                speedxf.localPosition = selrorix.transform.localPosition + speedlinesOffset;
            }
            float scaledDelta = Time.deltaTime * SelrorixGlobal.KGO.speedFactor;
			if(timerRegen <= 0)
			{
				// Drain is degenFactor per scaled second. At factor 10, a full 100 life would last
				// 10 seconds if the factor did not ramp.
				float drain = scaledDelta*degenFactor;
				life = Mathf.Clamp(life - drain,0,totalLife);
                if (life < mountCrisis && !MountFading)
                {
                    MountFading = true;
                }
				if( EventLifeChanged != null ) EventLifeChanged(((int)life));
				if(timerDelayDegen >= delayBeforeDegenAdditif)
				{
					// Once timerDelayDegen passes delayBeforeDegenAdditif, the factor ramps over
					// degenBaseToMaxTime. With base 10, max 30 and a time of 3, it reaches 20 at
					// 1.5 seconds. The value set here applies to the next frame's drain.
					degenFactor = Mathf.Lerp(degenBase,degenMax,(timerDegen/degenBaseToMaxTime));
				}
				else
				{
					degenFactor = degenBase;
					timerDegen = 0;
				}
				
				// timerDegen counts the scaled seconds since the additive delay has passed, held at
				// degenBaseToMaxTime.
				timerDegen += scaledDelta;
				timerDegen = Mathf.Clamp(timerDegen,0,degenBaseToMaxTime);
                if (life <= 0)
                {
                    // At zero life the ride does not end at once; it ends only after
                    // mountLastChanceTime scaled seconds without a hit.
                    lastChanceTimer -= scaledDelta;
                    if (lastChanceTimer <= 0)
                    {
                        EndRiding();
                    }
                }
			}
			else
			{
				if(timerRegen <= regenTimer)
				{
					// Mathf.Lerp clamps its fraction, so each frame takes a growing share of the
					// banked life. Once timerFillingBar reaches regenDelay, the whole remaining
					// bank is added in one frame.
					float regen = Mathf.Lerp(0, lifeToRegen, (timerFillingBar/regenDelay));
					life = Mathf.Clamp(life + regen, 0, totalLife);
					lifeToRegen = Mathf.Clamp(lifeToRegen - regen, 0 ,totalLife - life);
					if(EventLifeToRegenChanged != null) EventLifeToRegenChanged(((int)lifeToRegen));
					if(EventLifeChanged != null) EventLifeChanged(((int)life));
					timerFillingBar+=scaledDelta;
				}
                // A hit clears the crisis look, even while life is still low.
                if (MountFading)
                {
                    MountFading = false;
                }
				timerRegen -= scaledDelta;
			}
			
			timerDelayDegen += scaledDelta;
            if (MountFading)
            {
                _fadingTime += scaledDelta;
                // The pulse runs from 1 down to 0 and back every half second, tinting red and
                // fading alpha together.
                float fade = (Mathf.Cos(Mathf.PI * _fadingTime * 4.0f) + 1) * 0.5f;
                Color color = new Color(fade, fade * 0.5f, fade * 0.5f, fade);

                selrorix.GetComponent<MeshRenderer>().material.color = color;

                foreach (DisplayCustom custom in DisplayCustom.customs)
                {
                    custom.renderer.material.color = color;
                }
            }
		}
        else
        {
            // Before riding starts, the smoke and speed lines follow the spawned mount instead of
            // selrorix.
            if (smoke != null && mountSprite != null)
            {
                smoke.position = mountSprite.position + new Vector2(0, -8);
            }
            if (speedxf != null && mountSprite != null)
            {
                speedxf.localPosition = mountSprite.transform.localPosition + speedlinesOffset;
            }
        }
		
	}

    public void Collide(ABBSprite collidingSprite)
    {
        if( collidingSprite != null )
		{
			timerRegen = (regenDelay + regenTimer);
			timerFillingBar = 0;
            lastChanceTimer = mountLastChanceTime;
			// The bank is capped at the missing life. With life 90, totalLife 100 and a gain of
			// 20, only 10 is banked.
			lifeToRegen = Mathf.Clamp(lifeToRegen + collidingSprite._passionGainOnMountHit, 0 ,totalLife - life);
			if(EventLifeToRegenChanged != null) EventLifeToRegenChanged(((int)lifeToRegen));
            SelrorixGlobal.KGO.EnnemyMountKilled(collidingSprite);// score	
        }
    }

    private void OnMountCollide(Collider other)
    {
        // Selrorix touching the mount starts the ride. Any other sprite with damage in the mount's
        // path is killed.
        AKSprite reSelrorix = other.GetComponent<AKSprite>();
        if (reSelrorix != null) // lancement de la monture
        {
            StartRiding();
            EndBoostCollect();
        }
        else
        {
            ABBSprite reaction = other.GetComponent<ABBSprite>();
		    if( reaction != null && reaction._damages > 0 )
		    {
                reaction.Kill();
		    }
        }
    }

    void StartRiding()
    {
        // Nothing changes when the game is already over.
        if (!SelrorixGlobal.KGO.IsGameOver())
        {
            selrorix.StartRiding();
            if (EventStartRiding != null)
                EventStartRiding();

            riding = true;
            life = totalLife;
            timerDegen = 0;
            timerRegen = 0;
            timerFillingBar = regenTimer;
            lastChanceTimer = mountLastChanceTime;
            degenFactor = degenBase;
            Object.Destroy(mount);

            // speed float
            SelrorixGlobal.KGO.gameSpeed *= SelrorixGlobal.KGO.mountSpeedFactor;
            SelrorixGlobal.KGO.gameSpeedMin *= SelrorixGlobal.KGO.mountSpeedFactor;
            SelrorixGlobal.KGO.gameSpeedMax *= SelrorixGlobal.KGO.mountSpeedFactor;
        }
    }

    void EndRiding()
    {
        // speed float, given back only if riding had raised it; cancelled before riding, the heroine
        // leaves the mount's cut and the mount on its way goes
        if (riding)
        {
            SelrorixGlobal.KGO.gameSpeed *= 1f / SelrorixGlobal.KGO.mountSpeedFactor;
            SelrorixGlobal.KGO.gameSpeedMin *= 1f / SelrorixGlobal.KGO.mountSpeedFactor;
            SelrorixGlobal.KGO.gameSpeedMax *= 1f / SelrorixGlobal.KGO.mountSpeedFactor;
        }
        else if (selrorix.state == State.FruitRunning)
        {
            selrorix.state = State.Running;
        }
        Object.Destroy(mount);
        MountFading = false;
        selrorix.EndRiding();
        riding = false;
        if (smoke != null)
        {
            Destroy(smoke.gameObject);
        }
        if (speedxf != null)
        {
            Destroy(speedxf.gameObject);
        }
        EndBoost();
        if (EventEndRiding != null) EventEndRiding();
    }

    private bool _mountFading;
    private bool MountFading 
    { 
        get {return _mountFading;}
        set 
        {
            // The change guard keeps the music from restarting each frame while the state is held.
            if (_mountFading == value) return;
            _mountFading = value;
            if (value == true)
            {
                if (MusicMgr.Instance != null && !SelrorixGlobal.KGO.victory) MusicMgr.Instance.PlayMusicLoop("mountCrisis", false);
                selrorix.sprite.tintColor = Color.gray;
                selrorix.sprite.materialReference = "alpha";
            }
            else
            {
                // Leaving the crisis returns to the base boostMusic and restores full alpha, the
                // "transparent" material and white custom colors. During a victory, the music is
                // left as is.
                if (MusicMgr.Instance != null && !SelrorixGlobal.KGO.victory) MusicMgr.Instance.PlayMusicLoop(boostMusic, true);
                selrorix.sprite.alpha = 1;
                selrorix.sprite.materialReference = "transparent";
                foreach (DisplayCustom custom in DisplayCustom.customs)
                {
                    custom.renderer.material.color = Color.white;
                }
            }
        }
    }
}
