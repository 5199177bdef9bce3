using UnityEngine;
using System.Collections;

/// <summary>
/// A step of a chain of actions set up in a scene: Action is the step itself; Do runs it alone,
/// DoRecursive runs it and then the actions chained after it, then calls back.
/// </summary>
public class SimpleAction : MonoBehaviour {
	public delegate void actionCallback();

	[SerializeField] protected SimpleAction nextAction;

	protected virtual IEnumerator Action() {
		yield break;
	}

	public void Do() {
		StartCoroutine(Action());
	}

	public void DoRecursive(actionCallback callback) {
		StartCoroutine(Recursive(callback));
	}

	private IEnumerator Recursive(actionCallback callback) {
		yield return StartCoroutine(Action());
		if(nextAction != null) {
			bool done = false;
			nextAction.DoRecursive(() => done = true);
			while(!done) {
				yield return null;
			}
		}
		if(callback != null) {
			callback();
		}
	}
}
