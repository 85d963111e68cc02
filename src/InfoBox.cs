/*
 * Draws a fading info panel of identifier, hint and description labels placed around two named GUI
 * anchors. SetInfo replaces the text when its priority is at least the current one and restarts a
 * hide timer. If the box is hidden, it fades in after a delay. Disappear fades it out and resets
 * the priority so any later call wins.
 */
using UnityEngine;

[AddComponentMenu("Scripts/gui/InfoBox")]
public class InfoBox : MonoBehaviour {
	
	public GUISkin skin;
	public DialMain dial;
	public bool isUsed;
	
	private int currentPriority;
	
	//used if this is registered as the call for a new info.
	private float delayTime= 0.5f;
	
	private GUIAnchor anchorLeft;
	private GUIAnchor anchorRight;
	
	public float transition;
	
	public string identifier= "id";
	public string descript= "DescriptionText";
	public string hint= "InterfaceHint";
	
	void Awake() {
		GUIManager.OnDrawGUI += DrawGUI;
	}

	// Use this for initialization
	void Start () {
		anchorLeft= GUIAnchor.GetAnchor("AnchorID");
		anchorRight= GUIAnchor.GetAnchor("AnchorDescript");
	}
	
	void DrawGUI() {
		useGUILayout= false;
		
		if( GameGUI.ME.renderEnabled ) {
			
			GUI.skin= skin;
			
			if( transition > 0 ) {
				
				//Calls for tons of displacement.
				anchorLeft.transform.localPosition= Vector3.Lerp(Vector3.left * 0.6f, Vector3.left * 0.75f, dial.transition);
				anchorRight.transform.localPosition= Vector3.Lerp(Vector3.right * 0.6f, Vector3.right * 0.75f, dial.transition);
				
				var transparence= new Color(1f, 1f, 1f, transition);

				Vector3 screenp= anchorLeft.screenpoint;
				// The identifier spans from the left screen edge to the left anchor, half a screen
				// tall, and is centred vertically on the anchor.
				Rect rectID= new Rect(0, 0, screenp.x, Screen.height/2);
				rectID.y= screenp.y-(rectID.height/2);
					
				GUI.color= transparence;
				GUI.Label(rectID, identifier, skin.GetStyle("InfoID"));
				
				//Hint Label
				GUI.color= new Color(1f, 1f, 1f, transition*transition);
				screenp= anchorRight.screenpoint;
				// The squared alpha set above makes the hint lag behind: at transition 0.5 it is
				// 0.25. The hint sits half a rect plus 10 pixels below the identifier, in the same
				// left column.
				rectID.y+= rectID.height/2 + 10;
				GUI.Label(rectID, hint, skin.GetStyle("InfoHint"));
				
				
				screenp= anchorRight.screenpoint;
				// The description spans from the right anchor to 40 pixels short of the screen's
				// right edge.
				rectID= new Rect(screenp.x, 0, Screen.width-screenp.x-40, Screen.height/2);
				rectID.y= screenp.y-(rectID.height/2);
				
				GUI.color= transparence;
				
				//Box for the Descript area.
				GUI.Label(rectID, descript, skin.GetStyle("InfoDescript"));
			} //end Alpha (transition)
		}
	}
	
	void OnDestroy() {
		GUIManager.OnDrawGUI -= DrawGUI;
	}

	public void SetInfo(string idText= "", string descriptText= "", string hintText= "", int priority= 999, float delay= 0.5f, float persist= 0.5f) {
		// currentPriority starts at 0 and Disappear sets it to -1, so after a hide any priority is
		// accepted.
		if( priority >= currentPriority ) {
			//tracker for what is the most important info.
			currentPriority= priority;
			
			identifier= idText;
			descript= descriptText;
			hint= hintText;
			
			delayTime= delay;
			
			CancelInvoke("Disappear");
			// Each accepted call pushes the hide back; with the default values the box hides 1
			// second after the last call.
			Invoke("Disappear", persist + delay);
			
			if( !isUsed ) {
				Appear();
			}
		}
	}
	
	void Appear () {
		isUsed= true;
		
		Invoke("BeginTransition", delayTime);
	}
	
	void Disappear() {
		isUsed= false;
		currentPriority= -1;
		
		BeginTransition();
	}
	
	void TransitionUpdate(float value) {
		transition= value;
	}
	
	void BeginTransition() {
		if( isUsed ) {
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", transition,
				"to", 1,
				"time", 0.5f,
				"onupdate", "TransitionUpdate",
				"easetype", iTween.EaseType.easeInOutSine,
				"ignoretimescale", true
				));
		}
		else {
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", transition,
				"to", 0,
				"time", 0.5f,
				"onupdate", "TransitionUpdate",
				"oncomplete", "HideCursor",
				"easetype", iTween.EaseType.easeInOutSine,
				"ignoretimescale", true
				));
		}
	}
}
