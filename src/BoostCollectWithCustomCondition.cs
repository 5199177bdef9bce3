/// <summary>
/// Counts boosts collected wearing the hat customID, of the class target or of any with "all", and
/// completes once the count reaches objectif.
/// </summary>
public class BoostCollectWithCustomCondition : AchievementCondition
{
	private string target;
	private string customID;

	public BoostCollectWithCustomCondition(int value, string target, string customID)
	{
		objectif = value;
		this.target = target;
		this.customID = customID;
	}

	public override void Register()
	{
		Boost.EventBoostCollected += OnBoostCollected;
	}

	public override void Unregister()
	{
		Boost.EventBoostCollected -= OnBoostCollected;
	}

	private void OnBoostCollected(Boost boost)
	{
		Hat hat = CustomsMgr.EquipedHat;
		if ((target == "all" || boost.GetType().Name == target) && hat != null && hat.id == customID)
		{
			Progress++;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
