/*
 * Runs the main menu window as a singleton that is created from a prefab the first time it is
 * needed. Awake hides the five main buttons and keeps the window's collider as a blocker, which is
 * switched off when EventOpened fires. Opening drops the logo and then pops the options, missions,
 * shop, social and play buttons one at a time. Every delay and tween duration is multiplied by
 * animationSpeed, and a press lowers that to 0.01. Most button handlers act only while the window
 * is opened: they open another window, subscribe to its close or complete event, and close this
 * menu. The matching callback unsubscribes and calls SpecialOpen. OnGUI adds a debug panel in
 * debug builds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Applicasa;

public class UIMainMenu : UIWindow
{
    private static UIMainMenu _instance;
    public static UIMainMenu MainMenu
    {
        // If no instance exists yet, this instantiates the panel prefab. It then relies on that
        // object's Awake setting _instance before Instantiate returns, so the same call returns
        // the new menu.
        get
        {
            if (_instance == null)
                Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));

            return _instance;
        }
    }

    private static string panelName = "MainMenuPanel";

    public string buildVersion = null;
    /// <summary>
    /// Multiplies every logo and button wait and tween duration in Opening and Closing. OnPress
    /// sets it to 0.01, and both coroutines reset it from savedAnimationSpeed when they start. A
    /// change only affects waits created after it; a WaitForSeconds already running keeps its
    /// length.
    /// </summary>
    public float animationSpeed = 1f;
    public UITweener playBtnTweener;
    public UITweener missionsBtnTweener;
    public UITweener shopBtnTweener;
    public UITweener optionsBtnTweener;
    public UITweener socialBtnTweener;
    public GameObject MoreGames;
    public GameObject HDButton;
    public UITweener subMenuTween;
    public UISprite subMenuIcon;
    public Animation logoAnimation;
    public GameObject logo;
    /// <summary>
    /// The inspector value of animationSpeed, captured in Awake so that a press only speeds up the
    /// current sequence.
    /// </summary>
    private float savedAnimationSpeed;

    /// <summary>
    /// Example: logoDelay 0.5 gives a 0.5 s wait at speed 1, and a 0.005 s wait after a press.
    /// </summary>
    public float logoDelay;
    public float buttonDelay;
    /// <summary>
    /// This window's own collider. It is enabled at the start of Opening and Closing and disabled
    /// at the end of Opening or by RemoveBlocker.
    /// </summary>
    private Collider blocker;
    /// <summary>
    /// Set in Awake. OnOpened clears it only when it actually starts an authentication, so the
    /// check repeats on later opens until that happens.
    /// </summary>
    private bool firstOpen = false;
    /// <summary>
    /// True while the social sub menu is expanded. The sub menu icon is rotated 180 degrees while
    /// it is collapsed.
    /// </summary>
    private bool _socialOpen = false;
    /// <summary>
    /// While true, the credits, missions, shop and social handlers ignore presses.
    /// WaitAuthenticating sets it back to false.
    /// </summary>
    public bool gameCenterActivated = false;
    /// <summary>
    /// WaitAuthenticating keeps waiting until OnAlertOpened sets this.
    /// </summary>
    private bool alertOpen = false;

    /// <summary>
    /// Blocks further link presses until the application regains focus.
    /// </summary>
    private bool _urlOpened = false;

    /// <summary>
    /// DisplayAllTutorials stays on the current tutorial while this is true, and OnTutorialClosed
    /// clears it.
    /// </summary>
    private bool wait = false;

    private bool _sensitivity = false;
    private bool _debug = false;
    /// <summary>
    /// Label of the debug user button. It starts null and is filled from the current user when that
    /// button is pressed.
    /// </summary>
    private string userName;

    public static event voidDelegate EventLogoFall;
    public static event voidDelegate EventPlayAppears;
    /// <summary>
    /// Init runs here so the buttons start at zero scale and only appear through the tweens in
    /// Opening. The RemoveBlocker subscription made here is removed in OnDestroy.
    /// </summary>
    protected override void Awake()
    {
        _instance = this;
        base.Awake();
        Init();

        blocker = collider;

        EventOpened += new voidDelegate(RemoveBlocker);

        savedAnimationSpeed = animationSpeed;
        firstOpen = true;        
    }

    /// <summary>
    /// Plays the world's intro track once and queues its loop after it. Example: world id 2 gives
    /// "menu_2_intro" and then "menu_2_loop". This is subscribed only between OnOpening and
    /// OnClosed.
    /// </summary>
    private void OnWorldChanged(World world)
    {
        if(MusicMgr.Instance != null)
        {
            MusicMgr.Instance.PlayMusicOnce("menu_" + world.id + "_intro", true);
            MusicMgr.Instance.PlayMusicLoopNext("menu_" + world.id + "_loop", false);
        }
    }

    private void Init()
    {
        // The chained assignment gives all five button tweeners the same zero scale.
        playBtnTweener.transform.localScale =
        socialBtnTweener.transform.localScale =
        optionsBtnTweener.transform.localScale =
        shopBtnTweener.transform.localScale =
        missionsBtnTweener.transform.localScale =
         Vector3.zero;     
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removing a new delegate works because delegate equality compares the target and the
        // method, not the instance.
        EventOpened -= new voidDelegate(RemoveBlocker);
    }

    private void RemoveBlocker()
    {
        blocker.enabled = false;
    }

    public override void SpecialClose()
    {
        base.SpecialClose();

        // The logo close clip is played only when base.SpecialClose left the window in the closing
        // state.
        if (state == EWindowState.closing && logoAnimation != null)
        {
            logoAnimation.clip = logoAnimation.GetClip("logoClose");
            logoAnimation.Play();
        }
    }

    public override void SpecialOpen()
    {
        base.SpecialOpen();

        if (state == EWindowState.opening)
        {
            // The HD button is refreshed on every return from a sub window. It is visible only
            // when image quality is "hd" and the game has not been patched.
            HDButton.SetActive((DeviceInfo.ImageQuality == "hd") && !SoftPatcher.Instance.IsGamePatched());

            if (logo != null)
            {
                if (!logo.activeSelf)
                    logo.SetActive(true);
                logoAnimation.clip = logoAnimation.GetClip("logoStart");
                logoAnimation.Play();
            }
        }
    }
    
    protected override IEnumerator Opening()
    {
        // Resets any 0.01 speed left over from a press in an earlier open or close.
        animationSpeed = savedAnimationSpeed;

        HDButton.SetActive((DeviceInfo.ImageQuality == "hd") && !SoftPatcher.Instance.IsGamePatched());
        blocker.enabled = true;

        // Each open starts with the social sub menu collapsed, and its icon is set to match.
        subMenuTween.ResetForward();
        _socialOpen = false;
        subMenuIcon.transform.eulerAngles = _socialOpen ? Vector3.zero : new Vector3(0, 0, 180);

        // If no logo was assigned, it is found by tag, and its Animation is taken from its
        // children.
        if (logo == null)
        {
            logo = GameObject.FindGameObjectWithTag("logo");
            if (logo != null)
                logoAnimation = logo.GetComponentInChildren<Animation>();
        }

        if (logo != null)
        {
            if (!logo.activeSelf)
                logo.SetActive(true);

           
            logoAnimation.clip = logoAnimation.GetClip("logoStart");

            // EventLogoFall is raised just before the start clip plays.
            if (EventLogoFall != null)
                EventLogoFall();

            logoAnimation.Play();
        }
        new OTSound("home_logo_down");
        yield return new WaitForSeconds(logoDelay * animationSpeed);

        // For each button, the tween duration is scaled, the tween played, and the coroutine waits
        // buttonDelay. The authored duration is restored afterwards, so the next Opening scales
        // the original value and not an already scaled one. Example: 0.4 s at speed 0.01 runs as
        // 0.004 s.
        float savedDuration = optionsBtnTweener.duration;
        optionsBtnTweener.duration *= animationSpeed;
        optionsBtnTweener.Play();
        new OTSound("menu_button_pop");
        yield return new WaitForSeconds(buttonDelay * animationSpeed);
        optionsBtnTweener.duration = savedDuration;

        savedDuration = missionsBtnTweener.duration;
        missionsBtnTweener.duration *= animationSpeed;
        missionsBtnTweener.Play();
        new OTSound("menu_button_pop");
        yield return new WaitForSeconds(buttonDelay * animationSpeed);
        missionsBtnTweener.duration = savedDuration;

        savedDuration = shopBtnTweener.duration;
        shopBtnTweener.duration *= animationSpeed;
        shopBtnTweener.Play();
        new OTSound("menu_button_pop");
        yield return new WaitForSeconds(buttonDelay * animationSpeed);
        shopBtnTweener.duration = savedDuration;

        savedDuration = socialBtnTweener.duration;
        socialBtnTweener.duration *= animationSpeed;
        socialBtnTweener.Play();
        new OTSound("menu_button_pop");
        yield return new WaitForSeconds(buttonDelay * animationSpeed);
        socialBtnTweener.duration = savedDuration;

        savedDuration = playBtnTweener.duration;
        playBtnTweener.duration *= animationSpeed;
        playBtnTweener.Play();
        new OTSound("menu_button_pop");
        yield return new WaitForSeconds(buttonDelay * animationSpeed);
        playBtnTweener.duration = savedDuration;

        // Raised once the play button, which is the last of the five, has had its delay.
        if(EventPlayAppears != null)
            EventPlayAppears();
        
        blocker.enabled = false;
		
		// Log a custom event during the first session
		if (GlobalConfig.IsFirstPlayingSession())
			AnalyticsMgr.LogEvent("FirstSession_OnMainMenuOpen", false);

        // The opened state is entered here, at the end of the coroutine.
        OnOpened();
    }

    /// <summary>
    /// On the first open, an authentication is started only if the user is not authenticated and
    /// the IsAmazon flag is false.
    /// </summary>
    protected override void OnOpened()
    {
        base.OnOpened();
        if (firstOpen)
        {
            if (GameCenterMgr.isAuthenticated == false && DeviceInfo.IsAmazon == false)
            {
                firstOpen = false;
                GameCenterMgr.AuthenticateUser();
            }
        }
    }
    
    /// <summary>
    /// The play button is reversed at once. The logo then closes, and the other four buttons are
    /// toggled back in the same order as they opened. The last wait uses the social tween's own
    /// unscaled duration before OnClosed.
    /// </summary>
    protected override IEnumerator Closing()
    {
        animationSpeed = savedAnimationSpeed;
        blocker.enabled = true;

        playBtnTweener.Play(false);

        if (logoAnimation != null)
        {
            logoAnimation.clip = logoAnimation.GetClip("logoClose");
            logoAnimation.Play();
        }

        new OTSound("home_logo_up");
        yield return new WaitForSeconds(logoDelay * animationSpeed);
        optionsBtnTweener.Toggle();
        yield return new WaitForSeconds(buttonDelay * animationSpeed);
        missionsBtnTweener.Toggle();
        yield return new WaitForSeconds(buttonDelay * animationSpeed);
        shopBtnTweener.Toggle();
        yield return new WaitForSeconds(buttonDelay * animationSpeed);
        socialBtnTweener.Toggle();
        yield return new WaitForSeconds(socialBtnTweener.duration);
        OnClosed();
    }

    protected override void OnOpening()
    {
        base.OnOpening();
        // MoreGames is hidden at every opening.
        MoreGames.SetActive(false);

        // Paired with the removal in OnClosed, so each open or close cycle adds one handler and
        // removes one.
        LevelsMgr.EventWorldChanged += new LevelsMgr.worldDelegate(OnWorldChanged);
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        LevelsMgr.EventWorldChanged -= new LevelsMgr.worldDelegate(OnWorldChanged);
    }
    
    
    /// <summary>
    /// Play leads to one of two flows. With a completed mission pending, the missions window opens
    /// after this menu closes; when it closes, OnMissionsClosed calls OnCompleted, and the
    /// EventCompleted subscription opens the world map. Otherwise OnCompleted runs now and the
    /// world map opens once the menu has closed.
    /// </summary>
    private void OnPlayPressed()
    {
        if (state == EWindowState.opened)
        {
            if (MissionsMgr.HasMissionCompleted)
            {
                EventClosed += new voidDelegate(OpenMissions);
                EventCompleted += new voidDelegate(OnOpeningWorldSelect);
            }
            else
            {
                OnCompleted();
                EventClosed += new voidDelegate(OnOpeningWorldSelect);
            }
            Close();

            new OTSound("home_play");
        }
    }
    private void OpenMissions()
    {
        EventClosed -= new voidDelegate(OpenMissions);

        UIMissions.Missions.Open();
        UIMissions.Missions.EventClosed += new voidDelegate(OnMissionsClosed);
    }
    private void OnMissionsClosed()
    {
        UIMissions.Missions.EventClosed -= new voidDelegate(OnMissionsClosed);
        OnCompleted();
    }
    /// <summary>
    /// Both subscriptions are removed because either flow could have added this handler; removing
    /// one that is absent does nothing.
    /// </summary>
    private void OnOpeningWorldSelect()
    {
        EventClosed -= new voidDelegate(OnOpeningWorldSelect);
        EventCompleted -= new voidDelegate(OnOpeningWorldSelect);
        UIWorldMap.Map.Open();
    }

    /// <summary>
    /// Options is not gated by gameCenterActivated. The menu comes back through OnOptionsClose when
    /// the options window completes.
    /// </summary>
    private void OnOptionsPressed()
    {
        if (state == EWindowState.opened)
        {
            UIOption.Options.Open();
            UIOption.Options.EventCompleted += new voidDelegate(OnOptionsClose);
            SpecialClose();
        }
    }
    private void OnCreditsPressed()
    {
        if (state == EWindowState.opened && !gameCenterActivated)
        {
            UICredits.Credits.Open();
            UICredits.Credits.EventClosed += new voidDelegate(OnCreditsClose);
            SpecialClose();
        }
    }
    private void OnCreditsClose()
    {
        UICredits.Credits.EventClosed -= new voidDelegate(OnCreditsClose);

        SpecialOpen();
    }
    /// <summary>
    /// This closes the options window itself before reopening the menu.
    /// </summary>
    private void OnOptionsClose()
    {
        UIOption.Options.EventCompleted -= new voidDelegate(OnOptionsClose);
        UIOption.Options.Close();
        SpecialOpen();
    }

    /// <summary>
    /// The chest is given the current flowers and diamonds, and the missions window opens without
    /// its next button. OnMissionsCompleted brings the menu back when that window starts closing.
    /// </summary>
    private void OnMissionsPressed()
    {
        if (state == EWindowState.opened && !gameCenterActivated)
        {
            UIChest.Chest.SetCurrencies(GlobalConfig.Instance.Flowers, GlobalConfig.Instance.Diamonds);
            UIMissions.Missions.displayNextButton = false;
            UIMissions.Missions.EventClosing += OnMissionsCompleted;
            UIMissions.Missions.Open();
            SpecialClose();            
        }
    }

    /// <summary>
    /// Any touch or held key restores the device sleep setting. Releasing Escape calls
    /// Manager.Stop.
    /// </summary>
    private void Update()
    {
        if (Input.touchCount > 0 || Input.anyKey)
            DeviceDontSleep.RestoreSleeping();
        if(Input.GetKeyUp(KeyCode.Escape))
            Manager.Stop();
    }

    private void OnMissionsCompleted()
    {
        UIMissions.Missions.EventClosing -= OnMissionsCompleted;
        UIMissions.Missions.Close();
        SpecialOpen();
    }

    private void OnShopPressed()
    {
        if (state == EWindowState.opened && !gameCenterActivated)
        {
            UIShop.Shop.EventCompleted += OnShopCompleted;
            // Opens the special shop with the default types and typeof(Hat). OnShopCompleted
            // closes the shop and reopens the menu.
            UIShop.Shop.OpenSpecialShop(UIShop.defaultAvailableTypes, typeof(Hat));
            SpecialClose();
        }
    }

    private void OnCrossPromoTestPressed()
    {
        Debug.Log("OnCrossPromoTestPressed !");

        CrossPromoMgr.ShowInterstitial(CrossPromoLocation.StartGame);
    }
    
    private void OnShopCompleted()
    {
        UIShop.Shop.EventCompleted -= OnShopCompleted;
        UIShop.Shop.Close();
        SpecialOpen();
    }

    /// <summary>
    /// The popup callback version of the shop return. It deactivates the shop object instead of
    /// calling Close.
    /// </summary>
    private void OnShopClose(bool value)
    {
        UIShop.Shop.GetComponent<UIPopup>().PopupCallback -= OnShopClose;
        UIShop.Shop.gameObject.SetActive(false);        
        SpecialOpen();
    }

    /// <summary>
    /// Flips the sub menu state, rotates its icon, and plays the tween forward to expand it or
    /// backward to collapse it, each with its own sound.
    /// </summary>
    private void OnSocialPressed()
    {
        if (state == EWindowState.opened && !gameCenterActivated)
        {
            _socialOpen = !_socialOpen;
            subMenuIcon.transform.eulerAngles = _socialOpen ? Vector3.zero : new Vector3(0, 0, 180);

            if (_socialOpen)
            {
                new OTSound("menu_button_menuopen");
                subMenuTween.Play();
            }
            else
            {
                new OTSound("menu_button_menuclose");
                subMenuTween.Play(false);
            }
        }
    }

    /// <summary>
    /// Asks for confirmation first. OnDownload opens the soft patch window and closes the menu only
    /// when the user accepts.
    /// </summary>
    private void OnSoftpatchPressed()
    {
        if (state == EWindowState.opened)
            UIAlert.Alert.OpenConfirmation(Localization.Localize("Download_downloadtext_common"), OnDownload);
        
    }

    private void OnDownload(bool accepted)
    {
        if (accepted)
        {
            UISoftpatch.Softpatch.Open();
            Close();
        }
    }

    private void OnFilmsPressed()
    {

    }

    /// <summary>
    /// Progress is reported before the achievements UI opens. With no authenticated user, an
    /// authentication is started instead. The click is logged in both cases.
    /// </summary>
    private void OnAchievementsPressed()
    {        
        if (state == EWindowState.opened)
        {
            AchievementsMgr.ReportAllAchievementsProgress(true);

            if (GameCenterMgr.isAuthenticated)
            {
                GameCenterMgr.ShowAchievementsUI();
            }
            else
            {
                GameCenterMgr.AuthenticateUser();                
            }
            AnalyticsMgr.LogEvent("ClickOnGameCenter", false);
        }
    }

    /// <summary>
    /// Shows a loading alert and waits each frame until authentication has finished and the alert
    /// has raised EventOpened. This means Close is never issued to an alert that is still opening.
    /// Then it shows achievements if authentication succeeded and clears gameCenterActivated.
    /// </summary>
    private IEnumerator WaitAuthenticating()
    {
        alertOpen = false;
        UIAlert.Alert.EventOpened += new voidDelegate(OnAlertOpened);
        UIAlert.Alert.OpenLoadind(Localization.Localize("gamecenter_authenticating"));

        while (GameCenterMgr.authenticating || !alertOpen)
            yield return new WaitForEndOfFrame();

        UIAlert.Alert.Close();

        if (GameCenterMgr.isAuthenticated)
            GameCenterMgr.ShowAchievementsUI();

        gameCenterActivated = false;        
    }

    private void OnAlertOpened()
    {
        alertOpen = true;
        UIAlert.Alert.EventOpened -= new voidDelegate(OnAlertOpened);
    }

    private void OnComercialPressed()
    {        
        // _urlOpened allows only one link launch until OnApplicationFocus(true) clears it.
        if (state == EWindowState.opened && !_urlOpened)
        {
            _urlOpened = true;
            Application.OpenURL(@"http://www.publisher.example/index.php/releases/for/mobile/");
        }
    }
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            _urlOpened = false;
        }
    }

    /// <summary>
    /// Handles both press and release: either one sets speed to 0.01, so the remaining waits in
    /// Opening or Closing become almost instant.
    /// </summary>
    private void OnPress(bool isPressed)
    {
        animationSpeed = 0.01f;
    }

    private void OnTutorialClosed()
    {
        UITutorial.Tutorial.EventClosed -= OnTutorialClosed;
        wait = false;
    }

    /// <summary>
    /// Opens each tutorial in turn and waits, one frame at a time, until OnTutorialClosed clears
    /// wait. A handler is subscribed for every tutorial, and each removes itself when it runs.
    /// </summary>
    private IEnumerator DisplayAllTutorials()
    {
        foreach (Tutorial tuto in TipsMgr.tutorials)
        {
            UITutorial.Tutorial.Open(tuto.id);
            UITutorial.Tutorial.EventClosed += OnTutorialClosed;
            wait = true;
            while (wait)
                yield return new WaitForSeconds(0);
        }
    }

    /// <summary>
    /// Logs the glyph data of the dynamic font behind "InboxTextWhite", if that font is found.
    /// </summary>
    private void DebugFonts()
    {
        UIFont font = UIAtlasManager.GetFontByName("InboxTextWhite");
        if (font != null)
        {
            foreach (CharacterInfo character in font.dynamicFont.characterInfo)
            {
                Debug.Log("---------------");
                Debug.Log((char)character.index);
                Debug.Log("index :" + character.index);
                Debug.Log("flipped : " + character.flipped);
                Debug.Log("size : " + character.size);
                Debug.Log("style : " + character.style);
                Debug.Log("width : " + character.width);
                Debug.Log("uv : " + character.uv);
                Debug.Log("verts : " + character.vert);
            }
        }
    }

    void OnGUI()
    {
        // The whole panel exists only in debug builds. The button height is halved on SD devices,
        // so 60 becomes 30.
        if (Debug.isDebugBuild)
        {
            float minH = 60f;

            if (IPhoneTools.IsSD())
                minH *= 0.5f;

            if (GUILayout.Button("Debug " + buildVersion, GUILayout.MinHeight(minH), GUILayout.MinWidth(90f)))
                _debug = !_debug;

            if (_debug)
            {
                // Shows the cached name; pressing it refreshes the name from the current user when
                // there is one.
                if (GUILayout.Button(userName) && ApplicasaMgr.User != null)
                {
                    userName = ApplicasaMgr.User.UserName;
                }

                GUILayout.BeginArea(new Rect(10, 100, Screen.width - 20, 200));
                GUILayout.BeginHorizontal();

                if (GUILayout.Button("TestRating") && RatingMgr.instance != null)
                    RatingMgr.instance.DebugRating();

                // Adds 1000 units of the main currency.
                if (GUILayout.Button("+ Flowers", GUILayout.MinHeight(minH)))
                    ApplicasaMgr.GiveVirtualCurrency(1000, Currency.MainCurrency);

                if (GUILayout.Button("Complete Missions", GUILayout.MinHeight(minH)))
                {
                    foreach (Mission mission in MissionsMgr.GetActiveMissions())
                    {
                        if (mission != null)
                            mission.Completed = true;
                    }
                }

                // Unlocks every world and level, including bonus level medal flags. ClearLists is
                // called after each world is changed.
                if (GUILayout.Button("Unlocks all stages", GUILayout.MinHeight(minH)))
                {
                    foreach (World world in LevelsMgr.WorldList)
                    {
                        world.Locked = false;

                        foreach (Level level in world.levels)
                        {
                            if (level is BonusLevel)
                                (level as BonusLevel).MedalUnlock = (level as BonusLevel).MedalUnlockDisplayed = true;
                            level.Locked = false;
                            level.UnlockDisplayed = true;
                        }

                        LevelsMgr.ClearLists();
                    }
                }

                if (GUILayout.Button("Complete all stages", GUILayout.MinHeight(minH)))
                {
                    foreach (World world in LevelsMgr.WorldList)
                    {
                        world.Locked = false;

                        foreach (Level level in world.levels)
                        {
                            level.Locked = false;
                            level.Completed = true;
                            level.CompletionDisplayed = true;
                        }

                        LevelsMgr.ClearLists();
                    }
                }

                if (GUILayout.Button("Display All Tutorials", GUILayout.MinHeight(minH)))
                {
                    StartCoroutine("DisplayAllTutorials");
                }

                if (GUILayout.Button("TestInternet"))
                    Debug.Log(CheckInternet.CheckForInternetConnection());

                if (GUILayout.Button("ResetGame", GUILayout.MinHeight(minH)))
                    GlobalConfig.Reset();

                // Assigned on every GUI pass, so the toggle always mirrors and writes the
                // InfiniteLifeNumber flag.
                GlobalConfig.Instance.InfiniteLifeNumber = GUILayout.Toggle(GlobalConfig.Instance.InfiniteLifeNumber, "God Mode");


                GUILayout.EndHorizontal();
                GUILayout.EndArea();
            }
		}
    }
}
