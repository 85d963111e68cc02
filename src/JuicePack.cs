/*
 * A JuicePack is a NodWalker that carries an amount of one Juice kind along the tree. It is drawn
 * as a sprite that grows with the amount and trails particles. Make creates it and sets node, kind
 * and amount before Unity runs Start. There, Setup picks speed, direction, fork limit and sprite
 * for the kind, and then base.Start begins walking. Each OnContinue schedules Act half a step
 * later; Act offers the amount to the current nodule and breaks the pack once it is empty. What
 * remains on Break, or on reaching the first nodule rootward, goes into the Overlord stores.
 */
using UnityEngine;
using System.Collections.Generic;

public class JuicePack : NodWalker
{
	/// <summary>
	/// Shared by all packs; each Start increments it so every object gets a distinct name.
	/// </summary>
	public static uint ID = 0;
	public JuicePack ()
	{
		}
		public Juice juice;
	public int amount;
	/// <summary>
	/// Set by Make; the first OnContinue, which runs inside base.Start, clears it and schedules no
	/// Act.
	/// </summary>
	bool skipFirstAct;
	Sprite sprite;
	float minSSize;
	float maxSSize;
	float sprRotation;
	
	bool mayUnloadRootward = true;
	bool mayUnloadBranchward = true;
	/// <summary>
	/// Picks the flag for the current direction; Setup sets both flags true for every kind.
	/// </summary>
	bool unloadViable {
		get {
			if (rootward)
				return mayUnloadRootward;
			return mayUnloadBranchward;
			}
				}

public float stepCost = .05f; 
	Vector3 velocity;
	Vector3 movetarget;

	/// <summary>
	/// Act runs halfway between two steps.
	/// </summary>
	float actTime {
		get { return stepTime / 2; }
	}

	public override void Start ()
	{
		// Setup must run before base.Start, since Continue there reads rootward and turnback,
		// which Setup sets per kind.
		Setup ();
		base.Start ();
		
		ID++;
		name = "Juice" + ID + "_" + juice.ToString ();
		
		gameObject.layer = LayerMask.NameToLayer ("TransparentFX");
		
		stepCost = Overlord.ME.levelstats.enStepCost;
		
		Overlord.ME.juicepackAll.Add (this);
		GMessenger.AddListener <GameObject> (GameEvent.Victory, OnVictory);
		GMessenger.AddListener <GameObject> (GameEvent.Defeat,OnDefeat);
	}

	public override void Update ()
	{
		base.Update ();
		
		// Heads for the parent end of the nodule when rootward and for its current end otherwise.
		if (nCurrent)
			movetarget = rootward ? nCurrent.start : nCurrent.currentEnd;
		
		transform.position = Vector3.SmoothDamp (transform.position, movetarget, ref velocity, stepTime);
		
		// Mathf.Lerp clamps, so packs of 50 or more stay at maxSSize; a Nutrient pack of 25 gets 2
		// + 0.5 * 4 = 4.
		float ssize = Mathf.Lerp (minSSize, maxSSize, amount / 50f);
		
		if (sprite != null) {
			sprite.SetSizeXY (ssize, ssize);
			
			sprite.bbRotation += sprRotation * Time.deltaTime;
		}
	}

	public override void OnFork (List<Nodule> others)
	{
		//forks
		if (amount > 2) {
			// Packs of 2 or less never split; the new pack starts on a random one of the other
			// children.
			Nodule n = others [Random.Range (0, others.Count)];
			
			// Half, rounded down, moves to the new pack: 7 gives away 3 and keeps 4.
			int transfer = amount / 2;
			Make (n, juice, transfer);
			amount = amount - transfer;
			
			usedForks++;
		}
	}

	public override void OnContinue ()
	{
		//checkvictory
		if (nCurrent == Overlord.ME.firstNod && rootward) {
			
			// Delivery at the first nodule: the whole amount goes to the store for its kind, and
			// the census is refreshed.
			switch (juice) {
			
			case Juice.Nutrient:
				Overlord.ME.storedNutrients += amount;
				
				break;
			
			case Juice.Energy:
				Overlord.ME.storedEnergy += amount;
				
				break;
			
			case Juice.Poison:
				Overlord.ME.storedPoison += amount;
				
				break;
				
			case Juice.Victory:
				Overlord.ME.nectar += amount;
				
				break;
			}
			// With amount at 0, the next Act breaks the pack unless it returns early.
			amount = 0;
			
			Overlord.ME.RequestCensus ();
		}
		
		if (skipFirstAct) {
			skipFirstAct = false;
			return;
		}
		
		Invoke ("Act", actTime);
	}

