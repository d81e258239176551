/*
 * Plays the game through typed keys and frame counts and checks the dungeon: the printed map and
 * HUD, walking and skills, enemies, destructibles, room clearing, co-op entry, pooled enemies and
 * repeatable building. Each test starts a fresh game with Play.New, reaches the dungeon and then
 * reads the scene through the s2df_main_cam component on the main camera. The helpers at the end
 * walk a room's direct children. Count matches them by tag, Find by exact name among active ones,
 * and Units picks the nearest unit by Near's Manhattan distance. Steer chains these to drive the
 * hero with keys until a room is cleared or a door is taken.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DungeonTests
{
	[Fact]
	public void StartBuildsTheMapAndShowsTheStartRoomAndHud()
	{
		Game game = Play.New();
		string output = game.ToDungeon();
		// The map prints as seven rows of nine cells, each cell one of the listed characters and
		// each row ending in a newline.
		Assert.Matches(new Regex("^[=#SBwA]{9}\n([=#SBwA]{9}\n){6}$", RegexOptions.Multiline), output);
		Assert.Contains("level:\nexp:\n1\n0.00%\nAtt. Rating:\nDef. Rating:\ngold:\n", game.Screen());
		s2df_main_cam main = Camera.main.GetComponent<s2df_main_cam>();
		Vector2 center = main.get_room_center();
		Vector3 hero = main.player_heroes[0].transform.position;
		// The hero starts within half a unit of the start room's center on both axes.
		Assert.True(Mathf.Abs(hero.x - center.x) < 0.5f && Mathf.Abs(hero.y - center.y) < 0.5f);
		int doors = 0;
		foreach(Transform t in main.get_current_room_obj().transform)
		{
			door d = t.GetComponent<door>();
			// Every door of the start room has its blocker off, so the hero can leave at once; the
			// room has one to four doors.
			if(d)	Assert.False(d.blocker.activeSelf);
			if(d)	doors++;
		}
		Assert.InRange(doors, 1, 4);
	}

	[Fact]
	public void HeroWalksIsStoppedByWallsAndPlaysHisSkills()
	{
		Game game = Play.New();
		game.ToDungeon();
		s2df_main_cam main = Camera.main.GetComponent<s2df_main_cam>();
		Transform hero = main.player_heroes[0].transform;
		AnimationController ani = hero.GetComponent<AnimationController>();
		// Long runs left and then up end against the room's walls; the y read next is where the
		// wall stopped him.
		game.Run("left*40", "up*100");
		float y = hero.position.y;
		// Thirty more frames of walking up must leave him where he is, which shows the wall holds.
		game.Run("up*30");
		Assert.Equal(83.25f, hero.position.x, 2);
		Assert.Equal(y, hero.position.y);
		Assert.InRange(y, 25f, 25.7f);
		// A second s pressed 20 frames after the first chains the basic attack to its second step,
		// and another s 20 frames later chains it to the third.
		game.Run("s", "20", "s");
		Assert.Equal("knight_a2", ani.atSkillName);
		game.Run("20", "s");
		Assert.Equal("knight_a3", ani.atSkillName);
		// Each skill key waits 60 frames first so the previous skill has ended.
		game.Run("60", "a", "10");
		Assert.Equal("sky_slash", ani.atSkillName);
		Assert.NotNull(Find(main.parent_shots, "Shots/shot_sky_slash"));
		game.Run("60", "a");
		// The a key pressed again 70 frames after the sky slash does not start it again, and the
		// controller is back on its default entry.
		Assert.Equal("[default]", ani.atSkillName);
		game.Run("d");
		Assert.Equal("sword_blast", ani.atSkillName);
		game.Run("60", "w", "30");
		Assert.Equal("shield_dash", ani.atSkillName);
		// The shield dash moves the hero: from x 83.25 he ends below 81.
		Assert.True(hero.position.x < 81f);
		game.Run("60", "e", "2");
		// The e key applies a buff whose damageTaken bonus reads 0.5 two frames later.
		Assert.Equal(0.5f, hero.GetComponent<obj_unit>().buffBonus.damageTaken);

		// A shot thrown up under heavy gravity falls at twice its speed, no faster.
		obj_shot shot = GSF.createShot(hero.gameObject, "shot_sky_slash", hero.position.x, hero.position.y, 90, new Vector3(1, 1, 1), 0, false).GetComponent<obj_shot>();
		shot.SHOT_Gravity = 10000;
		game.Run("3");
		Assert.Equal(-2 * shot.speed, shot.rigidbody2D.velocity.y, 3);
	}

	[Fact]
	public void AnimationsMissingTheirDefaultAttackOrTheirSpritePlayNothingAndGoOn()
	{
		Game game = Play.New();
		game.ToDungeon();
		Animations anis = Camera.main.GetComponent<s2df_main_cam>().player_heroes[0].GetComponent<Animations>();
		// With the default attack's animation removed, s has nothing to play; the test passes as
		// long as the frames run without throwing.
		anis.Anis = System.Array.FindAll(anis.Anis, a => a.name != anis.defaultAtt);
		game.Run("s", "30");
		// A bare object with empty Animations and AnimationController components must also get
		// through a frame.
		GameObject plain = new GameObject("plain");
		plain.AddComponent<Animations>();
		plain.AddComponent<AnimationController>();
		game.Run("1");
	}

	[Fact]
	public void EnemiesSpotWalkToAndHitTheHeroAndDieUnderHisHits()
	{
		Game game = Play.New();
		game.ToDungeon();
		s2df_main_cam main = Camera.main.GetComponent<s2df_main_cam>();
		obj_unit hero = main.player_heroes[0].GetComponent<obj_unit>();
		// With leave 0, Steer first fights any unit of the start room and then walks through its
		// top door.
		Steer(game, "door_top", 100, 0);
		GameObject room = main.get_current_room_obj();
		Transform enemy;
		int units = Units(room, hero.transform, out enemy);
		float far = Near(enemy, hero.transform);
		// Waits in 10-frame steps, at most 60 of them, until the first hit lowers the hero's HP.
		for(int i = 0; i < 60 && hero.UNIT_HP == hero.max_HP; i++)	game.Run("10");
		Assert.InRange(hero.UNIT_HP, 1f, hero.max_HP - 1f);
		Assert.Equal("flinch", hero.GetComponent<AnimationController>().atSkillName);
		// The HP bar's fill is scaled on x to the hero's HP fraction.
		Assert.Equal(hero.UNIT_HP / hero.max_HP, Find(hero.gameObject, "HP_bar").GetComponent<hp_bar>().fill.transform.localScale.x);
		Units(room, hero.transform, out enemy);
		// The nearest enemy must now be closer than when the room was entered.
		Assert.True(Near(enemy, hero.transform) < far);
		// After 24 frames the hero turns to the enemy's side and casts the sky slash, which must
		// throw the enemy into the air.
		game.Run("24", enemy.position.x < hero.transform.position.x ? "left" : "right", "a", "12");
		Assert.True(enemy.GetComponent<AnimationController>().isAir);
		// No door is named, so once units drop to leave the target becomes null and Steer stops;
		// e.g. 3 units give leave 2, and the loop breaks when Units returns 2.
		string output = Steer(game, null, 300, units - 1);
		Assert.Equal(units - 1, Units(room, hero.transform, out enemy));
		// The HUD printed during that fight shows level 1 with 2.00% exp.
		Assert.Contains("1\n2.00%\n", output);
		Assert.NotNull(Find(main.parent_effects, "Effects/unit_death"));
	}

	[Fact]
	public void AHitFromTheVictimsOwnSpotPushesItNowhere()
	{
		Game game = Play.New();
		game.ToDungeon();
		s2df_main_cam main = Camera.main.GetComponent<s2df_main_cam>();
		Transform hero = main.player_heroes[0].transform;
		Steer(game, "door_top", 100, 0);
		Transform enemy;
		Units(main.get_current_room_obj(), hero, out enemy);
		obj_unit unit = enemy.GetComponent<obj_unit>();
		float hp = unit.UNIT_HP;
		// Held by the wall, the hero does not step forward: his hit box hits on his own spot,
		// where the enemy stands too.
		game.Run("right*300");
		enemy.position = hero.position;
		game.Run("s", "30");
		Assert.True(unit.UNIT_HP < hp);
		// The enemy stays exactly on the hero's spot after being hit.
		Assert.Equal(hero.position.x, enemy.position.x);
		Assert.Equal(hero.position.y, enemy.position.y);
	}

	[Fact]
	public void DestructiblesBreakAndDropPowerupsThatTheHeroCollects()
	{
		Game game = Play.New();
		game.ToDungeon();
		GameObject room = Camera.main.GetComponent<s2df_main_cam>().get_current_room_obj();
		int destrs = Count(room, "destr");
		// Walking right for 40 frames brings the hero up to a destructible; s hits it and 40
		// frames let it break.
		game.Run("right*40", "s", "40");
		Assert.Equal(destrs - 1, Count(room, "destr"));
		Assert.EndsWith("gold:\n21.00\n21.43\n0\n", game.Screen());
		// The second hit breaks two more, three in all.
		game.Run("right*60", "s", "40");
		Assert.Equal(destrs - 3, Count(room, "destr"));
		Assert.EndsWith("gold:\n21.00\n21.43\n1\n", game.Screen());
		// Every dropped powerup has been collected by the hero, so none are left in the room.
		Assert.Equal(0, Count(room, "powerup"));
	}

	[Fact]
	public void ClearedRoomsOpenTheirDoorsGiveExpAndLeadToTheNextRoom()
	{
		Game game = Play.New();
		game.ToDungeon();
		s2df_main_cam main = Camera.main.GetComponent<s2df_main_cam>();
		GameObject hero = main.player_heroes[0];
		// After the bottom door, the top door of the new room stays blocked while enemies remain.
		Steer(game, "door_bottom", 100, 0);
		GameObject room = main.get_current_room_obj();
		Assert.True(Find(room, "door_top").GetComponent<door>().blocker.activeSelf);
		// With no door and leave 0, Steer fights until no unit is left and then stops.
		string output = Steer(game, null, 400, 0);
		Assert.False(Find(room, "door_top").GetComponent<door>().blocker.activeSelf);
		Assert.Contains("exp:\n1\n56.00%\n", output);
		// The exp gain is saved under the hero's name.
		Assert.Equal(28, Save.load(main.heroNames[0]).curEXP);
		// Back through the top door, then on through the right door into the next room.
		Steer(game, "door_top", 400, 0);
		Steer(game, "door_right", 400, 0);
		room = main.get_current_room_obj();
		Transform enemy;
		Units(room, hero.transform, out enemy);
		// The 60 frames let the camera and minimap reach the new room before their positions are
		// checked.
		game.Run("60");
		Assert.Equal(95f, Camera.main.transform.position.x, 1);
		Assert.Equal(-0.231f + 5 * 0.3791f + 5 * 19f, main.Minimap_at_room.transform.position.x, 1);
		// The enemy's AI has chosen the hero as its target.
		Assert.Equal(hero, enemy.GetComponent<AI_unit>().target);
		// Clearing this room raises the hero to level 2: it shows on the HUD, plays the level-up
		// effect and is saved.
		output = Steer(game, null, 800, 0);
		Assert.Contains("level:\nexp:\n2\n5.00%\n", output);
		Assert.NotNull(Find(main.parent_effects, "Effects/level_up"));
		Assert.Equal(2, Save.load(main.heroNames[0]).unit_level);
	}

	[Fact]
	public void TwoHeroesStayInTheRoomWhenTheSecondWalksIntoItsClosedDoor()
	{
		Game game = Play.New();
		game.ToMainMenu();
		game.CreateHero();
		// Player 2 joins with his gamepad and creates the Knight "2"; both start.
		Pad(game, "button 0", "v=-1", "button 0", "button 0", "h=1", "button 0", "v=-1", "v=-1", "v=-1", "v=-1", "button 0");
		game.Press("s", "s");
		Pad(game, "button 0");
		s2df_main_cam main = Camera.main.GetComponent<s2df_main_cam>();
		// Only the first hero is steered; in the new room the bottom door's blocker is on and the
		// second hero is active.
		Steer(game, "door_top", 100, 0);
		GameObject room = main.get_current_room_obj();
		Assert.True(Find(room, "door_bottom").GetComponent<door>().blocker.activeSelf);
		Assert.True(main.player_heroes[1].activeSelf);
		// The co-op entry puts the second hero's feet a little into the door's blocker: walking on
		// down, he is held there.
		game.Run("joystick 1 axis v=-1", "60", "joystick 1 axis v=0");
		// The second hero is held, so the current room has not changed.
		Assert.Equal(room, main.get_current_room_obj());
	}

	/// <summary>Player 2's gamepad: a button, or a stick pushed for a frame ("v=-1": down).</summary>
	static void Pad(Game game, params string[] moves)
	{
		foreach(string m in moves)
		{
			// A stick entry is pushed for one frame, set back to 0 and given 10 frames; e.g. "h=1"
			// runs "joystick 1 axis h=1", "1", "joystick 1 axis h=0", "10".
			if(m.Contains("="))	game.Run("joystick 1 axis " + m, "1", "joystick 1 axis " + m.Split('=')[0] + "=0", "10");
			else	game.Press("joystick 1 " + m);
		}
	}

	[Fact]
	public void PooledEnemyTakenAgainKeepsOneSetOfZonesInItsSkillsSlots()
	{
		Game game = Play.New();
		game.ToDungeon();
		s2df_main_cam main = Camera.main.GetComponent<s2df_main_cam>();
		Steer(game, "door_top", 100, 0);
		Transform enemy;
		Units(main.get_current_room_obj(), main.player_heroes[0].transform, out enemy);
		// Ten frames let the enemy set up its zone children before they are counted.
		game.Run("10");
		int zones = Count(enemy.gameObject, "zone");
		// What GSF.createObj does with a pooled object, then entering its room.
		Camera.main.GetComponent<Pooling>().ResetObj(enemy.gameObject);
		enemy.GetComponent<AI_unit>().change_room();
		// After the pool reset and the room entry, the number of zone children must not grow.
		game.Run("1");
		Assert.Equal(zones, Count(enemy.gameObject, "zone"));

		// A skill with no events keeps its slot, so the basic attack's zone stays last; the danger
		// zone takes the unit's box.
		enemy.GetComponent<obj_unit>().skillName = new string[]{ "flinch" };
		// ResetZones rebuilds the zones for the single flinch skill, and one frame later each zone
		// is checked.
		enemy.GetComponent<AI_unit>().ResetZones();
		game.Run("1");
		foreach(Transform t in enemy)
		{
			Zone zone = t.GetComponent<Zone>();
			if(!zone)	continue;
			if(zone.dangerZone)	Assert.Equal(enemy.GetComponent<BoxCollider2D>().size, t.GetComponent<BoxCollider2D>().size);
			else	Assert.Equal(1, zone.index);
		}
	}

	[Fact]
	public void TheSameKeysBuildTheSameDungeon()
	{
		// Two fresh games given the same keys must name the same children of every room, in the
		// same order.
		Assert.Equal(Built(), Built());
	}

	static string Built()
	{
		Play.New().ToDungeon();
		string names = string.Empty;
		foreach(Transform room in Camera.main.GetComponent<s2df_main_cam>().Rooms.transform)
		{
			// Names are joined with spaces in hierarchy order, so any change in content or order
			// shows.
			foreach(Transform t in room)	names += t.gameObject.name + " ";
		}
		return names;
	}

	/// <summary>
	/// Only direct children are counted, never their children.
	/// </summary>
	static int Count(GameObject parent, string tag)
	{
		int count = 0;
		foreach(Transform t in parent.transform)
		{
			if(t.tag == tag)	count++;
		}
		return count;
	}

	/// <summary>
	/// Returns the first active direct child with exactly this name, or null; an inactive match is
	/// passed over.
	/// </summary>
	static GameObject Find(GameObject parent, string name)
	{
		foreach(Transform t in parent.transform)
		{
			if(t.gameObject.name == name && t.gameObject.activeSelf)	return t.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Manhattan distance on x and y, with z ignored; e.g. (3, 4) and (0, 0) give 7.
	/// </summary>
	static float Near(Transform a, Transform b)
	{
		return Mathf.Abs(a.position.x - b.position.x) + Mathf.Abs(a.position.y - b.position.y);
	}

	/// <summary>The units in a room and the nearest one to the hero.</summary>
	static int Units(GameObject room, Transform hero, out Transform nearest)
	{
		int count = 0;
		nearest = null;
		// Only a strictly smaller distance replaces nearest, so the first of equally near units is
		// kept; an empty room gives null and 0.
		foreach(Transform t in room.transform)
		{
			if(!t.GetComponent<obj_unit>())	continue;
			count++;
			if(nearest == null || Near(t, hero) < Near(nearest, hero))	nearest = t;
		}
		return count;
	}

	/// <summary>
	/// Plays the hero with typed keys: he walks to the nearest unit of the room, or with no more
	/// than the given units left into the named door, lines up with it and hits it; he hits what
	/// stops him and steps aside. Ends when the room changes, no target is left or after the steps.
	/// </summary>
	static string Steer(Game game, string door, int steps, int leave)
	{
		s2df_main_cam main = Camera.main.GetComponent<s2df_main_cam>();
		// The room is fixed here so the loop ends as soon as the current room changes.
		GameObject room = main.get_current_room_obj();
		Transform hero = main.player_heroes[0].transform;
		string output = string.Empty;
		float lastX = 0f, lastY = 0f;
		bool moved = false;
		for(int i = 0; i < steps && main.get_current_room_obj() == room; i++)
		{
			Transform target;
			// With at most leave units left, the target becomes the named door if it is active,
			// else null, which ends the loop; a null door name never matches.
			if(Units(room, hero, out target) <= leave)	target = Find(room, door) ? Find(room, door).transform : null;
			if(target == null)	break;
			float dx = target.position.x - hero.position.x, dy = target.position.y - hero.position.y;
			door d = target.GetComponent<door>();
			// stuck uses moved from the previous step: the hero meant to walk, yet his position
			// has not changed since.
			bool stuck = moved && hero.position.x == lastX && hero.position.y == lastY;
			// For a door with odd move_to, he walks vertically once x is within 0.5 of it and
			// sideways before that. With even move_to he walks vertically while y is more than 0.4
			// off, then sideways. For a unit he walks vertically first while dy exceeds 0.4.
			bool alongY = d ? d.move_to % 2 == 1 && Mathf.Abs(dx) < 0.5f || d.move_to % 2 == 0 && Mathf.Abs(dy) > 0.4f : Mathf.Abs(dy) > 0.4f;
			lastX = hero.position.x;
			lastY = hero.position.y;
			// moved is always true for a door; for a unit it is false once the hero is within 1.3
			// on x and 0.4 on y, the hitting range used here.
			moved = d || Mathf.Abs(dx) > 1.3f || Mathf.Abs(dy) > 0.4f;
			string side = dx < 0 ? "left" : "right", vertical = dy < 0 ? "down" : "up";
			// In range, he faces the unit, presses s and waits 12 frames. When stuck, he does the
			// same and then walks 12 frames along the other axis to step aside. Otherwise he walks
			// 6 frames along the chosen axis; e.g. dx -2, dy 0.1 to a unit gives "left*6".
			string keys = !moved ? side + ";s;12" : stuck ? side + ";s;12;" + (alongY ? side : vertical) + "*12" : (alongY ? vertical : side) + "*6";
			// Every step's output is gathered so callers can look for HUD text printed at any
			// point.
			output += game.Run(keys.Split(';'));
		}
		return output;
	}
}
