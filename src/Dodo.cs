/// <summary>
/// A dodo running up or down the level's slanted lines (runningSpeedY).
/// </summary>
public class Dodo : ABBSprite
{
	/// <summary>
	/// Pixels along x for each pixel along y: the slant of the level's lines.
	/// </summary>
	public static float offsetAngle
	{
		get { return SelrorixGlobal.KGO.GetAngleOffset() / SelrorixGlobal.KGO.LineH; }
	}
}
