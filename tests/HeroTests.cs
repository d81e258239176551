/*
 * Goes through the hero menus with keys and checks their text, the hero's state and the saves. It
 * covers class choice, naming and mode, loading, dungeon choice, stat points, skill cooldowns,
 * inventory, the blacksmith and gamepad players joining. Hero reads the obj_player of a hero slot
 * through the main camera component. Play.New(true) starts a game that still finds what the game
 * before saved, and the load, name-clash and next-start checks rely on that.
 */
using UnityEngine;
using Xunit;

public class HeroTests
{
	static obj_player Hero(Game game, int i = 0)
	{
		return game.Get<s2df_main_cam>().player_heroes[i].GetComponent<obj_player>();
	}

	[Fact]
	public void OnlyTheKnightIsCreatedNamedAndSaved()
	{
		Game game = Play.New();
		game.ToMainMenu();
		// s on Adventure opens the class choice on the Knight, and right steps through the other
		// classes.
		string classes = game.Press("s");
		Assert.Contains("- New Hero -", classes);
		Assert.Contains(">Knight<", classes);
		Assert.Contains(">Barbarian<", game.Press("right"));
		Assert.Contains(">Paladin<", game.Press("right"));
		// Confirming the Paladin is refused with a message, and the name screen does not open.
		string refused = game.Press("s");
		Assert.Contains("This class is not \npart of the demo...", refused);
		Assert.DoesNotContain("- Choose Name -", refused);

		Assert.Contains("- Choose Name -", game.Press("right", "s"));
		// The name screen refuses a name that is too short.
		Assert.Contains("Name too short!", game.Press("down", "down", "down", "down", "right", "s"));
		Assert.Contains("Mode: Hardcore", game.Press("down", "s"));
		// The typed name "z" shows padded with dashes.
		Assert.Contains("z-------", game.Press("up", "up", "s"));
		Assert.Contains("- Choose Dungeon -", game.Press("down", "right", "s"));
		Assert.Equal("Heroes/Knight", game.Get<s2df_main_cam>().player_heroes[0].name);
		// The hero is saved under his name as hardcore and level 1.
		HeroData saved = Save.load("z");
		Assert.True(saved.isHardcore);
		Assert.Equal(1, saved.unit_level);

		// A new start that still finds "z" refuses the same name.
		game = Play.New(true);
		game.ToMainMenu();
		game.Press("s", "down", "s", "s", "down", "down", "down", "s");
		Assert.Contains("Name already used!", game.Press("down", "right", "s"));
	}

	[Fact]
	public void LoadHeroShowsTheSavedHeroesAndRefusesADeadHardcoreOne()
	{
		Game game = Play.New();
		game.ToMainMenu();
		game.CreateHero();
		Hero(game).player_add_gold(7);
		// Slot 0 is saved so the next start lists the hero with his 7 gold.
		game.Get<s2df_main_cam>().SavePlayer(0);
		game = Play.New(true);
		game.ToMainMenu();
		string adventure = game.Press("s");
		Assert.Contains("[ >Load Hero< ]\n[ New Hero ]", adventure);
		string load = game.Press("s");
		Assert.Contains("[ >1< ]\n\nLevel 1 Knight", load);
		Assert.Contains("Gold: 7\n\nMode: Softcore\n#Deaths: 0", load);

		// The load screen checks saveData, so changing entry 0 in memory is enough to make the
		// hero dead.
		HeroData data = game.Get<s2df_main_cam>().saveData[0];
		data.isHardcore = true;
		data.numDeaths = 1;
		Assert.Contains("This hero is dead...", game.Press("s"));
		// Set back to softcore, the same hero loads with his gold.
		data.isHardcore = false;
		Assert.Contains("- Choose Dungeon -", game.Press("s"));
		Assert.Equal(7, Hero(game).gold);
	}

