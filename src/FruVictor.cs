/*
 * A fruit that attacks nothing and pulses on a repeating timer. Each Emit punches its rotation,
 * plays a sound and bursts colour-cycling sprite particles, then schedules the next Emit. Action
 * adds nothing to the base punch.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruVictor")]
public class FruVictor : ProtoFruit {
	
	float emitInterval = 2f;
	
	public FruVictor() {
	}
	
	public override void Start () {
		owntype = FruitType.Victor;
		
		base.Start();
		
		// The interval grows with the number of sockets but never drops below 1 s: 40 sockets give
		// 2 s, and 10 sockets give 1 s.
		emitInterval = Mathf.Max(Overlord.ME.socketAll.Count * 0.05f, 1f);
		
		// The first pulse waits the socket's index times 1.2 s, so fruits on different sockets
		// start out of step.
		Invoke ("Emit", Overlord.ME.socketAll.IndexOf(socket) * 1.2f);
	}
	
	public override bool Action () {
		return base.Action();
	}
	
	Color GetCurrentColor(float alpha = 1){
		// Three sines with periods of 5, 7 and 11 s give a slowly drifting colour, and every
		// Victor shares it at the same moment.
		return new Color(
			Mathf.Abs(Mathf.Sin(Time.time / 5f)),
			Mathf.Abs(Mathf.Sin(Time.time / 7f)),
			Mathf.Abs(Mathf.Sin(Time.time / 11f)),
			alpha);
	}
	
	void Emit () {
		
		AudioManager.Play(
			AClips.ME.victor,
			transform, 
			1f,
			1 + Random.Range(-5,5)*0.1f,
			0,
			5f,
			1000

		);
		
		// The punch lasts 1.8 intervals, so it runs into the next pulse.
		iTween.PunchRotation(gameObject, Vector3.left * 120, emitInterval * 0.9f * 2f);
		
		var points = new SpriteParticle[3];
		var uvs = Util.getUVs(1,1, 8,8) ;

		points [0] = SpriteParticle.Launch( transform.position, SpriteType.Add, uvs, true, true);
		uvs = Util.getUVs(8,2, 8,8) ;
		points [1] = SpriteParticle.Launch( transform.position, SpriteType.Add, uvs, true, true);
		
		points[0].color = GetCurrentColor( 0.5f );
		points[0].size = 0;
		points[0].rndAngle = true;
		points[0].rotation = Random.Range(5, 15);
		points[0].grow = 18;
		points[0].growacc = -2f;
		points[0].lifeSpan = 2f;
		
		points[1].color =  GetCurrentColor( 0.7f );
		points[1].size = 0;
		points[1].rndAngle = true;
		points[1].rotation = -Random.Range(5, 15);
		points[1].grow = 15;
		points[1].growacc = -2f;
		points[1].lifeSpan = 3f;
		
		
		// Integer Range leaves out the upper bound, which gives 6 to 11 sparks.
		var count = Random.Range(6, 12);
		for (int c = 0; c < count; c ++) {
		
			var uvsO = Util.getUVs(7,1, 8,8) ;
			var point = SpriteParticle.Launch( transform.position + Random.insideUnitSphere * 0.2f, SpriteType.Add, uvsO);

			if (point) {
				point.size = Random.Range (0.3f, 1.2f);
				point.velocity = Random.onUnitSphere * Random.Range (10, 20);
				point.acceleration = Vector3.down * 0.01f +
					Vector3.left * Random.Range(0.01f, 0.1f);
				point.dampVelocity = 0.97f;
				point.rotation = Random.Range(30, 120);
				point.rndAngle = true;
				point.color = GetCurrentColor();

				// Each spark lives a whole number of seconds, from 2 to 7.
				point.lifeSpan = Random.Range(2,8);
			}
		}
		
		// Scheduling itself again keeps the pulses going until the invoke is cancelled or the
		// object is destroyed.
		Invoke ("Emit", emitInterval);
	}
}
