using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the start's own code, with saves in a fresh temporary folder.
/// </summary>
public static class Play
{
	static readonly string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	[ModuleInitializer]
	internal static void PointSavesAtTemp()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
	}

	/// <summary>A new game; keepSaves leaves the saves and options of the games before.</summary>
	public static Game New(bool keepSaves = false)
	{
		if(!keepSaves && Directory.Exists(data))	Directory.Delete(data, true);
		return new Game();
	}

	/// <summary>Runs the commands; fails on any exception the scripts threw.</summary>
	public static string Run(this Game game, params string[] commands)
	{
		string output = string.Empty;
		foreach(string c in commands)
		{
			output += game.Command(c);
			Assert.Empty(Engine.Errors);
		}
		return output;
	}

	/// <summary>Presses each key for a frame, then waits out the menu's input pause.</summary>
	public static string Press(this Game game, params string[] keys)
	{
		string output = string.Empty;
		foreach(string k in keys)	output += game.Run(k, "10");
		return output;
	}

	/// <summary>Waits out the splash and confirms the start screen.</summary>
	public static string ToMainMenu(this Game game)
	{
		return game.Run("300") + game.Press("return");
	}

	/// <summary>From the main menu with no saves: Play Adventure, the Knight, the name "1", Okay.</summary>
	public static string CreateHero(this Game game)
	{
		return game.Press("s", "s", "s", "down", "down", "down", "down", "right", "s");
	}

	/// <summary>Creates a Knight from the start screen and presses Start! on the prepare screen.</summary>
	public static string ToDungeon(this Game game)
	{
		return game.ToMainMenu() + game.CreateHero() + game.Press("s", "s");
	}

	public static T Get<T>(this Game game) where T : Component
	{
		return game.cam.GetComponent<T>();
	}
}
