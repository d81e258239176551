/*
 * Checks the start screen and main menu, the how-to-play pages and the options. Applied options go
 * to PlayerPrefs and the audio volumes and are read again by a Play.New(true) start, while backing
 * out keeps the old ones.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void StartScreenConfirmOpensTheMainMenuAndBackReturns()
	{
		Game game = Play.New();
		string menu = game.ToMainMenu();
		Assert.Contains("- Main Menu -", menu);
		Assert.Contains("[ >Play Adventure< ]\nPlay Versus\n\n[ How to play ]\n[ Options ]", menu);
		Assert.Equal(0, game.Get<GUI>().babo);
		// d on the main menu goes back to the start screen.
		Assert.Contains("Press [Enter]", game.Press("d"));
	}

	[Fact]
	public void HowToPlayPagesTurnAndConfirmReturnsToTheMainMenu()
	{
		Game game = Play.New();
		game.ToMainMenu();
		// Each how-to-play page prints as a picture placeholder, and right and left turn the
		// pages.
		Assert.EndsWith("[picture image19]\n", game.Press("down", "s"));
		Assert.EndsWith("[picture image20]\n", game.Press("right"));
		Assert.EndsWith("[picture image22]\n", game.Press("left", "left"));
		Assert.Contains("[ >How to play< ]", game.Press("s"));
	}
}

public class OptionsTests
{
	[Fact]
	public void AppliedOptionsAreStoredUsedAndReadBackNextStart()
	{
		Game game = Play.New();
		game.ToMainMenu();
		game.Press("down", "down", "s");
		// Sets keyboard type B and sound volume 0, then applies them.
		game.Press("s", "down", "s", "down", "down", "s");
		Assert.Equal(1, PlayerPrefs.GetInt("optionsKeyboardType"));
		Assert.Equal(0, PlayerPrefs.GetInt("optionsVolSound"));
		Assert.Equal(0f, game.Get<s2df_main_cam>().audioController.GetComponent<Audio>().volumeSound);
		// Type B: s moves down to Back, the keypad's 5 confirms.
		Assert.Contains("[ >Options< ]", game.Press("s", "[5]"));

		game = Play.New(true);
		game.ToMainMenu();
		// Type B is read back from PlayerPrefs at the new start, so the keypad's 5 confirms.
		string options = game.Press("down", "down", "[5]");
		Assert.Contains("Keyboard Controls: [ >Type B< ]", options);
		Assert.Contains("Sound volume: 0", options);
	}

	[Fact]
	public void BackWithoutApplyingKeepsTheOldOptions()
	{
		Game game = Play.New();
		game.ToMainMenu();
		game.Press("down", "down", "s", "down", "down", "s", "d");
		// Changes left with d reach neither the music volume nor PlayerPrefs.
		Assert.Equal(0.5f, game.Get<s2df_main_cam>().audioController.GetComponent<Audio>().volumeMusic);
		Assert.Equal(2, PlayerPrefs.GetInt("optionsVolMusic"));
	}
}
