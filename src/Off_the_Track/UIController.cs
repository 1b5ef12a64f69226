/*
 * Drives the in-run interface through a singleton set in Awake. SetUiType switches between three
 * menu hierarchies, while OnGUI draws the in-game HUD or the death screen according to
 * CurrentType. The pause screen is drawn by its MenuScreen through a callback registered in Awake.
 * Each frame the alcohol bar follows either the remaining time of the character's power-up or, in
 * survival mode, the character's Alcohol level. The share buttons log in to a social network, then
 * post the current score.
 */
using UnityEngine;
using System;

public class UIController : MonoBehaviour {

	public static UIController Instance;
	
	static bool isInitialized = false;

	[System.Serializable]
	public class ProgressBar {
		public Vector3 position;
		public float width;

		public GUITexture background;
		public GUITexture foreground;
		
		private float progress;
		
		public float Progress {
			get { return this.progress; }
			set {
				this.progress = value;
				background.transform.localScale = new Vector3(width, background.transform.localScale.y, background.transform.localScale.z);
				foreground.transform.localPosition = new Vector3(position.x, position.y, position.z + 1f);
				// The offset width*progress/2 - width/2 keeps the left edge fixed: width 0.4 and
				// progress 0.5 give offset -0.1 and scale 0.2, so the bar spans -0.2 to 0 around
				// position.x. Values are not clamped, so 1.2 draws wider than the background.
				foreground.transform.localPosition = new Vector3(position.x + (width * progress / 2f - width / 2), position.y, position.z + 1f);
				foreground.transform.localScale = new Vector3(width * progress, foreground.transform.localScale.y, foreground.transform.localScale.z);
			}
		}
		
		public void Show() {
			background.enabled = true;
			foreground.enabled = true;
		}
		
		public void Hide() {
			background.enabled = false;
			foreground.enabled = false;
		}
	}
	
	public ProgressBar alcoholBar;

	public Texture2D cameraButton;
	public Rect cameraButtonRect;

	public Texture2D pauseButton;
	public Rect pauseButtonRect;

	public Texture2D goldenStaffIcon;
	public Texture2D wormholeIcon;
	public Texture2D wineBoosterIcon;
	public Texture2D tigerClawIcon;
	public Texture2D bottleIcon;

	public Rect powerUpIconRect;
	public Rect bottleIconRect;

	public enum UIType {
		InGame,
		Pause,
		DeathScreen,
		
		None = 10 // не использовать
	}
	
	/// <summary>
	/// Starts as InGame, the enum's default value, so the first SetUiType hides the in-game menu.
	/// </summary>
	public UIType CurrentType {
		get; private set;
	}

	public Transform inGameMenu;
	public Transform pausedMenu;
	public Transform deathScreenMenu;
	
	/// <summary>
	/// None and any other value map to no menu.
	/// </summary>
	Transform GetMenu(UIType type) {
		switch (type) {
		case UIType.InGame:
			return inGameMenu;
		case UIType.Pause:
			return pausedMenu;
		case UIType.DeathScreen:
			return deathScreenMenu;
		default:
			return null;
		}
	}
	
	void SetMenuVisibility(UIType type, bool v) {
		var obj = GetMenu(type).gameObject;
		if (obj != null) {
			// Activates or deactivates the whole hierarchy under the menu.
			obj.SetActiveRecursively(v);
		}
	}
	
	void HideMenu(UIType type) {
		SetMenuVisibility(type, false);
	}
	
	void ShowMenu(UIType type) {
		SetMenuVisibility(type, true);
	}
	
	/// <summary>
	/// The old menu is hidden before the new one is shown, so passing the current type leaves that
	/// menu visible.
	/// </summary>
	public void SetUiType(UIType type) {
		HideMenu(CurrentType);
		ShowMenu(type);
		CurrentType = type;
	}

	public GUISkin inGameSkin;
	public GUISkin menuSkin;
	
