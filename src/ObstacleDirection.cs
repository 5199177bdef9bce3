/// <summary>
/// The way an obstacle of the level runs.
/// </summary>
public enum ObstacleDirection
{
	Left,
	Right
}
