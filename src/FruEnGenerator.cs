/*
 * Produces energy for the tree. Each action sends a pack rootward from the socket's node, sized as
 * a base value plus a bonus that fades as more generators exist. Production stops while it would
 * reach the global energy cap. The cooldown lengthens with the socket's charge, and a full socket
 * turns into a battery.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruEnGenerator")]
public class FruEnGenerator : ProtoFruit {
	
	public override void Start ()
	{
		owntype = FruitType.EnGenerator;
		// Energy already in the socket is sent out before the generator starts, with rootward
		// false.
		socket.UnloadEnergy(false);
		base.Start ();
	}

	public override bool Action () {
		
		float charge = (float)socket.energy/socket.maxEnergy;
		if (charge >= 1) {
			// Returning true makes Wassup charge actionCost even though nothing was produced.
			socket.SwapTo(FruitType.EnBattery);
			return true;
		}
		
		int powerbase = Overlord.ME.levelstats.enProdBase;
		int powerbonus = Overlord.ME.levelstats.enProdBonus;
		int powerFallOff = Overlord.ME.levelstats.enBonusFalloff;
		// Scale is 1 with one generator and 0 at enBonusFalloff generators or more. Example:
		// falloff 5 and 3 generators give (3-5)/(1-5) = 0.5, so base 2 and bonus 4 make an amount
		// of 4.
		float scale = Mathf.InverseLerp(powerFallOff,1,Overlord.ME.fruitCounts[FruitType.EnGenerator]);

		int amount = powerbase+(int)(powerbonus*scale);
		
		// Set before the cap check, so the cooldown changes even when production is refused.
		socket.actionCooldown = stats.actioncooldown*Mathf.Lerp(1,Overlord.ME.levelstats.enCooldownMultiplier,charge);
		
		// Refusing returns false, so Wassup takes no cost and tries again on the next tick.
		if (Overlord.ME.totalEnergy+amount>=Overlord.ME.capEnergy) {
			// we're full up!
			return false;
		} else {
			Overlord.ME.levelRecord.producedJuice += amount;
			JuicePack.Make(socket.panod,Juice.Energy,amount,true);
			Overlord.ME.RequestCensus();
			AudioManager.Play(AClips.ME.genEn, transform, 1, 1+Random.Range(-5,5)*0.1f, 0, 0.25f, 5, false);
			
			Emit();
			
			return base.Action ();
		}
	}

	
	private void Emit () {
		SpriteParticle[] particles = new SpriteParticle[2];
		Vector4 theUVs = Util.getUVs(1,3,4,4);
		particles[0] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,true,true);
		theUVs = Util.getUVs(2,3,4,4);
		particles[1] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,true,true);
		particles[0].color		  = Overlord.ME.juiceColors[(int)Juice.Energy];
		particles[0].size 		  = 0;
		particles[0].rndAngle 	  = true;
		particles[0].rotation	  = Random.Range(5,15);
		particles[0].grow		  = 8;
		particles[0].growacc 	  = -2;
		particles[0].lifeSpan 	  = 2;
		
		particles[1].color		  = Overlord.ME.juiceColors[(int)Juice.Energy];
		particles[1].size 		  = 0;
		particles[1].rndAngle 	  = true;
		particles[1].rotation	  = -Random.Range(5,15);
		particles[1].grow		  = 8;
		particles[1].growacc 	  = -1.5f;
		particles[1].lifeSpan 	  = 3;
	}
}
