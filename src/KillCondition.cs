/// <summary>
/// Counts enemies killed in runs, of the class target or of any with "all", and completes once the
/// count reaches objectif.
/// </summary>
public class KillCondition : AchievementCondition
{
	private string target;

	public KillCondition(int value, string target)
	{
		objectif = value;
		this.target = target;
	}

	public override void Register()
	{
		SelrorixGlobal.EventEnnemyKilled += OnEnnemyKilled;
	}

	public override void Unregister()
	{
		SelrorixGlobal.EventEnnemyKilled -= OnEnnemyKilled;
	}

	private void OnEnnemyKilled(ABBSprite ennemy)
	{
		if (target == "all" || ennemy.GetType().Name == target)
		{
			Progress++;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
