/*
 * Shows the flowers total on a label, reformatted each time the global flowers event fires, and
 * replays a bump tween when Absorb is called. The accessor instantiates the panel prefab when no
 * instance exists, and the new object's Awake stores the static reference that the getter returns.
 */
using UnityEngine;

public class UIFlowers : UIWindow
{
    public UILabel flowers;
    public UITweener bump;

    private static string panelName = "FlowersPanel";

    private static UIFlowers _instance;
    public static UIFlowers Flowers
    {
        get
        {
            if (_instance == null)
            {                
                GameObject.Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
            }
            return _instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _instance = this;
    }


    // Use this for initialization
    void Start()
    {
        SelrorixGlobal.EventFlowersChanged += OnFlowerChanged;
    }


    private void OnFlowerChanged(int value)
    {
        flowers.text = TextFormatter.FormatNumber(value);
    }

    public void Absorb()
    {
        // Rewinding first makes each call restart the bump from its beginning.
        bump.ResetForward();
        bump.Play(true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        SelrorixGlobal.EventFlowersChanged -= OnFlowerChanged;
    }
}
