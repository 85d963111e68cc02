/*
 * Finds enemies within range of this object. Every query rebuilds the list from Overlord.enemyAll,
 * keeps enemies closer than range that have not fallen, and sorts them nearest first. The getters
 * pick from that list and remember the pick in lastTarget.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/level/tree/fruit/TargetFinder")]
public class TargetFinder : MonoBehaviour {
	
	public Enemy lastTarget;
	
	public List<Enemy> targets = new List<Enemy>();

	public float range = 1.0f;
	

	public Enemy GetRndTarget () {
		UpdateTargets();
		if (targets.Count < 1)
			return null;
		
		lastTarget = targets[Random.Range(0, targets.Count)];
		return lastTarget;
	}
	
	public Enemy GetNearestTarget () {
		UpdateTargets();
		if (targets.Count < 1)
			return null;
		
		// Index 0 is the nearest enemy because of the ascending sort.
		lastTarget = targets[0];
		return lastTarget;
	}
	
	public Enemy GetLastTarget(){
		UpdateTargets();
		// Keeps the previous target while it is still in the fresh list.
		if (lastTarget && targets.Contains(lastTarget))
			return lastTarget;
		else
			return GetRndTarget();
	}
	
	public List<Enemy> GetAllTargets() {
		UpdateTargets();
		return targets;
	}
	
	void UpdateTargets () {
		
		// Working on a copy means filtering leaves Overlord's list unchanged.
		targets = new List<Enemy>(Overlord.ME.enemyAll);
		
		targets = targets.FindAll( delegate (Enemy enemy){
			return Vector3.Distance( transform.position, enemy.transform.position ) < range;
		});
		
		
		targets = targets.FindAll( delegate (Enemy enemy){
			return ! enemy.fallen;
		});
		
		targets.Sort(SortOnDistance);
		// Drops destroyed enemies, which Unity treats as equal to null.
		Cleanup ();
	}
	
	int SortOnDistance (Enemy tA, Enemy tB) {
		
		float distA = Vector3.Distance(transform.position, tA.transform.position);
		float distB = Vector3.Distance(transform.position, tB.transform.position);
		
		if( distA > distB)
			return 1;
		if (distA < distB)
			     return -1; // ascending, nearest first
		else
			return 0; // equal
	}
	
	
	void Cleanup () {
		targets = targets.FindAll (delegate (Enemy enemy){
				return enemy != null;
		});
	}
}
