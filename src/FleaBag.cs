/*
 * Holds up to fleaMax EMoveBuzz fleas, and each flea points back to its bag through fleabag; Add
 * and Remove keep both sides in step. Enemy.Fall calls Fall, which empties the bag and disables
 * it, and from then on Add refuses fleas.
 */
using UnityEngine;
using System.Collections.Generic;
[AddComponentMenu("Scripts/level/enemy/FleaBag")]
public class FleaBag : MonoBehaviour
{
	public int fleaMax=5;
	List<EMoveBuzz> fleas = new List<EMoveBuzz>();
	
	
	public bool hasRoom
	{
		get{ return fleas.Count<fleaMax; }
	}
	
	public bool Add (EMoveBuzz flea){
		// A bag disabled by its carrier's fall takes no fleas.
		if(enabled && hasRoom)
		{
			// A flea belongs to one bag at a time, so it is taken out of its previous bag first.
			if(flea.fleabag) flea.fleabag.Remove(flea);
			fleas.Add(flea);
			flea.fleabag = this;
			return true;
		}
		return false;
	}
	
	public void Remove (EMoveBuzz flea){
		if(fleas.Remove(flea))
		{
			flea.fleabag = null;
		}
	}
	
	public void Fall()
	{
		ReleaseAll();
		enabled = false;
	}
	
	void Clear ()
	{
		while(fleas.Count>0)
		{
			Remove(fleas[0]);
		}
	}
	
	void ReleaseAll ()
	{
		while(fleas.Count>0)
		{
			Remove(fleas[0]);
		}
	}
}
