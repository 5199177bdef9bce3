using UnityEngine;

/// <summary>
/// Shows the one child whose name is the current State and hides the others.
/// </summary>
public class SimpleUIStateSelector : MonoBehaviour {
	private string state;

	public string State {
		get { return state; }
		set {
			state = value;
			foreach(Transform child in transform) {
				child.gameObject.SetActive(child.name == value);
			}
		}
	}
}
