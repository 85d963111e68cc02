/*
 * The game's start. Registers what Unity keeps in the project settings (scenes in build order,
 * layers, input buttons and axes) and builds, in code, the objects of each scene and the prefabs
 * they use, as Unity would load them from scene and prefab files. All art is blank placeholders:
 * textures, materials and audio clips named after the fields they fill.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Registers the game's scenes by name with a builder for each, then the named layers, input
/// buttons and axes that the scripts look up by string. Each scene builder creates that scene's
/// objects directly, wiring component fields the way a scene file would, and Art fills any empty
/// art fields with placeholders named after the field. GameLevel builds its prefab templates
/// through Prefabs on its first load and keeps them in static fields, so later loads reuse the same
/// templates. The single GUISkin is also cached, so every component shares one instance.
/// </summary>
public static class GameScenes
{
	static GUISkin skin;

	public static void Register()
	{
		// Registration order is the build order, so MainMenu is scene 0, the one Program loads
		// first.
		Host.AddScene("MainMenu", MainMenu);
		Host.AddScene("LevelSetup", LevelSetup);
		Host.AddScene("Credits", Credits);
		Host.AddScene("GameLevel", GameLevel);
		// GameLevel finds the player's layer through LayerMask.NameToLayer("Player"), so renaming
		// a layer here must be matched there.
		Host.SetLayer(8, "Player");
		Host.SetLayer(9, "Zone");
		// Button and axis names must match the strings PlayerInput passes to Input.GetButtonDown
		// and GetButtonUp; Select and Find Root each answer to two keys.
		Host.AddButton("Select", KeyCode.Mouse0, KeyCode.Space);
		Host.AddButton("Slow/Advance", KeyCode.Mouse1);
		Host.AddButton("Find Root", KeyCode.Mouse2, KeyCode.R);
		Host.AddButton("Previous", KeyCode.Q);
		Host.AddButton("Next", KeyCode.E);
		Host.AddButton("Help", KeyCode.H);
		Host.AddAxis("Strafe", KeyCode.A, KeyCode.D);
		Host.AddAxis("Forward/Backward", KeyCode.S, KeyCode.W);
		Host.AddAxis("Gamepad Look X");
		Host.AddAxis("Gamepad Look Y");
	}

	#region placeholders
	static Texture2D Tex(string name) { return new Texture2D(4, 4) { name = name }; }

	static Material Mat(string name, Color tint)
	{
		var m = new Material(name);
		m.SetColor("_TintColor", tint);
		m.color = tint;
		return m;
	}

	/// <summary>
	/// Fills the component's empty art fields (textures, texture arrays, skins, audio clips) with
	/// blank placeholders named after the field.
	/// </summary>
	static T Art<T>(T c) where T : Component
	{
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Fields that are already set keep their value, but arrays are not skipped, because
			// their elements are filled in place and the length is kept: a three-element field
			// named icons gets textures icons0, icons1 and icons2.
			if (f.GetValue(c) != null && !(f.GetValue(c) is Array)) continue;
			if (f.FieldType == typeof(Texture2D)) f.SetValue(c, Tex(f.Name));
			else if (f.FieldType == typeof(GUISkin)) f.SetValue(c, Skin());
			else if (f.FieldType == typeof(AudioClip)) f.SetValue(c, new AudioClip(f.Name, 1f));
			else if (f.FieldType == typeof(Texture2D[]))
			{
				var array = (Texture2D[])f.GetValue(c);
				for (int i = 0; i < array.Length; i++) array[i] = Tex(f.Name + i);
			}
		}
		return c;
	}

	static GUISkin Skin()
	{
		// A destroyed skin tests false under Unity's object truth test, so a new one is built in
		// its place.
		if (skin) return skin;
		skin = ScriptableObject.CreateInstance<GUISkin>();
		skin.name = "GameSkin";
		string[] names = { "Logo", "Big", "Backdrop", "CheatLabel", "BackToMain", "PrevNext", "TutArrow", "TutBtn",
			"ToolTip", "Flekk", "Separator", "DebugBtn", "ContinueMessage", "ResultMsg", "RecordValue", "UnitName",
			"HUDvalue", "BioHazzard", "InfoID", "InfoHint", "InfoDescript", "LocalMsgBox", "IconLabel", "SpeechBubble" };
		// The 24 custom styles are found by name through GetStyle, so each name here must match
		// what the screens ask for.
		skin.customStyles = new GUIStyle[names.Length];
		for (int i = 0; i < names.Length; i++)
			skin.customStyles[i] = new GUIStyle { name = names[i], fontSize = 16, border = new RectOffset(12, 12, 12, 12) };
		// PrevNext is the only style given a fixed width.
		skin.GetStyle("PrevNext").fixedWidth = 64;
		return skin;
	}

	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		// The parent is set before localPosition, so x, y and z are relative to the parent, or
		// world coordinates when there is none.
		if (parent) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// An object that shows something: a renderer with its own tinted material.
	/// </summary>
	static GameObject Shape(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = Obj(name, parent, x, y, z);
		// Each shape gets its own material, so changing one shape's tint leaves the others
		// unchanged.
		go.AddComponent<Renderer>().material = Mat(name, new Color(0.5f, 0.5f, 0.5f, 0.5f));
		return go;
	}

	static Camera Cam(string name, Transform parent = null, float depth = 0)
	{
		var cam = Obj(name, parent).AddComponent<Camera>();
		// Higher depth draws later. In GameLevel the order is Backdrop (-2), Scenery (-1), Main
		// (1), TFX (2), then GUICamera (10) on top.
		cam.depth = depth;
		return cam;
	}

	#endregion

	#region every scene
	static void Session()
	{
		// Every scene gets a session, the GUIManager whose OnGUI drives all screens, and a screen
		// overlay.
		Obj("GameSession").AddComponent<GameSession>();
		Obj("GUIManager").AddComponent<GUIManager>();
		Art(Obj("ScreenOverlay").AddComponent<ScreenOverlay>());
	}

	static void MenuScene<T>(string name) where T : MenuScreenProto
	{
		Session();
		var cam = Cam("Main Camera");
		// The MainCamera tag lets Camera.main find this camera.
		cam.gameObject.tag = "MainCamera";
		cam.gameObject.AddComponent<AudioListener>();
		Art(Obj(name).AddComponent<T>());
	}

	static void MainMenu()
	{
		MenuScene<MainMenu>("MainMenu");
		Art(Obj("CustomCursor").AddComponent<CustomCursor>());
	}

	static void LevelSetup() { MenuScene<LevelSetupMenu>("LevelSetupMenu"); }

	static void Credits() { MenuScene<Credits>("Credits"); }

	#endregion

	#region the game level
	static Transform branchFab, socketFab, gateFab, cystFab;
	static ProtoFruit[] fruitFabs;
	static Enemy[] enemyFabs;
	static DialOption optionFab;

	static void GameLevel()
	{
		// Prefabs runs only while socketFab is unset, so the templates are built on the first
		// GameLevel load and reused afterwards.
		if (!socketFab) Prefabs();
		Session();

		var guicam = Cam("GUICamera", null, 10);
		// The GUI camera sits far below the world, and the GUI objects are parented to it at local
		// z 5, so they stay in front of it and out of the world's view.
		guicam.transform.position = new Vector3(0, -500, 0);
		Transform gui = guicam.transform;

		var dialObj = Obj("FruitDial", gui, 0, 0, 5);
		var dial = dialObj.AddComponent<DialMain>();
		dial.optionFab = optionFab;
		dial.iconSet = Mat("IconSet", Color.white);
		// The two anchors sit 0.6 to either side of the dial's centre.
		Obj("AnchorID", dialObj.transform, -0.6f).AddComponent<GUIAnchor>();
		Obj("AnchorDescript", dialObj.transform, 0.6f).AddComponent<GUIAnchor>();
		Shape("DialCursor", dialObj.transform, 0, 0, -0.2f).AddComponent<DialCursor>();
		Shape("DialBackdrop", dialObj.transform, 0, 0, 0.1f).AddComponent<DialBackdrop>();

		var guiObj = Obj("GameGUI", gui, 0, 0, 5);
		Art(guiObj.AddComponent<GameGUI>());
		var hudObj = Obj("LevelHUD", guiObj.transform);
		Art(hudObj.AddComponent<LevelHUD>());
		var bottom = Obj("Bottom", hudObj.transform, 0, -2.2f);
		// Three counters at x -1.5, 0 and 1.5 put energy in the middle.
		Counter("DispHealth", bottom.transform, -1.5f);
		Counter("DispEnergy", bottom.transform, 0);
		Counter("DispVictory", bottom.transform, 1.5f);
		Obj("AnchorHUDMidLeft", bottom.transform, -0.5f).AddComponent<GUIAnchor>();
		Obj("AnchorHUDMidRight", bottom.transform, 0.5f).AddComponent<GUIAnchor>();
		Obj("AnchorHUDLowLeft", bottom.transform, -2f, -0.3f).AddComponent<GUIAnchor>();
		Obj("AnchorHUDLowRight", bottom.transform, 2f, -0.3f).AddComponent<GUIAnchor>();
		// Art returns the component itself, so the dial reference can be set on the same line.
		Art(Obj("InfoBox", guiObj.transform).AddComponent<InfoBox>()).dial = dial;

		var player = Obj("Player", null, 0, 8, -22);
		// This relies on layer 8 having been named Player in Register.
		player.layer = LayerMask.NameToLayer("Player");
		var main = Cam("Main Camera", player.transform, 1);
		main.gameObject.tag = "MainCamera";
		main.gameObject.AddComponent<AudioListener>();
		player.AddComponent<PlayerCamControl>();
		player.AddComponent<PlayerMove>();
		player.AddComponent<PlayerInput>();
		player.AddComponent<PlayerTarget>();
		Cam("TFX Camera", null, 2);
		Cam("Scenery Camera", null, -1);
		Cam("Backdrop Camera", null, -2);

		var overlord = Obj("Overlord").AddComponent<Overlord>();
		// The branch template is the only entry in the array.
		overlord.branchFabs = new[] { branchFab };
		overlord.fruitFabs = fruitFabs;
		overlord.fruitSocketFab = socketFab;
		overlord.gateFab = gateFab;
		overlord.infectionFab = cystFab;
		overlord.enemyFabs = enemyFabs;
		overlord.branchMatHealthy = Mat("BranchHealthy", new Color(0.55f, 0.4f, 0.25f));
		overlord.branchMatInfected = Mat("BranchInfected", new Color(0.4f, 0.1f, 0.3f));
		overlord.trailMaterial = Mat("Trail", Color.white);
		overlord.mainColor = new Color(0.85f, 0.9f, 0.95f);
		// The colours follow the Juice order: nutrient, energy, poison, victory.
		overlord.juiceColors = new[] { new Color(0.3f, 1f, 0.2f), new Color(0.2f, 0.6f, 1f), new Color(0.6f, 0.1f, 0.6f), new Color(1f, 0.85f, 0.2f) };
		var seasons = Obj("Seasons", overlord.transform);
		seasons.AddComponent<Seasons>();
		Obj("LightWarm", seasons.transform).AddComponent<Light>().color = new Color(1f, 0.8f, 0.6f);
		Obj("LightCold", seasons.transform).AddComponent<Light>().color = new Color(0.6f, 0.7f, 1f);
		Obj("Weather", overlord.transform).AddComponent<Weather>();

		var scan = Obj("ScanFruit", gui, 0, 0, 5);
		scan.AddComponent<ScanFruit>();
		Counter("Counter", scan.transform, 0);
		var countdown = Obj("WaveCountdown", gui, 0, 1.8f, 5);
		Shape("Nums", countdown.transform);
		Shape("Glow", countdown.transform);
		countdown.AddComponent<WaveCountdown>();
		var sun = Obj("Sun", null, 0, 20, 0);
		Obj("Emitter", sun.transform, -10);
		sun.AddComponent<Sun>();

		Art(Obj("PauseMenu").AddComponent<PauseMenu>());
		Art(Obj("ConclusionMenu").AddComponent<ConclusionMenu>());
		Art(Obj("HelpScreen").AddComponent<HelpScreen>());
		Art(Obj("HelpFirst").AddComponent<HelpFirst>());
		Obj("Tutorial").AddComponent<Tutorial>();
		Art(Obj("ChatterManager").AddComponent<ChatterManager>());
		Art(Obj("RuleEditor").AddComponent<RuleEditor>());
		Obj("ScreenShot").AddComponent<ScreenShot>();
		Art(Obj("AClips").AddComponent<AClips>());
	}

	/// <summary>
	/// A round HUD counter: background, primary and secondary fill and a threshold ring.
	/// </summary>
	static void Counter(string name, Transform parent, float x)
	{
		var counter = Obj(name, parent, x);
		// Each counter has four shapes as children, named Bg, FillPrime, FillSec and Threshold.
		foreach (string part in new[] { "Bg", "FillPrime", "FillSec", "Threshold" }) Shape(part, counter.transform);
		counter.AddComponent<ConCounterMain>();
	}

	static T Fab<T>(string name) where T : Component
	{
		var go = Obj(name);
		// The object is handed to Host.Template before T is added, the same order the fruit loop
		// below uses.
		Host.Template(go);
		return go.AddComponent<T>();
	}

	static void Prefabs()
	{
		branchFab = Host.Template(Shape("Branch")).transform;

		var socket = Fab<FSocket>("FruitSocket");
		// Trigger events in Unity need a Rigidbody on one side; making it kinematic without
		// gravity keeps physics from moving the socket.
		var trigger = socket.gameObject.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = 0.6f;
		var body = socket.gameObject.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		socket.gameObject.AddComponent<PlayerTargetable>();
		socketFab = socket.transform;

		var bullet = Fab<Bullet>("Bullet");
		bullet.gameObject.AddComponent<Light>().color = new Color(1f, 0.9f, 0.5f);
		var tentacle = Fab<Tentacle>("Tentacle");
		tentacle.gameObject.AddComponent<LineRenderer>();
		var blast = Fab<Blast>("Blast");

		// This order must match FruitType, because index i becomes the fruit's name and fruitFabs
		// is indexed by (int)FruitType; for example, index 5 is FruShooter and FruitType.Shooter
		// is 5.
		Type[] fruitTypes = { typeof(FruIdle), typeof(FruEnGenerator), typeof(FruNutrisynth), typeof(FruRegrower),
			typeof(FruFlower), typeof(FruShooter), typeof(FruTentacle), typeof(FruBomb), typeof(FruSlower),
			typeof(FruEnBattery), typeof(FruVictor), typeof(FruEnWaster), typeof(FruBugSpawner) };
		fruitFabs = new ProtoFruit[fruitTypes.Length];
		for (int i = 0; i < fruitTypes.Length; i++)
		{
			// The name comes from the enum, for example FruitShooter.
			var fruit = Obj("Fruit" + (FruitType)i);
			Host.Template(fruit);
			Shape("body", fruit.transform);
			// Only the battery fruit gets a second shape, named core.
			if (fruitTypes[i] == typeof(FruEnBattery)) Shape("core", fruit.transform);
			fruitFabs[i] = (ProtoFruit)fruit.AddComponent(fruitTypes[i]);
		}
		((FruShooter)fruitFabs[(int)FruitType.Shooter]).projectileFab = bullet;
		((FruTentacle)fruitFabs[(int)FruitType.Tentacle]).projectileFab = tentacle;
		((FruBomb)fruitFabs[(int)FruitType.Bomb]).projectileFab = blast;

		var gate = Fab<WormGate>("WormGate");
		gate.gameObject.AddComponent<Light>().color = Color.red;
		Obj("Path", gate.transform).AddComponent<LineRenderer>();
		Obj("Center", gate.transform).AddComponent<ParticleEmitter>();
		Obj("Shards", gate.transform).AddComponent<ParticleEmitter>();
		var halo = Obj("Halo", gate.transform);
		halo.AddComponent<ParticleEmitter>();
		halo.AddComponent<ParticleAnimator>();
		gateFab = gate.transform;

		var cyst = Fab<InfeCyst>("Cyst");
		Shape("body", cyst.transform);
		cystFab = cyst.transform;

		// One radius per EnemyType in order: Maggot 1, Mealworm 0.75, Flea 0.4, Camoubug 0.75,
		// Rhino 1.5.
		float[] radii = { 1f, 0.75f, 0.4f, 0.75f, 1.5f };
		enemyFabs = new Enemy[radii.Length];
		for (int i = 0; i < radii.Length; i++)
		{
			var enemy = Fab<Enemy>("Enemy" + (EnemyType)i);
			var col = enemy.gameObject.AddComponent<SphereCollider>();
			col.isTrigger = true;
			col.radius = radii[i];
			var rb = enemy.gameObject.AddComponent<Rigidbody>();
			rb.isKinematic = true;
			rb.useGravity = false;
			enemy.gameObject.AddComponent<PlayerTargetable>();
			enemy.gameObject.AddComponent<ChatterSpeaker>();
			// Fleas get the buzzing mover; every other type crawls.
			if ((EnemyType)i == EnemyType.Flea) enemy.gameObject.AddComponent<EMoveBuzz>();
			else enemy.gameObject.AddComponent<EMoveCrawl>();
			if ((EnemyType)i == EnemyType.Rhino)
			{
				// A Rhino gets a second, wider trigger of radius 3 along with FleaBag and
				// FleaSpawner.
				var bag = enemy.gameObject.AddComponent<SphereCollider>();
				bag.isTrigger = true;
				bag.radius = 3f;
				enemy.gameObject.AddComponent<FleaBag>();
				enemy.gameObject.AddComponent<FleaSpawner>();
			}
			enemyFabs[i] = enemy;
		}

		// The dial option template is a shape, so each option has its own tinted material.
		optionFab = Host.Template(Shape("DialOption")).AddComponent<DialOption>();
	}
	#endregion
}
