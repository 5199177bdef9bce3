using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a message to the player in the alert; as an action it waits until the alert is closed.
/// </summary>
public class DisplayMessageAction : SimpleAction
{
	[SerializeField] protected string message;

	public static void DisplayMessage(string message)
	{
		UIAlert.Alert.OpenAlert(message, null);
	}

	protected override IEnumerator Action()
	{
		bool wait = true;
		UIAlert.Alert.OpenAlert(Localization.Localize(message), () => wait = false);
		while (wait)
			yield return new WaitForEndOfFrame();
	}
}
