/*
 * Shows a loading panel in front of a scene change, with all the work done inside the Opening
 * coroutine in a fixed order: backend init and device login, save load, achievement reporting, an
 * optional start-stage handshake, then an async scene load. After the load it polls the scene's
 * sprites until they are ready. OnEnable picks the background texture from the active world,
 * falling back to "w0", and waits for SpriteSheetMgr's loaded event when the texture is not yet
 * available. OnDisable releases that texture and the event subscription.
 */
using UnityEngine;
using System.Collections;

public class UILoadingScreen : UIWindow
{
    /** 	Other vars. */
    #region Other Vars --------------------------------------------- //
    public delegate void voidDelegate();
    /// <summary>
    /// Raised once per Opening, after the level's sprites are ready; for "Start_Pattern" this
    /// happens before the window actually closes.
    /// </summary>
    public static event voidDelegate EventLoadingComplete;

    private static UILoadingScreen _instance;
    private static string panelName = "LoadingScreenPanel";

    public static bool displayTips = true;
    public static bool unloadTextureOnDisable = true;

    public UITexture background;
    public UILabel progress;

    public static string levelToLoad;
    public static string log;

    private bool wait;
    private string textureName;

    /// <summary>
    /// True when this Opening had to initialize the backend or load the save; while set, the extra
    /// SaveGame call before the level load is skipped.
    /// </summary>
    private bool starting;
    #endregion

    #region ---- Singleton -------------------------------------------- //
    public static UILoadingScreen LoadingScreen
    {
        get
        {
            if (_instance == null)
            {
                // The result is not assigned here; _instance is filled by Awake of the new object,
                // which runs during Instantiate when the prefab is active.
                Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
            }

            return _instance;
        }
    }
    #endregion

    #region Event Listeners
    private void OnStartStageOpened()
    {
        UIStartStage.StartStage.EventOpened -= OnStartStageOpened;
        wait = false;
    }

    private void OnTextureLoaded(string texName)
    {
        // The event fires for every texture SpriteSheetMgr loads, so only the one this screen
        // asked for is applied.
        if (textureName == texName)
        {
            background.enabled = true;
            background.mainTexture = SpriteSheetMgr.GetTexture(textureName);
            SetBackgroundAspectFit();
        }
    }

    private void SetBackgroundAspectFit()
    {
        background.GetComponent<UIFitSize>().SetSize();
        if (textureName == "w0")
        {
            // Places the label relative to the fitted height, e.g. a scale.y of 960 gives y =
            // -275.
            progress.transform.localPosition = new Vector3(0, -background.transform.localScale.y / 3.490909f, -1);
        }
        else
        {
            progress.transform.localPosition = new Vector3(0, -260, -1);
        }
    }

    #endregion

    #region Loading Functionality

    protected override IEnumerator Opening()
    {
        if (!ApplicasaMgr.Initialized)
        {
            starting = true;
            Debug.Log("Waiting Applicasa....");
            yield return StartCoroutine(ApplicasaMasterActions.Initialize());
            yield return StartCoroutine(ApplicasaMasterActions.DeviceLogin());
            Debug.Log("Applicasa is init !");
        }
        if (!SaveGame.Loaded)
        {
            starting = true;
            yield return StartCoroutine(ApplicasaMasterActions.LoadGame());
            GlobalConfig.Instance.InitExternalAPIs();
        }

        AchievementsMgr.SaveAchievements();
        AchievementsMgr.ReportAllAchievementsProgress(false);

        if (levelToLoad == "Start_Pattern")
        {
            // The loop below yields every frame until OnStartStageOpened clears wait.
            wait = true;
            UIStartStage.waitForLoading = true;
            UIStartStage.StartStage.EventOpened += OnStartStageOpened;
            UIStartStage.StartStage.Open();
            while (wait)
            {
                yield return new WaitForSeconds(0f);
            }
        }

        OnOpened();

        if (GlobalConfig.IsFirstPlayingSession())
        {
            AnalyticsMgr.LogEvent("FirstSession_OnLoadingScreenOpen", false );
        }

        yield return new WaitForSeconds(0f); //this delay fix the ugly white blick when open

        // Only a pass that did no init or load saves here.
        if (!starting)
        {
            ApplicasaMgr.instance.SaveGame();
        }

        var levelLoading = Application.LoadLevelAsync(levelToLoad);
        // Yields a frame at a time until the scene finishes loading.
        while (!levelLoading.isDone)
        {
            yield return new WaitForSeconds(0f);
        }
        yield return new WaitForSeconds(0f);
        // The sprite list is taken once, so sprites created after this point are not waited on.
        OTSprite[] sprites = (OTSprite[])FindObjectsOfType(typeof(OTSprite));
        var ready = false;
        // Readiness is recomputed each 0.2 s pass: for "Start_Pattern" the cutscene must also be
        // ready. Any visible, active sprite that is not ready keeps the loop going. Destroyed
        // sprites (null) are skipped.
        while (!ready)
        {
            ready = levelToLoad == "Start_Pattern" ? UICutScene.Cutscene.isCutsceneReady : true;
            foreach (var sp in sprites)
            {
                if (sp != null && !sp._isReady && sp.visible && sp.gameObject.activeSelf)
                {
                    ready = false;
                }
            }
            yield return new WaitForSeconds(0.2f);
        }

        if (levelToLoad == "Start_Pattern")
        {
            // Closing is deferred until the start stage completes; OnStartStageClosing then
            // unsubscribes and closes.
            UIStartStage.StartStage.EventCompleted += OnStartStageClosing;
        }
        else
        {
            Close();
        }

        if (EventLoadingComplete != null)
        {
            EventLoadingComplete();
        }

        starting = false;
        progress.enabled = false;

    }

    private void OnStartStageClosing()
    {
        UIStartStage.StartStage.EventCompleted -= OnStartStageClosing;
        Close();
    }

    public override void Close()
    {
        // Sets the closing state and calls OnClosed at once, skipping any closing coroutine.
        state = EWindowState.closing;
        OnClosed();
    }
    #endregion

    #region Mono Methods

    protected override void Awake()
    {
        base.Awake();
        // Makes the LoadingScreen accessor return this object, including the one it just
        // instantiated.
        _instance = this;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (LevelsMgr.activeWorld != null)
        {
            textureName = LevelsMgr.activeWorld.id;
        }
        else
        {
            textureName = "w0";
        }
        background.mainTexture = SpriteSheetMgr.GetTexture(textureName);
        if (background.mainTexture == null)
        {
            background.enabled = false;
            // Removed again in OnDisable, so a texture that finishes loading after the screen is
            // disabled is not applied.
            SpriteSheetMgr.EventTextureLoaded += OnTextureLoaded;
            SpriteSheetMgr.LoadTexture(textureName);
        }
        else
        {
            background.enabled = true;
            SetBackgroundAspectFit();
        }

    }

    protected override void OnDisable()
    {
        UIAtlasManager.RemoveAtlasUsage("loading") ;

        base.OnDisable();
        // With the flag off, the world texture stays loaded after the screen goes away.
        if (unloadTextureOnDisable)
        {
            SpriteSheetMgr.UnloadTexture(textureName);
        }
        else
        {
            Debug.Log("Not disabling texture");
        }
        SpriteSheetMgr.EventTextureLoaded -= OnTextureLoaded;
    }

    #endregion
}
