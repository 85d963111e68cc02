/*
 * An infection growth on a tree Nodule. It takes a random spot on the nodule, adds itself to
 * Overlord's infection list and scales in from zero. After that it pulses a red particle along its
 * stalk direction every emitInerval seconds, until Die shrinks and destroys it.
 */
using UnityEngine;


[AddComponentMenu("Scripts/level/tree/fruit/InfeCyst")]
public class InfeCyst : Stalk {
	
	public int serial;
	static int TOTAL_COUNT{ get {
			return Overlord.ME.infectionAll.Count;
		}
	}
	
	public float emitInerval;
	
	Transform body; // for animation only
	
	protected override void Start(){
		
		// These are set before base.Start because Stalk.Start calls Reposition, which reads both.
		lengthRatio = Random.Range( 0.1f, 0.9f );
		tiltback = Random.Range(0.3f, 0.7f);
		
		base.Start();

		body = transform.Find("body");
		
		Overlord.ME.infectionAll.Add(this);
		// serial is the list position at registration and is not updated when earlier entries are
		// removed.
		serial = Overlord.ME.infectionAll.IndexOf(this);
		
		
		Vector3 vScale = Vector3.one * Random.Range(0.8f, 1.5f);
		vScale.y *=  Random.Range(0.9f, 1.2f);
		body.transform.localScale =vScale;
		
		// Integer ranges give a growth time of 2 to 5 s and a stillness delay of 1 to 2 s.
		float growth = Random.Range(2, 6);
		float stillness = Random.Range(1, 3);
		
		iTween.ScaleFrom( gameObject,
			iTween.Hash(
				"scale", Vector3.zero,
				"time",  growth,
				"delay", stillness,
				"easetype", iTween.EaseType.easeOutBack
			));
		
		emitInerval = Random.Range(8, 16);
		// The first emission waits until the grow-in tween has finished, plus one more second.
		Invoke("Emit", growth + stillness + 1f);
	}
	
	protected override void OnDestroy (){
		// Overlord may already be destroyed while the scene is torn down.
		if (Overlord.ME)
			Overlord.ME.infectionAll.Remove(this);
		
		base.OnDestroy ();
		CancelInvoke();
		
	}
	
	public static InfeCyst Make (Nodule host) {
		// The prefab is instantiated as a Transform, so the cyst component is fetched from it.
		var nod = Instantiate(Overlord.ME.infectionFab) as Transform;
		var icy = nod.GetComponent<InfeCyst>();
		icy.AttachTo(host);
		return icy;
	}
	
	public void Die(){
		// Detaching first stops the cyst from following its host, or being destroyed with it,
		// during the 1 s fade; panod is null from here on.
		transform.parent = null;
		CancelInvoke();
		
		var fade = 1f;
		iTween.ScaleTo(gameObject,
			Vector3.zero,
			fade
			);
		
		Destroy (gameObject, fade);
		
		
	}
	
	void Emit () {
		
		iTween.ShakeScale(
			gameObject,
			Vector3.one * 0.075f,
			3f
		);
		
		SpriteParticle point = SpriteParticle.Launch( transform.position , SpriteType.Add, Util.getUVs(1,1, 8,8), true, true);
		// The particle drifts outward along the stalk direction that Reposition stored.
		point.velocity = GetVector().normalized * 0.1f;
		point.color = new Color(1, 0, 0, 0.3f);
		point.size = 1;
		point.rndAngle = true;
		point.rotation = Random.Range(5, 15);
		point.grow = Random.Range(6, 12);
		point.growacc = -2f;
		point.lifeSpan = Random.Range(1f, emitInerval);
		
		Invoke ("Emit", emitInerval);
	}
}
