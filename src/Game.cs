using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The start: builds the scene the scripts expect (main camera with the game's controllers, the
/// GUI and HUD objects, placeholder art), then runs frames for typed commands and tells what the
/// screen shows. One command a line: keys held for one frame ("return", "down,s"), KEYS*N to hold
/// them N frames, a bare number N for N frames with no key, NAME=VALUE to set an input axis.
/// </summary>
public class Game
{
	public GameObject cam;
	string lastScreen = string.Empty;
	List<string> lastKeys = new List<string>();

	public Game(int seed = 0)
	{
		Engine.Reset(seed);
		BuildScene();
	}

	public static void Main()
	{
		Game game = new Game();
		string line;
		while(!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Console.Write(game.Command(line));
		}
	}

	/// <summary>
	/// Runs one command; returns the game's print lines and, when it changed, the screen.
	/// </summary>
	public string Command(string line)
	{
		line = line.Trim();
		Engine.Errors.Clear();
		int frames;
		if(line.Length == 0)
		{
			return string.Empty;
		}
		if(int.TryParse(line, out frames))
		{
			Run(new List<string>(), frames);
		}
		else if(line.Contains("="))
		{
			string[] axis = line.Split('=');
			Engine.SetAxis(axis[0].Trim(), float.Parse(axis[1], System.Globalization.CultureInfo.InvariantCulture));
		}
		else
		{
			string[] parts = line.Split('*');
			List<string> keys = new List<string>();
			foreach(string k in parts[0].Split(','))
			{
				if(k.Trim().Length > 0)	keys.Add(k.Trim());
			}
			// A key held in the frame before is let go first, so each command is a new press.
			if(keys.Exists(k => lastKeys.Contains(k)))
			{
				Run(new List<string>(), 1);
			}
			Run(keys, parts.Length > 1 ? int.Parse(parts[1]) : 1);
		}
		return Output();
	}

	void Run(List<string> keys, int frames)
	{
		for(int i = 0; i < frames && !Engine.QuitRequested; i++)
		{
			Engine.Step(keys);
		}
		lastKeys = frames > 0 ? keys : lastKeys;
	}

	string Output()
	{
		StringBuilder sb = new StringBuilder();
		foreach(string p in Engine.Printed)
		{
			sb.Append(p).Append('\n');
		}
		Engine.Printed.Clear();
		foreach(Exception e in Engine.Errors)
		{
			Console.Error.WriteLine("error: " + e);
		}
		string screen = Screen();
		if(screen != lastScreen)
		{
			sb.Append("== screen at frame ").Append(Engine.FrameCount).Append(" ==\n").Append(screen);
			lastScreen = screen;
		}
		return sb.ToString();
	}

	/// <summary>
	/// The picture on the full-screen image while it is seen, then the visible texts, top to
	/// bottom, colour tags stripped; text shadows and fully transparent text left out.
	/// </summary>
	public string Screen()
	{
		StringBuilder sb = new StringBuilder();
		SpriteRenderer image = cam.GetComponent<GUI>().objFullscreenImage.GetComponent<SpriteRenderer>();
		if(image.gameObject.activeSelf && image.sprite != null && image.color.a > 0f)
		{
			sb.Append("[picture ").Append(image.sprite.name).Append("]\n");
		}
		foreach(GUIText t in Engine.VisibleTexts())
		{
			if(t.gameObject.name.EndsWith("_shadow"))	continue;
			string text = Strip(t.text ?? string.Empty).Trim('\n', ' ', '\t');
			if(text.Length > 0)	sb.Append(text).Append('\n');
		}
		return sb.ToString();
	}

	/// <summary>
	/// Drops the rich text tags and the text in a fully transparent colour; the menu's cursor
	/// colour becomes "&gt;" before and "&lt;" after the selected entry, so a reader sees it.
	/// </summary>
	static string Strip(string text)
	{
		Stack<bool> open = new Stack<bool>();
		text = Regex.Replace(text, "<color=#[0-9a-fA-F]{6}00>[^<]*</color>", string.Empty);
		return Regex.Replace(text, "<(/?)(color|b|i|size)(=[^>]*)?>", m =>
		{
			if(m.Groups[1].Value.Length == 0)
			{
				bool cursor = m.Groups[3].Value == "=" + CursorColor;
				open.Push(cursor);
				return cursor ? ">" : string.Empty;
			}
			return open.Count > 0 && open.Pop() ? "<" : string.Empty;
		});
	}

	const string CursorColor = "#888800ff";

	//= = = = the scene = = = =

	static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		if(parent != null)
		{
			g.transform.parent = parent.transform;
			g.SetActive(true);
		}
		return g;
	}

	static GameObject SpriteObj(string name, GameObject parent = null)
	{
		GameObject g = Obj(name, parent);
		g.AddComponent<SpriteRenderer>().sprite = Engine.Blank<Sprite>(name);
		return g;
	}

	static GameObject TextObj(string name, float x, float y, GameObject parent = null)
	{
		GameObject g = Obj(name, parent);
		g.transform.position = new Vector3(x, y, 0f);
		g.AddComponent<GUIText>().richText = true;
		return g;
	}

	static Sprite[] Sprites(string name, int count)
	{
		Sprite[] s = new Sprite[count];
		for(int i = 0; i < count; i++)	s[i] = Engine.Blank<Sprite>(name + i);
		return s;
	}

	static AudioClip[] Clips(string name, int count, out float[] volumes)
	{
		AudioClip[] c = new AudioClip[count];
		volumes = new float[count];
		for(int i = 0; i < count; i++)
		{
			c[i] = Engine.Blank<AudioClip>(name + i);
			volumes[i] = 1f;
		}
		return c;
	}

	static GameObject[] Four(string name, GameObject parent)
	{
		GameObject[] g = new GameObject[4];
		for(int i = 0; i < 4; i++)	g[i] = SpriteObj(name + i, parent);
		return g;
	}

	/// <summary>
	/// Everything is made inactive and activated once complete, the camera first, so every Awake
	/// finds the camera's controllers with their fields set.
	/// </summary>
	void BuildScene()
	{
		List<GameObject> roots = new List<GameObject>();
		cam = Obj("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);
		cam.AddComponent<Camera>();
		Pooling pool = cam.AddComponent<Pooling>();
		s2df_main_cam main = cam.AddComponent<s2df_main_cam>();
		GUI gui = cam.AddComponent<GUI>();
		cam.AddComponent<Version>();
		cam.AddComponent<PVP>();
		cam.AddComponent<input>();
		Tileset tiles = cam.AddComponent<Tileset>();

		pool.parentPool = Obj("Pool");
		pool.poolPaths = "Room/abyss Destrs/0_giant Destrs/0_high_0 Destrs/0_high_1 Destrs/0_low_0 Destrs/0_low_1 Destrs/0_low_2 Destrs/0_low_3 Destrs/0_low_4 Destrs/0_low_5 Destrs/0_statue_0 Destrs/0_torch_0 Effects/0_destr_death Effects/0_giant_open Effects/being_hit Effects/being_hit_crit Effects/being_hit_guard Effects/hero_death Effects/level_up Effects/unit_death Enemies/Bat0 Enemies/Bat1 Enemies/Ghost0 Enemies/Ghost1 Enemies/Headless0 Enemies/Headless1 Enemies/Skeleton0 Enemies/Skeleton1 Enemies/SpearWyrm0 Enemies/SpearWyrm1 Enemies/Spider0 Enemies/Spider1 Enemies/Wyrm0 Enemies/Wyrm1 Enemies/_Boss_Bat1 Enemies/_Boss_Codon0 Enemies/_Boss_Ghost1 Enemies/_Boss_Headless1 Enemies/_Boss_SpearWyrm1 Enemies/_Boss_WindEle0 Enemies/_Boss_Wyrm1".Split(' ');
		roots.Add(pool.parentPool);

		GameObject world = Obj("World");
		roots.Add(world);
		main.parent_players = Obj("Players", world);
		main.parent_shots = Obj("Shots", world);
		main.parent_effects = Obj("Effects", world);
		main.parent_UI = Obj("UI", world);
		main.fix_objs = Obj("FixObjs", world);
		main.Rooms = Obj("Rooms", world);
		main.Minimap = Obj("Minimap", world);
		main.Minimap_at_room = Obj("Minimap_at_room", world);
		main.floor_last = SpriteObj("floor_last", world);
		main.floor_current = SpriteObj("floor_current", world);
		main.heroDeathBG = SpriteObj("heroDeathBG", world);
		main.pvpBG = SpriteObj("pvpBG", world);
		main.pvpText = TextObj("pvpText", 0.5f, 0.5f, world);
		main.camLight = Obj("Light", world);
		main.camLight.AddComponent<Light>();
		main.tilesetSprites = Sprites("tileset", 4);
		main.audioController = Obj("Audio", world);
		main.audioController.AddComponent<AudioSource>();
		GameObject music = Obj("Music", main.audioController);
		music.AddComponent<AudioSource>();
		Audio audio = main.audioController.AddComponent<Audio>();
		audio.musicController = music;
		audio.sound = Clips("sound", 23, out audio.soundVol);
		audio.music = Clips("music", 5, out audio.musicVol);

		GameObject screen = Obj("Screen");
		roots.Add(screen);
		gui.parentGUI = Obj("parentGUI", screen);
		gui.parentFixed = Obj("parentFixed", screen);
		gui.objButtonsPS = TextObj("ButtonsPS", 0f, 0f, screen);
		gui.objButtonsPS.guiText.text = "XOAT";
		gui.objFullscreenImage = SpriteObj("FullscreenImage", screen);
		gui.ingameFrame = Four("ingameFrame", screen);
		gui.ingameClassIcon = Four("ingameClassIcon", screen);
		gui.backgroundImage = Four("backgroundImage", screen);
		gui.backgroundFrame = Four("backgroundFrame", screen);
		gui.ingameExpBG = Four("ingameExpBG", screen);
		gui.ingameExpBar = Four("ingameExpBar", screen);
		gui.images = Sprites("image", 32);
		gui.logoImage = new GameObject[8];
		for(int i = 0; i < gui.logoImage.Length; i++)
		{
			gui.logoImage[i] = i == 3 || i == 5 ? TextObj("logo" + i, 0.5f, 0.1f - i * 0.01f, screen) : SpriteObj("logo" + i, screen);
		}

		tiles.wallLong = Sprites("wallLong", 4);
		tiles.wallLongDoor = Sprites("wallLongDoor", 4);
		tiles.wallShort = Sprites("wallShort", 4);
		tiles.wallShortDoor = Sprites("wallShortDoor", 4);
		tiles.floor = Sprites("floor", 4);

		cam.SetActive(true);
		foreach(GameObject g in roots)	g.SetActive(true);
	}
}
