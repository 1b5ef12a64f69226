using Xunit;

public class HostTests
{
	[Fact]
	public void MenuSceneStartsAndTheFirstLocationStartsARunThatRuns()
	{
		Player.Start();
		string menu = Player.Play("show");
		foreach (string button in new[] { "Play", "Options", "Stats", "Upgrades" })
		{
			Assert.Contains("button \"" + button + "\"", menu);
		}

		string loading = Player.Play("click 320 300", "click 320 400", "show");
		Assert.Contains("\"Loading...\"", loading);

		string run = Player.Play("wait 120", "show");
		Assert.Contains("-- level 1", run);
		Assert.Contains("text Score", run);
		Assert.True(StatsController.Instance.Distance > 0);
	}
}
