/*
 * Runs three self-repeating particle loops for clouds, snow and rain, placed around the Player
 * object or on Overlord.ME nodes. Each property setter starts or cancels its loop through Invoke
 * by method name, and a Defeat event starts rain. Start must find Player before any loop runs.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/scenery/Weather")]
public class Weather : MonoBehaviour {
	private Transform player;

	public bool forcedSnow;

	private bool _snow = false;
	public bool snow {
		set { SetWeather(value, ref _snow, "Snow"); }
		get { return _snow; }
	}

	private bool _rain = false;
	public bool rain {
		set { SetWeather(value, ref _rain, "Rain"); }
		get { return _rain; }
	}

	private bool _clouds = false;
	public bool clouds {
		set { SetWeather(value, ref _clouds, "Cloud"); }
		get { return _clouds; }
	}

	/// <summary>
	/// Per-sequence cursors into Overlord.ME.nodAll; only slot 0 is used.
	/// </summary>
	private int[] spawnIndexes = new int[10];
	
	private void Start () {
		player = GameObject.Find("Player").transform;

		clouds = true;
		GMessenger.AddListener<GameObject>(GameEvent.Victory, OnVictory);
		GMessenger.AddListener<GameObject>(GameEvent.Defeat, OnDefeat);
	}
	
	/// <summary>
	/// Acts only when the value changes, so setting true twice does not start two loops. The loop
	/// begins 3 seconds later, and cancelling removes the pending call that each loop method
	/// schedules for itself.
	/// </summary>
	private void SetWeather(bool value, ref bool flag, string invoke) {
		if(flag != value) {
			if(value) {
				Invoke(invoke, 3);
				Debug.Log("invoking: " + invoke);
			} else {
				CancelInvoke(invoke);
				Debug.Log("canceling: " + invoke);
			}
			flag = value;
		}
	}
	
	private void OnVictory(GameObject dispatcher) {
	}
	
	private void OnDefeat(GameObject dispatcher) {
		// Starts the rain loop through the rain flag, so rain already on keeps its one loop.
		rain = true;
	}
	
	
	private void Rain() {
		var uvs = Util.getUVs (3,4,4,4);
		for(int i = 0; i < 10; i++) {
			var vec2 = RandomOnUnitCircle();
			// Ten drops per call on a ring of radius 8, 12 units above the player.
			var p = new Vector3(vec2.x, 0, vec2.y) * 8;
			p += player.position + Vector3.up * 12;
			var sp = SpriteParticle.Launch (p, SpriteType.Mul, uvs, false, false);
			if(sp) {
				sp.size = Random.Range(10f, 20f);
				sp.transform.rotation *= Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up);
				sp.acceleration = Vector3.down * Random.Range(0.1f, 0.4f);
				sp.alphaease = SpriteParticle.AlphaEase.Tent;
				sp.lifeSpan = Random.Range(1.8f, 2f);
				sp.color = new Color(1, 1 ,1 ,1);
			}
		}
		// At 0.2 seconds per batch this launches 50 drops a second.
		Invoke("Rain", 0.2f);
	}
	
	private void Snow() {
		// Flakes start inside a sphere of radius 10 centred 10 units above the player.
		var p = player.position + Random.insideUnitSphere * 10;
		p += Vector3.up * 10;
		bool useMicroVariant = Random.value < 0.5f;
		Vector4 uvs = useMicroVariant? Util.getUVs (1, 1, 8, 8) : Util.getUVs (2, 4, 4, 4);
		var sp = SpriteParticle.Launch (p, SpriteType.Add, uvs, false, true);
		if (sp) {
			sp.size = useMicroVariant? Random.Range(0.2f, 0.4f) : Random.Range (3f, 5f);
			sp.rotation = Random.Range(-10, 30);
			sp.velocity = Vector3.down * Random.Range(0.5f, 1f) + Random.insideUnitSphere * 0.1f;
			sp.roam = 1.0f;
			sp.rndAngle = true;
			sp.alphaease = SpriteParticle.AlphaEase.Tent;
			sp.lifeSpan = Random.Range (16, 32);
			sp.color = new Color(1, 1, 1, Random.Range(0.15f, 0.3f));
		}
		Invoke ("Snow", 0.03f);
	}
	
	private void Cloud() {
		var p = GetNextPos () + Random.insideUnitSphere * 2;
		var c = Color.white;
		c.a = 0.7f;
		var uvs = Random.value < 0.5f? Util.getUVs(7, 2, 8, 8) : Util.getUVs(8, 2, 8, 8);
		var sp = SpriteParticle.Launch(p, SpriteType.Add, uvs, true, true);
		if(sp) {
			sp.color = c;
			sp.alphaease = SpriteParticle.AlphaEase.Tent;
			sp.nearFade = true;
			sp.nearRange = 150f;
			sp.size = Random.Range (12, 24);
			sp.velocity = Random.insideUnitSphere * 0.2f;
			sp.grow = 8;
			sp.growacc = -2;
			sp.lifeSpan = Random.Range(6, 18);
		}
		Invoke("Cloud", Random.Range(3, 6));
	}

	private Vector3 GetNextPos(int seqIndex = 0, int stepMin = 3, int stepMax = 9) {
		// Steps 3 to 8 nodes ahead and wraps: with 20 nodules in nodAll, index 17 plus 5 gives
		// Repeat(22, 20) = 2.
		spawnIndexes[seqIndex] = (int)Mathf.Repeat(spawnIndexes[seqIndex] + Random.Range(stepMin, stepMax), Overlord.ME.nodAll.Count);
		return Overlord.ME.nodAll[spawnIndexes[seqIndex]].middle;
	}

	private Vector2 RandomOnUnitCircle() {
		// Integer Range yields whole degrees from 0 to 359, which the next lines convert to
		// radians.
		float angle = Random.Range(0, 360);
		float radiusOfUnitCircle = 1.0f;
		float radians = angle * 2.0f * Mathf.PI / 360;

		float x = radiusOfUnitCircle * Mathf.Cos(radians);
		float y = radiusOfUnitCircle * Mathf.Sin(radians);

		return new Vector2(x, y);
	}
}
