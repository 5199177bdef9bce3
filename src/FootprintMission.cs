/*
 * Adds one to Progress for each footprint event raised by AKSprite, counting only while the
 * component is enabled.
 */
using UnityEngine;

public class FootprintMission : Mission
{
    #region Unity
    protected override void OnEnable()
    {
        base.OnEnable();
        AKSprite.EventFootprint += CheckMission;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        AKSprite.EventFootprint -= CheckMission;
    }

    #endregion

    #region Check Mission

    void CheckMission()
    {
        Progress++;
    }

    #endregion
}
