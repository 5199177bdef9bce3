/// <summary>
/// Adds one to Progress whenever any CarnivorPlant raises its static freaked event, counting only
/// while enabled.
/// </summary>
public class FreakCarnivorPlantMission : Mission
{

    #region Unity
    protected override void OnEnable()
    {
        base.OnEnable();
        CarnivorPlant.EventFreaked += CheckMission;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        CarnivorPlant.EventFreaked -= CheckMission;
    }

    #endregion

    #region Check Mission

    void CheckMission()
    {
        Progress++;
    }

    #endregion
}
