/*
 * Stats screen redrawn on each OnGUI: two headed tables, Single Run and All Time, filled from
 * StatsController.Instance and laid out by MenuScreen.DisplayListPair, plus a Back button that
 * returns to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatsMenuController : MonoBehaviour {
	public GUISkin menuSkin;
	public GUISkin inGameSkin;
	
	public Rect singleHeaderRect;
	public Rect singleTextRect;
	public Vector2 singleTextPadding;
	
	public Rect totalHeaderRect;
	public Rect totalTextRect;
	public Vector2 totalTextPadding;
	
	public Rect buttonBackRect;

	void Start () {
		
	}
	
	void Update () {
	
	}
	
	void OnGUI(){
		GUI.skin = menuSkin;
		
		var headerStyle = new GUIStyle();
		headerStyle.font = menuSkin.font;
		headerStyle.alignment = TextAnchor.MiddleCenter;
		headerStyle.normal.textColor = new Color(1f, 1f, 1f);

		GUI.Label(Tools.ScaleRect(singleHeaderRect), "Single Run", headerStyle);

        // N0 adds digit grouping and drops decimals using the current culture, so 12345 is shown
        // as "12,345" in English cultures; the longest run gets a " m" suffix.
        Dictionary<string, string> singleRunStats = new Dictionary<string, string> {
            { "Highest Score:", string.Format("{0:N0}", StatsController.Instance.HighestScore)},
            { "Longest Run:", string.Format("{0} m", StatsController.Instance.LongestFly) },
            { "Max Coins:", string.Format("{0}", StatsController.Instance.MaxBottles)}
        };

        // Values use the in-game skin's font and keys use the menu font, matching
        // DisplayListPair's right-then-left font order.
        MenuScreen.DisplayListPair(singleRunStats, menuSkin, inGameSkin.font, menuSkin.font, singleTextRect, singleTextPadding);
		
		GUI.Label(Tools.ScaleRect(totalHeaderRect), "All Time", headerStyle);

        Dictionary<string, string> totalRunStats = new Dictionary<string, string> {
            { "Total Games:", string.Format("{0}", StatsController.Instance.TotalGames)},
            { "Total Distance:", string.Format("{0:N0}", StatsController.Instance.TotalDistance) },
            { "Total Coins:", string.Format("{0:N0}", StatsController.Instance.TotalBottles)}
        };

        MenuScreen.DisplayListPair(totalRunStats, menuSkin, inGameSkin.font, menuSkin.font, totalTextRect, totalTextPadding);
		
		// Switching to MainMenu hides this screen's MenuScreen through SelectModeSceneController.
		if(AudioController.ButtonSound(Tools.ScaleRect(buttonBackRect), "Back")){
			SelectModeSceneController.Instance.SetUiType(SelectModeSceneController.UIType.MainMenu);
		}		
	}
}
