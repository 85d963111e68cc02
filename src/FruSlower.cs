/*
 * Each action slows every enemy in range that carries a StatusEnemySlow component, in place of
 * firing at a single target. It then shows a faint growing glow and sometimes plays a sound.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruSlower")]
public class FruSlower : RangedFruit {

	public FruSlower() {
	}
	
	public override void Start () {
		owntype = FruitType.Slower;
		base.Start();
	}
	
	public override bool Action (){
		
		var enemies = targetor.GetAllTargets();
		
		// Keeps only enemies with a StatusEnemySlow child; the found component converts to bool,
		// so an enemy without one is filtered out.
		enemies = enemies.FindAll (delegate(Enemy enemy) {
			return enemy.GetComponentInChildren<StatusEnemySlow>();
		});
		
		
		// Returning false when no enemy qualifies reports that no action was taken.
		if (enemies.Count < 1)
			return false;
		
		
		foreach (var e in enemies) {
			e.GetComponentInChildren<StatusEnemySlow>().Apply( 5.0f, StatusEffectApplyType.Cumulative);
		}
		
		var point = SpriteParticle.Launch( transform.position + Random.insideUnitSphere * 0.2f, SpriteType.Add, Util.getUVs(4,3, 4,4));
		if (point) {
			point.color = new Color(1,1,1, 0.2f);
			point.size = 0;
			point.grow = 14;
			point.growacc = -1;
			point.lifeSpan = 2f;
		}
		
		
		// The sound plays on about half of the actions.
		if (Random.value < 0.5f)
		AudioManager.Play(
			AClips.ME.slowin,
			transform,
			1f,
			1 + Random.Range(-5,5) * 0.1f
		);
		
			
		return true;
		}
}
