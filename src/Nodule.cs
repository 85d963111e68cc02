/*
 * One segment of a branching tree that grows, bears fruit, takes infection and withers, with
 * parent and child links kept in the Transform hierarchy. Start registers the segment in
 * Overlord.ME.nodAll, spawns a hidden random body, and picks its pending child branches (zigots)
 * and fruits (buds) from spacing rules checked against its ancestors. It then tweens maturation
 * from 0 to 1, and ReDraw stretches the body between start and currentEnd. receiveJuice spends
 * nutrient, poison or energy units and returns what is left. Self-rescheduling Invoke timers push
 * the wither flag down the tree and shrink withered tips until Die removes them.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

public class Nodule : MonoBehaviour {

	/// <summary>
	/// Depth in the tree: 1 marks the first nodule (isFirst), and AddBranch gives each child its
	/// parent's value plus one.
	/// </summary>
	public int generation;
	
	/// <summary>
	/// Child branches still to be spawned. AddBranch spends one per nutrient unit, and a dying
	/// child hands one back to its parent.
	/// </summary>
	public int zigots;
	/// <summary>
	/// Fruits still to be spawned, each spent by AddFruit for one nutrient unit.
	/// </summary>
	public int buds;

	/// <summary>
	/// Growth fraction set by the tween. It scales currentVector and currentGirth, and isMature
	/// needs at least 0.75.
	/// </summary>
	private float maturation;
	/// <summary>
	/// Once set, PassOnWither copies it to every descendant and UpdateStatus shrinks mature tips
	/// away.
	/// </summary>
	public bool wither;
	
	public bool poisoned;
	public bool pruned;
	
	public PatternType pattern;
	public Transform body;
	
	/// <summary>
	/// Full-grown offset from start to end; the drawn length is this times maturation.
	/// </summary>
	public Vector3 vector = Vector3.one;
	
	public int minBudDistance;
	public int maxBudDistance;
	
	public float lRatio = 0.5f;
	public float girth = 1.0f;
		
	public int minForkDistance;
	public int maxForkDistance = 5;
	
	

	#region inits

	private void Start() {
		
		this.boss.nodAll.Add(this);
		
		this.body = GameObject.Instantiate(
			this.boss.branchFabs[Random.Range(0,this.boss.branchFabs.Length)],
			this.transform.position,
			Quaternion.identity
		) as Transform;
		
		this.body.parent = this.transform;
		// Stays hidden until the first ReDraw from the growth tween turns the renderer on.
		this.body.renderer.enabled = false;
		
		buds = Random.value < 0.3f ? 1 : 0;
		buds = 0;
		
		// Only a nodule whose parent object carries a Nodule uses the spacing rules; bud rules run
		// before fork rules, and the pattern is applied after both.
		if (this.panod) {
			zigots = Util.SkewedRnd(1,3, 5f);
			minForkDistance = 7;
			maxForkDistance = 29;
			minBudDistance = 5;
			maxBudDistance = 13;
			this.EnsureBudDistances(minBudDistance, maxBudDistance);
			this.EnsureForkDistances(minForkDistance, maxForkDistance);
			GrowthPattern.Apply(pattern,this);
		} else {
			this.zigots = 1;
			this.buds = 0;
		}
		
		// Generation 3 always gets one bud, whatever was picked above.
		if (this.generation == 3) {
			this.buds = 1;
		}
		
		
		this.boss.UpdateRecordTreesize();
		
		GMessenger.AddListener<GameObject>(GameEvent.Victory, this.OnVictory);
		GMessenger.AddListener<GameObject>(GameEvent.Defeat, this.OnDefeat);
		
		// Both methods reschedule themselves, so one call here starts each repeating check.
		this.UpdateStatus();
		this.PassOnWither();
		
		// Runs once, 15 seconds after Start.
		this.Invoke("Prune", 15f);
		this.Grow();
		
	}

	public Overlord boss {
		get {
			return Overlord.ME;
		}
	}
	#endregion inits
	
	/// <summary>
	/// Chance that a healthy dying nodule sends its parent a one-unit seed pack; REGROW_ONSPOT is
	/// the chance that pack heads rootward.
	/// </summary>
	private static float REGROW_GAINBACK = 0.2f;
	private static float REGROW_ONSPOT = 0.5f;
	/// <summary>
	/// Nutrient units spent to cure this nodule, and poison units spent to conquer its fruit.
	/// </summary>
	private static int HEAL_COST = 2;
	private static int INFECT_FRUIT_COST = 3;
	
	
	#region positioning
	public Vector3 start {
		get {
			return this.transform.position;
		}
		set {
			this.transform.position = value;
		}
	}
	
	public Vector3 end {
		get {
			return this.transform.position + this.vector;
		}
		// Keeps start in place and changes only the offset.
		set {
			this.vector = value - this.transform.position;
		}
	}
	
	public Vector3 middle {
		get {
			return Vector3.Lerp(this.start, this.end, 0.5f);
		}
	}
	
	/// <summary>
	/// Example: vector (0,4,0) at maturation 0.5 gives (0,2,0), so currentEnd is start plus
	/// (0,2,0).
	/// </summary>
	public Vector3 currentVector {
		get {
			return this.vector * this.maturation;
		}
	}
	
	public Vector3 currentEnd {
		get {
			return this.start + this.currentVector;
		}
	}
	
	public Vector3 currentMiddle {
		get {
			return Vector3.Lerp(this.start, this.currentEnd, 0.5f);
		}
	}
	
	public float currentGirth {
		get {
			return this.maturation * this.girth;
		}
	}

	/// <summary>
	/// Later checks win: withered shows magenta over immature yellow, which shows over blue for
	/// pending zigots.
	/// </summary>
	private void OnDrawGizmos() {
		this.gizmoColor = Color.white;
		if (this.zigots > 0) this.gizmoColor = Color.blue;
		if (!this.isMature) this.gizmoColor = Color.yellow;
		if (this.wither) this.gizmoColor = Color.magenta;
		Debug.DrawLine(
			this.start,
			this.currentEnd,
			this.gizmoColor
		);
	}
	
	Color gizmoColor = Color.white;
	
	#endregion positioning
	
	#region states
	/// <summary>
	/// The Nodule on the parent object, or null when that object has none.
	/// </summary>
	public Nodule panod {
		get {
			return this.transform.parent.GetComponent<Nodule>();
		}
	}
	
	public bool isMature {
		get {
			return this.maturation >= 0.75f;
		}
	}

	/// <summary>
	/// Counts only direct children carrying a Nodule, so fruit sockets and cysts do not stop a tip
	/// from being terminal.
	/// </summary>
	public bool isTerminal {
		get {
			foreach (Transform child in this.transform) {
				if (child.GetComponent<Nodule>() != null) return false;
			}
			return true;
		}
	}
	
	/// <summary>
	/// Counts existing child nodules plus pending zigots, so one child and one zigot (1 + 1 = 2)
	/// already counts as a fork.
	/// </summary>
	public bool isPotentialFork {
		get {
			return this.zigots + this.GetNoduleChildren().Count > 1;
		}
	}
	
	public bool isFork {
		get {
			return this.GetNoduleChildren().Count > 1;
		}
	}
	
	public bool isFirst {
		get {
			return this.generation == 1;
		}
	}
	
	/// <summary>
	/// True when there are no children.
	/// </summary>
	public bool isEveryChildInfected {
		get {
			List<Nodule> children = this.GetNoduleChildren();
			for (int sli = 0; sli < children.Count; sli++) {
				if (!children[sli].poisoned) return false;
			}
			return true;
		}
	}
	
	/// <summary>
	/// Infection moves from the tips inward: a nodule can be poisoned only when it has no child
	/// nodules or all of them are poisoned.
	/// </summary>
	public bool isPoisonable {
		get {
			if (this.poisoned) return false;
			if (this.isTerminal || this.isEveryChildInfected) {
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Healing moves outward from the root: a poisoned nodule whose parent is also poisoned cannot
	/// be cured.
	/// </summary>
	public bool isHealable {
		get {
			if (!this.poisoned) return false;
			if (this.panod && this.panod.poisoned) return false;
			return true;
		}
	}
	
	public int currentSerial {
		get {
			// -1 when this nodule is not in the registry.
			return Overlord.ME.nodAll.IndexOf(this);
			
		}
	}
	
	#endregion states
	
	#region getters
	private PlayerTargetable targetable {
		get {
			if (this.body) {
				return this.body.GetComponent<PlayerTargetable>();
			}
			return null;
		}
		
	}
	
	private FSocket socket {
		get {
			return this.GetFruitSocket();
		}
	}
	#endregion getters
	
	#region static_methods
	
	/// <summary>
	/// Withers and poisons one nodule per unit over the cap; total 18, production 5 and cap 20 give
	/// 3 nodules.
	/// </summary>
	public static void PruneExcess(int production) {
		int oversize = Overlord.ME.totalNutrients + production - Overlord.ME.capNutrients;
		oversize = Mathf.Max(0, oversize);
		if (oversize > 0) {
			List<Nodule> donors = Nodule.GetNodsFromLongestTerminals(oversize);
			foreach (Nodule don in donors) {
				don.wither = true;
				don.poisoned = true;
			}
		}
	}
	
	private static bool FilterTerminal(Nodule nod) {return nod.isTerminal;}
	private static int CompareByGeneration(Nodule nodA, Nodule nodB) {
		if (nodA.generation > nodB.generation) return 1;
		else if (nodA.generation < nodB.generation) return -1;
		return 0;
	}
	
	public static List<Nodule> GetTerminals (bool descending = true) {
		// Works on a copy so the order of nodAll is left alone; sorting by generation and
		// reversing puts the deepest terminals first.
		List<Nodule> terminals = new List<Nodule>(Overlord.ME.nodAll);
		terminals = terminals.FindAll(FilterTerminal);
		terminals.Sort(Nodule.CompareByGeneration);
		if (descending) {
			terminals.Reverse();
		}
		return terminals;
	}
	
	/// <summary>
	/// Walks rootward from up to longestN of the deepest tips, visiting them in a bouncing order:
	/// with 3 tips, PingPong gives indexes 0,1,2,1,0,1,2. The depth len grows as the loop goes, and
	/// one nodule can appear more than once in the result.
	/// </summary>
	public static List<Nodule> GetNodsFromLongestTerminals(int count, int longestN = 3) {
		List<Nodule> terminals = GetTerminals(true);
		List<Nodule> preys = new List<Nodule>();
		terminals = terminals.GetRange(0,Mathf.Min(longestN, terminals.Count));
		int len = 0; int ti = 0;
		for (int sl = 0; sl < count; sl++) {
			preys.Add(terminals[ti].GetNeighbourAway(true, len));
			ti = (int) Mathf.PingPong(sl + 1, terminals.Count - 1);
			if (ti % terminals.Count-1 == 0) len++;
		}
		return preys;
	}
	#endregion static_methods
		
	#region getters
	public Vector3 GetLengthPoint(float ratio = 0f) {
		return Vector3.Lerp(this.start, this.currentEnd, ratio);
	}
	
	/// <summary>
	/// Crosses the branch axis with world up for a perpendicular, turns it about the axis by angle,
	/// and scales it to half the current girth plus altitude. If the axis points straight up, the
	/// cross product and the result are zero.
	/// </summary>
	public Vector3 GetSurfaceVector(float angle = 0, float altitude = 0) {
		Vector3 spot;
		
		Quaternion rot = Quaternion.AngleAxis(angle, this.vector);
		
		spot = rot * Vector3.Cross(this.vector,Vector3.up);
		spot = spot.normalized*(this.currentGirth*0.5f + altitude);
		return spot;
	}
	
	public Vector3 GetSurfacePoint(float lengthRatio = 0, float angle = 0, float altitude = 0) {
		return this.GetSurfaceVector(angle, altitude) +
			Vector3.Lerp(this.start, this.currentEnd, lengthRatio);
	}
	
	/// <summary>
	/// Walks toward the tips pick a random child, so repeated calls can take different paths.
	/// </summary>
	public Nodule GetNeighbour (bool rootward = false) {
		if (rootward) return this.panod;
		return this.GetRandomNoduleChild();
	}
	
	/// <summary>
	/// The walk stops early at the root or a tip, so this gives the farthest nodule reached;
	/// maxsteps 0 gives this nodule.
	/// </summary>
	public Nodule GetNeighbourAway (bool rootward = false, int maxsteps = 1) {
		Nodule[] iter = this.GetChain(rootward, maxsteps);
		return iter[iter.Length-1];
	}
	
	public Nodule GetNeighbourExtreme (bool rootward = false) {
		Nodule iter = this;
		while ( true ) {
			Nodule next = iter.GetNeighbour(rootward);
			if ( next ) {
				iter = next;
			} else {
				break;
			}
		}
		return iter;
	}
	
	/// <summary>
	/// Index 0 is this nodule, so the array holds at most maxsteps + 1 entries.
	/// </summary>
	public Nodule [] GetChain (bool rootward = false, int maxsteps = 1) {
		List<Nodule> iter = new List<Nodule>();
		Nodule neighbour = this;
		iter.Add(neighbour);
		for (int sl = 0; sl < maxsteps; sl++) {
			Nodule next = neighbour.GetNeighbour(rootward);
			if (next) {
				neighbour = next;
				iter.Add(neighbour);
			} else {
				break;
			}
		}
		Nodule [] res = new Nodule[iter.Count];
		iter.CopyTo(res, 0);
		return res;
	}
	
	public Nodule GetRandomNoduleChild() {
		List<Nodule> fam = this.GetNoduleChildren();
		if (fam.Count > 0) {
			return fam[Random.Range(0,fam.Count)];
		}
		return null;
	}
	
	public List<Nodule> GetNoduleChildren () {
		List<Nodule> fam = new List<Nodule>();
		
		foreach (Transform childt in this.transform) {
			if(childt.GetComponent<Nodule>()) {
				fam.Add(childt.GetComponent<Nodule>());
			}
		}
		
		return fam;
	}
	
	/// <summary>
	/// Returns the first direct child with an FSocket.
	/// </summary>
	public FSocket GetFruitSocket () {
		
		FSocket child;
		foreach (Transform childt in this.transform) {
			child = childt.GetComponent<FSocket>();
			if (child) {
				return child;
			}
		}
		
		return null;
	}
	
	#endregion getters
	
	#region mutators
	/// <summary>
	/// Immature or withered nodules absorb nothing. Example: 5 nutrient on a healable poisoned
	/// nodule with 2 zigots and 1 bud pays 2 to heal, 2 for branches and 1 for the fruit, and
	/// returns 0.
	/// </summary>
	public int receiveJuice(Juice juice, int amount) {
		if (!this.isMature || this.wither) return amount;
		
		switch (juice) {
		case Juice.Nutrient:
			// maturation reaches exactly 1 only after GrowComplete.
			if (maturation == 1f) Wiggle(1f);
			if (this.poisoned && amount >= HEAL_COST && this.isHealable) {
				this.RemoveInfection();
				amount -= HEAL_COST;
			}
			// AddBranch succeeds whenever zigots is positive, so each pass spends a unit and the
			// loop ends.
			while (this.zigots > 0 && amount > 0 && !this.poisoned && !this.wither) {
				if (this.AddBranch()) {
					amount--;
				}
			}
			while (this.buds > 0 && amount > 0) {
				if (this.AddFruit()) {
					amount--;
				}
			}
			break;
		case Juice.Poison:
			if (amount > 0 && this.isPoisonable) {
				this.AddInfection();
				amount--;
			}
			// Poison left over after infecting can take the fruit, because the poisoned check now
			// passes.
			if (amount >= INFECT_FRUIT_COST && this.poisoned && this.socket && this.socket.isInfectable) {
				this.socket.Conquered();
				amount -= INFECT_FRUIT_COST;
			}
			break;
		case Juice.Energy:
			if (this.socket) {
				// The socket decides how much energy comes back.
				amount = this.socket.receiveEnergy(amount);
			}
			break;
		default:
			
			break;
		}
		
		return amount;
	}
	
	private bool AddFruit() {
		if (this.buds > 0) {
			this.buds--;
			Transform trafruit = GameObject.Instantiate(Overlord.ME.fruitSocketFab) as Transform;
			FSocket fruitsocket = trafruit.GetComponent<FSocket>();
			fruitsocket.AttachTo(this);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// GetComponentsInChildren searches the whole subtree, so the parent check keeps descendants'
	/// cysts alive.
	/// </summary>
	private void RemoveInfection() {
		this.poisoned = false;
		if (this.body) this.body.renderer.material = Overlord.ME.branchMatHealthy;
		if (this.transform) {
			InfeCyst [] childcysts = this.transform.GetComponentsInChildren<InfeCyst>();
			foreach (InfeCyst ci in childcysts) {
				if (ci.transform.parent == this.transform) {
					ci.Die();
				}
			}
		}
	}
	
	private void AddInfection() {
		this.poisoned = true;
		this.body.renderer.material = Overlord.ME.branchMatInfected;
		// Every third generation is poisoned without a cyst.
		if (this.generation % 3 == 0) return;
		InfeCyst.Make(this);
	}
	
	#region growth
	/// <summary>
	/// Unity runs the new component's Start later, so the generation and pattern set here are
	/// already in place when it reads them. The name suffix counts all child transforms, bodies and
	/// sockets included.
	/// </summary>
	private bool AddBranch() {
		if (this.zigots > 0) {
			this.zigots--;
			GameObject niw = new GameObject("Nodule");
			niw.transform.parent = this.transform;
			niw.AddComponent<Nodule>();
			Nodule niwnod = niw.GetComponent<Nodule>();
			niwnod.name = niwnod.name+"_"+(this.transform.childCount-1);
			niwnod.generation = this.generation+1;
			niwnod.pattern = this.pattern;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Within minDistance - 1 steps up, any ancestor that could fork holds this nodule to one
	/// zigot. A possible fork between minDistance and maxDistance - 1 steps gives 2 zigots 30% of
	/// the time. With none, zigots rises by one, up to 2.
	/// </summary>
	private void EnsureForkDistances (int minDistance, int maxDistance) {
		
		if (this.generation < minDistance) {
			this.zigots = 1;
			return;
		}
		
		int iter;
		//ensure there's no forks at minDistance
		// From one step up, since step 0 is this nodule with its own zigots.
		for (iter = 1; iter < minDistance; iter++) {
			Nodule neighbour = this.GetNeighbourAway(true, iter);
			if (neighbour.isPotentialFork) {
				this.zigots = 1;
				return;
			}
		}
		
		//ensure there's at least 1 fork pending in this neighbourhood
		for (iter = minDistance; iter < maxDistance; iter++) {
			Nodule neighbour = this.GetNeighbourAway(true, iter);
			if (neighbour.isPotentialFork) {
				this.zigots = Random.value < 0.3f ?  2 : 1;
				return;
			}
		}
		if (this.zigots < 2) {
			this.zigots++;
		}
		
	}

	
	/// <summary>
	/// The first loop starts at step 0, so a bud or fruit on this nodule blocks a new one. The
	/// nearest bud or fruit from minDistance on grants a bud with chance (iter/max)², e.g. 6 of 13
	/// gives about 0.21. With none within range the nodule always gets one.
	/// </summary>
	private void EnsureBudDistances (int minDistance, int maxDistance) {
		
		if (this.generation < minDistance) {
			this.buds = 0;
			return;
		}
		
		//we don't want even parents of things to have buds
		if (this.panod.isFork) {
			this.buds = 0;
			return;
		}
		
		int iter;
		//ensure there's no buds at minDistance
		for (iter = 0; iter < minDistance; iter++) {
			Nodule neighbour = this.GetNeighbourAway(true, iter);
			if (neighbour.buds > 0 || neighbour.GetFruitSocket() != null) {
				this.buds = 0;
				return;
			}
		}
		
		for (iter = minDistance; iter < maxDistance; iter++) {
			Nodule neighbour = this.GetNeighbourAway(true, iter);
			if (neighbour.buds > 0 || neighbour.GetFruitSocket() != null) {
				float prob = ((float) iter)/maxDistance;
				prob *= prob;
				if (Random.value < prob) {
					this.buds = 1;
					return;
				}
				
				// The nearest bud or fruit decides: a failed roll grants none.
				this.buds = 0;
				return;
			}
		}
		
		this.buds = 1;
		
	}

	#endregion growth
	#endregion mutators
	
	#region animation
	private iTween.EaseType GetRndEaseType() {
		iTween.EaseType[] easeTypes = new iTween.EaseType[]{
			iTween.EaseType.easeOutSine,
			iTween.EaseType.easeOutExpo,
			iTween.EaseType.easeOutQuad,
			iTween.EaseType.easeInSine,
			iTween.EaseType.easeInExpo,
			iTween.EaseType.easeInQuad,
			iTween.EaseType.easeInOutSine,
			iTween.EaseType.easeInOutExpo,
			iTween.EaseType.easeInOutQuad
		};
		return easeTypes[Random.Range(0,easeTypes.Length)];
	}
	
	/// <summary>
	/// Tweens from the current maturation to 1 over 0.4 to 3 seconds; GrowUpdate redraws each step,
	/// and GrowComplete snaps the value to exactly 1.
	/// </summary>
	private void Grow() {
		iTween.ValueTo( this.gameObject, iTween.Hash("from", this.maturation, "to", 1, "time", Random.Range(0.4f, 3f), "easetype", this.GetRndEaseType(), "onupdate", "GrowUpdate", "oncomplete", "GrowComplete"));
	}
	
	/// <summary>
	/// A fast shrink to 0, ending in Die.
	/// </summary>
	private void Wither() {
		iTween.ValueTo( this.gameObject, iTween.Hash("from", this.maturation, "to", 0, "time", Random.Range(0.1f, 0.4f), "easetype", this.GetRndEaseType(), "onupdate", "GrowUpdate", "oncomplete", "UngrowComplete"));
	}
	
	private void GrowUpdate(float value) {
		this.maturation = value;
		this.ReDraw();
	}
	
	private void GrowComplete() {
		this.maturation = 1;
	}
	
	private void UngrowComplete() {
		this.Die();
	}
	
	#endregion animation
	
	private void UpdateStatus() {
		// Rescheduled first so the loop survives the early return below.
		this.Invoke("UpdateStatus", 0.5f);
		
		if (this.isFirst) {
			this.wither = false;
			return;
		}
		
		// isMature stops repeat calls once the shrink drops maturation below 0.75.
		if (this.isTerminal && this.wither && this.isMature) {
			this.Wither();
		}
		
	}
	
	/// <summary>
	/// Polls once a second until wither is set, then stops its own timer and pushes the flag down
	/// the subtree at once.
	/// </summary>
	private void PassOnWither() {
		this.Invoke("PassOnWither", 1f);
		if (this.wither) {
			this.CancelInvoke("PassOnWither");
			List<Nodule> children = this.GetNoduleChildren();
			foreach (Nodule child in children) {
				child.wither = this.wither;
				child.PassOnWither();
			}
		}
	}
	
	/// <summary>
	/// A terminal tip withers if any sibling already has children.
	/// </summary>
	private void Prune() {
		if (this.panod) {
			List<Nodule> siblings = this.panod.GetNoduleChildren();
			siblings.Remove(this);
			if (this.isTerminal) {
				for (int i = 0; i < siblings.Count; i++) {
					if (!siblings[i].isTerminal) {
						this.wither = true;
						break;
					}
				}
			}
	 	}
		
	}
	
	public void Die() {
		if (this.isFirst) {
			Debug.LogError("First Nodule should not Die");
			return;
		}
		// Stops every pending Invoke on this component, including the UpdateStatus and
		// PassOnWither loops.
		base.CancelInvoke();
		// Read before RemoveInfection clears the flag, so a poisoned nodule skips the refund below.
		bool healthy = !this.poisoned;
		if (this.poisoned) {
			this.RemoveInfection();
		}
		if (this.panod != null) {
			// Gives the parent back a zigot so it can regrow this branch.
			this.panod.zigots++;
			
			if (healthy) {
				if (Random.value < REGROW_GAINBACK) {
					JuicePack seedpack = JuicePack.Make(this.panod, Juice.Nutrient, 1, false);
					seedpack.maxForks = 0;
					if (Random.value < REGROW_ONSPOT) {
						seedpack.rootward = true;
					}
				}
				
				// A healthy nodule unloads its fruit's energy before the fruit dies.
				if (this.socket) {
					this.socket.UnloadEnergy(true);
					this.socket.Die();
				}
			}
			
		}
		
		GMessenger.RemoveListener<GameObject>(GameEvent.Victory, this.OnVictory);
		GMessenger.RemoveListener<GameObject>(GameEvent.Defeat, this.OnDefeat);
		
		// Unregistered before destruction so the terminal queries stop seeing it.
		if (this.boss) {
			this.boss.nodAll.Remove(this);
		}
		
		GameObject.Destroy(this.gameObject);
	}
	
	private void ReDraw() {
		
		if (this.body) {
			this.body.renderer.enabled = true;
			// Body y is scaled to the current length. LookRotation aims local z along the branch,
			// and turning 90° about x brings the scaled y axis onto it.
			this.body.localScale = new Vector3(
				this.currentGirth,
				this.currentVector.magnitude,
				this.currentGirth
			);
			// LookRotation needs a nonzero direction, which an unstarted growth does not have.
			if (this.currentVector != Vector3.zero)  {
				this.body.rotation = Quaternion.LookRotation(this.currentVector);
				this.body.Rotate(90f,0,0);
			}
			
			this.body.position = Vector3.Lerp(this.start, this.currentEnd, 0.5f);
		}
		
		FSocket fruitsocket = this.GetFruitSocket();
		if (fruitsocket) {
			fruitsocket.Reposition();
		}
	}
	
	private void Wiggle(float scale = 1) {
		// Punches width only, leaving the length axis unchanged.
		iTween.PunchScale(this.body.gameObject, new Vector3(1f,0,1f)*scale, 3f);
	}
	
	private void OnVictory (GameObject dispatcher) {
		// Runs for every nodule, poisoned or not.
		this.RemoveInfection();
	}
	
	private void OnDefeat (GameObject dispatcher) {
		// On defeat every healthy nodule becomes infected.
		if (!this.poisoned) {
			this.AddInfection();
		}
	}
}
