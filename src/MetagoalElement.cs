/*
 * Shows a level's metagoal sprite either lit or dark and plays its unlock animation. Init picks
 * the material and tint from whether the level's completion is displayed, falling back to the dark
 * look when the level cannot be found. The Unlock coroutine switches to the "override" material,
 * plays a sound and spawns an effect prefab that is loaded once and cached for every instance. It
 * then fades the tint from near-black to white over fadeDuration, holds for fxDuration, and ends
 * on the "transparent" material with a white tint.
 */
using UnityEngine;
public class MetagoalElement : MonoBehaviour
{
    public string levelID;

    public OTSprite sprite;

    public float fadeDuration;

    private float timer;

    public string soundToPlay = "world_map_unlock_metagoal_normal";

    public float fxScaleFactor = 1f;

    public float fxDuration = 2.5f;

    private static GameObject fxUnlock;

    private Color blackColor = new Color(0.1f, 0.1f, 0.1f, 1f);

    public void Init() {
        Level level = LevelsMgr.GetLevelById(this.levelID);
        if (level != null) {
            this.sprite.materialReference = level.CompletionDisplayed ? "transparent" : "override";
            this.sprite.tintColor = (level.CompletionDisplayed ? Color.white : this.blackColor);
            return;
        }
        this.sprite.materialReference = "override";
        this.sprite.tintColor = this.blackColor;
    }

    public System.Collections.IEnumerator Unlock() {
        this.timer = 0f;
        this.sprite.materialReference = "override";
        // The cache is static, so the prefab is loaded on the first unlock and reused; if loading
        // fails it stays null and is retried on the next unlock.
        if (MetagoalElement.fxUnlock == null) {
            MetagoalElement.fxUnlock = (Resources.Load("Prefabs/FX/FX_metagoal_unlock") as GameObject);
        }
        new OTSound(this.soundToPlay);
        GameObject fx = null;
        if (MetagoalElement.fxUnlock != null) {
            fx = (Object.Instantiate(MetagoalElement.fxUnlock) as GameObject);
            fx.transform.parent = this.transform;
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localScale = Vector3.one * this.fxScaleFactor;
        } else {
            Debug.LogWarning("FX not found");
        }
        // With fadeDuration 1 and a timer of 0.5 the tint is halfway to white; Lerp clamps past 1,
        // so an overshooting last frame still ends on white, and a zero duration skips the fade.
        while (this.timer < this.fadeDuration) {
            this.timer += Time.deltaTime;
            this.sprite.tintColor = Color.Lerp(this.blackColor, Color.white, this.timer / this.fadeDuration);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(this.fxDuration);
        if (fx != null) {
            // The effect is removed two seconds after this point rather than at once.
            Object.Destroy(fx, 2f);
        }
        this.sprite.materialReference = "transparent";
        this.sprite.tintColor = Color.white;
        // Keeps the coroutine running a little longer, so a caller that yields on Unlock waits
        // through this pause too.
        yield return new WaitForSeconds(0.7f);
        yield break;
    }
}