	public override void Break ()
	{
		base.Break ();
		
		// Deposits what is left, so a pack broken mid-walk still credits its store; Act calls this
		// once amount reaches 0.
		switch (juice) {
		
		case Juice.Nutrient:
			
			Overlord.ME.storedNutrients += amount;break;
		
		case Juice.Energy:
			
			Overlord.ME.storedEnergy += amount;break;
		
		case Juice.Poison:
			
			Overlord.ME.storedPoison += amount;break;
		
		case Juice.Victory:
			
			Overlord.ME.nectar += amount;break;
		}
		
		amount = 0;
		
		Destroy (gameObject);
	}

	public override void DeadEnd ()
	{
		// Setup gives only Nutrient packs turnback false, so Step sends them here. A nutrient pack
		// at a tip stays there and retries each stepTime, unloading in each Act, until the tip is
		// poisoned; then turnback is true and the next Step reverses it rootward.
		switch (juice) {
		
		case Juice.Nutrient:
			
			bool turn = false;
			if (!nCurrent.isMature) {
				turn = false;
			}
			if (nCurrent.poisoned) {
				turn = true;
			}
			
			turnback = turn;
			Resume (turn);
			
			break;
		}
	}

	public override void OnDrawGizmos ()
	{
		switch (juice) {
		case Juice.Nutrient:
			Gizmos.color = Color.green;
			break;
		
		case Juice.Energy:
			Gizmos.color = Color.blue;
			break;
		
		case Juice.Poison:
			Gizmos.color = Color.magenta;
			break;
		}
		
		Gizmos.DrawWireSphere (transform.position, 0.3f);
	}

	public override void OnDestroy ()
	{
		if (sprite != null)
			sprite.manager.RemoveSprite (sprite);
		
		if (Overlord.ME != null)
		Overlord.ME.juicepackAll.Remove (this);
		GMessenger.RemoveListener <GameObject> (GameEvent.Victory, OnVictory);
		GMessenger.RemoveListener <GameObject> (GameEvent.Defeat,OnDefeat);
		
		base.OnDestroy ();
	}

	/// <summary>
	/// Fields set here are in place before Unity calls Start, and Setup needs nCurrent.
	/// </summary>
	public static JuicePack Make (Nodule nod, Juice juice, int amount = 1, bool skipfirstact = false)
	{
		GameObject go = new GameObject ();
		JuicePack jp = go.AddComponent <JuicePack> ();
		
		jp.nCurrent = nod;
		jp.juice = juice;
		jp.name += juice.ToString ();
		
		jp.amount = amount;
		
		jp.skipFirstAct = skipfirstact;
		
		return jp;
	}

	void Setup ()
	{
		// Starts at the end it leaves from, opposite to where Update moves it.
		transform.position = rootward ? nCurrent.currentEnd : nCurrent.start;
		
		Vector4 uvs = Util.getUVs (1, 1, 4, 4);
		
		SpriteManager sman = SpriteParticle.MAN_ADD;
		
		switch (juice) {
		
		case Juice.Nutrient:
			uvs = Util.getUVs (5, 2, 8, 8);
			
			turnback = false;
			
			stepTime = 0.5f;
			
			minSSize = 2;
			maxSSize = 6;
			sprRotation = -360;
			maxForks = 3;
			
			mayUnloadRootward = true;
			mayUnloadBranchward = true;
			
			break;
		case Juice.Energy:
			uvs = Util.getUVs (1, 1, 8, 8);
			
			turnback = true;
			
			stepTime = 0.5f;
			
			minSSize = 0.1f;
			maxSSize = 2f;
			sprRotation = 0f;
			maxForks = 1;
			
			mayUnloadRootward = true;
			mayUnloadBranchward = true;
			
			break;
		case Juice.Poison:
			uvs = Util.getUVs (4, 1, 8, 8);
			
			turnback = true;
			
			stepTime = 0.4f;
			
			minSSize = 4;
			maxSSize = 8;
			maxForks = 0;
			
			mayUnloadRootward = true;
			mayUnloadBranchward = true;
			
			sman = SpriteParticle.MAN_MUL;
			
			break;
		
		case Juice.Victory:
			uvs = Util.getUVs (4, 1, 8, 8);
			
			turnback = true;
			// Victory packs start rootward to carry nectar to the first nodule.
			rootward = true;
			stepTime = 0.2f;
			
			minSSize = 1.5f;
			maxSSize = 5f;
			maxForks = 0;
			
			mayUnloadRootward = true;
			mayUnloadBranchward = true;
			
			sman = SpriteParticle.MAN_ADD;
			
			break;
		}
		
		sprite = sman.AddSprite (gameObject, minSSize, minSSize, new Vector2 (uvs.x, uvs.y), new Vector2 (uvs.z, uvs.w), true);
		sprite.SetColor (Overlord.ME.juiceColors [(int)juice]);
		
		// Starts the self-rescheduling particle loop.
		Emit ();
	}

