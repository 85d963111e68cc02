/*
 * Places and orients an object on the surface of its parent Nodule. Start picks random cross and
 * axis angles. Reposition puts the object at lengthRatio along the nodule, tilts its direction
 * toward the nodule's own by tiltback, and turns its local up along that direction.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/level/tree/Stalk")]
public class Stalk : MonoBehaviour {
	Vector3 vector;
	
	public float crossAngle;
	public float axisAngle;
	public float tiltback = 0;
	public float altitude = 0;
	
	public float lengthRatio = .95f;
	
	Vector3 positionBase { get {
			// The point on the nodule's axis at lengthRatio of the way from start to currentEnd.
			return Vector3.Lerp (panod.start, panod.currentEnd, lengthRatio);
	}}

	public Nodule panod{ get { 
		if (transform.parent)
			return transform.parent.GetComponent<Nodule>(); 
		else 
			return null;
	}}
	
	// Use this for initialization
	protected virtual void Start () {
		
		crossAngle = UnityEngine.Random.Range(0, 360);
		axisAngle = UnityEngine.Random.Range(0, 360);
		Reposition();
		
	}
	
	protected virtual void Update () {
		
	}
	protected virtual void OnDrawGizmos () {
		if ( panod )
			Debug.DrawLine(positionBase, positionBase + vector.normalized, Color.magenta);
	}
	
	protected virtual void OnDestroy () {
		CancelInvoke();
	}
	
	public virtual void AttachTo (Nodule nod) {
		transform.parent = nod.transform;
	}
	
	public void Reposition () {

		
		// This needs a parent Nodule, since panod is null without one.
		transform.position = panod.GetSurfacePoint(lengthRatio, crossAngle, altitude);
		
		vector = transform.position - positionBase;
		
		// A tiltback of 0 keeps the outward direction and 1 lines it up with the nodule; the
		// length is kept either way.
		vector = Vector3.Slerp(vector.normalized, panod.vector.normalized, tiltback).normalized * vector.magnitude;

		if (vector.normalized != Vector3.zero)
			transform.rotation = Quaternion.LookRotation( vector.normalized );
		
		// LookRotation points local forward along the vector; the 90 degree turn about x then
		// points local up along it, and axisAngle spins around that.
		transform.rotation *= Quaternion.AngleAxis(90 , Vector3.right);
		transform.rotation *= Quaternion.AngleAxis(axisAngle , Vector3.up);
		
	}
	
	public Vector3 GetVector(){
		return vector;
	}
}
