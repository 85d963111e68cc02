/*
 * Produces victory juice scaled by depth. Each action sends a pack equal to the node's generation
 * and plays a sound. It also launches two bursts and a spray of falling petals, one for every two
 * generations.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruFlower")]
public class FruFlower : ProtoFruit {
	
	public override void Start ()
	{
		owntype = FruitType.Flower;
		base.Start ();
	}

	public override void Update ()
	{
		base.Update();
	}

	public override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override bool Action ()
	{
		// Deeper nodes yield more, so a generation 17 node gives 17 units.
		int amount = socket.panod.generation;
		
		JuicePack.Make(socket.panod,Juice.Victory,amount,false);
		
		AudioManager.Play(AClips.ME.genVi, transform, 1, 1+Random.Range(-5,5)*0.1f, 0, 1, 500, false);
		SpriteParticle[] particles = new SpriteParticle[2];
		Vector4 theUVs = Util.getUVs(1,2,8,8);
		particles[0] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,true,true);
		theUVs = Util.getUVs(4,3,4,4);
		particles[1] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,true,true);
		particles[0].color		  = Overlord.ME.juiceColors[(int)Juice.Victory];
		particles[0].size 		  = 0;
		particles[0].rndAngle 	  = true;
		particles[0].rotation	  = Random.Range(5,15);
		particles[0].grow		  = 8;
		particles[0].growacc 	  = -2;
		particles[0].lifeSpan 	  = 2;
		
		particles[1].color		  = Overlord.ME.juiceColors[(int)Juice.Victory];
		particles[1].size 		  = 0;
		particles[1].rndAngle 	  = true;
		particles[1].rotation	  = -Random.Range(5,15);
		particles[1].grow		  = 10;
		particles[1].growacc 	  = -2;
		particles[1].lifeSpan 	  = 3;
		
		// Integer division: generation 17 gives 8 petals and generation 1 gives none.
		for (int i = 0; i < amount/2; i++)
		{
			SpriteParticle particle = SpriteParticle.Launch(transform.position+Random.insideUnitSphere*0.2f,SpriteType.Alf,Util.getUVs(8,1,8,8),false,false);
			if (particle) {
				particle.size 		   = Random.Range(0.3f,1.2f);
				particle.velocity      = Random.onUnitSphere*5;
				// Petals sink slowly, and their velocity and spin are damped by factors of 0.97
				// and 0.99.
				particle.acceleration  = Vector3.down*0.01f;
				particle.dampVelocity  = 0.97f;
				particle.rotation 	   = Random.Range(30,120);
				particle.rndAngle 	   = true;
				particle.dampRotation  = 0.99f;
				particle.color 		   = Overlord.ME.juiceColors[(int)Juice.Victory];
				// Integer Random.Range, so lifespans are whole numbers from 2 to 7.
				particle.lifeSpan 	   = Random.Range(2,8);
			}
		}
		
		return base.Action ();
	}
}
