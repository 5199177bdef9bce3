/*
 * Fills a table with one widget per configured high score, creating widgets from a prefab when too
 * few exist, and stacks them in rank order. A highlight set before Start is stored and applied
 * during that build. Opening plays the next or back button tween, and pressing either while opened
 * completes and closes the window.
 */
using UnityEngine;

public class UIHighScores : UIWindow
{

    #region Data
    private static string panelName = "HighScorePanel";

    private static UIHighScores _instance;
    public static UIHighScores HighScores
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
    #endregion


    private UIHighScoreWidget[] list;
    private int _iHighlighted = -1;

    public UITweener btnBackTween;
    public UITweener btnNextTween;
    public bool displayNext = false;

    public Transform tableParent;

    protected override void Awake()
    {
        base.Awake();

        _instance = this;
    }
		
	// Use this for initialization
	void Start () 
    {
        btnBackTween.Reset();
        btnNextTween.Reset();

        list = tableParent.GetComponentsInChildren<UIHighScoreWidget>();
        int index = 0;
        float extraspace = 0;
        Object prefab = Resources.Load("Prefabs/UI/Widget/ScoreWidget");
        // Starts at the existing widget count, so only the shortfall is instantiated.
        for (int i = list.Length; i < GlobalConfig.Instance.highScores.Length; i++)
        {
            GameObject item = (GameObject)GameObject.Instantiate(prefab);
            item.transform.parent = tableParent;
            item.transform.localScale = Vector3.one;
        }
        // Queried again so the newly parented widgets are included.
        list = tableParent.GetComponentsInChildren<UIHighScoreWidget>();
        foreach (UIHighScoreWidget item in list)
        {
            item.Highscore = GlobalConfig.Instance.highScores[index];
            item.rank.text = (index + 1).ToString();
            if (index == _iHighlighted) item.Highlighted = true;

            // Rows sit 56 units apart, and every row after a highlighted one drops 12 more. For
            // example, with index 1 highlighted, index 2 lands at -124 instead of -112.
            item.transform.localPosition = new Vector3(0, -index * 56 - extraspace, 0);

            if (item.Highlighted)
            {
                extraspace = 12;
            }

            index++;
        }
	}

    public void SetScoreHighlight(int rank)
    {
        _iHighlighted = rank;
        // Before Start the list is null, so only the stored index takes effect. The length check
        // skips ranks beyond the table.
        if(list != null && list.Length > rank)
        {
            list[rank].Highlighted = true;
        }
    }

    private void OnNextPressed()
    {
        if (state == EWindowState.opened)
        {
            btnNextTween.Reset();
            OnCompleted();
            Close();
        }
    }

    protected override void OnOpened()
    {
        base.OnOpened();
        if (displayNext)
        {
            btnNextTween.Play(true);
        }
        else
        {
            btnBackTween.Play(true);
        }
    }

    private void OnBackPressed()
    {
        if (state == EWindowState.opened)
        {
            btnBackTween.Reset();
            OnCompleted();
            Close();
        }
    }
}
