/*
 * Walks one node per step over a tree of Nodule objects, timing each step with Invoke("Step").
 * Continue runs the OnContinue hook, schedules the next Step and picks nNext. When rootward that
 * is the parent (panod); otherwise it is a random child, and the other children go to OnFork. Step
 * moves to nNext and counts it, or at a branch end either reverses or calls DeadEnd. Step and time
 * limits end the walk through RanOut and TimeOut, and subclasses override these virtual hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu ("Scripts/level/NodWalker")]
public class NodWalker : MonoBehaviour
{
	private int _takenSteps;
	
	public int takenSteps {
		get { return _takenSteps; }
	}
	
	private float _startTime;
	
	public bool rootward;
	
	public float stepTime = 1;
	
	public bool turnback = true;
	
	public bool unbreakable = true;
	
	/// <summary>
	/// A negative value, the default, means no step limit; lifeSpan works the same way for time.
	/// </summary>
	public int maxSteps = -1;

	public bool hasStepsLeft {
		get {
			if (maxSteps < 0)
				return true;
			return _takenSteps < maxSteps;
		}
	}

	public float lifetime {
		get { return Time.time - _startTime; }
	}

	public bool hasTimeLeft {
		get {
			if (lifeSpan < 0)
				return true;
			return lifetime < lifeSpan;
		}
	}

	public float lifeSpan = -1;

	public int maxForks;
	public int usedForks;

	public int forksLeft {
		get {
			// Negative maxForks reports 1, so forking never runs out.
			if (maxForks < 0)
				return 1;
			return maxForks - usedForks;
		}
	}

	private Nodule _nCurrent;

	public Nodule lastPanod;

	public Nodule nNext;

	public Nodule nCurrent {
		set {
			// Assigning null breaks the walk instead of clearing, so _nCurrent keeps its last
			// node; lastPanod stores the parent for StepBackIfNoCurrent.
			if (value) {
				_nCurrent = value;
				
				lastPanod = nCurrent.panod;
				
			} else {
				Break ();
			}
		}
		
		get { return _nCurrent; }
	}

	public virtual void Start ()
	{
		_startTime = Time.time;
		
		Continue (false);
	}

	public virtual void Update ()
	{
		if (!nCurrent && !unbreakable) {
			Break ();
		}
	}
	
	public virtual void OnDrawGizmos()
	{
		if (nCurrent) {
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireSphere (nCurrent.middle, 0.25f);
		}
	}
	
	public virtual void OnDestroy()
	{
		
	}

	public static NodWalker Make (Nodule nod)
	{
		GameObject go = new GameObject ("NodWalker");
		NodWalker nw = go.AddComponent <NodWalker> ();
		
		nw.nCurrent = nod;
		
		return nw;
	}

	public void Stop ()
	{
		CancelInvoke ("Step");
	}

	public void Resume (bool shortstep = false)
	{
		CancelInvoke ("Step");
		Continue (shortstep);
	}

	public virtual void OnFork (List<Nodule> others)
	{
	}

	public virtual void OnContinue ()
	{
	}

	public virtual void DeadEnd ()
	{
		if (!turnback)
			Break ();
	}

	public virtual void RanOut ()
	{
	}

	public virtual void TimeOut ()
	{
	}

	public virtual void Break ()
	{
		CancelInvoke ("Step");
	}

	void ForkTest (List<Nodule> others)
	{
		Nodule n = others [UnityEngine.Random.Range (0, others.Count)];
		
		NodWalker nw = Make (n);
		nw.maxForks = maxForks - 1;
		
		usedForks++;
	}

	void OnNodDestroy (Nodule nod)
	{
		if (nod == nCurrent) {
			// Falls back to the parent and steps at once instead of waiting.
			nCurrent = nNext = nCurrent.panod;
			Step ();
		}
	}

	void Step ()
	{
		// Cancels any pending Step so a direct call, as from OnNodDestroy, leaves only one
		// scheduled.
		CancelInvoke ("Step");
		
		if (!hasStepsLeft) {
			RanOut ();
			return;
		}
		
		if (!hasTimeLeft) {
			TimeOut ();
			return;
		}
		
		if (nNext) {
			nCurrent = nNext;
			
			_takenSteps++;
			
		} else {
			if (turnback) {
				// Reversing is not counted as a step, and the next Step follows after 0.001 s.
				rootward = !rootward;
				
				Continue (true);
				
				return;
			} else {
				DeadEnd ();
				return;
			}
		}
		
		Continue ();
	}

	void Continue (bool shortstep = false)
	{
		OnContinue ();
		if (shortstep) {
			// Step is scheduled before nNext is chosen; the Break paths below cancel it.
			Invoke ("Step", 0.001f);
		} else {
			Invoke ("Step", stepTime);
		}
		
		if (unbreakable) {
		
			StepBackIfNoCurrent ();
		
		}
		
		if (rootward) {
			//toward Tree[0] (panod)
			
			if (!nCurrent) {
				Break ();
				return;
			}
			
			if (!nCurrent.panod) {
				Break ();
				return;
			}
			
			nNext = nCurrent.panod;
			
		} else {
			//toward other branches (children)
			
			if (!nCurrent)
				nCurrent = nNext;
			
			if (!nCurrent) {
				Break ();
				return;
			}
			
			List<Nodule> nods = nCurrent.GetNoduleChildren ();
			
			if (nods.Count > 0) {
				nNext = nods [UnityEngine.Random.Range (0, nods.Count)];
				
				// With 3 children, one becomes nNext and OnFork receives the other 2.
				if (nods.Count > 1 && forksLeft > 0) {
					nods.Remove (nNext);
					
					OnFork (nods);
				}
			} else {
				nNext = null;
			}
		}
	}

	void StepBackIfNoCurrent ()
	{
		// Climbs back toward the root while the current nodule is gone.
		while (!nCurrent && lastPanod)
			nCurrent = lastPanod;
	}
}
