/*
 * The default fruit: on start it pushes the socket's energy rootward and plays a pop sound, and
 * its action adds nothing to the base behaviour.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruIdle")]
public class FruIdle : ProtoFruit {
	
	public override void Start ()
	{
		owntype = FruitType.Default;
		socket.UnloadEnergy(true);
		AudioManager.Play(AClips.ME.fruitPop, transform, 1, 1+Random.Range(-5,5)*0.1f, 0, 1, 500, false);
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
		
		return base.Action ();
	}
}
