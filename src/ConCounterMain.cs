/*
 * Drives a round gauge built from four named children. Each setter stores its value and uniformly
 * scales its child, except bgalpha, which sets the alpha of the background material's tint.
 * Raising prime punches the fill before scaling it to the new value; lowering it scales straight
 * there.
 */
using UnityEngine;

[AddComponentMenu("Scripts/gui/ConCounterMain")]
public class ConCounterMain : MonoBehaviour {
	
	private float _size= 1.0f;
	private float _prime= 0.25f;
	private float _seco;
	private float _threshold= 0.5f;
	private float _bgalpha= 1.0f;
	
	Transform trBg;
	Transform trPrime;
	Transform trSeco;
	Transform trThres;
	
	private float size {
		get {
			return _size;
		}
		set {
			_size= value;
			transform.localScale= Vector3.one * (value);
		}
	}
	
	public float prime {
		get {
			return _prime;
		}
		set {
			if( value > _prime ) {
				_prime= value;
				Pulse();
			}
			else {
				_prime= value;
				ApplyPrime();
			}
		}
	}
	
	public float seco {
		get {
			return _seco;
		}
		set {
			_seco= value;
			trSeco.localScale= Vector3.one * value;
		}
	}
	
	public float threshold {
		get {
			return _threshold;
		}
		set {
			_threshold= value;
			trThres.localScale= Vector3.one * value;
		}
	}
	
	public float bgalpha {
		get {
			return _bgalpha;
		}
		set {
			_bgalpha= value;
			var newc= trBg.renderer.material.GetColor("_TintColor");
			newc.a= value;
			trBg.renderer.material.SetColor("_TintColor", newc);
		}
	}
	
	void Awake() {
		// Takes the current x scale as size and makes the scale uniform. The children must be
		// found before the setters below run, because those setters write the children's
		// transforms.
		size= transform.localScale.x;

		trBg= transform.Find("Bg").transform;
		trPrime= transform.Find("FillPrime").transform;
		trSeco= transform.Find("FillSec").transform;
		trThres= transform.Find("Threshold").transform;
		
		prime= _prime;
		seco= _seco;
		threshold= _threshold;
	}
	
	void Pulse() {
		iTween.PunchScale(trPrime.gameObject, 
			iTween.Hash("amount", Vector3.one*0.2f, "time", 0.5f, "oncomplete", "ApplyPrime", "oncompletetarget", gameObject));
	}
	
	void ApplyPrime() {
		iTween.ScaleTo(trPrime.gameObject,
			iTween.Hash("scale", Vector3.one*_prime, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo));
	}
}
