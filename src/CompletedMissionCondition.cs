/// <summary>
/// Counts mission completions while registered. Each MissionsMgr.EventMissionCompleted adds one to
/// Progress, and Completed is called once Progress reaches the value passed to the constructor.
/// </summary>
public class CompletedMissionCondition : AchievementCondition
{
	public CompletedMissionCondition(int value)
	{
		objectif = value;
	}
	
	public override void Register()
	{
		MissionsMgr.EventMissionCompleted += new MissionsMgr.MissionDelegate(CheckMission);
	}
	
	public override void Unregister()
	{
		MissionsMgr.EventMissionCompleted -= new MissionsMgr.MissionDelegate(CheckMission);
	}

	void CheckMission(Mission mission)
	{
		Progress++;
		
		if (Progress >= objectif)
		{
			Completed();
		}
	}
}
