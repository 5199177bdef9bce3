/// <summary>
/// Adds the meters of each run to Progress when the run ends and completes once the total reaches
/// objectif.
/// </summary>
public class DistanceCondition : AchievementCondition
{
	public DistanceCondition(int value)
	{
		objectif = value;
	}

	public override void Register()
	{
		SelrorixGlobal.EventGameEnd += OnGameEnd;
	}

	public override void Unregister()
	{
		SelrorixGlobal.EventGameEnd -= OnGameEnd;
	}

	private void OnGameEnd()
	{
		Progress += SelrorixGlobal.KGO.Distance;

		if (Progress >= objectif)
		{
			Completed();
		}
	}
}
