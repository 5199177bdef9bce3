using UnityEngine;

/// <summary>
/// A yes/no pop-up on a window: its buttons report the answer through PopupCallback.
/// </summary>
public class UIPopup : MonoBehaviour
{
	public delegate void boolDelegate(bool value);
	public event boolDelegate PopupCallback;

	private void OnYesPressed()
	{
		Answer(true);
	}

	private void OnNoPressed()
	{
		Answer(false);
	}

	private void Answer(bool value)
	{
		if (PopupCallback != null)
			PopupCallback(value);
	}
}
