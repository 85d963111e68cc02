/*
 * Gates sit on tips of the Nodule tree and take turns between a quiet countdown and a wave of
 * spawns. The static ALL list links them: the first gate to start runs PlaceAll every 2 seconds
 * for every gate, each wave's credit is split by the gate count, and NEXT_WAVE_ETA reads all
 * countdowns. The countdown pauses while a gate is sealed or spawning, and the gate is revealed
 * once less than 18 seconds remain. When the countdown reaches zero, WaveBegin starts a Spawn loop
 * that spends credit until it runs out; WaveEnd then resets the countdown to the hiatus, conceals
 * the gate and flags it for relocation.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/level/enemy/WormGate")]
public class WormGate : MonoBehaviour
{
	public static List<WormGate> ALL = new List<WormGate>();
	/// <summary>
	/// The gate that owns the PlaceAll repeat; OnDestroy clears it, and the next gate to start
	/// takes the role.
	/// </summary>
	static WormGate FIRSTBORN = null;
	static float CHECK_RATE = 2;
	static float REVEAL_TIME = 18;
	/// <summary>
	/// Soonest countdown among all gates, or positive infinity when there are none.
	/// </summary>
	public static float NEXT_WAVE_ETA {
		get{
			float min = float.PositiveInfinity;
			for(int i=0;i<ALL.Count;i++){
				min = Mathf.Min(min, ALL[i].timeToNextWave);
			}
			return min;
		}
	}
	public List<StatWave> waves = new List<StatWave>();
	
	public Nodule nod;
	private LineRenderer line;
	public bool forceRelocation;
	private Nodule[] path;
	
	public Overlord boss {
		get{
		 	return Overlord.ME;
		}
	}
	/// <summary>
	/// A place is valid only on a terminal nodule that no other gate holds.
	/// </summary>
	public bool validPlace {
		get{
			if(nod==null)
				return false;
			if(!nod.isTerminal)
				return false;
			if(CheckSame())  // new placement conflicts with another gate
				return false;
			return true;
		}
	}
	public int waveCount = 0;
	public float spawnCredit = 0;
	public float hiatus = 0;
	public bool isSealed = false;
	public float lastWaveEnd = 0;
	public float timeToNextWave = 0;
	private float firstOpening = 30;
	public float spawnRatio = 1;
	public bool isRevealed = true;
	/// <summary>
	/// A pending Spawn invoke exists for the whole wave, so this doubles as the in-wave flag.
	/// </summary>
	private bool isSpawning {
		get{return IsInvoking("Spawn");}
	}
	private int _waveIndex = 0;
	public int waveIndex {
		get{ return _waveIndex;}
		// Start sets -1 and WaveBegin increments before currentWave is read, so with the wrap
		// applied on each set the first wave played is index 0.
		set{ _waveIndex = Util.Mod(value, waves.Count); }
	}
	private StatWave currentWave {
		get{ return waves[waveIndex]; }
	}

	void Start(){
		ALL.Add(this);
		line = transform.Find("Path").GetComponent<LineRenderer>();
		if(FIRSTBORN==null){
			InvokeRepeating("PlaceAll",CHECK_RATE,CHECK_RATE);
			FIRSTBORN = this;
		}
		waveIndex = -1;
		// WaveEnd copies hiatus into timeToNextWave, so both are set first. WaveEnd also conceals
		// the gate and sets forceRelocation, so the first PlaceAll places it.
		hiatus = timeToNextWave = firstOpening;
		WaveEnd();
		DisableParticleSystems();
		EmitAll();
		GMessenger.AddListener(GameEvent.UnsealGates,OnUnseal);
		GMessenger.AddListener(GameEvent.SealGates,OnSeal);
	}
	void Update()
	{
		if(!isSealed && !isSpawning)
		{
			timeToNextWave-=Time.deltaTime;
		}
		if(timeToNextWave < REVEAL_TIME && !isRevealed)
		{
			Reveal();
		}
		if(timeToNextWave <= 0 && !isSealed && !isSpawning)
		{
			WaveBegin();
		}
	}
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;		
		Gizmos.DrawWireSphere(transform.position,3);
	}
	
	void OnDestroy(){
		if(FIRSTBORN==this){
			CancelInvoke("PlaceAll");
			FIRSTBORN = null;
		}
		ALL.Remove(this);
	}
	// Computer work ==========================================================
	public static void Make(StatGate stats){
		// Start runs after Make returns, so Start sees the configured waves and firstOpening; the
		// parameterless Make keeps the prefab's values.
		Transform newone = Instantiate(Overlord.ME.gateFab) as Transform;
		newone.name = "WormGate";
		WormGate newgate = newone.GetComponent<WormGate>();
		newgate.waves = stats.waves;
		newgate.firstOpening = stats.firstOpening;
	}
	public static void Make(){
		Transform newone = Instantiate(Overlord.ME.gateFab) as Transform;
		newone.name = "WormGate";
	}
	
	void OnUnseal(){		
		if(isSealed)
		{
		isSealed = false;
			// WaveEnd puts the countdown at exactly 18, which is not below REVEAL_TIME, so the
			// reveal comes on the next tick and the wave comes 18 seconds later.
			hiatus = REVEAL_TIME;
			WaveEnd();
			Debug.Log("GATE "+ALL.IndexOf(this)+" unsealed");
		}
		else Debug.Log("GATE "+ALL.IndexOf(this)+" was already unsealed");

	}
	void OnSeal(){
		isSealed = true;
		// WaveEnd cancels any wave in progress, and the sealed flag then freezes the countdown.
		WaveEnd();
		Debug.Log("GATE "+ALL.IndexOf(this)+" sealed");

	}
	
	// Emitting ---------------------------------------------------------------
	void Emit(int partype = 0, float chance = 1){
		if( UnityEngine.Random.value > chance )return;
		switch(partype)
		{
		case 0: // steam
			SpriteParticle part;
			Vector4 uv = Util.getUVs(1,1,4,4);
			part = SpriteParticle.Launch(transform.position+UnityEngine.Random.insideUnitSphere*0.5f,SpriteType.Alf,uv,true,true);
			if(part){
			 	part.velocity = UnityEngine.Random.insideUnitSphere*0.1f;
				part.color = new Color(0.75f,0.75f,0.75f,0.2f);
				part.alphaease = SpriteParticle.AlphaEase.Tent;
				part.size = UnityEngine.Random.Range(1f,4f);
				part.rndAngle = true;
				part.rotation = UnityEngine.Random.Range(-5,15);
				part.lifeSpan = UnityEngine.Random.Range(3,6);
				
			}
			break;
		case 1: // sparks
			uv = Util.getUVs(1,4,4,4);
			SpriteType stype = UnityEngine.Random.value<0.7?SpriteType.Alf:SpriteType.Manhattan;
			part = SpriteParticle.Launch(transform.position+Random.insideUnitSphere*0.1f,stype,uv,true,true);
			if(part)
			{
				part.velocity = UnityEngine.Random.insideUnitSphere*0.1f;
				part.color = new Color(0.75f,0f,0f,1f);
				part.color.a = 0.5f;
				part.alphaease = SpriteParticle.AlphaEase.Tent;
				part.size = UnityEngine.Random.Range(0.5f,2f);
				part.grow = UnityEngine.Random.Range(1,2f);
				part.rndAngle = true;
				part.rotation = UnityEngine.Random.Range(-5,15);
				part.lifeSpan = UnityEngine.Random.Range(3,6);
			}
			break;
		case 2: // blue glow
			uv = Util.getUVs(3,1,8,8);
			part = SpriteParticle.Launch(transform.position+UnityEngine.Random.insideUnitSphere*0.1f,SpriteType.Mul,uv,true,true);
			if(part){
				part.transform.parent = transform;
				part.alphaease = SpriteParticle.AlphaEase.Tent;
				part.size = UnityEngine.Random.Range(1,2f);
				part.grow = 0.1f;
				part.lifeSpan = UnityEngine.Random.Range(3,6);
			}
			break;
		case 3: // circulatory red glow
			uv = Util.getUVs(5,2,8,8);
			part = SpriteParticle.Launch(transform.position+UnityEngine.Random.insideUnitSphere*0.1f,SpriteType.Mul,uv,true,true);
			if(part){
				part.alphaease = SpriteParticle.AlphaEase.Tent;
				part.size = 0;
				part.grow = UnityEngine.Random.Range(1,2f);
				part.rndAngle = true;
				part.rotation = UnityEngine.Random.Range(-120,-180);
				part.lifeSpan = UnityEngine.Random.Range(2,4);
			}
			break;
		default: break;
		}
	}
	
	void EmitAll(){
		// Rescheduling comes first, so the loop runs every 0.1 seconds for the gate's life; at
		// chance 0.5 that is about 5 steam and 5 glow particles a second while revealed.
		Invoke("EmitAll",0.1f);
		if(isRevealed)
		{
			Emit(0,0.5f); // steam
			Emit(2,0.5f); // blue glow
			light.intensity = 1;
			line.enabled = true;
			if(isSpawning)
			{
				Emit(1,0.5f); // sparks
				Emit(3,0.1f); // spiral
				light.intensity = 3;
			}
		}
		else
		{
			light.intensity = 0;
			line.enabled = false;
		}
	}
	
	void DisableParticleSystems(){
		transform.Find("Shards").gameObject.active = false;
		transform.Find("Center").gameObject.active = false;
		transform.Find("Halo").gameObject.active = false;
	}
	
	void SetLooks(){
		ParticleEmitter shards = transform.Find("Shards").particleEmitter;
		ParticleEmitter center = transform.Find("Center").particleEmitter;
		ParticleEmitter halo = transform.Find("Halo").particleEmitter;
		ParticleAnimator haloAnim = halo.gameObject.GetComponent<ParticleAnimator>();
		if(isRevealed)
		{
			center.minEmission = center.maxEmission = 1;
			halo.minEmission = halo.maxEmission = 0;
			halo.minSize = 1;
			halo.maxSize = 2;
			haloAnim.sizeGrow = 0;
			shards.minEmission = 5;
			shards.maxEmission = 10;
			light.intensity = 1;
			line.enabled = true;
			if(isSpawning)
			{
				halo.minEmission = halo.maxEmission = 3;
				halo.minSize = 2;
				halo.maxSize = 4;
				haloAnim.sizeGrow = 0.2f;
				center.minEmission = 2;
				center.maxEmission = 3;
				light.intensity = 3;
			}
		}
		else
		{
			center.maxEmission = center.minEmission = 0;
			halo.maxEmission = halo.minEmission = 0;
			shards.maxEmission = shards.minEmission = 0;

			light.intensity = 0;
			line.enabled = false;	
		}
	}

	// Revealed and Concealed -------------------------------------------------
	void Reveal(){
		isRevealed = true;
		SetLooks();
	}
	
	void Conceal(){
		isRevealed = false;
		SetLooks();
	}

	// Waves ------------------------------------------------------------------
	void WaveBegin(){
		waveCount++;
		waveIndex++;
		// For example, biohazzard 100, creditratio 0.6 and 3 gates give 20 credit, with any
		// fraction truncated.
		float credit = boss.biohazzard;
		credit*=currentWave.creditratio;
			credit/=ALL.Count;
		// This wave's hiatus becomes the countdown once the wave ends.
		hiatus = currentWave.hiatus;
		spawnCredit = (int)credit;
		// Spawn runs before SetLooks, so the spawning look applies unless the first enemy already
		// spent all credit.
		Spawn();
		SetLooks();
		AudioManager.Play(AClips.ME.gateOpening, transform, 1f, 1f+(Random.Range(-4,1)*0.1f ), 0f, 2f, 1000f, false );
		GMessenger.Broadcast<GameObject>(GameEvent.WaveBegan,gameObject);
	}
	
	void WaveEnd(){
		CancelInvoke("Spawn");
		CancelInvoke("WaveEnd");
		SetLooks();
		lastWaveEnd = Time.time;
		timeToNextWave = hiatus;
		forceRelocation = true;
		Conceal();
	}
	
	void Spawn(){
		// Without a nodule no enemy is made and no credit is spent, and Spawn retries in
		// CHECK_RATE seconds.
		float cd = CHECK_RATE;
		EnemyType et = GetSpawnType();
		StatEnemy stat = GameSession.ME.ruleset.GetEnemyStat(et);
		
		if(nod)
		{
			Enemy.Make(nod,et);
			
			spawnCredit-= stat.spawncost;
			// For example, cooldown 1.5 with spawnRatio 1 and wave spawnratio 0.5 gives 0.75
			// seconds.
			cd = stat.spawncooldown*spawnRatio*currentWave.spawnratio;
			// The last enemy can overdraw: with 1 credit left, an enemy costing 3 still spawns
			// before the wave ends.
			if(spawnCredit <=0 )
			{
				GMessenger.Broadcast<GameObject>(GameEvent.WaveEnded,gameObject);
				WaveEnd();
				return;
			}
		}
		Invoke("Spawn",cd);
	}
	
	EnemyType GetSpawnType(){
		return (EnemyType)Util.WeightedPick(currentWave.weights);
	}
	
	
	// Relocation -------------------------------------------------------------
	
	void Place(Nodule newnod){
		nod = newnod;
		// The path's nodule middles are smoothed into the line; if GetSplineVertices returns null,
		// the previous line stays.
		path = nod.GetChain(true,nod.generation);
		transform.position = nod.end;
		transform.rotation = Quaternion.LookRotation(nod.vector);
		{ // render the path
			int i;
			Vector3[] points = new Vector3[path.Length];
			for(i=0;i<path.Length;i++)
			{
				points[i] = path[i].middle;
			}
			points = Util.GetSplineVertices(points,3,false);
			if(points!=null)
			{
				line.SetVertexCount(points.Length);
				for(i=0;i<points.Length;i++)
				{
					line.SetPosition(i,points[i]);
				}
			}
		}
	}
	bool CheckSame(){
		for(int i=0;i<ALL.Count;i++){
			if(ALL[i]!=this && nod == ALL[i].nod)
				return true;
		}
		return false;
	}
	private void RequestRelocation(){
		// With nod cleared, PlaceAll hands this gate a new tip, and Spawn idles in the meantime.
		nod = null;
		forceRelocation = false;
	}
	
	void PlaceAll(){
		bool somegone = false;
		List<Nodule> terms = Nodule.GetTerminals(true);
		// Keeps only the newest tips (the list runs newest first), as many as there are gates; e.g.
		// 10 tips and 3 gates leaves the first 3.
		if(terms.Count>ALL.Count)
			terms.RemoveRange(ALL.Count,terms.Count-ALL.Count);
		if(terms.Count<1)
			return;
		foreach(WormGate one in ALL){
			// Gates on invalid or flagged places are cleared.
			if(!one.validPlace||one.forceRelocation)
			{
				one.RequestRelocation();
				somegone = true;
			}
			// Gates far behind the newest tip are cleared too; with newest generation 10, a gate
			// at generation 4 moves.
			if(one.nod&&one.nod.generation<terms[0].generation/2)
			{
				one.RequestRelocation();
				somegone = true;
			}
		}
		
		if(somegone)
		{
			// Occupied tips are removed, then free tips are dealt out at random; gates left
			// without one wait for the next run.
			foreach(WormGate other in ALL){
				terms.Remove(other.nod);
			}
			foreach(WormGate one in ALL){
				if(one.nod==null&&terms.Count>0)
				{
					int i = Random.Range(0,terms.Count);
					one.Place(terms[i]);
					terms.Remove(one.nod);
				}
			}
		}
	}
}
