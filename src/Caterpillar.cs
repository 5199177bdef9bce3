/// <summary>
/// A caterpillar's head: its body parts (CaterpillarBody) follow it in a line, each bodyPartOffset
/// pixels further along x than the one before.
/// </summary>
public class Caterpillar : ABBSprite
{
	public float bodyPartOffset = 20f;
}
