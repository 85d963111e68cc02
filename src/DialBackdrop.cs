/*
 * Backdrop behind the dial. It stays hidden until DialMain's OnAppear broadcast enables it and
 * fades its tint alpha to 0.5; OnDisappear fades alpha to 0 but leaves it enabled.
 */
using UnityEngine;

[AddComponentMenu("Scripts/gui/DialBackdrop")]
public class DialBackdrop : MonoBehaviour {
	
	DialMain selector;
	
	void Start() {
		selector= transform.parent.GetComponent<DialMain>();
		renderer.enabled= false;
	}
	
	public void OnAppear() {
		renderer.enabled= true;
		// The factor works out to 7.2 times the dial's x scale.
		transform.localScale= Vector3.one * 0.3f * selector.transform.localScale.x * 4f * 2f * 3f;
		var appear= renderer.material.GetColor("_TintColor");
		appear.a= 0.5f;
		iTween.ColorTo(gameObject, iTween.Hash(
			"namedcolorvalue", iTween.NamedValueColor._TintColor,
			"time", 0.5f,
			"color", appear
			));
		
	}
	
	public void OnDisappear() {
		var disappear= renderer.material.GetColor("_TintColor");
		disappear.a= 0;
		iTween.ColorTo(gameObject, iTween.Hash(
			"namedcolorvalue", iTween.NamedValueColor._TintColor,
			"time", 0.5f,
			"color", disappear
			));
	}
}
