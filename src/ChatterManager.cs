using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/gui/chatter/ChatterManager")]
public class ChatterManager : MonoBehaviour {
	static public ChatterManager ME;
	public Texture2D speechtail;
	
	//In general, the game will wait a random number of seconds before beginning a new conversation.
	public int maxDesiredConversations= 1;
	private float waitMin= 15;
	private float waitMax= 30;
	
	public List<Chatter> activated= new List<Chatter>();
	public List<Chatter> initiators= new List<Chatter>();
	public List<ChatterSpeaker> speakers= new List<ChatterSpeaker>();
	
	void Start() {
		// Make registers with ME.initiators and parents under ME, so ME must be set before any
		// chatter is created.
		ME= this;
		
		//register chatters. you must place the INITIATOR first before all its responses.
		//members stored in sequential Lists.
		
		Chatter temp;
		
		//initiators|responses this is just a friendly tool for me to look at entries longwise and shortwise.
		temp= Chatter.Make("I'm gonna feed on your entrails.", true, SpeakerType.Any);
		temp= Chatter.Make("Nice tree you got here.", true, SpeakerType.Any);
		temp= Chatter.Make("This looks cozy.", true, SpeakerType.Any);
		temp= Chatter.Make("I could eat a melon right now.", true, SpeakerType.Any);
		temp= Chatter.Make("EVERYONE STOP! I dropped my keys.", true, SpeakerType.Any);
		temp= Chatter.Make("Single file, MAAARCH!", true, SpeakerType.Any);
		temp= Chatter.Make("Ain't I a cutie?", true, SpeakerType.Any);
		temp= Chatter.Make("Anybody see the bottom from here?", true, SpeakerType.Any);
		temp= Chatter.Make("Hey, I can see my house from up here!", true, SpeakerType.Any);
		temp= Chatter.Make("Are we there yet?", true, SpeakerType.Any);
		// Responses attach to whatever temp last held, so each initiator has to be made right
		// before its responses.
		temp.responses.Add(Chatter.MakeResponse("Nah."));
		temp.responses.Add(Chatter.MakeResponse("Nope."));
		temp.responses.Add(Chatter.MakeResponse("Not yet."));
		temp= Chatter.Make("One little piggy...", true, SpeakerType.Any);
		temp.responses.Add(Chatter.MakeResponse("Two little piggies..."));
		temp.responses.Add(Chatter.MakeResponse("Three little piggies..."));
		temp.responses.Add(Chatter.MakeResponse("Four little..."));
		
		BeginConversation();
	}
	
	//Starts a random conversation, then randomizes a desired time for the next one.
	void BeginConversation() {
		// Only starts a conversation while fewer than maxDesiredConversations chatters are
		// showing; either way the next attempt is rescheduled.
		if( activated.Count < maxDesiredConversations ) {
			// Throws if initiators is empty, which happens when every initiator is showing at
			// once.
			initiators[UnityEngine.Random.Range(0, initiators.Count)].Activate();
		}
		
		// Reschedules itself every 15 to 30 seconds for as long as the manager exists.
		Invoke("BeginConversation", UnityEngine.Random.Range(waitMin, waitMax));
	}

}
