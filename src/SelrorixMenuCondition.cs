/// <summary>
/// Adds one to Progress for each EventSelrorixPressed from UIMenuAnimations and completes once the
/// count reaches objectif.
/// </summary>
public class SelrorixMenuCondition : AchievementCondition
{
	public SelrorixMenuCondition(int value)
	{
		objectif=value;
	}

    public override void Register()
    {
        UIMenuAnimations.EventSelrorixPressed += CheckMission;
    }

    public override void Unregister()
    {
        UIMenuAnimations.EventSelrorixPressed -= CheckMission;
    }

    private void CheckMission()
	{
        Progress++;

		if(Progress>=objectif)
		{
			Completed();
		}
	}
}
