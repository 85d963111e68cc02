/*
 * The one OnGUI of a scene: each pass raises OnDrawGUI, which every screen subscribes its DrawGUI
 * to. GUIAlignment names the nine anchor points GUITools.AlignBegin places an area at.
 */
using UnityEngine;

public class GUIManager : MonoBehaviour {

	public static event Callback OnDrawGUI;

	void OnGUI() {
		if (OnDrawGUI != null)
			OnDrawGUI();
	}
}

public enum GUIAlignment {
	TopLeft,
	Top,
	TopRight,
	MidLeft,
	Middle,
	MidRight,
	BottomLeft,
	Bottom,
	BottomRight
}
