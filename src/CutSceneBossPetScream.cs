/*
 * Stages a cutscene in which a pet sprite slides in along a curve and plays an attack. The attack
 * spawns a scream effect that grows and fades, and the boss bird is hit once when that effect
 * collides. The pet then slides back out and its object is deactivated. Play drives the whole
 * sequence and starts Fire as a parallel coroutine; the two share _screamInstance, which Play
 * destroys at the end if Fire has not. Start must run before Play because it fetches the pet
 * sprite that Play uses.
 */
using UnityEngine;
using System.Collections;

public class CutSceneBossPetScream : CutsceneBossBirdDynamic
{
    public float movingInDuration;
    public float movingOutDuration;
    public float delayBeforeAttack;
    public float delayBeforeMovingOut;

    public Vector2 petPosition;
    public Vector2 petDestination;

    public AnimationCurve petMovingCurve;

    public float screamDuration;
    public float screamSpeed;

    private OTAnimatingSprite pet;
    private GameObject _screamInstance;

    public int numberOfAnimationOnHit = 5;

    private bool alreadyHit = false;

    public override void Awake()
    {
        this.spriteSheetsToLoad = new string[] { "Pet_Owl" };
        this.animationToLoad = new string[] { "PetOwl_ani" };

        base.Awake();


    }

    // Use this for initialization
    protected override void Start()
    {	
        pet = this.GetComponent<OTAnimatingSprite>();
        // Kept hidden until Play has placed it at the start point.
        pet.visible = false;
    }

    public override IEnumerator Play()
    {
        // Parenting to the view and subtracting the camera depth keep the pet placed relative to
        // the view rather than the world.
        pet.localPositioning = true;
        this.transform.parent = OT.view.transform;
        pet.depth -= OT.view.cameraDepth;

        float timer = 0;

        // Waits frame by frame until the sprite reports ready, so position and animation are not
        // set on a sprite that is still loading.
        while(!pet._isReady)
        {
            yield return new WaitForSeconds(0);
        }

        pet.position = petPosition;

        pet.visible = true;
        pet.PlayLoop("ready");

        // The curve is sampled at elapsed time over duration. With movingInDuration 2 and timer 1,
        // the pet sits curve(0.5) of the way from petPosition to petDestination. Time advances by
        // the global speed factor, so a factor of 2 halves the walk.
        while (timer < movingInDuration)
        {
            pet.position = Vector2.Lerp(petPosition, petDestination, petMovingCurve.Evaluate(timer / movingInDuration));
            timer += Time.deltaTime * SelrorixGlobal.KGO.speedFactor;
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(this.delayBeforeAttack);

        pet.PlayOnce("attack");
        // Fire runs alongside Play, so the scream grows while the attack animation plays.
        this.StartCoroutine(Fire());

        // The pet returns to the ready loop only once the one-shot attack has finished.
        while (pet.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }


        pet.PlayLoop("ready");
        timer = 0;

        yield return new WaitForSeconds(this.delayBeforeMovingOut);

        // The same curve is played back, from the destination to the start point.
        while (timer < movingOutDuration)
        {
            pet.position = Vector2.Lerp(petDestination, petPosition, petMovingCurve.Evaluate(timer / movingOutDuration));
            timer += Time.deltaTime * SelrorixGlobal.KGO.speedFactor;
            yield return new WaitForEndOfFrame();
        }

        this.gameObject.SetActive(false);
        // Removes the scream if Fire is still running when the pet leaves.
        if (_screamInstance != null)
        {
            Destroy(_screamInstance);
        }

        this.transform.parent = null;

    }

    /// <summary>
    /// Loads and spawns the scream effect and routes its collisions to OnScreamCollide. Each frame
    /// it then widens the effect, keeps it on the pet and fades it, until screamDuration of scaled
    /// time has passed.
    /// </summary>
    IEnumerator Fire()
    {
        float timer = 0;

        Object prefab = Resources.Load("Prefabs/FX/FXScream");

        _screamInstance = Instantiate(prefab) as GameObject;

        OTSprite screamSprite = _screamInstance.GetComponent<OTSprite>();

        screamSprite.depth = -7;

        screamSprite.onCollision = OnScreamCollide;
        // Reset here so each new scream can hit the bird once.
        alreadyHit = false;

        while (timer < screamDuration)
        {
            // Growth uses plain frame time while the timer uses the speed factor; height grows at
            // 0.6 of the width increase.
            float scaleDelta = screamSpeed * Time.deltaTime;
            if (_screamInstance != null)
            {
                _screamInstance.transform.localScale += new Vector3(scaleDelta, scaleDelta * 0.6f, 0);
                _screamInstance.transform.position = this.transform.position;
                // Alpha falls linearly, so with screamDuration 2 and timer 0.5 it is 0.75.
                screamSprite.alpha = 1 - timer / screamDuration;
                timer += Time.deltaTime * SelrorixGlobal.KGO.speedFactor;
                yield return new WaitForEndOfFrame();
            }
        }

        if (_screamInstance != null)
        {
            Destroy(_screamInstance);
        }
    }

    /// <summary>
    /// The flag limits the bird to one HitOnce call per scream, however many collisions arrive.
    /// </summary>
    void OnScreamCollide(Collider other)
    {
        if(!alreadyHit)
        {
            this.BirdBehaviour.HitOnce(birdHitAnimationSpeedFactor, numberOfAnimationOnHit);
            alreadyHit = true;
        }
    }

    /// <summary>
    /// Unregisters the sprite sheets named in Awake.
    /// </summary>
    protected override void OnDestroy()
    {
        this.UnregisterSpriteSheets();
    }
}
