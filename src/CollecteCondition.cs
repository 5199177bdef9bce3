/// <summary>
/// Adds the flowers collected in each run when the run ends and completes once the total reaches
/// objectif.
/// </summary>
public class CollecteCondition : AchievementCondition
{
	public CollecteCondition(int value)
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
		Progress += SelrorixGlobal.KGO.Flowers;

		if (Progress >= objectif)
		{
			Completed();
		}
	}
}
