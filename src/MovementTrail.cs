/*
 * A trail object eases toward a host each frame and draws a TimedTrailRenderer behind it, fading
 * in and out along its length. A static COUNT limits live trails to MAX_COUNT unless Make is
 * forced, and OnDestroy frees the slot. Losing the host or reaching lifeSpan calls Die, which
 * stops emission and destroys the object five seconds later.
 */
using UnityEngine;

public class MovementTrail : MonoBehaviour
{
	static int COUNT;
	
	static int MAX_COUNT = 50;

	void Start ()
	{
		gameObject.layer = LayerMask.NameToLayer ("TransparentFX");
		
		trail = gameObject.AddComponent <TimedTrailRenderer> ();
		trail.colors = new Color[] {
			new Color (color.r, color.g, color.b, 0), 
			new Color (color.r, color.g, color.b, 1), 
			new Color (color.r, color.g, color.b, 0)
		};
		
		// A lifespan of 0, the default, keeps the trail until the host is gone.
		if (lifeSpan > 0)
			Invoke ("Die", lifeSpan);
		
		trail.lifeTime = 3;
		trail.material = Overlord.ME.trailMaterial;
		trail.autoDestruct = true;
		
		Wobble ();
	}

	Color color;
	float lifeSpan;
	TimedTrailRenderer trail;
	GameObject host;

	void Update ()
	{
		if (!host) {
			Die ();
			
			return;
		}
		
		// Closes about 5% of the gap per frame at 60 fps, since deltaTime * 3 is 0.05.
		transform.position = Vector3.Lerp (transform.position, host.transform.position, Time.deltaTime * 3);
	}

	void OnDestroy ()
	{
		COUNT--;
	}

	Vector3 tV = Vector3.zero;

	public static MovementTrail Make (GameObject target, Color color, float lifespan = 0, bool forced = false)
	{
		if (!forced && COUNT + 1 > MAX_COUNT)
			return null;
		
		GameObject go = new GameObject ("MovementTrail");
		go.transform.position = target.transform.position;
		
		MovementTrail mt = go.gameObject.AddComponent <MovementTrail> ();
		// Counted when made, so trails made in one frame meet the cap too.
		COUNT++;
		mt.lifeSpan = lifespan;
		mt.color = color;
		mt.host = target;
		
		return mt;
	}

	public void Detach ()
	{
		if (!transform.parent)
			return;
		
		transform.parent = null;
	}

	void Wobble ()
	{
		Invoke ("Wobble", 0.3f);
		tV = Random.insideUnitSphere * 0.5f;
	}

	void Die ()
	{
		trail.emit = false;
		Destroy (gameObject, 5f);
	}
}
