/*
 * Registers a speaker with ChatterManager so Chatter can choose it, and appends a random made-up
 * name to its object name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ChatterSpeaker : MonoBehaviour {
	
	//mmm, fantasy name-generator output. It's so pretty lookitgo.
	private static string[] NAME_PIECES= {"ab", "gu", "ob", "yix", "zu", "x", "kla","ti","tuk","li","vu","si","chu","tza", "lik", "puk", "krr", "r", "s","x","k","tot","baa", "rek", "sitz", "krum", "taf", "f","-"};
	public SpeakerType type;
	
	public string socName= "SocialName";
	void Start() {
		// Needs ChatterManager.ME assigned before this Start runs.
		ChatterManager.ME.speakers.Add(this);
		
		socName= GenerateName();
		name= name+ " " + socName;
	}
	
	void OnDestroy() {
		if( ChatterManager.ME )
			ChatterManager.ME.speakers.Remove(this);
	}

	string GenerateName() {
		string myname= string.Empty;
		// Random.Range with ints excludes the upper bound, so the minimum is 2 or 3; a single
		// piece such as "yix" can end the loop at once.
		var minLength= UnityEngine.Random.Range(2,4); //minimum name length, 2 or 3 characters.
		while( myname.Length < minLength ) {
			myname= myname+ NAME_PIECES[UnityEngine.Random.Range(0, NAME_PIECES.Length)];
		}
		return myname;
	}
}
