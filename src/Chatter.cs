/*
 * Runs one line of speech-bubble dialogue. A Chatter picks a registered ChatterSpeaker from
 * ChatterManager, follows it on screen, and fades a sized bubble in and out through the GUI draw
 * event. Activate starts a line and schedules Deactivate after a time scaled by text length.
 * Deactivate returns initiators to the manager's pool and passes control to one random entry of
 * responses through ResponseActivate, which picks another speaker and schedules that response's
 * Activate. These methods keep the manager's activated and initiators lists in step with what is
 * showing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// a floating bubble one of my guys says when they're feeling talkative.
/// </summary>
public class Chatter : MonoBehaviour
{
	/// <summary>
	/// Reference point for SortByDistance, which as a Comparison delegate gets no extra argument;
	/// it is set only for the length of one Sort call.
	/// </summary>
	static ChatterSpeaker SORT_RELATIVE_TO;
	
	private ChatterSpeaker speaker; //one of the desired speakers to say otherwise;
	private SpeakerType speakerType; //used primarily to find a conversation partner.
	private float displayTime;
	private float respondTime;
	private bool initiator;
	private bool displayed;
	private Vector3 scpos;
	private float timeVariance= 0.2f;
	
	/// <summary>
	/// whom I respond to specifies my speaker type.
	/// </summary>
	public ResponseType responsetype; //used primarily to design (behold?) conversations.
	private ChatterSpeaker respondedTo; //since my activations are chained, I need to know from whom the chain originated...
	
	public List<Chatter> responses= new List<Chatter>();
	
	private Rect rect = new Rect(0,0,200,100); //bubblesize default.
	private Rect tailrect = new Rect(0,0,32,32);
	
	/// <summary>
	/// Registers for the GUI draw event; OnDestroy removes the handler so a destroyed component is
	/// no longer drawn.
	/// </summary>
	void Awake() {
		GUIManager.OnDrawGUI += DrawGUI;
	}
	
	private Vector3 velocity;
	private float transition;
	private bool transOut;
	private void Update() {
		if( speaker && displayed ) {
			// Trails the speaker with a 0.25 second smooth time while the bubble is shown, so it
			// lags slightly behind a moving speaker.
			transform.position= Vector3.SmoothDamp(transform.position, speaker.transform.position, ref velocity, 0.25f);
		}
	}
	
	private void DrawGUI() {
		useGUILayout= false;
		
		if( displayed ) {
			GUI.skin= GameGUI.ME.skin;
			// Red stays at 1 while green, blue and alpha follow transition, so at 0.5 the bubble
			// is tinted (1, 0.5, 0.5, 0.5) and turns plain white only when fully shown.
			GUI.color= new Color(1, transition, transition, transition);
			
			scpos= Camera.main.WorldToScreenPoint(transform.position);
			// WorldToScreenPoint counts y up from the bottom while GUI counts down from the top,
			// so y is flipped.
			scpos.y= Screen.height - scpos.y;
			GUITools.PositionBegin(scpos.x, scpos.y);
			
			GUIContent content= new GUIContent(text);
			GUIStyle bskin= GUI.skin.GetStyle("SpeechBubble");
			
			// Width grows with text length times the integer half font size: a 20 character line
			// at font size 14 gives 20*7 = 140, kept between twice the horizontal borders and 240.
			rect.width= Mathf.Clamp(
				text.Length * (bskin.fontSize/2),
				(bskin.border.left+bskin.border.right)*2,
				240
				);
			rect.height= Mathf.Max( (bskin.border.top + bskin.border.bottom), bskin.CalcHeight(content, rect.width));
			
			// The bubble is centred on the anchor and lifted above it by its height plus half the
			// tail, so the tail below overlaps the bubble's bottom border.
			rect.x= -rect.width/2;
			rect.y= -rect.height - tailrect.height/2;
			
			tailrect.x= rect.xMin + rect.width/2 - tailrect.width/2;
			tailrect.y= rect.yMax - bskin.border.bottom;
				
			GUI.Label(rect, text, bskin);
			GUI.DrawTexture(tailrect, ChatterManager.ME.speechtail, ScaleMode.ScaleToFit);
			
			GUITools.PositionEnd();
		}
	}
	
	void OnDestroy() {
		GUIManager.OnDrawGUI -= DrawGUI;
	}
	
	static public Chatter MakeResponse(string text, ResponseType response= ResponseType.Any) {
		return Make(text, false, SpeakerType.Any, response); 
	}
	
	static public Chatter Make(string text, bool init, SpeakerType speakertype, ResponseType response= ResponseType.Any) {
		// The object name uses at most the first 10 characters, so short text does not overrun
		// Substring.
		GameObject go= new GameObject("C: "+text.Substring(0, Mathf.Min(text.Length, 10)));
		go.transform.parent= ChatterManager.ME.transform;
		
		Chatter chatter= go.AddComponent<Chatter>();
		chatter.text= text;
		chatter.speakerType= speakertype;
		chatter.responsetype= response;
		chatter.initiator= init;
		if( init ) {
			// Initiators join the manager pool that BeginConversation draws from.
			ChatterManager.ME.initiators.Add(chatter);
		}
		
		return chatter;
	}
	
	private string text= "Chatter"; //the text I speak.
	
	/// <summary>
	/// speaker says the above text, so long as they're desirable and available.
	/// </summary>
	public void Activate() {
		if( !speaker ) {
			// A fresh line has no partner to avoid, so null is passed; a response already has
			// speaker set by ResponseActivate and skips this.
			speaker= FindSpeaker(speaker);
		}
		
		if( !speaker )
			return;
		
		transform.position= speaker.transform.position;
		ChatterManager.ME.activated.Add(this);
		
		// Taking the line out of the pool keeps BeginConversation from picking it while it shows;
		// Deactivate puts it back.
		if( ChatterManager.ME.initiators.Contains(this) ) {
			ChatterManager.ME.initiators.Remove(this);
		}
		
		BeginTransition(true);
		
		// Example: "Nope." (5 characters) gives 1.0 to 1.2 seconds, before the further ±20%
		// variance on the Deactivate call.
		displayTime= (text.Length * 0.2f) * UnityEngine.Random.Range(1.0f, 1.2f);
		respondTime= UnityEngine.Random.Range(1.0f, 2.0f);
		
		// Clearing pending calls first keeps a re-activated line from carrying a stale Deactivate
		// or Activate timer.
		CancelInvoke("Activate");
		CancelInvoke("Deactivate");
		Invoke("Deactivate", displayTime*UnityEngine.Random.Range(1f-timeVariance, 1f+timeVariance));
	}
	
	void Deactivate() {
		ChatterManager.ME.activated.Remove(this);
		if( initiator ) {
			ChatterManager.ME.initiators.Add(this);
		}	
		BeginTransition(false);
		
		if( responses.Count > 0 ) {
			// The current speaker is passed so FindSpeaker excludes it and someone else answers;
			// this must run before speaker is cleared below.
			responses[UnityEngine.Random.Range(0, responses.Count)].ResponseActivate(speaker); 
		}
		
		speaker= null;
		respondedTo= null;
	}

	void ResponseActivate(ChatterSpeaker toWhom) {
		respondedTo= toWhom;
		
		switch(responsetype) {
			case ResponseType.Self:
				break;
			
			case ResponseType.Previous:
				break;
			
			default:
				break;
		}
		
		speaker= FindSpeaker(toWhom);
		
		if(!this.speaker)
			return;
		
		CancelInvoke("Activate");
		CancelInvoke("Deactivate");
		// The response waits respondTime (1 to 2 seconds) times 0.8 to 1.2, then Activate reuses
		// the speaker chosen here.
		Invoke("Activate", respondTime*UnityEngine.Random.Range(1f-timeVariance, 1f+timeVariance));
	}
		
	//find me a fitting speaker...
	ChatterSpeaker FindSpeaker(ChatterSpeaker relativeTo) {
		// Works on a copy so the filtering below leaves the manager's list untouched.
		List<ChatterSpeaker> fitting= new List<ChatterSpeaker>(ChatterManager.ME.speakers);
		if( fitting.Count == 0 )
			return null; //significant problem. shouldn't be possible.
			
		// Destroyed speakers compare equal to null under Unity's overloaded operator and are
		// dropped here.
		fitting= fitting.FindAll(
			delegate(ChatterSpeaker guy) {
				return guy != null;
			}
		);
		
		//dismiss the speaker we are responding to.
		if( fitting.Contains(relativeTo) ) {
			fitting.Remove(relativeTo);
		}
		
		//narrow down by speakertype
		if( this.speakerType != SpeakerType.Any ) {
			fitting= fitting.FindAll(
				delegate(ChatterSpeaker guy) {
					return guy.type == this.speakerType;
				}
			);
		}
		
		//with many candidates, keep only those nearest the one we respond to.
		if( relativeTo && fitting.Count >= 15 && relativeTo )
		{
			SORT_RELATIVE_TO= relativeTo;
			fitting.Sort(this.SortByDistance );
			SORT_RELATIVE_TO= null;
			// Reached only with 15 or more candidates, so Count-3 is at least 12 and trimlow is
			// 10; with 20 candidates RemoveRange(10, 9) leaves the ten nearest plus the farthest
			// one.
			int trimlow= Mathf.Clamp(10, 0, fitting.Count -3);
			fitting.RemoveRange( trimlow, fitting.Count-trimlow-1);
		}
		
		if( fitting.Count == 0 )
			return null;
		
		return fitting[UnityEngine.Random.Range(0,fitting.Count)];
	}
	
	/// <summary>
	/// Orders by ascending distance from SORT_RELATIVE_TO; equal distances return 0.
	/// </summary>
	int SortByDistance(ChatterSpeaker tA, ChatterSpeaker tB) {
		var disA= Vector3.Distance( SORT_RELATIVE_TO.transform.position, tA.transform.position);
		var disB= Vector3.Distance( SORT_RELATIVE_TO.transform.position, tB.transform.position);
		
		if( disA < disB )
			return -1;
		if( disA > disB )
			return 1;
		return 0;
	}
	
	void BeginTransition(bool appear) {
		float dest= appear?1:0;
		transOut= !appear;
		// displayed is set in both directions so a fade-out is still drawn; TransitionComplete
		// clears it only after a fade-out.
		displayed= true;
		// Tweens from the current transition over one second, so a reversal mid-fade continues
		// from where it is.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", this.transition, 
			"to", dest,
			"time", 1f,
			"onupdate", "TransitionUpdate",
			"easetype", iTween.EaseType.easeInOutSine,
			"oncomplete", "TransitionComplete"
		));
	}
	
	void TransitionUpdate(float value) {
		transition= value;
	}
	
	void TransitionComplete() {
		if( transOut ) {
			displayed= false;
		}
	}
}
