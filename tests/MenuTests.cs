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
		Assert.Contains("Press [Enter]", game.Press("d"));
	}

	[Fact]
	public void HowToPlayPagesTurnAndConfirmReturnsToTheMainMenu()
	{
		Game game = Play.New();
		game.ToMainMenu();
		SpriteRenderer page = game.Get<GUI>().objFullscreenImage.GetComponent<SpriteRenderer>();
		game.Press("down", "s");
		Assert.Equal("image19", page.sprite.name);
		game.Press("right");
		Assert.Equal("image20", page.sprite.name);
		game.Press("left", "left");
		Assert.Equal("image22", page.sprite.name);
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
		game.Press("s", "down", "s", "down", "down", "s");
		Assert.Equal(1, PlayerPrefs.GetInt("optionsKeyboardType"));
		Assert.Equal(0, PlayerPrefs.GetInt("optionsVolSound"));
		Assert.Equal(0f, game.Get<s2df_main_cam>().audioController.GetComponent<Audio>().volumeSound);
		// Type B: s moves down to Back, the keypad's 5 confirms.
		Assert.Contains("[ >Options< ]", game.Press("s", "[5]"));

		game = Play.New(true);
		game.ToMainMenu();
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
		Assert.Equal(0.5f, game.Get<s2df_main_cam>().audioController.GetComponent<Audio>().volumeMusic);
		Assert.Equal(2, PlayerPrefs.GetInt("optionsVolMusic"));
	}
}
