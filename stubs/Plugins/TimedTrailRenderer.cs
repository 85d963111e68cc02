/*
 * Replacement for the TimedTrailRenderer plug-in (a trail behind a moving object), written from
 * the game's calls only. It keeps the points its object passed, each for lifeTime seconds of game
 * time, and holds its colours and material; nothing is drawn. With autoDestruct it destroys its
 * object once emit is off and no point is left.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimedTrailRenderer : MonoBehaviour {
	public Color[] colors;
	public float lifeTime = 1;
	public Material material;
	public bool autoDestruct;
	public bool emit = true;

	readonly List<Vector3> points = new List<Vector3>();
	readonly List<float> times = new List<float>();

	void Update() {
		float now = Time.time;
		int old = 0;
		while (old < times.Count && now - times[old] > lifeTime)
			old++;
		points.RemoveRange(0, old);
		times.RemoveRange(0, old);

		Vector3 p = transform.position;
		if (emit && (points.Count == 0 || points[points.Count - 1] != p)) {
			points.Add(p);
			times.Add(now);
		}

		if (autoDestruct && !emit && points.Count == 0)
			Destroy(gameObject);
	}
}
