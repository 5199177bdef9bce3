/// <summary>
/// The magnet boost: its cut-scene is the magnet one.
/// </summary>
public class BoostAimant : Boost
{
	private BoostAimant()
	{
		upgrade = EUpgrades.boostAimant;
	}

	protected override void OpenCutScene()
	{
		UIBoostCutScene.MagnetCutScene.Open();
	}
}
