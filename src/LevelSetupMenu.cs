/*
 * Walks the player through three setup pages before a game: tutorial chapters, enemy strength with
 * round length, and tree shape, each choice written straight into GameSession.ME and its user
 * prefs. Next and Prev set a direction and fade pagetrans to 0; after the fade SwapPage changes
 * the index and fades the new page in, while DrawGUI slides the page sideways by pagetrans.
 * Picking a tree shape starts the level.
 */
using UnityEngine;

[AddComponentMenu("Scripts/menuscreens/LevelSetupMenu")]

public class LevelSetupMenu : MenuScreenProto {
	
	private int pageCount = 3;
	private int pageindex = 0;
	
	private float pagetrans = 0;
	/// <summary>
	/// On a forward move this is true while the old page leaves to the left; SwapPage flips it so
	/// the incoming page enters from the opposite side, and Prev mirrors this.
	/// </summary>
	private bool toNext;
	
	private float transtime = 0.25f;
	
	private int selectedLevel = 0;
	private int selectedRoundLength = 1;
	private GUIContent[] levelinfo;
	private GUIContent[] roundlengthinfo;
	private GUIContent[] shapeinfo;
	
	/// <summary>
	/// Tooltip opacity from 0 to 1, raised while a control is hovered and decayed otherwise; the
	/// last text is kept so it can fade out.
	/// </summary>
	private float tooltipHeat = 0;
	private string tooltipLast = string.Empty;
	
	public override void Start() {
		base.Start();
		
		selectedLevel = GameSession.ME.currentLevelIndex;
		// Preselects the middle difficulty; with 5 levels, 5/2 gives index 2.
		selectedLevel = GameSession.ME.ruleset.levelStats.Count/2;
		
		levelinfo = new GUIContent[GameSession.ME.ruleset.levelStats.Count];
		for (int i = 0; i < levelinfo.Length; i++) {
			StatLevel slCur = GameSession.ME.ruleset.levelStats[i];
			levelinfo[i] = new GUIContent(slCur.levelName,slCur.description);
		}
		
		roundlengthinfo = new GUIContent[4];
		roundlengthinfo[0] = new GUIContent("shorter", "Quick game, easier to win.");
		roundlengthinfo[1] = new GUIContent("normal", "Balanced game length.");
		roundlengthinfo[2] = new GUIContent("longer", "Longer game, all the more time to make fatal mistakes.");
		roundlengthinfo[3] = new GUIContent("marathon", "Endurance challenge.");
		
		shapeinfo = new GUIContent[3];
		shapeinfo[0] = new GUIContent("Spiral", "The Tree grows in curved shapes. Somewhat easier to defend.");
		shapeinfo[1] = new GUIContent("Bonsai", "Natural growth for balanced gameplay.");
		shapeinfo[2] = new GUIContent("Chaos", "Jumbled mess, designed to be hard to make out what's happening.");
		
		TransIn();
	}
	
