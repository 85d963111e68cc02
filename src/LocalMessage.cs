/*
 * Shows a fading hint bubble anchored to a world position and drawn with Unity's immediate-mode
 * GUI. Awake subscribes DrawGUI to GUIManager.OnDrawGUI, and OnDestroy unsubscribes it. Each draw
 * projects the transform to the screen, draws an arrow, and puts a styled text box to its right,
 * with an optional icon strip underneath, all tinted by the transition alpha. The Make overloads
 * build the object. Start attaches it to a host and fades it in, and Kill fades it out and then
 * destroys it.
 */
using UnityEngine;

public enum HintIcon { None, LMB, RMB, MMB, Task };

public class LocalMessage : MonoBehaviour
{
	public Transform host;
	public Vector3 offset = Vector3.zero;
	public string message = string.Empty;
	public HintIcon icontype;
	public string iconlabel = string.Empty;

	/// <summary>
	/// Read from GameGUI.ME on every access, not cached.
	/// </summary>
	public GUISkin skin { get { return GameGUI.ME.skin; } }
	
	private Vector3 screenpos;
	private Rect rectH;//icon label size
	private Rect rectIco;//icon size
	private Rect rectA = new Rect (0, 0, 128, 128);//arrow size
	private Rect rectL = new Rect (0, 0, 256, 128);//label size
	private Matrix4x4 startMatrix;
	private Matrix4x4 targetMatrix;
	/// <summary>
	/// Alpha from 0 to 1, written only by TransitionUpdate during iTween fades. It starts at 0, so
	/// a new message fades in from invisible.
	/// </summary>
	private float transition;

	void Awake()
	{
		GUIManager.OnDrawGUI += DrawGUI;
	}

	void Start()
	{
		// Parenting to the host makes the bubble follow it. The offset is applied only once, here.
		if (host) {
			transform.parent = host;
			transform.position = host.position + offset;
		}
		Appear ();
	}

	void DrawGUI()
	{
		useGUILayout = false;
		GUI.skin = skin;
		GUI.color = new Color (1f, 1f, 1f, transition);
		screenpos = Camera.main.WorldToScreenPoint (transform.position);
		// A negative z means the point is behind the camera, so nothing is drawn.
		if (screenpos.z < 0)
			return;
		// Screen y counts upward but GUI y counts downward, and the arrow height is subtracted so
		// the arrow's bottom sits on the point. For example, with a screen height of 720 and y at
		// 200, the result is 720-200-128=392.
		screenpos.y = Screen.height - screenpos.y - rectA.height;
		GUITools.PositionBegin (screenpos.x, screenpos.y);
		GUI.DrawTexture (rectA, GameGUI.ME.localMessageArrow, ScaleMode.ScaleAndCrop);
		var s = skin.GetStyle ("LocalMsgBox");
		var c = new GUIContent (message);
		// The height is never less than the two borders combined, so a short message still draws a
		// full box. Otherwise it is the text height at a width of 256.
		rectL.height = Mathf.Max (s.border.top + s.border.bottom, s.CalcHeight (c, rectL.width));
		// Centres the box on local y=6. For example, a height of 60 gives y=-24.
		rectL.y = -rectL.height / 2 + 6;
		rectL.x = rectA.width - s.border.left / 2;
	
		Texture2D i = null;
		switch (icontype) {
			case HintIcon.None: break;
			// Each icon case jumps to default to add the 32px icon strip. None breaks out, so the
			// box is not enlarged.
			case HintIcon.LMB: i = GameGUI.ME.iconLMB; goto default;
			case HintIcon.RMB: i = GameGUI.ME.iconRMB; goto default;
			case HintIcon.MMB: i = GameGUI.ME.iconMMB; goto default;
			case HintIcon.Task: i = GameGUI.ME.iconTask; goto default;
			default:
				rectL.height += 32;
				rectL.y -= 16;
				// The strip sits inside the side borders, with its bottom 16px above the box's
				// bottom edge. The icon is a square aligned to the strip's right end.
				rectH = new Rect (rectL.x + s.border.left, rectL.yMax - 32 - 16, rectL.width - s.border.right - s.border.left, 32);
				rectIco = new Rect (rectH.xMax - 32, rectH.yMin, 32, 32);
				break;
		}

		GUI.Label (rectL, message, s);
		if (i) {
			GUI.DrawTexture (rectIco, i);
			if (iconlabel != string.Empty)
				GUI.Label (rectH, iconlabel, skin.GetStyle ("IconLabel"));
		}

		GUITools.PositionEnd ();
		// Resets the tint so later GUI drawing is not faded.
		GUI.color = Color.white;
	}

	void OnDestroy()
	{
		GUIManager.OnDrawGUI -= DrawGUI;
	}

	/// <summary>
	/// AddComponent runs Awake at once, but Start runs later, so fields set here are already in
	/// place when Start reads them.
	/// </summary>
	public static LocalMessage Make(Vector3 pos, string message = "Local Message", HintIcon ico = HintIcon.None, string icomsg = "")
	{
		var go = new GameObject ("LocMsg");
		var l = go.AddComponent<LocalMessage> ();
		l.message = message;
		l.transform.position = pos;
		l.icontype = ico;
		l.iconlabel = icomsg;
		return l;
	}

	public static LocalMessage Make(Transform hostTrns, Vector3 offset, string message = "Local Message")
	{
		var l = LocalMessage.Make (hostTrns.position, message, HintIcon.None, string.Empty);
		l.offset = offset;
		l.host = hostTrns;
		return l;
	}

	public static LocalMessage Make(Transform hostTrns, string message = "Local Message", HintIcon ico = HintIcon.None, string icomsg = "")
	{
		var l = LocalMessage.Make (hostTrns.position, message, ico, icomsg);
		l.host = hostTrns;
		return l;
	}

	public void Kill(float delay = 0)
	{
		// The fade lasts 0.5s, so destroying one second after the delay lets it finish.
		Invoke ("Disappear", delay);
		Destroy (gameObject, delay + 1);
	}

	void Appear()
	{
		EnactTransition (true);
	}

	void Disappear()
	{
		EnactTransition (false);
	}

	void EnactTransition(bool appear)
	{
		float toValue = appear ? 1 : 0;
		// Starts from the current alpha, so reversing a fade partway through continues smoothly.
		iTween.ValueTo (gameObject, iTween.Hash ("from", transition, "to", toValue, "time", .5f, "onupdate", "TransitionUpdate", "easetype", iTween.EaseType.easeInOutSine));
	}

	void TransitionUpdate(float value)
	{
		transition = value;
	}

	void SubPixelBegin(float x, float y)
	{
		startMatrix = GUI.matrix;
		Vector3 t = new Vector3(x, y, 0);
		Quaternion q = new Quaternion(0, 0, 0, 1);
		Vector3 s = new Vector3(1, 1, 1);
		targetMatrix = Matrix4x4.TRS(t, q, s);
		GUI.matrix = targetMatrix;
	}
	
	void SubPixelEnd()
	{
		GUI.matrix = startMatrix;
	}
}
