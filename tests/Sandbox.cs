// Test helpers: each test body runs in a fresh load of the engine stand-in, the game and these
// tests (an AssemblyLoadContext of its own), so every run starts as a new launch of the game with
// statics of its own, its own output and its own data folder, removed when the test ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;
using UnityEngine;
using Xunit.Sdk;

[assembly: Sandbox.RemovesData]

public static class Sandbox
{
	/// The data folders the running test made; a launch is handed this same instance.
	static AsyncLocal<List<string>> made = new AsyncLocal<List<string>>();

	/// After each test, pass or fail, removes the data folders it made.
	[AttributeUsage(AttributeTargets.Assembly)]
	public class RemovesDataAttribute : BeforeAfterTestAttribute
	{
		public override void Before(MethodInfo test) { made.Value = new List<string>(); }
		public override void After(MethodInfo test)
		{
			foreach (string dir in made.Value)
				if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}
	}

	class Launch : AssemblyLoadContext
	{
		public Launch() : base(isCollectible: true) { }
		protected override Assembly Load(AssemblyName name)
		{
			if (name.Name == "UnityEngine" || name.Name == "Game" || name.Name == "Tests")
				return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
			return null;
		}
	}

	/// Runs BODY (a lambda that captures nothing) in a fresh launch.
	public static void Run(Action body)
	{
		var launch = new Launch();
		try
		{
			Assembly tests = launch.LoadFromAssemblyName(typeof(Sandbox).Assembly.GetName());
			tests.GetType("Sandbox").GetField("made", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, made);
			MethodBase m = tests.ManifestModule.ResolveMethod(body.Method.MetadataToken);
			m.Invoke(m.IsStatic ? null : Activator.CreateInstance(m.DeclaringType, true), null);
		}
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		finally { launch.Unload(); }
	}

	/// A new empty data folder.
	public static string NewData()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		made.Value?.Add(dir);
		return dir;
	}
}

/// The player's part, as play/ does it: register the game, load scene 0, run commands.
public static class Play
{
	static StringWriter output;
	public static string Output { get { return output.ToString(); } }

	public static void Start(string data = null, int seed = 1)
	{
		Host.Out = output = new StringWriter();
		Host.DataFolder = data ?? Sandbox.NewData();
		UnityEngine.Random.seed = seed;
		GameScenes.Register();
		Host.Load(0);
	}

	public static string Do(params string[] commands)
	{
		int from = output.GetStringBuilder().Length;
		foreach (string c in commands) Host.Command(c);
		return output.ToString().Substring(from);
	}

	public static string Screen() { return Do("screen"); }

	/// Shift+C: cheats on.
	public static string Cheats() { return Do("hold LeftShift", "key C", "release LeftShift"); }

	/// From the main menu into a level: tutorials off, the given difficulty, round length and shape.
	public static void ToLevel(string difficulty = "Balanced", string length = "normal", string shape = "Bonsai")
	{
		Do("wait 2", "click PLAY GAME", "wait 2", "click I already know how to play.", "wait 1.5",
			"click " + difficulty, "click " + length, "click ❱", "wait 1.5", "click " + shape, "wait 2");
	}
}
