/// <summary>
/// Counts runs won in a row: a won run adds one, a lost run starts the count again; completes once
/// the count reaches objectif.
/// </summary>
public class FollowingVictoryCondition : AchievementCondition
{
	public FollowingVictoryCondition(int value)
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
		if (SelrorixGlobal.KGO.victory)
		{
			Progress++;
		}
		else
		{
			Progress = 0;
		}

		if (Progress >= objectif)
		{
			Completed();
		}
	}
}
