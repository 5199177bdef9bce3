using UnityEngine;

/// <summary>
/// Shows a message to the player in the alert.
/// </summary>
public class DisplayMessageAction : MonoBehaviour
{
	public static void DisplayMessage(string message)
	{
		UIAlert.Alert.OpenAlert(message, null);
	}
}
