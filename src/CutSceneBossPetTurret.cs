/*
 * Stages a cutscene in which a plant pet slides in along a curve and fires a set number of
 * short-lived projectiles at a fixed interval. Meanwhile a parallel coroutine hits the boss bird
 * after a delay. The pet then sets the bird flying and slides back out before its object is
 * deactivated. The projectile prefab is loaded once in Awake, and Start fetches and hides the pet
 * sprite that Play later animates.
 */
using UnityEngine;
using System.Collections;

public class CutSceneBossPetTurret : CutsceneBossBirdDynamic
{
    public float movingInDuration;
    public float movingOutDuration;
    public float delayBeforeMovingOut;
    public float delayBeforeAttack;

    public float projectileLifeDuration = 0.6f;

    public Vector2 petPosition;
    public Vector2 petDestination;

    public AnimationCurve petMovingCurve;

    public int fireTime;
    public float fireInterval;
    public float delayBetweenFireAndHit = 1f;

    public Vector3 projectileOffset;

    private OTAnimatingSprite pet;

    /// <summary>
    /// Loaded in Awake and cloned for every shot.
    /// </summary>
    Object projectile;

    public override void Awake()
    {
        this.spriteSheetsToLoad = new string[] { "Pet_Plant" };
        this.animationToLoad = new string[] { "PetPlant_ani" };

        projectile = Resources.Load(
            "Prefabs/FX/FX_Projectile");

        base.Awake();

    }

    // Use this for initialization
    protected override void Start()
    {
        pet = this.GetComponent<OTAnimatingSprite>();
        pet.visible = false;
    }

    public override IEnumerator Play()
    {

        pet.localPositioning = true;
        this.transform.parent = OT.view.transform;
        // Parenting to the view and subtracting the camera depth keep the pet placed relative to
        // the view.
        pet.depth -= OT.view.cameraDepth;

        float timer = 0;

        pet = this.GetComponent<OTAnimatingSprite>();
        // Waits each frame until the sprite is ready before positioning or animating it.
        while (!pet._isReady)
        {
            yield return new WaitForSeconds(0);
        }

        pet.position = petPosition;

        pet.visible = true;
        pet.PlayLoop("ready");

        // Elapsed time, scaled by the global speed factor, over movingInDuration picks the curve
        // point between petPosition and petDestination.
        while (timer < movingInDuration)
        {
            pet.position = Vector2.Lerp(petPosition, petDestination, petMovingCurve.Evaluate(timer / movingInDuration));
            timer += Time.deltaTime * SelrorixGlobal.KGO.speedFactor;
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(this.delayBeforeAttack);

        pet.PlayLoop("attack_idle");
        // BirdHit runs on its own clock, so the bird's hit timing follows delayBetweenFireAndHit,
        // not when shots are spawned.
        this.StartCoroutine(BirdHit());


        // Each shot first waits fireInterval of scaled time. With fireTime 3, fireInterval 0.5 and
        // speed factor 1, shots leave about 0.5, 1.0 and 1.5 seconds after the attack starts. A
        // fireTime of zero or less skips firing.
        for (int i = 0; i < this.fireTime; ++i)
        {
            float shotTimer = 0;
            while (shotTimer < fireInterval)
            {
                yield return new WaitForEndOfFrame();
                shotTimer += Time.deltaTime * SelrorixGlobal.KGO.speedFactor;

            }
            GameObject projectileGo = Instantiate(
                this.projectile,
                this.transform.position + projectileOffset,
                Quaternion.identity) as GameObject;

            // Each projectile is destroyed after projectileLifeDuration.
            Destroy(projectileGo, projectileLifeDuration);
        }
        
        // Waiting one lifetime lets the last projectile expire before the bird flies.
        yield return new WaitForSeconds(projectileLifeDuration);

        BirdBehaviour.Fly();
        pet.PlayLoop("ready");

        timer = 0;

        yield return new WaitForSeconds(this.delayBeforeMovingOut);

        // The move-in curve is replayed, from the destination back to the start point.
        while (timer < movingOutDuration)
        {
            pet.position = Vector2.Lerp(petDestination, petPosition, petMovingCurve.Evaluate(timer / movingOutDuration));
            timer += Time.deltaTime * SelrorixGlobal.KGO.speedFactor;
            yield return new WaitForEndOfFrame();
        }

        this.gameObject.SetActive(false);

        this.transform.parent = null;
    }

    /// <summary>
    /// Waits delayBetweenFireAndHit, then plays the bird's hit with the shared animation speed
    /// factor.
    /// </summary>
    private IEnumerator BirdHit()
    {
        //wait
        yield return new WaitForSeconds(delayBetweenFireAndHit);

        this.BirdBehaviour.Hit(birdHitAnimationSpeedFactor);
    }

    /// <summary>
    /// Unregisters the sprite sheets named in Awake.
    /// </summary>
    protected override void OnDestroy()
    {
        this.UnregisterSpriteSheets();
    }
}
