// Stand-in for Unity's static services: application, time, random numbers, input, player
// preferences, screen, system info, 2D physics settings and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>Saves and preferences live here; the environment variable
		/// UNITY_PERSISTENT_DATA_PATH points it elsewhere (tests use a temporary folder).</summary>
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "s2df");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static bool isEditor { get { return false; } }
		public static void OpenURL(string url) { Engine.Print("OpenURL " + url); }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.FrameTime; } }
		public static float time { get { return (float)Engine.Now; } }
	}

	public static class Random
	{
		internal static System.Random rng = new System.Random(0);
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : (max < min ? rng.Next(max + 1, min + 1) : min); }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}

	public static class Input
	{
		internal static HashSet<string> held = new HashSet<string>(), last = new HashSet<string>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static string[] joysticks = new string[0];
		public static bool GetKey(string name) { return held.Contains(name); }
		public static bool GetKeyDown(string name) { return held.Contains(name) && !last.Contains(name); }
		public static float GetAxisRaw(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }
	}

	/// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
					values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, JsonElement>();
				return values;
			}
		}
		internal static void Reload() { values = null; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
		}
		public static string GetString(string key, string defaultValue)
		{
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}
		public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
		public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
		public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values)); }
	}

	public static class Screen
	{
		static Resolution res = new Resolution { width = 1920, height = 1080 };
		public static Resolution currentResolution { get { return res; } }
		public static void SetResolution(int width, int height, bool fullscreen) { res = new Resolution { width = width, height = height }; }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Engine stand-in"; } }
	}

	public static partial class Physics2D
	{
		internal static bool[,] ignored = new bool[32, 32];
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			ignored[layer1, layer2] = ignore;
			ignored[layer2, layer1] = ignore;
		}
	}

	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance) { return Prefab.Load(path); }
	}
}
