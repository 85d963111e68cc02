/*
 * Spins its object about a random axis from elapsed time and slides the Emitter child in and out.
 * From one second after Start it keeps launching faint particles parented to that emitter.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/scenery/Sun")]
public class Sun : MonoBehaviour {
	private Vector3 axis;
	private Transform emitter;
	private float distanceMin = 5;
	private float distanceMax = 15;
	private float dayduration = 300;

	private void Start () {
		emitter = transform.Find("Emitter");
		axis = Random.onUnitSphere;
		Invoke("Emit", 1f);
	}
	
	private void Update () {
		transform.rotation = Quaternion.AngleAxis(Time.time * 360f / dayduration, axis);
		// The factor swings between 0 and 1, so the emitter sits 5 to 15 units out, starting at
		// 10.
		emitter.transform.localPosition = (Vector3.left ) * (Mathf.Lerp (distanceMin, distanceMax, 0.5f + Mathf.Sin (Time.time / dayduration) * 0.5f));
	}

	private void Emit() {
		var p = SpriteParticle.Launch (emitter.position, SpriteType.Sce, Util.getUVs (1, 2, 4, 4), true, true);
		p.gameObject.transform.parent = emitter.transform;
		p.size = Random.Range (5f, 20f);
		p.rotation = Random.Range (-3, 6);
		p.grow = 0.2f;
		p.rndAngle = true;
		p.alphaease = SpriteParticle.AlphaEase.Tent;
		p.lifeSpan = Random.Range (8, 16);
		p.color = new Color (1, 1, 1, 0.25f);
		
		// Integer Range gives 2 or 3 seconds before the next emission.
		Invoke ("Emit", Random.Range (2, 4));
	}
}