	public Rect pauseMenuRightTextRect, pauseMenuLeftTextRect;
	public float pauseMenuTextPadding;
	
	public Rect deathScreenTextRect;
	public Font deathScreenTextFont;
	public Font Rightfont;
	
	public Rect deathScreenScoreRect;
	public Font deathScreenScoreFont;
	
	public Rect deathScreenRightTextRect, deathScreenLeftTextRect;
	public float deathScreenTextPadding;
	
	public float buttonsPaddingY;
	public Vector2 buttonsSize, pauseButtonsPos;
	
	public Rect deathScreenTwitterRect, deathScreenFacebookRect;
	public Texture2D deathScreenTwitterButton, deathScreenFacebookButton;
	
	void Awake() {
		Instance = this;
		// The pause screen is drawn only through this callback, which is why OnGUI draws nothing
		// for Pause.
		pausedMenu.GetComponent<MenuScreen>().OnNonScrollViewGUI += DrawPauseMenu;
		
		// All menus start hidden until SetUiType picks one.
		HideMenu(UIType.InGame);
		HideMenu(UIType.Pause);
		HideMenu(UIType.DeathScreen);
	}
	
	void Start () {
		// Zero progress gives the foreground zero width.
		alcoholBar.Progress = 0f;
	}
	
	void OnEnable() {}
	void OnDisable() {}

	void Update () {
		UpdateAlcoholBar();
	}

	void UpdateAlcoholBar() {
		// Outside survival the bar shows remaining power-up time as 1 - Progress, so 0.25 after
		// three quarters of the duration, and it hides when no power-up is attached; only the
		// first PowerUp component counts.
		if(!GameController.IsSurvival) {
			var pw = PersonController.Instance.GetComponent<PowerUp>();
			if(pw != null) {
				alcoholBar.Show ();
				alcoholBar.Progress = 1f - pw.Progress;
			}
			else alcoholBar.Hide();
		}
		else {
			// Alcohol is read on a 0 to 100 scale, so 45 fills 0.45 of the bar; visibility is not
			// changed on this path.
			alcoholBar.Progress = PersonController.Instance.Alcohol / 100f;
		}
	}

	void OnGUI () {
		if (CurrentType == UIType.InGame) {
			DrawInGameMenu();
		}
		else if (CurrentType == UIType.Pause) {
		}
		else if (CurrentType == UIType.DeathScreen) {
			DrawDeathScreenMenu();
		}
	}
	
