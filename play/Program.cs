// Plays the part of the Unity player: registers the game's scenes and settings, loads scene 0 and
// runs frames from the player's commands (README.md), read from FILE or else standard input.
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		GameScenes.Register();
		Host.Load(0);
		using (TextReader commands = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
			Host.Run(commands);
	}
}
