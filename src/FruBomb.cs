/*
 * A bomb fruit that jitters more as its socket fills. Its Shoot spawns a Blast at the fruit, plays
 * the blast sound and schedules the socket's return to the default fruit, so each bomb fires once.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruBomb")]
public class FruBomb : RangedFruit {
	public Blast projectileFab;
	
	public override void Start () {
		owntype = FruitType.Bomb;
		base.Start ();
	}

	public override void Update ()
	{
		// The blend toward a random rotation is energy/maxEnergy × 0.005. At full energy the fruit
		// twists 0.5% of the way each frame, and at zero it matches the socket.
		transform.rotation = Quaternion.Slerp(socket.transform.rotation, Random.rotation,(float)socket.energy/socket.maxEnergy*0.005f);
		
		base.Update();
	}

	public override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void Shoot (Enemy target=null)
	{
		Blast projectile = Instantiate(projectileFab) as Blast;
		projectile.ShootAt(transform.position);
		// Integer Random.Range(-5,5) gives pitch 1 + k × 0.1 for k from -5 to 4, so 0.5 to 1.4.
		AudioManager.Play(AClips.ME.bombBlast, transform, 1, 1+Random.Range(-5,5)*0.1f, 0, 1, 500, false);
		socket.DelayedResetToDefault(0.5f);
	}
}
