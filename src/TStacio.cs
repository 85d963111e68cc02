/*
 * Runs one step of a tutorial as a singly linked chain of steps. Make creates a step under
 * Tutorial.ME and picks its prompt from the dismissal event. It links the step after the previous
 * one, or activates it at once as the head of a chain. Activate waits for appearOn, or appears at
 * once when that is Null. OnAppear filters fruit events by FSocket type, shows a LocalMessage on
 * the target, and then ends by a timer or by waiting for disappearOn. End tears the step down and
 * activates the next step, or broadcasts TutorialEnd.
 */
using UnityEngine;

public class TStacio : MonoBehaviour
{
	/// <summary>
	/// Steps move from Dormant (the default) to Awake, then Displaying, then Removing.
	/// </summary>
	public enum TStacioState { Dormant, Awake, Displaying, Removing };
	public float timeLimit;
	
	public LocalMessage display;
	public TStacio previous;
	public TStacio next;
	public Milestone milestone;
	
	public string message = "TutorialMessage";
	public TStacioState state;
	
	public GameEvent appearOn;
	public GameEvent disappearOn;
	public bool inheritTarget;
	public bool acceptAnyDispatcher;
	public FruitType fruitType;
	public bool acceptAnyFruitType;
	public GameObject target = null;
	public HintIcon icon = HintIcon.None;
	public string iconlabel = string.Empty;

	public static TStacio Make(TStacio previous, string msg, bool inherit = false, float timelimit = 0)
	{
		return Make(previous, msg, GameEvent.Null, GameEvent.TutorKeyDown, inherit, timelimit);
	}
	
	public static TStacio Make(TStacio previous, string msg, GameEvent appear, bool inherit = false, float timelimit = 0)
	{
		return Make(previous, msg, appear, GameEvent.TutorKeyDown, inherit, timelimit);
	}
	
	public static TStacio Make(TStacio previous, string msg, GameEvent appear, GameEvent disappear, bool inherit = false, float timelimit = 0)
	{
		// Uses at most 10 characters of the message. Min keeps short text valid, so "Hi" becomes
		// "T:Hi".
		var go = new GameObject ("T:" + msg.Substring (0, Mathf.Min (10, msg.Length)));
		go.transform.parent = Tutorial.ME.transform;
		var nextMess = go.AddComponent<TStacio> ();
		nextMess.message = msg;
		nextMess.timeLimit = timelimit;
		nextMess.appearOn = appear;
		nextMess.disappearOn = disappear;
		nextMess.inheritTarget = inherit;
		if (nextMess.disappearOn == GameEvent.TutorKeyDown) {
			nextMess.icon = HintIcon.RMB;
			nextMess.iconlabel = "CONTINUE";
		} else
		{
			nextMess.icon = HintIcon.Task;
			nextMess.iconlabel = "COMPLETE TASK";
		}

		// A linked step stays Dormant until End on the previous step activates it.
		if (previous) {
			previous.next = nextMess;
		}
		else {
			nextMess.Activate ();
			Debug.Log ("Tutorial branch started.");
		}

		return nextMess;
	}
	
	public void Activate()
	{
		state = TStacioState.Awake;
		
		if (milestone != null)
			milestone();
		if (appearOn == GameEvent.Null) {
		   	// A step that appears at once with no target is anchored to Overlord.ME.
		   	if (!target) target = Overlord.ME.gameObject;
			OnAppear (target);
		}
		else {
			GMessenger.AddListener<GameObject> (appearOn, OnAppear);
		}
	}

	void OnAppear(GameObject dispatcher)
	{
		target = dispatcher;
		if (appearOn == GameEvent.FruitSwapped ||
			appearOn == GameEvent.FruitActed ||
			appearOn == GameEvent.FruitConquered ||
			appearOn == GameEvent.FruitDestroyed) {
			// A fruit event from the wrong socket type is ignored. The listener stays registered,
			// so a later matching dispatch can still show the step.
			if (!acceptAnyFruitType) { 
				FSocket fsocketTemp = target.GetComponent<FSocket>();
				if (fsocketTemp == null) { 
					return;
				}
				if (fsocketTemp.swapType != fruitType) { 
					return;
				}
			}	
		}
		state = TStacioState.Displaying;
		
		if (appearOn != GameEvent.Null) {
			// Unsubscribing once the step is accepted means it appears only one time.
			GMessenger.RemoveListener<GameObject>(appearOn, OnAppear);
		}
		
		display = LocalMessage.Make (target.transform, message, icon, iconlabel);

		// A step with neither a dismissal event nor a limit gets 10 seconds.
		if (disappearOn == GameEvent.Null && timeLimit <= 0)
			timeLimit = 10;

		// A positive limit takes precedence, and no disappearOn listener is added.
		if (timeLimit > 0)
			Invoke ("End", timeLimit);
		else {
			GMessenger.AddListener<GameObject> (disappearOn, OnDisappear);
			if (disappearOn == GameEvent.TutorKeyDown)
				Tutorial.ME.waitingForTutorKey.Add (this);
		}
	}

	void OnDisappear(GameObject dispatcher)
	{
		if (acceptAnyDispatcher)
			target = dispatcher;

		// TutorKeyDown accepts any dispatcher. Other events must come from the target, unless
		// acceptAnyDispatcher first rebinds the target to the dispatcher.
		if (target == dispatcher || disappearOn == GameEvent.TutorKeyDown) {
			if (disappearOn == GameEvent.FruitSwapped ||
				disappearOn == GameEvent.FruitActed ||
				disappearOn == GameEvent.FruitConquered ||
				disappearOn == GameEvent.FruitDestroyed)
			{
				FSocket fsocket = dispatcher.GetComponent<FSocket>();
				if (fsocket) {
					if (fsocket.swapType == fruitType ||acceptAnyFruitType) {
						End();
					}
				}
			}
			else {
				End();
			}
		}
	}

	void End()
	{
		if (disappearOn != GameEvent.Null) {
			GMessenger.RemoveListener<GameObject>(disappearOn, OnDisappear);
		}
		
		if (Tutorial.ME.waitingForTutorKey.Contains (this))
			Tutorial.ME.waitingForTutorKey.Remove (this);

		state = TStacioState.Removing;
		// CancelInvoke stops any pending timed End, so End does not run twice.
		display.Kill ();
		CancelInvoke ();
		// Removes only this component after a second. The GameObject stays.
		Destroy (this, 1f);

		if (next) {
			// The inherited target also stops Activate from falling back to Overlord.
			if (next.inheritTarget)
				next.target = target;
			next.Activate();
		}
		else
			GMessenger.Broadcast (GameEvent.TutorialEnd, gameObject);
	}

}
