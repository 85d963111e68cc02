using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/FruNew")]
public class FruitNew : ProtoFruit {
		
	public override void Start ()
	{
		owntype = FruitType.Default;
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
		// The integer Random.Range gives pitch 1 + k × 0.05 for k from -10 to 9, so 0.5 to 1.45.
		AudioManager.Play(AClips.ME.genEn, transform, 1, 1+Random.Range(-10,10)*0.05f, 0, 1, 500, false);
	
		return base.Action ();
	}
}
