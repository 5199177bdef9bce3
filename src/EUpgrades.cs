/// <summary>
/// The upgradable boosts; the names are the ids of xml/upgrades.
/// </summary>
public enum EUpgrades
{
	boostLove,
	boostMount,
	boostDash,
	boostAimant
}
