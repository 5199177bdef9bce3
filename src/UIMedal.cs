/*
 * Shows the active level's three medals in a panel that is created on demand. Init sets each medal
 * to full or empty at half opacity from the level's stored medals; it runs in Awake and again on
 * every level start. OnMedalChanged, raised when a medal is collected, sets that medal full at
 * full opacity. Both subscriptions are removed in OnDestroy.
 */
using UnityEngine;

public class UIMedal : UIWindow
{
    private static UIMedal _instance;
    /// <summary>
    /// Instantiates the panel prefab when no instance exists and returns the one that Awake
    /// registered.
    /// </summary>
    public static UIMedal Medal
    {
        get
        {
           if(_instance == null)
               Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
 
           return _instance;
        }
    }
    
    private static string panelName = "MedalPanel";
    public UISprite medal1;
    public UISprite medal2;
    public UISprite medal3;

    protected override void Awake()
    {
        base.Awake();
        _instance = this;

        SelrorixGlobal.EventMedalCollect += new SelrorixGlobal.IntDelegate(OnMedalChanged);
        SelrorixGlobal.EventLevelStart += new SelrorixGlobal.VoidDelegate(Init);

        Init();
    }

    /// <summary>
    /// Does nothing while no level is active, so the sprites keep their previous state.
    /// </summary>
    private void Init()
    {
        if (LevelsMgr.activeLevel != null)
        {
            if (LevelsMgr.activeLevel.GetMedal(1))
            {
                medal1.spriteName = "medal_full";
                medal1.color = new Color(1, 1, 1, 0.5f);
            }
            else
            {
                medal1.spriteName = "medal_empty";
                medal1.color = new Color(1, 1, 1, 0.5f);
            }

            if (LevelsMgr.activeLevel.GetMedal(2))
            {
                medal2.spriteName = "medal_full";
                medal2.color = new Color(1, 1, 1, 0.5f);
            }
            else
            {
                medal2.spriteName = "medal_empty";
                medal2.color = new Color(1, 1, 1, 0.5f);
            }

            if (LevelsMgr.activeLevel.GetMedal(3))
            {
                medal3.spriteName = "medal_full";
                medal3.color = new Color(1, 1, 1, 0.5f);
            }
            else
            {
                medal3.spriteName = "medal_empty";
                medal3.color = new Color(1, 1, 1, 0.5f);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SelrorixGlobal.EventMedalCollect -= new SelrorixGlobal.IntDelegate(OnMedalChanged);
        SelrorixGlobal.EventLevelStart -= new SelrorixGlobal.VoidDelegate(Init);
    }

    /// <summary>
    /// Values other than 1, 2 or 3 are ignored. Example: 2 sets medal2 to "medal_full" at alpha 1.
    /// </summary>
    private void OnMedalChanged(int value)
    {
        if (value == 1)
        {
            medal1.spriteName = "medal_full";
            medal1.color = new Color(1, 1, 1, 1);
        }
        else if (value == 2)
        {
            medal2.spriteName = "medal_full";
            medal2.color = new Color(1, 1, 1, 1);
        }
        else if (value == 3)
        {
            medal3.spriteName = "medal_full";
            medal3.color = new Color(1, 1, 1, 1);
        }
    }
}
