/*
 * Exercises the game level end to end, each test in a fresh launch from Sandbox.Run. Play.Start
 * boots the main menu, Play.ToLevel clicks through level setup, and Play.Do then sends commands
 * such as wait, frames, key, aim and mouse, returning the text they print. Assertions read both
 * that printed screen text and the live objects behind it, chiefly the Overlord.ME singleton and
 * its sockets, nodules and juice packs. The static helpers are shared by the tests: Target and
 * Fruit read the aimed socket and its fruit, Charge readies a socket to act, Box and Fill read HUD
 * figures, and Point steers the fruit dial.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// The game level: start, tree and juice, view, targeting, dial, fruit keys, fruit roles, HUD.
public class LevelTests
{
	/// <summary>
	/// A getter rather than a stored field, so each use reads the Overlord singleton of the current
	/// launch.
	/// </summary>
	static Overlord O { get { return Overlord.ME; } }
	/// <summary>
	/// Looked up afresh on every call, so it follows the most recent aim or look command.
	/// </summary>
	static FSocket Target { get { return GameObject.Find("Player").GetComponent<PlayerInput>().targetSocket; } }
	/// <summary>
	/// The type of the fruit now mounted, as opposed to swapType, the type chosen by stepping,
	/// which the tests check separately.
	/// </summary>
	static FruitType Fruit(FSocket s) { return s.fruit.owntype; }

	/// What the cheat key C does to a socket: one action's energy, and the cooldown behind it.
	static void Charge(FSocket s)
	{
		s.energy += s.actionCost;
		// Backdating lastActionTime by one full cooldown makes the cooldown read as already
		// elapsed: at Time.time 10 with a cooldown of 3 it becomes 7.
		s.lastActionTime = Time.time - s.actionCooldown;
	}

	/// The screen line of the HUD box that contains TEXT.
	static string Box(string screen, string text)
	{
		// Takes the first Box line containing TEXT, so TEXT must be specific enough to single out
		// one box; First throws InvalidOperationException when no line matches.
		return screen.Split('\n').First(l => l.StartsWith("Box ") && l.Contains(text));
	}

	/// <summary>
	/// The x scale of a counter's FillPrime child serves as its fill fraction, compared in J9 and
	/// J17 with 0-to-1 ratios such as percHE.
	/// </summary>
	static float Fill(string counter) { return GameObject.Find(counter).transform.Find("FillPrime").localScale.x; }

	/// The dial pointer at ANGLE degrees clockwise from straight up, RADIUS pixels from the centre.
	static void Point(float angle, float radius = 250)
	{
		float a = angle * Mathf.Deg2Rad;
		// The pointer circles the 512,384 centre with sin on x and cos on y, so angle 0 gives
		// mouse 512 634 and Point(90, 140) gives 652 384. InvariantCulture keeps '.' as the
		// decimal separator on any machine, and the trailing frame lets the dial read the new
		// position.
		Play.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}",
			512 + radius * Mathf.Sin(a), 384 + radius * Mathf.Cos(a)), "frames 1");
	}

	[Fact]
	public void J6_LevelStartAppliesChoicesMakesGatesAndRootAndKicksTime()
	{
		Sandbox.Run(() =>
		{
			Play.Start();
			Play.ToLevel("Cakewalk", "shorter", "Spiral");
			// Cakewalk's goal 2000 × 0.5 is floored at 2000.
			Assert.Contains("Box 0 / 2000", Play.Screen());
			// The shape chosen on the setup page becomes the root nodule's pattern.
			Assert.Equal(PatternType.Spiral, O.firstNod.pattern);
		});
		// A second launch with fresh statics and data, for a different difficulty, length and
		// shape.
		Sandbox.Run(() =>
		{
			Play.Start();
			Play.ToLevel("Painful", "marathon", "Chaos");
			// Marathon's multiplier of 2 applied to Painful's goal; MenuTests J3 gets 6000 for
			// Painful with longer's 1.5.
			Assert.Contains("Box 0 / 8000", Play.Screen());
			Assert.Equal(PatternType.Chaotic, O.firstNod.pattern);
			// The level has three worm gates and a single root nodule.
			Assert.Contains("3 objects named WormGate", Play.Do("objects WormGate"));
			Assert.Contains("1 objects named Nodule_First", Play.Do("objects Nodule_First"));
			// Five seconds in, the opening time kick still runs above 4× speed; nine seconds later
			// timeScale is back to 1 and slow time is enabled.
			Play.Do("wait 5");
			Assert.True(Time.timeScale > 4, "time kick speeds up: " + Time.timeScale);
			Play.Do("wait 9");
			Assert.Equal(1f, Time.timeScale);
			Assert.True(O.slowTimeEnabled);
		});
	}

	[Fact]
	public void J7_TreeGrowsBearsSleepersAndJuiceLeavesTheStores() => Sandbox.Run(() =>
	{
		// Seed 7 fixes UnityEngine.Random, so the tree grows the same way on every run.
		Play.Start(seed: 7);
		Play.ToLevel();
		// packs keeps the largest number of juice packs seen at once, since packs come and go
		// between samples; nodes keeps the last nodule count.
		int packs = 0, nodes = O.nodCount;
		string hud = Play.Screen();
		for (int i = 0; i < 12; i++)
		{
			Play.Do("wait 2");
			packs = Mathf.Max(packs, O.juicepackAll.Count);
			// Twelve samples 2 s apart check that the nodule count never drops between samples and
			// stays within the level's maxTreeSize.
			Assert.InRange(O.nodCount, nodes, O.levelstats.maxTreeSize);
			nodes = O.nodCount;
		}
		Assert.True(nodes > 20, "nodules: " + nodes);
		Assert.True(packs > 0);
		Assert.True(O.storedNutrients < O.levelstats.initalNutrients);
		Assert.NotEmpty(O.socketAll);
		Assert.All(O.socketAll, s => Assert.Equal(FruitType.Default, Fruit(s)));
		// The HUD box holding "max " must differ from the one at the start, so its figure follows
		// the growing tree.
		Assert.NotEqual(Box(hud, "max "), Box(Play.Screen(), "max "));

		// Stored energy leaves as packs, 100 per unload (some may come back to the root).
		O.storedEnergy = 250;
		Play.Do("wait 5.5");
		// A second unload within 5.5 s would leave about 50, so this range also checks that only
		// one unload happened.
		Assert.InRange(O.storedEnergy, 150, 200);
	});

	[Fact]
	public void J8_LookMoveZoomAndFindRoot() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Do("wait 13");
		Transform player = GameObject.Find("Player").transform;
		var cam = player.GetComponent<PlayerCamControl>();
		// A normalized copy is kept, since cam.forward is read again after the look.
		Vector3 forward = cam.forward.normalized;
		Play.Do("look 150 0", "frames 2");
		Assert.True(Vector3.Angle(forward, cam.forward) > 5);

		Vector3 at = player.position;
		Play.Do("hold W", "wait 0.5", "release W", "wait 0.3");
		// Movement is measured along the player's own forward and right axes; a 0.5 s hold of W or
		// D must carry it more than 2 units that way.
		Assert.True(Vector3.Dot(player.position - at, player.TransformDirection(Vector3.forward)) > 2);
		at = player.position;
		Play.Do("hold D", "wait 0.5", "release D", "wait 0.3");
		Assert.True(Vector3.Dot(player.position - at, player.TransformDirection(Vector3.right)) > 2);
		at = player.position;
		// The third look value, with no key held, also moves the player forward by more than 1
		// unit.
		Play.Do("look 0 0 5", "wait 0.5");
		Assert.True(Vector3.Dot(player.position - at, player.TransformDirection(Vector3.forward)) > 1);

		Play.Do("hold Mouse1", "wait 1");
		// Holding Mouse1 zooms: game time drops below half speed and the field of view narrows
		// under 40.
		Assert.True(Time.timeScale < 0.5f && Camera.main.fieldOfView < 40, "zoomed: " + Time.timeScale);
		Play.Do("release Mouse1", "wait 1");
		// Precision 3 and 1 are decimal places, so time must be back to 1.000 and the view to
		// 60.0.
		Assert.Equal(1f, Time.timeScale, 3);
		Assert.Equal(60f, Camera.main.fieldOfView, 1);

		Play.Do("key R", "wait 1.5");
		// R turns the camera to face the root, the Overlord's position, within 3 degrees.
		Assert.True(Vector3.Angle(cam.forward, O.transform.position - player.position) < 3);
	});

	[Fact]
	public void J9_CrosshairPicksSocketsForIconAndScanCounter() => Sandbox.Run(() =>
	{
		Play.Start(seed: 7);
		Play.ToLevel();
		Play.Do("wait 20");
		Assert.DoesNotContain("fruitIcons", Play.Screen());
		Assert.Contains("resting on FruitSocket(Clone)", Play.Do("aim FruitSocket(Clone)"));
		// After 15 frames the icon for the socket's fruit, type 0, is drawn.
		Play.Do("frames 15");
		Assert.Contains("Texture fruitIcons0", Play.Screen());
		// A Flower (120 energy, long cooldown) holds the energy given, so the counter shows half.
		Play.Do("key Alpha5", "frames 2");
		Target.energy = 60;
		Play.Do("wait 1.2");
		Transform scan = GameObject.Find("ScanFruit").transform;
		Assert.True(scan.localScale.x > 0.9f);
		// The float cast avoids integer division: 60 energy of 120 gives 0.5 rather than 0;
		// precision 1 compares to one decimal place.
		Assert.Equal((float)Target.energy / Target.maxEnergy, scan.Find("Counter/FillPrime").localScale.x, 1);

		// Two large downward looks move the crosshair off the socket, so the icon goes and the
		// scan counter shrinks away.
		Play.Do("look 0 -400", "look 0 -400", "wait 1");
		Assert.DoesNotContain("fruitIcons", Play.Screen());
		Assert.True(scan.localScale.x < 0.1f);
	});

	[Fact]
	public void J10_DialShowsEachOptionAndSwapsOnRelease() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		// Holding Mouse0 on an aimed socket opens the dial with that socket as its focus.
		Play.Do("wait 20", "aim FruitSocket(Clone)", "frames 15", "hold Mouse0", "frames 2");
		var dial = GameObject.Find("FruitDial").GetComponent<DialMain>();
		Assert.True(dial.isUsed);
		Assert.Same(Target, dial.focus);
		FSocket socket = dial.focus;
		Point(0);
		Play.Do("wait 1.2");
		string[] names = { "Sleeper", "Generator", "Grower", "Pruner", "Flower", "Shooter", "Tendril", "Bomb", "Webber" };
		// Nine options sit 40 degrees apart in FruitType order, option i at 40 × i degrees; each
		// shows its name and hint as labels, and the trailing newline makes a label match whole.
		for (int i = 0; i < 9; i++)
		{
			Point(40 * i);
			string screen = Play.Do("frames 2", "screen");
			Assert.Contains("Label " + names[i] + "\n", screen);
			Assert.Contains("Label " + GameGUI.GetHintText((FruitType)i) + "\n", screen);
		}
		// 160 degrees is option 4, Flower; releasing Mouse0 there closes the dial and swaps the
		// socket to it.
		Point(160);
		Play.Do("release Mouse0", "frames 2");
		Assert.False(dial.isUsed);
		Assert.Equal(FruitType.Flower, Fruit(socket));
	});

	[Fact]
	public void J11_NextPreviousSkipOtherFruitsAndDigitsChooseEach() => Sandbox.Run(() =>
	{
		Play.Start(seed: 7);
		Play.ToLevel();
		Play.Do("wait 20", "aim FruitSocket(Clone)", "frames 15");
		FSocket s = Target;
		for (int i = 1; i <= 9; i++)
		{
			Play.Do("key E");
			// Each E press advances swapType by one; i % 9 makes the ninth press wrap from type 8
			// back to 0.
			Assert.Equal((FruitType)(i % 9), s.swapType);
		}
		// From Default, Q steps back to Slower, the last of the nine, and the fruit changes to it.
		Play.Do("key Q", "frames 2");
		Assert.Equal(FruitType.Slower, Fruit(s));
		for (int i = 1; i <= 9; i++)
		{
			Play.Do("key Alpha" + i, "frames 2");
			// Digit keys choose types directly: Alpha1 gives type 0, Alpha9 gives type 8.
			Assert.Equal((FruitType)(i - 1), Fruit(s));
		}
	});

	[Fact]
	public void J12_EachFruitActs() => Sandbox.Run(() =>
	{
		// Seed 2 with 38 s of growth gives at least eight sockets, one per fruit type tried.
		Play.Start(seed: 2);
		Play.ToLevel();
		Play.Do("wait 38");
		FSocket[] s = O.socketAll.ToArray();
		Assert.True(s.Length >= 8, "sockets: " + s.Length);
		FruitType[] types = { FruitType.EnGenerator, FruitType.NSynthetizer, FruitType.Regrower, FruitType.Flower,
			FruitType.Shooter, FruitType.Tentacle, FruitType.Bomb, FruitType.Slower };
		for (int i = 0; i < types.Length; i++)
			s[i].SwapTo(types[i]);
		// A Mealworm at each of the last four sockets' nodules gives the Shooter, Tentacle, Bomb
		// and Slower something to act on.
		for (int i = 4; i < 8; i++)
			Enemy.Make(s[i].panod, EnemyType.Mealworm);
		Play.Do("frames 2");
		// Every fruit but the generator at s[0] is charged, so each can act at once.
		for (int i = 1; i < 8; i++)
			Charge(s[i]);
		// A terminal Pruner nodule is expected to wither itself; otherwise the check below looks
		// at its children.
		Nodule pruned = s[2].panod.isTerminal ? s[2].panod : null;
		bool grown = false, bullet = false, tendril = false, blast = false, slowed = false;
		// Bullets, tendrils, blasts and the slow status can be brief, so the flags are ORed over
		// 40 samples 6 frames apart.
		for (int f = 0; f < 40; f++)
		{
			Play.Do("frames 6");
			grown |= O.juicepackAll.Any(p => p.juice == Juice.Nutrient && p.amount >= 10);
			bullet |= Play.Do("objects Bullet").Contains("objects named Bullet");
			tendril |= Play.Do("objects Tentacle").Contains("objects named Tentacle");
			blast |= Play.Do("objects Blast").Contains("objects named Blast");
			slowed |= O.enemyAll.Any(e => e.GetComponent<StatusEnemySlow>() && e.GetComponent<StatusEnemySlow>().timeLeft > 0);
		}
		Assert.True(grown, "Grower sends nutrient");
		Assert.True(pruned ? pruned.wither : s[2].panod.GetNoduleChildren().Any(n => n.wither), "Pruner withers");
		// The Grower and Pruner, and below the Bomb, return to Default after acting.
		Assert.Equal(FruitType.Default, Fruit(s[1]));
		Assert.Equal(FruitType.Default, Fruit(s[2]));
		Assert.True(O.nectar > 0);
		Assert.DoesNotContain("Box 0 / 3000", Play.Screen());
		Assert.True(bullet && tendril && blast && slowed, $"{bullet} {tendril} {blast} {slowed}");
		Assert.Equal(FruitType.Default, Fruit(s[6]));
		Assert.True(O.levelRecord.enemiesSlain > 0);
		Assert.True(O.levelRecord.producedJuice >= 20);

		// A full generator becomes a battery.
		s[0].energy = s[0].maxEnergy;
		Play.Do("wait 3.5");
		Assert.Equal(FruitType.EnBattery, Fruit(s[0]));

		// Conquered fruits turn hostile: Chokes send poison, Hives spawn enemies.
		int enemies = O.enemyAll.Count;
		// Every socket but the generator is conquered; Unity's truth test on s[i] skips sockets
		// destroyed meanwhile.
		for (int i = 1; i < s.Length; i++)
			if (s[i])
				s[i].Conquered();
		Play.Do("frames 2");
		Assert.Contains(s, x => x && Fruit(x) == FruitType.EnWaster);
		Assert.Contains(s, x => x && Fruit(x) == FruitType.BugSpawner);
		foreach (FSocket x in s.Skip(1).Where(x => x))
			Charge(x);
		Play.Do("wait 1");
		Assert.Contains(O.juicepackAll, p => p.juice == Juice.Poison);
		Assert.True(O.enemyAll.Count > enemies);
		// A Hive's sound never plays at a standstill or backwards.
		ProtoFruit hive = s.First(x => x && Fruit(x) == FruitType.BugSpawner).fruit;
		// Twenty calls give at least twenty AudioSources, so the pitch range is checked over many
		// sounds.
		for (int i = 0; i < 20; i++)
			hive.Action();
		AudioSource[] calls = hive.GetComponentsInChildren<AudioSource>();
		Assert.True(calls.Length >= 20);
		Assert.All(calls, a => Assert.InRange(a.pitch, 0.5f, 1.5f));
	});

	[Fact]
	public void J17_HudFiguresFollowTheGame() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		string before = Play.Do("wait 8", "screen");
		Assert.Contains("Box 100%", before);
		Play.Do("wait 6");
		Play.Cheats();
		// M and B twice each change nectar and poison, and a Generator on the aimed socket over 16
		// s adds energy, so every figure checked below must differ.
		Play.Do("key M", "key M", "key B", "key B",
			"aim FruitSocket(Clone)", "frames 15", "key Alpha2", "wait 16");
		string after = Play.Screen();
		foreach (string figure in new[] { "max ", " (", " / ", "%" })
			Assert.NotEqual(Box(before, figure), Box(after, figure));
		Assert.Contains("(+", Box(after, " / "));
		// The round counters follow health, energy and nectar (with their tweens' short lag).
		Assert.Equal(O.percHE, Fill("DispHealth"), 0.15f);
		Assert.Equal(O.percEN, Fill("DispEnergy"), 0.15f);
		Assert.Equal(O.percVP, Fill("DispVictory"), 0.15f);
		float victory = Fill("DispVictory");
		Play.Do("key M", "wait 1.5");
		Assert.True(Fill("DispVictory") > victory);
	});

	[Fact]
	public void Rules_JuiceUnloadCapsAndCensus() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Do("wait 15");
		// Each unload sends at most 100 of a juice, and no more nutrient than room left to grow.
		O.storedNutrients = O.storedEnergy = O.storedPoison = 250;
		// With room for 30 more nodules nutrient sends only 30, 250 − 30 = 220, while energy and
		// poison each send 100, down to 150.
		O.nodMax = O.nodCount + 30;
		O.SendMessage("UnloadJuices");
		Assert.Equal(220, O.storedNutrients);
		Assert.Equal(150, O.storedEnergy);
		Assert.Equal(150, O.storedPoison);
		// With no room left nutrient stays at 220, and an empty energy store sends nothing.
		O.nodMax = O.nodCount;
		O.storedEnergy = 0;
		O.SendMessage("UnloadJuices");
		Assert.Equal(220, O.storedNutrients);
		Assert.Equal(0, O.storedEnergy);

		// The census sums the packs in flight, the socket energies and caps, and the infected nodules.
		Time.timeScale = 0;
		Play.Do("frames 2");
		int energy = O.roamingEnergy, nutrients = O.roamingNutrients, poison = O.roamingPoison, cap = O.capEnergy, infected = O.nodInfected;
		JuicePack.Make(O.firstNod, Juice.Energy, 7);
		JuicePack.Make(O.firstNod, Juice.Nutrient, 11);
		JuicePack.Make(O.firstNod, Juice.Poison, 13);
		O.socketAll[0].energy += 3;
		// The generator raises capEnergy by 100 and the 3 energy added to socket 0 lowers it by 3,
		// so capEnergy counts room left.
		O.socketAll[1].SwapTo(FruitType.EnGenerator);
		O.nodAll.Last().poisoned = true;
		Play.Do("frames 2");
		O.RequestCensus();
		Play.Do("frames 1");
		Assert.Equal(energy + 7 + 3, O.roamingEnergy);
		Assert.Equal(nutrients + 11, O.roamingNutrients);
		Assert.Equal(poison + 13, O.roamingPoison);
		Assert.Equal(cap + 100 - 3, O.capEnergy);
		Assert.Equal(infected + 1, O.nodInfected);
	});

	[Fact]
	public void Rules_GeneratorCapPruningAndFruitStepping() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Do("wait 20");
		FSocket s = O.socketAll[0];
		s.SwapTo(FruitType.EnGenerator);
		Play.Do("frames 2", "wait 0.5");
		// A generator makes 20 unless that would bring the tree's energy to its cap.
		int made = O.levelRecord.producedJuice;
		// E.g. with capEnergy 500 and 100 roaming, storedEnergy is 380; 20 more would reach
		// exactly 500 and Action refuses, while at 379 the total 499 is allowed.
		O.storedEnergy = O.capEnergy - O.roamingEnergy - 20;
		Assert.False(s.fruit.Action());
		O.storedEnergy--;
		Assert.True(s.fruit.Action());
		Assert.Equal(made + 20, O.levelRecord.producedJuice);

		// Pruning marks nodules from the longest tips only for nutrient beyond the room left.
		O.storedNutrients = O.capNutrients - O.roamingNutrients - 5;
		// Room 5 for 5 marks nothing; 3 more stored leaves room 2, so between one and three
		// nodules are marked, the longest tip among them.
		Nodule.PruneExcess(5);
		Assert.DoesNotContain(O.nodAll, n => n.wither && n.poisoned);
		O.storedNutrients += 3;
		Nodule.PruneExcess(5);
		Nodule[] marked = O.nodAll.Where(n => n.wither && n.poisoned).ToArray();
		Assert.InRange(marked.Length, 1, 3);
		Assert.Contains(Nodule.GetTerminals()[0], marked);
		// The picks bounce over the three longest tips (0 1 2 1 0), climbing toward the root.
		var tips = Nodule.GetTerminals();
		Assert.Equal(tips[0].GetNeighbourAway(true, 2), Nodule.GetNodsFromLongestTerminals(5)[4]);
		// A marked nodule dies without unloading its fruit's energy.
		FSocket held = O.socketAll[1];
		held.panod.wither = held.panod.poisoned = true;
		held.energy = 40;
		held.panod.Die();
		Assert.Equal(40, held.energy);

		// Stepping skips the types the rule set keeps from the player.
		GameSession.ME.ruleset.GetFruitStat(FruitType.Flower).nonPlayerControlled = true;
		// With Flower barred, Next from Regrower skips it to Shooter and Prev from Shooter skips
		// it back.
		s.SwapTo(FruitType.Regrower);
		s.Next();
		Assert.Equal(FruitType.Shooter, s.swapType);
		s.Prev();
		Assert.Equal(FruitType.Regrower, s.swapType);
		// Stepping wraps: Next from Slower gives Default and Prev from Default gives Slower.
		s.SwapTo(FruitType.Slower);
		s.Next();
		Assert.Equal(FruitType.Default, s.swapType);
		s.Prev();
		Assert.Equal(FruitType.Slower, s.swapType);
		// EnBattery is outside the player's steps, and Prev from it lands on Slower.
		s.SwapTo(FruitType.EnBattery);
		s.Prev();
		Assert.Equal(FruitType.Slower, s.swapType);
	});

	[Fact]
	public void Rules_DialSelectsNothingInItsDeadCentreOrPastItsOuterRim() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Do("wait 20", "aim FruitSocket(Clone)", "frames 15", "hold Mouse0", "frames 2");
		var dial = GameObject.Find("FruitDial").GetComponent<DialMain>();
		// 140 px lies in the dead centre and 560 px past the rim, both giving selection −1; the
		// 250 px used in J10 lies between.
		Point(90, 140);
		Assert.Equal(-1, dial.selection);
		Point(90, 560);
		Assert.Equal(-1, dial.selection);
	});
}
