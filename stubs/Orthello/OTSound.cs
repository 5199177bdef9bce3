// Stand-in for the 2D sprite library's sound (Orthello OTSound): plays nothing.
public class OTSound
{
	public string name;

	public OTSound(string name)
	{
		this.name = name;
	}
}
