/// <summary>
/// Counts enemies the mount hits, each giving life back to the ride, and completes once the count
/// reaches objectif.
/// </summary>
public class VampireCondition : AchievementCondition
{
	public VampireCondition(int value)
	{
		objectif = value;
	}

	public override void Register()
	{
		SelrorixGlobal.EventEnnemyMountKilled += OnEnnemyMountKilled;
	}

	public override void Unregister()
	{
		SelrorixGlobal.EventEnnemyMountKilled -= OnEnnemyMountKilled;
	}

	private void OnEnnemyMountKilled(ABBSprite ennemy)
	{
		Progress++;

		if (Progress >= objectif)
		{
			Completed();
		}
	}
}
