/*
 * Small helpers shared by the game's scripts: atlas cells, weighted and skewed random picks, a
 * modulo that never goes negative, field names for storage keys, and smooth curves through points.
 */
using UnityEngine;

public static class Util {

	/// <summary>
	/// The cell at column x and row y (both from 1, rows counted from the top) of an atlas of
	/// columns x rows cells, as lower-left UV (x, y) and size (z, w). Indexes wrap, so column 0 is
	/// the last column.
	/// </summary>
	public static Vector4 getUVs(int x, int y, int columns, int rows) {
		float w = 1f / columns;
		float h = 1f / rows;
		int col = Mod(x - 1, columns);
		int row = Mod(y - 1, rows);
		return new Vector4(col * w, 1f - (row + 1) * h, w, h);
	}

	/// <summary>
	/// A random index into weights, each index chosen with a chance proportional to its weight.
	/// With no positive weight every index is equally likely.
	/// </summary>
	public static int WeightedPick(float[] weights) {
		float total = 0;
		foreach (float w in weights)
			total += Mathf.Max(w, 0);
		if (total <= 0)
			return Random.Range(0, weights.Length);
		float pick = Random.value * total;
		int last = 0;
		for (int i = 0; i < weights.Length; i++) {
			if (weights[i] <= 0)
				continue;
			last = i;
			pick -= weights[i];
			if (pick < 0)
				return i;
		}
		// Random.value can be 1, which leaves the pick at the very top: the last weighted index.
		return last;
	}

	/// <summary>
	/// A random int from min to max (both included), skewed toward min: the higher skew, the
	/// rarer the high values (skew 1 is even).
	/// </summary>
	public static int SkewedRnd(int min, int max, float skew) {
		int value = min + (int)(Mathf.Pow(Random.value, skew) * (max - min + 1));
		return Mathf.Min(value, max);
	}

	/// <summary>
	/// a modulo n, always from 0 to n-1, so -1 gives n-1.
	/// </summary>
	public static int Mod(int a, int n) {
		int r = a % n;
		return r < 0 ? r + n : r;
	}

	/// <summary>
	/// The name of the field wrapped in an anonymous object: GetVarName(new { sessionID }) gives
	/// "sessionID".
	/// </summary>
	public static string GetVarName<T>(T wrapper) where T : class {
		return typeof(T).GetProperties()[0].Name;
	}

	/// <summary>
	/// A Catmull-Rom curve through points, segmentsPerPoint segments between neighbouring
	/// points. With throughEnds the curve runs from the first point to the last (needs two
	/// points); without it, the end points only steer the curve between the inner ones (needs
	/// four). Returns null when there are too few points.
	/// </summary>
	public static Vector3[] GetSplineVertices(Vector3[] points, int segmentsPerPoint, bool throughEnds = true) {
		if (points == null || points.Length < (throughEnds ? 2 : 4) || segmentsPerPoint < 1)
			return null;
		Vector3[] cps = points;
		if (throughEnds) {
			// Mirrored end points make the curve start and end at the given ones.
			cps = new Vector3[points.Length + 2];
			points.CopyTo(cps, 1);
			cps[0] = 2 * points[0] - points[1];
			cps[cps.Length - 1] = 2 * points[points.Length - 1] - points[points.Length - 2];
		}
		int spans = cps.Length - 3;
		Vector3[] result = new Vector3[spans * segmentsPerPoint + 1];
		for (int s = 0; s < spans; s++) {
			for (int i = 0; i < segmentsPerPoint; i++) {
				result[s * segmentsPerPoint + i] = CatmullRom(cps[s], cps[s + 1], cps[s + 2], cps[s + 3], (float)i / segmentsPerPoint);
			}
		}
		result[result.Length - 1] = cps[cps.Length - 2];
		return result;
	}

	static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (3 * p1 - p0 - 3 * p2 + p3) * t3);
	}
}