	public override void DrawGUI () {
		base.DrawGUI();
		
		if (GUILayout.Button("< back to main menu", skin.GetStyle("BackToMain"))) {
			TransitionTo("MainMenu");
		}
		
		UserPrefs prefs = GameSession.ME.userprefs;
		
		// Replaces the base alpha with screen fade times page fade; the back button above was
		// drawn with the screen fade only.
		GUI.color = new Color(1,1,1,transition*pagetrans);
		
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		GUILayout.BeginVertical();
 
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		
		// The && short-circuits, so this arrow is not drawn at all on the first page; the right
		// arrow below likewise hides on the last page.
		if (pageindex > 0 && GUILayout.Button("❰",skin.GetStyle("PrevNext"))) {
			Prev();
		}
        
		GUILayout.FlexibleSpace();
		
		if (pageindex < pageCount-1 && GUILayout.Button("❱",skin.GetStyle("PrevNext"))) {
			Next();
		}

		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndArea();


		float xOffset = toNext ? -Screen.width : Screen.width;
		// At pagetrans 0 the page sits a full screen width away, left when toNext and right
		// otherwise, and slides to 0 as pagetrans reaches 1.
		GUITools.PositionBegin(Mathf.Lerp(xOffset,0,pagetrans),0);
		
		int margin = (int)skin.GetStyle("PrevNext").fixedWidth;
		
		// Leaves two arrow widths clear on each side; with a 64-pixel arrow on a 1280-wide screen
		// the area spans x 128 to 1152.
		GUILayout.BeginArea(new Rect(margin*2,0,Screen.width - margin*2*2, Screen.height));
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginVertical();
		
		switch (pageindex) {
			case 0:
				GUILayout.Box("SELECT TUTORIALS");
				
				GUILayout.Label("CHAPTERS");
				
				GUILayout.BeginHorizontal();
				GUIContent gcChapter = new GUIContent("I","CONTROLS: Learn how to get around in the game world, and where to look for help.");
				// Each toggle writes its chapter flag into the prefs on every pass, so tutorials
				// must hold at least seven entries.
				prefs.tutorials[0] = GUILayout.Toggle(prefs.tutorials[0], gcChapter);
				GUILayout.Label("❱",skin.GetStyle("TutArrow"));
				
				gcChapter = new GUIContent("II","FRUITS: Learn how to give orders to your army of Fruits.");
				prefs.tutorials[1] = GUILayout.Toggle(prefs.tutorials[1], gcChapter);
				GUILayout.Label("❱",skin.GetStyle("TutArrow"));
				
				gcChapter = new GUIContent("III","JUICE: Learn how to keep your Fruits productive.");
				prefs.tutorials[2] = GUILayout.Toggle(prefs.tutorials[2], gcChapter);
				GUILayout.Label("❱",skin.GetStyle("TutArrow"));
				
				gcChapter = new GUIContent("IV","VIGOR: Learn how to control the growth of your Tree.");
				prefs.tutorials[3] = GUILayout.Toggle(prefs.tutorials[3], gcChapter);
				GUILayout.Label("❱",skin.GetStyle("TutArrow"));
				
				gcChapter = new GUIContent("V","NECTAR: Learn how to achieve victory.");
				prefs.tutorials[4] = GUILayout.Toggle(prefs.tutorials[4], gcChapter);
				GUILayout.Label("❱",skin.GetStyle("TutArrow"));
				
				gcChapter = new GUIContent("VI","DEFENSE: Learn how to protect your Tree from harm.");
				prefs.tutorials[5] = GUILayout.Toggle(prefs.tutorials[5], gcChapter);
				GUILayout.Label("❱",skin.GetStyle("TutArrow"));
				
				gcChapter = new GUIContent("VII","INFECTION: Meet the Enemy.");
				prefs.tutorials[6] = GUILayout.Toggle(prefs.tutorials[6], gcChapter);
				
				GUILayout.EndHorizontal();
				
				ToolTipDraw();
				
				GUIContent gc = new GUIContent("It's my first game.","Step-by-step tutorial about everything you need to know.");
				if (GUILayout.Button(gc,skin.GetStyle("TutBtn"))) {
					prefs.SetAllTutorial(true);
					Next();
				}
				
				gc = new GUIContent("I already know how to play.","You know your way around the Tree, or don't mind getting lost.");
				if (GUILayout.Button(gc,skin.GetStyle("TutBtn"))) {
					prefs.SetAllTutorial(false);
					Next();
				}
				
				break;
			
			case 1:
				GUILayout.Box("SELECT DIFFICULTY");
				
				ToolTipDraw();
				
				GUILayout.BeginHorizontal();
				
				GUILayout.BeginVertical();
				GUILayout.Label("ENEMY STRENGTH");
				selectedLevel = GUILayout.SelectionGrid(selectedLevel,levelinfo,1);
				// The chosen row is written back on every pass, so the session follows the grid as
				// soon as it changes.
				GameSession.ME.currentLevelIndex = selectedLevel;
				GUILayout.EndVertical();
				
				GUILayout.BeginVertical();
				GUILayout.Label("ROUND LENGTH");
				selectedRoundLength = GUILayout.SelectionGrid(selectedRoundLength,roundlengthinfo,1);
				// Maps the grid index to a goal multiplier: shorter 0.5, normal 1, longer 1.5,
				// marathon 2, with any other index falling back to 1.
				switch (selectedRoundLength) {
					case 0: GameSession.ME.userprefs.goalMultiplier = 0.5f; break;
					case 1:
					default: GameSession.ME.userprefs.goalMultiplier = 1.0f; break;
					case 2: GameSession.ME.userprefs.goalMultiplier = 1.5f; break;
					case 3: GameSession.ME.userprefs.goalMultiplier = 2.0f; break;
				}
				GUILayout.EndVertical();
				
				GUILayout.EndHorizontal();
				
				break;
				
			case 2:
				GUILayout.Box("SELECT TREE SHAPE");
				
				ToolTipDraw();
				
				GUILayout.BeginHorizontal();
				for (int i = 0; i < shapeinfo.Length; i++) {
					if(GUILayout.Button(shapeinfo[i])) {
						// Button order matches shapeinfo, so index 1 and the default branch give
						// Bonsai.
						switch (i) {
							case 0: GameSession.ME.userprefs.treeshape = PatternType.Spiral; break;
							case 2: GameSession.ME.userprefs.treeshape = PatternType.Chaotic; break;
							case 1:
							default: GameSession.ME.userprefs.treeshape = PatternType.Bonsai; break;
						}
						StartGameLevel();
					}
				}
				GUILayout.EndHorizontal();
				break;
			
		}
		
		GUILayout.Space(60);
		
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
		GUITools.PositionEnd();
		
		// Runs after every control of this pass is laid out, so GUI.tooltip holds the hovered
		// control's tooltip; ToolTipDraw, earlier in the pass, shows the text stored by the
		// previous update.
		ToolTipUpdate();
	}
	
