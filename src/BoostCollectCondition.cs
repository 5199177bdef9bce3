/// <summary>
/// Counts boosts collected, of the class target or of any with "all", and completes once the count
/// reaches objectif.
/// </summary>
public class BoostCollectCondition : AchievementCondition
{
	private string target;

	public BoostCollectCondition(int value, string target)
	{
		objectif = value;
		this.target = target;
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
		if (target == "all" || boost.GetType().Name == target)
		{
			Progress++;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
