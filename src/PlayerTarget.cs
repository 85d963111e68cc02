using UnityEngine;

[AddComponentMenu("Scripts/level/player/PlayerTarget")]
public class PlayerTarget : MonoBehaviour
{
	private int updatesPerSec = 5;
	private float sightRange = 1000;
	public bool lockTarget = false;
	
	public PlayerTargetable hitTarget;
	public Vector3 hitLocation;
	public Vector3 hitUpward;
	public Vector3 hitReflect;
	
	Ray ray;
	RaycastHit hit;
	
    void Start()
    {
        // 1/(float)5 gives a 0.2 s interval; integer division would give 0.
        InvokeRepeating("UpdateTarget", 0, 1/(float)updatesPerSec);
    }
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(hitLocation, 0.1f);
		Debug.DrawLine(ray.origin, hit.point, Color.red);
		Debug.DrawLine(hit.point, hit.point + hitUpward*5, Color.cyan);
		Debug.DrawLine(hit.point, hit.point + hitReflect*5, Color.gray);
	}
	
	void resetStates()
	{
		hitTarget = null;
		hitLocation = hitUpward = hitReflect = Vector3.zero;
	}
	
    void UpdateTarget()
	{
		if (!lockTarget) {
			
			resetStates();
			
			// Work out the ray from the camera to the position of the mouse:
			ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width/2,Screen.height/2));
		
			// Create update the bit layer mask by which the raycast is done
		    int bitLayerMask = ~(
				(1 << LayerMask.NameToLayer("Player")) 
				| (1 << LayerMask.NameToLayer("Zone"))
				);
			
			// Works out if we hit any game objects:
			if (Physics.Raycast(ray, out hit, sightRange, bitLayerMask))
			{
				hitTarget = hit.transform.GetComponent<PlayerTargetable>();
				
				// A disallowed targetable hides the target, but the hit point is still recorded.
				if (hitTarget && !hitTarget.allowed) hitTarget = null;
				
				hitLocation = hit.point;
				hitReflect = Vector3.Reflect(ray.direction, hit.normal).normalized;
		        // For a unit ray, reflect minus incoming points along the surface normal.
		        hitUpward = (hitReflect - ray.direction).normalized;
			}
		}
	}
}