	void DrawDeathScreenMenu() {
		GUI.skin = menuSkin;
		
		// The buttons start 15 units below pauseButtonsPos and step down by buttonsPaddingY;
		// Reset(1) is tied to Play again and Reset(0) to Main Menu.
		float diffY = 15f;
		
		GUI.backgroundColor = Color.white;
		if (AudioController.ButtonSound(Tools.ScaledRect(pauseButtonsPos.x, pauseButtonsPos.y + diffY, buttonsSize.x, buttonsSize.y), "Play again")) {
			GameController.Instance.Reset(1);
		}
		
		diffY += buttonsPaddingY;
		
		GUI.backgroundColor = Color.white;
		if (AudioController.ButtonSound(Tools.ScaledRect(pauseButtonsPos.x, pauseButtonsPos.y + diffY, buttonsSize.x, buttonsSize.y), "Main Menu")) {
			GameController.Instance.Reset(0);
		}
		
		GUIStyle textStyle = new GUIStyle();
		textStyle.font = deathScreenTextFont;
		textStyle.alignment = TextAnchor.MiddleCenter;
		textStyle.fontSize = 26;
		// Colours are written as byte values divided by 255.
		textStyle.normal.textColor = new Color(255/255f, 235/255f, 26/255f);
		GUI.Label(Tools.ScaleRect(deathScreenTextRect), "You can do much better!", textStyle);
		
		GUIStyle scoreStyle = new GUIStyle();
		scoreStyle.font = deathScreenScoreFont;
		scoreStyle.alignment = TextAnchor.MiddleCenter;
		scoreStyle.normal.textColor = new Color(255/255f, 235/255f, 26/255f);
		GUI.Label(Tools.ScaleRect(deathScreenScoreRect), String.Format("{0:N0}", StatsController.Instance.Score), scoreStyle);
		
		GUIStyle leftTextStyle = new GUIStyle();
		leftTextStyle.font = menuSkin.font;
		leftTextStyle.alignment = TextAnchor.MiddleRight;
		leftTextStyle.normal.textColor = new Color(255/255f, 235/255f, 26/255f);

		GUIStyle rightTextStyle = new GUIStyle();
		rightTextStyle.font = Rightfont;
		rightTextStyle.fontSize = 30;
		rightTextStyle.alignment = TextAnchor.MiddleLeft;
		rightTextStyle.normal.textColor = new Color(7/255f, 98/255f, 35/255f);
		
		// Stat rows restart at offset 0 and step by deathScreenTextPadding, with the label on the
		// left and the value on the right.
		diffY = 0;
		GUI.Label(Tools.ScaledRect(deathScreenLeftTextRect.x, deathScreenLeftTextRect.y + diffY, deathScreenLeftTextRect.width, deathScreenLeftTextRect.height), String.Format("{0}", "Distance:"), leftTextStyle);
		GUI.Label(Tools.ScaledRect(deathScreenRightTextRect.x, deathScreenRightTextRect.y + diffY, deathScreenRightTextRect.width, deathScreenRightTextRect.height), String.Format("{0} m", StatsController.Instance.Distance), rightTextStyle);
		
		diffY += deathScreenTextPadding;
		GUI.Label(Tools.ScaledRect(deathScreenLeftTextRect.x, deathScreenLeftTextRect.y + diffY, deathScreenLeftTextRect.width, deathScreenLeftTextRect.height), String.Format("{0}", "Coins:"), leftTextStyle);
		GUI.Label(Tools.ScaledRect(deathScreenRightTextRect.x, deathScreenRightTextRect.y + diffY, deathScreenRightTextRect.width, deathScreenRightTextRect.height), String.Format("{0}", StatsController.Instance.BottlesCount), rightTextStyle);
		
		diffY += deathScreenTextPadding;
		GUI.Label(Tools.ScaledRect(deathScreenLeftTextRect.x, deathScreenLeftTextRect.y + diffY, deathScreenLeftTextRect.width, deathScreenLeftTextRect.height), String.Format("{0}", "Multiplier:"), leftTextStyle);
		GUI.Label(Tools.ScaledRect(deathScreenRightTextRect.x, deathScreenRightTextRect.y + diffY, deathScreenRightTextRect.width, deathScreenRightTextRect.height), String.Format("{0} x", StatsController.Instance.Multiplier), rightTextStyle);

		// The social buttons use the in-game skin, so it is set after the text is drawn.
		GUI.skin = inGameSkin;
		
		DrawSocialButtons();
	}
	
	void DrawSocialButtons() {
		if (AudioController.ButtonSound(Tools.ScaleRect(deathScreenTwitterRect), deathScreenTwitterButton)) {
			TwitterShareOnClicked();
		}
		
		if (AudioController.ButtonSound(Tools.ScaleRect(deathScreenFacebookRect), deathScreenFacebookButton)) {
			FacebookShareOnClicked();
		}
	}
	
