/*
 * Plays level 1 runs through Player: StartRun opens the town location, and tests then wait, steer
 * by swipes or keys, and watch obstacles by their distance ahead of the runner. Several set
 * GodMode so that crashes cannot end a run while they sample the road, obstacles or score.
 * Generated records each obstacle and item placed on the road together with its part index until a
 * condition holds or 5000 frames pass. Assertions read static game state, saved prefs, the drawn
 * screen and console output from ads, social posts and the leaderboard.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The game scene's jobs, played through the example's level 1.
public class RunTests
{
	[Fact]
	public void SteeringMovesOneStripeAtATimeWithinTheRoadAndPassesTheTutorialArcsAndBridges()
	{
		Player.StartRun();
		Transform person = PersonController.Instance.Person;
		// A finger that the phone cancels neither steers nor ducks, then or at the next swipe.
		float start = person.localPosition.y;
		// A touch that begins and is then cancelled must leave no pending gesture: the next swipe
		// right moves exactly one stripe, to 1, and the height is unchanged, so no duck was read.
		Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Began, position = new Vector2(320, 900) });
		Host.Frames(1);
		Input.AddTouch(new Touch { fingerId = 0, phase = TouchPhase.Canceled, position = new Vector2(320, 900) });
		Player.Play("wait 2", "swipe right");
		Assert.Equal(1, PersonController.Instance.CurrentStripe);
		Assert.Equal(start, person.localPosition.y, 2);
		// A jump in the rightmost stripe has its animation timed too.
		Player.Play("swipe up", "wait 30", "swipe left", "wait 15");
		Assert.True(PersonController.Instance.CharacterModelInnerHolder.GetComponent<Animation>()["jump"].speed < 1);
		// Once the left arc is within 40 m, moving into stripe -1 keeps the runner's height.
		Player.WaitFor(Obstacle.ObstacleType.ArcLeft, 40);
		float height = person.localPosition.y;
		Player.Play("swipe left", "wait 15");
		Assert.Equal(-1, PersonController.Instance.CurrentStripe);
		// Stripe -1 lies at x = -9.5.
		Assert.Equal(-9.5f, person.localPosition.x, 2);
		Assert.Equal(height, person.localPosition.y, 2);
		// A further left swipe at the edge keeps stripe -1, as a further right swipe later keeps
		// stripe 1.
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

		// Each of the three bridges is met with a duck swiped Player.Lead metres before it, so the
		// runner is lowest as it passes; the lantern arc gets a jump the same way.
		for (int bridge = 0; bridge < 3; bridge++)
		{
			Player.WaitFor(Obstacle.ObstacleType.Bridge, Player.Lead);
			Player.Play("swipe down", "wait 20");
		}
		Player.WaitFor(Obstacle.ObstacleType.ArcLanterns, Player.Lead);
		Player.Play("swipe up", "wait 30");
		// Passing the whole tutorial course leaves one life and the run going.
		Assert.Equal(1, PersonController.Lives);
		Assert.False(PersonController.stopped);
		Assert.True(StatsController.Instance.Distance > 232);

		// In the editor the arrow keys steer and swipes are not read.
		Application.platform = RuntimePlatform.WindowsEditor;
		Player.Play("key LeftArrow", "wait 15", "swipe right", "wait 15");
		Assert.Equal(-1, PersonController.Instance.CurrentStripe);
	}

	[Fact]
	public void RoadCurvesAndStraightensRecyclesItsPartsAndChangesTheEnvironmentAfterItsLength()
	{
		Player.StartRun();
		// GodMode keeps the runner alive for up to 4000 frames while the loop samples the last
		// terrain part each frame, until the environment leaves the town.
		PersonController.Instance.GodMode = true;
		var indexes = new System.Collections.Generic.Dictionary<TerrainPart, int>();
		bool reused = false, curved = false, straight = false;
		Assert.Contains(Player.Active<Building>(), b => b.gameObject.active && b.buildingType == Building.BuildingType.BackgroundLeft);
		for (int frame = 0; frame < 4000 && BuildingsController.CurrentEnvironment.Type == BuildingsController.Environment.EnvironmentType.Town; frame++)
		{
			Host.Frames(1);
			TerrainPart last = TerrainController.Instance.LastPart;
			int index;
			// The same part object seen earlier with another IndexNumber shows parts are reused;
			// curvature above and equal to zero show both curves and straights.
			reused |= indexes.TryGetValue(last, out index) && index != last.IndexNumber;
			indexes[last] = last.IndexNumber;
			curved |= last.curvature > 0;
			straight |= last.curvature == 0;
		}
		Assert.NotEqual(BuildingsController.Environment.EnvironmentType.Town, BuildingsController.CurrentEnvironment.Type);
		Assert.True(reused && curved && straight);
		// By the time the environment changes, even the first live part has an index above 300.
		Assert.True(TerrainController.Instance.FirstPart.IndexNumber > 300);
		int switched = TerrainController.Instance.LastPart.IndexNumber;
		// After the switch, 300 waits bring buildings other than the town's left background and
		// obstacles placed past the part where it switched.
		Player.Play("wait 300");
		Assert.Contains(Player.Active<Building>(), b => b.gameObject.active && b.buildingType != Building.BuildingType.BackgroundLeft);
		Assert.Contains(ObstaclesController.Instance.generatedObstacles, o => Obstacle.IsObstacleType(o.Type) && o.IndexNumber > switched);
	}

	// The obstacles and items put on the road until the condition holds, with the part each stood on.
	static System.Collections.Generic.List<System.Tuple<Obstacle.ObstacleType, int>> Generated(System.Func<bool> until)
	{
		// Pairing each obstacle object with its part index counts a reused object placed on a new
		// part as a new placement, while the same placement seen on later frames counts once; only
		// indices of zero or more are kept.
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
		// Sampling until the last part passes 262 covers the tutorial course; with bottles
		// filtered out, the rest must match this list in order and part.
		var seen = Generated(() => TerrainController.Instance.LastPart.IndexNumber > 262);
		var tutorial = seen.Where(o => o.Item1 != Obstacle.ObstacleType.Alcohol).Select(o => o.Item2 + " " + o.Item1);
		Assert.Equal(new[] { "50 ArcLeft", "70 ArcMiddle", "90 ArcRight", "110 ArcMiddle", "160 Bridge", "175 Bridge", "190 Bridge",
			"232 ArcLanterns", "250 DragonsFire", "260 DragonsFire" }, tutorial);
	}

	[Fact]
	public void AfterTheTutorialObstaclesFollowTheEnvironmentWithBottleSeriesAndPowerUps()
	{
		// Tutorial 0 skips the fixed course, so obstacles come from the town's set; sampling stops
		// at the first power-up.
		Player.StartRun("Tutorial", "0");
		var seen = Generated(() => ObstaclesController.Instance.generatedObstacles.Any(o => Obstacle.IsPowerUp(o.gameObject)));
		var town = new[] { Obstacle.ObstacleType.Obstacle, Obstacle.ObstacleType.Arc, Obstacle.ObstacleType.Bridge, Obstacle.ObstacleType.ArcLanterns, Obstacle.ObstacleType.DragonRight };
		var obstacles = seen.Where(o => Obstacle.IsObstacleType(o.Item1)).ToList();
		Assert.All(obstacles, o => Assert.Contains(o.Item1, town));
		Assert.True(obstacles.Count > 10);
		var bottles = seen.Where(o => o.Item1 == Obstacle.ObstacleType.Alcohol).Select(o => o.Item2).ToList();
		int period = ObstaclesController.Instance.AlcoholPeriod;
		Assert.True(bottles.Count > 20);
		// Some bottle starts a series of three spaced AlcoholPeriod parts apart; with a period of
		// 5, bottles at 300, 305 and 310.
		Assert.Contains(bottles, i => bottles.Contains(i + period) && bottles.Contains(i + 2 * period));
		// Since sampling stops at the first power-up, exactly one power-up placement is recorded.
		Assert.Single(seen, o => Obstacle.IsPowerUpType(o.Item1));
	}

	[Fact]
	public void BottlesAddCoinsAndScoreTimesTheMultiplierTwiceWithDoubleCoinsAndDistanceAddsScore()
	{
		// With Multiplier 3 each metre adds 3 and each bottle 15; 100 m and 4 bottles give 3*100 +
		// 15*4 = 360.
		Player.StartRun("Tutorial", "0", "Multiplier", "3", "WineBoosterPowerUpDurationTime", "35");
		PersonController.Instance.GodMode = true;
		StatsController stats = StatsController.Instance;
		Player.Collect(2);
		Assert.Equal(3 * stats.Distance + 15 * stats.BottlesCount, stats.Score);
		// The texts show the figures as they stood when the game updated them, before this frame's run.
		PersonController.Instance.enabled = false;
		string screen = Player.Play("wait 1", "show");
		Assert.Contains(string.Format("text Score \"{0:N0}\"", stats.Score), screen);
		Assert.Contains(string.Format("text Coins \"{0}\"", stats.BottlesCount), screen);
		Assert.Contains("text Multiplier \"3x\"", screen);
		PersonController.Instance.enabled = true;

		int before = stats.BottlesCount;
		// The wine booster doubles what a bottle pays, so bottles after this add 30 each while the
		// earlier ones keep 15.
		PowerUp.AttachPowerUp(PersonController.Instance.gameObject, PowerUp.PowerUpType.WineBooster, null);
		Player.Collect(2);
		Assert.Equal(3 * stats.Distance + 15 * before + 30 * (stats.BottlesCount - before), stats.Score);
	}

	[Fact]
	public void WormholeFromTheRoadTurnsTheRunnerIntoTheRoosterClearsTheObstaclesAheadAndEndsAfterItsDuration()
	{
		Player.StartRun("Tutorial", "0", "WormHolePowerUpDurationTime", "15");
		PersonController runner = PersonController.Instance;
		runner.GodMode = true;
		// Steers into the portal's stripe once it is within 40 m, then ducks Player.Lead metres
		// before it to enter it from the road.
		Player.Steer(Player.WaitFor(Obstacle.ObstacleType.Portal, 40).Stripe);
		Player.WaitFor(Obstacle.ObstacleType.Portal, Player.Lead);
		Player.Play("swipe down", "wait 5");

		// The saved WormHolePowerUpDurationTime of 15 becomes the power-up's duration.
		Assert.Equal(15f, runner.GetComponent<PowerUp>().duration);
		Assert.True(runner.IsRooster);
		string screen = Player.Screen();
		Assert.Contains("<icon-wormhole>", screen);
		Assert.Contains("Flash<flash>", screen);
		Assert.Contains("BarForeground<bar-foreground>", screen);
		// As the Rooster the runner is at height 5.0 in stripe 1, and every active obstacle ahead
		// has been cleared.
		Assert.Contains("runner: stripe 1, height 5.0, Rooster", screen);
		Assert.DoesNotContain(ObstaclesController.Instance.generatedObstacles, o => o.gameObject.active && Obstacle.IsObstacle(o.gameObject));

		// The Rooster still holds after 430 waits but not after 460; then no power-up is left and
		// the runner is TheFatDragon at height 12.0.
		Player.Play("wait 430");
		Assert.True(runner.IsRooster);
		Player.Play("wait 30");
		Assert.False(runner.IsPowerUp());
		Assert.Contains("runner: stripe 1, height 12.0, TheFatDragon", Player.Screen());
	}

	[Fact]
	public void ShieldLetsAnObstaclePassAndMagnetShowsItsEffect()
	{
		Player.StartRun();
		PersonController runner = PersonController.Instance;
		Player.WaitFor(Obstacle.ObstacleType.ArcLeft, 30);
		// Both power-ups are attached with the left arc 30 m ahead; their shield and magnet
		// effects emit, the wine booster's does not.
		PowerUp.AttachPowerUp(runner.gameObject, PowerUp.PowerUpType.TigerClaw, null);
		PowerUp.AttachPowerUp(runner.gameObject, PowerUp.PowerUpType.GoldenStaff, null);
		Player.Play("wait 3");
		Assert.True(runner.specialEffects.ShieldEffect.particles[0].enableEmission);
		Assert.True(runner.specialEffects.MagnetEffect.particles[0].enableEmission);
		Assert.False(runner.specialEffects.WineBoosterEffect.particles[0].enableEmission);
		Player.Play("wait 60");
		Assert.True(StatsController.Instance.Distance > 50);
		// Without GodMode, one remaining life and a running game show the arc was passed without a
		// crash.
		Assert.Equal(1, PersonController.Lives);
		Assert.False(PersonController.stopped);
	}

	[Fact]
	public void CrashCostsALifeAndTheLastOneEndsTheRunWithStatsAchievementsAndTheDeathScreen()
	{
		// A bought HoverBoard gives two lives, 995 saved metres make 1000 a few metres away, and
		// Multiplier 100 makes the score climb fast.
		Player.StartRun("HoverBoardIsBought", "1", "TotalDistance", "995", "Multiplier", "100");
		Assert.Equal(2, PersonController.Lives);
		Renderer body = PersonController.Instance.CharacterRenderer;
		// Until the first crash the body stays drawn every frame.
		while (StatsController.Instance.Score <= 1000)
		{
			Player.Play("wait 1");
			Assert.True(body.enabled);
		}
		// With no saved high score, passing 1000 points shows the new-highscore image within 30
		// waits.
		Assert.Contains("NewHighscore<new-highscore>", Player.Play("wait 30", "show"));
		while (PersonController.Lives == 2)
		{
			Player.Play("wait 1");
		}
		body = PersonController.Instance.CharacterRenderer;
		bool blinked = false;
		// After the lost life the body blinks, hidden in at least one of the next 15 frames.
		for (int frame = 0; frame < 15; frame++)
		{
			Player.Play("wait 1");
			blinked |= !body.enabled;
		}
		Assert.True(blinked);
		Player.WaitFor(Obstacle.ObstacleType.ArcMiddle, 60);
		Assert.Equal(1, PersonController.Lives);
		Assert.False(PersonController.stopped);

		// Waiting until the right arc is 5 m ahead, then 10 more waits, brings the crash that
		// costs the last life and stops the run.
		Player.WaitFor(Obstacle.ObstacleType.ArcRight, 5);
		Player.Play("wait 10");
		Assert.True(PersonController.stopped);
		Player.Play("wait 100");
		// After 100 more waits the blinking has ended and the death screen shows this run's
		// distance and score.
		Assert.True(body.enabled);
		StatsController stats = StatsController.Instance;
		string death = Player.Screen();
		Assert.Contains("button \"Play again\"", death);
		Assert.Contains(string.Format("label \"{0} m\"", stats.Distance), death);
		Assert.Contains(string.Format("label \"{0:N0}\"", stats.Score), death);
		// The run's figures are saved: highest score, longest distance, one game, and 995 plus
		// this run's distance in total.
		Assert.Equal(stats.Score, PlayerPrefs.GetInt("HighestScore"));
		Assert.Equal(stats.Distance, PlayerPrefs.GetInt("LongestFly"));
		Assert.Equal(1, PlayerPrefs.GetInt("TotalGames"));
		Assert.Equal(995 + stats.Distance, PlayerPrefs.GetInt("TotalDistance"));
		Assert.True(Social.Achievements.ContainsKey(AchievementsController.Fly1000MetersId));
		// A score of a few thousand is a tenth of the first score achievement's.
		Assert.InRange(stats.Score, 5000, 49999);
		Assert.False(Social.Achievements.ContainsKey(AchievementsController.Score50000PointsId));
		// The ended run raised the saved multiplier by one, from 100 to 101.
		Assert.Equal(101, PlayerPrefs.GetInt("Multiplier"));

		// Both share buttons post the same message, with the score grouped as on screen.
		Player.Tap("twitter-button");
		Player.Tap("facebook-button");
		Assert.Equal(string.Format("I scored {0:N0} points in Gangnam Run!", stats.Score), SocialNetwork.Twitter.Posts.Last());
		Assert.Equal(SocialNetwork.Twitter.Posts.Last(), SocialNetwork.Facebook.Posts.Last());

		// Main Menu loads level 0 and shows the menu's Play button again.
		Player.Tap("Main Menu");
		Player.Play("wait 2");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Contains("button \"Play\"", Player.Screen());
	}

	[Fact]
	public void GameOverOnTheIPhoneReportsTheDeathScreensScoreToTheLeaderboard()
	{
		Player.StartRun();
		// The platform is switched after the run starts; the error stream is captured only over
		// the 700 waits in which the run ends, then restored.
		Application.platform = RuntimePlatform.IPhonePlayer;
		System.IO.TextWriter stderr = System.Console.Error;
		var debug = new System.IO.StringWriter();
		System.Console.SetError(debug);
		Player.Play("wait 700");
		System.Console.SetError(stderr);
		long score = StatsController.Instance.Score;
		Assert.Contains(string.Format("label \"{0:N0}\"", score), Player.Screen());
		// The leaderboard gets the same score the death screen shows.
		Assert.Contains("Reporting score " + score + " on leaderboard", debug.ToString());
		Assert.Contains("Reported score successfully", debug.ToString());
	}

	[Fact]
	public void PauseStopsTimeShowsTheRunAndResumesAfterTheCountdownOrAsksBeforeLeaving()
	{
		Player.StartRun();
		Player.Play("wait 30");
		Player.Tap("pause");
		string paused = Player.Play("wait 1", "show");
		foreach (string text in new[] { "Score:", "Distance:", "coins:", "Multiplier:", "Resume", "New Game", "Main Menu" })
		{
			Assert.Contains("\"" + text + "\"", paused);
		}
		// While paused, 10 waits leave Time.time unchanged.
		float time = Time.time;
		Player.Play("wait 10");
		Assert.Equal(time, Time.time);

		// New Game asks first; No closes the question and leaves the game paused.
		Player.Tap("New Game");
		Assert.Contains("Wise Decision?", Player.Screen());
		Player.Tap("No");
		Assert.DoesNotContain("Wise Decision?", Player.Play("wait 1", "show"));
		Assert.True(GameController.IsPaused);

		Player.Tap("Resume");
		// Resume starts a countdown: still paused after 60 waits, running again after 105, with
		// time moving on.
		Assert.Contains("Countdown<resume_timer_13>", Player.Screen());
		Player.Play("wait 60");
		Assert.True(GameController.IsPaused);
		Player.Play("wait 45");
		Assert.False(GameController.IsPaused);
		Assert.True(Time.time > time);

		Player.Tap("pause");
		// Leaving for the main menu also asks, and Yes loads level 0.
		Player.Tap("Main Menu");
		Player.Tap("Yes");
		Player.Play("wait 2");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void HardModeDrainsAlcoholThatBottlesRefillAndEndsTheRunWhenItIsEmpty()
	{
		Player.Start("SurvivalModeIsBought", "1");
		Player.Tap("Play");
		Player.Play("swipe left", "wait 10");
		Player.Tap("location-hard-mode");
		Player.Play("wait 3");
		PersonController runner = PersonController.Instance;
		Assert.True(GameController.IsSurvival);
		// Survival swaps the skybox, the music and the building textures for their survival
		// versions.
		Assert.Equal("skybox-survival", RenderSettings.skybox.name);
		Assert.Contains(Player.Active<AudioSource>(), source => source.isPlaying && source.clip.name == "sceneMusicSurvival");
		Assert.All(Player.Active<SurvivalObject>(), building => Assert.EndsWith("-survival", building.renderers[0].material.mainTexture.name));
		// Reads the non-public Powerups property by reflection: survival offers only Claw and
		// GoldenStaff.
		var powerUps = (System.Collections.Generic.List<Obstacle>)typeof(ObstaclesController)
			.GetProperty("Powerups", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ObstaclesController.Instance);
		Assert.Equal(new[] { Obstacle.ObstacleType.Claw, Obstacle.ObstacleType.GoldenStaff }, powerUps.Select(p => p.Type).OrderBy(t => t));

		runner.GodMode = true;
		Player.Play("wait 60");
		Assert.True(runner.Alcohol < 95);
		Assert.Contains(string.Format("text Alcohol \"Alcohol: {0:0}%\"", runner.Alcohol), Player.Screen());
		float alcohol = runner.Alcohol, time = Time.time;
		Player.Collect(1);
		// A bottle adds BottleAlcohol on top of the drain at alcoholDecSpeed per second; 80 - 2*3
		// + 10 = 84 for 3 s at speed 2 and a bottle worth 10, within one decimal.
		Assert.Equal(alcohol - runner.alcoholDecSpeed * (Time.time - time) + PersonController.BottleAlcohol, runner.Alcohol, 1);
		// With GodMode on, only empty alcohol can stop the run.
		for (int frame = 0; frame < 3000 && !PersonController.stopped; frame++)
		{
			Player.Play("wait 1");
		}
		Assert.True(PersonController.stopped);
		Assert.True(runner.Alcohol <= 0);
	}

	[Fact]
	public void FreeVersionCallsTheAdsAtStartOnPauseAndEveryThirdGameOver()
	{
		Player.Start();
		Player.Tap("Play");
		// The ad plug-ins are set up and an interstitial cached as the run starts; pausing shows
		// one.
		string run = Player.Tap("location-town") + Player.Play("wait 2");
		Assert.Contains("[AppLovin] InitializeSdk", run);
		Assert.Contains("[Chartboost] cacheInterstitial", run);
		Assert.Contains("[Chartboost] showInterstitial", Player.Tap("pause"));

		var overs = new System.Collections.Generic.List<string>();
		Player.Tap("Resume");
		// Each game over comes from waiting, then riding into the left arc and waiting 120 more
		// without GodMode; its output is kept per game.
		for (int game = 0; game < 3; game++)
		{
			Player.Play("wait 110");
			Player.WaitFor(Obstacle.ObstacleType.ArcLeft, 5);
			overs.Add(Player.Play("wait 120"));
			Player.Tap("Play again");
		}
		// showInterstitial is counted per game over: one, two, then one, and only the third also
		// shows an AppLovin interstitial.
		Assert.Equal(new[] { 1, 2, 1 }, overs.Select(o => o.Split(new[] { "showInterstitial" }, System.StringSplitOptions.None).Length - 1));
		Assert.Contains("[AppLovin] ShowInterstitial", overs[2]);
		Assert.DoesNotContain("[AppLovin] ShowInterstitial", overs[0] + overs[1]);

		// With the pro version saved, no bracketed plug-in line is printed from the start of the
		// run to the pause.
		Player.Start("IsGameUpgradedToProVersion", "1");
		Player.Tap("Play");
		Assert.DoesNotContain("[", Player.Tap("location-town") + Player.Play("wait 2") + Player.Tap("pause"));
	}
}
