/*
 * Base for the menu screens: it hooks DrawGUI into GUIManager's draw event for its lifetime, fades
 * in on Start and fades out on TransitionTo. iTween drives transition between 0 and 1, and
 * TransitionUpdate mirrors it onto the black or white overlay; when the fade-out completes, the
 * stored scene is loaded.
 */
using UnityEngine;


[AddComponentMenu("Scripts/menuscreens/MenuScreenProto")]
public class MenuScreenProto : MonoBehaviour {
	public GUISkin skin;	
	
	[HideInInspector]
	public string nextLevelToLoad;
	public float transition = 0;
	public float transInTime = 1.5f;
	public float transOutTime = 1;
	
	public bool fadeFromBlack = false;
	
	public KeyCode quitAppKey = KeyCode.F4;
	public KeyCode mainKey = KeyCode.Escape;
	
	public virtual void Awake () {
		GUIManager.OnDrawGUI += DrawGUI;
	}
	
	public virtual void Start () {
		Time.timeScale = 1;
		
		if (fadeFromBlack) {
			ScreenOverlay.ME.black = 1;
		} else {
			ScreenOverlay.ME.white = 1;
			
		}
		ScreenOverlay.ME.FadeOutAll(3);
		
		SpriteParticle.ClearAll();
		
		Appear();
	}

	public virtual void Update () {
		if (Input.GetKeyUp(quitAppKey) && GameSession.ME.quitAppEnabled) {
			Application.Quit();
		}
		if (Input.GetKeyUp(mainKey) && (Application.loadedLevelName != "MainMenu"))
			TransitionTo("MainMenu");
	}
	
	public virtual void DrawGUI () {
		if (skin) { GUI.skin = skin; }
		
		GUI.color = new Color(1,1,1,transition);
	}
	
	public virtual void OnDestroy () {
		// Unsubscribing keeps the event from calling a destroyed screen after the scene changes.
		GUIManager.OnDrawGUI -= DrawGUI;
	}
	
	public void TransitionTo(string level) {
		// Leaving fades to white, whatever the entry used.
		fadeFromBlack = false;
		nextLevelToLoad = level;
		Disappear();
	}
	
	private void TransitionUpdate(float value) {
		transition = value;
		
		if (fadeFromBlack) {
			ScreenOverlay.ME.black = 1 - transition;
		} else {
			ScreenOverlay.ME.white = 1 - transition;
		}
	}
	
	private void TransInComplete() {
		fadeFromBlack = false;
	}
	
	private void TransOutComplete() {
		Application.LoadLevel(nextLevelToLoad);
	}
	
	private void Appear() {
		iTween.ValueTo(gameObject,iTween.Hash("from",0,"to",1,"time",transInTime,"onupdate","TransitionUpdate","oncomplete","TransInComplete","easetype",iTween.EaseType.easeInOutSine));
	}
	
	private void Disappear() {
		// Starts from the current transition value, so leaving mid fade-in has no jump.
		iTween.ValueTo(gameObject,iTween.Hash("from",transition,"to",0,"time",transOutTime,"onupdate","TransitionUpdate","oncomplete","TransOutComplete","easetype",iTween.EaseType.easeInOutSine));
	}
}