	/// <summary>
	/// With handleTap false the buttons are still drawn but clicks are ignored and pressed text is
	/// white; with true the actions run and pressed text is dark red.
	/// </summary>
	void DrawPauseMenu (bool handleTap) {
		GUI.skin = menuSkin;
		
		GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
		buttonStyle.active.textColor = (!handleTap ? Color.white : new Color(0.2f, 0, 0));
		
		float diffY = 0;
		if (AudioController.ButtonSound(Tools.ScaledRect(pauseButtonsPos.x, pauseButtonsPos.y + diffY, buttonsSize.x, buttonsSize.y), "Resume", buttonStyle)) {
			if (handleTap) GameController.Resume();
		}
		
		diffY += buttonsPaddingY;
		if (AudioController.ButtonSound(Tools.ScaledRect(pauseButtonsPos.x, pauseButtonsPos.y + diffY, buttonsSize.x, buttonsSize.y), "New Game", buttonStyle)) {
			// New Game and Main Menu first ask for confirmation; only the Yes delegate resets.
			if (handleTap) pausedMenu.GetComponent<MenuScreen>().ShowDialog("Wise Decision?", "Are you sure you want to start a new game?\nYour progress would be lost.", MenuScreen.DialogInfo.DialogButtonsType.YesNo, delegate { GameController.Instance.Reset(1);}, null, null);
		} 
		
		diffY += buttonsPaddingY;
		if (AudioController.ButtonSound(Tools.ScaledRect(pauseButtonsPos.x, pauseButtonsPos.y + diffY, buttonsSize.x, buttonsSize.y), "Main Menu", buttonStyle)) {
			if (handleTap) pausedMenu.GetComponent<MenuScreen>().ShowDialog("Wise Decision?", "Are you sure you want to return to menu?\nYour progress would be lost.", MenuScreen.DialogInfo.DialogButtonsType.YesNo, delegate { GameController.Instance.Reset(0);}, null, null);
		} 
		
		GUIStyle leftTextStyle = new GUIStyle {
			font = menuSkin.font,
			alignment = TextAnchor.MiddleRight,
			normal = { textColor = new Color(255/255f, 235/255f, 26/255f) },
		};
		
		GUIStyle rightTextStyle = new GUIStyle {
			font = Resources.Load("Mido-score") as Font,
			alignment = TextAnchor.MiddleLeft,
			normal = { textColor = new Color(7/255f, 98/255f, 35/255f) },
		};

		diffY = 0;
		GUI.Label(Tools.ScaledRect(pauseMenuLeftTextRect.x, pauseMenuLeftTextRect.y + diffY, pauseMenuLeftTextRect.width, pauseMenuLeftTextRect.height), String.Format("{0}", "Score:"), leftTextStyle);
		GUI.Label(Tools.ScaledRect(pauseMenuRightTextRect.x, pauseMenuRightTextRect.y + diffY, pauseMenuRightTextRect.width, pauseMenuRightTextRect.height), String.Format("{0:N0}", StatsController.Instance.Score), rightTextStyle);

		diffY += pauseMenuTextPadding;
		GUI.Label(Tools.ScaledRect(pauseMenuLeftTextRect.x, pauseMenuLeftTextRect.y + diffY, pauseMenuLeftTextRect.width, pauseMenuLeftTextRect.height), String.Format("{0}", "Distance:"), leftTextStyle);
		GUI.Label(Tools.ScaledRect(pauseMenuRightTextRect.x, pauseMenuRightTextRect.y + diffY, pauseMenuRightTextRect.width, pauseMenuRightTextRect.height), String.Format("{0} m", StatsController.Instance.Distance), rightTextStyle);
		
		diffY += pauseMenuTextPadding;
		GUI.Label(Tools.ScaledRect(pauseMenuLeftTextRect.x, pauseMenuLeftTextRect.y + diffY, pauseMenuLeftTextRect.width, pauseMenuLeftTextRect.height), String.Format("{0}", "coins:"), leftTextStyle);
		GUI.Label(Tools.ScaledRect(pauseMenuRightTextRect.x, pauseMenuRightTextRect.y + diffY, pauseMenuRightTextRect.width, pauseMenuRightTextRect.height), String.Format("{0}", StatsController.Instance.BottlesCount), rightTextStyle);
		
		diffY += pauseMenuTextPadding;
		GUI.Label(Tools.ScaledRect(pauseMenuLeftTextRect.x, pauseMenuLeftTextRect.y + diffY, pauseMenuLeftTextRect.width, pauseMenuLeftTextRect.height), String.Format("{0}", "Multiplier:"), leftTextStyle);
		GUI.Label(Tools.ScaledRect(pauseMenuRightTextRect.x, pauseMenuRightTextRect.y + diffY, pauseMenuRightTextRect.width, pauseMenuRightTextRect.height), String.Format("{0} x", StatsController.Instance.Multiplier), rightTextStyle);
	}
	

