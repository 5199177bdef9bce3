/// <summary>
/// The dash boost: in world w3 it is a broom, with the broom cut-scene.
/// </summary>
public class BoostDash : Boost
{
	private BoostDash()
	{
		upgrade = EUpgrades.boostDash;
	}

	protected override void OpenCutScene()
	{
		if (LevelsMgr.activeWorld != null && LevelsMgr.activeWorld.id == "w3")
			UIBoostCutScene.BroomCutScene.Open();
		else
			UIBoostCutScene.DashCutScene.Open();
	}
}
