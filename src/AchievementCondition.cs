/*
 * Base class for one measurable goal: subclasses subscribe to a game event in Register, move
 * Progress, and call Completed once objectif is reached, which notifies the owning Achievement
 * through the two callbacks.
 */
using UnityEngine;
using System;

public class AchievementCondition
{
	public delegate void voidDelegate();

    public voidDelegate OnCompleted;

    public voidDelegate OnProgress;

    private bool m_bFullfilled;

	protected int _progress;

	protected int _deltaProgress;

	public int objectif;
	
    public AchievementCondition()
	{
	}
	
	public virtual double Completion
	{
		get
		{
			// Fraction of the objective, not capped: progress 3 of objectif 10 gives 0.3, while 12
			// of 10 gives 1.2.
			return (double)_progress/(double)objectif;
		}
	}

    public virtual int StepProgress{
        get{
            return _progress;
        }
    }

    public int Progress
	{
		get
		{
			return _progress;
		}
		set
		{
			_progress = value;
            
			if(OnProgress!=null)
			{
				OnProgress();
			}

            
		}
	}

    public virtual void Register()
	{
	}

    public virtual void Unregister()
	{
	}
	
	public bool Fullfilled
	{
		get
		{
			return m_bFullfilled;
		}
		set
		{
			m_bFullfilled=value;
		}
	}

    public void Completed()
	{
		Fullfilled=true;

        // Unsubscribes before notifying, so later game events cannot complete it again.
        Unregister();
		if(OnCompleted!=null)
		{
			OnCompleted();
		}
	}

    protected virtual void ResetAchievement()
	{
		Fullfilled=false;
		_progress=0;
		_deltaProgress=0;
	}
	
	public void Save(string id)
	{
		// One slot per achievement id and condition class, so two conditions of the same class in
		// one achievement share it.
		SaveGame.SetInt("achievement_"+id+"_"+GetType().ToString(),_progress);
	}


	public void Load(string id)
	{
		if(SaveGame.HasKey("achievement_"+id+"_"+GetType().ToString()))
		{
			_progress=SaveGame.GetInt("achievement_"+id+"_"+GetType().ToString());
			// Fulfilled is rebuilt from saved progress, e.g. 12 saved against objectif 10; with no
			// saved key the condition keeps its initial state.
			m_bFullfilled=_progress>=objectif;
		}
	}
}
