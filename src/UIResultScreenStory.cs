/*
 * Drives the story-mode result screen after a stage: it shows either the stage-clear or the
 * try-again layout, then animates the outcome. On a win it shows medals, a flower count with a
 * rank stamp and reward widgets; on a loss it moves a marker along the minimap by distance
 * travelled. Open starts this full sequence, but SpecialOpen, used when coming back from the shop,
 * only shows the buttons again. OnOpening resets the widgets, OnOpened starts the ResultSequence
 * coroutine, and the coroutine ends by opening the chest and granting the flowers. A tap sets
 * immediate, which skips the remaining waits, and the button handlers close the window and then
 * load the next scene from one-shot EventClosed callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIResultScreenStory : UIWindow
{
    /// <summary>
    /// Assigned in Awake; the ResultScreenStory getter instantiates the panel prefab when this is
    /// null.
    /// </summary>
    private static UIResultScreenStory _instance;

    public UILabel victoryStateLabel;

    public UISprite selrorix;
    public UISprite minimap;

    public UITweener medal1Tween;
    public UITweener medal2Tween;
    public UITweener medal3Tween;

    public UILabel flowers;
    public UILabel flowersTotal;
    public UITweener flowerx2Tween;
    public UITweener flowerBumpTween;
    public UIFilledSprite flowersSlider;
    public UISprite fillingDot;
    /// <summary>
    /// Radius, in local units, of the circle that fillingDot moves along around its starting
    /// position.
    /// </summary>
    public float dotDistance = 80f;
    /// <summary>
    /// Seconds the loss marker takes to cover the full objective; distances shorter than the
    /// objective take a proportionally shorter time.
    /// </summary>
    public float distanceTime = 1f;

    public Transform chestTarget;

    public GameObject winObject;
    public GameObject loseObject;
    public GameObject btnRestart;
    public GameObject btnSkip;
    public GameObject btnNext;
    public UILabel lblSkipValue;

    public Transform rewardsParent;

    public UISprite rank;
    public UITweener rankTween;
    /// <summary>
    /// Seconds the flower counter takes to count up to collectedFlowers, whatever that count is.
    /// </summary>
    public float flowersDuration;

    public TweenPosition btnNextTween;
    public TweenPosition btnLeftTween;

    private UISprite medal1;
    private UISprite medal2;
    private UISprite medal3;

    /// <summary>
    /// Flowers earned this run, set from KGO.Flowers in ResultSequence, doubled there when the
    /// "ultimate" purchase is owned, and handed to the chest in OnChestOpened.
    /// </summary>
    private int collectedFlowers = 0;

    private Vector3 dotInitPos;

    private List<UIRewardWidget> rewards = new List<UIRewardWidget>();

    /// <summary>
    /// Set by OnPress when the player taps during the sequence; loops and waits in ResultSequence
    /// and Closing check it to finish their step at once.
    /// </summary>
    private bool immediate;
    /// <summary>
    /// Blocks OnShopPressed and DisplayIAP from opening the shop a second time until
    /// OnShopCompleted clears it.
    /// </summary>
    private bool shopOpen;
    /// <summary>
    /// Polled by the coroutine while a tutorial is showing; the tutorial and collect callbacks set
    /// it back to false to let the coroutine continue.
    /// </summary>
    private bool wait;

    /// <summary>
    /// True after Open and false after SpecialOpen; OnOpening and OnOpened read it to choose
    /// between the full animated sequence and just showing the buttons.
    /// </summary>
    bool _firstOpen = true;

    private static Dictionary<string, int> medalsLogged;

    private static string panelName = "ResultScreenStoryPanel";

    /// <summary>
    /// Relies on the prefab's Awake assigning _instance during Instantiate, so the first access
    /// both creates the panel and returns it.
    /// </summary>
    public static UIResultScreenStory ResultScreenStory
    {
        get
        {
            if (_instance == null)
            {
                UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
            }
            return _instance;
        }
    }

    protected override void Awake()
    {
        // The medal sprites are found under their tweens so OnOpening can dim the medals that were
        // not won, with alpha 0.5 against 1.
        medal1 = medal1Tween.GetComponentInChildren<UISprite>();
        medal2 = medal2Tween.GetComponentInChildren<UISprite>();
        medal3 = medal3Tween.GetComponentInChildren<UISprite>();
        base.Awake();
        _instance = this;
        
        // The dot's resting position is stored before it is ever moved, because ResultSequence
        // places the dot relative to this point on every step.
        dotInitPos = fillingDot.transform.localPosition;
    }

    public override void Open()
    {
        // The flag is set before base.Open so it is already in place when the base class raises
        // OnOpening and OnOpened.
        _firstOpen = true;
        base.Open();
    }

    public override void SpecialOpen()
    {
        _firstOpen = false;
        base.SpecialOpen();
    }

    protected override void OnOpening()
    {
        base.OnOpening();

        // The chest shows the stored balances first, before this run's flowers are added through
        // CollectFlowers.
        UIChest.Chest.SetCurrencies(GlobalConfig.Instance.Flowers, GlobalConfig.Instance.Diamonds);

        collectedFlowers = 0;

        btnNextTween.gameObject.SetActive(false);
        btnLeftTween.gameObject.SetActive(false);

        if (SelrorixGlobal.KGO.victory)
        {
            victoryStateLabel.text = Localization.Localize("STAGE CLEAR");

            loseObject.SetActive(false);
            winObject.SetActive(true);

            flowerx2Tween.ResetForward();

            if (medalsLogged == null)
                medalsLogged = new Dictionary<string, int>
                    {
                        {"4", 0},
                        {"8", 0},
                        {"12", 0},
                    };


            // Logs once a session for a level named "4", "8" or "12": its value is set once logged.
            if (LevelsMgr.activeLevel.name != null && medalsLogged.ContainsKey(LevelsMgr.activeLevel.name) && medalsLogged[LevelsMgr.activeLevel.name] == 0)
            {
                medalsLogged[LevelsMgr.activeLevel.name] = 1;
                AnalyticsMgr.LogEventWithParameter("MedalsOnCompletedLevel_" + LevelsMgr.activeLevel.id, "number",
                    LevelsMgr.activeWorld.Medals.ToString());
            }

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["level id"] = LevelsMgr.activeLevel.id;
            parameters["count"] = SelrorixGlobal.KGO.Flowers.ToString();
            AnalyticsMgr.LogEventWithParameters("FlowerEarnedOnCompletedLevel", parameters, false);
        }
        else
        {
            victoryStateLabel.text = Localization.Localize("TRY AGAIN");

            winObject.SetActive(false);
            loseObject.SetActive(true);

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["level_id"] = LevelsMgr.activeLevel.id;
            parameters["meters"] = SelrorixGlobal.KGO.Distance.ToString();
            parameters["obstacle id"] = SelrorixGlobal.KGO.LastHitObstacle != null
                ? SelrorixGlobal.KGO.LastHitObstacle.name
                : "null";
            parameters["obstacle type"] = SelrorixGlobal.KGO.LastHitObstacle != null
                ? SelrorixGlobal.KGO.LastHitObstacle.Name
                : "null";
            AnalyticsMgr.LogEventWithParameters("GameOver", parameters, false);
        }

        // On a full open the widgets are put back to their start state so the coroutine can
        // animate them from zero.
        if (_firstOpen)
        {
            if (SelrorixGlobal.KGO.victory)
            {
                flowersTotal.text = string.Empty;
                flowerBumpTween.ResetForward();
                flowerx2Tween.ResetForward();
                if (SelrorixGlobal.KGO.MedalCollectedInLevel(0))
                    medal1Tween.ResetForward();

                else
                    medal1Tween.ResetBackward();

                if (SelrorixGlobal.KGO.MedalCollectedInLevel(1))
                    medal2Tween.ResetForward();
                else
                    medal2Tween.ResetBackward();

                if (SelrorixGlobal.KGO.MedalCollectedInLevel(2))
                    medal3Tween.ResetForward();
                else
                    medal3Tween.ResetBackward();

                // Medals collected in this run are drawn at full alpha and the rest at 0.5.
                medal1.alpha = SelrorixGlobal.KGO.MedalCollectedInLevel(0) ? 1 : 0.5f;
                medal2.alpha = SelrorixGlobal.KGO.MedalCollectedInLevel(1) ? 1 : 0.5f;
                medal3.alpha = SelrorixGlobal.KGO.MedalCollectedInLevel(2) ? 1 : 0.5f;

                // Before the sequence starts, a medal is shown only when it was not collected in
                // this run but the level already owns it; ResultSequence shows the medals
                // collected in this run as it plays them.
                medal1Tween.gameObject.SetActive(!SelrorixGlobal.KGO.MedalCollectedInLevel(0) &&
                                              LevelsMgr.activeLevel.GetMedal(1));
                medal2Tween.gameObject.SetActive(!SelrorixGlobal.KGO.MedalCollectedInLevel(1) &&
                                              LevelsMgr.activeLevel.GetMedal(2));
                medal3Tween.gameObject.SetActive(!SelrorixGlobal.KGO.MedalCollectedInLevel(2) &&
                                              LevelsMgr.activeLevel.GetMedal(3));
            }

            rank.enabled = false;

            flowersSlider.fillAmount = 0f;

            flowers.text = string.Empty;
            flowers.enabled = false;

            fillingDot.enabled = false;
        }
        else
        {
            if (SelrorixGlobal.KGO.victory)
            {
                // On a reopen from the shop, the sequence has already run, so every medal the
                // level owns is shown.
                medal1Tween.gameObject.SetActive(LevelsMgr.activeLevel.GetMedal(1));
                medal2Tween.gameObject.SetActive(LevelsMgr.activeLevel.GetMedal(2));
                medal3Tween.gameObject.SetActive(LevelsMgr.activeLevel.GetMedal(3));
            }
        }
    }

    protected override void OnOpened()
    {
        base.OnOpened();
        if (_firstOpen)
        {
            // The coroutine is started by name, so StopCoroutine("ResultSequence") can stop it.
            StartCoroutine("ResultSequence");
        }
        else
        {
            DisplayNextSkipButtons();
        }
    }

    /// <summary>
    /// Shows the bottom buttons: Next on a win; on a loss, Skip with its price when the level has a
    /// skip value and locked levels follow, otherwise Next only when the next level exists and is
    /// unlocked.
    /// </summary>
    void DisplayNextSkipButtons()
    {
        btnNextTween.gameObject.SetActive(true);
        btnLeftTween.gameObject.SetActive(true);
        btnNextTween.Play(true);
        btnLeftTween.Play(true);
        btnRestart.SetActive(true);

        if (SelrorixGlobal.KGO.victory)
        {
            btnSkip.SetActive(false);
            btnNext.SetActive(true);
        }
        else
        {
            // skipValue is nullable; only a level with a price can be skipped.
            if (LevelsMgr.activeLevel.skipValue.HasValue &&
                AchievementsMgr.HasNextLockedLevels(LevelsMgr.activeLevel.id))
            {
                btnNext.SetActive(false);
                btnSkip.SetActive(true);
                lblSkipValue.text = LevelsMgr.activeLevel.skipValue.ToString();
            }
            else
            {
                var nextLevel = LevelsMgr.GetNextLevel();
                if(nextLevel != null && nextLevel.Locked == false)
                    btnNext.SetActive(true);
                else
                    btnNext.SetActive(false);
                btnSkip.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Plays the result animation step by step and waits on tweens, timers or tutorials between
    /// steps. It then opens the chest and grants collectedFlowers through ApplicasaMgr. Any wait
    /// guarded by immediate is skipped once the player taps.
    /// </summary>
    IEnumerator ResultSequence()
    {
        // The collider catches taps for OnPress while the sequence runs; it is disabled again near
        // the end.
        collider.enabled = true;
        
        immediate = false;
        
        btnNextTween.gameObject.SetActive(true);
        btnLeftTween.gameObject.SetActive(true);
        btnNextTween.ResetForward();
        btnLeftTween.ResetForward();

        int distance = SelrorixGlobal.KGO.Distance;
        int objectif = SelrorixGlobal.KGO.Objectif;
        float progress = 0;
        // Example: objective 1000 with distanceTime 1 gives 1000 units a second, so a run that
        // ended at 500 takes half a second to animate.
        float distancePerSeconds = (float) objectif/distanceTime;

        collectedFlowers = SelrorixGlobal.KGO.Flowers;

        // Read once here and reused twice, first to show the doubled flower count and then to
        // double the flowers actually granted.
        Purchase ultimate = PurchaseMgr.GetPurchaseById("ultimate");

        if (SelrorixGlobal.KGO.victory)
        {
            int medalSoundNumber = 1;

            // medalSoundNumber only goes up for collected medals, so the sounds play as 1, 2, 3 in
            // order whichever medals were won.
            if (SelrorixGlobal.KGO.MedalCollectedInLevel(0))
            {
                medal1Tween.gameObject.SetActive(true);
                medal1Tween.Play(true);

                if (!immediate)
                {
                    new OTSound("result_medal_" + medalSoundNumber);
                    yield return new WaitForSeconds(medal1Tween.duration);
                }

                medalSoundNumber++;
            }

            if (SelrorixGlobal.KGO.MedalCollectedInLevel(1))
            {
                medal2Tween.gameObject.SetActive(true);
                medal2Tween.Play(true);

                if (!immediate)
                {
                    new OTSound("result_medal_" + medalSoundNumber);
                    yield return new WaitForSeconds(medal2Tween.duration);
                }

                medalSoundNumber++;
            }

            if (SelrorixGlobal.KGO.MedalCollectedInLevel(2))
            {
                medal3Tween.gameObject.SetActive(true);
                medal3Tween.Play(true);

                if(!immediate)
                {
                    new OTSound("result_medal_" + medalSoundNumber);
                    yield return new WaitForSeconds(medal3Tween.duration);
                }

                medalSoundNumber++;
            }

            int totalFlowers = LevelLoader.totalFlowers;
            progress = 0;

            // Rate chosen so the count reaches collectedFlowers after flowersDuration seconds; the
            // accumulation sound is given the same length.
            float flowersPerSeconds = collectedFlowers/flowersDuration;
            int _rank = 0;

            new OTSound("result_flower_accumulation").Duration(collectedFlowers/flowersPerSeconds);

            float _storeDuration = rankTween.duration;
            fillingDot.enabled = true;

            // With zero flowers this loop never runs, and the check after it still stamps the wood
            // rank.
            while (progress < collectedFlowers)
            {
                if (immediate)
                {
                    progress = collectedFlowers;
                    // Zeroing the tween duration makes any rank stamp triggered in this last step
                    // appear instantly; the stored duration is restored after the loop.
                    rankTween.duration = 0f;
                }
                else
                {
                    progress += flowersPerSeconds*Time.deltaTime;
                }

                // Clamping keeps the last frame step from overshooting, so the final count equals
                // collectedFlowers exactly.
                progress = Mathf.Clamp(progress, 0f, collectedFlowers);

                flowersTotal.text = Mathf.RoundToInt(progress).ToString();
                // The count's share is scaled by the share of the level's flowers that were not
                // left in levelFlowers. Example: 50 collected, 100 total, 20 left gives a factor
                // of 0.8, so at a count of 25 percent is 0.5 × 0.8 = 0.4.
                float percent = ((progress/collectedFlowers)*((float) (totalFlowers - LevelLoader.levelFlowers.Count)/totalFlowers));

                flowers.text = TextFormatter.FormatNumber(Mathf.RoundToInt(percent*100)) + " %";
                // The dot moves along an arc from 200° to -20° as percent goes from 0 to 1; at 0.4
                // the angle is 112°.
                float angle = Mathf.Lerp(200f, -20f, percent);
                angle *= Mathf.Deg2Rad;
                fillingDot.transform.localPosition = dotInitPos + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f)*dotDistance;

                // The fill runs between 0.11 and 0.89 to match the arc; at percent 0.4 it is 0.11
                // + 0.78 × 0.4 = 0.422.
                flowersSlider.fillAmount = Mathf.Lerp(0.11f, 0.89f, percent);

                if(SelrorixGlobal.KGO.victory)
                {
                    // Thresholds are checked in ascending order and _rank only goes up, so one
                    // fast step can stamp several ranks in a row and each is stamped at most once.
                    if(percent > 0.25f && _rank < 1)
                    {
                        rank.enabled = true;
                        rank.spriteName = "icon_flowerbar_wood";
                        _rank = 1;
                        rankTween.Reset();
                        rankTween.Play(true);
                        new OTSound("result_rank_stamp_d");
                    }
                        
                    if(percent > 0.5f && _rank < 2)
                    {
                        rank.enabled = true;
                        rank.spriteName = "icon_flowerbar_bronze";
                        _rank = 2;
                        rankTween.Reset();
                        rankTween.Play(true);
                        new OTSound("result_rank_stamp_c");
                    }

                    if(percent > 0.75f && _rank < 3)
                    {
                        rank.enabled = true;
                        rank.spriteName = "icon_flowerbar_silver";
                        _rank = 3;
                        rankTween.Reset();
                        rankTween.Play(true);
                        new OTSound("result_rank_stamp_b");
                    }
                        
                    // Gold needs percent of exactly 1, which can only happen when no flowers of
                    // the level are left in levelFlowers.
                    if(percent >= 1 && _rank < 4)
                    {
                        rank.enabled = true;
                        rank.spriteName = "icon_flowerbar_gold";
                        _rank = 4;
                        rankTween.Reset();
                        rankTween.Play(true);
                        new OTSound("result_rank_stamp_a");
                    }
                }

                yield return new WaitForFixedUpdate();
            }

            // A win always ends with at least the wood rank, even when percent never went past
            // 0.25.
            if (_rank == 0 && SelrorixGlobal.KGO.victory)
            {
                rank.enabled = true;
                rank.spriteName = "icon_flowerbar_wood";
                _rank = 1;
                rankTween.Reset();
                rankTween.Play(true);
                new OTSound("result_rank_stamp_d");
            }
            
            // Restores the duration that was zeroed when the loop was skipped.
            rankTween.duration = _storeDuration;
            
            if (!immediate) yield return new WaitForSeconds(1f);

            if(_rank == 1)
                MusicMgr.Instance.PlayMusicOnce("result_rank_jingle_d", false);
            if(_rank == 2)
                MusicMgr.Instance.PlayMusicOnce("result_rank_jingle_c", false);
            if(_rank == 3)
                MusicMgr.Instance.PlayMusicOnce("result_rank_jingle_b", false);
            if(_rank == 4)
                MusicMgr.Instance.PlayMusicOnce("result_rank_jingle_a", false);
            
            if (!immediate) yield return new WaitForSeconds(0.5f);

            // The rank tutorial appears once per save; the coroutine waits until OnTutorialClose
            // clears wait.
            if (!SaveGame.HasKey("first_rank"))
            {
                SaveGame.SetInt("first_rank", 1);
                UITutorial.Tutorial.Open("rank");
                UITutorial.Tutorial.EventClosed += OnTutorialClose;

                wait = true;

                while (wait)
                {
                    yield return new WaitForEndOfFrame();
                }    
            }

            // The doubling is only shown here; collectedFlowers itself is doubled at the end, just
            // before the currency is granted.
            if (ultimate != null && ultimate.Bought)
            {
                if (!immediate)
                {
                    flowerx2Tween.Play(true);

                    while (flowerx2Tween.enabled)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    new OTSound("comboTrigger");
                    flowerBumpTween.Play(true);

                    while (flowerBumpTween.enabled)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    // The label changes while the bump tween is at its peak, and the tween then
                    // plays backward.
                    flowersTotal.text = (collectedFlowers*2).ToString();
                    flowerBumpTween.Play(false);

                    while (flowerBumpTween.enabled)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
                else
                {
                    flowersTotal.text = (collectedFlowers*2).ToString();
                }
            }

            UnityEngine.Object rewardPrefab = Resources.Load("Prefabs/UI/Widget/RewardWidget");
            rewards = new List<UIRewardWidget>();
            int i = 0;

            foreach (Reward reward in AchievementsMgr.stageRewardToDisplay)
            {
                if (reward is FlowerReward || reward is ConsumableReward)
                {
                    GameObject go = Instantiate(rewardPrefab) as GameObject;
                    go.transform.parent = rewardsParent;
                    go.transform.localScale = Vector3.one;

                    UIRewardWidget widget = go.GetComponent<UIRewardWidget>();

                    if (widget)
                    {
                        // Each widget slides in from x = 1200 to its own target moved 100 units
                        // per earlier widget, so the third widget lands 200 units right of the
                        // first.
                        widget.displayTween.@from = new Vector3(1200, 0, 0);
                        widget.displayTween.to += new Vector3(100 * i, 0, 0);

                        widget.Reward = reward;
                        rewards.Add(widget);
                        i++;

                        if (!immediate)
                        {
                            widget.Open();
                            yield return new WaitForSeconds(widget.displayTween.duration);
                        }
                        else
                        {
                            widget.OpenImmediate();
                        }
                    }
                    else
                    {
                        Destroy(go);
                    }
                }
            }

            // The list is cleared so the same rewards are not shown again on a later result
            // screen.
            AchievementsMgr.stageRewardToDisplay.Clear();

            UIChest.displayShop = true;

            yield return new WaitForSeconds(.5f);

            if (UniRate.Instance != null && UniRate.Instance.ShouldPromptForRating())
            {
                UniRate.Instance.ShowPrompt();
            }
        }
        else
        {
            UIChest.displayNew = false;

            progress = 0;

            new OTSound("result_distance_accumulation").Duration(((float)distance/(float)objectif)*distanceTime);

            while (progress < distance)
            {
                if (immediate)
                {
                    progress = distance;
                }
                progress += distancePerSeconds*Time.deltaTime;

                progress = Mathf.Clamp(progress, 0f, (float) distance);

                selrorix.transform.localPosition = new Vector3(Mathf.Lerp(- minimap.transform.localScale.x*0.5f, minimap.transform.localScale.x*0.5f, progress/objectif), 0f, 0f);

                yield return new WaitForFixedUpdate();
            }
        }

        // A pet whose levelRequiered matches this level gets a one-time unlock tutorial; the
        // "display_pet_unlock_" key stops it from showing again.
        if (LevelsMgr.activeLevel != null)
        {
            Item itm = ItemsMgr.ItemsList.Find(
                item => item is PetItem && ((PetItem)item).levelRequiered == LevelsMgr.activeLevel.id);

            if (itm != null)
            {
                PetItem pet = itm as PetItem;

                if (LevelsMgr.levelsCompletedToDisplay.Contains(pet.levelRequiered) &&
                    !SaveGame.HasKey("display_pet_unlock_" + pet.id))
                {
                    SaveGame.SetInt("display_pet_unlock_" + pet.id, 1);
                    wait = true;
                    UITutorial.Tutorial.EventClosed += OnTutorialClose;
                    UITutorial.Tutorial.Open("reward_" + pet.id);

                    while (wait)
                    {
                        yield return new WaitForSeconds(0.2f);
                    }
                }
            }
        }

        UIChest.displayShop = true;
        // From here on the chest's shop button leads to OnShopPressed, and OnChestOpened runs once
        // the chest has opened.
        UIChest.Chest.ShopPressed = OnShopPressed;
        UIChest.Chest.EventOpened += OnChestOpened;
        UIChest.Chest.Open();

        // The sequence is over, so taps no longer go to OnPress.
        collider.enabled = false;

        if (ultimate != null && ultimate.Bought)
        {
            collectedFlowers *= 2;
        }

        // The currency is granted and saved here, separately from the chest animation that
        // CollectFlowers plays.
        ApplicasaMgr.GiveVirtualCurrency(collectedFlowers, Applicasa.Currency.MainCurrency);
        ApplicasaMgr.instance.SaveGame();
    }

    private void Update()
    {
        // The Escape key, which is the Android back button, acts like the map button.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnMapPressed();
        }
    }

    /// <summary>
    /// Runs once per chest opening because it unsubscribes itself, then shows the buttons and
    /// animates the flowers into the chest.
    /// </summary>
    void OnChestOpened()
    {
        DisplayNextSkipButtons();

        UIChest.Chest.EventOpened -= OnChestOpened;
        UIChest.Chest.CollectFlowers(collectedFlowers);
    }

    private void OnUnlockPressed(UIUnlockWidget widget)
    {
        if (widget.Upgrade is ShopGood)
        {
            UIShop.Shop.goodToOpen = widget.Upgrade as ShopGood;
            OnShopPressed();
        }
    }

    /// <summary>
    /// Ends the wait loops in ResultSequence; unsubscribing keeps later tutorials from calling it.
    /// </summary>
    private void OnTutorialClose()
    {
        UITutorial.Tutorial.EventClosed -= OnTutorialClose;
        wait = false;
    }

    private void OnTutorialHatClose()
    {
        UITutorial.Tutorial.EventClosed -= OnTutorialHatClose;
        OnShopPressed();
    }

    /// <summary>
    /// Receives presses on this window's collider, which is only enabled while the sequence, the
    /// shop switch or Closing is running.
    /// </summary>
    private void OnPress(bool _pressed)
    {
        if (_pressed)
        {
            immediate = true;
        }
    }

    private void OnReplayPressed()
    {
        if (state == EWindowState.opened)
        {
            // Winning the boss level "4_boss" leads to the ending video instead of a replay; Next,
            // Map and Menu check the same condition.
            if (SelrorixGlobal.KGO.victory && LevelsMgr.activeLevel != null && LevelsMgr.activeLevel.id == "4_boss")
            {
                OnBossLeave();
                return;
            }

            UILoadingScreen.levelToLoad = "Start_Pattern";

            // Retry counts are stored per level id; the counter goes up only on losses before the
            // level's first win, and the win reports that count.
            string levelRetryKey = "LevelRetryNb" + LevelsMgr.activeLevel.id;

            if (!SaveGame.HasKey(levelRetryKey))
            {
                SaveGame.SetInt(levelRetryKey, 0);
            }

            string completedLevelKey = "CompletedLevel" + LevelsMgr.activeLevel.id;


            if (SelrorixGlobal.KGO.victory)
            {
                AnalyticsMgr.LogEventWithParameter("Level replayed", "level id", LevelsMgr.activeLevel.id);

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["number"] = SaveGame.GetInt(levelRetryKey).ToString();
                parameters["level id"] = LevelsMgr.activeLevel.id;

                AnalyticsMgr.LogEventWithParameters("Level retry number before victory", parameters, false);

                if (!SaveGame.HasKey(completedLevelKey))
                {
                    SaveGame.SetInt(completedLevelKey, 1);
                }
            }
            else
            {
                // Once completedLevelKey exists, later losses no longer add to the retry count.
                if (!SaveGame.HasKey(completedLevelKey))
                {
                    SaveGame.SetInt(levelRetryKey, SaveGame.GetInt(levelRetryKey) + 1);
                }

                CutScene.OnRetry = true;
            }

            AnalyticsMgr.LogEventWithParameter("Level retried", "level id", LevelsMgr.activeLevel.id);

            // The scene load waits until the close animation has finished, through a one-shot
            // EventClosed handler.
            EventClosed += LoadOnClose;
            Close();
        }
    }

    private void OnNextPressed()
    {
        if (state == EWindowState.opened)
        {
            if (SelrorixGlobal.KGO.victory && LevelsMgr.activeLevel != null && LevelsMgr.activeLevel.id == "4_boss")
            {
                OnBossLeave();
                return;
            }

            // The window closes first; the world map opens from LoadWorldMapOnClose once closing
            // is done, and the interstitial is requested straight away.
            EventClosed += LoadWorldMapOnClose;
            Close();
            
            CrossPromoMgr.ShowInterstitial(CrossPromoLocation.EndMission);
        }
    }

    private void OnMapPressed()
    {
        if (state == EWindowState.opened)
        {
            if (SelrorixGlobal.KGO.victory && LevelsMgr.activeLevel != null && LevelsMgr.activeLevel.id == "4_boss")
            {
                OnBossLeave();
                return;
            }

            EventClosed += LoadWorldMapOnClose;
            Close();
            
            CrossPromoMgr.ShowInterstitial(CrossPromoLocation.EndMission);
        }
    }

    /// <summary>
    /// After the window closes, music is paused and the ending video plays; OnVideoCompleted then
    /// loads the menu on the credits window.
    /// </summary>
    private void PlayVideoOnClose()
    {
        EventClosed -= PlayVideoOnClose;
        MusicMgr.Instance.OnVideoPlay(true);
        ELRENORVideo.Play("End.mp4", true, null, OnVideoCompleted);
    }

    /// <summary>
    /// The window is already closed here, so LoadOnClose is called directly to open the loading
    /// screen for "Menu".
    /// </summary>
    private void OnVideoCompleted()
    {
        MusicMgr.Instance.OnVideoPlay(false);
        UIMenuAnimations.activeWindow = "credits";
        UILoadingScreen.levelToLoad = "Menu";
        LoadOnClose();
    }

    /// <summary>
    /// The shared exit for a won boss level from every button.
    /// </summary>
    private void OnBossLeave()
    {
        EventClosed += PlayVideoOnClose;
        Close();
    }

    private void OnMenuPressed()
    {
        if (state == EWindowState.opened)
        {
            if (SelrorixGlobal.KGO.victory && LevelsMgr.activeLevel != null && LevelsMgr.activeLevel.id == "4_boss")
            {
                OnBossLeave();
                return;
            }

            // Both values are read by the menu scene after the loading screen runs.
            UIMenuAnimations.activeWindow = "mainmenu";
            UILoadingScreen.levelToLoad = "Menu";
            AnalyticsMgr.TrackBackToMenu();

            if (SelrorixGlobal.KGO.victory)
            {
                CrossPromoMgr.ShowInterstitial(CrossPromoLocation.EndMission);
            }
            else
            {
                CrossPromoMgr.ShowInterstitial(CrossPromoLocation.GameOver);
            }
            
            EventClosed += LoadOnClose;
            Close();
        }
    }

    /// <summary>
    /// One-shot handler: it unsubscribes itself, stops the result music and opens the world map.
    /// </summary>
    private void LoadWorldMapOnClose()
    {
        EventClosed -= LoadWorldMapOnClose;
        MusicMgr.Instance.StopMusic();
        UIWorldMap.Map.Open();
    }

    /// <summary>
    /// Opens the loading screen for whatever scene was set in UILoadingScreen.levelToLoad.
    /// </summary>
    private void LoadOnClose()
    {
        EventClosed -= LoadOnClose;
        UILoadingScreen.LoadingScreen.Open();
    }

    /// <summary>
    /// Swaps this window and the chest for the shop on its Hat tab; OnShopCompleted reverses the
    /// swap.
    /// </summary>
    private void OnShopPressed()
    {
        if (!shopOpen && state == EWindowState.opened)
        {
            UIChest.Chest.ShopPressed = null;
            collider.enabled = true;

            // SpecialClose is used so that the return through SpecialOpen skips the result
            // sequence.
            SpecialClose();
            UIChest.Chest.Close();

            UIShop.Shop.OpenSpecialShop(UIShop.defaultAvailableTypes, typeof(Hat));

            UIShop.Shop.EventCompleted += OnShopCompleted;
            shopOpen = true;
        }
    }

    /// <summary>
    /// Reopens the chest with its shop button and then this window through SpecialOpen, which shows
    /// only the buttons.
    /// </summary>
    private void OnShopCompleted()
    {
        UIShop.Shop.Close();
        UIShop.Shop.EventCompleted -= OnShopCompleted;

        UIChest.displayShop = true;
        UIChest.Chest.Open();
        UIChest.Chest.ShopPressed = OnShopPressed;
        shopOpen = false;

        collider.enabled = false;
        SpecialOpen();
    }

    /// <summary>
    /// Slides out the buttons, closes each reward widget with half a second between them (or
    /// collects the rest at once after a tap), then closes the chest and plays the opening tween
    /// backward.
    /// </summary>
    protected override IEnumerator Closing()
    {
        collider.enabled = true;

        immediate = false;
        btnNextTween.Play(false);
        btnLeftTween.Play(false);

        foreach (UIRewardWidget reward in rewards)
        {
            if (reward != null)
            {
                // addToChest is cleared before each widget is closed or collected.
                reward.addToChest = false;

                if (!immediate)
                {
                    reward.Close();
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    reward.CollectNow();
                }
            }
        }

        UIChest.Chest.Close();

        // Without an opening tween the close still takes one frame.
        if (openingTween != null)
        {
            openingTween.ResetBackward();
            openingTween.Play(false);

            if (sound)
                new OTSound("menu_close");

            while (openingTween.enabled)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Like OnFlowersCollectCompleted, a one-shot handler that releases a wait loop polling the
    /// wait flag.
    /// </summary>
    void OnDiamondsCollectCompleted()
    {
        UIChest.EventCollectDiamondsCompleted -= OnDiamondsCollectCompleted;
        wait = false;
    }

    void OnFlowersCollectCompleted()
    {
        UIChest.EventCollectFlowersCompleted -= OnFlowersCollectCompleted;
        wait = false;
    }

    /// <summary>
    /// Skipping a lost level costs skipValue flowers; if Spend fails the purchase shop opens,
    /// otherwise the level's reward is given and the screen carries on as a win.
    /// </summary>
    void OnSkipNextPressed()
    {
        if (!GlobalConfig.Instance.Spend((int) LevelsMgr.activeLevel.skipValue, ECurrency.flower))
        {
            DisplayIAP();
        }
        else
        {
            AchievementsMgr.GiveLevelReward(LevelsMgr.activeLevel.id);
            // Setting victory makes OnNextPressed run the won-level checks, including the boss
            // exit.
            SelrorixGlobal.KGO.victory = true;
            OnNextPressed();
        }
    }

    /// <summary>
    /// Same swap as OnShopPressed, but the shop opens on the Purchase tab.
    /// </summary>
    void DisplayIAP()
    {
        if (!shopOpen && state == EWindowState.opened)
        {
            UIChest.Chest.ShopPressed = null;
            collider.enabled = true;

            SpecialClose();
            UIChest.Chest.Close();

            UIShop.Shop.OpenSpecialShop(UIShop.defaultAvailableTypes, typeof(Purchase));

            UIShop.Shop.EventCompleted += OnShopCompleted;
            shopOpen = true;
        }
    }
}
