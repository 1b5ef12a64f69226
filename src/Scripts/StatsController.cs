/*
 * Tracks the current run's score, distance and bottle count, and keeps lifetime records, totals
 * and power-up counters in PlayerPrefs. Awake publishes the static Instance and loads the saved
 * values, and Start clears the per-run counters. During a run, ReportBottle and ReportDistance add
 * score scaled by Multiplier. ReportGameOver then folds the run into records and totals, reports
 * reached achievements, raises Multiplier and saves. Store code spends or adds bottles against
 * TotalBottles, which also drives the bottle achievements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatsController : MonoBehaviour
{
	public static StatsController Instance;
	
	private enum BottlesAchievementType{
		Bottles200,
		Bottles300,
		Bottles600,
		Bottles900,
		Bottles1200,
		Bottles1500,
		Bottles1800,
		Bottles2100,
	}
	/// <summary>
	/// Index i pairs with BottlesAchievementType value i in CheckAchievements, so thresholds and
	/// enum values have to stay in the same order.
	/// </summary>
	public static readonly int[] NumBottlesForAchievement = {200,300,600,900,1200,1500,1800,2100};
	
	private enum ScoreAchievementType{
		Score50000,
		Score100000,
		Score250000,
		Score500000,
		Score750000,
		Score1000000,
	}
	/// <summary>
	/// Compared in CheckAchievements against the current run's Score. Index i is cast to
	/// ScoreAchievementType, so an index reports something only where the switch has a case for it.
	/// </summary>
	public static readonly int[] NumScoreForAchievement = {50000,100000,250000,500000,750000,1000000, 10000000,30000000};

	/// <summary>
	/// BottlesCount, Distance and Score belong to the current run; ResetCurrentGameStats zeroes
	/// them and SaveStats never writes them.
	/// </summary>
	public int BottlesCount { get; private set; }

	/// <summary>
	/// Persisted and loaded with a default of 1. It grows by one per ReportMultiplier call and by
	/// numAchievementsInGame at each game over, and it scales every score gain.
	/// </summary>
	public int Multiplier { get; private set; }
	public int Distance { get; private set; }
	public int Score { get; private set; }

	/// <summary>
	/// Lifetime records and totals, read in LoadStats and written in SaveStats. MaxBottles is
	/// stored under the key GreatestCountOfBottles.
	/// </summary>
	public int HighestScore { get; private set; }
	public int LongestFly { get; private set; }
	public int MaxBottles { get; private set; }
	public int TotalGames { get; private set; }
	public int TotalDistance { get; private set; }
	public int TotalBottles { get; private set; }

	/// <summary>
	/// Per-type pickup counters kept across games; they reach PlayerPrefs only when SaveStats runs.
	/// </summary>
	public int GoldenBarTimes { get; private set; }
	public int TigerClawTimes { get; private set; }
	public int MegaBottleTimes { get; private set; }
	public int WormholeTimes { get; private set; }

	public int DistanceOnDragon { get; private set; }
	      
	/// <summary>
	/// Loaded from an int key in which any non-zero value means true.
	/// </summary>
	public bool IsGameUpgradedToProVersion { get; private set; }

	/// <summary>
	/// Increments the counter for the taken type. The achievement fires only on the call that
	/// brings the count to 20, so later pickups do not repeat it; types without a case change
	/// nothing.
	/// </summary>
	public void ReportPowerUpTaken(PowerUp.PowerUpType powerUpType)
	{
		switch (powerUpType)
		{
		case PowerUp.PowerUpType.WineBooster:
			MegaBottleTimes++;
			if (MegaBottleTimes == 20)
			{
				AchievementsController.ReportAchievement("in.ellavel.gangnamrun.collect2xbigbite20times");
			}
			break;
		case PowerUp.PowerUpType.GoldenStaff:
			GoldenBarTimes++;
			if (GoldenBarTimes == 20)
			{
				AchievementsController.ReportAchievement("in.ellavel.gangnamrun.collectmagnet20times");
			}
			break;
		case PowerUp.PowerUpType.WormHole:
			WormholeTimes++;
			if (WormholeTimes == 20)
			{
				AchievementsController.ReportAchievement("in.ellavel.gangnamrun.collectdoodledoo20times");
			}
			break;
		case PowerUp.PowerUpType.TigerClaw:
			TigerClawTimes++;
			if (TigerClawTimes == 20)
			{
				AchievementsController.ReportAchievement("in.ellavel.gangnamrun.collectshield20times");
			}
			break;
		}
	}

	public void ReportDistanceOnDragon(int distance)
	{
		DistanceOnDragon += distance;
		if (DistanceOnDragon == 500)
		{
			AchievementsController.ReportAchievement("in.ellavel.gangnamrun.flydragonfor500meters");
		}
	}

	/// <summary>
	/// Each bottle is worth 5 points, doubled when gives2xPoints, times Multiplier: with Multiplier
	/// 3 and the double, 1·5·2·3 = 30.
	/// </summary>
	public void ReportBottle(bool gives2xPoints)
	{
		BottlesCount += 1;
		int bonusPerBottle = 5;
		int bonus2x = gives2xPoints ? 2 : 1;
		int scoreChange = 1 * bonusPerBottle * bonus2x * Multiplier;
		ReportScore(scoreChange);
	}

	public void ReportMultiplier()
	{
		Multiplier+=1;
	}

	/// <summary>
	/// Zero and negative amounts are ignored, so Score never decreases here.
	/// </summary>
	private void ReportScore(int score)
	{
		if (score <= 0)
			return;
		Score += score;
	}

	public void ReportDistance(int distance)
	{
		Distance += distance;
		// For example, 12 units at Multiplier 3 add 36 points; Distance itself accumulates
		// whatever is passed.
		int scoreChange = distance * Multiplier;
		ReportScore(scoreChange);
	}

	public void ReportGameOver()
	{
		// Records are compared before the totals change, so each record reflects a single run. The
		// run values are not cleared here and remain until ResetCurrentGameStats.
		if (Score > HighestScore)
		{
			HighestScore = Score;
		}
		if (Distance > LongestFly)
		{
			LongestFly = Distance;
		}
		if (BottlesCount > MaxBottles)
		{
			MaxBottles = BottlesCount;
		}

		TotalGames += 1;
		TotalDistance += Distance;
		TotalBottles += BottlesCount;

		// Achievements are checked before UpdateMultiplier, and both run before SaveStats, so the
		// saved Multiplier already includes this game's increase.
		CheckAchievements();
		UpdateMultiplier();

		SaveStats();

		var statsParameters = new Dictionary<string, string>();
		statsParameters.Add("LastGameScore", Score.ToString());
		statsParameters.Add("LastGameDistance", Distance.ToString());
		statsParameters.Add("LastGameBottlesCount", BottlesCount.ToString());
		statsParameters.Add("HighestScore", HighestScore.ToString());
		statsParameters.Add("LongestFly", LongestFly.ToString());
		statsParameters.Add("MaxBottles", MaxBottles.ToString());
		statsParameters.Add("TotalGames", TotalGames.ToString());
		statsParameters.Add("TotalDistance", TotalDistance.ToString());
		statsParameters.Add("TotalBottles", TotalBottles.ToString());
	}

	public void SetGameUpgradedToProVersion()
	{
		IsGameUpgradedToProVersion = true;
		// Written to PlayerPrefs at once, because SaveStats does not write this key.
		PlayerPrefs.SetInt("IsGameUpgradedToProVersion", 1);
	}

	private void CheckAchievements()
	{
		// Every threshold already reached is reported again at each game over, not only newly
		// crossed ones: with TotalBottles at 650, the 200, 300 and 600 achievements all fire.
		// Bottle thresholds use lifetime TotalBottles, score thresholds this run's Score, and the
		// distance check lifetime TotalDistance.
		for (int i = 0; i < NumBottlesForAchievement.Length; i++)
			if (NumBottlesForAchievement[i] <= TotalBottles)
			{
				switch((BottlesAchievementType) i)
				{
				case BottlesAchievementType.Bottles200:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.collect200gems");
					break;
				case BottlesAchievementType.Bottles300:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.collect300gems");
					break;
				case BottlesAchievementType.Bottles600:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.collect600gems");
					break;
				case BottlesAchievementType.Bottles900:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.collect900gems");
					break;
				case BottlesAchievementType.Bottles1200:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.collect1200gems");
					break;
				case BottlesAchievementType.Bottles1500:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.collect1500gems");
					break;
				case BottlesAchievementType.Bottles1800:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.collect1800gems");
					break;
				case BottlesAchievementType.Bottles2100:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.collect2100gems");
					break;
				}
			} 
		for (int i = 0; i < NumScoreForAchievement.Length; i++)
			if (NumScoreForAchievement[i] <= Score)
			{
				switch((ScoreAchievementType) i)
				{
				case ScoreAchievementType.Score50000:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.score50000points");
					break;
				case ScoreAchievementType.Score100000:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.score100000points");
					break;
				case ScoreAchievementType.Score250000:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.score250000points");
					break;
				case ScoreAchievementType.Score500000:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.score500000points");
					break;
				case ScoreAchievementType.Score750000:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.score750000points");
					break;
				case ScoreAchievementType.Score1000000:
					AchievementsController.ReportAchievement("in.ellavel.gangnamrun.score1millionpoints");
					break;
				}
			}
		if (TotalDistance >= 1000)
		{
			AchievementsController.ReportAchievement("in.ellavel.gangnamrun.fly1000meters");
		}
	}

	private void LoadStats()
	{
		HighestScore = PlayerPrefs.GetInt("HighestScore", 0);
		LongestFly = PlayerPrefs.GetInt("LongestFly", 0);
		MaxBottles = PlayerPrefs.GetInt("GreatestCountOfBottles", 0);
		TotalGames = PlayerPrefs.GetInt("TotalGames", 0);
		TotalDistance = PlayerPrefs.GetInt("TotalDistance", 0);
		
		GoldenBarTimes = PlayerPrefs.GetInt("GoldenBarTimes",0);
		TigerClawTimes = PlayerPrefs.GetInt("TigerClawTimes",0);
		MegaBottleTimes = PlayerPrefs.GetInt("MegaBottleTimes",0);
		WormholeTimes = PlayerPrefs.GetInt("WormholeTimes",0);
		
		DistanceOnDragon = PlayerPrefs.GetInt("DistanceOnDragon",0);
		// Missing keys fall back to 0, except Multiplier, which starts at 1 so that score gains
		// are not zero.
		Multiplier = PlayerPrefs.GetInt("Multiplier",1);
		TotalBottles = PlayerPrefs.GetInt ("TotalBottles", 0);
		IsGameUpgradedToProVersion = Convert.ToBoolean(PlayerPrefs.GetInt("IsGameUpgradedToProVersion", 0));
	}

	public void ResetCurrentGameStats()
	{
		// Multiplier and the lifetime stats are left untouched.
		BottlesCount = 0;
		Distance = 0;
		Score = 0;
	}

	private void SaveStats()
	{
		// Keys have to match those read in LoadStats.
		PlayerPrefs.SetInt("HighestScore", HighestScore);
		PlayerPrefs.SetInt("LongestFly", LongestFly);
		PlayerPrefs.SetInt("GreatestCountOfBottles", MaxBottles);
		PlayerPrefs.SetInt("TotalGames", TotalGames);
		PlayerPrefs.SetInt("TotalDistance", TotalDistance);
		PlayerPrefs.SetInt ("TotalBottles", TotalBottles);

		PlayerPrefs.SetInt("GoldenBarTimes",GoldenBarTimes);
		PlayerPrefs.SetInt("TigerClawTimes",TigerClawTimes);
		PlayerPrefs.SetInt("MegaBottleTimes",MegaBottleTimes);
		PlayerPrefs.SetInt("WormholeTimes",WormholeTimes);

		PlayerPrefs.SetInt("DistanceOnDragon",DistanceOnDragon);
		PlayerPrefs.SetInt("Multiplier",Multiplier);
	}

	public static void UpdateMultiplier()
	{
		// Static, so Instance must already have been set by Awake.
		Instance.Multiplier += AchievementsController.numAchievementsInGame;
	}

	void Awake()
	{
		Instance = this;
		// Loading in Awake lets other scripts read saved stats through Instance from their Start.
		LoadStats();
	}

	// Use this for initialization
	void Start ()
	{
		ResetCurrentGameStats();
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown(KeyCode.L))
		{
			Debug.Log(HighestScore);
			HighestScore = 0;
			Debug.Log(Score);
			NewHighscore.Instance.showHighscore = true;
		}
	}
	
	//It using in the store
	public static bool TakeBottleLikeGameCoins(int numBottle)
	{
		// When the balance covers numBottle, the balance drops, is saved and the call returns
		// true; 500 with numBottle 120 leaves 380. Otherwise nothing changes and it returns false.
		// LoadStats first replaces every in-memory lifetime stat with its saved value, so counter
		// changes made since the last save are overwritten.
		if(numBottle<=Instance.TotalBottles)
		{
			Instance.LoadStats();
			Instance.TotalBottles = Instance.TotalBottles-numBottle;
			
			Instance.SaveStats();

			var statsParameters = new Dictionary<string, string>();
			statsParameters.Add("BottlesSpent", numBottle.ToString());
			statsParameters.Add("TotalBottles", Instance.TotalBottles.ToString());	
			
			return true;
		}
		else
		{
			Debug.Log ("Not enough money in the account");	
			
			var statsParameters = new Dictionary<string, string>();
			statsParameters.Add("TotalBottles", Instance.TotalBottles.ToString());
			
			return false;
		}
	}

	public void BuyBottleOnStore(int numberBottlesPurchased)
	{
		// Reloads the saved stats, adds the purchase and saves at once, so the new balance
		// persists even if no game over follows.
		Instance.LoadStats();
		TotalBottles += numberBottlesPurchased;
		Instance.SaveStats();

		var statsParameters = new Dictionary<string, string>();
		statsParameters.Add("BottlesPurchased", numberBottlesPurchased.ToString());
		statsParameters.Add("TotalBottles", TotalBottles.ToString());
	}
}
