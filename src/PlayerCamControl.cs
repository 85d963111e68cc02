/*
 * Drives the player camera rig. Each frame it turns the rig's forward from mouse or gamepad input,
 * blends it toward the current gravity direction and wobbles the main camera around the rig. It
 * also handles a hold-to-zoom that slows game time and widens the backdrop view. LookAt runs a
 * scripted turn and holds off input until resumeInput fires. The TFX, scenery and backdrop cameras
 * are found by name in Start and kept in step each frame.
 */
using UnityEngine;
[AddComponentMenu("Scripts/level/player/PlayerCamControl")]

public class PlayerCamControl : MonoBehaviour {
	Vector3 upwardCurrent = Vector3.up;
	
	public bool userInput = true;
	
	public bool lockDirection = false;
	public bool lookAtInProgress = false;
	
	public Vector3 forward = Vector3.forward;
	
	Camera cam;
	/// <summary>
	/// Points from the camera's wobbled local offset to the spot focusDistance units ahead of the
	/// rig, so the camera keeps aiming at the same focus while it drifts.
	/// </summary>
	public Vector3 lookvector {
		get {
			return forward.normalized * focusDistance - cam.transform.localPosition;
		}
	}
	
	float focusDistance = 5;

	float wobbleScale = 1;
	float wobbleTime = 10;
	
	Camera tfxcam;
	Camera scecam;
	Camera bdrcam;
	float wDelCounter = 0;
	Vector3 wobbleTarget;
	
	public Vector3 upward = Vector3.up;
	float feetRate = 0.05f;
	float minNeckAngle = 10;
	
	float sensBase = 40;
	float sensScreenSize = 1;
	float sensZoom {
		get {
			return cam.fieldOfView / fovOriginal;
		}
	}
	float sensOption = 1;
	float sensInfluence = 1;
	float sensitivity {
		// With every factor but the base at 1, one axis unit turns the view 40 degrees per second.
		get { return sensBase * sensScreenSize * sensOption * sensInfluence ; }
	}
	
	public float dolly = 0;
	
	Quaternion qDolly;
	
	Vector3 camVel;
	
	public bool zoom= false;
	float lastToggleZoom = 0;

	public string zoomButton = "Slow/Advance";

	float fovOriginal;
	public float zoomAmount {
		get {
			// Gives 0 at the original field of view and 1 at fovZoom; with an original 60, a field
			// of view of 45 gives 0.5.
			return Mathf.InverseLerp(fovOriginal, fovZoom, cam.fieldOfView);
		}
	}
	
	float fovZoom = 30;
	float fovVelocity;
	
	float zoomReleaseDelay = 0.3f;
	float zoomDelayCounter = 0;

	float zoomInTime = 0.3f;
	float zoomOutTime = 0.15f;

	void Start () {
		
		cam = Camera.main;
		tfxcam = GameObject.Find("TFX Camera").camera;
		scecam = GameObject.Find("Scenery Camera").camera;
		bdrcam = GameObject.Find("Backdrop Camera").camera;
		fovOriginal = cam.fov;
	}
	
	void Update (){
		
		// lock invidually
		if (!lookAtInProgress)
			userInput = !Overlord.ME.isPaused;
		
		Look();
		Wobble ();
		Zoom();		
	}
	
	void LateUpdate () {
		var pos =Overlord.ME.transform.position;
		
		// This runs in LateUpdate so the scenery and backdrop cameras follow Overlord after this
		// frame's movement.
		bdrcam.transform.position = pos;
		
		scecam.transform.position = pos;
		
	}
	
	void OnDrawGizmos () {
		Debug.DrawLine(transform.position, transform.position + forward);
		Gizmos.DrawWireSphere(transform.position + forward, 0.1f);
		
		if (cam)
			Debug.DrawLine(cam.transform.position, cam.transform.position + lookvector, Color.yellow);
	}
	
	public void LookAt(Vector3 looktarget, float time = 1, float resumeInputDelay = 1) {
		
		userInput = false;
		lookAtInProgress = true;
		iTween.LookTo(gameObject, iTween.Hash(
			"looktarget", looktarget,
			"time", time,
			"easetype", iTween.EaseType.easeOutCirc,
			"onupdate", "LookAtUpdate"
		));
		
		// Input comes back resumeInputDelay seconds after the turn ends.
		Invoke ("resumeInput", time + resumeInputDelay);
	}

	public void ToggleZoom () {
		// Real time is used so the 0.1 s debounce still works while time is slowed or paused.
		if (lastToggleZoom + 0.1f < Time.realtimeSinceStartup) { 
		zoom = !zoom;
		lastToggleZoom = Time.realtimeSinceStartup;
		}
	}
	
	void LookAtUpdate () {
		// The tween calls this each step, so Look writes the tweened direction back to the rig and
		// not the old forward.
		forward = transform.TransformDirection(Vector3.forward);
	}
	