	/// <summary>
	/// Runs half a step after each OnContinue. A rootward poison pack on an unpoisoned nodule turns
	/// branchward when takenSteps is a multiple of 10.
	/// </summary>
	void Act ()
	{
		//turn off alfPlants
		if (juice == Juice.Poison && rootward && takenSteps % 10 == 0 && !nCurrent.poisoned)
			rootward = false;
		
		//Stopm growth after victory
		if (juice == Juice.Nutrient && !Overlord.ME.newGrowthAllowed && nCurrent.isTerminal) {
			// A nutrient pack at a tip reverses and skips unloading once new growth is no longer
			// allowed.
			rootward = true;
			return;
		}
		
		if (juice == Juice.Energy) {
			// With stepCost 0.05 this is 20, so an energy pack loses one unit whenever takenSteps
			// is a multiple of 20.
			int stepscalc = (int)(1 / stepCost);
			if (takenSteps % stepscalc == 0)
				amount--;
			
			Overlord.ME.RequestCensus ();
		}
		
		if (unloadViable && amount > 0) {
			// receiveJuice returns what the nodule did not take, so a change means something was
			// delivered; poison then sends the next Step to the parent.
			int remains = nCurrent.receiveJuice (juice, amount);
			
			if (remains != amount) {
				amount = remains;
				Overlord.ME.RequestCensus ();
				
				if (juice == Juice.Poison)
					nNext = nCurrent.panod;
				
			}
		}
		
		// Empty packs break, which also destroys the object.
		if (amount <= 0) {
			Break ();
			
			return;
		}
	}

	void Emit ()
	{
		// Each kind sets its own delay before the next Emit; Victory falls to default and stops
		// the loop.
		float wait = .2f;
		
		SpriteParticle sp;
		switch (juice) {
		case Juice.Nutrient:
			sp = SpriteParticle.Launch (transform.position + Random.insideUnitSphere * 0.5f, SpriteType.Add, Util.getUVs (4, 2, 4, 4));
			wait = Random.Range (0.4f, 0.8f);
			
			if (sp) {
				sp.size = 1;
				sp.alphaease = SpriteParticle.AlphaEase.Tent;
				sp.grow = Random.Range (0.6f, 0.8f);
				sp.growacc = -0.2f;
				sp.color = Overlord.ME.juiceColors [(int)Juice.Nutrient];
				sp.color.a *= 0.5f;
			}
			
			// About one call in ten plays the grow sound; the int Random.Range gives -5 to 4, so
			// pitch runs from 0.5 to 1.4.
			if (Random.value < 0.1)
				AudioManager.Play (AClips.ME.branchGrow, transform, 1, 1 + Random.Range (-5, 5) * 0.1f);
			
			break;
		case Juice.Energy:
			
			sp = SpriteParticle.Launch (transform.position + Random.insideUnitSphere * 0.1f, SpriteType.Add, Util.getUVs (6, 2, 8, 8));
			wait = Random.Range (0.2f, 0.4f);
			// More juice emits faster: 0 gives 0.5 s, 25 gives 0.3 s, and 50 or more gives 0.1 s.
			wait = Mathf.Lerp (0.5f, 0.1f, amount / 50f);
			
			if (sp) {
				sp.size = 0.2f;
				sp.velocity = Random.insideUnitSphere * 0.1f;
				sp.alphaease = SpriteParticle.AlphaEase.Tent;
				sp.color = Overlord.ME.juiceColors [(int)Juice.Energy];
			}
			
			break;
		case Juice.Poison:
			
			wait = Random.Range (0.05f, 0.1f);
			
			sp = SpriteParticle.Launch (transform.position + Random.insideUnitSphere * 0.2f, SpriteType.Alf, Util.getUVs (1, 3, 8, 8));
			if (sp) {
				sp.size = Random.Range (0.5f, 1);
				sp.velocity = Random.insideUnitSphere * 0.5f;
				sp.grow = 4;
				sp.growacc = -2;
				sp.color = Color.grey;
			}
			
			// Only about 35% of calls add the second, multiplied particle.
			if (Random.value < 0.65f)
				break;
			
			SpriteParticle adp = SpriteParticle.Launch (transform.position, SpriteType.Mul, Util.getUVs (4, 1, 8, 8));
			
			if (adp) {
				adp.size = 0;
				adp.velocity = Random.insideUnitSphere * 0.1f;
				adp.rndAngle = true;
				adp.grow = 6;
				adp.growacc = -1f;
				adp.color = Color.white;
			}
			
			break;
		default:
			return;
		}
		
		if (sp) {
			sp.rndAngle = true;
			sp.rotation = Random.Range (3f, 24f);
			sp.lifeSpan = Random.Range (1f, 3f);
		}
		
		Invoke ("Emit", wait);
	}

	void OnVictory (GameObject dispatcher)
	{
		// Zeroing makes the next Act break the pack.
		amount = 0;
	}

	void OnDefeat (GameObject dispatcher)
	{
		// Zeroing makes the next Act break the pack.
		amount = 0;
	}
}