	private void ToolTipDraw() {
		Color userColor = GUI.color;
		GUI.color = new Color(1,1,1,tooltipHeat*transition*pagetrans);
		GUILayout.Label(tooltipLast, skin.GetStyle("ToolTip"));
		GUI.color = userColor;
	}
	
	private void ToolTipUpdate() {
		if (GUI.tooltip != string.Empty) {
			tooltipHeat += 0.01f;
			// Grows by about a tenth per call once started, e.g. 0 becomes 0.011, then 0.0231;
			// once the sum is not below 1 it is pinned at 1.
			tooltipHeat = tooltipHeat < 1 ? tooltipHeat*1.1f : 1;
			
			tooltipLast = GUI.tooltip;
		} else {
			// Decays by 5% per call and snaps to 0 once at or below 0.01.
			tooltipHeat = tooltipHeat > 0.01f ? tooltipHeat*0.95f : 0;
		}
	}
	
	private void StartGameLevel() {
		GameSession.ME.currentLevelIndex = selectedLevel;
		TransitionTo("GameLevel");
	}
	
	private void Prev() {
		toNext = false;
		BeginTransition();
	}
	
	private void Next() {
		toNext = true;
		BeginTransition();
	}
	
	private void PageTransUpdate(float value) {
		pagetrans = value;
	}
	
	private void BeginTransition() {
		TransOut();
		// TransOut has just set transtime, so the swap waits exactly for the fade-out to finish.
		Invoke("SwapPage",transtime);
	}
	
	private void SwapPage() {
		if (toNext) { pageindex++; }
		else { pageindex--; }
		
		// Keeps the index from going below 0.
		pageindex = Mathf.Clamp(pageindex,0,pageCount);
		
		toNext = !toNext;
		
		TransIn();
	}
	
	private void TransIn(float time = 1) {
		transtime = time;
		iTween.ValueTo(gameObject,iTween.Hash("from",0,"to",1,"time",transtime,"onupdate","PageTransUpdate","easetype",iTween.EaseType.easeInOutSine));
	}
	
	private void TransOut(float time = 1) {
		transtime = time;
		iTween.ValueTo(gameObject,iTween.Hash("from",pagetrans,"to",0,"time",transtime,"onupdate","PageTransUpdate","easetype",iTween.EaseType.easeInOutSine));
	}
}
