/*
 * Trades a branch for nutrient. An action marks a node to wither, choosing the socket's own node
 * when it is terminal and otherwise a random child. It then sends 5 nutrient from the withered
 * node's parent and schedules the socket back to the default fruit. A looping Emit shows red haze
 * particles every 1 to 3 seconds.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruRegrower")]
public class FruRegrower : ProtoFruit {
	
	public override void Start ()
	{
		owntype = FruitType.Regrower;
		Emit ();
		base.Start ();
	}
	
	private void Emit () {
		Invoke("Emit",Random.Range(1f,3f));
		SpriteParticle particle; Vector4 theUVs = Util.getUVs(3,1,8,8);
		particle = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs, false, true);
		if (particle) {
			particle.velocity = transform.TransformDirection(Vector3.up)*0.2f;
			particle.color = new Color(0.7f, 0, 0, 0.6f);
			particle.size = Random.Range(3f,5f);
			particle.alphaease = SpriteParticle.AlphaEase.Tent;
			particle.lifeSpan = Random.Range(4f,6f);
		}
	}
	
	public override bool Action () {
		
		Nodule wither;
		
		// A terminal node has no children to pick from, so it withers itself.
		if (socket.panod.isTerminal) {
			wither = socket.panod;
		}
		else {
			wither = socket.panod.GetRandomNoduleChild();
		}
		
		wither.wither = true;
		
		// The pack starts at the parent of the withered node.
		JuicePack.Make(wither.panod,Juice.Nutrient,5,false);
		socket.DelayedResetToDefault(0.5f);
		
		AudioManager.Play(AClips.ME.regrowBranch, transform, 1, 1+Random.Range(-5,5)*0.1f, 0, 1, 500, false);
		// Particulash
		SpriteParticle[] particles = new SpriteParticle[2];
		Vector4 theUVs = Util.getUVs(1,2,8,8);
		particles[0] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,true,true);
		theUVs = Util.getUVs(3,2,4,4);
		particles[1] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,true,true);
		particles[0].color		  = Color.white;
		particles[0].size 		  = 0;
		particles[0].rndAngle 	  = true;
		particles[0].rotation	  = Random.Range(5,15);
		particles[0].grow		  = 10;
		particles[0].growacc 	  = -2;
		particles[0].lifeSpan 	  = 2;
		
		particles[1].color		  = Color.white;
		particles[1].size 		  = 0;
		particles[1].rndAngle 	  = true;
		particles[1].rotation	  = -Random.Range(5,15);
		particles[1].grow		  = 20;
		particles[1].growacc 	  = -4;
		particles[1].lifeSpan 	  = 2;
		
		return base.Action ();
	}
}
