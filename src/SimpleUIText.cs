using UnityEngine;

/// <summary>
/// A text of the simple UI: Text is shown by the label on the same object.
/// </summary>
public class SimpleUIText : MonoBehaviour {
	public string Text {
		get { return GetComponent<UILabel>().text; }
		set { GetComponent<UILabel>().text = value; }
	}
}
