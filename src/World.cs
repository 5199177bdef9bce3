using System.Collections.Generic;

/// <summary>
/// A world ("w1".."w4") and its levels in playing order.
/// </summary>
public class World
{
	public string id;
	public string name;
	public List<Level> levels = new List<Level>();
}
