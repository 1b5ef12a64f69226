/*
 * Runs one round of the game. Awake registers the singleton and reads the saved mode. Start copies
 * music, character and skybox assets from the property singletons and then calls Restart, which
 * re-reads the saved settings, restarts every subsystem and spawns the chosen vehicle model. Each
 * frame, Update advances the resume countdown, applies the time scale (0 while IsPaused) and
 * refreshes the HUD texts. GameOver schedules the death screen, which pauses the game; Resume
 * starts a three-second countdown that unpauses it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
	/// <summary>
	/// Stored as an int under the PlayerPrefs key "GameMode"; a missing key reads as 0, which is
	/// Normal.
	/// </summary>
	public enum GameMode
	{
		Survival = 1,
		Normal = 0,
	}
	
    #region Fields

    /// <summary>
    /// Static, so it survives scene reloads. It alternates the two interstitials across game overs:
    /// from 0, the first GameOver shows nothing and leaves 1, the second shows the first ad and
    /// leaves 2, the third shows the second ad and resets to 0 and then 1, and so on.
    /// </summary>
    private static int levelMaintain;
    /// <summary>
    /// Copied into Time.timeScale every frame while not paused, so any other change to
    /// Time.timeScale is overwritten on the next Update.
    /// </summary>
    public float timeScale;

    public GUIText scoreText;
    public GUIText multiplierText;
    public GUIText bottlesText;

    #endregion

    #region Fields

    public static GameController Instance;

    public AudioClip sceneMusicNormal;
    public AudioClip sceneMusicSurvival;
    /// <summary>
    /// The spawned model under the character's "Holder"; destroyed and replaced on every
    /// ChangeCharacterOnScene.
    /// </summary>
    GameObject currentCharacter;
    [HideInInspector]
    public GameObject saveCharacterString;
    /// <summary>
    /// Camera local position captured in Restart and before non-wormhole swaps; restored on
    /// wormhole swaps.
    /// </summary>
    Vector3 savePersonCameraPosition;

    public Material normalSkybox;
    public Material survivalSkybox;

    public GameObject TheFatDragonAnimation;
    public GameObject HoverBoardAnimation;
    public GameObject StolenCapeAnimation;
    public GameObject UFOFromPlutoAnimation;
    public GameObject RoosterAnimation;
    public GUITexture countdownTexture;
    /// <summary>
    /// startTime and deltaTime use wall-clock DateTime because Time.time stops advancing while
    /// timeScale is 0 during the pause.
    /// </summary>
    DateTime startTime;
    TimeSpan deltaTime;
    bool isResuming;

	private string chartBoostAppId = "YOUR_CHARTBOOST_APP_ID";
	private string chartBoostAppSignature = "YOUR_CHARTBOOST_APP_SIGNATURE";

    /// <summary>
    /// Overwritten in Restart from the PlayerPrefs key "Tutorial", where a missing key counts as 1
    /// (tutorial on).
    /// </summary>
    public static bool IsTutorial = true;
	public GameMode Mode { get; private set; }
    /// <summary>
    /// Time.time at the last Restart.
    /// </summary>
    public static float StartTime { get; private set; }

    #endregion

    #region Setup

    /// <summary>
    /// Instance and Mode are set here, before any Start, so other scripts can read them during
    /// their own Start.
    /// </summary>
    void Awake()
    {
        Instance = this;
		Mode = (GameMode)PlayerPrefs.GetInt("GameMode", 0);
    }

    // Use this for initialization
    void Start()
    {
        scoreText.material.color = Color.white;
        multiplierText.fontSize = 30;
        scoreText.fontSize = 30;
        multiplierText.material.color = Color.white;
        bottlesText.material.color = Color.white;

        // These overwrite whatever was assigned in the inspector.
        sceneMusicNormal = SoundsProperties.Instance.sceneMusicNormal;
        sceneMusicSurvival = SoundsProperties.Instance.sceneMusicSurvival;
        AudioController.Instance.ButtonsSound = SoundsProperties.Instance.buttonsSound;

        TheFatDragonAnimation = CharactersProperties.Instance.TheFatDragonAnimation;
        HoverBoardAnimation = CharactersProperties.Instance.HoverBoardAnimation;
        StolenCapeAnimation = CharactersProperties.Instance.StolenCapeAnimation;
        UFOFromPlutoAnimation = CharactersProperties.Instance.UFOFromPlutoAnimation;
        RoosterAnimation = CharactersProperties.Instance.RoosterAnimation;

		normalSkybox = SkyboxesProperties.Instance.normalSkybox;
		// If the property has no survival skybox, the inspector value is kept.
		if(SkyboxesProperties.Instance.survivalSkybox != null)
			survivalSkybox = SkyboxesProperties.Instance.survivalSkybox;

        // Must run after the clips and skyboxes above are copied, because Restart picks music and
        // skybox from them.
        Restart();

		if(!StatsController.Instance.IsGameUpgradedToProVersion)
		{
			AppLovin.InitializeSdk();
			
			ChartboostAndroid.init(chartBoostAppId, chartBoostAppSignature, true);
            ChartboostAndroid.cacheInterstitial(null);
		}
    }

    public void Restart()
    {
        IsTutorial = PlayerPrefs.GetInt("Tutorial", 1) == 1;
		Mode = (GameMode)PlayerPrefs.GetInt("GameMode", 0);

        StartTime = Time.time;

        // Mode was just re-read, so a mode change saved between rounds takes effect here.
        AudioController.PlayMusic(Mode == GameMode.Normal ? sceneMusicNormal : sceneMusicSurvival);

        // Camera pref 1 means first person; anything else, including a missing key, means third
        // person.
        bool camera = PlayerPrefs.GetInt("Camera", 0) == 1;
        PersonController.PersonView = camera ? PersonController.ViewType.FirstPerson : PersonController.ViewType.ThirdPerson;

        UIController.Instance.SetUiType(UIController.UIType.InGame);

        RenderSettings.skybox = Mode == GameMode.Normal ? normalSkybox : survivalSkybox;

        // The pool reclaims every pushed object before the person, obstacle, building and terrain
        // controllers restart.
        ObjectsPool.Instance.Restart();

        PersonController.Instance.gameObject.SetActiveRecursively(true);
        PersonController.Instance.Restart();
        ObstaclesController.Instance.Restart();
        BuildingsController.Instance.Restart();
        TerrainController.Instance.Restart();
        StatsController.Instance.ResetCurrentGameStats();
        AchievementsController.ResetAchievementsInGameCounter();
        // Captured before any character swap; the wormhole swaps below restore this position.
        savePersonCameraPosition = PersonController.Instance.personCamera.transform.localPosition;
        ChangeCharacterOnScene(StolenCapeAnimation, true);
        string vehicle = string.Empty;
        // RoosterAnimation has no case, so for the Rooster and any other vehicle the StolenCape
        // model from the line above stays and the vehicle string stays empty.
        switch(PersonController.Vehicle)
        {
            case PersonController.PlayerVehicle.TheFatDragon:
                ChangeCharacterOnScene(TheFatDragonAnimation, true);
                vehicle = "TheFatDragon";
                break;
            case PersonController.PlayerVehicle.HoverBoard:
                ChangeCharacterOnScene(HoverBoardAnimation, true);
                vehicle = "HoverBoard";
                break;
            case PersonController.PlayerVehicle.StolenCape:
                ChangeCharacterOnScene(StolenCapeAnimation, true);
                vehicle = "StolenCape";
                break;
            case PersonController.PlayerVehicle.UFOFromPluto:
                ChangeCharacterOnScene(UFOFromPlutoAnimation, true);
                vehicle = "UFOFromPluto";
                break;
        }
        Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("GameMode", Mode == GameMode.Normal ? "Normal" : "Survival");
        dic.Add("IsTutorial", IsTutorial ? "Yes" : "No");
        dic.Add("PersonView", PersonController.PersonView == PersonController.ViewType.FirstPerson ? "FirstPerson" : "ThirdPerson");
        dic.Add("Vehicle", vehicle);}
	
	#endregion
	
	#region Properties
	
	/// <summary>
	/// Follows the current view type: person camera in first person, following camera in third
	/// person, null for any other value.
	/// </summary>
	public static Camera ActiveCamera
	{
		get
		{
			if(PersonController.PersonView == PersonController.ViewType.FirstPerson)
				return PersonController.Instance.personCamera;
			else if(PersonController.PersonView == PersonController.ViewType.ThirdPerson)
				return PersonController.Instance.followingCamera;
			return null;
		}
	}
	
	#endregion

    void Update()
    {
        // Runs before the time scale is applied, so the frame the countdown unpauses already runs
        // at normal speed.
        CountDown();
        Time.timeScale = IsPaused ? 0 : timeScale;

        // Debug.Break pauses the player in the editor.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            Debug.Break();
        }

        // N0 groups digits without decimals, e.g. 12345 shows as "12,345" in a culture that uses
        // commas.
        scoreText.text = string.Format("{0:N0}", StatsController.Instance.Score);
        multiplierText.text = string.Format("{0:N0}x", StatsController.Instance.Multiplier);
		bottlesText.text = string.Format("{0}", StatsController.Instance.BottlesCount);
		// In Normal mode this flag is forced true every frame, whatever else sets it.
		if(Mode == GameMode.Normal)
			PersonController.Instance.AlcoConsumptionZero = true;
    }

    void OnGUI()
    {
    }

    public void ChangeCharacterOnScene(GameObject person, bool fromWormhole)
    {
        // The same prefab serves both as the one recorded and the one instantiated.
        ChangeCharacterOnScene(person, fromWormhole, person);
    }
    /// <summary>
    /// Records stringPerson when fromWormhole is true and instantiates character if given, else
    /// stringPerson. Without a wormhole, the current camera position is saved first, and in fly
    /// mode the camera is placed behind the person: a person at local (0, 5, 10) gives camera (0,
    /// 3.2, 6.2). With a wormhole, the camera returns to the saved position.
    /// </summary>
    public void ChangeCharacterOnScene(GameObject stringPerson, bool fromWormhole, GameObject character = null)
    {
        if (fromWormhole)
        {
            saveCharacterString = stringPerson;
        }
        else
        {
            savePersonCameraPosition = PersonController.Instance.personCamera.transform.localPosition;
        }
        Destroy(currentCharacter);
        currentCharacter = null;
        if (character == null)
        {
            currentCharacter = Instantiate(stringPerson, stringPerson.transform.position, stringPerson.transform.rotation) as GameObject;
        }
        else
        {
            currentCharacter = Instantiate(character, character.transform.position, character.transform.rotation) as GameObject;
        }

        if (currentCharacter == null)
        {
            Debug.LogError("Error: can't instatiate character prefab");
        }

        // The model is parented under the "Holder" child of the character, and the resets at the
        // end snap it to that holder's origin with unit scale and no rotation.
        currentCharacter.transform.parent = PersonController.Instance.Character.FindChild("Holder").transform;

        if(!fromWormhole)
        {
            if (PersonController.Instance.IsFlyMode)
            {
                PersonController.Instance.personCamera.transform.localPosition = new Vector3(0, PersonController.Instance.Person.localPosition.y - 1.8f, PersonController.Instance.Person.localPosition.z - 3.8f);
            }
        }
        else
        {
            PersonController.Instance.personCamera.transform.localPosition = savePersonCameraPosition;
        }

        currentCharacter.transform.localPosition = Vector3.zero;
        currentCharacter.transform.localScale = Vector3.one;
        currentCharacter.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Unpauses first so time runs again. Level 0 reloads scene 0, level 1 restarts in place, and
    /// any other value only unpauses.
    /// </summary>
    public void Reset(int level)
    {
        Unpause();

        if (level == 0)
        {
            Application.LoadLevel(level);
        }
        else if (level == 1)
        {
            Restart();
        }
    }

    public static void DeathScreen(float time)
    {
        // Runs on the singleton because coroutines need a MonoBehaviour instance.
        Instance.StartCoroutine(Instance.DeathScreenAfterTime(time));
    }
    IEnumerator DeathScreenAfterTime(float time)
    {
        // WaitForSeconds counts scaled time, so the delay stretches or shrinks with timeScale and
        // would never end while paused.
        yield return new WaitForSeconds(time);
        // Pause sets the Pause UI; the next line replaces it with the death screen while the game
        // stays paused.
        Pause();
        UIController.Instance.SetUiType(UIController.UIType.DeathScreen);
    }

    static bool IsGameCenterAvailable
    {
        get
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return false;
            }
            return false;
        }
    }

    public void GameOver()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Report to Game Center
            ReportScore(StatsController.Instance.Score, "com.wavelength.orc.leaderboard");
        }

        // Power-ups are detached and stats reported before the death screen is scheduled three
        // seconds later.
        PowerUp.UnattachPowerUps(PersonController.Instance.gameObject);
        StatsController.Instance.ReportGameOver();

        DeathScreen(3);

        ///Chartboost Insterestitial show
        if(!StatsController.Instance.IsGameUpgradedToProVersion)
        {
            if(levelMaintain == 1)
            {
                ChartboostAndroid.showInterstitial(null);
            }
            
			if(levelMaintain == 2)
            {
                AppLovin.ShowInterstitial();
                levelMaintain = 0;
            }
            levelMaintain++;
        }
        
    }

    public static bool IsPaused { get; private set; }

    /// <summary>
    /// Does nothing if already paused, so the pause UI and ad aren't triggered twice. Update turns
    /// IsPaused into timeScale 0.
    /// </summary>
    public static void Pause()
    {
        if (IsPaused)
            return;

        IsPaused = true;

        UIController.Instance.SetUiType(UIController.UIType.Pause);
        
        if(!StatsController.Instance.IsGameUpgradedToProVersion)
            ChartboostAndroid.showInterstitial(null);
    }

    static void Unpause()
    {
        if (!IsPaused)
            return;
        IsPaused = false;
    }

    public void CountDown()
    {
        // Example: 0.5 s after Resume, 4 - 0.5 = 3.5 floors to 3 and loads "resume_timer_13"; at
        // 1.5 s it loads 12 and at 2.5 s it loads 11. At exactly 3.0 s it still shows 11, and past
        // 3 s the game unpauses and the texture is hidden.
        if (isResuming)
        {
            deltaTime = DateTime.Now - startTime;
            if (deltaTime.TotalSeconds > 3)
            {
                Unpause();
                countdownTexture.guiTexture.enabled = false;
                isResuming = false;
            }
            else
            {
                countdownTexture.texture = Resources.Load(string.Format("resume_timer_1{0}", Mathf.FloorToInt(4 - (float)deltaTime.TotalSeconds))) as Texture2D;
            }
        }
    }

    public static void Resume()
    {
        // IsPaused stays true until CountDown finishes, so the game stays frozen behind the
        // in-game UI during the countdown.
        Instance.startTime = DateTime.Now;
        Instance.countdownTexture.guiTexture.enabled = true;
        Instance.isResuming = true;

        UIController.Instance.SetUiType(UIController.UIType.InGame);
        
    }

	public static bool IsSurvival
	{
		get
		{
			return Instance.Mode == GameController.GameMode.Survival;
		}
	}

    private static void ReportScore(long score, string leaderboardID)
    {
        Debug.Log("Reporting score " + score + " on leaderboard " + leaderboardID);
        // The callback only logs whether the Social API accepted the score.
        Social.ReportScore(score, leaderboardID, success =>
        {
            Debug.Log(success ? "Reported score successfully" : "Failed to report score");
        });
    }
	
}
