using UnityEngine;

/// <summary>
/// Generic local notifications manager: when the game goes to the background (pause or quit) every
/// enabled note is scheduled with the device; when it comes back (focus) they are cancelled.
/// </summary>
public class LocalNotesMgr : MonoBehaviour {

	public LocalNote[] notes = new LocalNote[0];

	public LocalNote GetLocalNote(string id) {
		foreach(LocalNote note in notes) {
			if(note.id == id) {
				return note;
			}
		}
		return null;
	}

	protected virtual void OnApplicationPause(bool pause) {
		if(pause) {
			ProcessNotes(true);
		}
	}

	protected virtual void OnApplicationFocus(bool focus) {
		if(focus) {
			ProcessNotes(false);
		}
	}

	protected virtual void OnApplicationQuit() {
		ProcessNotes(true);
	}

	/// <summary>
	/// Schedules every enabled note, or cancels them all.
	/// </summary>
	protected virtual void ProcessNotes(bool schedule) {
		NotificationServices.CancelAllLocalNotifications();
		if(schedule) {
			foreach(LocalNote note in notes) {
				if(note.enabled) {
					LocalNotification notification = new LocalNotification();
					notification.fireDate = System.DateTime.Now.AddSeconds(note.DelayInSeconds);
					notification.alertBody = Localization.Localize(note.text);
					NotificationServices.ScheduleLocalNotification(notification);
				}
			}
		}
	}
}
