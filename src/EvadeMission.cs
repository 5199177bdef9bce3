/*
 * Counts enemies that evade, as reported by SelrorixGlobal's static event while the mission is
 * enabled.
 */
using UnityEngine;

/// <summary>
/// Evade mission.
/// </summary>
public class EvadeMission : Mission 
{
    #region Unity
    protected override void OnEnable()
    {
        base.OnEnable();
        SelrorixGlobal.EventEnnemyEvade += CheckMission;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        SelrorixGlobal.EventEnnemyEvade -= CheckMission;
    }

    #endregion

    #region Check Mission

    void CheckMission(ABBSprite ennemy)
    {
        // The filter is the same as the other kill missions: "all" accepts any enemy, otherwise
        // the exact runtime class name must equal target.
        if (target == "all" || ennemy.GetType().Name == target) {
            Progress++;
            // An OTSound named "evade" is created only for evades that pass the filter.
            new OTSound("evade");
        }
    }

    #endregion
}
