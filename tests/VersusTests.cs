/*
 * Drives the Versus menus through the Game harness, where Press sends key names and returns the
 * screen text that the assertions read. ToVersus is the shared entry point: it opens the mode menu
 * from the main menu. StartBotDuel and RunUntil build on it so the arena tests begin with two bot
 * champions. Tests then check the menu text and the state held by PVP, s2df_main_cam and the
 * spawned heroes. Hero reads champions from the main camera's player_heroes, so it is only
 * meaningful after a match has spawned them.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Versus stays behind the demo gate: each test puts the main menu's owner into the Versus mode
/// menu (GUI state 15) itself.
/// </summary>
public class VersusTests
{
	static string ToVersus(Game game)
	{
		game.ToMainMenu();
		game.Get<GUI>().changeState(0, 15);
		// Lets the menu run briefly and returns its screen, which the first test checks as the
		// mode menu.
		return game.Run("10");
	}

	/// <summary>1 vs 1 with both forces Bot; the keyboard player's champion is taken by a bot.</summary>
	static void StartBotDuel(Game game)
	{
		ToVersus(game);
		game.Press("down", "s", "down", "left", "s", "down", "s", "up", "up", "s");
		game.Run("s");
	}

	/// <summary>
	/// Runs second by second until the screen shows text, at most the given seconds, then waits out
	/// the menu's input pause.
	/// </summary>
	static string RunUntil(Game game, string text, int seconds)
	{
		string output = string.Empty;
		// Each pass adds 60 frames of output and stops once the text has appeared; a limit of 600
		// allows up to 36000 frames.
		for(int i = 0; i < seconds && !output.Contains(text); i++)	output += game.Run("60");
		// Fails the test if the text never appeared within the limit.
		Assert.Contains(text, output);
		return output + game.Run("10");
	}

	static GameObject Hero(int i)
	{
		// Index i is the player slot; the champion test below expects slot i to fight for force i
		// + 1.
		return Camera.main.GetComponent<s2df_main_cam>().player_heroes[i];
	}

	[Fact]
	public void ModeMenuLeadsToTheTeamsOfEachModeAndBack()
	{
		Game game = Play.New();
		Assert.Contains("- Versus -\n\nChoose a PvP mode:\n\n[ >Death Match< ]\n[ 1 vs 1 ]\n[ 2 vs 2 ]\n\n[ Back ]", ToVersus(game));
		Assert.Contains("Yellow: Player 4\n[ 1 ]  [ 2 ]  [ 3 ]  [ 4 ]  [ Bot ]", game.Press("s"));
		// "d" goes back to the mode menu with the cursor still on the last mode, so two downs
		// reach 2 vs 2.
		Assert.Contains("Team Blue:\nPlayer 1 & Player 2", game.Press("d", "down", "down", "s"));
		// From 2 vs 2, one up lands on 1 vs 1.
		string oneVsOne = game.Press("d", "up", "s");
		Assert.Contains("Blue: Player 1\n[ 1 ]  [ 2 ]  [ Bot ]\n\nRed: Player 2\n[ 1 ]  [ 2 ]  [ Bot ]\n\n[ Back ]", oneVsOne);
		// Choosing a mode sets pvpMode before any forces are confirmed.
		Assert.Equal(1, game.Get<PVP>().pvpMode);
		// The cursor is still on 1 vs 1, so two downs reach Back, which returns to the main menu.
		Assert.Contains("- Main Menu -", game.Press("d", "down", "down", "s"));
	}

	[Fact]
	public void OkaySetsTheForcesRefusesAPlayerInTwoAndTheTeamsStay()
	{
		Game game = Play.New();
		ToVersus(game);
		game.Press("s");
		Assert.Contains("Red: Player 1\n", game.Press("down", "down", "s"));
		// Player 1 now controls two forces, so confirming is refused.
		Assert.Contains("Invalid Forces!", game.Press("up", "up", "s"));
		string champions = game.Press("down", "down", "left", "s", "down", "s", "down", "s", "down", "down", "s");
		Assert.Contains("Which champion do\nyou want to play?", champions);
		// Only force 0 has a human (player index 0); -1 marks a Bot force, as the next screen
		// shows.
		Assert.Equal(new int[]{0, -1, -1, -1}, game.Get<PVP>().forceControl);
		// Going back keeps the confirmed forces rather than resetting them.
		Assert.Contains("Blue: Player 1\n[ 1 ]  [ 2 ]  [ 3 ]  [ 4 ]  [ Bot ]\n\nRed: Bot\n", game.Press("d"));
	}

	[Fact]
	public void EachHumanChoosesAChampionAndForcesWithoutOneGetBots()
	{
		Game game = Play.New();
		ToVersus(game);
		// The joystick button joins a second human alongside the keyboard.
		game.Press("s", "joystick 1 button 0");
		string pages = game.Press("s", "right", "right", "right", "right", "right");
		foreach(string champion in new string[]{"Artus", "Skelord", "Thora", "Da'Babo", "Darius", "Avelane"})
		{
			Assert.Contains(">" + champion + "<", pages);
		}
		// One more page after the sixth champion wraps round to Artus.
		Assert.Contains(">Artus<", game.Press("right"));
		Assert.Contains("Waiting for\nother players...", game.Press("s"));
		game.Press("joystick 1 button 0");
		Assert.True(game.Get<s2df_main_cam>().modePVP);
		for(int i = 0; i < 4; i++)
		{
			Assert.Equal("Champions/0_Artus", Hero(i).name);
			// Forces without a human, slots 2 and 3, get their AI switched on.
			Assert.Equal(i >= 2, Hero(i).GetComponent<AI_unit>().AI_activated);
			Assert.Equal(i + 1, Hero(i).GetComponent<obj>().force);
		}
	}

	[Fact]
	public void BotsFightInTheArenaUntilASideIsDownThenTheNextRoundStarts()
	{
		Game game = Play.New();
		StartBotDuel(game);
		s2df_main_cam main = game.Get<s2df_main_cam>();
		PVP pvp = game.Get<PVP>();
		Assert.Equal(31, main.get_current_arr_pos());
		Vector2 center = main.get_room_center();
		Vector3 blue = Hero(0).transform.position, red = Hero(1).transform.position;
		// Blue spawns 7.7 left of and 2.7 above the room center, within 0.3; red is the mirror
		// image.
		Assert.True(Mathf.Abs(blue.x - center.x + 7.7f) < 0.3f && Mathf.Abs(blue.y - center.y - 2.7f) < 0.3f);
		Assert.True(Mathf.Abs(red.x - center.x - 7.7f) < 0.3f && Mathf.Abs(red.y - center.y + 2.7f) < 0.3f);
		Assert.True(Hero(0).GetComponent<AI_unit>().AI_activated && Hero(1).GetComponent<AI_unit>().AI_activated);

		string output = string.Empty;
		// Steps one frame at a time, up to 36000, until either side scores.
		for(int f = 0; f < 36000 && pvp.forceScore[0] + pvp.forceScore[1] == 0; f++)	output += game.Run("1");
		Assert.Equal(1, pvp.round);
		// Exactly one of the two heroes must still be active.
		Assert.NotEqual(Hero(0).activeSelf, Hero(1).activeSelf);
		string winner = Hero(0).activeSelf ? "Blue: +1" : "Red: +1";
		Assert.Contains(winner, output);
		// For 145 frames the round stays at 1 and the winner's banner remains; within 10 more,
		// round 2 begins with both heroes back at 200 HP.
		game.Run("145");
		Assert.Equal(1, pvp.round);
		Assert.Contains(winner, game.Screen());
		game.Run("10");
		Assert.Equal(2, pvp.round);
		Assert.DoesNotContain(winner, game.Screen());
		Assert.True(Hero(0).activeSelf && Hero(1).activeSelf);
		Assert.Equal(200f, Hero(0).GetComponent<obj_unit>().UNIT_HP);
	}

	[Fact]
	public void MatchOverShowsTheWinnerAndOffersPlayAgainOrTeamSettings()
	{
		Game game = Play.New();
		// With a max score of 1, the first point ends the match.
		game.Get<PVP>().maxScore = 1;
		StartBotDuel(game);
		string over = RunUntil(game, "- Match Over -", 600);
		string winner = game.Get<PVP>().lastWinner == 0 ? "Blue" : "Red";
		Assert.Contains("- Match Over -\n\n" + winner + "\nwon the match.\n\nWhat to do next?\n\n[ >Play Again< ]\n[ Team Settings ]", over);
		// Play Again restarts the arena with every force's score reset to zero.
		game.Press("s");
		Assert.True(game.Get<s2df_main_cam>().modePVP);
		Assert.Equal(new int[4], game.Get<PVP>().forceScore);
		RunUntil(game, "- Match Over -", 600);
		Assert.Contains("- Team Settings -", game.Press("down", "s"));
		Assert.False(game.Get<s2df_main_cam>().modePVP);
	}

	[Fact]
	public void PauseResumesOrGoesToTheTeamSettings()
	{
		Game game = Play.New();
		ToVersus(game);
		game.Press("down", "s", "s", "s");
		game.Run("60");
		Assert.Contains("- Pause -\n\n[ >Resume< ]\n[ Team Settings ]", game.Press("return"));
		Vector3 bot = Hero(1).transform.position;
		game.Run("60");
		// The bot does not move while the game is paused.
		Assert.Equal(bot, Hero(1).transform.position);
		Assert.DoesNotContain("- Pause -", game.Press("s"));
		Assert.False(game.Get<s2df_main_cam>().UI_pause);
		// Escape opens the same pause menu as Return.
		Assert.Contains("- Pause -", game.Press("escape"));
		Assert.Contains("- Team Settings -\n\nPlay with\nthese teams?", game.Press("down", "s"));
		Assert.False(game.Get<s2df_main_cam>().modePVP);
	}
}