	void Wobble () {
		// The wobble shrinks with zoom and player speed, down to a floor of 0.05: unzoomed at
		// speed 5 gives 0.5, and speed 10 or more gives 0.05.
		float scale = wobbleScale * Mathf.Max(0.05f, 1 - zoomAmount - GetComponent<PlayerMove>().velocity.magnitude / 10);
		wDelCounter += Time.deltaTime;
		// A new random target on the unit sphere comes every 5 s, and SmoothDamp with a 10 s time
		// drifts the camera slowly toward it.
		if (wDelCounter > wobbleTime / 2) {
			wDelCounter = 0;
			
			wobbleTarget = UnityEngine.Random.onUnitSphere;
		}
		
		cam.transform.localPosition = Vector3.SmoothDamp(cam.transform.localPosition, wobbleTarget * scale, ref camVel, wobbleTime);
		cam.transform.rotation= Quaternion.LookRotation(lookvector, qDolly * upwardCurrent);
	}
	
	void Look() {
		// During fast-forward the scaled delta would speed up turning, so real time is used in its
		// place.
		var delTime = ( Time.timeScale > 1 ) ? Overlord.ME.deltaRealTime : Time.deltaTime;
		 
		if (userInput && !lockDirection) {

			var look = Vector2.zero;
			
			switch (Overlord.ME.inputMode) {
				
				case InputMode.KeyBoardMouse: 
					look.x = Input.GetAxis("Mouse X") * sensitivity * delTime;
					look.y = Input.GetAxis("Mouse Y") * sensitivity * delTime;
				break;
				


				case InputMode.GamePad:
					look.x = Input.GetAxis("Gamepad Look X") * sensitivity * delTime;
					look.y = Input.GetAxis("Gamepad Look Y") * sensitivity * delTime;
				Debug.Log (look);
				break;
				
			}
			
			Vector3 vVert = transform.TransformDirection(Vector3.up) ;
			Vector3 hVert = transform.TransformDirection(Vector3.left);
			
			// Yaw turns about the rig's up and pitch about its left.
			Quaternion qL = Quaternion.AngleAxis(look.x, vVert);
			Quaternion qR = Quaternion.AngleAxis(look.y, hVert);
			
			forward = qL * forward;
			forward = qR * forward;
			
			var vAngle = Vector3.Angle(forward, upward) ;
			// The pitch is undone when forward comes within 10 degrees of either end of upward,
			// and the yaw is kept.
			if (vAngle < minNeckAngle || vAngle > 180 - minNeckAngle)
				forward = Quaternion.Inverse(qR) * forward;
		}

			Vector3 previousUpward = upwardCurrent;
			Vector3 rotational = Vector3.zero;
			
			
			// Moves 5% of the remaining way toward the target up each frame.
			upwardCurrent = Vector3.Slerp(upwardCurrent, upward, feetRate);
			// This frame's change of the smoothed upward is added to forward, so the view follows
			// the change in gravity direction once.
			rotational = upwardCurrent - previousUpward;
			forward += rotational;
			
			qDolly = Quaternion.AngleAxis(dolly, forward);
		
			if (forward != Vector3.zero)
				transform.rotation =
				Quaternion.LookRotation(forward, qDolly * upwardCurrent);
			
	}
	
	void Zoom () {

		
		// While zoom is held, the field of view waits 0.3 s before easing to 30; letting go resets
		// that wait and eases back in half the time.
		if (zoom && userInput) {
			zoomDelayCounter -= Time.deltaTime;
			if (zoomDelayCounter < 0)
				cam.fieldOfView = Mathf.SmoothDamp(cam.fieldOfView,
					fovZoom,
					ref fovVelocity,
					zoomInTime
				);
		} 
		else {
			zoomDelayCounter = zoomReleaseDelay;
			cam.fieldOfView = Mathf.SmoothDamp(cam.fieldOfView,
				fovOriginal,
				ref fovVelocity,
				zoomOutTime
			);
		}
		
		tfxcam.fov = cam.fov;
		
		// Fast-forward widens the backdrop: a time scale of 2.5 gives 60 + 0.5*20 = 70.
		if (!Overlord.ME.isPaused && Time.timeScale > 1)
		bdrcam.fov = 60 + Mathf.InverseLerp(0, 5, Time.timeScale) * 20;
		
		ScreenOverlay.ME.zoom = zoomAmount;
		if (zoomAmount > 0 && !Overlord.ME.isPaused){
			// Zoom slows time: a zoomAmount of 0.5 gives a time scale of 0.6, and the backdrop
			// then gets 60 + 0.4*20 = 68.
			Time.timeScale = Mathf.Lerp(1.0f, 0.2f, zoomAmount);
			if (Time.timeScale < 1)
				bdrcam.fov = 60 + Mathf.InverseLerp(1, 0, Time.timeScale) * 20;
				
		}
	}
	
	void resumeInput() {
		lookAtInProgress = false;
		userInput = true;
	}
}
