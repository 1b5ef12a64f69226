/*
 * Runs the in-game store screen. It builds a fixed list of nine store rows whose prices, levels,
 * bought flags and chosen vehicle are read from PlayerPrefs, draws them in MenuScreen's scroll
 * view as three series, and handles purchases against the coin balance kept by StatsController.
 * Start must run first: it creates the static row list, copies the inspector's skins, fonts,
 * textures and layouts onto every row, and wires each row's buy and select events back to this
 * controller. A buy click goes to the power-up, vehicle or location handler for the row's type; on
 * a successful payment the handler writes the new state straight to PlayerPrefs under keys built
 * from the row Id. OnGUI draws the fixed header with the coin total, an in-app purchase banner and
 * navigation buttons.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Needs a MenuScreen component on the same object, which Start, DisplayContent and the purchase
/// dialogs fetch with GetComponent.
/// </summary>
public class StoreMenuController : MonoBehaviour
{    
    /// <summary>
    /// Row identifiers, which also form the first part of each row's PlayerPrefs keys, so renaming
    /// one stops values saved under the old key from being read.
    /// </summary>
    public const string GoldenStaffButtonId = "GoldenStaff";
    public const string WormHoleButtonId = "WormHole";
    public const string WineBoosterButtonId = "WineBooster";
    public const string TigerClawButtonId = "TigerClaw";
    public const string TheFatDragonButtonId = "TheFatDragon";
    public const string HoverBoardButtonId = "HoverBoard";
    public const string StolenCapeButtonId = "StolenCape";
    public const string UFOFromPlutoButtonId = "UFOFromPluto";
	public const string SurvivalModeButtonId = "SurvivalMode";   
    
    /// <summary>
    /// Key parts appended to a row Id. For GoldenStaff they give GoldenStaffLevel,
    /// GoldenStaffBottlesCount and GoldenStaffIsBought, the same literal keys InitButtons reads, so
    /// both sides must stay in step.
    /// </summary>
    public const string LevelPlayerPrefsPrefix = "Level";       
    public const string BottlesCountPlayerPrefsPrefix = "BottlesCount";       
    public const string IsBoughtPlayerPrefsPostfix = "IsBought";
    /// <summary>
    /// Holds the chosen vehicle as its enum value cast to int. InitButtons compares each vehicle
    /// row against it, reading 0 when the key is absent, to decide which row starts as selected.
    /// </summary>
    public const string PlayerVehicleKey = "PlayerVehicle";

    private static string UpgradeEverythingInAppPurchaseId = "com.examplegames.angryzombie.upgradeeverything";
    /// <summary>
    /// Coins credited once per successful in-app purchase callback in BuyBottles.
    /// </summary>
    private const  int UpgradeEverythingBottlesQuantity = 300000;
    /// <summary>
    /// Upgrade price indexed by the current level. A row at level 0 costs 1000, and after each
    /// upgrade the next price is read at the new level, so level 4 costs 15000. The array has
    /// exactly MaxPowerUpLevel entries and is never read at index 5, because reaching level 5 marks
    /// the row bought instead.
    /// </summary>
    private static readonly int[] PowerUpUpgradePrices = new int[] { 1000, 3000, 8000, 10000, 15000 };                
    public const int MaxPowerUpLevel = 5;
    private static string[] InAppPurchaseIds = new string[] { UpgradeEverythingInAppPurchaseId };    
    
    /// <summary>
    /// Decides which purchase handler OnBuyButtonClicked calls for a row.
    /// </summary>
    public enum StoreMenuButtonType
    {
        PowerUp,
        Vehicle,
        Location
    }
	
    /// <summary>
    /// Store row built on MenuListButton. The static Instance is a container row whose Buttons list
    /// holds the nine real rows; the controller reaches every row through it, and its UncheckAll
    /// and UnselectAll act across all of them.
    /// </summary>
    private class StoreButton : MenuListButton
    {
        public static StoreButton Instance;

        public StoreMenuButtonType ButtonType { get; set; }
        public PersonController.PlayerVehicle PlayerVehicle { get; set; }
        public PowerUp.PowerUpType PowerUpType { get; set; }
        /// <summary>
        /// Current price in coins. For power-ups it rises with each level and is saved after every
        /// upgrade; for the other rows it is fixed in InitButtons.
        /// </summary>
        public int BottlesCount { get; set; }
        /// <summary>
        /// Power-up level from 0 to MaxPowerUpLevel. The value -1 marks rows that cannot be
        /// upgraded, which hides the level pips and always shows the description.
        /// </summary>
        public int Level { get; set; }   
        public string AchievementId { get; set; }
        public GUISkin OptionsSkin { get; set; }
		public GUISkin InGameSkin { get; set; }
        public Font DescriptionFont { get; set; }
        public Texture2D IconBackground { get; set; }
        public Texture2D Icon { get; set; }
        public Texture2D BottleIcon { get; set; }
        public Texture2D LevelIconOn { get; set; }
        public Texture2D LevelIconOff { get; set; }
                
        /// <summary>
        /// Both events pass the row itself, so one controller handler serves every row.
        /// </summary>
        public delegate void StoreButtonEventsHandler(StoreButton button);                                 
        public event StoreButtonEventsHandler OnBuyButtonClicked;
        public event StoreButtonEventsHandler OnStoreItemSelected;
        
        /// <summary>
        /// Builds all rows from saved state. It must run before any row is drawn or Instance is
        /// read; calling it again replaces the whole list with fresh rows, and handlers attached to
        /// the old rows do not carry over.
        /// </summary>
        public static void InitButtons()
        {
            // Saved keys are read only here. Later changes are written both to the row objects and
            // to PlayerPrefs, so the two stay matched while the screen is open. A vehicle row
            // starts selected when its enum value equals the saved PlayerVehicleKey, and the
            // TheFatDragon row starts bought at price 0.
            Instance = new StoreButton
            {
                Buttons = new List<MenuListButton>                    
                { 
                    new StoreButton 
                    {
                        // Power-up rows fall back to the first upgrade price and level 0 when
                        // nothing is saved; their IsBought flag is set only once they reach the
                        // top level.
                        Id = GoldenStaffButtonId,
                        Name = "Magnet",
                        ButtonType = StoreMenuButtonType.PowerUp,
                        
                        PowerUpType = PowerUp.PowerUpType.GoldenStaff,
                        PlayerVehicle = PersonController.PlayerVehicle.None,
                        BottlesCount = PlayerPrefs.GetInt("GoldenStaffBottlesCount", PowerUpUpgradePrices[0]),
                        IsBought = Convert.ToBoolean(PlayerPrefs.GetInt("GoldenStaffIsBought")),
                        IsSelected = false,
                        Description = "Increase the Magnet",
                        Level = PlayerPrefs.GetInt("GoldenStaffLevel", 0),                        
                        AchievementId = "in.ellavel.gangnamrun.fullyupgrademagnet",
                        Icon = Resources.Load("icon-golden-staff") as Texture2D,
                        
                    },
                     new StoreButton 
                    {
                        Id = WormHoleButtonId,
                        Name = "Power Up",
                        ButtonType = StoreMenuButtonType.PowerUp,
                        
                        PowerUpType = PowerUp.PowerUpType.WormHole,             
                        PlayerVehicle = PersonController.PlayerVehicle.None,
                        BottlesCount = PlayerPrefs.GetInt("WormHoleBottlesCount",PowerUpUpgradePrices[0]),
                        IsBought = Convert.ToBoolean(PlayerPrefs.GetInt("WormHoleIsBought")),
                        IsSelected = false,
                        Description = "Increase the Power Up",
                        Level = PlayerPrefs.GetInt("WormHoleLevel", 0),                        
                        AchievementId = "in.ellavel.gangnamrun.fullyupgradedoodledoo",
                        Icon = Resources.Load("icon-wormhole") as Texture2D,
                       
                    },    
                    new StoreButton 
                    {
                        Id = WineBoosterButtonId,
                        Name = "Double Coins",
                        ButtonType = StoreMenuButtonType.PowerUp,
                        
                        PowerUpType = PowerUp.PowerUpType.WineBooster,              
                        PlayerVehicle = PersonController.PlayerVehicle.None,
                        BottlesCount = PlayerPrefs.GetInt("WineBoosterBottlesCount", PowerUpUpgradePrices[0]),
                        IsBought = Convert.ToBoolean(PlayerPrefs.GetInt("WineBoosterIsBought")),
                        IsSelected = false,                                            
                        Description = "Increase the Double Coins",
                        Level = PlayerPrefs.GetInt("WineBoosterLevel", 0),                        
                        AchievementId = "in.ellavel.gangnamrun.fullyupgrade2xbigbite",
                        Icon = Resources.Load("icon-megabottle") as Texture2D,
                        
                    },
                    new StoreButton 
                    {
                        Id = TigerClawButtonId,
                        Name = "Shield",
                        ButtonType = StoreMenuButtonType.PowerUp,
                        
                        PowerUpType = PowerUp.PowerUpType.TigerClaw,                    
                        PlayerVehicle = PersonController.PlayerVehicle.None,
                        BottlesCount = PlayerPrefs.GetInt("TigerClawBottlesCount", PowerUpUpgradePrices[0]),
                        IsBought = Convert.ToBoolean(PlayerPrefs.GetInt("TigerClawIsBought")),
                        IsSelected = false,                                            
                        Description = "Increase the Shield",
                        Level = PlayerPrefs.GetInt("TigerClawLevel", 0),                        
                        AchievementId = "in.ellavel.gangnamrun.fullyupgradeshield",
                        Icon = Resources.Load("icon-lion") as Texture2D,                                          
                    },

                    new StoreButton 
                    {
                        Id = TheFatDragonButtonId,
                        Name = "1 LIFE",
                        ButtonType = StoreMenuButtonType.Vehicle,
                        
                        PowerUpType = PowerUp.PowerUpType.None,             
                        PlayerVehicle = PersonController.PlayerVehicle.TheFatDragon,
                        BottlesCount = 0,
                        IsBought = true,
                        IsSelected = PlayerPrefs.GetInt(PlayerVehicleKey, 0) == (int)PersonController.PlayerVehicle.TheFatDragon,                                            
                        Description = "Die once and start again",
                        Level = -1,                        
                        AchievementId = null,
                        Icon = Resources.Load("icon-dragon") as Texture2D,
                        
                    },
                    new StoreButton 
                    {
                        Id = HoverBoardButtonId,
                        Name = "2 LIVES",
                        ButtonType = StoreMenuButtonType.Vehicle,
                        
                        PowerUpType = PowerUp.PowerUpType.None,             
                        PlayerVehicle = PersonController.PlayerVehicle.HoverBoard,
                        BottlesCount = 25000,                                        
                        IsBought = Convert.ToBoolean(PlayerPrefs.GetInt("HoverBoardIsBought")),
                        IsSelected = PlayerPrefs.GetInt(PlayerVehicleKey, 0) == (int)PersonController.PlayerVehicle.HoverBoard,                                            
                        Description = "2 LIVES always when you upgrade\nto this",
                        Level = -1,                        
                        AchievementId = "in.ellavel.gangnamrun.unlockhoverboard",
                        Icon = Resources.Load("icon-hoverboard") as Texture2D,
                                          
                    },                
                    new StoreButton 
                    {
                        Id = StolenCapeButtonId,                        
                        Name = "3 LIVES",
                        ButtonType = StoreMenuButtonType.Vehicle,
                        
                        PowerUpType = PowerUp.PowerUpType.None,                
                        PlayerVehicle = PersonController.PlayerVehicle.StolenCape,            
                        BottlesCount = 30000,                        
                        IsBought = Convert.ToBoolean(PlayerPrefs.GetInt("StolenCapeIsBought")),
                        IsSelected = PlayerPrefs.GetInt(PlayerVehicleKey, 0) == (int)PersonController.PlayerVehicle.StolenCape,                                            
                        Description = "3 LIVES always when you upgrade\nto this",
                        Level = -1,                        
                        AchievementId = "in.ellavel.gangnamrun.unlockstolencape",
                        Icon = Resources.Load("icon-stolencape") as Texture2D,                        
                    },
                    new StoreButton 
                    {
                        Id = UFOFromPlutoButtonId,
                        Name = "5 LIVES",
                        ButtonType = StoreMenuButtonType.Vehicle,
                        
                        PowerUpType = PowerUp.PowerUpType.None,                      
                        PlayerVehicle = PersonController.PlayerVehicle.UFOFromPluto,            
                        BottlesCount = 45000,                        
                        IsBought = Convert.ToBoolean(PlayerPrefs.GetInt("UFOFromPlutoIsBought")),
                        IsSelected = PlayerPrefs.GetInt(PlayerVehicleKey, 0) == (int)PersonController.PlayerVehicle.UFOFromPluto,                                            
                        Description = "5 LIVES always when you upgrade\nto this",
                        Level = -1,                        
                        AchievementId = "in.ellavel.gangnamrun.unlockufofrompluto",
                        Icon = Resources.Load("icon-ufo") as Texture2D,                        
                    },
                    new StoreButton 
                    {
                        Id = SurvivalModeButtonId,
                        Name = "Hard Mode",
					 	ButtonType = StoreMenuButtonType.Location,
                        
                        PowerUpType = PowerUp.PowerUpType.None,                        
                        PlayerVehicle = PersonController.PlayerVehicle.None,
                        BottlesCount = 50000,                        
                        IsBought = Convert.ToBoolean(PlayerPrefs.GetInt("SurvivalModeIsBought")),
                        IsSelected = false,                                            
                        Description = "No Coins!\nThink you can beat this?",
                        Level = -1,                        
                        AchievementId = null,
                        Icon = Resources.Load("icon-survival") as Texture2D,                        
                    }                   
                                                      
                }
            };
        }
		
		/// <summary>
		/// Draws one row at its layout rects, each shifted down by padding, and raises the row's
		/// events on taps. A checked row uses the CheckedInfo layout and any other row uses Info.
		/// </summary>
		public override void DisplayButton(float padding, bool handleTap)
        {
            GUI.skin = MenuSkin;

            // The cast relies on both layouts being StoreButtonInfo, as Start assigns them.
            StoreButtonInfo scaledButtonInfo = (StoreButtonInfo)(IsChecked ? CheckedInfo : Info);

            // The buy button style copies the options skin's button, then overrides the font and
            // top padding; it is rebuilt on every call.
            GUIStyle buyButtonTheme = new GUIStyle(OptionsSkin.button);
            buyButtonTheme.font = ButtonNameFont;
            buyButtonTheme.padding.top = 2;
            
            // The buy area is placed as an empty button before the row background so it is handled
            // first, then drawn again with its Buy caption after the background. Bought rows have
            // no buy area at all.
            if (!IsBought && AudioController.ButtonSound(Tools.ScaledRect(scaledButtonInfo.buyButtonRect.x, scaledButtonInfo.buyButtonRect.y + padding, scaledButtonInfo.buyButtonRect.width, scaledButtonInfo.buyButtonRect.height), string.Empty, buyButtonTheme))
            {
                Debug.Log("Buy button '" + Name + "' clicked");
                if (OnBuyButtonClicked != null)
                {
                    OnBuyButtonClicked(this);
                }                                                            
            }                     

            GUIStyle backButtonTheme = new GUIStyle();
            backButtonTheme.normal.background = ButtonBackground;            
            // A tap anywhere on the row background checks this row alone. For a bought row it also
            // raises OnStoreItemSelected, which makes a vehicle row the active vehicle.
            if (AudioController.ButtonSound(Tools.ScaledRect(scaledButtonInfo.backgroundRect.x, scaledButtonInfo.backgroundRect.y + padding, scaledButtonInfo.backgroundRect.width, scaledButtonInfo.backgroundRect.height, true), string.Empty, backButtonTheme))
            {
                // When handleTap is false, the tap is ignored and the row is only drawn, with no
                // change of state.
                if (handleTap)
                {
                    Instance.UncheckAll();
                    SetChecked(this);
                    if (IsBought && OnStoreItemSelected != null)
                    {
                        OnStoreItemSelected(this);
                    }
                }                                
            }

            // Second pass over the same buy rect, now with the Buy caption, so the button shows
            // above the background drawn before it.
            if (!IsBought)
            {
                AudioController.ButtonSound(Tools.ScaledRect(scaledButtonInfo.buyButtonRect.x, scaledButtonInfo.buyButtonRect.y + padding, scaledButtonInfo.buyButtonRect.width, scaledButtonInfo.buyButtonRect.height), "Buy", buyButtonTheme);
            }            
                                    
            // The icon is drawn as a text-free button with the texture as its background; if the
            // resource failed to load, the slot stays empty.
            if (Icon != null)
            {
                GUIStyle iconTheme = new GUIStyle();
                iconTheme.normal.background = Icon;
                AudioController.ButtonSound(Tools.ScaledRect(scaledButtonInfo.iconRect.x, scaledButtonInfo.iconRect.y + padding, scaledButtonInfo.iconRect.width, scaledButtonInfo.iconRect.height), string.Empty, iconTheme);
            }

            GUIStyle nameTheme = new GUIStyle();
            nameTheme.font = ButtonNameFont;
            nameTheme.alignment = TextAnchor.MiddleLeft;
            nameTheme.normal.textColor = new Color(223f / 255, 209f / 255, 103f / 255);

            GUI.Label(Tools.ScaledRect(scaledButtonInfo.nameRect.x, scaledButtonInfo.nameRect.y + padding, scaledButtonInfo.nameRect.width, scaledButtonInfo.nameRect.height), Name, nameTheme);

            GUIStyle bottlesCounterTheme = new GUIStyle();
            bottlesCounterTheme.font = InGameSkin.font;
            bottlesCounterTheme.alignment = TextAnchor.MiddleRight;
            bottlesCounterTheme.normal.textColor = IsBought ? new Color(7f/255, 98f/255, 35f/255) : new Color(7f/255, 98f/255, 35f/255);

            // An unbought row shows its price with the current culture's group separators, for
            // example 25000 as 25,000 under en-US. A bought row shows Active when selected and
            // Bought otherwise.
            string bottlesCounter;
            if (!IsBought)
            {
                bottlesCounter = string.Format("{0:N0}", BottlesCount);                
            }
            else if (IsSelected)
            {
                bottlesCounter = "Active";
            }
            else
            {
                bottlesCounter = "Bought";
            }

            GUI.Label(Tools.ScaledRect(scaledButtonInfo.bottlesRect.x, scaledButtonInfo.bottlesRect.y + padding, scaledButtonInfo.bottlesRect.width, scaledButtonInfo.bottlesRect.height), bottlesCounter, bottlesCounterTheme);                                   

            // The coin icon next to the price appears only while the row is still for sale.
            if (!IsBought)
            {
                GUIStyle bottleIconTheme = new GUIStyle();
                bottleIconTheme.normal.background = BottleIcon;
                AudioController.ButtonSound(Tools.ScaledRect(scaledButtonInfo.bottleIconRect.x, scaledButtonInfo.bottleIconRect.y + padding, scaledButtonInfo.bottleIconRect.width, scaledButtonInfo.bottleIconRect.height), string.Empty, bottleIconTheme);                                
            }

            // Draws MaxPowerUpLevel pips spaced levelIconPaddingX apart. Pip i is lit when i is
            // below Level, so at Level 2 pips 0 and 1 are lit and pips 2 to 4 are not.
            if (Level > -1)
            {
                for (int i = 0; i != MaxPowerUpLevel; ++i)
                {
                    GUIStyle levelIconTheme = new GUIStyle();
                    levelIconTheme.normal.background = i <= Level - 1 ? LevelIconOn : LevelIconOff;
                    AudioController.ButtonSound(Tools.ScaledRect(scaledButtonInfo.levelIconRect.x + i * scaledButtonInfo.levelIconPaddingX, scaledButtonInfo.levelIconRect.y + padding, scaledButtonInfo.levelIconRect.width, scaledButtonInfo.levelIconRect.height), string.Empty, levelIconTheme);                                
                }
            }

            // Rows that cannot be upgraded always show their description; power-up rows show it
            // only while checked.
            if (Level == -1 || IsChecked)
            {
                GUIStyle descriptionTheme = new GUIStyle();
                descriptionTheme.font = DescriptionFont;
                descriptionTheme.alignment = TextAnchor.MiddleLeft;
                descriptionTheme.normal.textColor = new Color(0f, 0f, 0f);

                // Rows with Level -1 take the description rect from the unchecked layout even
                // while checked, so their text stays in place. Power-up rows use the layout for
                // their current state.
                StoreButtonInfo scaledDescriptionButtonInfo = Level == -1 ? (StoreButtonInfo)Info : scaledButtonInfo;
                GUI.Label(Tools.ScaledRect(scaledDescriptionButtonInfo.descriptionRect.x, scaledDescriptionButtonInfo.descriptionRect.y + padding, scaledDescriptionButtonInfo.descriptionRect.width, scaledDescriptionButtonInfo.descriptionRect.height), Description, descriptionTheme);
            }
        }
    }
    
    /// <summary>
    /// Layout rects for one row, serialized so they can be set in the inspector. DisplayButton adds
    /// the padding offset to each y value and scales the result through Tools.ScaledRect.
    /// </summary>
    [Serializable]
    public class StoreButtonInfo:MenuListButton.ButtonInfo
    {
        public Rect iconRect;                
        public Rect iconPadding;
        public Rect iconBackgroundRect;                
        public Rect bottlesRect;
        public Rect descriptionRect;                                
        public Rect bottleIconRect;
        public Rect levelIconRect;
        /// <summary>
        /// Horizontal step between consecutive level pips.
        /// </summary>
        public float levelIconPaddingX;                    
        public Rect buyButtonRect;
    }

    /// <summary>
    /// Inspector-assigned assets. Start copies the skins, fonts, textures and layouts onto every
    /// row, and OnGUI uses the rest to draw the header.
    /// </summary>
    public GUISkin menuSkin;
    public GUISkin inGameSkin;
    public GUISkin optionsSkin;
    public Font bottlesFont;    
    public Font buttonNameFont;
    public Font descriptionFont;
    public Rect bottlesRect;
    public Rect bottlesIconRect;
    public Rect getBottlesButtonRect;
    public Rect backButtonRect;
    public Rect bannerRect;
    public Rect labelsRect;    
    /// <summary>
    /// Row layouts for the normal and the checked state, shared by every row.
    /// </summary>
    public StoreButtonInfo buttonsInfo;
	public StoreButtonInfo buttonsCheckedInfo;	
    /// <summary>
    /// Spacing and label layout handed to MenuScreen for each series of rows.
    /// </summary>
    public float labelsTopPadding;
    public float labelsBottomPadding;
    public float buttonsPadding;    
    public Texture2D buttonBackground;    
    public Texture2D iconBackground;
    public Texture2D bottleIcon;
    public Texture2D levelIconOn;
    public Texture2D levelIconOff;
    public Texture2D bannerTexture;
    public GUIStyle customGUIStyle;	
    
    /// <summary>
    /// Reads a vehicle's saved bought flag without needing the store rows to exist. Vehicles
    /// outside the three listed cases, such as TheFatDragon, count as bought; for the other three,
    /// a missing key reads as 0 and so counts as not bought.
    /// </summary>
    public static bool IsVehicleBought(PersonController.PlayerVehicle vehicle)
    {
        string buttonId = null;
        switch (vehicle)
        {
            case PersonController.PlayerVehicle.HoverBoard:
                buttonId = HoverBoardButtonId;
                break;
            case PersonController.PlayerVehicle.StolenCape:
                buttonId = StolenCapeButtonId;
                break;
            case PersonController.PlayerVehicle.UFOFromPluto:
                buttonId = UFOFromPlutoButtonId;
                break;           
        }
        if (buttonId == null)
        {
            return true;
        }

        return !(PlayerPrefs.GetInt(buttonId + IsBoughtPlayerPrefsPostfix) == 0);
    }

    /// <summary>
    /// Order matters here: the scroll view callback is registered first, then InitButtons creates
    /// the rows the loop walks over. Each row receives the shared assets and layouts and has its
    /// buy and select events bound to this controller.
    /// </summary>
    void Start()
    {
        GetComponent<MenuScreen>().OnScrollViewGUI += DisplayContent;

        StoreButton.InitButtons();
        // Every entry InitButtons adds is a StoreButton, so the cast in the foreach holds.
        foreach (StoreButton button in StoreButton.Instance.Buttons)
        {
            button.ButtonBackground = buttonBackground;
            button.MenuSkin = menuSkin;
            button.Info = buttonsInfo;
            button.CheckedInfo = buttonsCheckedInfo;
            button.OptionsSkin = optionsSkin;
            button.InGameSkin = inGameSkin;
            button.ButtonNameFont = buttonNameFont;
            button.DescriptionFont = descriptionFont;
            button.IconBackground = iconBackground;                       
            button.BottleIcon = bottleIcon;
            button.LevelIconOn = levelIconOn;
            button.LevelIconOff = levelIconOff;
            button.OnBuyButtonClicked += OnBuyButtonClicked;            
            button.OnStoreItemSelected += OnStoreItemSelected;
        }
    }
    
    void Update()
    {
    }
    
    /// <summary>
    /// Draws the header on each GUI pass: the purchase banner, the coin total, and buttons for the
    /// coins menu and for going back.
    /// </summary>
    void OnGUI()
    {
        // A tap on the banner starts the in-app purchase; coins are added only later, if the
        // billing callback reports payment.
        if (AudioController.ButtonSound(Tools.ScaleRect(bannerRect), string.Empty, customGUIStyle))
        {
            BuyBottles(UpgradeEverythingInAppPurchaseId);
        }
        
        GUI.skin = menuSkin;
        // Header counter style, rebuilt on each pass with a fixed size and white text.
        GUIStyle bottlesCounterSkin = new GUIStyle
        {
            font = bottlesFont,
            fontSize = 30,
            alignment = TextAnchor.MiddleLeft,            
            normal =
            {
                textColor = new Color (1f, 1f, 1f)
            }
        };
        
        // The coin total is read from StatsController on every pass, so a purchase shows up on the
        // next frame.
        GUI.Label( Tools.ScaleRect(bottlesRect, false, false), string.Format("{0:N0}", StatsController.Instance.TotalBottles), bottlesCounterSkin);

        GUIStyle bottleIconSkin = new GUIStyle { normal = { background = bottleIcon } };
        AudioController.ButtonSound(Tools.ScaleRect(bottlesIconRect, false, false), string.Empty, bottleIconSkin);                        

        if (AudioController.ButtonSound(Tools.ScaleRect(getBottlesButtonRect), "Get Coins"))
        {
            SelectModeSceneController.Instance.SetUiType(SelectModeSceneController.UIType.BottlesMenu);
        }

        // Leaving the store clears every checked row before switching back to the main menu.
        if (AudioController.ButtonSound(Tools.ScaleRect(backButtonRect, true, false), "Back"))
        {            
            StoreButton.Instance.UncheckAll();
            SelectModeSceneController.Instance.SetUiType(SelectModeSceneController.UIType.MainMenu);
        }
    }
    
    /// <summary>
    /// Registered in Start as MenuScreen's scroll view callback, it draws the power-up, lives and
    /// level-unlock series one after another. The value each series call returns is added to
    /// buttonYPos, and the next group starts at that running total after scaling.
    /// </summary>
    private void DisplayContent(bool handleTap)
    {   
        float buttonYPos = 0f;        

        // The first group starts at the top, since buttonYPos is still 0.
        GUI.BeginGroup(new Rect(0f, Tools.ScaleScalar(buttonYPos), Screen.width, Screen.height));
        // One padding and label setup shared by all three series.
        MenuScreen.ButtonsSeriesInfo buttonsSeries = new MenuScreen.ButtonsSeriesInfo
                                                                    {
                                                                        buttonsPadding = new Rect(0f, 0f, 0f, buttonsPadding),
                                                                        labelBottomPadding = labelsBottomPadding,
                                                                        labelTopPadding = labelsTopPadding,
                                                                        labelRect = labelsRect
                                                                    };        
        buttonYPos += GetComponent<MenuScreen>()
                            .DisplayButtonsSeries("Powerups",
			                                      StoreButton.Instance.GetButtonsById(new List<string>(){
                                                                                                    GoldenStaffButtonId,
                                                                                                    WormHoleButtonId,
                                                                                                    WineBoosterButtonId,
                                                                                                    TigerClawButtonId                                                                                                    
								                                                                    }),
                                                  buttonsSeries,
                                                  handleTap);
        GUI.EndGroup();

        GUI.BeginGroup(new Rect(0f, Tools.ScaleScalar(buttonYPos), Screen.width, Screen.height));
        buttonYPos += GetComponent<MenuScreen>()
                            .DisplayButtonsSeries("Lives",
                                StoreButton.Instance.GetButtonsById(new List<string>(){    
                                                                                TheFatDragonButtonId,
                                                                                HoverBoardButtonId,
                                                                                StolenCapeButtonId,
                                                                                UFOFromPlutoButtonId
                                                                            }),
                                buttonsSeries,
                                handleTap);
        GUI.EndGroup();    

        GUI.BeginGroup(new Rect(0f, Tools.ScaleScalar(buttonYPos), Screen.width, Screen.height));
        buttonYPos += GetComponent<MenuScreen>()
                            .DisplayButtonsSeries("Unlock Levels",
                                StoreButton.Instance.GetButtonsById(new List<string>(){                                                                                    
                                                                                    SurvivalModeButtonId
                                                                            }),
                                buttonsSeries,
                                handleTap);
        GUI.EndGroup();		
    }
    
    /// <summary>
    /// Routes a buy click to the handler for the row's type.
    /// </summary>
    private void OnBuyButtonClicked(StoreButton button)
    {
        switch (button.ButtonType)
        {
            case StoreMenuButtonType.PowerUp:
                OnUpgradePowerUpButtonClicked(button);
                var fields1 = new Dictionary<string, string>();
                fields1.Add("Power up", button.Name);
                fields1.Add(LevelPlayerPrefsPrefix, button.Level.ToString());
                break;

            case StoreMenuButtonType.Vehicle:
                OnBuyVehicleButtonClicked(button);
                var fields2 = new Dictionary<string, string>();
                fields2.Add("Vehicle", button.Name);
                break;
				
			case StoreMenuButtonType.Location:
                OnBuyLocationButtonClicked(button);
                var fields3 = new Dictionary<string, string>();
                fields3.Add("Location", button.Name);
                break;
        }
    }
    
    /// <summary>
    /// Upgrades a power-up by one level. A click at MaxPowerUpLevel does nothing, and by then the
    /// buy area is already hidden because the row is marked bought.
    /// </summary>
    private void OnUpgradePowerUpButtonClicked(StoreButton button)
    {
        if (button.Level < MaxPowerUpLevel)
        {
			Debug.Log("Distract gems:" + button.BottlesCount);

            // TakeBottleLikeGameCoins decides whether the price can be paid. Only when it returns
            // true does the level rise, get saved under Id plus Level, and update the power-up's
            // duration for the new level.
            if (StatsController.TakeBottleLikeGameCoins(button.BottlesCount))
            {
                button.Level++;
                PlayerPrefs.SetInt(button.Id + LevelPlayerPrefsPrefix, button.Level);
                PowerUp.SetPowerUpDurationTimeForPowerUpType(button.PowerUpType, button.Level);

                // Reaching the top level marks the row bought and reports its achievement.
                // Otherwise the next price is taken at the new level: going from level 0 to 1 sets
                // the price to 3000, and going from 3 to 4 sets it to 15000.
                if (button.Level >= MaxPowerUpLevel)
                {                
                    MarkItemAsBought(button);
                    ReportButtonAchievement(button);
                }
                else
                {
                    button.BottlesCount = PowerUpUpgradePrices[button.Level];
                    PlayerPrefs.SetInt(button.Id + BottlesCountPlayerPrefsPrefix, button.BottlesCount);
                }                
            }
            else
            {
                // A failed payment leaves level and price unchanged and shows a dialog with a
                // single OK button.
                GetComponent<MenuScreen>()
                           .ShowDialog("Get Coins",
                                      "Sorry, you have too few coins to purchase the item.",
                                       MenuScreen.DialogInfo.DialogButtonsType.Ok);
            }            
        }
    }
    
    /// <summary>
    /// Rows without an achievement id are skipped.
    /// </summary>
    private static void ReportButtonAchievement(StoreButton button)
    {
        if (button.AchievementId != null)
        {
            AchievementsController.ReportAchievement(button.AchievementId);
        }
    }

    /// <summary>
    /// A paid vehicle is marked bought, made the active vehicle at once, and its achievement is
    /// reported; a failed payment only shows the dialog.
    /// </summary>
    private void OnBuyVehicleButtonClicked(StoreButton button)
    {
        if (StatsController.TakeBottleLikeGameCoins(button.BottlesCount))
        {
            MarkItemAsBought(button);
            SelectPlayerVehicle(button);
            ReportButtonAchievement(button);
        }
        else
        {
            GetComponent<MenuScreen>()
                       .ShowDialog("Get Coins",
                                  "Sorry, you have too few coins to purchase the item.",
                                   MenuScreen.DialogInfo.DialogButtonsType.Ok);
        }
    }

    /// <summary>
    /// A location is only marked bought; no vehicle or achievement step follows.
    /// </summary>
    private void OnBuyLocationButtonClicked(StoreButton button)
    {
        if (StatsController.TakeBottleLikeGameCoins(button.BottlesCount))
        {
            MarkItemAsBought(button);            
        }
        else
        {
            GetComponent<MenuScreen>()
                       .ShowDialog("Get Coins",
                                  "Sorry, you have too few coins to purchase the item.",
                                   MenuScreen.DialogInfo.DialogButtonsType.Ok);
        }
    }

    /// <summary>
    /// Runs when a bought row is tapped. Only vehicle rows change state; rows of other types are
    /// ignored.
    /// </summary>
    private static void OnStoreItemSelected(StoreButton button)
    {
        if (button.ButtonType == StoreMenuButtonType.Vehicle)
        {
            SelectPlayerVehicle(button);
        }
    }

    /// <summary>
    /// Sets the flag in memory and saves 1 under Id plus IsBought, the key that InitButtons and
    /// IsVehicleBought read, then unchecks every row.
    /// </summary>
    private static void MarkItemAsBought(StoreButton button)
    {
        button.IsBought = true;
        PlayerPrefs.SetInt(button.Id + IsBoughtPlayerPrefsPostfix, 1);
        StoreButton.Instance.UncheckAll();
    }

    /// <summary>
    /// Saves the vehicle's enum value under PlayerVehicleKey, then clears selection on all rows
    /// before marking this one, so this row is left as the Active vehicle.
    /// </summary>
    private static void SelectPlayerVehicle(StoreButton button)
    {
        PlayerPrefs.SetInt(PlayerVehicleKey, (int)button.PlayerVehicle);
        StoreButton.Instance.UnselectAll();
        button.IsSelected = true;
    }

    /// <summary>
    /// The purchase completes through a callback. The fixed UpgradeEverythingBottlesQuantity is
    /// added only when the callback reports paid; otherwise nothing happens.
    /// </summary>
    private void BuyBottles(string prod_id)
    {
        InAppBilling.Purchase(prod_id, paid =>
        {
            if (paid)
            {
                AddBottlesToTotalBottlesCount(UpgradeEverythingBottlesQuantity);
            }
        });
    }    
    
    /// <summary>
    /// Credits the coins through StatsController's store purchase method.
    /// </summary>
    private static void AddBottlesToTotalBottlesCount(int addBottleCount)
    {
		StatsController.Instance.BuyBottleOnStore(addBottleCount);		
    }    
}
