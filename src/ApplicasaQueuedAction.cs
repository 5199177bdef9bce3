/*
 * Holds one queued action for ApplicasaActionMgr: its id, the coroutine to run (which may be null)
 * and an optional callback invoked after it.
 */
using System.Collections;

public class ApplicasaQueuedAction
{
    public int ID { get; private set; }

    public IEnumerator Routine { get; private set; }

    public ApplicasaActionMgr.actionCallback Callback;

    public ApplicasaQueuedAction(int id, IEnumerator routine, ApplicasaActionMgr.actionCallback callback)
	{
        this.Routine = routine;
		this.ID = id;
        this.Callback = callback;
	}
}
