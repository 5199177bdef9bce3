/// <summary>
/// A mount charging along its line at runningSpeed.
/// </summary>
public class Mount : ABBSprite
{
}
