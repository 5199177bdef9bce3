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

    private Color blackCorlor = new Color(0.1f, 0.1f, 0.1f, 1f);

    public void Init() {
        Level levelById = LevelsMgr.GetLevelById(this.levelID);
        if (levelById != null) {
            // Completed goals use the plain transparent material at full color; anything else,
            // including an unknown level ID, uses the override material tinted near-black.
            this.sprite.materialReference = levelById.CompletionDisplayed ? "transparent" : "override";
            this.sprite.tintColor = (levelById.CompletionDisplayed ? Color.white : this.blackCorlor);
            return;
        }
        this.sprite.materialReference = "override";
        this.sprite.tintColor = this.blackCorlor;
    }

    /// <summary>
    /// Fades the picture from near-black to white over fadeDuration while the unlock effect plays,
    /// then switches to the transparent material and waits a little longer.
    /// </summary>
    public System.Collections.IEnumerator Unlock() {
        this.timer = 0f;
        this.sprite.materialReference = "override";
        // The effect prefab is loaded once and shared by every element through the static field.
        if (MetagoalElement.fxUnlock == null) {
            MetagoalElement.fxUnlock = (Resources.Load("Prefabs/FX/FX_metagoal_unlock") as GameObject);
        }
        new OTSound(this.soundToPlay);
        GameObject go2 = null;
        if (MetagoalElement.fxUnlock != null) {
            go2 = (Object.Instantiate(MetagoalElement.fxUnlock) as GameObject);
            go2.transform.parent = this.transform;
            go2.transform.localPosition = Vector3.zero;
            go2.transform.localScale = Vector3.one * this.fxScaleFactor;
        } else {
            Debug.LogWarning("FX not found");
        }
        // With fadeDuration at zero or below the loop never runs, so the tint jumps straight to
        // white at the end.
        while (this.timer < this.fadeDuration) {
            this.timer += Time.deltaTime;
            // The ratio can pass 1 on the last frame; Color.Lerp clamps it, so the tint stops at
            // white.
            this.sprite.tintColor = Color.Lerp(this.blackCorlor, Color.white, this.timer / this.fadeDuration);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(this.fxDuration);
        if (go2 != null) {
            // The effect is destroyed 2 seconds after fxDuration has elapsed, so it can outlast
            // the coroutine.
            Object.Destroy(go2, 2f);
        }
        this.sprite.materialReference = "transparent";
        this.sprite.tintColor = Color.white;
        yield return new WaitForSeconds(0.7f);
        yield break;
    }
}
