/*
 * Runs queued coroutines one at a time. The static Do methods add an action to a shared queue, and
 * QueueLoop, started in Start, runs each routine to completion and calls its callback before
 * taking the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ApplicasaActionMgr : MonoBehaviour
{
	private static int id = 0;
	private static Queue queue = new Queue();
	private ApplicasaQueuedAction currentAction;

    public delegate void actionCallback();
	
	public static int Do(IEnumerator routine)
	{
		return Do(routine, null);
	}

	public static int Do (IEnumerator routine, actionCallback callback) {
		// add routine to the queue.
		id++;
		Debug.Log("Queuing Action : " + id);
		queue.Enqueue(new ApplicasaQueuedAction(id, routine, callback));
		return id;
	}
	
	void Start()
	{
		StartCoroutine( QueueLoop() );
	}
	
	IEnumerator QueueLoop()
	{
		Debug.Log("Starting Queue loop");
		
		while(true)
		{
			while (queue.Count > 0)
			{
				currentAction = queue.Dequeue() as ApplicasaQueuedAction;
				Debug.Log("Starting Action " + currentAction.ID);
				if (currentAction.Routine != null) yield return StartCoroutine(currentAction.Routine);
				if (currentAction.Callback != null) currentAction.Callback();
				Debug.Log("Action " + currentAction.ID + " completed");
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
}
