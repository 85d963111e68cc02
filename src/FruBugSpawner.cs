/*
 * A hostile fruit whose action spawns an enemy on the socket's node, plays a spawn sound with
 * randomised pitch, and launches two worm-coloured bursts. It then returns the base result, which
 * decides through Wassup whether the socket pays the action cost.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruBugSpawner")]
public class FruBugSpawner : ProtoFruit {
	
	public override void Start () {
		owntype = FruitType.BugSpawner;
		base.Start ();
	}

	public override bool Action () {
		// random enemy  type
		EnemyType theType = (EnemyType)Random.Range(1,3);
		
		Enemy.Make(socket.panod, theType);
		// Pitch is 1 + k × 0.05 for k from -10 to 9, so between 0.5 and 1.45.
		AudioManager.Play(AClips.ME.spawnWorm, transform, 1, 1+Random.Range(-10,10)*0.05f, 0, 1, 500, false);
		// Particulash
		SpriteParticle[] particles = new SpriteParticle[2];
		Vector4 theUVs = Util.getUVs(1,3,4,4);
		particles[0] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,true,true);
		theUVs = Util.getUVs(8,2,8,8);
		particles[1] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,true,true);
		particles[0].color		  = Overlord.ME.wormColor;
		particles[0].size 		  = 0;
		particles[0].rndAngle 	  = true;
		particles[0].rotation	  = Random.Range(5,15);
		particles[0].grow		  = 10;
		particles[0].growacc 	  = -2;
		particles[0].lifeSpan 	  = 2;
		
		particles[1].color		  = Overlord.ME.wormColor;
		particles[1].size 		  = 0;
		particles[1].rndAngle 	  = true;
		particles[1].rotation	  = -Random.Range(5,15);
		particles[1].grow		  = 10;
		particles[1].growacc 	  = -2;
		particles[1].lifeSpan 	  = 3;
		
		return base.Action ();
	}
}
