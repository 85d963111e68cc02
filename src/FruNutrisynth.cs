/*
 * A single-use nutrient source. An action prunes excess, sends 20 nutrient from the socket's node
 * and schedules a return to the default fruit. Meanwhile a self-repeating Emit loop shows faint
 * green particles.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruNutrisynth")]
public class FruNutrisynth : ProtoFruit {

	public override void Start ()
	{
		owntype = FruitType.NSynthetizer;
		Emit ();
		base.Start ();
	}
	
	private void Emit () {
		// Rescheduled before the particle is made, so the loop continues every 1 to 3 seconds even
		// when Launch returns null.
		Invoke("Emit",Random.Range(1f,3f));
		SpriteParticle particle; Vector4 theUVs = Util.getUVs(1,1,8,8);
		// The launch point bobs along the fruit's local up axis between 0 and 1 unit as sin(time)
		// runs from -1 to 1.
		Vector3 launchPos = transform.position+transform.TransformDirection(Vector3.up)*(Mathf.Sin(Time.time)*0.5f+0.5f);
		particle = SpriteParticle.Launch(launchPos,SpriteType.Add,theUVs, false, true);
		if (particle) {
			particle.velocity = transform.TransformDirection(Vector3.up)*0.2f;
			particle.color = new Color(0.1f, 0.7f, 0.0f, 0.3f);
			particle.size = Random.Range(1.5f,2.5f);
			particle.alphaease = SpriteParticle.AlphaEase.Tent;
			particle.rndAngle = true;
			particle.rotation = Random.Range(-360.0f,360.0f);
			particle.lifeSpan = Random.Range(4f,6f);
		}
    }

	public override bool Action ()
	{
		// produces 20 nutrient and then decouples
		
		int amount = 20;
		
		// Nodule.PruneExcess receives the same 20 before the pack is made.
		Nodule.PruneExcess(amount);
		JuicePack.Make(socket.panod,Juice.Nutrient,amount,false);
		Overlord.ME.RequestCensus();
		// After 0.5 s the socket becomes the default fruit, so this fruit normally acts only once.
		socket.DelayedResetToDefault(0.5f);
		
		AudioManager.Play(AClips.ME.genNu, transform, 1, 1+Random.Range(-5,5)*0.1f, 0, 1, 500, false);
		// Particulash
		SpriteParticle[] particles = new SpriteParticle[2];
		Vector4 theUVs = Util.getUVs(7,2,8,8);
		particles[0] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,true,true);
		theUVs = Util.getUVs(8,2,8,8);
		particles[1] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,true,true);
		particles[0].color		  = Overlord.ME.juiceColors[(int)Juice.Nutrient];
		particles[0].size 		  = 0;
		particles[0].rndAngle 	  = true;
		particles[0].rotation	  = Random.Range(5,15);
		particles[0].grow		  = 10;
		particles[0].growacc 	  = -2;
		particles[0].lifeSpan 	  = 2;
		
		particles[1].color		  = Overlord.ME.juiceColors[(int)Juice.Nutrient];
		particles[1].size 		  = 0;
		particles[1].rndAngle 	  = true;
		particles[1].rotation	  = -Random.Range(5,15);
		particles[1].grow		  = 10;
		particles[1].growacc 	  = -2;
		particles[1].lifeSpan 	  = 3;
		
		return base.Action ();
	}
}
