/*
 * Counts levels completed with a GOLD rank and three medals across every world, recounting from
 * scratch after each completed level and overwriting Progress with the total. It completes once
 * that total reaches objectif.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FullLevelCompletedCondition : AchievementCondition
{
    public FullLevelCompletedCondition(int value)
	{
		objectif=value;
	}

    public override void Register()
    {
        LevelsMgr.EventLevelCompleted += OnLevelCompleted;
    }

    public override void Unregister()
    {
        LevelsMgr.EventLevelCompleted -= OnLevelCompleted;
    }
	
	private void OnLevelCompleted(Level level)
	{
        int sum = 0;

        foreach(World world in LevelsMgr.WorldList)
        {
            List<Level> levels = world.levels;

            for (int i = 0; i < levels.Count; i++ )
            {
                if (levels[i].Completed && levels[i].records.Rank == GameMode.GOLD && levels[i].NumMedals == 3)
                {
                    sum += 1;
                }
            }
        }

        Progress = sum;

		if(Progress>=objectif)
		{
			Completed();
		}
	}
	
}
