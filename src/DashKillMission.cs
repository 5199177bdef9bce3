/// <summary>
/// Counts dash kills reported by AKSprite's static event, and counts only while this mission is
/// enabled.
/// </summary>
public class DashKillMission : Mission
{

    #region Unity
    protected override void OnEnable()
    {
        base.OnEnable();
        AKSprite.EventDashKill += CheckMission;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        AKSprite.EventDashKill -= CheckMission;
    }

    #endregion

    #region Check Mission

    void CheckMission(ABBSprite ennemy)
    {
        // A target of "all" counts every enemy; otherwise the enemy's runtime class name must
        // equal target exactly, so a subclass does not match.
        if (target == "all" || ennemy.GetType().Name == target) Progress++;
    }

    #endregion
}
