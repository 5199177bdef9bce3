/*
 * Counts enemies killed on a mount, using SelrorixGlobal's static mount-kill event between
 * OnEnable and OnDisable.
 */
using UnityEngine;

public class MountKillMission : Mission
{

    #region Unity
    protected override void OnEnable()
    {
        base.OnEnable();
        SelrorixGlobal.EventEnnemyMountKilled += CheckMission;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        SelrorixGlobal.EventEnnemyMountKilled -= CheckMission;
    }

    #endregion

    #region Check Mission

    void CheckMission(ABBSprite ennemy)
    {
        // The match is case-sensitive against the concrete class name, so target must spell the
        // enemy class exactly unless it is "all".
        if (target == "all" || ennemy.GetType().Name == target) Progress++;
    }

    #endregion
}
