// Stand-in for the 2D sprite library's sound (OTSound): a named sound started on creation; it
// plays nothing and logs its name.
public class OTSound
{
	private string name;
	private float duration;

	public OTSound(string name)
	{
		this.name = name;
		UnityEngine.Debug.Log("OTSound " + name);
	}

	/// <summary>Stops the sound after the given seconds.</summary>
	public OTSound Duration(float seconds)
	{
		duration = seconds;
		return this;
	}
}
