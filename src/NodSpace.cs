/*
 * Plain value holding the floats len, ang and alt, set together by the constructor.
 */
using UnityEngine;

[AddComponentMenu ("Scripts/level/tree/Nodule")]
public struct NodSpace
{
	public float len;
	public float ang;
	public float alt;
	
	public NodSpace (float len, float ang, float alt)
	{
		
		this.len = len;
		this.ang = ang;
		this.alt = alt;
	}
}
