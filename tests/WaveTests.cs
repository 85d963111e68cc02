/*
 * Xunit tests that run the game inside Sandbox.Run and drive it through Play commands (keys,
 * waits, frame batches, clicks). They then read the state back through the static Overlord.ME,
 * WormGate.ALL and ConclusionMenu.ME, and through the text dump that Play.Screen returns. Each
 * test calls Play.Start and then Play.ToLevel before it touches level state, and some tests also
 * turn cheats on. The Until helper polls a condition between frame batches, so assertions hold
 * even when timings spread. The tests cover wave gates, poison and healing, victory and defeat
 * with the record screen, kill counting, wave credit, gate placement and fruit harm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class WaveTests
{
	/// Runs frames, STEP seconds at a time, until COND holds or SECONDS have passed; true if it held.
	static bool Until(Func<bool> cond, float seconds, float step = 0.5f)
	{
		// The condition is checked before each batch, and step × 60 rounded gives the frame count,
		// so a step of 0.5 runs 30 frames and a step of 1/60 runs 1 frame. Waiting 40 seconds with
		// a step of 0.5 gives at most 80 checks inside the loop.
		for (float t = 0; t < seconds; t += step)
		{
			if (cond()) return true;
			Play.Do("frames " + Mathf.RoundToInt(step * 60));
		}
		// There is one last check after the loop, so a condition that became true during the final
		// batch still counts.
		return cond();
	}


	/// <summary>
	/// This is evaluated afresh on each call, so after a restart it picks among the new gates.
	/// First throws if ALL is empty.
	/// </summary>
	static WormGate FirstGate() { return WormGate.ALL.OrderBy(g => g.timeToNextWave).First(); }

	[Fact]
	public void J13_GatesRevealCountDownAndReleaseWavesThatBuzzAndChatter() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Assert.Equal(3, WormGate.ALL.Count);
		WaveCountdown countdown = GameObject.Find("WaveCountdown").GetComponent<WaveCountdown>();
		WormGate gate = FirstGate();
		// The gate must reveal itself before the countdown widget does. The widget then catches up
		// within 3 seconds, while the wave is still about 15 seconds away.
		Assert.True(Until(() => gate.timeToNextWave < 17.5f, 120));
		Assert.True(gate.isRevealed);
		Assert.False(countdown.revealed);
		Assert.Single(WormGate.ALL, g => g.isRevealed);
		Assert.True(Until(() => countdown.revealed, 3));
		Assert.InRange(gate.timeToNextWave, 14f, 16f);
		// The first wave of the hardcoded rule set is all fleas; the gate closes once its credit is spent.
		Assert.True(Until(() => gate.waveCount == 1 && !gate.isRevealed, 40));
		Assert.True(gate.spawnCredit <= 0);
		// Once a wave is done, the next one is 70 to 80 seconds off.
		Assert.InRange(gate.timeToNextWave, 70f, 80f);
		List<Enemy> fleas = Overlord.ME.enemyAll.ToList();
		Assert.True(fleas.Count >= 2);
		Assert.All(fleas, e => Assert.Equal(EnemyType.Flea, e.enemytype));
		// Fleas buzz about the nodules, and the bugs chatter in speech bubbles.
		bool spoke = Until(() => Play.Screen().Contains("Texture speechtail"), 35);
		// Unity's bool conversion on e skips fleas that have been destroyed since they were
		// listed.
		Assert.All(fleas.Where(e => e), e => Assert.Contains(Overlord.ME.nodAll,
			n => Vector3.Distance(n.middle, e.transform.position) < 8));
		Assert.True(spoke);
	});

	[Fact]
	public void J14_PoisonInfectsTipsWithCystsLoweringHealthAndNutrientsHeal() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Cheats();
		Play.Do("wait 20");
		Assert.Contains("Box 100%", Play.Screen());
		Play.Do("key B", "key B", "key B");
		// This waits up to 40 seconds after the three B presses for at least four nodules to be
		// infected.
		Assert.True(Until(() => Overlord.ME.nodInfected >= 4, 40));
		Assert.NotEmpty(Overlord.ME.infectionAll);
		Assert.Contains("Cyst(Clone)", Play.Do("objects Cyst"));
		// The HUD's health eases toward the tree's health.
		int health = int.Parse(Regex.Match(Play.Do("wait 4", "screen"), @"Box (\d+)%").Groups[1].Value);
		Assert.InRange(health, 1, 99);
		// The tolerance is five points either way, so a percHE of 0.6 accepts 55 to 65.
		Assert.InRange(health, Overlord.ME.percHE * 100 - 5, Overlord.ME.percHE * 100 + 5);
		// Only nutrients cure a living nodule (roaming poison may infect it again soon after).
		Play.Do("key N", "key N", "key N");
		// This holds the list of poisoned nodules from the previous poll. Each one-frame poll
		// first asks whether any of them has since been cured, and only then refreshes the list. A
		// cure is therefore caught even if roaming poison infects the nodule again a frame later.
		// The first poll sees an empty list and returns false.
		List<Nodule> infected = new List<Nodule>();
		Assert.True(Until(() =>
		{
			bool healed = infected.Any(n => n && !n.poisoned);
			infected = Overlord.ME.nodAll.Where(n => n.poisoned).ToList();
			return healed;
		}, 30, 1 / 60f));
	});

	[Fact]
	public void J15_NectarAtTheGoalWinsShowsTheRecordAndRestartsAFreshLevel() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Cheats();
		Play.Do("wait 10", "key F", "key F", "key G", "key G", "wait 3");
		List<Enemy> enemies = Overlord.ME.enemyAll.ToList();
		// The old Overlord is kept so its levelRecord can be read after the record screen, and so
		// the restart can be shown to build a new one.
		Overlord first = Overlord.ME;
		for (int i = 0; i < 31; i++) Play.Do("key M");
		// Thirty-one M presses must conclude the level in victory with no wait in between.
		Assert.True(Overlord.ME.levelConcluded && Overlord.ME.levelVictory);
		Play.Do("wait 1");
		Assert.All(Overlord.ME.socketAll, s => Assert.Equal(FruitType.Victor, s.fruit.owntype));
		string screen = Play.Screen();
		Assert.Contains("Label Press SPACE", screen);
		Assert.Contains("Label VICTORY", screen);
		Play.Do("wait 9");
		// Every enemy listed before the win is destroyed or fallen by now.
		Assert.All(enemies, e => Assert.True(!e || e.fallen));
		Play.Do("key Space", "wait 4");
		screen = Play.Screen();
		foreach (string row in new[] { "TIME:", "KILLS:", "JUICE PRODUCED:", "BIGGEST SIZE:", "MOST BUGS AT ONCE:", "WORST INFECTION:" })
			Assert.Contains("Label " + row, screen);
		// The time row must read as any number of minutes, a colon, and two-digit seconds from 00
		// to 59.
		Assert.Matches(@"Label TIME:\nLabel \d+:[0-5]\d\n", screen);
		Assert.Contains("Label BIGGEST SIZE:\nLabel " + first.levelRecord.peakTreeSize + "\n", screen);
		Assert.Contains("Label MOST BUGS AT ONCE:\nLabel " + enemies.Count + "\n", screen);
		Assert.Contains("Button < MAIN MENU", screen);
		Assert.Contains("scene GameLevel", Play.Do("click RESTART", "wait 2"));
		// The level again: no tutorial, nothing of the last one acting, waves on time.
		Assert.NotSame(first, Overlord.ME);
		Assert.Empty(Overlord.ME.enemyAll);
		Assert.Equal(0, ConclusionMenu.ME.phase);
		// The Unity null check skips destroyed gates, so exactly three live, unsealed gates must
		// exist.
		Assert.Equal(3, WormGate.ALL.Count(g => g && !g.isSealed));
		Play.Do("wait 30");
		Assert.DoesNotContain("TUTORIAL", Play.Screen());
		Assert.False(Overlord.ME.levelConcluded);
		Assert.True(Overlord.ME.nodCount > 20);
		// FirstGate is re-evaluated on each poll, so it follows whichever new gate is due first.
		Assert.True(Until(() => FirstGate().waveCount == 1, 60));
		Assert.DoesNotContain("Exception", Play.Output);
	});

	[Fact]
	public void J16_HealthAtZeroLosesWithRainAndTheRecordPages() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Cheats();
		Play.Do("wait 10");
		for (int i = 0; i < 20; i++) Play.Do("key B");
		// Twenty B presses follow, then up to 120 one-second polls until the level concludes.
		Assert.True(Until(() => Overlord.ME.levelConcluded, 120, 1));
		Assert.False(Overlord.ME.levelVictory);
		Play.Do("wait 4");
		// This is true while Rain is scheduled through MonoBehaviour.Invoke.
		Assert.True(Overlord.ME.weather.IsInvoking("Rain"));
		// The scan counter stays hidden over the conquered fruits.
		Assert.Contains("aim: resting on FruitSocket", Play.Do("aim FruitSocket(Clone)", "wait 1.5"));
		// A zero local scale keeps the counter invisible.
		Assert.Equal(Vector3.zero, GameObject.Find("ScanFruit").transform.localScale);
		string screen = Play.Screen();
		Assert.Contains("Label Press SPACE", screen);
		Assert.Contains("Label DEFEAT", screen);
		Play.Do("key Space", "wait 4");
		screen = Play.Screen();
		Assert.Contains("Label WORST INFECTION:\nLabel 100\n", screen);
		Assert.Contains("Button RESTART", screen);
		Assert.Contains("scene MainMenu", Play.Do("click < MAIN MENU", "wait 2"));
	});

	[Fact]
	public void Kills_CountEnemiesThatFallOnceButNotCrawlersThatBurrowAtTheRoot() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Cheats();
		Play.Do("wait 15");
		// A crawler reaching the root adds its poison and burrows: no kill.
		Enemy worm = Enemy.Make(Overlord.ME.nodAll.Find(n => n.generation == 5), EnemyType.Mealworm);
		Assert.True(Until(() => !worm, 40));
		// The sum covers both cases: poison still roaming and poison that has already infected
		// nodules.
		Assert.True(Overlord.ME.totalPoison + Overlord.ME.nodInfected >= 3);
		Assert.Equal(0, Overlord.ME.levelRecord.enemiesSlain);
		// A Behemoth bags fleas; when its branch is pruned it falls, counts once and releases them.
		Play.Do("key J", "frames 2");
		Enemy behemoth = Overlord.ME.enemyAll.Single(e => e.enemytype == EnemyType.Rhino);
		FleaBag bag = behemoth.GetComponent<FleaBag>();
		// This waits until some buzzing enemy points at this behemoth's bag.
		Assert.True(Until(() => Overlord.ME.enemyAll.Any(e => e.GetComponent<EMoveBuzz>() && e.GetComponent<EMoveBuzz>().fleabag == bag), 40));
		// The test withers the parent nodule of the nodule the behemoth is crawling on.
		behemoth.GetComponent<EMoveCrawl>().nCurrent.panod.wither = true;
		// This count is taken before the fall. At least ten more enemies must exist after the bag
		// is released.
		int fleas = Overlord.ME.enemyAll.Count;
		Assert.True(Until(() => behemoth.fallen, 20));
		Play.Do("wait 3");
		Assert.Equal(1, Overlord.ME.levelRecord.enemiesSlain);
		Assert.True(Overlord.ME.enemyAll.Count >= fleas + 10);
		Assert.DoesNotContain(Overlord.ME.enemyAll, e => e.GetComponent<EMoveBuzz>() && e.GetComponent<EMoveBuzz>().fleabag == bag);
		// Shooters' bullets fell fleas, each counted.
		foreach (FSocket s in Overlord.ME.socketAll) s.SwapTo(FruitType.Shooter);
		Play.Do("wait 3");
		// Energy is refilled after the swap so the shooters can fire at once.
		foreach (FSocket s in Overlord.ME.socketAll) s.energy = s.maxEnergy;
		// Three kills means the behemoth plus at least two fleas shot down.
		Assert.True(Until(() => Overlord.ME.levelRecord.enemiesSlain >= 3, 20));
		Assert.Contains(Overlord.ME.enemyAll, e => e.fallen && e.health <= 0);
	});

	[Fact]
	public void WaveCredit_IsBiohazardTimesRatioSharedByGates_SpentOnTypesByWeight() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Do("wait 25");
		WormGate gate = WormGate.ALL[2];
		StatWave wave = new StatWave(80f, 10f, 0.01f) { weights = new float[] { 0, 1, 0, 3, 0 } };
		gate.waves = new List<StatWave> { wave };
		// A zero timer releases the replaced wave on the next update.
		gate.timeToNextWave = 0;
		// Mealworms and Camoubugs cost 10 each: the wave spawns until the credit is spent.
		int expected = (int)Math.Ceiling((int)(Overlord.ME.biohazzard * 10f / 3f) / 10f);
		Play.Do("wait 3");
		Assert.Equal(1, gate.waveCount);
		List<EnemyType> types = Overlord.ME.enemyAll.Select(e => e.enemytype).ToList();
		Assert.Equal(expected, types.Count);
		Assert.All(types, t => Assert.Contains(t, new[] { EnemyType.Mealworm, EnemyType.Camoubug }));
		// A Camoubug weight of 3 against a Mealworm weight of 1 means more than half the enemies
		// are Camoubugs, but not all of them.
		Assert.InRange(types.Count(t => t == EnemyType.Camoubug), types.Count / 2 + 1, types.Count - 1);
		Assert.False(gate.isRevealed);
	});

	[Fact]
	public void GatePlacement_MovesGatesToDistinctNewestTips() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Do("wait 25");
		foreach (WormGate g in WormGate.ALL) g.forceRelocation = true;
		Play.Do("wait 2.1");
		List<Nodule> terms = Nodule.GetTerminals(true);
		Assert.True(terms.Count > 3);
		// The three gates must sit on three different nodules.
		Assert.Equal(3, WormGate.ALL.Select(g => g.nod).Distinct().Count());
		Assert.All(WormGate.ALL, g => Assert.Contains(g.nod, terms));
		// The first three terminals, in GetTerminals order, must have the same generations as the
		// gates sorted from highest to lowest.
		Assert.Equal(terms.Take(3).Select(n => n.generation), WormGate.ALL.Select(g => g.nod.generation).OrderByDescending(x => x));
		Assert.All(WormGate.ALL, g => Assert.Equal(g.nod.end, g.transform.position));
	});

	[Fact]
	public void Conclusion_VictoryIsTestedBeforeDefeatAndTheLevelEndsOnce() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Do("wait 25");
		// In one frame the nectar reaches the goal and every nodule is infected.
		foreach (Nodule n in Overlord.ME.nodAll) n.poisoned = true;
		// The census is requested so infection is recounted in the same frames that the nectar
		// reaches its goal.
		Overlord.ME.RequestCensus();
		Overlord.ME.nectar = Overlord.ME.nectarGoal;
		string log = Play.Do("frames 2");
		Assert.Equal(1f, Overlord.ME.levelRecord.peakInfection);
		Assert.True(Overlord.ME.levelVictory);
		Assert.Equal(1, ConclusionMenu.ME.phase);
		// Each of the three gates logs its sealing exactly once.
		Assert.Equal(3, Regex.Matches(log, "GATE . sealed").Count);
		Assert.Contains("Label VICTORY", Play.Screen());
	});

	[Fact]
	public void RecordTime_ReadsMinutesAndFlooredSeconds() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Cheats();
		Play.Do("wait 10", "key K", "wait 5");
		// 119.6 seconds must show 1:59, which shows the seconds are floored rather than rounded up
		// to 2:00.
		Overlord.ME.levelRecord.time = 119.6f;
		Assert.Contains("Label TIME:\nLabel 1:59\n", Play.Do("key Space", "frames 1", "screen"));
	});

	[Fact]
	public void Harm_LowersFruitHealthByResistanceUntilConqueredIntoAHostileFruit() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Do("wait 25");
		FSocket deep = Overlord.ME.socketAll.First(s => s.panod.generation > 15);
		Assert.True(deep.isInfectable);
		// Only fruits above generation 15 can be infected.
		Assert.False(Overlord.ME.socketAll.First(s => s.panod.generation <= 15).isInfectable);
		Assert.Equal(3f, deep.resistance);
		deep.Harm(1);
		deep.Harm(1);
		// With a resistance of 3, each Harm(1) removes about a third, which fits going from 1 to
		// 0.667 to 0.333.
		Assert.InRange(deep.health, 0.3f, 0.34f);
		Assert.False(deep.infected);
		// The third harm drops health to zero, conquers the fruit, disables its input, and stops
		// it from being infected again.
		deep.Harm(1);
		Assert.True(deep.infected && deep.inputDisabled && !deep.isInfectable);
		Play.Do("wait 1");
		Assert.Contains(deep.fruit.owntype, new[] { FruitType.EnWaster, FruitType.BugSpawner });
		// Poison juice conquers a deep fruit on a poisoned nodule for 3 units.
		FSocket other = Overlord.ME.socketAll.First(s => s.panod.generation > 15 && s != deep);
		other.panod.poisoned = true;
		// Three poison units sent to a poisoned nodule are enough to conquer the deep fruit on it,
		// and the call returns 0.
		Assert.Equal(0, other.panod.receiveJuice(Juice.Poison, 3));
		Assert.True(other.infected);
	});
}
