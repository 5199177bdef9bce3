/*
 * Starts the result scene: it reports achievement progress, sets the chest balances, plays the
 * result music, and then opens the missions panel when any active mission is completed, or else
 * opens the story result screen directly. If the missions panel opens first, the result screen
 * opens after it closes.
 */
using UnityEngine;

public class UIResultSequence : MonoBehaviour
{
    public static UIResultSequence resultSequence;

    public int rank;
    public GameObject menusParent;

    public bool debug;

    public Camera uiCamera;

    private void Awake()
    {
        resultSequence = this;
    }

    void Start()
    {
        StartSequence();
    }

    void StartSequence()
    {
        AchievementsMgr.ReportAllAchievementsProgress(false);

        if (SelrorixGlobal.KGO != null)
            UIChest.Chest.SetCurrencies(SelrorixGlobal.KGO.initFlowers, SelrorixGlobal.KGO.initDiamonds);
        if (MusicMgr.Instance != null)
        {
            MusicMgr.Instance.PlayMusicLoop("resultScreen", true);
        }

        bool storyMissionCompleted = false;

        // Any completed active mission is enough to show the missions panel first.
        foreach (Mission mission in MissionsMgr.GetActiveMissions())
        {
            if (mission != null && mission.Completed)
            {
                storyMissionCompleted = true;
            }
        }

        if (storyMissionCompleted)
        {
            UIMissions.Missions.EventClosing += OnMissionStoryCompleted;
            UIMissions.Missions.displayCloseButton = true;
            UIMissions.Missions.displayNextButton = true;
            UIMissions.Missions.Open();
        }
        else
        {
            UIResultScreenStory.ResultScreenStory.Open();
        }
    }

    public void HideUI()
    {
        uiCamera.enabled = false;
    }

    public void RestoreUI()
    {
        uiCamera.enabled = true;
    }

    /// <summary>
    /// One-shot handler: it unsubscribes itself so that a later close of the missions panel does
    /// not open the result screen a second time.
    /// </summary>
    private void OnMissionStoryCompleted()
    {
        UIMissions.Missions.EventClosing -= OnMissionStoryCompleted;
        UIResultScreenStory.ResultScreenStory.Open();
    }
}
