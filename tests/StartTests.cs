/*
 * Starts a fresh scene and checks the main menu after half a second: its chapters button, zero
 * money, main music and the menu chopper.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void startShowsMainMenuWithChopperMoneyAndMusic()
	{
		using (var play = new Play())
		{
			string screen = play.run("wait 0.5");
			Assert.Contains("[MainMenu]", screen);
			Assert.Contains("<playChapters>", screen);
			Assert.Contains("money: $0", screen);
			Assert.Contains("GUI plays main music", screen);
			Assert.Contains("menu chopper: Blue Bird", screen);
		}
	}
}
