/*
 * Draws the main menu's stacked buttons, each switching SelectModeSceneController to another
 * screen, and shows a loading label instead while a level loads. On iPhone, Start signs the player
 * into the platform social service and then places the title texture near the top of the screen. A
 * successful sign-in logs the user details and requests the leaderboard scores, which are only
 * logged when they arrive.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class MainMenuController : MonoBehaviour
{

    /// <summary>
    /// Static, so it keeps its value across scene loads within one run. Start sets it once, and
    /// nothing here reads it otherwise.
    /// </summary>
    private static bool isInitialized = false;

    public GUISkin menuSkin;
    /// <summary>
    /// Unscaled size of each button, rounded to whole units before scaling.
    /// </summary>
    public Vector2 buttonsSize;
    public Vector2 buttonsPos;
    /// <summary>
    /// Vertical step between buttons.
    /// </summary>
    public float buttonsPaddingY;
	private int removead;

    public Texture2D presentsTexture;
    /// <summary>
    /// Target width of the title texture; its height follows the texture's aspect ratio.
    /// </summary>
    public float presentsTextureWidth;

    /// <summary>
    /// Leaderboard whose scores are requested after sign-in.
    /// </summary>
    private static string LeaderboardID = "com.examplestudio.orc.leaderboard";


    private static string UpgradeEverythingInAppPurchaseId = "com.examplestudio.angryzombie.upgradeEverything1";
    private static string UpgradeEverythingInAppPurchaseId1 = "com.examplestudio.angryzombie.upgradeEverything2";
    private static string UpgradeEverythingInAppPurchaseId2 = "com.examplestudio.angryzombie.upgradeEverything3";
    private static string UpgradeEverythingInAppPurchaseId3 = "com.examplestudio.angryzombie.upgradeEverything4";
    private static string UpgradeEverythingInAppPurchaseId4 = "com.examplestudio.angryzombie.upgradeEverything5";
    private static string UpgradeEverythingInAppPurchaseId5 = "com.examplestudio.angryzombie.lives";

    private static string[] InAppPurchaseIds = new[] { UpgradeEverythingInAppPurchaseId, UpgradeEverythingInAppPurchaseId1, UpgradeEverythingInAppPurchaseId2, UpgradeEverythingInAppPurchaseId3, UpgradeEverythingInAppPurchaseId4, UpgradeEverythingInAppPurchaseId5 };

    private void OnGUI()
    {

        GUI.skin = menuSkin;

        // During a level load, such as the one started from the location menu, the buttons are
        // replaced by the label so no other screen can be chosen.
        if (!Application.isLoadingLevel)
        {

			// Buttons start 70 above buttonsPos.y and step down by buttonsPaddingY. With a step of
			// 100, they sit at -70, 30, 130 and 230.
			float y = -70f;
            if (AudioController.ButtonSound(Tools.ScaledRect(buttonsPos.x, buttonsPos.y + y, Mathf.RoundToInt(buttonsSize.x), Mathf.RoundToInt(buttonsSize.y), true, false), "Play"))
            {
                SelectModeSceneController.Instance.SetUiType(SelectModeSceneController.UIType.LocationMenu);
            }

			y += buttonsPaddingY;
			if (AudioController.ButtonSound(Tools.ScaledRect(buttonsPos.x, buttonsPos.y + y, Mathf.RoundToInt(buttonsSize.x), Mathf.RoundToInt(buttonsSize.y), true, false), "Options"))
			{
				SelectModeSceneController.Instance.SetUiType(SelectModeSceneController.UIType.OptionsMenu);
			}

            y += buttonsPaddingY;
            if (AudioController.ButtonSound(Tools.ScaledRect(buttonsPos.x, buttonsPos.y + y, Mathf.RoundToInt(buttonsSize.x), Mathf.RoundToInt(buttonsSize.y), true, false), "Stats"))
            {
                SelectModeSceneController.Instance.SetUiType(SelectModeSceneController.UIType.StatsMenu);
            }

            y += buttonsPaddingY;
            if (AudioController.ButtonSound(Tools.ScaledRect(buttonsPos.x, buttonsPos.y + y, Mathf.RoundToInt(buttonsSize.x), Mathf.RoundToInt(buttonsSize.y), true, false), "Upgrades"))
            {
                SelectModeSceneController.Instance.SetUiType(SelectModeSceneController.UIType.StoreMenu);
            }

        }
        else
        {
            GUIStyle lstyle = new GUIStyle();
            lstyle.alignment = TextAnchor.MiddleCenter;
            lstyle.normal.textColor = new Color(1, 1, 1);
            lstyle.fontSize = 35;
            GUI.Label(Tools.ScaledRect(0,0,200,50,true,true), "Loading...", lstyle);
        }

    }


    private void Start()
    {
        if (!StatsController.Instance.IsGameUpgradedToProVersion)
        {
        }

        if (!isInitialized)
        {
            isInitialized = true;
        }

        // Sign-in runs only on iPhone; other platforms skip it.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            authenticationUser();
        }

        // Height is width × texture height / texture width, and the rect is offset by half of each
        // so the texture is centred on the given position. A width of 400 on a 512x256 texture
        // gives 400x200 at (-200,-100).
        var t = MenuScreen.CreateGuiTexture("PresentsTexture", transform, new Vector3(0.5f, 0.85f, 0.5f), presentsTexture, Tools.ScaledRect(-presentsTextureWidth / 2, -presentsTextureWidth * presentsTexture.height / presentsTexture.width / 2, presentsTextureWidth, presentsTextureWidth * presentsTexture.height / presentsTexture.width, false, false, true));
        t.transform.localScale = new Vector3(0, 0, 1);
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
	

    private void Update(){
    }

    /// <summary>
    /// Repeats the platform check, so on other platforms this does nothing.
    /// </summary>
    private void authenticationUser()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
		// The result arrives later in the callback. On failure, only a log line is written and no
		// scores are loaded.
		Social.localUser.Authenticate((bool success) =>
		{
			if (success)
			{
				Debug.Log("Authentication successful");
				string userInfo = "Username: " + Social.localUser.userName +
									"\nUser ID: " + Social.localUser.id +
									"\nIsUnderage: " + Social.localUser.underage;
				Debug.Log(userInfo);

				Loadleaderboard();

			}
			else
				Debug.Log("Authentication failed");
		});
        }
    }

    /// <summary>
    /// Requests scores for LeaderboardID and passes them to ProcessLoadedScores, which only writes
    /// a log line.
    /// </summary>
    private static void Loadleaderboard()
    {

        Social.LoadScores(LeaderboardID, (IScore[] scores) =>
        {
            ProcessLoadedScores(scores);
        });

    }
    private static void ProcessLoadedScores(IScore[] scores)
    {
        Debug.Log("load scores");
    }


    private void ShowLeaderboard()
    {
			var l = Social.CreateLeaderboard();
			l.id = "com.examplestudio.orc.leaderboard";
			Social.ShowLeaderboardUI();
    }

    private void ShowAchievements()
    {
			Social.ShowAchievementsUI ();
    }
}
