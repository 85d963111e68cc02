/*
 * Replacement for the iTween tweening plug-in, written from the game's calls only. Each tween is a
 * component added to the object it animates, so it runs in that object's Update and dies with it.
 * Arguments come in a Hashtable built by Hash; numbers may be boxed as int, float or double.
 * Callbacks (onupdate, oncomplete) are sent by name to every script on the tweened object (oncomplete
 * to "oncompletetarget" where given); a missing receiver is skipped. A new tween that writes the
 * same property (scale, rotation or one named colour) of an object stops the older ones there,
 * unless one of the same kind with the same arguments is running (then the new one is dropped);
 * punches and shakes then return to where they began, as they do when they finish or are stopped.
 */
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {

	public enum EaseType {
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeOutCirc, easeInBack, easeOutBack, easeOutElastic, easeInOutBounce
	}

	public enum LoopType { none, pingPong }

	public enum NamedValueColor { _TintColor }

	static readonly System.Random shakeRandom = new System.Random(1);

	string kind, family;
	Hashtable args;
	float time, delay, clock, lastReal;
	bool realTime, begun, done;
	EaseType ease;
	LoopType loop;
	string onUpdate, onComplete;
	object onUpdateParams, onCompleteParams;
	GameObject onCompleteTarget;

	float fromF, toF;
	Vector3 fromV, toV, amount;
	Quaternion fromQ, toQ;
	Color fromC, toC;
	string colorName;
	Material colorMaterial;

	public static Hashtable Hash(params object[] args) {
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i]] = args[i + 1];
		return h;
	}

	public static void ValueTo(GameObject target, Hashtable args) {
		iTween t = Launch(target, "ValueTo", null, args);
		if (t != null) {
			t.fromF = Num(args["from"], 0);
			t.toF = Num(args["to"], 0);
		}
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time) {
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleTo(GameObject target, Hashtable args) {
		Launch(target, "ScaleTo", "scale", args);
	}

	/// <summary>Jumps to "scale" at once and grows back to the current scale.</summary>
	public static void ScaleFrom(GameObject target, Hashtable args) {
		iTween t = Launch(target, "ScaleFrom", "scale", args);
		if (t != null) {
			t.toV = t.transform.localScale;
			t.fromV = (Vector3)args["scale"];
			t.transform.localScale = t.fromV;
		}
	}

	public static void RotateTo(GameObject target, Hashtable args) {
		Launch(target, "RotateTo", "rotation", args);
	}

	public static void LookTo(GameObject target, Hashtable args) {
		Launch(target, "LookTo", "rotation", args);
	}

	public static void ColorTo(GameObject target, Hashtable args) {
		string name = args.Contains("namedcolorvalue") ? args["namedcolorvalue"].ToString() : "_Color";
		iTween t = Launch(target, "ColorTo", "color " + name, args);
		if (t != null)
			t.colorName = name;
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time) {
		PunchScale(target, Hash("amount", amount, "time", time));
	}

	public static void PunchScale(GameObject target, Hashtable args) {
		Launch(target, "PunchScale", "scale", args);
	}

	public static void PunchRotation(GameObject target, Vector3 amount, float time) {
		Launch(target, "PunchRotation", "rotation", Hash("amount", amount, "time", time));
	}

	public static void ShakeRotation(GameObject target, Vector3 amount, float time) {
		Launch(target, "ShakeRotation", "rotation", Hash("amount", amount, "time", time));
	}

	public static void ShakeScale(GameObject target, Vector3 amount, float time) {
		Launch(target, "ShakeScale", "scale", Hash("amount", amount, "time", time));
	}

	/// <summary>Stops every tween on the object (not its children).</summary>
	public static void Stop(GameObject target) {
		Stop(target, false);
	}

	public static void Stop(GameObject target, bool includechildren) {
		if (target == null)
			return;
		iTween[] tweens = includechildren ? target.GetComponentsInChildren<iTween>() : target.GetComponents<iTween>();
		foreach (iTween t in tweens)
			t.Kill();
	}

	/// <summary>Stops the object's tweens made by the named method, e.g. "ScaleTo".</summary>
	public static void Stop(GameObject target, string type) {
		if (target == null)
			return;
		foreach (iTween t in target.GetComponents<iTween>())
			if (string.Equals(t.kind, type, StringComparison.OrdinalIgnoreCase))
				t.Kill();
	}

	static iTween Launch(GameObject target, string kind, string family, Hashtable args) {
		if (target == null)
			return null;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.family = family;
		t.args = args;
		t.time = Num(args["time"], 1);
		t.delay = Num(args["delay"], 0);
		t.ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		t.loop = args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
		t.realTime = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
		t.onUpdate = args["onupdate"] as string;
		t.onUpdateParams = args["onupdateparams"];
		t.onComplete = args["oncomplete"] as string;
		t.onCompleteParams = args["oncompleteparams"];
		t.onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
		t.lastReal = Time.realtimeSinceStartup;
		return t;
	}

	static bool Same(Hashtable a, Hashtable b) {
		if (a.Count != b.Count)
			return false;
		foreach (DictionaryEntry e in a)
			if (!b.Contains(e.Key) || !Equals(e.Value, b[e.Key]))
				return false;
		return true;
	}

	static float Num(object o, float missing) {
		return o == null ? missing : Convert.ToSingle(o);
	}

	void Kill() {
		if (done)
			return;
		done = true;
		if (begun && (kind.StartsWith("Punch") || kind.StartsWith("Shake"))) {
			if (kind.EndsWith("Scale"))
				transform.localScale = fromV;
			else
				transform.localRotation = fromQ;
		}
		Destroy(this);
	}

	// When it starts, a tween ends the older ones that write the same property, or gives way to
	// an older one with the same arguments.
	void Start() {
		if (family == null)
			return;
		foreach (iTween old in GetComponents<iTween>()) {
			if (old == this)
				break;
			if (old.family == family && !old.done && old.kind == kind && Same(old.args, args)) {
				Kill();
				return;
			}
		}
		foreach (iTween old in GetComponents<iTween>()) {
			if (old == this)
				break;
			if (old.family == family)
				old.Kill();
		}
	}

	void Update() {
		if (done)
			return;
		float dt = Time.deltaTime;
		if (realTime) {
			float now = Time.realtimeSinceStartup;
			dt = now - lastReal;
			lastReal = now;
		}
		clock += dt;
		if (clock < delay)
			return;
		if (!begun) {
			begun = true;
			Begin();
		}
		float run = clock - delay, t;
		bool finished = false;
		if (time <= 0) {
			t = 1;
			finished = true;
		} else if (loop == LoopType.pingPong) {
			float phase = run / time;
			int n = (int)phase;
			t = phase - n;
			if (n % 2 == 1)
				t = 1 - t;
		} else if (run >= time) {
			t = 1;
			finished = true;
		} else {
			t = run / time;
		}
		Apply(t);
		if (finished) {
			done = true;
			Destroy(this);
			if (!string.IsNullOrEmpty(onComplete) && onCompleteTarget)
				onCompleteTarget.SendMessage(onComplete, onCompleteParams, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Reads the start values when the delay is over.
	void Begin() {
		Transform tr = transform;
		switch (kind) {
		case "ScaleTo":
			fromV = tr.localScale;
			toV = (Vector3)args["scale"];
			break;
		case "RotateTo":
			fromV = tr.eulerAngles;
			Vector3 to = (Vector3)args["rotation"];
			toV = new Vector3(fromV.x + DeltaAngle(fromV.x, to.x), fromV.y + DeltaAngle(fromV.y, to.y),
				fromV.z + DeltaAngle(fromV.z, to.z));
			break;
		case "LookTo":
			object target = args["looktarget"];
			fromQ = tr.rotation;
			tr.LookAt(target is Transform ? ((Transform)target).position : (Vector3)target);
			toQ = tr.rotation;
			tr.rotation = fromQ;
			break;
		case "ColorTo":
			Renderer r = renderer;
			colorMaterial = r != null ? r.material : null;
			if (colorMaterial == null)
				break;
			fromC = colorMaterial.GetColor(colorName);
			toC = args.Contains("color") ? (Color)args["color"] : fromC;
			if (args.Contains("a"))
				toC.a = Num(args["a"], 0);
			break;
		case "PunchScale":
		case "ShakeScale":
			fromV = tr.localScale;
			amount = (Vector3)args["amount"];
			break;
		case "PunchRotation":
		case "ShakeRotation":
			fromQ = tr.localRotation;
			amount = (Vector3)args["amount"];
			break;
		}
	}

	// Sets the tweened property at progress t (0 to 1) and sends onupdate.
	void Apply(float t) {
		Transform tr = transform;
		float e = Ease(ease, t);
		switch (kind) {
		case "ValueTo":
			Send(onUpdate, fromF + (toF - fromF) * e);
			return;
		case "ScaleTo":
		case "ScaleFrom":
			tr.localScale = fromV + (toV - fromV) * e;
			break;
		case "RotateTo":
			tr.eulerAngles = fromV + (toV - fromV) * e;
			break;
		case "LookTo":
			tr.rotation = Quaternion.Slerp(fromQ, toQ, e);
			break;
		case "ColorTo":
			if (colorMaterial == null)
				break;
			colorMaterial.SetColor(colorName, new Color(fromC.r + (toC.r - fromC.r) * e,
				fromC.g + (toC.g - fromC.g) * e, fromC.b + (toC.b - fromC.b) * e, fromC.a + (toC.a - fromC.a) * e));
			break;
		case "PunchScale":
			tr.localScale = fromV + amount * Punch(t);
			break;
		case "PunchRotation":
			tr.localRotation = fromQ * Quaternion.Euler(amount * Punch(t));
			break;
		case "ShakeScale":
			tr.localScale = fromV + Shake(t);
			break;
		case "ShakeRotation":
			tr.localRotation = fromQ * Quaternion.Euler(Shake(t));
			break;
		}
		Send(onUpdate, onUpdateParams);
	}

	void Send(string method, object arg) {
		if (!string.IsNullOrEmpty(method))
			gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
	}

	// A swing out to the full amount that dies away in a few wobbles, back at 0 when t is 1.
	static float Punch(float t) {
		if (t <= 0 || t >= 1)
			return 0;
		return 1.2f * (1 - t) * (1 - t) * (float)Math.Sin(5 * Math.PI * t);
	}

	// A random offset within the amount on each axis, shrinking to nothing at the end.
	Vector3 Shake(float t) {
		if (t >= 1)
			return Vector3.zero;
		float k = 1 - t;
		return new Vector3(amount.x * k * Rnd(), amount.y * k * Rnd(), amount.z * k * Rnd());
	}

	static float Rnd() {
		return (float)(shakeRandom.NextDouble() * 2 - 1);
	}

	static float DeltaAngle(float from, float to) {
		float d = ((to - from) % 360 + 360) % 360;
		return d > 180 ? d - 360 : d;
	}

	static float Ease(EaseType type, float t) {
		if (t <= 0)
			return 0;
		if (t >= 1)
			return 1;
		const float back = 1.70158f;
		switch (type) {
		case EaseType.easeInQuad: return t * t;
		case EaseType.easeOutQuad: return 1 - (1 - t) * (1 - t);
		case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
		case EaseType.easeInSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
		case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
		case EaseType.easeInOutSine: return (1 - (float)Math.Cos(t * Math.PI)) / 2;
		case EaseType.easeInExpo: return (float)Math.Pow(2, 10 * t - 10);
		case EaseType.easeOutExpo: return 1 - (float)Math.Pow(2, -10 * t);
		case EaseType.easeInOutExpo:
			return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : 1 - (float)Math.Pow(2, 10 - 20 * t) / 2;
		case EaseType.easeOutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
		case EaseType.easeInBack: return t * t * ((back + 1) * t - back);
		case EaseType.easeOutBack: {
			float u = t - 1;
			return 1 + u * u * ((back + 1) * u + back);
		}
		case EaseType.easeOutElastic:
			return 1 + (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * 2 * Math.PI / 3));
		case EaseType.easeInOutBounce:
			return t < 0.5f ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2;
		}
		return t;
	}

	// Falls to 1 and bounces three times, each bounce lower.
	static float BounceOut(float t) {
		const float k = 7.5625f, w = 2.75f;
		if (t < 1 / w)
			return k * t * t;
		if (t < 2 / w) {
			t -= 1.5f / w;
			return k * t * t + 0.75f;
		}
		if (t < 2.5f / w) {
			t -= 2.25f / w;
			return k * t * t + 0.9375f;
		}
		t -= 2.625f / w;
		return k * t * t + 0.984375f;
	}
}
