/// <summary>
/// A cocoon the spider boss throws; each one announces itself when it appears.
/// </summary>
public class Cocoon : ABBSprite
{
	public delegate void CocoonDelegate(Cocoon cocoon);
	public static event CocoonDelegate EventCocoonSpawned;

	protected override void Start()
	{
		base.Start();
		if (EventCocoonSpawned != null)
			EventCocoonSpawned(this);
	}
}
