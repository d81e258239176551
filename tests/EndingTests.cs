/*
 * Takes the first map to its boss room and checks what the end of a stage and of the dungeon does:
 * boss setup and music, the rewards after the clear, the portal, the next stage, the final results
 * and the saves. ToBossRoom moves through doors by calling the game's room change directly rather
 * than walking, and KillAll empties the room through update_HP. EnterPortal places the hero on the
 * portal, and ClearBossRoom chains the first two and waits for the rewards. Count matches active
 * children by name prefix, Find by exact name.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class EndingTests
{
	[Fact]
	public void BossRoomPlaysBossMusicSetsUpTheBossAndItsClearLaysCoinsThenOpensThePortal()
	{
		Game game = Play.New();
		game.ToDungeon();
		Audio audio = game.Get<s2df_main_cam>().audioController.GetComponent<Audio>();
		AudioSource music = audio.musicController.GetComponent<AudioSource>();
		GameObject room = ToBossRoom(game);
		Assert.Equal(audio.music[audio.themeBoss], music.clip);
		List<obj_unit> units = Units(room);
		obj_unit boss = units.Find(u => u.is_boss);
		Assert.Equal("Enemies/_Boss_Headless1", boss.gameObject.name);
		Assert.Equal(1.5f, boss.transform.localScale.y);
		Assert.Equal(900f, boss.max_HP);
		Assert.Contains("buff_boss_block", boss.skillName);
		// Two Headless0 enemies are set up as the boss's adds.
		Assert.Equal(2, units.FindAll(u => u.is_bossAd && u.gameObject.name == "Enemies/Headless0").Count);
		KillAll(room);
		// Sixty frames after the kills, the HUD shows level 2 and the music is back on the dungeon
		// theme.
		Assert.Contains("exp:\n2\n", game.Run("60"));
		Assert.Equal(audio.music[audio.themeDungeon], music.clip);
		// Once the room is cleared, its destructibles and abyss tiles are gone and coins are laid.
		Assert.Equal(0, Count(room, "Destrs/") + Count(room, "Room/abyss"));
		Assert.Equal(2, Count(room, "Powerup/pu_money_10"));
		Assert.InRange(Count(room, "Powerup/pu_money_1"), 40, 60);
		// The portal is not there after 120 frames, but it is there after 30 more.
		game.Run("120");
		Assert.Equal(0, Count(room, "Powerup/pu_portal"));
		game.Run("30");
		Assert.Equal(1, Count(room, "Powerup/pu_portal"));
	}

	[Fact]
	public void EnteringThePortalSavesShowsStageClearedAndStartBuildsTheNextStage()
	{
		Game game = Play.New();
		string first = game.ToDungeon();
		s2df_main_cam main = game.Get<s2df_main_cam>();
		obj_player hero = main.player_heroes[0].GetComponent<obj_player>();
		ClearBossRoom(game);
		// The seven gold added before the portal must reach the save.
		hero.player_add_gold(7);
		string output = EnterPortal(game);
		Assert.Contains("- Prepare -\n\nStage 1 cleared!\n", output);
		Assert.DoesNotContain("Back", game.Screen());
		Assert.Equal(7, Save.load(main.heroNames[0]).gold);
		// Start builds the next stage's map, whose seven rows must differ from the first stage's.
		output = game.Press("s");
		Regex map = new Regex("([=#SBwA]{9}\n){7}");
		Assert.NotEqual(map.Match(first).Value, map.Match(output).Value);
		Assert.Contains("level:\nexp:\n2\n", game.Screen());
		Assert.Equal(1, main.atDungeonStage);
		Assert.Equal(new string[] {"_Boss_Ghost1"}, game.Get<Version>().GetEnemyList(1));
		Vector3 at = main.player_heroes[0].transform.position;
		Assert.True(Mathf.Abs(at.x - main.get_room_center().x) < 0.5f && Mathf.Abs(at.y - main.get_room_center().y) < 0.5f);
	}

	[Fact]
	public void ThePortalOfTheLastStageShowsTheResultsAndSavesTheProgress()
	{
		Game game = Play.New();
		game.ToDungeon();
		s2df_main_cam main = game.Get<s2df_main_cam>();
		// Setting the stage index to 2 makes this boss room the last one, so giants and an end
		// portal are laid instead of coins.
		main.atDungeonStage = 2;
		GameObject room = ClearBossRoom(game);
		Assert.Equal(2, Count(room, "Destrs/0_giant"));
		Assert.Equal(0, Count(room, "Powerup/pu_money_10"));
		Assert.Equal(1, Count(room, "Powerup/pu_portal_end"));
		string output = EnterPortal(game);
		string time = game.Get<GUI>().TimeFormat(main.dungeonTime);
		Assert.Contains("- Dungeon Cleared -\n\nThe Crypt\n\nTime: " + time + "\n\n\nYour Damage: 1420\nYour Evasion: 100%\n\n[ >Nice!< ]", output);
		// The time reads minutes, seconds and milliseconds, between 00:05.000 and 00:09.999.
		Assert.Matches("^00:0[5-9]\\.[0-9]{3}$", time);
		HeroData saved = Save.load(main.heroNames[0]);
		Assert.Equal(1, saved.lastAdventureDungeon);
		Assert.Equal(main.dungeonTime, saved.bestDungeonTime[0]);
		// After the clear, the choice opens on the next dungeon; left goes back to The Crypt,
		// which now shows the best time.
		Assert.Contains("<-  >Winged Cave<  ->", game.Press("s"));
		Assert.Contains("<-  >The Crypt<  ->", game.Press("left"));
		Assert.Contains("Best Time: " + time + "\nBest Evasion: 100%", game.Screen());
	}

	[Fact]
	public void AfterTheDungeonADeadHardcoreHeroGoesToTheLoadScreen()
	{
		Game game = Play.New();
		game.ToDungeon();
		s2df_main_cam main = game.Get<s2df_main_cam>();
		main.atDungeonStage = 2;
		ClearBossRoom(game);
		EnterPortal(game);
		// As for a hardcore hero who died while his partner cleared the dungeon.
		obj_player hero = main.player_heroes[0].GetComponent<obj_player>();
		hero.isHardcore = true;
		hero.numDeaths = 1;
		Assert.Contains("- Load Hero -", game.Press("s"));
	}

	/// <summary>
	/// Through the two doors right of the first map's start room into its boss room, by the
	/// game's room change; two frames let the boss set itself up.
	/// </summary>
	static GameObject ToBossRoom(Game game)
	{
		s2df_main_cam main = game.Get<s2df_main_cam>();
		// The room change is called with the door object as if the hero had stepped on it; 60
		// frames let the move finish before the next door is looked up in the new room.
		main.room_player_enters_changer(Find(main.get_current_room_obj(), "door_right"));
		game.Run("60");
		main.room_player_enters_changer(Find(main.get_current_room_obj(), "door_right"));
		game.Run("2");
		return main.get_current_room_obj();
	}

	/// <summary>
	/// The hero's damage kills every unit. Done in the freeze after entering the room, so the
	/// clear check runs once they are gone.
	/// </summary>
	static void KillAll(GameObject room)
	{
		// Each unit loses all of its current HP.
		foreach(obj_unit u in Units(room))	u.update_HP(-u.UNIT_HP, 0, u.UNIT_HP);
	}

	static GameObject ClearBossRoom(Game game)
	{
		GameObject room = ToBossRoom(game);
		KillAll(room);
		// The 210 frames cover the rewards and the portal, which the first test finds within 150
		// frames.
		game.Run("210");
		return room;
	}

	/// <summary>Puts the hero on the cleared room's portal.</summary>
	static string EnterPortal(Game game)
	{
		s2df_main_cam main = game.Get<s2df_main_cam>();
		foreach(Transform t in main.get_current_room_obj().transform)
		{
			// The powerup with specialType 1 is taken as the portal; the hero is moved onto it,
			// and 60 frames let it act.
			if(t.GetComponent<powerup>() && t.GetComponent<powerup>().specialType == 1)	main.player_heroes[0].transform.position = t.position;
		}
		return game.Run("60");
	}

	static List<obj_unit> Units(GameObject room)
	{
		List<obj_unit> units = new List<obj_unit>();
		foreach(Transform t in room.transform)
		{
			if(t.GetComponent<obj_unit>())	units.Add(t.GetComponent<obj_unit>());
		}
		return units;
	}

	/// <summary>The active children whose name starts so.</summary>
	static int Count(GameObject parent, string name)
	{
		int count = 0;
		foreach(Transform t in parent.transform)
		{
			// Matches by prefix, so "Destrs/" counts every active destructible whatever follows.
			if(t.gameObject.name.StartsWith(name) && t.gameObject.activeSelf)	count++;
		}
		return count;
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
