/*
 * Drives the main-menu scene's animations: the characters' idle loops and random events, the
 * backdrop cross-fade between worlds, and selrorix jumping in and out as the world map is used.
 * Start restores the saved world, shows its backdrop, starts its music and hooks the main menu and
 * world map events. OnSheetsLoaded opens either the credits or the main menu once the sprite
 * sheets are ready. Each frame, Update restarts selrorix's idle animation and counts down to the
 * next random event. The flag _eventEnabled gates random events and taps, and _animRunning marks a
 * jump coroutine that owns selrorix's animation and position.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIMenuAnimations : MonoBehaviour {
	
    /// <summary>
    /// Read once by OnSheetsLoaded to choose between the credits and the main menu, then reset to
    /// "mainmenu".
    /// </summary>
    public static string activeWindow = "mainmenu";
	
	public OTAnimatingSprite selrorix;
    public OTAnimatingSprite heart;
    public OTAnimatingSprite pig;

    public OTAnimatingSprite kirookette;
    public OTAnimatingSprite stars;

    public OTAnimatingSprite dodo;

    public Animation logoAnimation;

    public Transform world1;
    public Transform world2;
    public Transform world3;
    public Transform world4;
    /// <summary>
    /// Shared by the idle animation choice, the random event choice and the delay between events.
    /// </summary>
    private System.Random _rand = new System.Random();

    /// <summary>
    /// Bounds in seconds for the delay between random events; Update turns them into hundredths
    /// before drawing.
    /// </summary>
    public float timeEventMin;
    public float timeEventMax;
    public int pigSpeed;
    public int dodoSpeedx;
    public int dodoSpeedy;

    public UITexture title;

    /// <summary>
    /// Countdown in seconds to the next random event; it only runs down while events are enabled
    /// and no jump is running.
    /// </summary>
    private float timerEvent;

    /// <summary>
    /// Makes the first event in world w1 the kirookette one; cleared after the first expiry in any
    /// world.
    /// </summary>
    private bool _firstEvent = true;

    private bool _eventKirookettePlaying = false;
    private bool _eventPigPlaying = false;
    private bool _eventDodoPlaying = false;

    /// <summary>
    /// True from main menu opened until it closes or completes; gates random events, the parano
    /// idles, the logo and every character tap.
    /// </summary>
    private bool _eventEnabled = false;
    private bool _animRunning = false;

    /// <summary>
    /// Pairs OnWorldSelectedStart with OnPlayAppears so that jump-in and jump-out alternate.
    /// </summary>
    private bool _selrorixHasJumped = false;

    private PetSprite petSprite;
    private string lastPetId;

    /// <summary>
    /// Set while the world map is selecting and cleared by OnOpeningMainMenu; while set, selrorix
    /// taps are ignored.
    /// </summary>
    private bool _selecting = false;

    /// <summary>
    /// Backdrop currently shown; MoveWorld switches it at the start of a fade.
    /// </summary>
    private Transform _currentXfWorld = null;

    /// <summary>
    /// Null until the first world selection, so the first call to MoveWorld always passes its first
    /// check.
    /// </summary>
    private World _currentWorld;

    /// <summary>
    /// Unsubscribes itself, so that closing the credits later does not reopen the main menu again.
    /// </summary>
    void OnCreditsClosed() {
        UICredits.Credits.EventClosed -= OnCreditsClosed;

        UIMainMenu.MainMenu.Open();
        OnOpeningMainMenu();
    }
    public delegate void voidDelegate();

    public static event voidDelegate EventSelrorixPressed;

    public static event voidDelegate EventPigPressed;
    public static event voidDelegate EventDodoPressed;
    public static event voidDelegate EventTitlePressed;
    public static event voidDelegate EventTailPressed;

    void OnSheetsLoaded() {
        // One-shot handler: it unsubscribes before acting, so later sheet loads do not reopen a
        // window.
        SpriteSheetMgr.EventSpriteSheetsLoaded -= OnSheetsLoaded;

        if(activeWindow == "credits") {
            UICredits.Credits.EventClosed += OnCreditsClosed;
            UICredits.Credits.Open();
        }
        else {
           UIMainMenu.MainMenu.Open();
            OnOpeningMainMenu();
        }

        activeWindow = "mainmenu";
    }

    void OnOpeningMainMenu() {
        _selecting = false;
        // OnMainMenuCompleted removes this subscription when it fires, so each opening adds one
        // handler.
        UIMainMenu.MainMenu.EventCompleted += OnMainMenuCompleted;
    }

    void OnMainMenuClosed() {
        _eventEnabled = false;
    }

    void OnMainMenuOpened() {
        _eventEnabled = true;
    }

    void Start()
    {
        OT.view.position = Vector2.zero;
        OT.view.InitView();


        SpriteSheetMgr.EventSpriteSheetsLoaded += OnSheetsLoaded;

        if(UIAlert.Alert && UIMissionsUpdate.MissionsUpdate) {
        }

        UIMainMenu.EventLogoFall += OnLogoFall;
        UIMainMenu.EventPlayAppears += OnPlayAppears;
        UIMainMenu.MainMenu.EventClosed += OnMainMenuClosed;
        UIMainMenu.MainMenu.EventOpened += OnMainMenuOpened;
        UIWorldMap.Map.EventSelecting += OnWorldSelecting;
        UIWorldMap.Map.EventSelected += OnWorldSelectedStart;
        // Two handlers on the same event: the one-time jump-in first, then the backdrop change.
        UIWorldMap.Map.EventSelected += OnWorldChanged;

        string worldID;
        if(SaveGame.HasKey("activeWorld")) {
            worldID = SaveGame.GetString("activeWorld");
        }
        else {
            worldID = "w1";
        }
        // The id is given to LevelsMgr as read; only the backdrop choice below falls back to
        // world1 for an unknown id.
        LevelsMgr.activeWorld = LevelsMgr.GetWorldById(worldID);

        // All four backdrops are hidden first, so only the chosen one is left active.
        world1.gameObject.SetActive(false);
        world2.gameObject.SetActive(false);
        world3.gameObject.SetActive(false);
        world4.gameObject.SetActive(false);
        if(worldID == "w1") {
            _currentXfWorld = world1;
        }
        else if(worldID == "w2") {
            _currentXfWorld = world2;
        }
        else if(worldID == "w3") {
            _currentXfWorld = world3;
        }
        else if(worldID == "w4") {
            _currentXfWorld = world4;
        }
        else {
            _currentXfWorld = world1;
        }
        _currentXfWorld.gameObject.SetActive(true);
		
		selrorix.onInput = OnSelrorixPressed;
        // Chained assignment hides kirookette, stars and heart and clears the kirookette event
        // flag in one statement.
        kirookette.visible = stars.visible = heart.visible = _eventKirookettePlaying = false;
        pig.onInput = OnPigPressed;
        dodo.onInput = OnDodoPressed;

        // Track names come from the world id; for example "w2" plays "menu_w2_intro" once, then
        // loops "menu_w2_loop".
        MusicMgr.Instance.PlayMusicOnce("menu_" + worldID + "_intro", true);
        MusicMgr.Instance.PlayMusicLoopNext("menu_" + worldID + "_loop", false);
        
		// The first random event comes after 5 seconds of enabled, jump-free time.
		timerEvent = 5;
		
		kirookette.onInput = OnKirookettePressed;
        var camera = OT.view.camera;
        // Half the view width in world units (orthographicSize times aspect), so kirookette and
        // stars sit at the right edge at height 1.
        float maxX=camera.orthographicSize *camera.aspect ;
        kirookette.position = stars.position =  new Vector2(maxX,1);
        
    }

    void Awake() {
        if(UIMainMenu.MainMenu && UIOption.Options && UIMissions.Missions && UIShop.Shop && UIMissionsUpdate.MissionsUpdate) {
        }
        
        // Registered here and unregistered in OnDestroy.
        SpriteSheetMgr.RegisterType(this.GetType());
    }

    void OnDestroy() {
        SpriteSheetMgr.UnregisterType(this.GetType());
        
        // Detaches the handlers added in Start and OnOpeningMainMenu, so the menu and map objects
        // stop calling back into this component.
        SpriteSheetMgr.EventSpriteSheetsLoaded -= OnSheetsLoaded;
        UIMainMenu.MainMenu.EventCompleted -= OnMainMenuCompleted;
        UIMainMenu.EventLogoFall -= OnLogoFall;
        UIMainMenu.EventPlayAppears -= OnPlayAppears;
        UIWorldMap.Map.EventSelecting -= OnWorldSelecting;
        UIWorldMap.Map.EventSelected -= OnWorldSelectedStart;
        UIWorldMap.Map.EventSelected -= OnWorldChanged;
    }
    
	// Update is called once per frame
	void Update () 
	{
		// Restarts an idle animation whenever the current one ends, unless a jump coroutine owns
		// selrorix.
		if(selrorix.isPlaying==false && _animRunning==false)
		{
            // Each idle restart hides the seduction sprites and clears the flag, which is what
            // ends a kirookette event once selrorix's "seduced" animation finishes.
            kirookette.visible = stars.visible = heart.visible = _eventKirookettePlaying = false;
            // Next(0, 6) gives 0 to 5, so about one restart in six plays parano1, parano2 or
            // parano3 (Next(1, 4) gives 1 to 3), and only while events are enabled.
            if(_rand.Next(0, 6)==0 && _eventEnabled) {
                selrorix.PlayOnce("parano"+_rand.Next(1,4));
            }
            else {
                selrorix.PlayOnce("confiant_menu");
            }
        }

        if(_eventEnabled && _animRunning == false) {
            //Gère ici les event aléatoire du style sanglier qui passe, selrorix parano... etc
            timerEvent -= Time.deltaTime;
            if(timerEvent <= 0) {
                int randomEvent;
                if(LevelsMgr.activeWorld.id == "w1") {
                    // Next(1, 4) picks 1 (pig), 2 (kirookette) or 3 (dodo) with equal chance.
                    randomEvent = _firstEvent ? 2 : _rand.Next(1, 4);

                    // If the picked event is already playing, this expiry does nothing, but the
                    // timer is still reset below.
                    if(randomEvent == 1 && !_eventPigPlaying) {
                        StartCoroutine("PigEvent");
                    }
                    else if(randomEvent == 2 && !_eventKirookettePlaying) {
                        OnKirookettePressed(null);
                        
                    }
                    else if(randomEvent == 3 && !_eventDodoPlaying) {
                        StartCoroutine("DodoEvent");
                    }
                }
                else {
                    // Worlds other than w1 only have the kirookette event.
                    if(!_eventKirookettePlaying)
                    OnKirookettePressed(null);
                }
                _firstEvent = false;
                // Max is exclusive; for example min 3.5 and max 8 give Next(350, 800), which is a
                // delay from 3.50 to 7.99 seconds.
                timerEvent = _rand.Next((int)(timeEventMin * 100), (int)(timeEventMax * 100)) * 0.01f;
            }
        }

        // Advances every DisplayCustom in the static list once per frame.
        foreach(DisplayCustom custom in DisplayCustom.customs) {
            custom.UpdateFrame();
        }
	}

    private void OnMainMenuCompleted() {
        // Unsubscribes itself; OnOpeningMainMenu subscribes again on the next opening.
        UIMainMenu.MainMenu.EventCompleted -= OnMainMenuCompleted;

        _eventEnabled = false;
        selrorix.PlayOnce("lookup");
    }

    private void OnWorldSelecting() {
        _selecting = true;
        // During a jump, selrorix keeps the jump animation and only the selecting flag is set.
        if(!_animRunning) selrorix.PlayOnce("roulette");
    }

    /// <summary>
    /// Guarded so selrorix jumps in once until OnPlayAppears jumps him back out.
    /// </summary>
    void OnWorldSelectedStart(UICarousselElement element) {
        if(!_selrorixHasJumped) {
            StartCoroutine("SelrorixJumpIn");
            _selrorixHasJumped = true;
        }
    }

    void OnLogoPressed() {
        // Ignored while the logo clip is still playing, so repeated taps do not restart it.
        if(!logoAnimation.isPlaying && _eventEnabled) {
            logoAnimation.clip = logoAnimation.GetClip("logoClick");
            logoAnimation.Play();
            new OTSound("home_logo_touch");
            if(EventTitlePressed != null) {
                EventTitlePressed();
            }
        }
    }

    void OnWorldChanged(UICarousselElement element) {
        // The chosen widget's World is handed to the cross-fade coroutine.
        World world = (element as UIWorldWidget).World;
        StartCoroutine(MoveWorld(world));
    }

    IEnumerator MoveWorld(World world) {
        // Reselecting the same world does nothing; _currentWorld is still updated when the id maps
        // to the backdrop already shown.
        if(world != _currentWorld && world.id != null) {
            _currentWorld = world;
            Transform targetWorld;
            if(world.id == "w1") {
                targetWorld = world1;
            }
            else if(world.id == "w2") {
                targetWorld = world2;
            }
            else if(world.id == "w3") {
                targetWorld = world3;
            }
            else if(world.id == "w4") {
                targetWorld = world4;
            }
            else {
                targetWorld = world1;
            }
            if(targetWorld != _currentXfWorld) {
                // Sound and music change only when the backdrop actually changes.
                new OTSound("world_environment_" + world.id);
                MusicMgr.Instance.PlayMusicOnce("menu_" + world.id + "_intro", true);
                MusicMgr.Instance.PlayMusicLoopNext("menu_" + world.id + "_loop", false);

                // The target is current from the fade's start, so a change back within the fade
                // fades it out again; this fade then stops and leaves both backdrops to that one.
                Transform previousWorld = _currentXfWorld;
                _currentXfWorld = targetWorld;
                targetWorld.gameObject.SetActive(true);
                OTSprite[] targetSprites = targetWorld.GetComponentsInChildren<OTSprite>();
                OTSprite[] currentSprites = previousWorld.GetComponentsInChildren<OTSprite>();
                float timer = 0;
                // Fades over 0.5 seconds; for example at timer 0.2 the new backdrop has alpha 0.4
                // and the old one 0.6.
                while(timer < 0.5f && _currentXfWorld == targetWorld) {
                    foreach(OTSprite sprite in targetSprites) {
                        sprite.alpha = timer / 0.5f;
                    }
                    foreach(OTSprite sprite in currentSprites) {
                        sprite.alpha = 1 - (timer / 0.5f);
                    }
                    yield return new WaitForFixedUpdate();
                    // Time.deltaTime is read after the fixed-update wait and used as the elapsed
                    // time for that step.
                    timer += Time.deltaTime;
                }
                // The loop can stop with alpha just under 1, so a fade that is still current snaps
                // its sprites to fully opaque.
                if(_currentXfWorld == targetWorld) {
                    foreach(OTSprite sprite in targetSprites) {
                        sprite.alpha = 1;
                    }
                }
                // The old backdrop is deactivated only after the fade, so both are visible during
                // it, and kept when a change back has made it current again.
                if(previousWorld != _currentXfWorld) {
                    previousWorld.gameObject.SetActive(false);
                }
            }
        }
    }

    void OnLogoFall() {
        // Starts a one-shot animation; when it ends, Update picks the next idle animation.
        selrorix.PlayOnce("jumpback_lookup");
    }

    void OnPlayAppears() {
        if(_selrorixHasJumped) {
            // Runs only if a jump-in happened, and clears the flag so the next selection can jump
            // in again.
            StartCoroutine("SelrorixJumpOut");
            _selrorixHasJumped = false;
        }
    }
    
    /// <summary>
    /// The first call (a tap, or Update passing null) starts the seduction; a second call during it
    /// shows the stars once and raises EventTailPressed. The owner argument is unused.
    /// </summary>
    void OnKirookettePressed(OTObject owner) 
	{
        if (_eventEnabled)
        {
            // Not started during a jump, so the "seduced" animation does not take over selrorix.
            if (!_eventKirookettePlaying && !_animRunning)
            {
                _eventKirookettePlaying = true;
                kirookette.PlayOnce("seduced_tail");
                kirookette.visible = true;
                selrorix.PlayOnce("seduced");
            }
            else if (_eventKirookettePlaying && !stars.visible)
            {

                stars.PlayOnce("seduced_paillettes");
                stars.visible = true;
                if (EventTailPressed != null)
                {
                    EventTailPressed.Invoke();
                }
            }
        }
	}

    /// <summary>
    /// Holds _animRunning for the whole jump and lookaround so Update does not replace selrorix's
    /// animation.
    /// </summary>
    IEnumerator SelrorixJumpIn() {
        _animRunning = true;
        selrorix.PlayOnce("jump");
        float timer = 0f;
        // selrorix moves over the first 0.5 seconds and then holds at jumpinPos for the rest of
        // the "jump" animation.
        while(selrorix.isPlaying) {
            timer += Time.deltaTime;
            yield return new WaitForFixedUpdate();
            if(timer >= 0f && timer < 0.5f) {
                selrorix.position = Vector2.Lerp(standPos, jumpinPos, timer / 0.5f);
            }
            else {
                selrorix.position = jumpinPos;
            }
        }

        // Set again in case "jump" ended before the timer reached 0.5.
        selrorix.position = jumpinPos;
        selrorix.PlayOnce("lookaround");

        // "lookaround" is waited out so that _animRunning stays set until it finishes.
        while(selrorix.isPlaying) {
            yield return new WaitForFixedUpdate();
        }
        _animRunning = false;
    }
    
	IEnumerator SelrorixJumpOut() 
	{
        // Mirrors SelrorixJumpIn, moving from jumpinPos back to standPos, without a lookaround
        // step.
        _animRunning = true;
		selrorix.PlayOnce("jumpback");
        float timer = 0f;
        while(selrorix.isPlaying) {
            timer += Time.deltaTime;
            yield return new WaitForFixedUpdate();
            if(timer >= 0f && timer < 0.5f) {
                selrorix.position = Vector2.Lerp(jumpinPos, standPos, timer / 0.5f);
            }
            else {
                selrorix.position = standPos;
            }
        }

        selrorix.position = standPos;
        _animRunning = false;
	}

    /// <summary>
    /// Inspector positions for selrorix, used by both jump coroutines.
    /// </summary>
    public Vector2 jumpinPos;
    public Vector2 standPos;
    
	IEnumerator DodoEvent()
	{
        _eventDodoPlaying = true;
        dodo.visible = true;
        // The resting position is saved and restored when the run ends.
        Vector2 storePos = dodo.position;
        dodo.position = new Vector2(500f, 500f);
        dodo.PlayLoop("run");
        float xPos = 500f, yPos = 500f;
        // The dodo runs diagonally from (500, 500) until y passes -500; for example dodoSpeedy 500
        // takes about 2 seconds.
        while(yPos > -500f)
        {
            dodo.position = new Vector2(xPos, yPos);
            xPos -= dodoSpeedx * Time.deltaTime;
            yPos -= dodoSpeedy * Time.deltaTime;
            // Restarts the run loop after a one-shot animation, such as the tap jump, has
            // finished.
            if (!dodo.isPlaying) dodo.PlayLoop("run");
            yield return new WaitForFixedUpdate();
        }
        dodo.Stop();
        dodo.position = storePos;
        dodo.visible = false;
        _eventDodoPlaying = false;
    }
	
    IEnumerator PigEvent() 
	{
        _eventPigPlaying = true;
        pig.visible = true;
        Vector2 storePos = pig.position;
        pig.position = new Vector2(600f, 100f);
        pig.PlayLoop("run");
        float xPos = 600f;
        while(xPos > -600f)
        {
            // The pig stands still while "pig_jump" plays; when that one-shot ends, isPlaying
            // turns false and the "run_scared" loop below takes over.
            if (pig.animationFrameset!="pig_jump") {
                pig.position = new Vector2(xPos, 100f);
                xPos -= pigSpeed * Time.deltaTime;
            }
            if (!pig.isPlaying) pig.PlayLoop("run_scared");
            yield return new WaitForFixedUpdate();
        }
        pig.Stop();
        pig.position = storePos;
        pig.visible = false;
        _eventPigPlaying = false;
    }

    void OnPigPressed(OTObject owner) 
	{
        if(LevelsMgr.activeWorld.id == "w1" && _eventEnabled) {
            // A tap during the run makes the pig jump, but not again while it is still jumping; a
            // tap while idle starts the run. This only happens in world w1.
            if(_eventPigPlaying && pig.animationFrameset != "pig_jump") {
                pig.PlayOnce("pig_jump");
                if(EventPigPressed != null) {
                    EventPigPressed();
                }
            }
            else if(!_eventPigPlaying && !_animRunning) {
                StartCoroutine("PigEvent");
            }
        }
	}

    void OnDodoPressed(OTObject owner)
    {
        if (LevelsMgr.activeWorld.id == "w1" && _eventEnabled)
        {
            // Same rules as for the pig: a tap during the run makes it jump, and a tap while idle
            // starts the run, in w1 only.
            if (_eventDodoPlaying && dodo.animationFrameset != "jump")
            {
                dodo.PlayOnce("jump");
                if (EventDodoPressed != null)
                {
                    EventDodoPressed();
                }
            }
            else if (!_eventDodoPlaying && !_animRunning)
            {
                StartCoroutine("DodoEvent");
            }
        }
    }

    void OnSelrorixPressed(OTObject owner) 
	{
        if(!_selecting && _eventEnabled) {
            // The parano2 reaction is skipped during a kirookette event, while parano2 is already
            // playing or during a jump.
            if(!_eventKirookettePlaying && selrorix.animationFrameset != "parano2" && !_animRunning) {
                selrorix.PlayOnce("parano2");
                if (EventSelrorixPressed != null) EventSelrorixPressed();
            }
            else if(_eventKirookettePlaying && !heart.visible) {
                heart.PlayOnce("seduced_heart");
                heart.visible = true;
            }
        }
	}
}
