/*
 * Radial fruit selection dial. A SetDialFocus event carrying an FSocket opens it and locks the
 * player's camera direction and target. Each frame, Update turns the pointer's angle around the
 * screen centre into an option index when the pointer lies inside the ring. Releasing Select calls
 * SwapTo on the focused socket and closes the dial. Appear and Disappear reach the options,
 * cursor, backdrop and this object itself through BroadcastMessage.
 */
using UnityEngine;

public class DialMain : MonoBehaviour {
	
	public DialOption optionFab;
	public Material iconSet; //the sprites are popped onto these options.
	public Camera cam;
	public bool isUsed;
	public int optionCount= 8;
	
	private int _selection= -1;
	
	public DialOption[] options;
	
	public float transition;
	
	float cooldown= 0.5f;
	float lastClick= 0f;
	/// <summary>
	/// Uses real time so the 0.5 second lockout between opening and closing ignores timeScale.
	/// </summary>
	bool clickable {
		get { return lastClick + cooldown < Time.realtimeSinceStartup; }
	}
	
	LevelHUD levelHud;
	GameObject player;
	
	Vector3 viewportCenter {
		get { 
			return new Vector3(0.5f, 0.5f, 0f);
		}
	}
	
	Vector3 screenCenter {
		get {
			return cam.ViewportToScreenPoint(viewportCenter);
		}
	}
	
	/// <summary>
	/// Ring bounds are fractions of screen height: at scale 1 on a screen 1080 pixels high, the
	/// pointer selects between 216 and 756 pixels from the centre.
	/// </summary>
	public float selectMin {
		get {
			return 0.2f*transform.localScale.x;
		}
	}
	
	public float selectMax {
		get {
			return 0.7f*transform.localScale.x;
		}
	}
	
	#region "FOCUS FRUIT"
	public FSocket focus;
	#endregion
	
	private int _selectionFormer= 0;
	public int selection {
		get {
			return _selection;
		}
		set {
			_selection= value;
			// Only a real change is broadcast, so options animate once per move between slots.
			if( _selection != _selectionFormer ) {
				BroadcastMessage("OnSelectionChange");
			}
			_selectionFormer= _selection;
			
		}
	}
	
	public Vector3 screenMouse;
	
	void Start() {
		cam= GameObject.Find("GUICamera").camera;
		levelHud= GameObject.Find("LevelHUD").GetComponent<LevelHUD>();
		player= GameObject.Find("Player");
		
		optionCount= ProtoFruit.NUMBER_OF_TYPES - ProtoFruit.DONT_APPEAR_ON_DIAL;
		options= new DialOption[optionCount];
		for(int i= 0; i < optionCount; i++) {
			options[i]= DialOption.Make(this, i);
		}
		
		GMessenger.AddListener<GameObject>(GameEvent.RemoveDialFocus, OnRemoveFocus);
		GMessenger.AddListener<GameObject>(GameEvent.SetDialFocus, OnSetFocus);
	}
	
	void Update() {
		if( Overlord.ME.inputMode == InputMode.GamePad ) {
			// The gamepad moves a virtual pointer 5 pixels per unit of axis each frame; OnAppear
			// recentres it.
			screenMouse.x += Input.GetAxis("Gamepad Look X") * 5;
			screenMouse.y -= Input.GetAxis("Gamepad Look Y") * 5;
		} else {
			screenMouse= Input.mousePosition;
		}
		
		//selecting
		if( isUsed ) {

			float screenPxDif= Vector3.Distance(screenCenter, screenMouse);			
			float scDis= screenPxDif/Screen.height;
			
			if( scDis > selectMin && scDis < selectMax ) {
				// Worked for 8 options: straight up gives 180, +180 = 360, +22.5, wrapped to 22.5,
				// index 0; to the right gives -90, then 112.5, index 2. Indices run clockwise, and
				// each wedge spans half a slot either side of its option.
				float deg= Mathf.Atan2(screenCenter.x-screenMouse.x, screenCenter.y-screenMouse.y) * Mathf.Rad2Deg;
				deg+= 180; //origin at 0;
				deg+= (360f/optionCount)/2f; //offset. the first option is centered at 0, not starting at.
				deg= Mathf.Repeat(deg, 360); //clamp
				selection= (int)Mathf.Lerp(0, optionCount, Mathf.InverseLerp(0, 360, deg));
				Hint();
			} else {
				selection= -1;
			}
			
			if( clickable && Input.GetButtonUp("Select") ) {
				Action();
				// The dial closes after any release while clickable, whether or not an option was
				// taken.
				OnRemoveFocus(gameObject);
			}
		}
	}
	
	public void Appear() {
		isUsed= true;
		SetSelectableOptions();
		
		BeginTransition();
		BroadcastMessage("OnAppear");
	}
	
	public void Disappear() {
		isUsed= false;
		
		BeginTransition();
		BroadcastMessage("OnDisappear");
	}
	
	public void OnAppear() {
		levelHud.Disappear();
		
		screenMouse= new Vector2(Screen.width/2, Screen.height/2);
		
		Screen.lockCursor= false;
	}
	
	public void OnDisappear() {
		levelHud.Appear();
		
		Screen.lockCursor= true;
	}
	
	#region "GUI TOOLS"
	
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
	
	void TransitionUpdate(float value) {
		transition= value;
	}
	#endregion
	
	void SetSelectableOptions() {
		//selection handled in DialOption
	}


	void OnSetFocus(GameObject dispatcher) {
		// Focus requests are ignored while the dial is open or within the cooldown; setting
		// lastClick here keeps the release of the opening click from selecting at once.
		if (!isUsed && clickable) {
			var dispFsock= dispatcher.GetComponent<FSocket>();
			if( dispFsock ) {
				focus= dispFsock;
				player.GetComponent<PlayerCamControl>().lockDirection= true;
				player.GetComponent<PlayerTarget>().lockTarget= true;
				lastClick= Time.realtimeSinceStartup;
				Appear();
			}
		}
	}
	
	void OnRemoveFocus(GameObject dispatcher) {
		Release();
	}

	void Release() {
		// Restarts the cooldown so the dial cannot reopen within 0.5 seconds.
		lastClick= Time.realtimeSinceStartup;
		
		focus= null;
		player.GetComponent<PlayerCamControl>().lockDirection= false;
		player.GetComponent<PlayerTarget>().lockTarget= false;
		
		Disappear();
	}
	
	void Action() {
		if( selection == -1 )
			return;
		
		//check to see if the player has the fruit type.
		if( !options[selection].selectable ) {
			// Options the player cannot use reset the selection instead of swapping.
			selection= -1;
			return;
		}
		
		focus.SwapTo((FruitType)options[selection].index);
	}
	
	void Hint() {
		// Called every frame the pointer is in the ring, so the InfoBox hide timer keeps
		// restarting.
		GameGUI.ME.infobox.SetInfo(
			GameGUI.GetGameName((FruitType)selection),
			GameGUI.GetHintText((FruitType)selection),
			"Release LMB to select.", 999, 0.5f, 0.5f
		);
	}
}
