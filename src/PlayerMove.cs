/*
 * Moves the player relative to its own facing, using the strafe and forward axes plus a decaying
 * mouse-wheel push. Input moves a target position, and the transform eases toward it with
 * SmoothDamp. haveMoved latches to true once any movement axis is nonzero.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/player/PlayerMove")]
public class PlayerMove : MonoBehaviour
{
    public bool haveMoved;
	public bool canMove = true;
    private float speedForward = 10.0f;				
    private float speedStrafe = 10.0f;
	private float wheelAcc;
	public Vector3 velocity;
	private float dampTime = 0.1f;
    private Vector3 targetPos;

	private void Start() {
		targetPos = transform.position;
	}

    private void Update()
    {
		if (canMove)
        {
			// In fast-forward it uses the Overlord's real-time delta, so speed does not scale up.
			// Slow motion still uses scaled time.
			float deltaTime = Time.timeScale>1?Overlord.ME.deltaRealTime : Time.deltaTime;
			
			Vector3 strafe = transform.TransformDirection(Vector3.left);
			// The left vector is subtracted, so a positive Strafe value moves right.
			targetPos -= Input.GetAxis("Strafe") * strafe * deltaTime * speedStrafe;

			Vector3 forward = transform.TransformDirection(Vector3.forward);
			targetPos += Input.GetAxis("Forward/Backward") * forward * deltaTime * speedForward;
			
			// Wheel momentum decays by 8% per frame and snaps to zero below 0.05.
			wheelAcc *= 0.92f; wheelAcc = Mathf.Abs(wheelAcc)<0.05f?0:wheelAcc;
			wheelAcc += Input.GetAxis("Mouse ScrollWheel")*6f;
			targetPos += wheelAcc * forward * deltaTime * speedForward;

			// The damp time is 0.1 seconds, and velocity carries over between frames.
			transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref velocity, dampTime);
			
			if (!haveMoved) {
				if (Input.GetAxis("Strafe")!=0) {
	                haveMoved = true;
				}
				else if (Input.GetAxis("Forward/Backward")!=0) {
	                haveMoved = true;
				}
				else if (Input.GetAxis("Mouse ScrollWheel")!=0) {
	                haveMoved = true;
				}
			}
        }
    }
	

}
