/*
 * Shows credit pages one at a time in a centred backdrop, in a loop, with a button back to the
 * main menu. Timed Invoke calls chain FadeIn, Next, FadeOut and SwapPage, while an iTween value
 * tween writes page visibility into pagetrans through PageTransUpdate. DrawGUI only reads
 * pagetrans, transin and pageindex to tint and offset the current page.
 */
using UnityEngine;

[AddComponentMenu("Scripts/menuscreens/Credits")]

public class Credits : MenuScreenProto {
	
	public Texture2D MOMElogo;
	public Texture2D DROPSlogo;
	
	/// <summary>
	/// Must equal the number of switch cases in DrawGUI and the length of pageDelayPlus, since
	/// SwapPage wraps the index by this count and FadeIn indexes that array with it.
	/// </summary>
	private int pageCount = 9;
	private int pageindex = 0;
	private float pageDelay = 4;
	/// <summary>
	/// Extra seconds added to pageDelay per page index; the first page stays 4+3 = 7 seconds from
	/// the start of its fade-in, the last 4+10 = 14.
	/// </summary>
	private float[] pageDelayPlus = { 3, 0, 0, 0, 0, 0, 0, 0, 10 };
	
	private float pagetrans = 0;
	private float transtime = 1;
	private bool transin;
	
	public override void Start() {
		base.Start();
		// The opening page fades in over 3 seconds instead of 1, and this call also schedules the
		// first Next.
		FadeIn(3);
	}
	
	