	[Fact]
	public void TheLoadListShowsWhatWasSavedThisSession()
	{
		Game game = Play.New();
		game.ToMainMenu();
		game.CreateHero();
		game.Press("s", "down", "s", "right", "s");
		game.Press("d", "d", "d", "d", "d", "s");
		string thisSession = game.Press("s");
		game = Play.New(true);
		game.ToMainMenu();
		string nextStart = game.Press("s", "s");
		Assert.Contains("Level 1 Knight", nextStart);
		// From "Level 1" on, the load list at the next start matches the one shown in the session
		// that saved it.
		Assert.Equal(nextStart.Substring(nextStart.IndexOf("Level 1")), thisSession.Substring(thisSession.IndexOf("Level 1")));
	}

	[Fact]
	public void DungeonChoiceListsTheReachedDungeonsAndLeadsToPrepare()
	{
		Game game = Play.New();
		game.ToMainMenu();
		string choice = game.CreateHero();
		Assert.Contains(">The Crypt<\n\nDungeon: 1\nStages: 3\nEnemy Level: 1 -> 3\n\nBest Time: -\nBest Evasion: -", choice);
		// The only arrow left is the level range's, so there is no second dungeon to step to.
		Assert.DoesNotContain("->", game.Press("right").Replace("1 -> 3", string.Empty));

		obj_player hero = Hero(game);
		// A reached index of 1 and a best time for the second dungeon let d step to it, where Best
		// Time shows a time and not a dash.
		hero.lastAdventureDungeon = 1;
		hero.bestDungeonTime.Add(0f);
		hero.bestDungeonTime.Add(125f);
		game.Press("s");
		string second = game.Press("d");
		Assert.Contains("Dungeon: 2", second);
		Assert.Contains("Best Time: ", second);
		Assert.DoesNotContain("Best Time: -", second);
		Assert.Contains("- Prepare -", game.Press("s"));
	}

	[Fact]
	public void PrepareSpendsStatPointsUpToTheCap()
	{
		Game game = Play.New();
		game.ToMainMenu();
		game.CreateHero();
		game.Press("s", "down", "s");
		string stats = game.Press("right");
		Assert.Contains("Points left: 1\n\n[ >Melee< ] : 0", stats);
		Assert.Contains("Points left: 0\n\nMelee: 1", game.Press("s"));
		// The spent point is saved as the first entry of levelUpgrades.
		Assert.Equal(1, Save.load("1").levelUpgrades[0]);

		obj_player hero = Hero(game);
		// With the level two above the stat cap and melee already at the cap, spending on melee is
		// refused.
		hero.GetComponent<obj_unit>().unit_level = GSF.levelStatsMax + 2;
		hero.levelUpgrades[0] = GSF.levelStatsMax;
		game.Press("d", "s", "right");
		Assert.Contains("Stat at maximum!", game.Press("s"));
		string passives = game.Press("right");
		Assert.Contains("Melee Passives:", passives);
		Assert.Contains("No blessings yet...", game.Press("left", "left", "left"));
	}

	[Fact]
	public void CharacterOverviewShowsEachButtonsOwnCooldown()
	{
		Game game = Play.New();
		game.ToMainMenu();
		game.CreateHero();
		// a: Sky Slash (skill 0, 4 s), d: Sword Blast (6 s), w: Shield Dash (8 s).
		Assert.Contains("[A] CD: 4.0 sec\n[D] CD: 6.0 sec\n[W] CD: 8.0 sec\n", game.Press("s", "down", "s"));
	}

