/*
 * Base for fruits that act on enemies in range. Start adds a TargetFinder and a RangeIndicator,
 * then ramps the finder's range from near zero up to the socket's actionRange over 2 s. Action
 * fires at the current target through the overridable Shoot and reports success only if a target
 * was found.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/tree/fruit/RangedFruit")]
public class RangedFruit : ProtoFruit {

	public Zone zone;
	public TargetFinder targetor;
	
	RangeIndicator rind;
	
	public RangedFruit() {
	}
	
	public override void Start () {
		
		base.Start();
		if (socket.actionRange <= 0)
			Debug.LogWarning ("RangedFruit Component with zero range detected. Sure about this?");
		
		targetor = gameObject.AddComponent<TargetFinder>();
		targetor.range = 0.1f;
		
		rind = gameObject.AddComponent<RangeIndicator>();
		
		
		// easeOutExpo covers most of the range early on, because WarmUpUpdate sets the range to
		// actionRange times the tween value.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"time", 2,
			"easetype", iTween.EaseType.easeOutExpo,
			"onupdate", "WarmUpUpdate"
		));
	}
	
	public override void Update () {
		
		base.Update();
		
		// The indicator shows only while the socket is heated and the GUI renders; its diameter
		// follows the warmed-up range.
		if (socket.select.heat > 0 && GameGUI.ME.renderEnabled) {
			rind.alpha = socket.select.heat;
			rind.diameter = targetor.range * 2;
		}
		else
			rind.alpha = 0;
	}
	
	public override void OnDestroy (){
		rind.alpha = 0;
		base.OnDestroy();
	}
	
	public override bool Action() {
		if (Aim()) {
			return base.Action();
		}
		
		return false;
	}
	
	
	public virtual void Shoot(Enemy target){
		
	}
	
	void WarmUpUpdate(float value){
		targetor.range = socket.actionRange * value;
	}
	
	
	bool Aim(){
		// Stays with the previous target while it is still in range, and otherwise takes a random
		// one.
		var target = targetor.GetLastTarget();
		if (target) {
			Shoot(target);
			return true;
		}
		return false;
	}
}
