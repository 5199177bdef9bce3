/// <summary>
/// A part of a caterpillar's body, following its head.
/// </summary>
public class CaterpillarBody : ABBSprite
{
	public Caterpillar head;
}