	[Fact]
	public void InventoryEquipsAndSellsItems()
	{
		Game game = Play.New();
		game.ToMainMenu();
		game.CreateHero();
		obj_player hero = Hero(game);
		hero.PlayerAddInventoryItem(items.createItem(0, 1, 1, 0));
		hero.PlayerAddInventoryItem(items.createItem(0, 1, 1, 0));
		string inventory = game.Press("s", "down", "down", "s");
		// The two items show as 2 of 8 slots taken.
		Assert.Contains("Inv. full: 2/8", inventory);
		game.Press("down", "s");
		// Equipping moves one item into the first equipment slot and leaves one in the first
		// inventory list.
		Assert.Equal(0, hero.eq_items[0].type);
		Assert.Single(hero.inventory[0]);
		int gold = hero.gold;
		// Selling the other one gives gold, empties the list and saves the new total.
		game.Press("right", "down", "s");
		Assert.True(hero.gold > gold);
		Assert.Empty(hero.inventory[0]);
		Assert.Equal(hero.gold, Save.load("1").gold);
	}

	[Fact]
	public void BlacksmithUpgradesForGoldOnly()
	{
		Game game = Play.New();
		game.ToMainMenu();
		game.CreateHero();
		obj_player hero = Hero(game);
		hero.eq_items[0] = items.createItem(0, 1, 1, 0);
		// With no gold the upgrade is refused; after 100000 is added, the same s upgrades once,
		// takes gold and saves the upgrade count.
		Assert.Contains("Not enough gold!", game.Press("s", "down", "down", "down", "s", "s"));
		hero.player_add_gold(100000);
		game.Press("s");
		Assert.True(hero.gold < 100000);
		Assert.Equal(1, hero.eq_items[0].upgradeCount);
		Assert.Equal(1, Save.load("1").eq_items[0].upgradeCount);
	}

	[Fact]
	public void TheGamepadsStartButtonSendsTheName()
	{
		Game game = Play.New();
		game.ToMainMenu();
		game.Press("s", "s", "s");
		// Button 7 of joystick 4 confirms the name screen, as the keyboard does.
		Assert.Contains("- Choose Dungeon -", game.Press("joystick 4 button 7"));
	}

	[Fact]
	public void AJoiningPlayerWithNoSavesBacksOutOfTheClassChoiceAlone()
	{
		Game game = Play.New();
		game.ToMainMenu();
		// Button 0 of joystick 1 makes a second player join, and he goes to the class choice.
		Assert.Contains("X: Sky Slash", game.Press("s", "joystick 1 button 0"));
		// His button 1 sends him back to the join prompt alone: the leader stays on New Hero and
		// player 2 is no longer active.
		string back = game.Press("joystick 1 button 1");
		Assert.Contains("- New Hero -", back);
		Assert.Contains("Press A", back);
		Assert.DoesNotContain("- Main Menu -", back);
		Assert.False(game.Get<s2df_main_cam>().player_active[1]);
	}

	[Fact]
	public void APlayerSentAwayWhenTheLeaderBacksOutIsNotWaitedForAtTheStart()
	{
		Game game = Play.New();
		game.ToMainMenu();
		// The leader backs out with d after the join, and the started dungeon must not stay paused
		// waiting for player 2.
		game.Press("s", "joystick 1 button 0", "d");
		game.CreateHero();
		game.Press("s", "s");
		Assert.False(game.Get<s2df_main_cam>().UI_pause);
	}

	[Fact]
	public void AGamepadPlayerJoinsAndGoesThroughTheHeroScreens()
	{
		Game game = Play.New();
		game.ToMainMenu();
		game.CreateHero();
		string joined = game.Press("joystick 1 button 0");
		Assert.Contains("- Adventure -", joined);
		Assert.True(game.Get<s2df_main_cam>().player_active[1]);
		// Picking the leader's hero again is refused.
		Assert.Contains("Hero already used!", game.Press("joystick 1 button 0", "joystick 1 button 0"));
		game.Press("joystick 1 button 1");
		// After backing out, the stick is pushed down one entry, and button 0 then opens the new
		// hero screen.
		game.Run("joystick 1 axis v=-1", "1", "joystick 1 axis v=0", "10");
		Assert.Contains("- New Hero -", game.Press("joystick 1 button 0"));
	}
}
