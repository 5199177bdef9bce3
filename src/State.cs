/// <summary>
/// What the heroine is doing during a run.
/// </summary>
public enum State
{
	Running,
	Jumping,
	Dashing,
	LoveCut,
	Loving,
	FruitRunning,
	MountColliding,
	MountRunning,
	Victory,
	Dead
}
