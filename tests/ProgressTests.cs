/*
 * Plays reward and flow screens over the printed map: a treasure chest with a full inventory and a
 * second player, statue blessings, pause and leaving, and a hardcore death. ToRoom finds a path
 * over the 9 by 7 map by breadth-first search and moves the hero door by door, killing each room's
 * enemies through update_HP. Hit places the hero beside an object and strikes it. JoinSecondHero
 * and Pad drive player 2's gamepad.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ProgressTests
{
	[Fact]
	public void TheChestOpensTheTreasureForEveryPlayerAndTheChoicesAreAppliedAndSaved()
	{
		Game game = Play.New();
		game.ToMainMenu();
		game.CreateHero();
		s2df_main_cam main = game.Get<s2df_main_cam>();
		// The join output plus the dungeon start prints the map that ToRoom reads.
		string map = JoinSecondHero(game) + game.Press("s", "s", "joystick 1 button 0");
		obj_player full = main.player_heroes[0].GetComponent<obj_player>();
		// Every inventory slot of hero 0 is filled, so the chest offers him gold.
		for(int k = 0; k < full.invSlots; k++)	full.PlayerAddInventoryItem(items.createItem(k % 5, 1, 1, 0));
		ToRoom(game, map, 'w');
		Hit(game, "Destrs/0_giant");
		string output = game.Run("60");
		Assert.Contains("- Inventory full -\nWant some gold?", output);
		Assert.Contains("2\n\n- Big Treasure -\nChoose 1 of 3 items:", output);
		// The offered gold is read from the screen and later compared with his total.
		int gold = int.Parse(Regex.Match(output, @"Gold: \+(\d+)").Groups[1].Value);
		// Hero 0 takes the gold and waits while player 2 picks an item with the stick and button.
		Assert.Contains("Waiting for\nother players...", game.Press("s"));
		Pad(game, "h", 1);
		Pad(game, "v", -1);
		game.Press("joystick 1 button 0");
		Assert.False(main.UI_pause);
		Assert.Equal(full.gold, Save.load(main.heroNames[0]).gold);
		Assert.Equal(gold, full.gold);
		// Player 2's save holds exactly one item across all inventory lists.
		Assert.Single(Save.load(main.heroNames[1]).inventory.SelectMany(l => l));
	}

	[Fact]
	public void AStatuesPowerupOpensTheBlessingAndTakingItIsSaved()
	{
		Game game = Play.New();
		ToRoom(game, game.ToDungeon(), 'A');
		s2df_main_cam main = game.Get<s2df_main_cam>();
		// Hit returns the key towards the statue; holding it for 30 frames walks onto the dropped
		// powerup, and 60 frames open the blessing.
		string output = game.Run(Hit(game, "Destrs/0_statue_0") + "*30", "60");
		bool angel = output.Contains("- Angel -");
		Assert.True(angel || output.Contains("- Demon -"));
		Assert.Contains("[ >Stat Bonus< ]", output);
		game.Press("s");
		Assert.False(main.UI_pause);
		HeroData saved = Save.load(main.heroNames[0]);
		// Exactly one point is spent, in the list of the side that was shown.
		Assert.Equal(1, (angel ? saved.blessingAngel : saved.blessingDevil).Sum());
	}

	[Fact]
	public void TheStartKeyPausesResumeGoesOnAndLeaveReturnsToTheDungeonChoice()
	{
		Game game = Play.New();
		game.ToDungeon();
		Transform hero = game.Get<s2df_main_cam>().player_heroes[0].transform;
		float x = hero.position.x;
		// return opens the pause screen, and keys do not move the hero while it is open.
		Assert.Contains("- Pause -\n\n[ >Resume< ]\n[ Leave Dungeon ]", game.Press("return"));
		game.Run("right*20");
		Assert.Equal(x, hero.position.x);
		Assert.Contains("level:\nexp:", game.Press("s"));
		game.Run("right*20");
		Assert.True(hero.position.x > x);
		// escape and down select Leave Dungeon.
		game.Press("escape", "down");
		Assert.Contains("- Choose Dungeon -", game.Press("s"));
		Assert.Contains("- Prepare -", game.Press("s"));
	}

	[Fact]
	public void AHardcoreHeroDiesTheGameIsOverAndHeCanNoLongerBeLoaded()
	{
		Game game = Play.New();
		game.ToMainMenu();
		// Creates a hardcore hero and starts the dungeon with keys.
		game.Press("s", "s", "s", "down", "down", "down", "down", "down", "s", "up", "right", "s", "s", "s");
		s2df_main_cam main = game.Get<s2df_main_cam>();
		obj_unit hero = main.player_heroes[0].GetComponent<obj_unit>();
		// Dropping his HP to 0 kills the hero, and one death is saved at once.
		hero.update_HP(-hero.UNIT_HP, -1);
		Assert.NotNull(Find(main.parent_effects, "Effects/hero_death"));
		Assert.Equal(1, Save.load("1").numDeaths);
		Assert.Contains("- Game Over -\n\nWhat to do next?\n\n[ >Restart Dungeon< ]\n[ Leave Dungeon ]", game.Run("300"));
		// Confirming leads to Load Hero, where the dead hardcore hero is refused.
		Assert.Contains("- Load Hero -", game.Press("s"));
		Assert.Contains("This hero is dead...", game.Press("s"));
	}

	/// <summary>A gamepad player joins and creates the Knight "2"; both are then on the prepare screen.</summary>
	static string JoinSecondHero(Game game)
	{
		string output = game.Press("joystick 1 button 0");
		Pad(game, "v", -1);
		game.Press("joystick 1 button 0", "joystick 1 button 0");
		Pad(game, "h", 1);
		game.Press("joystick 1 button 0");
		for(int i = 0; i < 4; i++)	Pad(game, "v", -1);
		return output + game.Press("joystick 1 button 0");
	}

	static void Pad(Game game, string axis, int value)
	{
		game.Run("joystick 1 axis " + axis + "=" + value, "1", "joystick 1 axis " + axis + "=0", "10");
	}

	/// <summary>
	/// Takes the heroes along the printed map from the start room to the first room of that kind:
	/// the enemies of each room are killed through their units, then the hero is put on the door.
	/// </summary>
	static void ToRoom(Game game, string output, char kind)
	{
		MatchCollection rows = Regex.Matches(output, "^[=#SBwA]{9}$", RegexOptions.Multiline);
		string map = string.Empty;
		// The last seven map rows are taken bottom row first, so a cell is 9 * y + x with y
		// counted upwards, and +9 is the room above.
		for(int y = 0; y < 7; y++)	map += rows[rows.Count - 1 - y].Value;
		int start = map.IndexOf('S'), goal = -1;
		// prev holds each visited cell's predecessor, with -1 for unvisited; start points at
		// itself.
		int[] prev = Enumerable.Repeat(-1, 63).ToArray();
		Queue<int> queue = new Queue<int>(new[] { start });
		prev[start] = start;
		// Runs until a cell of the kind is dequeued; one must be reachable, or Dequeue throws on
		// the empty queue.
		while(goal < 0)
		{
			int c = queue.Dequeue();
			if(map[c] == kind)	goal = c;
			foreach(int n in new[] { c + 1, c - 1, c + 9, c - 9 })
			{
				// The same-row or same-column test stops wrapping: e.g. from cell 8, cell 9 lies
				// in row 1 and column 0, so it is skipped. Cells marked '=' are never entered.
				if(n >= 0 && n < 63 && (n / 9 == c / 9 || n % 9 == c % 9) && prev[n] < 0 && map[n] != '=')	{ prev[n] = c; queue.Enqueue(n); }
			}
		}
		List<int> path = new List<int>();
		// Following prev back from the goal builds the path without the start cell.
		for(int c = goal; c != start; c = prev[c])	path.Insert(0, c);
		s2df_main_cam main = game.Get<s2df_main_cam>();
		foreach(int c in path)
		{
			KillEnemies(game);
			// The step picks the door: +1 right, -1 left, +9 top, anything else bottom.
			string door = c == start + 1 ? "door_right" : c == start - 1 ? "door_left" : c == start + 9 ? "door_top" : "door_bottom";
			main.player_heroes[0].transform.position = Find(main.get_current_room_obj(), door).transform.position;
			// Sixty frames let the room change finish before the next cell.
			game.Run("60");
			start = c;
		}
		// The goal room is cleared too.
		KillEnemies(game);
	}

	static void KillEnemies(Game game)
	{
		GameObject room = game.Get<s2df_main_cam>().get_current_room_obj();
		// Runs at most five rounds while enemy-tagged children remain; the list is built before
		// the kills so the loop does not walk the children while they change.
		for(int i = 0; i < 5 && room.transform.Cast<Transform>().Any(t => t.tag == "enemy"); i++)
		{
			foreach(obj_unit u in room.transform.Cast<Transform>().Where(t => t.tag == "enemy").Select(t => t.GetComponent<obj_unit>()).ToList())	u.update_HP(-u.UNIT_HP, -1);
			game.Run("60");
		}
	}

	/// <summary>
	/// Puts the hero on a free tile beside the named object and hits it with typed keys; returns
	/// the key that walks towards it.
	/// </summary>
	static string Hit(Game game, string name)
	{
		s2df_main_cam main = game.Get<s2df_main_cam>();
		GameObject room = main.get_current_room_obj();
		Vector3 at = Find(room, name).transform.position;
		// The left tile is free when it lies inside the room's left edge and holds no destructible
		// or abyss within 0.5; otherwise the hero stands on the right.
		bool leftFree = at.x - 1 >= main.get_bottom_left_corner().x && !room.transform.Cast<Transform>().Any(t => (t.tag == "destr" || t.tag == "abyss") && Mathf.Abs(t.position.x - (at.x - 1)) < 0.5f && Mathf.Abs(t.position.y - at.y) < 0.5f);
		// He is put 1 to the side and 0.3 higher, at z -1.
		main.player_heroes[0].transform.position = new Vector3(at.x + (leftFree ? -1f : 1f), at.y + 0.3f, -1f);
		string key = leftFree ? "right" : "left";
		// He faces the object, hits with s and waits 40 frames.
		game.Run(key, "s", "40");
		return key;
	}

	static GameObject Find(GameObject parent, string name)
	{
		foreach(Transform t in parent.transform)
		{
			if(t.gameObject.name == name && t.gameObject.activeSelf)	return t.gameObject;
		}
		return null;
	}
}
