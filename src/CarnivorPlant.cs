/// <summary>
/// A carnivorous plant of the run: the heroine can scare it or drive it mad.
/// </summary>
public class CarnivorPlant : ABBSprite
{
	public delegate void VoidDelegate();
	public static event VoidDelegate EventScared;
	public static event VoidDelegate EventFreaked;
}
