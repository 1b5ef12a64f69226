/*
 * Unlocks achievements through Unity's Social API and keeps two PlayerPrefs flags per achievement
 * id: one for earned, one for confirmed by the platform. ReportAchievement marks the id as earned
 * at once, then sends 100 percent progress and stores the reported flag from the callback result.
 * On Start the singleton is set, the session counter is zeroed, and every listed id that is earned
 * but not yet reported is sent again. A failed report is therefore retried on the next launch.
 * numAchievementsInGame counts ids earned for the first time since the last reset.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;

public class AchievementsController : MonoBehaviour
{
	public const string FlyDragonFor500MetersId = "in.ellavel.gangnamrun.flydragonfor500meters";
	public const string Collect200BottlesId = "in.ellavel.gangnamrun.collect200gems";
	public const string Score50000PointsId = "in.ellavel.gangnamrun.score50000points";
	public const string Fly1000MetersId = "in.ellavel.gangnamrun.fly1000meters";
	public const string Score100000PointsId = "in.ellavel.gangnamrun.score100000points";
	public const string Collect300BottlesId = "in.ellavel.gangnamrun.collect300gems";
	public const string CollectGoldenBar20TimesId = "in.ellavel.gangnamrun.collectmagnet20times";
	public const string FullyUpgradeGoldenBarId = "in.ellavel.gangnamrun.fullyupgrademagnet";
	public const string Collect600BottlesId = "in.ellavel.gangnamrun.collect600gems";
	public const string Score250000PointsId = "in.ellavel.gangnamrun.score250000points";
	public const string Collect900BottlesId = "in.ellavel.gangnamrun.collect900gems";
	public const string UnlockHoverBoardId = "in.ellavel.gangnamrun.unlockhoverboard";
    public const string CollectTigerClaw20TimesId = "in.ellavel.gangnamrun.collectshield20times";
	public const string FullyUpgradeTigerClawId = "in.ellavel.gangnamrun.fullyupgradeshield";
	public const string Collect1200BottlesId = "in.ellavel.gangnamrun.collect1200gems";
	public const string Score500000PointsId = "in.ellavel.gangnamrun.score500000points";
    public const string Collect2XMegaBottle20TimesId = "in.ellavel.gangnamrun.collect2xbigbite20times";
    public const string FullyUpgrade2XMegaBottleId = "in.ellavel.gangnamrun.fullyupgrade2xbigbite";
    public const string Collect1500BottlesId = "in.ellavel.gangnamrun.collect1500gems";
    public const string UnlockStolenCapeId = "in.ellavel.gangnamrun.unlockstolencape";
    public const string Collect1800BottlesId = "in.ellavel.gangnamrun.collect1800gems";
    public const string CollectWormhole20TimesId = "in.ellavel.gangnamrun.collectdoodledoo20times";
	public const string Score750000PointsId = "in.ellavel.gangnamrun.score750000points";
    public const string FullyUpgradeWormholeId = "in.ellavel.gangnamrun.fullyupgradedoodledoo";
    public const string UnlockUFOfromPlutoId = "in.ellavel.gangnamrun.unlockufofrompluto";
	public const string Collect2100BottlesId = "in.ellavel.gangnamrun.collect2100gems";
    public const string Score1MillionPointsId = "in.ellavel.gangnamrun.score1millionpoints";

    /// <summary>
    /// Each prefix is joined with an achievement id to form a PlayerPrefs key, for example
    /// IsAchievedPrefix + Score50000PointsId; every key holds 1 or 0.
    /// </summary>
    public const string IsAchievedPrefix = "IsAchieved";
    public const string IsReportedPrefix = "IsReported";

    /// <summary>
    /// These are the ids ReportUnreportedAchievements retries at start. The list holds every id
    /// constant above, and an id left out of it would not be resent after a failed report.
    /// </summary>
    private static readonly string[] achievementsIdArray = new string[] {FlyDragonFor500MetersId, Collect200BottlesId, Collect300BottlesId,
                                        Collect600BottlesId, Collect900BottlesId, Collect1200BottlesId, Collect1500BottlesId, 
                                        Collect1800BottlesId, Collect2100BottlesId, Score50000PointsId, Score100000PointsId, 
                                        Score250000PointsId, Score500000PointsId, Score750000PointsId, Score1MillionPointsId, 
                                        Fly1000MetersId, CollectGoldenBar20TimesId, CollectTigerClaw20TimesId, 
                                        Collect2XMegaBottle20TimesId, CollectWormhole20TimesId, FullyUpgradeGoldenBarId,
                                        FullyUpgradeTigerClawId, FullyUpgrade2XMegaBottleId, FullyUpgradeWormholeId,
                                        UnlockHoverBoardId, UnlockStolenCapeId, UnlockUFOfromPlutoId};

    /// <summary>
    /// Set in Start; the static reporting methods do not read it.
    /// </summary>
    public static AchievementsController Instance;

    // Number of achievements in game
    public static int numAchievementsInGame;

    // Use this for initialization
    void Start()
    {
        Instance = this;
        // Zeroes the session counter before the retries below, which never increment it because
        // their ids are already earned.
        ResetAchievementsInGameCounter();
        ReportUnreportedAchievements();
    }
    
    // Update is called once per frame
    void Update()
    {
	}

    public static void ResetAchievementsInGameCounter() {
        numAchievementsInGame = 0;
    }
    
    /// <summary>
    /// Can be called many times for the same id. Once both flags are 1 it returns immediately, and
    /// the counter rises only the first time the id is earned.
    /// </summary>
    public static void ReportAchievement(string achievementId) {
        
        bool isAchieved = Convert.ToBoolean(PlayerPrefs.GetInt(IsAchievedPrefix + achievementId, 0));
        bool isReported = Convert.ToBoolean(PlayerPrefs.GetInt(IsReportedPrefix + achievementId, 0));

        // If achievement was already reported do nothing
        if (isAchieved && isReported) {
            return;
        }

        // Update in game counter
        if (!isAchieved) {
            // A retry of an earned but unreported id skips this, so resending at launch does not
            // count the achievement twice.
            numAchievementsInGame++;
        }

        // Report achievement
        var achievement = Social.CreateAchievement(); 
        achievement.id = achievementId;
        achievement.percentCompleted = 100;
        
        // Mark achievement as achieved
        PlayerPrefs.SetInt(IsAchievedPrefix + achievementId, 1);

        // The callback runs when the platform answers. A false result writes 0 so the id stays in
        // the retry set.
        achievement.ReportProgress(result => {
            if(result) {
                Debug.Log("Successfully reported progress");
                PlayerPrefs.SetInt(IsReportedPrefix + achievementId, 1);
            } else {
                Debug.Log("Failed to report progress");
                PlayerPrefs.SetInt(IsReportedPrefix + achievementId, 0);
            }
        });

    }

    /// <summary>
    /// Reads both flags for each listed id and passes only earned, unreported ones to
    /// ReportAchievement.
    /// </summary>
    private static void ReportUnreportedAchievements() {
        foreach (string achievementId in achievementsIdArray) {
            bool isAchieved = System.Convert.ToBoolean(PlayerPrefs.GetInt(IsAchievedPrefix + achievementId, 0));
            bool isReported = System.Convert.ToBoolean(PlayerPrefs.GetInt(IsReportedPrefix + achievementId, 0));
            if (isAchieved && !isReported) {
                ReportAchievement(achievementId);
            }
        }
    }
}
