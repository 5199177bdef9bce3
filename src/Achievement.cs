/*
 * Holds one achievement's conditions and rewards and decides when it is finished. Each registered
 * condition calls EvaluateAchievement on completion and OnProgress on any change; evaluation saves
 * progress, grants the rewards once every condition is fulfilled, queues them for display by
 * condition type, reports through AchievementsMgr and then detaches the conditions. Load restores
 * saved state and reapplies level and world unlocks for achievements already finished.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;

public class Achievement
{
	private  List<AchievementCondition> conditions;
	private List<Reward> rewards;
    private IAchievement _socialAchievement;

	public bool hasProgress;

    public bool _completed;

    public string id;

    public string gpgs_id;

    public bool isIncremantal;

    public IAchievement achievement
    {
        get
        {
            return _socialAchievement;
        }
        set
        {
            _socialAchievement = value;
            // Assigning a social achievement copies the current Progress percentage into it at
            // once.
            _socialAchievement.percentCompleted = Progress;

        }
    }

    /// <summary>
    /// Average condition completion as a percentage: completions 0.5 and 1.0 give (1.5 / 2) * 100 =
    /// 75; a completed achievement reads 100.
    /// </summary>
    public double Progress
	{
		get
		{
            if (_completed) return 100;
			double sum=0;
			for (int i=0; i<conditions.Count; i++)
			{
				sum+=conditions[i].Completion;
			}
			return (sum/conditions.Count)*100;
		}
    }

    /// <summary>
    /// Sum of every condition's StepProgress, compared against Google Play completed steps for
    /// incremental achievements.
    /// </summary>
    public int StepProgress{
        get{
            int sum = 0;
            for (int i = 0; i < conditions.Count; i++){
                sum += conditions[i].StepProgress;
            }
            return sum;
        }
    }

    public Achievement()
	{
		rewards = new List<Reward>();
		conditions = new List<AchievementCondition>();
	}
	
	public void Dispose()
	{
		// Walks backwards because UnregisterCondition removes the entry, which a forward loop
		// would skip past.
		for (int i = conditions.Count - 1; i >= 0; i--)
		{
            if (conditions[i] != null)UnregisterCondition(conditions[i]);
		}
	}

    public List<Reward> GetRewards()
	{
		return rewards;
	}

	public List<AchievementCondition> GetConditions()
	{
		return conditions;
	}

    private void EvaluateAchievement()
	{
		// Saves first, so the progress behind this callback persists even when another condition
		// is still unfulfilled.
		Save();

        bool displayRewards = false;

        bool levelRewards = false;

        bool stageRewards = false;

		if(_completed)
		{
			Dispose();
		}
		else
		{
			// The flags choose display queues by condition type; the loop returns at the first
			// unfulfilled condition, so rewards are granted only when all are fulfilled.
			foreach (AchievementCondition ac in conditions)
			{
				if(ac is LevelUpCondition)
				{
                    displayRewards = true;
				}

                if (ac is DistanceCondition)
                {
                    levelRewards = true;
                }

                if (ac is LevelCompletedCondition)
                {
                    stageRewards = true;
                }

				if(!ac.Fullfilled)
				{
					return;
				}
			}	

			foreach (Reward reward in rewards)
			{
				reward.OnReward();

                if (displayRewards)
                {
                    AchievementsMgr.rewardToDisplay.Add(reward);
                }

                if (levelRewards)
                {
                    AchievementsMgr.DisplayReward(reward);
                }

                if (stageRewards && reward.GetType() != typeof(LevelUnlockReward) && reward.GetType() != typeof(WorldUnlockReward) && reward.GetType() != typeof(VideoUnlockReward))
                {
                    AchievementsMgr.stageRewardToDisplay.Add(reward);
                }
			}

            // Marked complete before OnProgress and Complete, so the service report sees Progress
            // at 100 and a later evaluation takes the dispose branch.
            _completed = true;

            OnProgress();

            //report ending           
            AchievementsMgr.Complete(this);

            Dispose();
		}
	}

	public void OnProgress()
	{
		hasProgress = true;
	}

    public void RegisterCondition(AchievementCondition condition)
	{
		conditions.Add(condition);
		condition.Register();
		// Completion and progress are sent back to this achievement; these assignments replace any
		// earlier owner's callbacks.
		condition.OnCompleted = EvaluateAchievement;
        condition.OnProgress = OnProgress;
        
	}

    public void UnregisterCondition(AchievementCondition condition)
	{
		condition.OnCompleted=null;
		condition.OnProgress=null;
		condition.Unregister();
		conditions.Remove(condition);
	}

    public void AddReward(Reward reward)
	{
		rewards.Add(reward);
	}

    public void Save()
	{
		foreach (AchievementCondition cond in conditions)
		{
			cond.Save(id);
		}
	}

    public void Load()
    {
        // Assumed complete until a condition loads as unfulfilled, so an achievement with no
        // conditions loads as complete.
        _completed = true;

        bool levelRewards = false;

        foreach(AchievementCondition cond in conditions)
        {
            if(cond is LevelCompletedCondition){
                levelRewards = true;
            }

            cond.Load(id);
            if (!cond.Fullfilled)
            {
                _completed = false;
            }
        }

        // Finished level achievements reapply their level and world unlocks directly, without
        // OnReward, so nothing is queued for display again; ids with no matching level or world
        // are skipped.
        if(_completed){
            if (levelRewards)
            {
                foreach (Reward reward in rewards.FindAll(rew => rew is LevelUnlockReward))
                {
                    Level level = LevelsMgr.GetLevelById((reward as LevelUnlockReward).levelId);
                    if (level != null)
                    {
                        level.Locked = false;
                    }
                }

                foreach (Reward reward in rewards.FindAll(rew => rew is WorldUnlockReward))
                {
                    World world = LevelsMgr.GetWorldById((reward as WorldUnlockReward).worldId);
                    if (world != null)
                    {
                        world.Locked = false;
                    }
                }
            }
            Dispose();
        }
    }

   
}
