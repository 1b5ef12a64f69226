/*
 * Singleton that switches among six MenuScreen objects, deactivating the current one and
 * activating the requested one. It copies cloud positions across so the sky stays continuous.
 * Awake hides every menu, Start shows the main menu, and other screens switch menus through
 * Instance.SetUiType.
 */
using UnityEngine;

public class SelectModeSceneController : MonoBehaviour {
	public MenuScreen mainMenu;
	public MenuScreen optionsMenu;
	public MenuScreen statsMenu;
	public MenuScreen storeMenu;

    public MenuScreen bottlesMenu;
    public MenuScreen locationMenu;

	public static SelectModeSceneController Instance;
	
	/// <summary>
	/// None has no menu, so GetMenu returns null for it.
	/// </summary>
	public enum UIType { MainMenu, OptionsMenu, StatsMenu, StoreMenu, BottlesMenu, LocationMenu, None = 10};
    /// <summary>
    /// Before any switch this holds the enum default, MainMenu, which matches the menu Start shows.
    /// </summary>
    public UIType CurrentType {
        get;
        private set;
    }
	
	private MenuScreen GetMenu(UIType type){
		switch(type){
            case UIType.MainMenu: return mainMenu;
            case UIType.OptionsMenu: return optionsMenu;
            case UIType.StatsMenu: return statsMenu;
            case UIType.StoreMenu: return storeMenu;

            case UIType.BottlesMenu: return bottlesMenu;
            case UIType.LocationMenu: return locationMenu;

        }
        return null;
    }
	
	void SetMenuVisibility(UIType type, bool v){
		GameObject menuObject = GetMenu(type).gameObject;
		if(menuObject != null){
			menuObject.SetActiveRecursively(v);
		}
	}
	
	void HideMenu(UIType type){
		SetMenuVisibility(type, false);
	}
	
	void ShowMenu(UIType type){
		SetMenuVisibility(type, true);
		GetMenu(type).ResetCloudsDeltaTime();
	}
	
	/// <summary>
	/// Cloud positions are copied only when both menus exist; the new menu's cloud count must not
	/// exceed the current menu's, because the current list is indexed up to the new menu's count.
	/// </summary>
	public void SetUiType(UIType type){
        var currentMenu = GetMenu(CurrentType);
        var newMenu = GetMenu(type);
        if (currentMenu != null && newMenu != null) {
            for (int i = 0; i != newMenu.clouds.Count; i++) {
                // startingPos is set too, so each cloud wraps back onto the row it had on the
                // previous screen.
                newMenu.clouds[i].startingPos = currentMenu.clouds[i].pos;
                newMenu.clouds[i].pos = currentMenu.clouds[i].pos;
            }
        }

        
		// CurrentType still names the old menu here and is updated only after the new menu is
		// shown and its cloud timer reset.
		HideMenu(CurrentType);
		ShowMenu(type);
		CurrentType = type;
	}
	
	void Awake(){
		// Set in Awake so that other scripts can use Instance from their own Start.
		Instance = this;
        
		HideMenu(UIType.MainMenu);
		HideMenu(UIType.OptionsMenu);
		HideMenu(UIType.StatsMenu);
		HideMenu(UIType.StoreMenu);

        HideMenu(UIType.BottlesMenu);
        HideMenu(UIType.LocationMenu);
	}
	
	void Start () {
		ShowMenu(UIType.MainMenu);
	}
	
	void Update () {
	
	}
}
