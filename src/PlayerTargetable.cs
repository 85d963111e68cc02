/*
 * Tracks whether PlayerTarget currently aims at this object. On each change it broadcasts
 * OnSelected or OnUnselected down the hierarchy. While targeted it counts the seconds in
 * targetedFor, and it eases heat toward 1 while aimed at and toward 0 otherwise.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/player/PlayerTargetable")]
public class PlayerTargetable : MonoBehaviour
{
    PlayerTarget player;
    bool wasTargeted = false;

	public float heat = 0f;
	public float warmup = 0.1f;
	public float cooldown = 0.1f;

    public float targetedFor = 0f;
	public bool allowed = true;

    public bool targeted { get {
            if (player)
                return player.hitTarget && player.hitTarget == this;
            else return false; } }

	void Start()
    {
        // This requires an object named "Player" carrying PlayerTarget. Without it, targeted stays
        // false.
        player = GameObject.Find("Player").GetComponent<PlayerTarget>();
    }

    void Update()
    {
        bool targeted = this.targeted;

		if (wasTargeted != targeted ) {
            if (targeted)
                BroadcastMessage("OnSelected", SendMessageOptions.DontRequireReceiver);
            else {
                BroadcastMessage("OnUnselected", SendMessageOptions.DontRequireReceiver);
                // The count restarts on each loss of target.
                targetedFor = 0f; }
            
			wasTargeted = targeted;
		}

        if (targeted)
            targetedFor += Time.deltaTime;

        // The lerp runs per frame, not per second. With 0.1 it closes 10% of the remaining gap
        // each frame, so the rate depends on frame rate.
        heat = targeted?Mathf.Lerp(heat, 1, warmup) : Mathf.Lerp(heat, 0, cooldown);
	}
}
