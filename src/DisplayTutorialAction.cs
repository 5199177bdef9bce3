using UnityEngine;

/// <summary>
/// Shows a tutorial once: the first time its id is asked for it opens and onClose is called when
/// it closes; later asks show nothing.
/// </summary>
public class DisplayTutorialAction : SimpleAction {
	public static bool DisplayTutorial(string id, actionCallback onClose) {
		if(SaveGame.HasKey("tutorial_" + id)) {
			return false;
		}
		SaveGame.SetInt("tutorial_" + id, 1);
		UIWindow.voidDelegate closed = null;
		closed = () => {
			UITutorial.Tutorial.EventClosed -= closed;
			if(onClose != null) {
				onClose();
			}
		};
		UITutorial.Tutorial.EventClosed += closed;
		UITutorial.Tutorial.Open(id);
		return true;
	}
}
