/*
 * Drives one enemy from spawn to removal. On Start it loads its stats from the ruleset by
 * enemytype, joins Overlord's enemy list, attaches a sprite tinted with the worm colour and
 * listens for Victory and Defeat. Update ends it through expiry or zero health, and touching an
 * infectable socket harms the socket and burrows the enemy away. Every ending goes through Die,
 * which strips status effects, drops the listeners, shrinks the object and destroys it one second
 * after the shrink ends; Fall adds a physics tumble before Die.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
	/// <summary>
	/// Make sets this right after Instantiate and before Start runs, so Setup reads the chosen
	/// type.
	/// </summary>
	public EnemyType enemytype;
	public float lifeSpan;
	public bool invincible;
	public bool fallen;
	
	public float spawnCost = 1;
	public float spawnCooldown = 1;
	
	/// <summary>
	/// Setup clears this for fleas and OnVictory clears it for all, which lets lifeSpan expire
	/// them.
	/// </summary>
	public bool immortal = true;
	public float health=1;
	public float resist=1;
	public int poison=1;
	public float infect=1;
	public float spriteSize=1;
	
	private EMoveCrawl crawl;
	
	private float selectVal;
	private Sprite sprite;
	
	/// <summary>
	/// Enemies without EMoveCrawl need only a positive infect, crawlers must also have taken more
	/// than 5 steps, and fallen enemies never infect.
	/// </summary>
	public bool canInfect
	{
		get
		{
			if(fallen)return false;
			if(!crawl)
				return infect>0;
			else
				return infect>0&&crawl.takenSteps>5;
		}
	}

	public bool selected
	{
		get
		{
			return GetComponent<PlayerTargetable>().targeted;
		}
	}

	void Start(){
		// Setup runs first because it sets spriteSize, which the sprite below is built with.
		Setup();
		
		Overlord.ME.enemyAll.Add(this);
		Overlord.ME.UpdateRecordEnemyCount();
		
		Vector4 uvs = Util.getUVs(2,2,8,8);
		sprite = SpriteParticle.MAN_ADD.AddSprite(gameObject,spriteSize,spriteSize, new Vector2(uvs.x,uvs.y), new Vector2(uvs.z,uvs.w), true);
		sprite.SetColor(Overlord.ME.wormColor);
		// Stays null for enemies without EMoveCrawl, such as fleas; canInfect tests for that.
		crawl = GetComponent<EMoveCrawl>();
		
		GMessenger.AddListener<GameObject>(GameEvent.Victory, OnVictory);
		GMessenger.AddListener<GameObject>(GameEvent.Defeat, OnDefeat);
	}
	
	void Update () {
		if(!fallen)
		{
			lifeSpan-=Time.deltaTime;
			// Expiry is tested before health, so an enemy that expires at zero health in the same
			// frame is not counted as slain.
			if(lifeSpan <= 0f && !immortal) // out of juice
			{				
				FallDueToExpire();
				return;
			}
			else if(health <= 0f && !invincible) // killed
			{
				FallDueToDamage();
				return;
			}
		}
		// Integer Random.Range excludes its maximum, so the pitch is 0.5 to 1.4 in steps of 0.1.
		if(Random.value<0.00001f){
			AudioManager.Play(AClips.ME.wormBuzz, transform.position, 1f, 1f+(Random.Range(-5,5)*0.1f ), 0f, 1f, 10f, false );
		}
	}
	
	void OnTriggerEnter (Collider other) {
		if(canInfect)
		{
			FSocket fs = other.GetComponent<FSocket>();
			if(fs && fs.panod && !fs.infected && fs.isInfectable)
			{
				fs.Harm(infect);
				Burrow();
			}
		}
	}
	
	void OnDestroy(){
		if(sprite!=null)
			sprite.manager.RemoveSprite(sprite);
		if(Overlord.ME)
			Overlord.ME.enemyAll.Remove(this);
	}
	
	//computer work ------------------------------------------------------------
	
	public static Enemy Make(Nodule where, EnemyType what){
		// The prefab is picked by the enum's integer value, so enemyFabs must be ordered like
		// EnemyType. Fleas are placed at the nodule's currentEnd, while every other type is handed
		// to its EMoveCrawl as the starting nodule.
		Enemy[] enemyfabs = GameObject.Find("Overlord").GetComponent<Overlord>().enemyFabs;
		Enemy enemy = Instantiate(enemyfabs[(int)what]) as Enemy;
		enemy.enemytype = what;
		switch(what)
		{
		case EnemyType.Flea:
			enemy.transform.position = where.currentEnd;
			break;
		default:
			enemy.GetComponent<EMoveCrawl>().nCurrent = where;
			break;
		}
		return enemy;
	}
	
	void Setup(){
		name = "Enemy: "+enemytype.ToString();
		StatEnemy s = GameSession.ME.ruleset.GetEnemyStat(enemytype);
		
		spawnCost = s.spawncost;
		spawnCooldown = s.spawncooldown;
		infect = s.infect;
		poison = s.poison;
		resist = s.resist;
		// The random factor is capped at 0.9, so time stays between 0.1 and 1.9 times movetime;
		// with movetime 2 and deviation 0.5 it falls between 1 and 3.
		float time = s.movetime*(1f+Random.Range(-1f,1f)*Mathf.Min(s.movetimedeviation,0.9f));
		
		switch(enemytype){
		case EnemyType.Maggot:
			GetComponent<EMoveCrawl>().stepTime = time;
			spriteSize = 2;
			break;
		case EnemyType.Mealworm:
			GetComponent<EMoveCrawl>().stepTime = time;
			GetComponent<EMoveCrawl>().cpsPerNod = 9;
			spriteSize = 1.5f;
			break;
		case EnemyType.Flea:
			GetComponent<EMoveBuzz>().replotTime = time;
			GetComponent<EMoveBuzz>().restRatio = time*0.2f;
			spriteSize = 0.75f;
			// With integer bounds this yields 120 to 239 seconds.
			lifeSpan = Random.Range(120,240);
			immortal = false;
			break;
		case EnemyType.Camoubug:
			GetComponent<EMoveCrawl>().stepTime = time;
			GetComponent<EMoveCrawl>().cpsPerNod = 9;
			spriteSize = 1.5f;
			break;
		case EnemyType.Rhino:
			GetComponent<EMoveCrawl>().stepTime = time;
			spriteSize = 3;
			break;
		default:
			break;
		}
		gameObject.AddComponent<StatusEnemySlow>();
	}

	public void FallDueToLostFooting ()
	{
		// A crawler that burrowed at the root has already fallen: no flea release, no kill.
		if(fallen)return;
		// The spawner gets 30 minus the steps taken, so a crawler that falls after 12 steps adds
		// 18 fleas.
		if(GetComponent<FleaSpawner>())
			GetComponent<FleaSpawner>().Release(30-crawl.takenSteps);
		Fall();
		Overlord.ME.levelRecord.enemiesSlain++;
	}
	
	public void FallDueToExpire ()
	{
		Fall();
	}
	
	public void FallDueToDamage ()
	{
		Fall();
		Overlord.ME.levelRecord.enemiesSlain++;
	}
	
	/// <summary>
	/// Power is divided by resist, so power 1 against resist 2 removes 0.5 health; death is
	/// detected in the next Update.
	/// </summary>
	public void Hit(float power = 1)
	{
		health-= power/resist;
		iTween.PunchScale(gameObject,Vector3.one, 1f);
	}
	
	/// <summary>
	/// The fallen guard makes repeat calls do nothing. The trigger becomes a solid collider,
	/// physics takes over, and the impulse's upward part lies between 2.5 and 7.5.
	/// </summary>
	public void Fall(){
		if(!fallen)
		{
			fallen = true;
			if(transform)
			{
				AudioManager.Play(AClips.ME.wormScream, transform, 1f, 1f+(Random.Range(-5,5)*0.1f ), 0f, 1f, 3f, false );
			}
			if(GetComponent<FleaBag>())GetComponent<FleaBag>().Fall();
			collider.isTrigger = false;
			rigidbody.useGravity = true;
			rigidbody.isKinematic = false;
			rigidbody.AddForce((Random.onUnitSphere*0.5f+Vector3.up)*5,ForceMode.Impulse);
			rigidbody.AddTorque(Random.onUnitSphere*Random.Range(1f,3f),ForceMode.Impulse);
			Die(10);
		}
	}
	
	/// <summary>
	/// Setting fallen stops infection and the Update checks. Destroy comes one second after the
	/// shrink, so the object vanishes after reaching zero scale.
	/// </summary>
	void Die(float time = 10){ // remove after effects
		fallen = true;
		SendMessage("MovementDisable");
		StatusEffectProto[] statuses = GetComponents<StatusEffectProto>();
		foreach(StatusEffectProto s in statuses)
		{
			Destroy(s);
		}
		GMessenger.RemoveListener<GameObject>(GameEvent.Victory, OnVictory);
		GMessenger.RemoveListener<GameObject>(GameEvent.Defeat, OnDefeat);
		Shrink(time);
		Destroy(gameObject,time+1);
	}
	
	void Shrink(float time = 10){
		iTween.ScaleTo(gameObject,iTween.Hash("scale",Vector3.zero,"time",time,"easetype",iTween.EaseType.easeInQuad));
	}
	
	/// <summary>
	/// Skips Fall, so there is no tumble, no flea release and no slain count; because fallen
	/// becomes true, a later FallDueToLostFooting returns early.
	/// </summary>
	void Burrow(){
		Die(1);
	}
	
	public void Goal(){
		Overlord.ME.storedPoison+= poison;
		Die(3);
	}
	
	
	void OnVictory(GameObject dispatcher){
		immortal = false;
		// Integer bounds give 3 to 8 seconds before expiry.
		lifeSpan = Random.Range(3,9);
	}
	
	void OnDefeat(GameObject dispatcher){
	}
	
}
