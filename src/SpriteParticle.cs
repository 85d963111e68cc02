/*
 * A short-lived sprite particle: a component on its own object that moves, grows, spins and
 * fades by its fields every frame and removes itself when its life ends. Launch makes one on the
 * shared sprite manager of its sprite type; those managers (one a type, kept across scene loads)
 * are made by Init. Unforced launches give null while too many particles live.
 */
using System.Collections.Generic;
using UnityEngine;

public enum SpriteType {
	Add,
	Mul,
	Alf,
	Sce,
	Manhattan
}

public class SpriteParticle : MonoBehaviour {

	/// <summary>
	/// None keeps the alpha of color; Tent fades in to it until mid-life and out again.
	/// </summary>
	public enum AlphaEase { None, Tent }

	public const int MAX_PARTICLES = 1000;

	static readonly string[] managerNames = { "SpriteManAdditive", "SpriteManMultiply", "SpriteManAlpha", "SpriteManScreen", "SpriteManManhattan" };
	static SpriteManager[] managers;
	static readonly List<SpriteParticle> live = new List<SpriteParticle>();

	public float size = 1;
	/// <summary>Size change per second, itself changed by growacc per second.</summary>
	public float grow;
	public float growacc;
	/// <summary>Units per second.</summary>
	public Vector3 velocity;
	/// <summary>Added to velocity every frame (at 60 frames a second).</summary>
	public Vector3 acceleration;
	/// <summary>Velocity kept each frame (at 60 frames a second): 1 keeps it all.</summary>
	public float dampVelocity = 1;
	/// <summary>Spin in degrees per second.</summary>
	public float rotation;
	public float dampRotation = 1;
	/// <summary>Starts at a random angle.</summary>
	public bool rndAngle;
	/// <summary>Random wander, in units per second.</summary>
	public float roam;
	/// <summary>Seconds until the particle is gone.</summary>
	public float lifeSpan = 1;
	public Color color = Color.white;
	public AlphaEase alphaease = AlphaEase.None;
	/// <summary>Fades out as the camera comes nearer than nearRange.</summary>
	public bool nearFade;
	public float nearRange = 10;

	Sprite sprite;
	float age;
	float angle;

	public static bool INITIALIZED {
		get { return managers != null && managers[0]; }
	}

	public static SpriteManager MAN_ADD { get { return Manager(SpriteType.Add); } }
	public static SpriteManager MAN_MUL { get { return Manager(SpriteType.Mul); } }

	static SpriteManager Manager(SpriteType type) {
		if (!INITIALIZED)
			Init();
		return managers[(int)type];
	}

	public static void Init() {
		if (INITIALIZED)
			return;
		managers = new SpriteManager[managerNames.Length];
		for (int i = 0; i < managers.Length; i++) {
			GameObject go = new GameObject(managerNames[i]);
			DontDestroyOnLoad(go);
			managers[i] = go.AddComponent<SpriteManager>();
		}
	}

	/// <summary>
	/// Removes every live particle.
	/// </summary>
	public static void ClearAll() {
		foreach (SpriteParticle p in live.ToArray())
			if (p)
				Destroy(p.gameObject);
		live.Clear();
	}

	public static SpriteParticle Launch(Vector3 position, SpriteType type, Vector4 uvs) {
		return Launch(position, type, uvs, false, true);
	}

	/// <summary>
	/// A new particle at position showing the atlas cell uvs (as Util.getUVs gives it). A forced
	/// launch always gives one; otherwise null while MAX_PARTICLES live.
	/// </summary>
	public static SpriteParticle Launch(Vector3 position, SpriteType type, Vector4 uvs, bool forced, bool billboarded) {
		if (!forced && live.Count >= MAX_PARTICLES)
			return null;
		GameObject go = new GameObject("SpriteParticle");
		go.transform.position = position;
		SpriteParticle p = go.AddComponent<SpriteParticle>();
		p.sprite = Manager(type).AddSprite(go, 1, 1, new Vector2(uvs.x, uvs.y), new Vector2(uvs.z, uvs.w), billboarded);
		live.Add(p);
		return p;
	}

	void Start() {
		if (rndAngle)
			angle = Random.Range(0f, 360f);
		Show();
	}

	void Update() {
		float dt = Time.deltaTime;
		float frames = dt * 60;
		age += dt;
		if (age >= lifeSpan) {
			Destroy(gameObject);
			return;
		}
		velocity += acceleration * frames;
		velocity *= Mathf.Pow(dampVelocity, frames);
		transform.position += velocity * dt + Random.insideUnitSphere * roam * dt;
		size = Mathf.Max(0, size + grow * dt);
		grow += growacc * dt;
		rotation *= Mathf.Pow(dampRotation, frames);
		angle += rotation * dt;
		Show();
	}

	void Show() {
		Color c = color;
		if (alphaease == AlphaEase.Tent)
			c.a *= 1 - Mathf.Abs(2 * age / Mathf.Max(lifeSpan, 0.001f) - 1);
		if (nearFade && Camera.main)
			c.a *= Mathf.Clamp01(Vector3.Distance(Camera.main.transform.position, transform.position) / nearRange);
		sprite.SetSizeXY(size, size);
		sprite.SetColor(c);
		sprite.bbRotation = angle;
	}

	void OnDestroy() {
		live.Remove(this);
		if (sprite != null && sprite.manager)
			sprite.manager.RemoveSprite(sprite);
	}
}
