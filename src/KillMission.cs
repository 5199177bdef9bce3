/// <summary>
/// Counts enemy kills from SelrorixGlobal's static kill event, and counts only while this mission
/// is enabled.
/// </summary>
public class KillMission : Mission
{

    #region Unity
    protected override void OnEnable()
    {
        base.OnEnable();
        SelrorixGlobal.EventEnnemyKilled += CheckMission;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        SelrorixGlobal.EventEnnemyKilled -= CheckMission;
    }

    #endregion

    #region Check Mission

    void CheckMission(ABBSprite ennemy)
    {
        // "all" counts every kill, and any other target counts only enemies whose GetType().Name
        // matches it exactly.
        if (target == "all" || ennemy.GetType().Name == target) Progress++;
    }

    #endregion
}
