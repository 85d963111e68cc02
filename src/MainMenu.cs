/*
 * Draws the title screen: logo, footer text and a left-hand menu whose buttons lead to level setup
 * or the credits, plus a quit button when the session allows it. Awake makes only the first main
 * menu load fade in from black.
 */
using UnityEngine;

[AddComponentMenu("Scripts/menuscreens/MainMenu")]

public class MainMenu : MenuScreenProto {

	public Texture2D logo;
	
	/// <summary>
	/// Static, so it survives scene loads; later returns to this menu fade from white.
	/// </summary>
	private static bool FIRST_LOAD = true;
	
	public override void Awake () {
		base.Awake();
		if (FIRST_LOAD) {
			FIRST_LOAD = false;
			fadeFromBlack = true;
		}
	}
	
	public override void DrawGUI () {
		base.DrawGUI();
		
		GUI.color = new Color(1,1,1,transition);
		GUILayout.BeginArea(new Rect(Screen.width/2 - 256,Screen.height*0.2f,512,512));
		GUILayout.Label(logo,skin.GetStyle("Logo"));
		GUILayout.EndArea();

		Rect footerRect = new Rect(0,Screen.height-50,Screen.width,100);
		GUILayout.BeginArea(footerRect);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("www.game-homepage.example");
		GUILayout.Label("ALEX MORGAN | MOME | 2012");
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
		
		Rect menuRect = new Rect();
		// At least 300 pixels wide, otherwise 30% of the screen; e.g. 1280 wide gives 384.
		menuRect.width = Mathf.Max(300,Screen.width*0.3f);
		menuRect.height = Screen.height*0.5f;
		menuRect.x = Screen.width*0f;
		menuRect.y = Screen.height*0.4f;
		
		GUI.Box(menuRect, string.Empty, skin.GetStyle("Backdrop"));
		
		GUILayout.BeginArea(menuRect);
		
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		
		if (GUILayout.Button("PLAY GAME",skin.GetStyle("Big"))) {
			TransitionTo("LevelSetup");
		}
		if (GUILayout.Button("About")) {
			TransitionTo("Credits");
		}
		if (GameSession.ME.quitAppEnabled && GUILayout.Button("Quit")) {
			Application.Quit();
		}
		
		
		GUILayout.FlexibleSpace();
		GUILayout.Space(40);
		GUILayout.EndVertical();
		
		GUILayout.EndArea();
		
		if (GameSession.ME.cheatsEnabled) {
			GUILayout.Label("cheatmode",GUI.skin.GetStyle("CheatLabel"));
		}
	}
}
