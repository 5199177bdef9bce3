/// <summary>
/// The rank a run earns from the share of the level's flowers collected, as the result screen stamps
/// it: wood above 25%, bronze above 50%, silver above 75%, gold for all of them.
/// </summary>
public enum GameMode
{
	NONE,
	WOOD,
	BRONZE,
	SILVER,
	GOLD
}
