/// <summary>
/// Adds the meters of each run made wearing the hat customID and completes once the total reaches
/// objectif.
/// </summary>
public class DistanceCustomCondition : AchievementCondition
{
	private string customID;

	public DistanceCustomCondition(int value, string customID)
	{
		objectif = value;
		this.customID = customID;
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
		Hat hat = CustomsMgr.EquipedHat;
		if (hat != null && hat.id == customID)
		{
			Progress += SelrorixGlobal.KGO.Distance;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
