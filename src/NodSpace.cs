using UnityEngine;

/// <summary>
/// This attribute applies only to MonoBehaviours and has no effect on a struct.
/// </summary>
[AddComponentMenu ("Scripts/level/tree/Nodule")]
public struct NodSpace
{
	public float len;
	public float ang;
	public float alt;
	
	public NodSpace (float p1, float p2, float p3)
	{
		
		len = p1;
		ang = p2;
		alt = p3;
	}
}
