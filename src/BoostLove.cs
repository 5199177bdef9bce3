/*
 * Runs the love boost in phases that Update steps through in order. The first phase is a charge
 * that grows an area sprite around selrorix. The second is a countdown scaled by game speed. The
 * third shrinks the area, and then EndBoost destroys it. Collecting the boost puts selrorix in the
 * love cut. Finishing the collect spawns the area sprite, which is moved onto selrorix every frame
 * and kills enemies that enter it, reporting each kill through EventPolKill.
 */
using UnityEngine;

/*
 * place le script sur l'objet trigger (premier collider)
 * en gros, tu t'arranges avec l'emplacement avec les bons offset
 * pour MountObject pareil
*/
public class BoostLove : Boost
{
	private BoostLove()
	{
        upgrade = EUpgrades.boostLove;
	}
    public float aimantRadiusX; // en % de l'écran
    public float aimantRadiusY; // en % de l'écran
    public float duration; // en seconde
    public float chargeTime = 0.3f; // en seconde egalement c'est le temps que met la rayon d'effectivité du boost a s'agrandir
    public float endDuration;
    private GameObject _activeBoost;
    private OTSprite _otObject;

    private float timer;
    private bool bTimerActive;
    private AKSprite selrorix;
    private bool bEnding;
    private bool bBoostCharging;
    private float _durationFactor;
    private float _timeLeft;

    public delegate void abbSpriteDelegate(ABBSprite sprite);
    public static event BoostLove.abbSpriteDelegate EventPolKill;

    protected override void OpenCutScene()
    {
        UIBoostCutScene.LoveCutScene.Open();
    }

    public override float Duration
    {
        // The base duration is scaled by the upgrade bonus read in StartBoost. For example,
        // duration 5 with a factor of 1.2 gives 6 seconds.
        get { return duration * _durationFactor; }
    }

    public override float TimeLeft
    {
        get { return _timeLeft; }
    }

	public override void StartBoost( OTSprite boostObjectSprite )
	{
		base.StartBoost( boostObjectSprite );

		selrorix = SelrorixGlobal.KGO.selrorixSprite;

		// The level is clamped before the lookup, so the bonus table is only read for levels from
		// 0 up to the upgrade's max level.
		level = Mathf.Clamp( level, 0, UpgradesMgr.GetMaxLevel( EUpgrades.boostLove ) );

        _durationFactor = UpgradesMgr.GetUpgradeBonus( EUpgrades.boostLove, level )["duration"];
	}
	
	protected override void Update()
	{
		base.Update();
		if( bBoostCharging )
		{
			// EndBoostCollect zeroes the timer, so the kill hook is attached on the first charging
			// frame only.
			if(timer == 0)
            {
                _otObject.onEnter = TransformToFlower;
			}
			timer += Time.deltaTime;
			if(chargeTime != 0)
				_otObject.size = (timer / chargeTime)*new Vector2( aimantRadiusX*(2.0f) , aimantRadiusY*(2.0f) );
			if( timer > chargeTime )
			{
				bBoostCharging = false;
				// The timer is not reset here, so the active countdown starts from the charge time
				// that has already passed.
				bTimerActive = true;
                _otObject.size = new Vector2(aimantRadiusX * (2.0f), aimantRadiusY * (2.0f));
				_otObject.depth = 0;
			}
		}
		
		if( bTimerActive )
		{
			// Active time runs at game speed, so a speedFactor of 2 uses up the duration twice as
			// fast.
			timer += Time.deltaTime * SelrorixGlobal.KGO.speedFactor;
			_timeLeft = Duration - timer;
			if( timer >= Duration )
			{
                _timeLeft = 0;
				if (selrorix.state != State.Victory)
                {
                    selrorix.state = State.Running;
                }
				bTimerActive = false;
				timer = 0;
				bEnding = true;
			}
		}
		
		if( bEnding ) // suppression with time effect.
		{
			if( timer < endDuration )
			{
				// The shrink size goes from full size down to 0 over endDuration.
				_otObject.size = ( endDuration - timer ) / endDuration * new Vector2( aimantRadiusX*(2.0f) , aimantRadiusY*(2.0f) );
				timer += Time.deltaTime;
			}
			else
			{
				EndBoost();
			}
		}

        // This is null until EndBoostCollect spawns the sprite, and null again once the destroy in
        // EndBoost has taken effect.
        if (_otObject != null)
            _otObject.position = selrorix.sprite.position;
	}
	
	public override void StartBoostCollect()
	{
        base.StartBoostCollect();

        if (!cancelStart)
        {
            selrorix.state = State.LoveCut;
            _timeLeft = Duration;
            timer = 0;
        }
        triggerSprite.visible = false;
        Destroy(triggerSprite.gameObject);
	}

	public override void EndBoostCollect()
	{   
        base.EndBoostCollect();

        timer = 0;
		bBoostCharging = true;
		selrorix.SetInvicible( duration*_durationFactor ,false);
		selrorix.state = State.Loving;

        _activeBoost = (GameObject)Object.Instantiate(Resources.Load("Prefabs/BoostLoveSprite"));

        _otObject = _activeBoost.GetComponent<OTSprite>();
        _otObject.dirtyChecks = true;
	}

    private void TransformToFlower(Collider other)
    {
        ABBSprite reaction = other.GetComponent<ABBSprite>();
        // A sprite is killed only if it is collidable or is a CarnivorPlant. The event is raised
        // after Kill runs.
        if (reaction != null && (reaction.Collidable() || reaction is CarnivorPlant))
        {
            reaction.Kill();
            if (EventPolKill != null)
                EventPolKill(reaction);
        }
    }

	public override void EndBoost()
	{
        Destroy(_activeBoost);
		bEnding = false;
		timer = 0;
        base.EndBoost();
	}

	public override void CancelBoost()
	{
        selrorix.state = State.Running;
        EndBoost();
	}

	public override void ResetBoost()
	{
        timer = 0;
        // Only the timer and the remaining time are restored; the phase flags keep their values.
        _timeLeft = Duration;
	}
}