	public override void DrawGUI () {
		base.DrawGUI();
		
		GUI.depth = 2;
		if (GUILayout.Button("< back to main menu")) {
			TransitionTo("MainMenu");
		}
		
		Rect creditRect = new Rect();
		creditRect.width = Screen.width * 0.75f;
		creditRect.height = Screen.height * 0.75f;
		// Centres a box of 75% of the screen; on a 1024x768 screen it is 768x576 at (128, 96).
		creditRect.x = Screen.width/2 - creditRect.width/2;
		creditRect.y = Screen.height/2 - creditRect.height/2;
		
		GUI.Box(creditRect, string.Empty, skin.GetStyle("Backdrop"));
		
		GUILayout.BeginArea(creditRect);
		GUILayout.BeginVertical();
		
		GUILayout.FlexibleSpace();
		
		// The offset goes from 10 to 0 as the page appears and from 0 to -10 as it disappears,
		// e.g. pagetrans 0.5 gives +5 coming in and -5 going out.
		float slidetrans = (1-pagetrans) * 10;
		slidetrans = transin ? slidetrans : -slidetrans;
		
		GUITools.PositionBegin(slidetrans,0);
		
		Color userColor = GUI.color;
		// Multiplying by transition makes the page also fade with the whole screen when leaving;
		// the previous colour is put back after the switch so later controls are not tinted.
		GUI.color = new Color(1,1,1,pagetrans*transition);
		
		switch (pageindex) {
			case 0:
				GUILayout.Box("CREATED BY");
				GUILayout.Label("Alex Morgan",skin.GetStyle("Big"));
				GUILayout.Space(20);
				GUILayout.Label("as a graduation project at \n MOHOLY NAGY UNIVERSITY OF ART AND DESIGN");
				GUILayout.Space(20);
				GUILayout.Label(new GUIContent(MOMElogo),skin.GetStyle("Logo"));
				GUILayout.Space(20);
				GUILayout.Box("CONSULTANT");
				GUILayout.Label("Chris Palmer",skin.GetStyle("Big"));
				break;
				
			case 1:
				GUILayout.Box("TESTING AND\nADDITIONAL IDEAS");
				GUILayout.Label("Dana Ellis");
				GUILayout.Label("Chris Palmer");
				GUILayout.Label("Evan Brooks");
				GUILayout.Label("Frank Hollis");
				break;
			
			case 2:
				GUILayout.Box("SUPPORT");
				GUILayout.Space(20);
				GUILayout.Label(new GUIContent(DROPSlogo),skin.GetStyle("Logo"));
				GUILayout.Space(20);
				GUILayout.Label("Grace Turner");
				GUILayout.Label("Henry Walsh");
				break;
				
			case 3:
				GUILayout.Box("MUSIC");
				GUILayout.Space(20);
				GUILayout.Label("Buddha Machine",skin.GetStyle("Big"));
				GUILayout.Space(10);
				GUILayout.Label("by");
				GUILayout.Space(10);
				GUILayout.Label("Zhang Jian");
				GUILayout.Label("Christiaan Virant");
				GUILayout.Space(20);
				GUILayout.Label("www.fm3buddhamachine.com");
				break;
			
			case 4:
				GUILayout.Box("MUSIC");
				GUILayout.Space(20);
				GUILayout.Label("Piano Recordings",skin.GetStyle("Big"));
				GUILayout.Space(10);
				GUILayout.Label("by");
				GUILayout.Space(10);
				GUILayout.Label("Ivy Reed");
				GUILayout.Space(20);
				GUILayout.Label("www.piano-recordings.example");
				break;
				
			case 5:
				GUILayout.Box("SPECIAL THANKS TO");
				GUILayout.Space(20);
				GUILayout.Label("My family");
				GUILayout.Space(20);
				GUILayout.Label("Jack Dalton");
				GUILayout.Label("Kate Mercer");
				GUILayout.Label("Liam Foster");
				GUILayout.Label("ELTE BTK");
				GUILayout.Label("Mia Connor");
				GUILayout.Label("Noah Grant");
				GUILayout.Label("Olivia Shaw");
				GUILayout.Space(20);
				GUILayout.Label("and everyone \nwho lent me an ear");
				break;
				
			case 6:
				GUILayout.Box("IN MEMORIAM");
				GUILayout.Label("Kamo no Chomei \n (1153–1216)",skin.GetStyle("Big"));
				GUILayout.Space(20);
				GUILayout.Label("author of Hojoiki 'Visions of a Torn World' 1212");
				GUILayout.Space(20);
				GUILayout.Label("on the 800th anniversary of the book");
				break;
				
			case 7:
				GUILayout.Box("THANK YOU \n for being curious.",skin.GetStyle("Big"));
				GUILayout.Space(20);
				GUILayout.Label("I wish you as much fun playing \n as I had making this game.");
				break;
				
			case 8:
				GUILayout.Box("FIND OUT MORE AT");
				GUILayout.Label("www.game-homepage.example",skin.GetStyle("Big"));
				GUILayout.Space(40);
				GUILayout.Box("HOJOKI | bonsai defense");
				GUILayout.Space(20);
				GUILayout.Label("2012");
				break;
				
		}
		
		GUI.color = userColor;
		GUITools.PositionEnd();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.Space(40);
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	private void Next() {
		FadeOut(1);
		// SwapPage waits for the fade-out time FadeOut just stored, so the index changes only once
		// the old page is invisible.
		Invoke("SwapPage",transtime);
	}
	
	private void PageTransUpdate(float value) {
		pagetrans = value;
	}
	
	private void SwapPage() {
		pageindex++;
		pageindex %= pageCount;
		FadeIn(1);
	}
	
	private void FadeIn(float time = 1) {
		transin = true;
		transtime = time;
		iTween.ValueTo(gameObject,iTween.Hash("from",0,"to",1,"time",transtime,"onupdate","PageTransUpdate","easetype",iTween.EaseType.easeInOutSine));
		// The delay counts from the start of the fade-in, so the fade time is part of the page's
		// display time.
		Invoke("Next",pageDelay+pageDelayPlus[pageindex]);
	}
	
	private void FadeOut(float time = 1) {
		transin = false;
		transtime = time;
		iTween.ValueTo(gameObject,iTween.Hash("from",pagetrans,"to",0,"time",transtime,"onupdate","PageTransUpdate","easetype",iTween.EaseType.easeInOutSine));
	}
}
