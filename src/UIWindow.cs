/*
 * Base of every screen, parented under the UI camera. Open shows the window and runs OnOpening, the Opening coroutine, then
 * OnOpened and EventOpened; Close runs OnClosing and EventClosing, the Closing coroutine, then
 * OnClosed and EventClosed, which hides the window. The default coroutines play openingTween forwards
 * or backwards and wait for it. SpecialClose and SpecialOpen hide and show the window again while
 * another screen covers it, keeping its atlases and fonts. EventCompleted is raised by OnCompleted,
 * which each screen calls when it is done with.
 */
using UnityEngine;
using System.Collections;

public enum EWindowState { opening, opened, closing, closed };

public class UIWindow : MonoBehaviour {

	public delegate void voidDelegate();
	public event voidDelegate EventOpened;
	public event voidDelegate EventClosing;
	public event voidDelegate EventClosed;
	public event voidDelegate EventCompleted;

	public UITweener openingTween;
	public bool sound = true;
	public string[] atlasDependencies = new string[0];
	public string[] fontDependencies = new string[0];

	[HideInInspector]
	public EWindowState state = EWindowState.closed;
	private bool registered;
	private bool special;
	private Coroutine routine;

	/// <summary>
	/// A window lives under the UI camera, which is kept across scenes, and starts closed and
	/// hidden until it is opened.
	/// </summary>
	protected virtual void Awake() {
		UIAtlasManager.instance.ParentToCamera(transform);
		state = EWindowState.closed;
		gameObject.SetActive(false);
	}

	protected virtual void OnEnable() {
	}

	protected virtual void OnDisable() {
	}

	protected virtual void OnDestroy() {
		Unregister();
	}

	public virtual void Open() {
		if(state == EWindowState.opened || state == EWindowState.opening) {
			return;
		}
		if(!registered && UIAtlasManager.instance != null) {
			registered = true;
			UIAtlasManager.RegisterWindow(this);
		}
		Show();
	}

	public virtual void Close() {
		if(state != EWindowState.opened && state != EWindowState.opening) {
			return;
		}
		Run(null);
		special = false;
		state = EWindowState.closing;
		OnClosing();
		Run(DoClose());
	}

	public virtual void SpecialOpen() {
		if(special && state == EWindowState.closing) {
			OnClosed();
		}
		if(state == EWindowState.closed) {
			Show();
		}
	}

	public virtual void SpecialClose() {
		if(state == EWindowState.opened || state == EWindowState.opening) {
			special = true;
			state = EWindowState.closing;
			Run(DoClose());
		}
	}

	private void Show() {
		gameObject.SetActive(true);
		state = EWindowState.opening;
		OnOpening();
		Run(DoOpen());
	}

	/// <summary>
	/// Only one opening or closing runs at a time.
	/// </summary>
	private void Run(IEnumerator next) {
		if(routine != null) {
			StopCoroutine(routine);
		}
		routine = next == null ? null : StartCoroutine(next);
	}

	/// <summary>
	/// A screen's own Opening or Closing may end with OnOpened or OnClosed itself, as it decides when
	/// it is done; otherwise they follow the coroutine.
	/// </summary>
	private IEnumerator DoOpen() {
		yield return Opening();
		if(state == EWindowState.opening) {
			OnOpened();
		}
	}

	private IEnumerator DoClose() {
		yield return Closing();
		if(state == EWindowState.closing) {
			OnClosed();
		}
	}

	private void Unregister() {
		if(registered) {
			registered = false;
			UIAtlasManager.UnregisterWindow(this);
		}
	}

	protected virtual IEnumerator Opening() {
		yield return PlayTween(true, "menu_open");
	}

	protected virtual IEnumerator Closing() {
		yield return PlayTween(false, "menu_close");
	}

	private IEnumerator PlayTween(bool forward, string soundName) {
		if(openingTween != null) {
			if(forward) {
				openingTween.ResetForward();
			} else {
				openingTween.ResetBackward();
			}
			openingTween.Play(forward);
			if(sound) {
				new OTSound(soundName);
			}
			while(openingTween.enabled) {
				yield return new WaitForEndOfFrame();
			}
		} else {
			yield return new WaitForEndOfFrame();
		}
	}

	protected virtual void OnOpening() {
	}

	protected virtual void OnOpened() {
		state = EWindowState.opened;
		if(EventOpened != null) {
			EventOpened();
		}
	}

	protected virtual void OnClosing() {
		if(EventClosing != null) {
			EventClosing();
		}
	}

	/// <summary>
	/// The window is closed and hidden; a full close also releases its atlases and fonts. A handler
	/// may open it again at once.
	/// </summary>
	protected virtual void OnClosed() {
		if(state == EWindowState.closing) {
			state = EWindowState.closed;
		}
		if(!special) {
			Unregister();
		}
		if(EventClosed != null) {
			EventClosed();
		}
		if(state == EWindowState.closed) {
			gameObject.SetActive(false);
		}
	}

	protected virtual void OnCompleted() {
		if(EventCompleted != null) {
			EventCompleted();
		}
	}
}
