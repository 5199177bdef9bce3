/// <summary>
/// Counts kills reported by BoostLove's static pol-kill event while the component is enabled.
/// </summary>
public class PolKillMission : Mission
{

    #region Unity
    protected override void OnEnable()
    {
        base.OnEnable();
        BoostLove.EventPolKill += CheckMission;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        BoostLove.EventPolKill -= CheckMission;
    }

    #endregion

    #region Check Mission

    void CheckMission(ABBSprite ennemy)
    {
        // With target "all" any enemy counts; otherwise the enemy's exact runtime class name must
        // equal target.
        if (target == "all" || ennemy.GetType().Name == target) Progress++;
    }

    #endregion
}
