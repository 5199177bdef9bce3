/// <summary>
/// Adds one to Progress each time RootMaster raises its static roots-activated event, and counts
/// only while the component is enabled.
/// </summary>
public class ActivateRootsMission : Mission
{

    #region Unity
    protected override void OnEnable()
    {
        base.OnEnable();
        RootMaster.EventRootsActivated += CheckMission;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        // Unsubscribing here matters because the static event holds a reference to this instance
        // and would keep counting after disable.
        RootMaster.EventRootsActivated -= CheckMission;
    }

    #endregion

    #region Check Mission

    void CheckMission()
    {
        Progress++;
    }

    #endregion
}
