using UnityEngine;

/// <summary>
/// A class extending LocalNotesMgr in order to update the local notes 
/// </summary>
public class RakooLocalNotesMgr : LocalNotesMgr {

	protected override void OnApplicationPause(bool pause) {
		// Let generic mgr do its job
		base.OnApplicationPause(pause);
	}

	protected override void OnApplicationFocus(bool focus) {
		// Let generic mgr do its job
		base.OnApplicationFocus(focus);
	}

	protected override void OnApplicationQuit() {
		// Let generic mgr do its job
		base.OnApplicationQuit();
	}

	/// <summary>
	/// Process the note to be scheduled(update) before calling the Generic Notes Method
	/// </summary>
	/// <param name="schedule">If set to <c>true</c> schedule.</param>
	protected override void ProcessNotes(bool schedule) {
		// Notes are refreshed from current state only when scheduling; with false the generic
		// manager runs on the notes as they stand.
		if(schedule) {
			// Pet local notes
			UpdatePetLocalNote("pet_turret", "pet_turret");
			// Each pet id is also its note id; an unknown pet or a missing note is skipped
			// silently.
			UpdatePetLocalNote("pet_protector", "pet_protector");
			UpdatePetLocalNote("pet_scream", "pet_scream");
			UpdatePetLocalNote("pet_heart", "pet_heart");

			// Lives local notes
			UpdateNextLifeLocalNote("next_life");
			UpdateMaxLifeLocalNote("max_life");
		}

		// Let generic mgr do its job
		base.ProcessNotes(schedule);
	}



	#region LOCAL NOTES UPDATE
	private void UpdatePetLocalNote(string petId, string localNoteId) {
		// Get the notification associated with the given pet
		LocalNote noteForPet = GetLocalNote(localNoteId);
		PetItem pet = ItemsMgr.GetItemById(petId) as PetItem;
		if(noteForPet != null && pet != null) {
			// Delay is the pet's remaining recharge time in seconds at the moment of scheduling.
			noteForPet.delay = pet.SecondsToRecharged;
			noteForPet.delayUnit = LocalNote.DelayUnit.Seconds;

			// Update "enable" flag depending on the pet's state
			noteForPet.enabled = pet.Available && pet.Quantity == 0;
		}

	}

	private void UpdateNextLifeLocalNote(string localNoteId) {
		LocalNote noteForLife = GetLocalNote(localNoteId);

		if(noteForLife != null) {
			// Cast truncates fractional seconds, so 59.9 seconds left schedules at 59.
			noteForLife.delay = (int) GlobalConfig.Instance.SecondsToNextLife;
			noteForLife.delayUnit = LocalNote.DelayUnit.Seconds;

			// Zero or less means no life is pending, so the note is turned off instead of firing
			// immediately.
			noteForLife.enabled = GlobalConfig.Instance.SecondsToNextLife > 0;

		}
	}

	private void UpdateMaxLifeLocalNote(string localNoteId) {
		LocalNote noteForLife = GetLocalNote(localNoteId);

		if(noteForLife != null) {
			noteForLife.delay = (int) GlobalConfig.Instance.SecondsToMaxLives;
			noteForLife.delayUnit = LocalNote.DelayUnit.Seconds;

			// Disabled when lives are already full, which gives zero seconds to the cap.
			noteForLife.enabled = GlobalConfig.Instance.SecondsToMaxLives > 0;
		}
	}
	#endregion
}
