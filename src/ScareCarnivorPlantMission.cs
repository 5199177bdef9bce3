/// <summary>
/// Adds one to Progress whenever a CarnivorPlant raises its static scared event, counting only
/// between OnEnable and OnDisable.
/// </summary>
public class ScareCarnivorPlantMission : Mission
{

    #region Unity
    protected override void OnEnable()
    {
        base.OnEnable();
        CarnivorPlant.EventScared += CheckMission;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        CarnivorPlant.EventScared -= CheckMission;
    }

    #endregion

    #region Check Mission

    void CheckMission()
    {
        Progress++;
    }

    #endregion
}
