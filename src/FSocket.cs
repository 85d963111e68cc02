/*
 * Holds one fruit on a tree node and runs its energy economy. Energy arrives through
 * receiveEnergy, limited by a sap allowance that refills each frame. A self-rescheduling Wassup
 * timer spends actionCost on the fruit's Action whenever the cooldown has passed. Next, Prev,
 * SwapTo and DelayedSwap all end in SwapFruit, which resets the cooldown and the allowance and
 * replaces the child fruit. Harm, Heal and Conquered track infection, Victory and Defeat events
 * swap or conquer the socket, and Die hands it to physics and destroys it eleven seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/level/tree/fruit/FSocket")]
public class FSocket:Stalk
{
	/// <summary>
	/// Static, so every socket shares and overwrites this polling interval; each Wassup run sets it
	/// from its own actionCooldown.
	/// </summary>
	private static float wassupTime = 0.5f;
	
	public ProtoFruit fruit;
	
	public bool infected;
	public float health = 1.0f;
	public int energy;
	
	/// <summary>
	/// Time of the last successful action, also reset by every fruit swap, so a new fruit starts
	/// with a full cooldown.
	/// </summary>
	public float lastActionTime;
	/// <summary>
	/// Limit on how much energy receiveEnergy may accept; it refills at sap per second up to
	/// maxEnergy and is zeroed on each swap.
	/// </summary>
	public float sapAllowance;
	
	public bool inputDisabled;
	
	public int maxEnergy;
	public int actionCost;
	public float actionCooldown;
	public float resistance;
	public float sap;
	public float actionRange;
	
	/// <summary>
	/// Guards RemoveListeners so the Victory and Defeat handlers are unsubscribed only once.
	/// </summary>
	private bool listenersRemoved;
	private bool dead = false;
	
	private Sprite sprite;
	private Color currentGlowColor = Color.clear;

	public bool isInfectable 
	{
		get {
			// Only uninfected sockets on nodes deeper than generation 15 can be infected.
			return !infected&&panod.generation>15;
		}
	}

	public float cooldown {
		get {
			// Seconds until the next action is allowed, negative once ready. Example: last action
			// at 10, cooldown 3 and time 12 give 1.
			return lastActionTime+actionCooldown-Time.time;
		}
	}
	
	private Color targetGlowColor {
		get {
			Color theColor = Overlord.ME.juiceColors[(int)Juice.Energy];
			// Alpha scales with fill level: at half energy the energy colour's alpha is multiplied
			// by 0.125, at full energy by 0.25.
			theColor.a *= 0.25f*((float)energy/maxEnergy);
			return theColor;
		}
	}


	
	private FruitType delayedSwapType;
	private FruitType _swapType;
	
	public FruitType swapType {
		get {
			return _swapType;
		}
		private set {	
			// Next and Prev can step past the ends of the enum, so the value is reduced with
			// Util.Mod by NUMBER_OF_TYPES before it is stored.
			_swapType = (FruitType)Util.Mod((int)value,ProtoFruit.NUMBER_OF_TYPES);
		}
	}
	
	public PlayerTargetable select 
	{
		get {
			return GetComponent<PlayerTargetable>();
		}
	}

	protected override void Start ()
	{
		Overlord.ME.socketAll.Add(this);
		
		// The Stalk shape values are randomised before base.Start runs.
		lengthRatio = UnityEngine.Random.Range(0.2f,0.8f);
		tiltback = UnityEngine.Random.Range(0.1f,0.4f);
		
		base.Start ();
		
		// The socket rides the tree as a kinematic trigger; Die reverses these three settings so
		// that it falls.
		base.collider.isTrigger = true;
		base.rigidbody.useGravity = false;
		base.rigidbody.isKinematic = true;

		// Creates the first fruit from the current swapType.
		SwapFruit();
		

		Vector4 theUVs = Util.getUVs(1,2,8,8);
		sprite = GameObject.Find("SpriteManAdditive").GetComponent<SpriteManager>().AddSprite(gameObject,3, 3, 
		                                                                         new Vector2(theUVs.x,theUVs.y), new Vector2(theUVs.z,theUVs.w), true);
		// The sprite starts invisible, and Update fades it toward targetGlowColor.
		sprite.SetColor(Color.clear);
		
		// Starts the Wassup loop, which reschedules itself on every run.
		Invoke("Wassup",wassupTime);
		
		// Kill this when the game ends
		GMessenger.AddListener<GameObject>(GameEvent.Victory, OnVictory);
		// Both handlers are unsubscribed in RemoveListeners, which Die calls.
		GMessenger.AddListener<GameObject>(GameEvent.Defeat, OnDefeat);
		
		iTween.PunchRotation(gameObject, Vector3.one*30,3);
	}

	protected override void Update ()
	{
		base.Update ();
		
		RegainSapAllowance();
		
		if (infected) {
			// An infected socket keeps its targeting heat at zero.
			select.heat = 0;
		}
		
		if (fruit) {
			// Each frame the glow moves 10% of the remaining way to the target, so changes ease in
			// over several frames.
			currentGlowColor = Color.Lerp(currentGlowColor,targetGlowColor,0.1f);
			sprite.SetColor(currentGlowColor);
		}
		
		if (select.targetedFor>5) {
		}
	}


	
	protected override void OnDrawGizmos ()
	{
		base.OnDrawGizmos ();
		
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(transform.position,0.1f);
	}
	
	protected override void OnDestroy ()
	{
		if (!dead) {
		}
		
		// Overlord.ME is checked because it may already be gone when the socket is destroyed.
		if (Overlord.ME) {
			Overlord.ME.socketAll.Remove(this);
		}
		sprite.manager.RemoveSprite(sprite);
		// Stops pending Wassup and EnactDelayedSwap calls on this component.
		CancelInvoke();
		base.OnDestroy ();
	}
	
	public void Next() {
		// Steps one type forward, then CheckAvailability keeps stepping forward past types the
		// player may not pick, and only then is the fruit replaced.
		swapType = (FruitType)((int)swapType+1);
		CheckAvailability(1);
		SwapFruit();
	}
	
	public void Prev() {
		// Same as Next but backward: steps back, skips unavailable types going backward, then
		// swaps.
		swapType = (FruitType)((int)swapType-1);
		CheckAvailability(-1);
		SwapFruit();
	}
	
	public void Pinch() {
		fruit.Pinch();
	}
	
	public void SwapTo(FruitType ft) {
		swapType = ft;
		SwapFruit();
	}
	
	public void DelayedResetToDefault(float delay=0.5f) {
		DelayedSwap(FruitType.Default, delay);
	}
	
	public void DelayedSwap(FruitType swapto, float delay=0.5f) {
		delayedSwapType = swapto;
		// Cancelling first means only the most recent delayed request fires.
		CancelInvoke("EnactDelayedSwap");
		Invoke("EnactDelayedSwap",delay);
	}
	
	public void UnloadEnergy(bool rootward=true) {
		// Needs both the parent node and its parent, because the pack is made two levels up; the
		// socket's energy is zeroed once the pack holds it.
		if (energy>0 && panod && panod.panod) {
			// Visual only; DisplayUnload shows nothing for 10 or less.
			DisplayUnload(energy, 10, 100);
			JuicePack juice = JuicePack.Make(panod.panod, Juice.Energy, energy, true);
			juice.rootward = rootward;
			energy = 0;
		}
	}
	
	public void Harm(float infectpower) {
		// Damage is divided by resistance: power 0.5 against resistance 2 removes 0.25, so four
		// hits take full health to zero.
		health -= infectpower/resistance;
		if (health <= 0) {
			// The shake and particles below still play on the hit that conquers.
			Conquered();
		}
		
		// Harming animations.
		iTween.ShakeRotation(gameObject, Vector3.one*30, 4);
		SpriteParticle particle;
		Vector4 theUVs = Util.getUVs(5,2,8,8);
		particle = SpriteParticle.Launch(transform.position,SpriteType.Mul,theUVs,true,true);
		if (particle) {
			particle.size = 0;
			particle.rndAngle = true;
			particle.rotation	= Random.Range(-120,-180);
			particle.grow		= 10;
			particle.growacc	= -2;
			particle.lifeSpan	= 5;
		}
		theUVs = Util.getUVs(1,1,8,8);
		particle = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,true,true);
		if (particle) {
			particle.color		  = Overlord.ME.wormColor; particle.color.a = 1;
			particle.size 		  = 0;
			particle.rndAngle 	  = true;
			particle.rotation	  = -Random.Range(5,15);
			particle.grow		  = 10;
			particle.growacc 	  = -2;
			particle.lifeSpan 	  = 6;
		}
	}
	
	public void Heal(float healpower) {
		health += healpower;
		// Healing clamps at 1, and reaching full health allows player targeting again.
		if (health >= 1.0f) {
			health = 1.0f;
			GetComponent<PlayerTargetable>().allowed = true;
		}
	}
	
	public void Conquered() {
		health = 0;
		infected = true;
		inputDisabled = true;
		
		// Picks one of the hostile types, which fill the last NUMBER_OF_HOSTILE_FRUITS slots of
		// the enum. With 12 types and 3 hostile, Range gives 0 to 2 and the offset of 9 maps that
		// to 9 to 11.
		int theType = UnityEngine.Random.Range(0,ProtoFruit.NUMBER_OF_HOSTILE_FRUITS);
		theType += ProtoFruit.NUMBER_OF_TYPES-ProtoFruit.NUMBER_OF_HOSTILE_FRUITS;

		GMessenger.Broadcast(GameEvent.FruitConquered,gameObject);
		GMessenger.Broadcast(GameEvent.RemoveDialFocus,gameObject);
		
		// SwapTo skips CheckAvailability, so a type the player cannot pick can be set here.
		SwapTo ((FruitType)theType);
	}

	public int receiveEnergy(int amount) {
		// Without a fruit, at maxEnergy or with no allowance left, nothing is taken and the whole
		// amount is returned.
		if (fruit && energy < maxEnergy && sapAllowance>0) {
			// The allowance is truncated to whole units. Example: amount 10 with allowance 3.7
			// takes 3 and returns 7. Energy may pass maxEnergy here; Wassup expels the excess.
			int received = (int)Mathf.Min(amount,sapAllowance);
			energy += received;
			amount -= received;
			sapAllowance -= received;
			
			DisplayReceive(received);
		}
		return amount;
	}
	
	public void Die() {
		dead = true;

		// Physics fun.
		transform.parent = null;
		collider.isTrigger = false;
		rigidbody.useGravity = true;
		rigidbody.isKinematic = false;
		rigidbody.AddForce((Random.onUnitSphere*0.5f+Vector3.up)*5, ForceMode.Impulse);
		rigidbody.AddTorque(Random.onUnitSphere*Random.Range(1.0f,3.0f),ForceMode.Impulse);
		GMessenger.Broadcast(GameEvent.FruitDestroyed,gameObject);
		GMessenger.Broadcast(GameEvent.RemoveDialFocus,gameObject);
		RemoveListeners();
		Shrink(10);
		// Eleven seconds outlasts the ten-second shrink, so the object is removed only after it
		// has scaled to zero.
		Destroy (gameObject,11);
	}
	
	private void Shrink(float time=10) {
		iTween.ScaleTo(gameObject,iTween.Hash("scale",Vector3.zero,"time",time,"easetype",iTween.EaseType.easeInQuad));
	}
	
	private void RemoveListeners() {
		if (!listenersRemoved) {
			listenersRemoved = true;
			GMessenger.RemoveListener<GameObject>(GameEvent.Victory, OnVictory);
			GMessenger.RemoveListener<GameObject>(GameEvent.Defeat, OnDefeat);
		}
	}
	
	private void EnactDelayedSwap() {
		swapType = delayedSwapType;
		SwapFruit();
	}
	
	private void RegainSapAllowance() {
		if (sapAllowance < maxEnergy) {
			// The check comes before the addition, so the allowance can exceed maxEnergy by one
			// frame's gain.
			sapAllowance += sap*Time.deltaTime;
		}
	}
	
	private void Wassup() {
		if (energy > maxEnergy) {
			// Energy above maxEnergy flows back out before any action is considered.
			Expel(energy-maxEnergy);
		}
		
		if (energy >= actionCost && cooldown < 0) {
			// A failed action leaves energy and lastActionTime untouched, so it is retried on the
			// next tick.
			if (AttemptAction()) {
				lastActionTime = Time.time;
				energy -= actionCost;
				Overlord.ME.RequestCensus();
				GMessenger.Broadcast(GameEvent.FruitActed,gameObject);
			}
		}
		
		// Example: actionCooldown 2 gives a 0.5 s tick, actionCooldown 0.2 gives a 0.2 s tick.
		wassupTime = Mathf.Min(actionCooldown,0.5f);
		Invoke("Wassup",wassupTime);
	}
	
	private bool AttemptAction () {
		return fruit.Action();
	}
	
	private void CheckAvailability(int offset=1) {
		// Only the sign is kept, so any positive offset steps forward one type at a time and any
		// negative one steps backward.
		offset = (int)Mathf.Sign(offset);
		int safety = 999;
		
		// Keep stepping while the type is not available to the player
		while (safety<Overlord.ME.fruitCounts[swapType]+1||GameSession.ME.ruleset.GetFruitStat(swapType).nonPlayerControlled) {
			// Each step goes through the swapType setter, which wraps around the ends of the enum.
			swapType = (FruitType)((int)swapType+offset);
		}
	}
	
	private void SwapFruit()
	{
		// Clean runs first so the cooldown restarts and no energy is accepted during the change.
		Clean();
		ProtoFruit[] fruitToSwapWith = transform.GetComponentsInChildren<ProtoFruit>();
		foreach (ProtoFruit disappearingFruit in fruitToSwapWith) {
			// Existing fruit under the socket are told to Disappear rather than being destroyed
			// here.
			disappearingFruit.Disappear();
		}

		ProtoFruit.Make(this,swapType);
		GMessenger.Broadcast(GameEvent.FruitSwapped,this.gameObject);
	}
	
	// Fruit is cleaned for new fruit, so that no more energy out flows or existing actions take place
	private void Clean () {
		lastActionTime = Time.time;
		// With zero allowance receiveEnergy accepts nothing until RegainSapAllowance refills it.
		sapAllowance = 0;
	}
	
	private void Expel (int outamount) {
		if (outamount>0) {
			// Expelled energy is packed at the socket's own node with rootward false, unlike
			// UnloadEnergy, which uses the node two levels up.
			JuicePack.Make(panod,Juice.Energy, outamount, false);
			energy -= outamount;
			Overlord.ME.RequestCensus();
			DisplayUnload(outamount,10,100);
		}
	}
	
	private void DisplayUnload(int amount, int min=10, int max=100) {
		if (amount > min) {
			// Larger amounts lower s and so weaken the growth slowdown. Example: 55 with min 10
			// and max 100 gives InverseLerp 0.5 and s 0.55, so growacc becomes -2.75 and -2.2.
			float s = Mathf.Lerp(1,0.1f,Mathf.InverseLerp(min,max,amount));
			SpriteParticle[] particles = new SpriteParticle[2];
			Vector4 theUVs = Util.getUVs(1,1,8,8);
			particles[0] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,false,true);
			theUVs = Util.getUVs(2,3,4,4);
			particles[1] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,false,true);
			if (particles[0]) {
				particles[0].color		  = Overlord.ME.juiceColors[(int)Juice.Energy];
				particles[0].size 		  = 0;
				particles[0].grow		  = 20;
				particles[0].growacc 	  = -5*s;
				particles[0].lifeSpan 	  = 3;
			}
			if (particles[1]) {
				particles[1].color		  = Overlord.ME.juiceColors[(int)Juice.Energy];
				particles[1].size 		  = 0;
				particles[1].rndAngle 	  = true;
				particles[1].rotation	  = -Random.Range(-30,30);
				particles[1].grow		  = 15;
				particles[1].growacc 	  = -4*s;
				particles[1].lifeSpan 	  = 1;
			}
		}
	}
	
	private void DisplayReceive(int amount=1) {
		SpriteParticle[] particles = new SpriteParticle[1];
		iTween.PunchScale(gameObject, Vector3.one*0.15f, 3);
		for (int i = 0; i < particles.Length; i++)
		{
			Vector4 theUVs = Util.getUVs(1,1,8,8);
			particles[i] = SpriteParticle.Launch(transform.position,SpriteType.Add,theUVs,true,true);
			if (particles[i]) {
				// The particle drifts along the stalk's GetVector direction at speed 0.5.
				particles[i].velocity		= GetVector().normalized*0.5f;
				particles[i].color		    = Overlord.ME.juiceColors[(int)Juice.Energy];
				// Size grows with amount, so 5 units give size 2.
				particles[i].size 		    = 1+amount*0.2f;
				particles[i].rndAngle 	    = true;
				particles[i].rotation	    = Random.Range(5,15);
				particles[i].grow		    = 0;
				particles[i].growacc 	    = -2;
				particles[i].lifeSpan 	    = 1;
			}
		}
	}
	
	private void OnVictory(GameObject dispatcher) {
		inputDisabled = true;
		
		if (gameObject && panod) {
			// Deeper nodes wait longer: generation 20 swaps after 0.4 s and generation 5 after 0.1
			// s.
			DelayedSwap(FruitType.Victor,panod.generation*0.02f);
		}
	}
	
	private void OnDefeat(GameObject dispatcher) {
		// Defeat makes the socket hostile by the same path as losing all health.
		Conquered();
	}
}
