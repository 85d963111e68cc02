/*
 * Spawns a Bullet that flies at the target picked by RangedFruit, launched along the fruit's local
 * up at speed 5, and plays a shot sound with a varied pitch.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruShooter")]
public class FruShooter : RangedFruit {
	
	public Bullet projectileFab;
	
	public FruShooter() {
	}
	
	public override void Start () {
		owntype = FruitType.Shooter;
		base.Start();
	}
	
	public override void Shoot(Enemy target){
		
		Bullet bullet = Instantiate (projectileFab) as Bullet;
		bullet.ShootAt(target, transform.position, transform.TransformDirection(Vector3.up ) * 5f);
		
		// Pitch is 1 + n*0.1, where n is an integer from -5 to 4, which gives 0.5 to 1.4.
		AudioManager.Play(
			AClips.ME.shootBullet,
			transform,
			1f,
			1 + Random.Range(-5,5) * 0.1f
		);
	}
}
