/*
 * Smoke test: starts the menu, checks its four buttons, then taps into the town location and waits
 * until level 1 runs, shows a score and covers distance.
 */
using Xunit;

public class HostTests
{
	[Fact]
	public void MenuSceneStartsAndTheFirstLocationStartsARunThatRuns()
	{
		Player.Start();
		string menu = Player.Screen();
		foreach (string button in new[] { "Play", "Options", "Stats", "Upgrades" })
		{
			Assert.Contains("button \"" + button + "\"", menu);
		}

		Player.Tap("Play");
		Player.Tap("location-town");
		Assert.Contains("\"Loading...\"", Player.Screen());

		string run = Player.Play("wait 120", "show");
		Assert.Contains("-- level 1", run);
		Assert.Contains("text Score", run);
		Assert.True(StatsController.Instance.Distance > 0);
	}
}
