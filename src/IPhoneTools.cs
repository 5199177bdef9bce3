/// <summary>
/// Screen facts of the device the menu lays itself out for.
/// </summary>
public static class IPhoneTools
{
	/// <summary>
	/// True on a low-resolution screen, the one that gets the SD art.
	/// </summary>
	public static bool IsSD()
	{
		return DeviceInfo.ImageQuality == "sd";
	}
}
