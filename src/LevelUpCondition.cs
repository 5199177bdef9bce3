/*
 * Tracks the player level: each level change overwrites Progress with the new level, and the
 * condition completes once that level reaches objectif.
 */
using UnityEngine;
using System;

public class LevelUpCondition : AchievementCondition
{
    public LevelUpCondition(int value)
	{
		objectif=value;
	}
	
	override public void Register()
	{
        GlobalConfig.EventPlayerLevelChanged += OnLevelChanged;
	}

    override public void Unregister()
    {
        GlobalConfig.EventPlayerLevelChanged -= OnLevelChanged;
    }
	
	private void OnLevelChanged(int value)
	{
		Progress=value;
		if(Progress>=objectif)
		{
			Completed();
		}
	}

}
