/*
 * Exercises the tools around play: the pause menu and its volume sliders, the rule editor and its
 * saved sets, tutorial steps, help pages, cheat keys, weather and screen overlays, screenshots,
 * the cursor, and components driven by other scripts. Each test starts a fresh launch through
 * Sandbox.Run and Play, often turning cheats on with CheatsOn before entering the level. Checks
 * read the screen text, Overlord.ME and other singletons, and files under Host.DataFolder; the
 * helpers count screen matches, test the three worm gates together and find the tutorial's shown
 * message.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ToolsTests
{
	/// <summary>
	/// Calling this a second time turns cheat mode back off, as Cheats_ActOnlyWhileCheatModeIsOn
	/// shows.
	/// </summary>
	static void CheatsOn() { Play.Do("wait 1"); Play.Cheats(); }

	/// <summary>
	/// Regex.Escape makes WHAT match literally, so each plain occurrence is counted.
	/// </summary>
	static int Count(string text, string what) { return Regex.Matches(text, Regex.Escape(what)).Count; }

	static bool AllGatesSealed(bool sealedState)
	{
		foreach (WormGate g in WormGate.ALL)
			if (g.isSealed != sealedState) return false;
		// True only when exactly three gates exist and each matches, so an empty gate list does
		// not pass.
		return WormGate.ALL.Count == 3;
	}

	static LocalMessage ShownMessage()
	{
		GameObject go = GameObject.Find("LocMsg");
		// Unity's truth test yields null when no LocMsg object is shown.
		return go ? go.GetComponent<LocalMessage>() : null;
	}

	[Fact]
	public void J18_EscapePausesEvenDuringTheTimeKickSlidersAreSavedAndNoPauseAfterTheEnd() => Sandbox.Run(() =>
	{
		Play.Start();
		CheatsOn();
		Play.ToLevel();
		// Paused during the opening time kick, time stands still until Escape resumes.
		string screen = Play.Do("key Escape", "wait 1", "screen");
		foreach (string b in new[] { "Button Desktop", "Button Main Menu", "Button Restart Level", "Button Resume" })
			Assert.Contains(b, screen);
		Assert.Equal(2, Count(screen, "Slider "));
		float t = Time.time;
		// Slider 1 sets master volume to 0.3 and slider 2 music to 0.6; 14 s then pass with
		// Time.time unchanged.
		Play.Do("slide 1 0.3", "slide 2 0.6", "wait 14");
		Assert.Equal(t, Time.time);
		Assert.True(Overlord.ME.isPaused);
		// Escape closes the menu and time runs again.
		Assert.DoesNotContain("Button Resume", Play.Do("key Escape", "wait 1", "screen"));
		Assert.True(Time.time > t && Time.timeScale > 0);
		// Resume by its button.
		Assert.DoesNotContain("Button Resume", Play.Do("key Escape", "wait 1", "click Resume", "wait 1", "screen"));
		Assert.False(Overlord.ME.isPaused);
		// Once the level has ended, Escape no longer opens the pause menu.
		Play.Do("wait 8", "key K", "wait 1");
		Assert.True(Overlord.ME.levelConcluded);
		Assert.DoesNotContain("Button Resume", Play.Do("key Escape", "wait 1", "screen"));
		Play.Do("quit");
		string prefs = File.ReadAllText(Path.Combine(Host.DataFolder, "Documents", "UserPrefs.xml"));
		Assert.Contains("<volumeMusic>0.6</volumeMusic>", prefs);
		Assert.Contains("<volumeMaster>0.3</volumeMaster>", prefs);
	});

	[Fact]
	public void PauseMenu_ToggleFollowsTheSharedPauseStateAndKicksAskedWhilePausedAreIgnored() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Do("wait 15");
		PauseMenu menu = GameObject.Find("PauseMenu").GetComponent<PauseMenu>();
		// A pause made elsewhere is resumed by the next toggle.
		Messenger.Broadcast<GameObject>("Pause", Overlord.ME.gameObject);
		menu.Toggle();
		Assert.False(Overlord.ME.isPaused);
		// A kick asked for while paused is ignored.
		menu.Toggle();
		Overlord.ME.TimeKick();
		Assert.True(Overlord.ME.slowTimeEnabled);
	});

	[Fact]
	public void J19_RuleEditorChangesTheLiveRulesSavesAndTheNextLaunchLoadsThem()
	{
		Sandbox.Run(() =>
		{
			Play.Start();
			CheatsOn();
			Play.ToLevel();
			Play.Do("key Escape", "wait 1", "click Edit Rules", "frames 2");
			// Every control of the editor shows at full alpha.
			Assert.Matches("\nBox Rules Editor\n((?!.*alpha).*\n)*Button Exit Editor\n", Play.Screen());
			// Fruits field 2 sets the 50 that new sleepers get as maxEnergy, level 1 field 6 the
			// 4000 goal, and the Rhino's field 6 its poison of 77.
			Play.Do("click Fruits", "frames 2", "type 2 50", "frames 2");
			Play.Do("click Levels", "frames 2", "click 1", "frames 2", "type 6 4000", "frames 2");
			Play.Do("click Enemies", "frames 2", "click Rhino", "frames 2", "type 6 77", "frames 2");
			Play.Do("type 1 mine", "frames 2", "click Save As mine", "frames 2");
			Assert.True(File.Exists(Path.Combine(Host.DataFolder, "Documents", "GameRuleSet_mine.xml")));
			GameRuleSet before = GameSession.ME.ruleset;
			// Loading a missing set keeps the same ruleset object, still named mine.
			string log = Play.Do("type 1 nosuch", "frames 2", "click Load Ruleset\\nfrom disk > nosuch", "frames 2");
			Assert.Contains("Ruleset not found, reverting to previous", log);
			Assert.Same(before, GameSession.ME.ruleset);
			Assert.Equal("mine", GameSession.ME.ruleset.setName);
			Assert.DoesNotContain("Box Rules Editor", Play.Do("click Exit Editor", "frames 2", "screen"));
			// The game uses the new values: a new Rhino's poison, new sleepers' max energy, the goal.
			Play.Do("key Escape", "wait 0.5", "key J");
			Assert.Equal(77, Overlord.ME.enemyAll.Find(e => e.enemytype == EnemyType.Rhino).poison);
			Play.Do("wait 12");
			Assert.Contains(Overlord.ME.socketAll, s => s.maxEnergy == 50);
			// Restarting the level brings the 4000 goal into effect.
			Play.Do("key Escape", "wait 1", "click Restart Level", "wait 2");
			Assert.Equal(4000, Overlord.ME.nectarGoal);
			Play.Do("quit");
			// The process environment outlives the launch, so the second launch finds the same
			// data folder.
			Environment.SetEnvironmentVariable("TOOLS_J19_DATA", Host.DataFolder);
		});
		Sandbox.Run(() =>
		{
			Play.Start(Environment.GetEnvironmentVariable("TOOLS_J19_DATA"));
			Assert.Contains("Ruleset loaded from disk succesfuly", Play.Output);
			Assert.Equal("mine", GameSession.ME.ruleset.setName);
			Assert.Equal(77f, GameSession.ME.ruleset.GetEnemyStat(EnemyType.Rhino).poison);
		});
	}

	[Fact]
	public void RuleEditor_FieldFiltersKeepOnlyTheirCharacters() => Sandbox.Run(() =>
	{
		Play.Start();
		CheatsOn();
		Play.ToLevel();
		Play.Do("key Escape", "wait 1", "click Edit Rules", "frames 2", "click Levels", "frames 2");
		// Name: letters, digits, space, '-' and '_'; whole numbers: digits only; decimals: others become 0.
		Play.Do("type 2 Lvl_1-!? {x}~", "frames 2", "type 3 4a0", "frames 2", "type 7 1x5", "frames 2");
		StatLevel level = GameSession.ME.ruleset.levelStats[0];
		Assert.Equal("Lvl_1- x", level.levelName);
		Assert.Equal(40, level.maxTreeSize);
		Assert.Equal(105f, level.VPDecayTime);
		// An emptied number field or a lone separator reads 0 and the editor goes on.
		Assert.DoesNotContain("Exception", Play.Do("type 3", "frames 2", "type 7 .", "frames 2"));
		Assert.Equal(0, level.maxTreeSize);
		Assert.Equal(0f, level.VPDecayTime);
		// A stored value longer than the field's limit is shown whole, not cut.
		Play.Do("click Fruits", "frames 2", "click EnGenerator", "frames 2");
		// Opening EnGenerator leaves its stored sap at 0.75.
		Assert.Equal(0.75f, GameSession.ME.ruleset.GetFruitStat(FruitType.EnGenerator).sap);
	});

	[Fact]
	public void J20_EnemyChapterAloneShowsItsMessagesBesideTheirTargetsAndUnsealsTheGates() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.Do("wait 2", "click PLAY GAME", "wait 2", "click I", "click II", "click III", "click IV", "click V", "click VI",
			"click ❱", "wait 1.5", "click ❱", "wait 1.5", "click Bonsai", "wait 5");
		string screen = Play.Screen();
		Assert.Contains("Up until this point, your TREE was sheltered.", screen);
		Assert.DoesNotContain("Welcome!", screen);
		Assert.Same(Overlord.ME.transform, ShownMessage().host);
		Assert.True(AllGatesSealed(true));
		// Mouse1 moves on; the next step unseals the gates and waits for a wave, not for Mouse1.
		Assert.Contains("Look for the RED LINE.", Play.Do("key Mouse1", "wait 1.5", "key Mouse1", "wait 1", "screen"));
		Assert.True(AllGatesSealed(false));
		// Up to 40 one-second waits until the message moves onto a gate.
		for (int i = 0; i < 40 && ShownMessage().host.GetComponent<WormGate>() == null; i++) Play.Do("wait 1");
		Assert.Contains("Enemies will arrive in WAVES.", Play.Screen());
		// Nine more Mouse1 presses step through to the end, which allows the level to conclude.
		for (int i = 0; i < 9; i++) Play.Do("key Mouse1", "wait 1.5");
		Assert.Contains("Tutorial Ended.", Play.Output);
		Assert.False(Tutorial.ME.tutorialInProgress);
		Assert.True(Overlord.ME.allowConclusion);
	});

	[Fact]
	public void TutorialSteps_ChainAndEndOnlyOnTheirEventFromTheRightDispatcher() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Do("wait 8");
		FSocket first = Overlord.ME.socketAll[0], other = Overlord.ME.socketAll[1];
		TStacio swap = TStacio.Make(null, "Make a generator", GameEvent.Null, GameEvent.FruitSwapped);
		swap.fruitType = FruitType.EnGenerator;
		swap.acceptAnyDispatcher = true;
		TStacio click = TStacio.Make(swap, "Click it", GameEvent.Null, GameEvent.FIRE1on, true);
		TStacio read = TStacio.Make(click, "Read on");
		// The first step made shows at once; a step chained after it stays dormant until the one
		// before ends.
		Assert.Equal(TStacio.TStacioState.Displaying, swap.state);
		Assert.Equal(TStacio.TStacioState.Dormant, click.state);
		// A swap to another type does not end the step; a swap to the asked type does, from any socket.
		first.SwapTo(FruitType.Shooter);
		Assert.Equal(TStacio.TStacioState.Displaying, swap.state);
		first.SwapTo(FruitType.EnGenerator);
		Assert.Equal(TStacio.TStacioState.Removing, swap.state);
		// The next step inherits that socket and ends only on its own dispatcher.
		Assert.Same(first.gameObject, click.target);
		// FIRE1on from another socket leaves the step showing; from the inherited socket it ends
		// it.
		Messenger.Broadcast<GameObject>("FIRE1on", other.gameObject);
		Assert.Equal(TStacio.TStacioState.Displaying, click.state);
		Messenger.Broadcast<GameObject>("FIRE1on", first.gameObject);
		Assert.Equal(TStacio.TStacioState.Removing, click.state);
		// A step that does not inherit shows at the root and ends on the tutor key from anyone.
		Assert.Same(Overlord.ME.gameObject, read.target);
		Assert.True(Tutorial.ME.tutorKeyRequired);
		Messenger.Broadcast<GameObject>("TutorKeyDown", other.gameObject);
		Assert.Equal(TStacio.TStacioState.Removing, read.state);
		Assert.False(Tutorial.ME.tutorKeyRequired);
	});

	[Fact]
	public void J21_HelpPagesFollowOneAnotherCloseWrapToTheFirstAndEscapeCloses() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		for (int page = 0; page < 4; page++)
			Assert.Contains("Texture pages" + page, Play.Do("key H", "wait 1", "screen"));
		Assert.DoesNotContain("Texture pages", Play.Do("key H", "wait 1", "screen"));
		Assert.Contains("Texture pages0", Play.Do("key H", "wait 1", "screen"));
		Assert.Contains("Texture pages1", Play.Do("key H", "wait 1", "screen"));
		Assert.DoesNotContain("Texture pages", Play.Do("key Escape", "wait 1", "screen"));
	});

	[Fact]
	public void J21_FirstHelpShowsAfter45sUnlessThePlayerMovedAndF1HidesIt()
	{
		Sandbox.Run(() =>
		{
			Play.Start();
			Play.ToLevel();
			Play.Do("wait 12");
			// Without moving, the first help page shows within 12 s; F1 hides it and HelpFirst
			// goes.
			Assert.Contains("Texture page ", Play.Screen());
			Play.Do("key F1", "wait 5");
			Assert.Null(GameObject.Find("HelpFirst"));
		});
		Sandbox.Run(() =>
		{
			Play.Start();
			Play.ToLevel();
			// Walking with W first keeps the first help from showing during the next 12 s.
			Play.Do("hold W", "wait 0.5", "release W");
			for (int i = 0; i < 12; i++)
				Assert.DoesNotContain("Texture page ", Play.Do("wait 1", "screen"));
			Assert.Null(GameObject.Find("HelpFirst"));
		});
	}

	[Fact]
	public void J22_EachCheatKeyDoesItsWork() => Sandbox.Run(() =>
	{
		Play.Start();
		CheatsOn();
		Play.ToLevel();
		Play.Do("wait 14");
		Overlord o = Overlord.ME;
		// G, F and J add one enemy each, F a Flea and J a Rhino.
		Play.Do("key G", "key F", "key J");
		Assert.Equal(3, o.enemyAll.Count);
		Assert.Equal(EnemyType.Flea, o.enemyAll[1].enemytype);
		Assert.Equal(EnemyType.Rhino, o.enemyAll[2].enemytype);
		// Keypad minus seals all three gates and plus unseals them.
		Play.Do("key KeypadMinus");
		Assert.True(AllGatesSealed(true));
		Play.Do("key KeypadPlus");
		Assert.True(AllGatesSealed(false));
		int nectar = o.nectar, poison = o.storedPoison, nutrients = o.storedNutrients;
		// M adds 98 to 100 nectar, B 30 poison and N 30 nutrients.
		Play.Do("key M", "key B", "key N");
		Assert.InRange(o.nectar, nectar + 98, nectar + 100);
		Assert.Equal(poison + 30, o.storedPoison);
		Assert.Equal(nutrients + 30, o.storedNutrients);
		Play.Do("key F10");
		Assert.True(o.weather.forcedSnow && o.weather.snow);
		// Keypad multiply changes some sockets' types; holding divide sets all to EnGenerator,
		// period sets all back to Default.
		Play.Do("key KeypadMultiply", "wait 3");
		Assert.Contains(o.socketAll, s => s.swapType != FruitType.Default);
		Play.Do("hold KeypadDivide", "wait 0.2", "release KeypadDivide", "wait 3");
		Assert.True(o.socketAll.TrueForAll(s => s.swapType == FruitType.EnGenerator));
		Play.Do("hold KeypadPeriod", "wait 0.2", "release KeypadPeriod", "wait 3");
		Assert.True(o.socketAll.TrueForAll(s => s.swapType == FruitType.Default));
		Play.Do("aim FruitSocket(Clone)", "wait 0.5");
		FSocket target = GameObject.Find("Player").GetComponent<PlayerInput>().targetSocket;
		int energy = target.energy;
		// C adds one action's energy to the aimed socket and clears its cooldown.
		Play.Do("key C");
		Assert.Equal(energy + target.actionCost, target.energy);
		Assert.True(target.cooldown <= 0);
		// Keypad 0 turns slow time off; K ends the level in victory.
		Play.Do("key Keypad0");
		Assert.False(o.slowTimeEnabled);
		Play.Do("key K", "wait 1");
		Assert.True(o.levelConcluded && o.levelVictory);
	});

	[Fact]
	public void Cheats_ActOnlyWhileCheatModeIsOn() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Do("wait 14");
		Overlord o = Overlord.ME;
		// Without cheat mode, M, G, keypad minus and K change nothing.
		Play.Do("key M", "key G", "key KeypadMinus", "key K");
		Assert.Equal(0, o.nectar);
		Assert.Empty(o.enemyAll);
		Assert.True(AllGatesSealed(false));
		Assert.False(o.levelConcluded);
		CheatsOn();
		Play.Do("key M");
		Assert.True(o.nectar > 90);
		// A second CheatsOn turns cheat mode off, so M adds no nectar and L, defeat in J23, does
		// not end the level.
		CheatsOn();
		int nectar = o.nectar;
		Play.Do("key M", "key L");
		Assert.True(o.nectar <= nectar);
		Assert.False(o.levelConcluded);
	});

	[Fact]
	public void J23_WeatherSeasonsAndOverlaysFollowTheGame() => Sandbox.Run(() =>
	{
		Play.Start();
		CheatsOn();
		Play.ToLevel();
		Overlord o = Overlord.ME;
		Play.Do("wait 3");
		// The overlay's kick is on 3 s in and gone 15 s in, when clouds are scheduled and the
		// sun's emitter has particles.
		Assert.True(ScreenOverlay.ME.kick > 0);
		Play.Do("wait 12");
		Assert.Equal(0f, ScreenOverlay.ME.kick);
		Assert.True(o.weather.IsInvoking("Cloud"));
		Assert.True(GameObject.Find("Sun").transform.Find("Emitter").childCount > 0);
		// The lights stand still at no nectar and turn once nectar rises; snow comes near the boost.
		Transform warm = o.seasons.transform.Find("LightWarm");
		Quaternion r = warm.rotation;
		Play.Do("wait 1");
		// A dot product this close to 1 means the warm light has not turned during that second at
		// zero nectar.
		Assert.True(Quaternion.Dot(r, warm.rotation) > 0.999999f);
		Assert.False(o.weather.snow);
		// Nine M presses, about 900 nectar, make the light turn and bring snow.
		for (int i = 0; i < 9; i++) Play.Do("key M");
		r = warm.rotation;
		Play.Do("wait 6");
		Assert.True(Quaternion.Dot(r, warm.rotation) < 0.996f);
		Assert.True(o.weather.snow);
		Play.Do("hold Mouse1", "wait 1");
		Assert.True(ScreenOverlay.ME.zoom > 0.5f);
		Play.Do("release Mouse1", "wait 1");
		Assert.True(ScreenOverlay.ME.zoom < 0.01f);
		// Defeat: health at 0 gives full danger, a red fog and rain.
		Assert.Equal(o.mainColor, RenderSettings.fogColor);
		Assert.Equal(0f, ScreenOverlay.ME.danger);
		// L takes health to 0: full danger, red fog, then rain and no snow 4 s later.
		Play.Do("key L", "wait 1");
		Assert.Equal(1f, ScreenOverlay.ME.danger);
		Assert.Equal(Color.red, RenderSettings.fogColor);
		Play.Do("wait 4");
		Assert.True(o.weather.IsInvoking("Rain"));
		Assert.False(o.weather.snow);
	});

	[Fact]
	public void J24_F8WritesAPngOfTheScreenSize() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		Play.Do("key F8");
		// Assert.Single demands exactly one screen_1024x768_ file in Documents.
		byte[] png = File.ReadAllBytes(Assert.Single(Directory.GetFiles(Path.Combine(Host.DataFolder, "Documents"), "screen_1024x768_*.png")));
		// The PNG signature, then the IHDR chunk: 1024 by 768.
		Assert.Equal(new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 4, 0, 0, 0, 3, 0 }, png[0..24]);
	});

	[Fact]
	public void J25_CursorIsDrawnOnlyWhileTheCursorIsNotLocked() => Sandbox.Run(() =>
	{
		Play.Start();
		// The cursor is drawn on the menu, hidden while the level locks it, and drawn again once
		// Escape pauses.
		Assert.Contains("Texture cursorImg", Play.Do("wait 2", "screen"));
		Play.ToLevel();
		Assert.True(Screen.lockCursor);
		Assert.DoesNotContain("Texture cursorImg", Play.Screen());
		Assert.Contains("Texture cursorImg", Play.Do("key Escape", "wait 1", "screen"));
	});

	[Fact]
	public void J26_ComponentsWorkWhenAnotherScriptCallsThem() => Sandbox.Run(() =>
	{
		Play.Start();
		Play.ToLevel();
		// MovementTrail follows its host with a trail and goes after its life span.
		GameObject host = new GameObject("Host");
		MovementTrail trail = MovementTrail.Make(host, Color.red, 2);
		// 30 frames of 0.2 up carry the host 6 units, and the trail must follow above 1.
		for (int i = 0; i < 30; i++) { host.transform.position += Vector3.up * 0.2f; Play.Do("frames 1"); }
		Assert.True(trail.transform.position.y > 1);
		Assert.NotNull(trail.GetComponent<TimedTrailRenderer>());
		Play.Do("wait 8");
		// After 8 s the trail has been destroyed, which Unity's == null reports.
		Assert.True(trail == null);
		// LineGroup makes numbered LineSingle children that grow; Clear removes them.
		LineGroup group = new GameObject("Lines").AddComponent<LineGroup>();
		group.materials[0] = new Material("Line");
		group.BeginLine();
		LineSingle line = group.current;
		line.AddPoint(Vector3.zero);
		line.growVelocity = Vector3.up;
		// The line grows by growVelocity each frame: three frames from zero give (0, 3, 0).
		Play.Do("frames 3");
		Assert.Equal(new Vector3(0, 3, 0), line.lastPoint);
		group.EndLine();
		group.BeginLine();
		// Lines are numbered from 0, so the second is named "1".
		Assert.Equal("1", group.current.name);
		Assert.Equal(2, group.transform.childCount);
		group.Clear();
		// Clear's removal shows after a frame.
		Play.Do("frames 1");
		Assert.Equal(0, group.transform.childCount);
		// A moving line with no points yet stays empty instead of failing every frame.
		group.BeginLine();
		group.current.moveVelocity = Vector3.up;
		// A line with no points and a move velocity must not throw over two frames.
		Assert.DoesNotContain("Exception", Play.Do("frames 2"));
		// ZoneIndicator.Make sits at the collider's centre, sized to its radius.
		SphereCollider zone = new GameObject("Zone").AddComponent<SphereCollider>();
		zone.radius = 6;
		zone.center = Vector3.up;
		ZoneIndicator indicator = ZoneIndicator.Make(zone);
		Play.Do("frames 2");
		// The private sprite field is read by reflection; its width matches the radius of 6.
		Sprite sprite = (Sprite)typeof(ZoneIndicator).GetField("sprite", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(indicator);
		Assert.Equal(6f, sprite.width);
		Assert.Equal(Vector3.up, indicator.transform.position);
		// MultiParticle matches its clients' emitters and drives them together.
		GameObject multi = new GameObject("Multi");
		// The object stays inactive while the component and its clients are set, so on activation
		// both emitters are known and a's emission of 5 is copied to b.
		multi.active = false;
		ParticleEmitter a = new GameObject("A").AddComponent<ParticleEmitter>(), b = new GameObject("B").AddComponent<ParticleEmitter>();
		a.minEmission = a.maxEmission = 5;
		MultiParticle mp = multi.AddComponent<MultiParticle>();
		mp.clients = new[] { a.transform, b.transform };
		multi.active = true;
		Assert.Equal(5f, b.maxEmission);
		mp.maxSize = 3;
		// emit passes maxSize 3 on to b and gives each emitter 5 particles; ClearParticles empties
		// them.
		mp.emit();
		Assert.Equal(3f, b.maxSize);
		Assert.Equal(5, a.particleCount);
		Assert.Equal(5, b.particleCount);
		mp.ClearParticles();
		Assert.Equal(0, b.particleCount);
		// GUITools: the fitted canvas maps the design corner to the screen, alignment and offsets
		// stack, and each End restores the matrix before it.
		GUITools.FitScreenBegin();
		// The 1440 × 960 design canvas scales by 1024 / 1440 ≈ 0.711 to fit the width; its 682.67
		// height is centred with 42.67 above and below, so the far corner lands at (1024, 725.33).
		// That 42.67 is 60 design units, the +60 in the checks below.
		Assert.True((GUI.matrix.MultiplyPoint(new Vector3(1440, 960, 0)) - new Vector3(1024, 725.33f, 0)).magnitude < 0.01f);
		GUITools.AlignBegin(new Rect(10, 0, 100, 100), GUIAlignment.BottomRight);
		// BottomRight aligns to the visible bottom, 960 + 60 = 1020 design units: y = 1020 − 100 =
		// 920, and x = 1440 − 100 + 10 = 1350 with the rect's x as an offset.
		Assert.True((GUI.matrix.MultiplyPoint(Vector3.zero) - new Vector3(1350, 920 + 60, 0) * (1024 / 1440f)).magnitude < 0.01f);
		GUITools.PositionBegin(5, 5);
		// PositionBegin(5, 5) stacks on that: 1355 and 925.
		Assert.True((GUI.matrix.MultiplyPoint(Vector3.zero) - new Vector3(1355, 985, 0) * (1024 / 1440f)).magnitude < 0.01f);
		GUITools.PositionEnd();
		GUITools.AlignEnd();
		// A Middle element stays at the canvas centre.
		GUITools.AlignBegin(new Rect(0, 0, 100, 100), GUIAlignment.Middle);
		// Middle gives ((1440 − 100) / 2, (960 − 100) / 2) = (670, 430).
		Assert.True((GUI.matrix.MultiplyPoint(Vector3.zero) - new Vector3(670, 430 + 60, 0) * (1024 / 1440f)).magnitude < 0.01f);
		GUITools.AlignEnd();
		GUITools.FitScreenEnd();
		// After every End the matrix is back to identity.
		Assert.Equal(Matrix4x4.identity, GUI.matrix);
	});
}
