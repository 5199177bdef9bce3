/// <summary>
/// Counts pet skill activations raised by PetSprite's static event while the mission is enabled.
/// </summary>
public class PetSkillMission : Mission
{

    #region Unity
    protected override void OnEnable()
    {
        base.OnEnable();
        PetSprite.EventActivated += CheckMission;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        PetSprite.EventActivated -= CheckMission;
    }

    #endregion

    #region Check Mission

    void CheckMission(PetSprite pet)
    {
        // This filters on the pet's id field rather than its type, so target holds an id or "all".
        if (target == "all" || pet.id == target) Progress++;
    }

    #endregion
}
