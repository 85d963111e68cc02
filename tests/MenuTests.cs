using Xunit;

public class MenuTests
{
	[Fact]
	public void J1_MainMenuShowsItsButtonsAndPlayGameLoadsLevelSetup() => Sandbox.Run(() =>
	{
		Play.Start();
		string screen = Play.Do("wait 2", "screen");
		Assert.Contains("Button PLAY GAME", screen);
		Assert.Contains("Button About", screen);
		Assert.Contains("Button Quit", screen);
		Assert.Contains("scene LevelSetup", Play.Do("click PLAY GAME", "wait 2"));
	});
}
