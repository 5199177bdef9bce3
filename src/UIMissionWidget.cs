/*
 * Shows one mission: its description, completion stamp, icons and one reward widget per reward.
 * Assigning Mission marks the widget dirty, and Update calls Refresh to rebuild the display.
 * CheckMission rewards a completed mission and plays ValidMission, which empties the widget and
 * raises EventMissionValidated. SetNewMission swaps in a mission and plays RenewMission, which
 * raises EventMissionRenewed. Both coroutines skip their tweens and waits when the last
 * CheckMission call passed immediate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIMissionWidget : MonoBehaviour {

    public UILabel descr;
    public UISprite valid;
    public UISprite missionWorldIcon;
    public UISprite missionIcon;
    public Transform rewardParent;
    public UITweener tweenValid;
    public UITweener tweenRenew;
    public UITweener tweenNew;
    public UISprite newMission;
    public bool displayProgress;
    public int offsetWidget;

    private List<UIRewardWidget> rewardWidgets;

    public delegate void voidDelegate();

    public event voidDelegate EventMissionValidated;

    public event voidDelegate EventMissionRenewed;

    /// <summary>
    /// Label color markup prepended to the description to tint it green during validation.
    /// </summary>
    private string validColor = "[00cc00]";

    private Mission _mission;
    public Mission Mission {
        get { return _mission; }
        set {
            // Both branches hide the new-mission stamp; only RenewMission shows it.
            if(_mission != value) {
                _mission = value;
                newMission.enabled = false;
            }
            else {
                newMission.enabled = false;
            }
            _dirty = true;
        }
    }

    /// <summary>
    /// Set only by CheckMission, so RenewMission uses the value from the last check.
    /// </summary>
    private bool immediate;

    private bool _dirty = true;

    void Awake() {
        // Reward widgets already under rewardParent are reused; Refresh only adds more.
        rewardWidgets = rewardParent.GetComponentsInChildren<UIRewardWidget>().ToList();
    }

    public void Refresh() {
        _dirty = false;
        if(_mission != null) {
            if(displayProgress) {
                descr.text = _mission.FormatProgressDescription();
            }
            else {
                descr.text = _mission.FormatDescription();
            }
            valid.enabled = _mission.Completed;
            rewardParent.gameObject.SetActive(true);
            // The pool grows to the reward count and never shrinks; for example 2 widgets and 3
            // rewards add one widget at x = 2*offsetWidget, and extra widgets are hidden.
            for(int i = rewardWidgets.Count; i < _mission.rewards.Count; i++) {
                GameObject temp = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Widget/RewardWidget"));
                temp.transform.parent = rewardParent;
                var widget = temp.GetComponent<UIRewardWidget>();
                // The display tween's from and to are both the slot position, and the collect
                // tween starts there.
                widget.transform.localPosition = widget.collectTween.from = widget.displayTween.from = widget.displayTween.to
                    = new Vector3(i*offsetWidget, 0f, 0f);
                widget.transform.localScale = Vector3.one;
                widget.destroyOnCollect = false;
                rewardWidgets.Add(widget);
            }
            for(int i = 0; i < rewardWidgets.Count; i++) {
                if(i < _mission.rewards.Count) {
                    rewardWidgets[i].Reward = _mission.rewards[i];
                    rewardWidgets[i].gameObject.SetActive(true);
                }
                else {
                    rewardWidgets[i].gameObject.SetActive(false);
                }
            }
            
            missionIcon.enabled = true;
            if(missionIcon != null) {
                // For example desc "mission_jump" gives sprite "mission_icon_jump".
                missionIcon.spriteName = "mission_icon_" +  _mission.desc.Replace("mission_", string.Empty);
            }
            if(string.IsNullOrEmpty(_mission.worldID)) {
                missionWorldIcon.enabled = false;
            }
            else {
                missionWorldIcon.enabled = true;
                missionWorldIcon.spriteName = "mission_patch_" + _mission.worldID;
            }
        }
        else {
            descr.text = string.Empty;
            missionWorldIcon.enabled = false;
            missionIcon.enabled = false;
            rewardParent.gameObject.SetActive(false);
            valid.enabled = false;
            newMission.enabled = false;
        }
    }

    void Start() {
        _dirty = true;
    }

    void Update() {
        if(_dirty) {
            Refresh();
        }
    }
    
    public bool CheckMission(bool _immediate) {
        Debug.Log("Cheking a mission");
        immediate = _immediate;
        // Rewarding happens at once, before the validation animation starts.
        if(_mission != null && _mission.Completed) {
            _mission.RewardMission();
            StartCoroutine("ValidMission");
            Debug.Log("Mission completed, validation...");
            return true;
        }
        Debug.Log("Mission not completed");
        return false;
    }

    public bool SetNewMission(Mission mission) {
        if(mission != null) {
            // Assigns the field, not the property, so the stamp is not hidden here; RenewMission
            // calls Refresh itself.
            _mission = mission;
            StartCoroutine("RenewMission");
            return true;
        }
        return false;
    }

    IEnumerator RenewMission() {
        if(!immediate) {
            tweenRenew.Play(true);
            yield return new WaitForSeconds(tweenRenew.duration);
        }

        // The content changes between the two halves of the renew tween, while it is played
        // forward and then back.
        Refresh();
        if(!immediate) {
            tweenRenew.Play(false);
            new OTSound("result_mission_new");
            yield return new WaitForSeconds(tweenRenew.duration);
        }

        if(!immediate) {
            newMission.enabled = true;
            tweenNew.ResetForward();
            tweenNew.Play(true);
            new OTSound("menu_stamp");
            yield return new WaitForSeconds(tweenNew.duration);
        }
        else {
            newMission.enabled = true;
            // In immediate mode the stamp tween jumps to its end state instead of playing.
            tweenNew.Sample(1.0f, true);
        }

        if(EventMissionRenewed != null) {
            EventMissionRenewed();
        }
    }

    IEnumerator ValidMission() {
        if(!immediate) {
            tweenValid.Play(true);
            // The tint is prepended to whatever text Refresh wrote.
            descr.text = validColor + descr.text;
            yield return new WaitForSeconds(tweenValid.duration);
        }

        if(!immediate) {
            valid.enabled = true;
            yield return new WaitForSeconds(0.4f);
        }

        if(!immediate) {
            foreach(UIRewardWidget widget in rewardWidgets) {
                if(widget.gameObject.activeSelf) {
                    widget.Close();
                    new OTSound("result_mission_star_out");
                    new OTSound("result_mission_star_move");
                    // Rewards are collected one after another, waiting one collect-tween duration
                    // for each active widget.
                    yield return new WaitForSeconds(widget.collectTween.duration);
                }
            }
        }
        else {
            foreach(UIRewardWidget widget in rewardWidgets) {
                if(widget.gameObject.activeSelf) {
                    widget.CollectNow();
                }
            }
        }

        new OTSound("result_mission_star_in");
        tweenValid.Play(false);
        valid.enabled = false;
        descr.text = string.Empty;
        // The mission is dropped here, so a following CheckMission returns false until a new
        // mission is set.
        _mission = null;

        if(EventMissionValidated != null) {
            EventMissionValidated();
        }
    }
}
