/// <summary>
/// A carnivorous plant of the run, biting while it collides: the scream pet scares it, and it
/// retracts and stops colliding; the heroine jumping over it while it bites freaks it.
/// </summary>
public class CarnivorPlant : ABBSprite
{
	public delegate void VoidDelegate();
	public static event VoidDelegate EventScared;
	public static event VoidDelegate EventFreaked;

	public void Scare()
	{
		sprite.collidable = false;
		if (EventScared != null)
			EventScared();
	}

	public void Freak()
	{
		if (EventFreaked != null)
			EventFreaked();
	}
}
