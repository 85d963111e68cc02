/*
 * Follows the menus outside a level, each test in a fresh launch: the main menu, the timed credits
 * pages, the level setup choices and where they end up, the files a first launch writes and a
 * second reads back, the Shift key toggles, and the fallback when PlayerPrefs name a missing rule
 * set. Checks read the screen text, the printed output, GameSession.ME and the saved files.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Where the XML files written on first launch and on quit are looked for.
	/// </summary>
	static string Documents(string file) { return Path.Combine(Application.dataPath, "Documents", file); }

	[Fact]
	public void J1_MainMenuShowsItsButtonsAndPlayGameLoadsLevelSetup() => Sandbox.Run(() =>
	{
		Play.Start();
		string screen = Play.Do("wait 2", "screen");
		Assert.Contains("Label www.game-homepage.example", screen);
		Assert.Contains("Label ALEX MORGAN | MOME | 2012", screen);
		Assert.Contains("Button PLAY GAME", screen);
		Assert.Contains("Button About", screen);
		Assert.Contains("Button Quit", screen);
		// Cheat mode is off at launch, so no cheatmode label is drawn.
		Assert.DoesNotContain("cheatmode", screen);
		Assert.Contains("scene LevelSetup", Play.Do("click PLAY GAME", "wait 2"));
		Assert.Contains("scene MainMenu", Play.Do("key Escape", "wait 2"));
		// F4 quits from the main menu, stopping the host.
		Play.Do("key F4", "frames 1");
		Assert.False(Host.Running);
	});

	[Fact]
	public void J2_CreditsPagesFollowOnTheirTimersAndStartOver() => Sandbox.Run(() =>
	{
		Play.Start();
		Assert.Contains("scene Credits", Play.Do("wait 2", "click About", "wait 2"));
		// Page 0 shows 7 s, pages 1-7 4 s, page 8 14 s, each plus a 1 s change.
		string[] titles = { "CREATED BY", "TESTING AND\\nADDITIONAL IDEAS", "SUPPORT", "MUSIC", "MUSIC",
			"SPECIAL THANKS TO", "IN MEMORIAM", "THANK YOU \\n for being curious.", "FIND OUT MORE AT", "CREATED BY" };
		// Each wait is the page time plus the 1 s change: 7 + 1 = 8, 4 + 1 = 5, 14 + 1 = 15; the
		// tenth title is the first page again, so nothing follows it.
		float[] shown = { 8, 5, 5, 5, 5, 5, 5, 5, 15, 0 };
		for (int i = 0; i < titles.Length; i++)
		{
			Assert.Contains("Box " + titles[i], Play.Screen());
			if (i == 4) Assert.Contains("Piano Recordings", Play.Screen());
			Play.Do("wait " + shown[i]);
		}
		Assert.Contains("scene MainMenu", Play.Do("click < back to main menu", "wait 2"));
		// Escape from the credits also returns to the main menu.
		Assert.Contains("scene MainMenu", Play.Do("click About", "wait 2", "key Escape", "wait 2"));
	});

	[Fact]
	public void J3_LevelSetupChoicesReachTheSessionTheLevelAndUserPrefs() => Sandbox.Run(() =>
	{
		Play.Start();
		// II and VII turn off tutorials at indexes 1 and 6; hovering IV shows its description.
		Play.Do("wait 2", "click PLAY GAME", "wait 2", "click II", "click VII", "hover IV", "wait 0.5");
		Assert.Contains("Label VIGOR: Learn how to control the growth of your Tree.", Play.Screen());
		Assert.Equal(new[] { true, false, true, true, true, true, false }, GameSession.ME.userprefs.tutorials);
		string page2 = Play.Do("click ❱", "wait 1.5", "screen");
		// The second page opens with Balanced selected, level index 1.
		Assert.Contains("Grid Balanced selected", page2);
		Assert.Equal(1, GameSession.ME.currentLevelIndex);
		string[] lengths = { "shorter", "normal", "longer", "marathon" };
		float[] multipliers = { 0.5f, 1f, 1.5f, 2f };
		for (int i = 0; i < lengths.Length; i++)
		{
			Play.Do("click " + lengths[i], "frames 1");
			Assert.Equal(multipliers[i], GameSession.ME.userprefs.goalMultiplier);
		}
		// Going forward and back again keeps Painful selected.
		Play.Do("click Painful", "click longer", "click ❱", "wait 1.5", "click ❰", "wait 1.5");
		Assert.Contains("Grid Painful selected", Play.Screen());
		Assert.Contains("scene GameLevel", Play.Do("click ❱", "wait 1.5", "click Chaos", "wait 2"));
		Assert.Equal(2, GameSession.ME.currentLevelIndex);
		Assert.Equal(PatternType.Chaotic, GameSession.ME.userprefs.treeshape);
		Assert.Contains("Box 0 / 6000", Play.Screen());
		// Quitting writes UserPrefs, which Load reads back with the shape, multiplier and
		// tutorials chosen.
		Play.Do("quit");
		UserPrefs saved = UserPrefs.Load("UserPrefs");
		Assert.Equal(PatternType.Chaotic, saved.treeshape);
		Assert.Equal(1.5f, saved.goalMultiplier);
		Assert.Equal(new[] { true, false, true, true, true, true, false }, saved.tutorials);
	});

	[Fact]
	public void J4_FirstLaunchWritesTheFilesAndTheSecondLoadsThemFromDisk()
	{
		Sandbox.Run(() =>
		{
			// AppContext data lives outside the reloaded test assembly, so both launches share
			// this data folder.
			AppContext.SetData("MenuTests.J4", Sandbox.NewData());
			Play.Start((string)AppContext.GetData("MenuTests.J4"));
			Assert.Contains("First Session Detected", Play.Output);
			Assert.True(File.Exists(Documents("GameRuleSet_hardcoded.xml")));
			Assert.True(File.Exists(Documents("UserPrefs.xml")));
			// III turns off the third tutorial, index 2, which the second launch finds saved.
			Play.Do("wait 2", "click PLAY GAME", "wait 2", "click III", "wait 0.5", "quit");
		});
		Sandbox.Run(() =>
		{
			Play.Start((string)AppContext.GetData("MenuTests.J4"));
			Assert.Contains("Session Number: 2", Play.Output);
			Assert.Contains("Last Ruleset: hardcoded", Play.Output);
			Assert.Contains("UserPrefs loaded from disk", Play.Output);
			Assert.Contains("Ruleset loaded from disk", Play.Output);
			Assert.DoesNotContain("Hardcoded ruleset created", Play.Output);
			Assert.False(GameSession.ME.userprefs.tutorials[2]);
			Assert.True(GameSession.ME.userprefs.tutorials[3]);
			Assert.Equal("Balanced", GameSession.ME.ruleset.levelStats[1].levelName);
		});
	}

	[Fact]
	public void J5_ShiftKeysToggleKioskAndCheatsAndShiftF4Quits() => Sandbox.Run(() =>
	{
		Play.Start();
		// Shift+Q hides the Quit button and stops F4 from quitting; Shift+F4 still quits and saves
		// UserPrefs.
		string screen = Play.Do("wait 2", "hold LeftShift", "key Q", "release LeftShift", "frames 1", "screen");
		Assert.DoesNotContain("Button Quit", screen);
		Play.Do("key F4", "frames 1");
		Assert.True(Host.Running);
		Assert.Contains("Label cheatmode", Play.Cheats() + Play.Do("frames 1", "screen"));
		Play.Do("hold LeftShift", "key F4");
		Assert.False(Host.Running);
		Assert.True(File.Exists(Documents("UserPrefs.xml")));
	});

	[Fact]
	public void RuleSetNamedInPlayerPrefsButMissing_FallsBackToHardcoded() => Sandbox.Run(() =>
	{
		string data = Sandbox.NewData();
		Host.DataFolder = data;
		// Set before Start, as if three sessions had passed and the last one used a rule set named
		// nosuch.
		PlayerPrefs.SetInt("sessionID", 3);
		PlayerPrefs.SetString("lastRuleSetName", "nosuch");
		PlayerPrefs.SetString("lastUserPrefsName", "UserPrefs");
		Play.Start(data);
		Assert.Contains("Session Number: 4", Play.Output);
		Assert.Contains("Warning: GameRuleSet_nosuch.xml not found", Play.Output);
		Assert.Contains("falling back to hardcoded", Play.Output);
		GameRuleSet rules = GameSession.ME.ruleset;
		Assert.Equal("hardcoded", rules.setName);
		// After the fallback, PlayerPrefs name hardcoded as the last rule set.
		Assert.Equal("hardcoded", PlayerPrefs.GetString("lastRuleSetName"));
		// A failed LoadRuleset keeps the same ruleset object, and both Load methods return null
		// for a missing name.
		Assert.False(GameSession.ME.LoadRuleset("other"));
		Assert.Same(rules, GameSession.ME.ruleset);
		Assert.Null(GameRuleSet.Load("other"));
		Assert.Null(UserPrefs.Load("other"));
	});
}