	void DrawInGameMenu () {
		GUI.skin = inGameSkin;

		// The pause button rect is scaled with only the y flag set in Tools.BoolVector2.
		if(AudioController.ButtonSound(Tools.ScaleRect(pauseButtonRect, new Tools.BoolVector2() { y = true }), pauseButton)) {
			GameController.Pause();
		}

		if(!GameController.IsSurvival) {
			// The power-up icon is drawn as a button whose click result is ignored, and only the
			// first PowerUp component decides which icon; survival shows the bottle icon instead.
			var comp = PersonController.Instance.GetComponent<PowerUp>();
			if(comp != null) {
				switch (comp.powerUpType) {
				case PowerUp.PowerUpType.GoldenStaff:
					AudioController.ButtonSound(Tools.ScaledRect(powerUpIconRect.x, powerUpIconRect.y, powerUpIconRect.width, powerUpIconRect.height), goldenStaffIcon);
					break;
				case PowerUp.PowerUpType.WormHole:
					AudioController.ButtonSound(Tools.ScaledRect(powerUpIconRect.x, powerUpIconRect.y, powerUpIconRect.width, powerUpIconRect.height), wormholeIcon);
					break;
				case PowerUp.PowerUpType.WineBooster:
					AudioController.ButtonSound(Tools.ScaledRect(powerUpIconRect.x, powerUpIconRect.y, powerUpIconRect.width, powerUpIconRect.height), wineBoosterIcon);
					break;
				case PowerUp.PowerUpType.TigerClaw:
					AudioController.ButtonSound(Tools.ScaledRect(powerUpIconRect.x, powerUpIconRect.y, powerUpIconRect.width, powerUpIconRect.height), tigerClawIcon);
					break;
				default:
					break;
				}
			}
		}
		else {
			AudioController.ButtonSound(Tools.ScaledRect(bottleIconRect.x, bottleIconRect.y, bottleIconRect.width, bottleIconRect.height), bottleIcon);
		}
	}
	
	/// <summary>
	/// Sharing runs in steps: log in with a callback, the callback posts the score text, and the
	/// post callback only logs.
	/// </summary>
	void FacebookShareOnClicked() {
		SocialNetwork.Facebook.Login(OnFacebookLogin);
	}
	void TwitterShareOnClicked() {
		SocialNetwork.Twitter.Login(OnTwitterLogin);
	}
	
	// Facebook
	static void OnFacebookLogin() {
		FacebookShowPostMessageDialog();
	}
	
	public static void FacebookShowPostMessageDialog() {
		// Static so it can serve as a login callback; it reaches instance members through
		// Instance, which Awake must have set.
		SocialNetwork.Facebook.Post(String.Format("I scored {0:N0} points in Gangnam Run!", StatsController.Instance.Score), Instance.OnFacebookMessageSent);
	}
	
	void OnFacebookMessageSent(string url) {
		Debug.Log("Score shared on Facebook: " + url);
	}
	
	static void OnTwitterLogin() {
		TwitterComposeTweet();
	}
	
	public static void TwitterComposeTweet() {
		// The URL passed to the post callback is dropped.
		SocialNetwork.Twitter.Post(String.Format("I scored {0:N0} points in Gangnam Run!", StatsController.Instance.Score), url => Instance.OnTwitterMessageSent());
	}
	
	public void OnTwitterMessageSent() {
		Debug.Log("Score shared on Twitter");
	}

}
