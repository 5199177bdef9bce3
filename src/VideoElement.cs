/*
 * Turns a button inside a scrollable area into a video launcher. The button becomes available when
 * its level is unlocked, or only when the level is completed if whenCompleted is set. A press that
 * is released without moving far starts the video. A drag past the minimum distance hands control
 * to the nearest ancestor ScrollableArea, so the list scrolls instead.
 */
using UnityEngine;
public class VideoElement : MonoBehaviour
{
    public string levelID;

    public bool whenCompleted;

    public string videoName;

    public TextAsset subtitles;

    public OTSprite sprite;

    public OTSprite icon;

    private bool available;

    private bool controlled;

    private ScrollableArea scrollableArea;

    public void Init() {
        Level level = LevelsMgr.GetLevelById(this.levelID);
        if (this.whenCompleted) {
            this.available = (level != null && level.Completed);
        } else {
            this.available = (level != null && !level.Locked);
        }
        if (this.available) {
            this.sprite.frameName = "level_button";
            this.icon.visible = true;
            return;
        }
        this.sprite.frameName = "level_button_locked";
        this.icon.visible = false;
    }

    private void Awake() {
        // Walks up the hierarchy and stops after the first ancestor that has a ScrollableArea.
        for (Transform parent = this.transform.parent; parent != null; parent = parent.parent) {
            if (this.scrollableArea != null) {
                break;
            }
            this.scrollableArea = parent.GetComponent<ScrollableArea>();
        }
    }

    /// <summary>
    /// Availability is re-read each time the button is enabled, so it follows progress made while
    /// it was hidden.
    /// </summary>
    private void OnEnable() {
        this.Init();
        ELRENORInputControl.EventControlMove += new ELRENORInputControl.elrenorTouchDelegate(this.OnDrag);
    }

    private void OnDisable() {
        ELRENORInputControl.EventControlMove -= new ELRENORInputControl.elrenorTouchDelegate(this.OnDrag);
    }

    private void OnPress() {
        this.controlled = true;
    }

    private void OnRelease() {
        if (this.controlled && this.available) {
            WorldMap.instance.StartVideo(this.videoName, this.subtitles);
        } else {
            this.scrollableArea.OnRelease();
        }
        this.controlled = false;
    }

    private void OnDrag(ELRENORTouch touch) {
        // The squared distance from where the touch began is compared with minMove, so it can
        // trigger only while this button still holds the press.
        if (this.controlled && Vector2.SqrMagnitude(touch.position - this.scrollableArea.initMousePos) > ELRENORInputControl.minMove) {
            this.controlled = false;
            this.scrollableArea.OnPress();
        }
    }
}
