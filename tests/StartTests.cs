/*
 * Checks that the splash screen shows no Enter prompt at first and that the start screen follows.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashGivesWayToTheStartScreen()
	{
		Game game = Play.New();
		Assert.DoesNotContain("Press", game.Run("200"));
		string screen = game.Run("100");
		Assert.Contains("Press [Enter]", screen);
		Assert.Contains("Alpha Demo\n\nVersion 0.00", screen);
	}
}
