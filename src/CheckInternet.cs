using System.Net.NetworkInformation;

/// <summary>
/// Whether the device has a network connection up.
/// </summary>
public static class CheckInternet
{
	public static bool CheckForInternetConnection()
	{
		return NetworkInterface.GetIsNetworkAvailable();
	}
}
