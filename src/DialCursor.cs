/*
 * Pointer marker for the dial: while the dial is in use it sits 5 units in front of the GUI camera
 * under screenMouse, and it scales to 0.2 or 0 on the dial's broadcasts.
 */
using UnityEngine;

[AddComponentMenu("Scripts/gui/DialCursor")]
public class DialCursor : MonoBehaviour {
	
	DialMain selector;
	
	void Start() {
		selector= transform.parent.GetComponent<DialMain>();
	}
	
	void Update() {
		if( selector.isUsed ) {
			var relocate= selector.screenMouse;
			relocate.z= 5;
			transform.position= selector.cam.ScreenToWorldPoint(relocate);
		}
	}
	
	public void OnAppear() {
		iTween.ScaleTo(gameObject, Vector3.one * 0.2f, 0.5f);
	}
	
	public void OnDisappear() {
		iTween.ScaleTo(gameObject, Vector3.zero, 0.5f);
	}
}
