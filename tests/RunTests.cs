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

	[Fact]
	public void RoadCurvesAndStraightensRecyclesItsPartsAndChangesTheEnvironmentAfterItsLength()
	{
		Player.StartRun("Tutorial", "0");
		PersonController.Instance.GodMode = true;
		var indexes = new System.Collections.Generic.Dictionary<TerrainPart, int>();
		bool reused = false, curved = false, straight = false;
		Assert.Contains(Player.Active<Building>(), b => b.gameObject.active && b.buildingType == Building.BuildingType.BackgroundLeft);
		for (int frame = 0; frame < 4000 && BuildingsController.CurrentEnvironment.Type == BuildingsController.Environment.EnvironmentType.Town; frame++)
		{
			Host.Frames(1);
			TerrainPart last = TerrainController.Instance.LastPart;
			int index;
			reused |= indexes.TryGetValue(last, out index) && index != last.IndexNumber;
			indexes[last] = last.IndexNumber;
			curved |= last.curvature > 0;
			straight |= last.curvature == 0;
		}
		Assert.NotEqual(BuildingsController.Environment.EnvironmentType.Town, BuildingsController.CurrentEnvironment.Type);
		Assert.True(reused && curved && straight);
		Assert.True(TerrainController.Instance.FirstPart.IndexNumber > 300);
		Player.Play("wait 300");
		Assert.Contains(Player.Active<Building>(), b => b.gameObject.active && b.buildingType != Building.BuildingType.BackgroundLeft);
	}

	// The obstacles and items put on the road until the condition holds, with the part each stood on.
	static System.Collections.Generic.List<System.Tuple<Obstacle.ObstacleType, int>> Generated(System.Func<bool> until)
	{
		var seen = new System.Collections.Generic.HashSet<System.Tuple<Obstacle, int>>();
		var placed = new System.Collections.Generic.List<System.Tuple<Obstacle.ObstacleType, int>>();
		PersonController.Instance.GodMode = true;
		for (int frame = 0; frame < 5000 && !until(); frame++)
		{
			Host.Frames(1);
			foreach (Obstacle o in ObstaclesController.Instance.generatedObstacles)
			{
				if (o.IndexNumber >= 0 && seen.Add(System.Tuple.Create(o, o.IndexNumber))) placed.Add(System.Tuple.Create(o.Type, o.IndexNumber));
			}
		}
		return placed;
	}

	[Fact]
	public void TutorialObstaclesStandAtTheirFixedParts()
	{
		Player.StartRun();
		var seen = Generated(() => TerrainController.Instance.LastPart.IndexNumber > 262);
		var tutorial = seen.Where(o => o.Item1 != Obstacle.ObstacleType.Alcohol).Select(o => o.Item2 + " " + o.Item1);
		Assert.Equal(new[] { "50 ArcLeft", "70 ArcMiddle", "90 ArcRight", "110 ArcMiddle", "160 Bridge", "175 Bridge", "190 Bridge",
			"232 ArcLanterns", "250 DragonsFire", "260 DragonsFire" }, tutorial);
	}

	[Fact]
	public void AfterTheTutorialObstaclesFollowTheEnvironmentWithBottleSeriesAndPowerUps()
	{
		Player.StartRun("Tutorial", "0");
		var seen = Generated(() => ObstaclesController.Instance.generatedObstacles.Any(o => Obstacle.IsPowerUp(o.gameObject)));
		var town = new[] { Obstacle.ObstacleType.Obstacle, Obstacle.ObstacleType.Arc, Obstacle.ObstacleType.Bridge, Obstacle.ObstacleType.ArcLanterns, Obstacle.ObstacleType.DragonRight };
		var obstacles = seen.Where(o => Obstacle.IsObstacleType(o.Item1)).ToList();
		Assert.All(obstacles, o => Assert.Contains(o.Item1, town));
		Assert.True(obstacles.Count > 10);
		var bottles = seen.Where(o => o.Item1 == Obstacle.ObstacleType.Alcohol).Select(o => o.Item2).ToList();
		int period = ObstaclesController.Instance.AlcoholPeriod;
		Assert.True(bottles.Count > 20);
		Assert.Contains(bottles, i => bottles.Contains(i + period) && bottles.Contains(i + 2 * period));
		Assert.Single(seen, o => Obstacle.IsPowerUpType(o.Item1));
	}
}
