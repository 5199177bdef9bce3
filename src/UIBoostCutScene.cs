/*
 * Cut-scene banner for the boosts, with one lazily created instance per boost kind, each loaded
 * from its own panel prefab on first access. Opening slides the top and bottom parts in over
 * enterTime, then drifts them toward the centre over stayTime. Update closes the window after
 * stayTime. Closing slides the parts back to where they started over leaveTime and then destroys
 * the panel, so the next access loads a fresh one.
 */
using UnityEngine;
using System.Collections;

public class UIBoostCutScene : UIWindow
{
    public float startDelay;
    public float enterTime;
    public float stayTime;
    public float leaveTime;

    /// <summary>
    /// Once Closing destroys a panel, Unity's null check makes its cached reference null, and the
    /// getter instantiates the prefab again.
    /// </summary>
    private static UIBoostCutScene _mountCutScene;
    private static UIBoostCutScene _dashCutScene;
    private static UIBoostCutScene _loveCutScene;
    private static UIBoostCutScene _magnetCutScene;
    private static UIBoostCutScene _broomCutScene;

    public TweenPosition topEnter;
    public TweenPosition bottomEnter;

    private Vector3 topStartPos;
    private Vector3 bottomStartPos;

    private float timer;

    public static UIBoostCutScene MountCutScene
    {
        get
        {
            if (_mountCutScene == null)
                _mountCutScene = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/Panels/cutSceneMountPanel"))).GetComponent<UIBoostCutScene>();
            return _mountCutScene;
        }
    }

    public static UIBoostCutScene DashCutScene
    {
        get
        {
            if (_dashCutScene == null)
                _dashCutScene = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/Panels/cutSceneDashPanel"))).GetComponent<UIBoostCutScene>();
            return _dashCutScene;
        }
    }

    public static UIBoostCutScene BroomCutScene
    {
        get
        {
            if (_broomCutScene == null)
                _broomCutScene = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/Panels/cutSceneBroomPanel"))).GetComponent<UIBoostCutScene>();
            return _broomCutScene;
        }
    }

    public static UIBoostCutScene LoveCutScene
    {
        get
        {
            if (_loveCutScene == null)
                _loveCutScene = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/Panels/cutSceneLovePanel"))).GetComponent<UIBoostCutScene>();
            return _loveCutScene;
        }
    }

    public static UIBoostCutScene MagnetCutScene
    {
        get
        {
            if (_magnetCutScene == null)
                _magnetCutScene = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/Panels/cutSceneMagnetPanel"))).GetComponent<UIBoostCutScene>();
            return _magnetCutScene;
        }
    }

    protected override IEnumerator Opening()
    {
        // The resting positions are saved before any tween moves them, so Closing can return the
        // parts there.
        topStartPos = topEnter.transform.localPosition;
        bottomStartPos =  bottomEnter.transform.localPosition;
        topEnter.duration = enterTime;
        bottomEnter.duration = enterTime;
        topEnter.Play(true);
        bottomEnter.Play(true);
        yield return new WaitForSeconds(enterTime);
        // The second leg starts from wherever the enter tween stopped and drifts to the local
        // origin over stayTime. The tweens are reset so that they replay.
        topEnter.from = topEnter.transform.localPosition;
        topEnter.to = Vector3.zero;
        bottomEnter.from = bottomEnter.transform.localPosition;
        bottomEnter.to = Vector3.zero;
        topEnter.duration = bottomEnter.duration = stayTime;
        topEnter.Reset();
        bottomEnter.Reset();
        topEnter.Play(true);
        bottomEnter.Play(true);
        // Zeroed just before OnOpened, so the time counted by Update matches the drift. With
        // stayTime 1.5, the close starts as the drift ends.
        timer = 0;
        OnOpened();
        
    }

    void Update()
    {
        if (state == EWindowState.opened)
        {
            timer += Time.deltaTime;
            if (timer > stayTime)
            {
                Close();
            }
        }
    }

    protected override IEnumerator Closing()
    {
        // The parts leave from the origin back to the saved positions.
        topEnter.from = Vector3.zero;
        topEnter.to = topStartPos;
        bottomEnter.from = Vector3.zero;
        bottomEnter.to = bottomStartPos;
        topEnter.duration = bottomEnter.duration = leaveTime;
        topEnter.Reset();
        bottomEnter.Reset();
        topEnter.Play(true);
        bottomEnter.Play(true);
        yield return new WaitForSeconds(leaveTime);
        OnClosed();
        // Destroying the panel clears its static reference, so each open of that kind uses a new
        // instance.
        Destroy(gameObject);
    }
}
