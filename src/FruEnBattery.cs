/*
 * Shows and spends the socket's stored energy. The core's rim glow and the rate of ambient
 * particles follow the charge level. Each action schedules a return to the default fruit once the
 * remaining energy gets low.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruEnBattery")]
public class FruEnBattery : ProtoFruit {
	
	float rimvel;
	float rimcurrent=5;
	Transform core;
	
	private float charge {
		get {
			// Fraction of the socket's capacity that is filled: 0 when empty and 1 at maxEnergy.
			return (float)socket.energy/socket.maxEnergy;
		}
	}

	public override void Start ()
	{
		owntype = FruitType.EnBattery;
		base.Start ();
		
		core = transform.Find("core");
		Emit();
	}

	public override void Update ()
	{
		base.Update ();
		
		// An empty socket aims at rim power 5 and a full one at 0.15, eased over the socket's
		// actionCooldown.
		rimcurrent = Mathf.SmoothDamp(rimcurrent,Mathf.Lerp(5,0.15f,charge),ref rimvel,socket.actionCooldown);
		core.renderer.material.SetFloat("_RimPower",rimcurrent);
	}
	
	public override bool Action () {
		// Example: with actionCost 10, energy of 20 or less schedules the reset; Wassup still
		// deducts the cost if this action succeeds.
		if (socket.energy<=socket.actionCost*2) {
			socket.DelayedResetToDefault(0.5f);
		}
		
		Overlord.ME.RequestCensus();
		return base.Action ();
	}
	
	private void Emit () {
		SpriteParticle particle = SpriteParticle.Launch(transform.position+socket.GetVector()+Random.insideUnitSphere*0.5f, SpriteType.Add, Util.getUVs(6,2,8,8), false, true);
		if (particle) {
			particle.size = 0.1f;
			particle.velocity = Random.insideUnitSphere*charge*0.5f;
			particle.alphaease = SpriteParticle.AlphaEase.Tent;
			particle.color = Overlord.ME.juiceColors[(int)Juice.Energy];
			particle.rndAngle = true;
			particle.rotation = Random.Range(3f,24f);
			particle.lifeSpan = Random.Range(1f,3f);
		}
		// The next emission comes after Lerp(10, 0.1, charge) seconds: 10 s when empty and about 5
		// s at half charge.
		Invoke("Emit",Mathf.Lerp(10,0.1f,charge));
	}
}
