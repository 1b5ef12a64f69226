/*
 * Drives the menu scene by taps, clicks and swipes through Player, then checks the drawn screen
 * text, saved prefs and static game state. Each test begins with Player.Start, which writes its
 * own prefs to a fresh file and restarts the host, so coins and levels bought in one test never
 * carry into the next. Controls are looked up in the last drawn frame, so a position needed after
 * a tap is read before that tap changes the screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The menu scene's jobs, played through the example's level 0.
public class MenuTests
{
	[Fact]
	public void MainMenuOpensEachScreenAndBackReturnsWithTheCloudsCarriedOver()
	{
		Player.Start();
		// Each pair is a main-menu button and the header its screen shows; Play opens the screen
		// headed Locations.
		foreach (string[] screen in new[] { new[] { "Options", "Options" }, new[] { "Stats", "Stats" }, new[] { "Upgrades", "Upgrades" }, new[] { "Play", "Locations" } })
		{
			Player.Tap(screen[0]);
			Assert.Contains("text Header \"" + screen[1] + "\"", Player.Screen());
			SelectModeSceneController scene = SelectModeSceneController.Instance;
			// Exactly one of the four sub-menus must be active, or Single throws; its second cloud
			// must start where the main menu's second cloud stood.
			MenuScreen shown = new[] { scene.optionsMenu, scene.statsMenu, scene.storeMenu, scene.locationMenu }.Single(m => m.gameObject.active);
			Assert.Equal(scene.mainMenu.clouds[1].pos, shown.clouds[1].startingPos);
			// Back must return to the main menu before the next button can be found there.
			Player.Tap("Back");
			Assert.Contains("button \"Play\"", Player.Screen());
		}
	}

	[Fact]
	public void OptionsBackSavesSlidersTutorialAndCameraAndTheRunUsesTheFirstPersonView()
	{
		Player.Start();
		Player.Tap("Options");
		Rect music = Player.Control("slider").Rect;
		// Clicks a quarter of the way along the first slider at its vertical middle, which is
		// expected to save a music volume of 0.25 to two decimals.
		Player.Play(string.Format("click {0} {1}", (int)(music.x + music.width / 4), (int)(music.y + music.height / 2)));
		Player.Tap("On");
		Player.Tap("3rd");
		Assert.Contains("button \"1st\"", Player.Screen());
		// The prefs are checked only after Back, the point at which the options screen is expected
		// to have saved them.
		Player.Tap("Back");

		Assert.Equal(0.25f, PlayerPrefs.GetFloat("MusicVolume"), 2);
		Assert.Equal(0, PlayerPrefs.GetInt("Tutorial"));
		Assert.Equal(1, PlayerPrefs.GetInt("Camera"));
		Player.Tap("Play");
		Player.Tap("location-town");
		// A few waits into the run, the saved Camera 1 has become the first-person view and the
		// saved Tutorial 0 has turned the tutorial off.
		Player.Play("wait 5");
		Assert.Equal(PersonController.ViewType.FirstPerson, PersonController.PersonView);
		Assert.False(GameController.IsTutorial);
	}

	[Fact]
	public void StatsShowTheSavedFigures()
	{
		// Prefs are key and value pairs; the screen shows the figures with group separators and
		// the distance with a metre suffix.
		Player.Start("HighestScore", "12345", "LongestFly", "678", "TotalGames", "9", "TotalBottles", "4321");
		Player.Tap("Stats");
		string stats = Player.Screen();
		Assert.Contains("label \"12,345\"", stats);
		Assert.Contains("label \"678 m\"", stats);
		Assert.Contains("label \"9\"", stats);
		Assert.Contains("label \"4,321\"", stats);
	}

	[Fact]
	public void StoreUpgradeTakesThePriceRaisesTheLevelAndTooFewCoinsOpensGetCoins()
	{
		Player.Start("TotalBottles", "5000");
		Player.Tap("Upgrades");
		Player.Tap("Buy");
		string store = Player.Screen();
		// From 5000 coins the first Buy leaves 4,000, and the store shows 3,000 for the next
		// level.
		Assert.Contains("label \"4,000\"", store);
		Assert.Contains("label \"3,000\"", store);
		Assert.Equal(1, PlayerPrefs.GetInt("GoldenStaffLevel"));
		Assert.Equal(10f, PowerUp.GetPowerUpDurationTimeForPowerUpType(PowerUp.PowerUpType.GoldenStaff));

		// The second Buy takes 3,000 of the 4,000, leaving 1,000; the third finds too few coins
		// and opens a message instead of buying.
		Player.Tap("Buy");
		Player.Tap("Buy");
		Assert.Contains("Sorry, you have too few coins", Player.Screen());
		// OK closes the message and leaves the coins at 1,000 and the level at 2.
		Player.Tap("OK");
		store = Player.Screen();
		Assert.DoesNotContain("too few coins", store);
		Assert.Contains("label \"1,000\"", store);
		Assert.Equal(2, PlayerPrefs.GetInt("GoldenStaffLevel"));

		// The arrow hints at scrolling until the player has scrolled.
		Assert.Contains("<menuStoreArrow>", store);
		// One swipe up counts as scrolling and hides the arrow.
		Player.Play("swipe up");
		Assert.DoesNotContain("<menuStoreArrow>", Player.Screen());
	}

	[Fact]
	public void FifthLevelMarksThePowerUpBoughtReportsItsAchievementAndStops()
	{
		// Starting at level 4 with 15000 saved as GoldenStaffBottlesCount, buying the fifth level
		// leaves 100000 - 15000 = 85000 coins.
		Player.Start("TotalBottles", "100000", "GoldenStaffLevel", "4", "GoldenStaffBottlesCount", "15000");
		Player.Tap("Upgrades");
		// The Buy rect is kept because the fifth level shows Bought in its place; the same spot is
		// clicked later to check that nothing more is taken.
		Rect buy = Player.Control("Buy").Rect;
		Player.Tap("Buy");
		Assert.Contains("label \"Bought\"", Player.Screen());
		Assert.Equal(85000, StatsController.Instance.TotalBottles);
		Assert.Equal(35f, PowerUp.GetPowerUpDurationTimeForPowerUpType(PowerUp.PowerUpType.GoldenStaff));
		// Reaching the last level reports the golden bar's full-upgrade achievement.
		Assert.True(Social.Achievements.ContainsKey(AchievementsController.FullyUpgradeGoldenBarId));

		Player.Play(string.Format("click {0} {1}", (int)(buy.x + buy.width / 2), (int)(buy.y + buy.height / 2)));
		Assert.Equal(85000, StatsController.Instance.TotalBottles);
		Assert.Equal(5, PlayerPrefs.GetInt("GoldenStaffLevel"));
	}

	[Fact]
	public void LivesPackIsBoughtAndSelectedAndHardModeUnlocked()
	{
		Player.Start("TotalBottles", "80000");
		Player.Tap("Upgrades");
		// Six upward swipes and a short wait move the store list before the Buy buttons further
		// down are looked up.
		Player.Play("swipe up", "swipe up", "swipe up", "swipe up", "swipe up", "swipe up", "wait 10");
		Rect buy = Player.Control("Buy", 0).Rect;
		// The first Buy there costs 25,000 (80000 to 55000) and both selects the HoverBoard and
		// marks it bought.
		Player.Tap("Buy", 0);
		Assert.Equal((int)PersonController.PlayerVehicle.HoverBoard, PlayerPrefs.GetInt("PlayerVehicle"));
		Assert.True(StoreMenuController.IsVehicleBought(PersonController.PlayerVehicle.HoverBoard));
		Assert.Contains("label \"Active\"", Player.Screen());
		// Its buy area, tapped again, takes no more coins.
		Player.Play(string.Format("click {0} {1}", (int)(buy.x + buy.width / 2), (int)(buy.y + buy.height / 2)));
		Assert.Equal(55000, StatsController.Instance.TotalBottles);

		// The third Buy costs 50,000, from 55000 to 5000, and saves hard mode as bought.
		Player.Tap("Buy", 2);
		Assert.Equal(1, PlayerPrefs.GetInt("SurvivalModeIsBought"));
		Assert.Equal(5000, StatsController.Instance.TotalBottles);

		Player.Play("swipe down", "wait 10");
		// Scrolled back, tapping this item selects TheFatDragon again.
		Player.Tap("Die once and start again");
		Assert.Equal((int)PersonController.PlayerVehicle.TheFatDragon, PlayerPrefs.GetInt("PlayerVehicle"));
	}

	[Fact]
	public void CoinsScreenPaysEachPromotionOnceAndOnlyPaidPurchases()
	{
		// Coins go 100, then 1100 after the like, then 1600 after the share, then 9100 after the
		// paid 7500 pack.
		Player.Start("TotalBottles", "100");
		Player.Tap("Upgrades");
		Player.Tap("Get Coins");
		string coins = Player.Screen();
		Assert.Contains("label \"Paid coins\"", coins);
		Assert.Contains("label \"Free coins\"", coins);

		Player.Tap("Like On Facebook");
		Assert.Equal(1100, StatsController.Instance.TotalBottles);
		// The like pays only once: its button is gone after the first tap.
		Assert.DoesNotContain("Like On Facebook", Player.Screen());
		Player.Tap("Share Gangnam Run");
		Assert.Equal(1600, StatsController.Instance.TotalBottles);

		// Without a paid answer the purchase reports unpaid and the coins stay at 1600.
		Assert.Contains("unpaid", Player.Tap("Get 7500 coins"));
		Assert.Equal(1600, StatsController.Instance.TotalBottles);
		// The paid answer is set only around the one Buy and reset right after, so later purchases
		// are again unpaid.
		InAppBilling.AnswerPaidInTest(true);
		Player.Tap("Buy");
		InAppBilling.AnswerPaidInTest(false);
		Assert.Equal(9100, StatsController.Instance.TotalBottles);
		Assert.Contains("label \"Get 7500 coins\"", Player.Screen());

		// Back from the coins screen returns to the store, not the main menu.
		Player.Tap("Back");
		Assert.Contains("text Header \"Upgrades\"", Player.Screen());
	}

	[Fact]
	public void LocationsSlideByASwipeAndHardModeRunsOnlyOnceBought()
	{
		Player.Start();
		Player.Tap("Play");
		// A left swipe and a short wait slide the locations to the hard-mode card, shown locked.
		Player.Play("swipe left", "wait 10");
		string locked = Player.Screen();
		Assert.Contains("<location-hard-mode>", locked);
		Assert.Contains("<lock>", locked);
		// Tapping the locked card loads nothing: level 0 is still loaded after three waits.
		Player.Tap("location-hard-mode");
		Player.Play("wait 3");
		Assert.Equal(0, Application.loadedLevel);

		Player.Play("swipe left", "wait 10");
		Assert.Contains("<location-hard-mode>", Player.Screen());
		// A right swipe slides back to the town card.
		Player.Play("swipe right", "wait 10");
		Assert.Contains("<location-town>", Player.Screen());

		// A fresh start with hard mode bought drops the lock, and tapping the card shows Loading
		// and then loads level 1 in survival mode.
		Player.Start("SurvivalModeIsBought", "1");
		Player.Tap("Play");
		Player.Play("swipe left", "wait 10");
		Assert.DoesNotContain("<lock>", Player.Screen());
		Player.Tap("location-hard-mode");
		Assert.Contains("\"Loading...\"", Player.Screen());
		Player.Play("wait 3");
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(GameController.IsSurvival);
	}
}
