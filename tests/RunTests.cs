using System.Linq;
using UnityEngine;
using Xunit;

// The game scene's jobs (G1..G9), played through the example's level 1.
public class RunTests
{
	[Fact]
	public void SteeringMovesOneStripeAtATimeWithinTheRoadAndPassesTheTutorialArcsAndBridges()
	{
		Player.StartRun();
		Transform person = PersonController.Instance.Person;
		Player.WaitFor(Obstacle.ObstacleType.ArcLeft, 40);
		float height = person.localPosition.y;
		Player.Play("swipe left", "wait 15");
		Assert.Equal(-1, PersonController.Instance.CurrentStripe);
		Assert.Equal(-9.5f, person.localPosition.x, 2);
		Assert.Equal(height, person.localPosition.y, 2);
		Player.Play("swipe left", "wait 15");
		Assert.Equal(-1, PersonController.Instance.CurrentStripe);

		Player.WaitFor(Obstacle.ObstacleType.ArcMiddle, 40);
		Player.Play("swipe right", "wait 15");
		Player.WaitFor(Obstacle.ObstacleType.ArcRight, 40);
		Player.Play("swipe right", "wait 15");
		Assert.Equal(1, PersonController.Instance.CurrentStripe);
		Player.Play("swipe right", "wait 15");
		Assert.Equal(1, PersonController.Instance.CurrentStripe);

		Player.WaitFor(Obstacle.ObstacleType.ArcMiddle, 40);
		Player.Play("swipe left", "wait 15");

		for (int bridge = 0; bridge < 3; bridge++)
		{
			Player.WaitFor(Obstacle.ObstacleType.Bridge, Player.Lead);
			Player.Play("swipe down", "wait 20");
		}
		Player.WaitFor(Obstacle.ObstacleType.ArcLanterns, Player.Lead);
		Player.Play("swipe up", "wait 30");
		Assert.Equal(1, PersonController.Lives);
		Assert.False(PersonController.stopped);
		Assert.True(StatsController.Instance.Distance > 232);
	}
}
