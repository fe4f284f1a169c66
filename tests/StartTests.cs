using Xunit;

public class StartTests
{
	[Fact]
	public void TheMainMenuShowsItsButtonsAfterTheSplash()
	{
		string screen = HostRun.Run("wait 6\nscreen\nquit\n");
		Assert.Contains("MainMenu", screen);
		Assert.Contains("\"Play\"", screen);
		Assert.Contains("\"Shop\"", screen);
		Assert.Contains("\"Options\"", screen);
		Assert.DoesNotContain("Exception", screen);
	}
}
