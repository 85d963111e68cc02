/*
 * Like the shooter, this spawns a projectile at the target, here a Tentacle with a slow first push
 * of 0.05 along the fruit's up.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruTentacle")]
public class FruTentacle : RangedFruit {
	
	public Tentacle projectileFab;
	
	public FruTentacle() {
	}
	
	public override void Start () {
		owntype = FruitType.Tentacle;
			
		base.Start();
	}
	
	
	public override void Shoot(Enemy target){
		
		Tentacle tt = Instantiate (projectileFab) as Tentacle;
		tt.ShootAt(target, transform.position, transform.TransformDirection(Vector3.up ) * 0.05f );
		
		// Pitch is 1 + n*0.05, where n is an integer from -10 to 9, which gives 0.5 to 1.45.
		AudioManager.Play(
			AClips.ME.tendrilGrow,
			transform,
			1f,
			1 + Random.Range(-10,10) * 0.05f
		);
		
	}
}
