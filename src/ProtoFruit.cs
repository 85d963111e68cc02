/*
 * Base behaviour for every fruit on a tree socket. On Start it binds to its parent FSocket, copies
 * the ruleset's stats for its FruitType into that socket, counts itself in Overlord.fruitCounts
 * and scales in. Subclasses set owntype before calling base.Start. Make creates a fruit under a
 * socket, and Disappear removes one.
 */
using UnityEngine;

public class ProtoFruit : MonoBehaviour {
	public FruitType owntype;
	public StatFruit stats = null;
	
	public static int NUMBER_OF_HOSTILE_FRUITS = 2;
	
	// not selectable in fruit bar; no need for actual counts
	public static int NUMBER_OF_NONSELECTABLE_FRUITS = NUMBER_OF_HOSTILE_FRUITS + 2;
	
	// fruits not included in the dial
	public static int DONT_APPEAR_ON_DIAL = 4;

	Transform body;
	public static int NUMBER_OF_TYPES { get {
			return  System.Enum.GetValues(typeof(FruitType)).Length;
	}}
	/// <summary>
	/// The parent is read on every access, so the fruit must stay parented to a socket, as Make
	/// arranges.
	/// </summary>
	public FSocket socket{
		get { return transform.parent.GetComponent<FSocket>(); }
	}
	
	public virtual void Start(){
		
		socket.fruit = this;
		
		transform.position = socket.transform.position;
		transform.rotation = socket.transform.rotation;
		
		// owntype must already be set here, because the same type is decremented in OnDestroy.
		Overlord.ME.fruitCounts[owntype]++; // del on destroy
		
		body = transform.Find("body");
		
		// The cooldown starts when the fruit is placed.
		socket.lastActionTime = Time.time; // further actions should wait cooldown time
		
		// levelling-up in friut:  you are just empowering the current healthy mass,
		// not added any new ones -- new fruits add usually
		socket.sapAllowance = 0; 
		
		stats = GameSession.ME.ruleset.GetFruitStat(owntype);
		
		
		socket.maxEnergy = stats.maxenergy;
		socket.actionCooldown = stats.actioncooldown;
		
		socket.actionCost  = stats.actioncost;
		socket.resistance = stats.resistance;
		socket.actionRange = stats.actionrange;
		
		socket.sap = stats.sap;
		
		Appear ();
		
	}
	
	public virtual void Update() {
		if (body)
			body.renderer.material.SetFloat("_InnerPower",
				socket.select.heat * 22);
	}
	
	public virtual void OnDestroy (){
		if (Overlord.ME)
			Overlord.ME.fruitCounts[owntype]--;
	}
	
	public static ProtoFruit Make(FSocket socket, FruitType fruitType) {
		// fruitFabs is indexed by the enum's integer value, so its order must match FruitType.
		var fruitObj = Instantiate(Overlord.ME.fruitFabs[(int)fruitType]) as ProtoFruit;
		fruitObj.transform.parent = socket.transform;
		fruitObj.name = "Fruit" +  fruitType; // for debug
		return  fruitObj;
	}
	
	public virtual bool Action() {
		
		// The punch lasts one cooldown.
		iTween.PunchRotation(gameObject, Vector3.one * 3, socket.actionCooldown);
		return true;
	}
	
	public virtual void Pinch() {

		iTween.PunchRotation(gameObject, Vector3.one * 6, 3);
	}
	
	public void Appear() {
		iTween.ScaleFrom ( gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"delay", 0.25f,
			"time", 1.2f,
			"easetype", iTween.EaseType.easeOutElastic
		));
	}
	
	public void Disappear() {
		// Removing the component first drops the fruit count and stops Update before the object
		// itself is destroyed 1 s later.
		Destroy(GetComponent<ProtoFruit>());
		iTween.Stop(gameObject, false );
		iTween.ScaleTo ( gameObject, iTween.Hash(
			"scale", Vector3.zero, "time", 0.4f,
			"easetype", iTween.EaseType.easeInBack
		));
		Destroy(gameObject, 1);
	}
	
}
