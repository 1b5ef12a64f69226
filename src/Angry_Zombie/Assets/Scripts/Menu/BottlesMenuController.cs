/*
 * Builds and runs the coin store screen. Start creates the shared BottlesButton list, gives each
 * entry its skins, fonts and layout, and subscribes to its click event. DisplayContent is hooked
 * into MenuScreen and draws two series: the paid packs and the free rewards. A tap on an entry
 * flows from BottlesButton.DisplayButton to OnBottlesButtonClicked, which either starts an
 * InAppBilling purchase or credits a social reward at once. Every coin grant goes through
 * StatsController.BuyBottleOnStore, and a claimed free reward is flagged bought in memory and in
 * PlayerPrefs so it drops out of the free series.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BottlesMenuController : MonoBehaviour
{
    /// <summary>
    /// Ids of the five paid packs. DisplayContent lists them in this order, and each one matches
    /// one entry built in InitButtons.
    /// </summary>
    private const string UpgradeEverythingButtonId = "UpgradeEverything";
	private const string UpgradeEverythingButtonId1 = "UpgradeEverything1";
	private const string UpgradeEverythingButtonId2 = "UpgradeEverything2";
	private const string UpgradeEverythingButtonId3 = "UpgradeEverything3";
	private const string UpgradeEverythingButtonId4 = "UpgradeEverything4";
    /// <summary>
    /// Ids of the social rewards; each one is also the first part of that reward's PlayerPrefs key.
    /// </summary>
    private const string ShareOnFacebookButtonId = "ShareOnFacebook";
    private const string ShareOnTwitterButtonId = "ShareOnTwitter";
    private const string LikeOnFacebookButtonId = "LikeOnFacebook";
    private const string FollowOnTwitterButtonId = "FollowOnTwitter";
    private const string SubscribeOnYoutubeButtonId = "SubscribeOnYoutube";
    private const string ReviewInAppStoreButtonId = "ReviewInAppStore";
    
    /// <summary>
    /// Coins per paid pack, paired by suffix with the ids above and copied into each button's
    /// BottlesCount. BuyBottles adds BottlesCount rather than reading these constants.
    /// </summary>
    private const int UpgradeEverythingBottlesQuantity = 7500;
	private const int UpgradeEverythingBottlesQuantity1 = 45000;
	private const int UpgradeEverythingBottlesQuantity2 = 180000;
	private const int UpgradeEverythingBottlesQuantity3 = 500000;
	private const int UpgradeEverythingBottlesQuantity4 = 1200000;

    /// <summary>
    /// Coins for each social reward; the reward methods below add these constants directly.
    /// </summary>
    private const int ShareOnFacebookBottlesQuantity = 500;
    private const int ShareOnTwitterBottlesQuantity = 500;
    private const int LikeOnFacebookBottlesQuantity = 1000;
    private const int FollowOnTwitterBottlesQuantity = 1000;
    private const int SubscribeOnYoutubeBottlesQuantity = 1000;
    private const int ReviewInAppStoreBottlesQuantity = 500;

    /// <summary>
    /// Appended after a button id to form its PlayerPrefs key, so ShareOnFacebook becomes
    /// ShareOnFacebookIsBought. A stored 1 means the reward was claimed.
    /// </summary>
    private const string IsBoughtPlayerPrefsPrefix = "IsBought";
    public GUISkin menuSkin;
	public GUISkin optionsSkin;
    public GUISkin inGameSkin;
    public Texture2D buttonBackground;
    /// <summary>
    /// One layout object shared by every button; Start assigns it to both Info and CheckedInfo.
    /// </summary>
    public BottlesButtonInfo buttonsInfo;
    public Font buttonNameFont;
    /// <summary>
    /// Passed to DisplayButtonsSeries for both the paid and the free series.
    /// </summary>
    public MenuScreen.ButtonsSeriesInfo seriesInfo;
    /// <summary>
    /// Unscaled rects; OnGUI passes them through Tools.ScaleRect before drawing.
    /// </summary>
    public Rect backButtonRect;
    public Rect bannerRect;
    public GUIStyle customGUIStyle;

    /// <summary>
    /// Store product ids, one per paid pack in the same order. BuyBottles matches the billing
    /// result back to buttons by these exact strings.
    /// </summary>
    private static string UpgradeEverythingInAppPurchaseId = "com.examplestudio.angryzombie.upgradeEverything1";
	private static string UpgradeEverythingInAppPurchaseId1 = "com.examplestudio.angryzombie.upgradeEverything2";
	private static string UpgradeEverythingInAppPurchaseId2 = "com.examplestudio.angryzombie.upgradeEverything3";
	private static string UpgradeEverythingInAppPurchaseId3 = "com.examplestudio.angryzombie.upgradeEverything4";
	private static string UpgradeEverythingInAppPurchaseId4 = "com.examplestudio.angryzombie.upgradeEverything5";

    private static string[] InAppPurchaseIds = new[] { UpgradeEverythingInAppPurchaseId, UpgradeEverythingInAppPurchaseId1, UpgradeEverythingInAppPurchaseId2, UpgradeEverythingInAppPurchaseId3, UpgradeEverythingInAppPurchaseId4 };

    private static bool IsIpad()
    {
        return false;
    }

    /// <summary>
    /// The GUI handler is attached before the buttons exist, but both steps finish inside Start, so
    /// DisplayContent sees a filled Instance when it runs.
    /// </summary>
    private void Start()
    {
        GetComponent<MenuScreen>().OnNonScrollViewGUI += DisplayContent;

        // Replaces BottlesButton.Instance with freshly built buttons, so the loop below configures
        // those new objects.
        BottlesButton.InitButtons();

        foreach (BottlesButton button in BottlesButton.Instance.Buttons)
        {
            button.ButtonBackground = buttonBackground;
            button.MenuSkin = menuSkin;
            button.Info = buttonsInfo;
            button.CheckedInfo = buttonsInfo;
			button.OptionsSkin = optionsSkin;
            button.InGameSkin = inGameSkin;
            button.ButtonNameFont = buttonNameFont;
            // Each button raises this from DisplayButton when tapped with handleTap on.
            button.BottlesButtonClicked += OnBottlesButtonClicked;
        }
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// MenuScreen draws this outside its scroll view. handleTap is passed through so buttons only
    /// react when MenuScreen allows it. pos starts at 80 and grows by the value each
    /// DisplayButtonsSeries call returns, so the free series sits below the paid one. For example,
    /// if the paid series returns 300, the second group starts at scaled 380.
    /// </summary>
    private void DisplayContent(bool handleTap)
    {
        var pos = 80f;

        GUI.BeginGroup(new Rect(0, Tools.ScaleScalar(pos), Screen.width, Screen.height));
        // GetNonBoughtButtonsById hides bought entries, but paid packs are created unbought and
        // are never marked, so all five stay listed.
        pos += GetComponent<MenuScreen>().DisplayButtonsSeries("Paid coins",
            BottlesButton.Instance.GetNonBoughtButtonsById(new List<string> { UpgradeEverythingButtonId, UpgradeEverythingButtonId1, UpgradeEverythingButtonId2, UpgradeEverythingButtonId3, UpgradeEverythingButtonId4, }),
            seriesInfo, handleTap);
        GUI.EndGroup();

        GUI.BeginGroup(new Rect(0, Tools.ScaleScalar(pos), Screen.width, Screen.height));
        // A claimed reward drops out of this list on the next GUI pass after MarkButtonAsBought
        // sets its IsBought.
        pos += GetComponent<MenuScreen>().DisplayButtonsSeries("Free coins",
            BottlesButton.Instance.GetNonBoughtButtonsById(new List<string> { ShareOnFacebookButtonId, ShareOnTwitterButtonId, LikeOnFacebookButtonId, FollowOnTwitterButtonId, SubscribeOnYoutubeButtonId }),
            seriesInfo, handleTap);
        GUI.EndGroup();
    }


    /// <summary>
    /// Draws the banner and the Back button over the MenuScreen content.
    /// </summary>
    private void OnGUI()
    {

        GUI.skin = menuSkin;

        // The banner is a text-less button styled by customGUIStyle. Tapping it buys the first
        // pack, 7500 coins, through that pack's product id.
        if (AudioController.ButtonSound(Tools.ScaleRect(bannerRect), string.Empty, customGUIStyle))
        {
            BuyBottles(UpgradeEverythingInAppPurchaseId);
        }

        if (AudioController.ButtonSound(Tools.ScaleRect(backButtonRect, true, false), "Back"))
        {
            // Clears any checked entry so the store opens with nothing highlighted next time.
            BottlesButton.Instance.UncheckAll();
            SelectModeSceneController.Instance.SetUiType(SelectModeSceneController.UIType.StoreMenu);
        }
    }

    /// <summary>
    /// Paid entries start a purchase with their own product id. Social entries are matched by Id
    /// and credited at once. An Id with no matching case does nothing.
    /// </summary>
    private void OnBottlesButtonClicked(BottlesButton button)
    {
        switch (button.ButtonType)
        {
            case BottlesButtonType.InAppPurchase:
                BuyBottles(button.InAppPurchaseId);
                break;
            case BottlesButtonType.SocialPromotion:
                switch (button.Id)
                {
                    case ShareOnFacebookButtonId:
                        ShareOnFacebook();
                        break;
                    case ShareOnTwitterButtonId:
                        ShareOnTwitter();
                        break;
                    case LikeOnFacebookButtonId:
                        LikeOnFacebook();
                        break;
                    case FollowOnTwitterButtonId:
                        FollowOnTwitter();
                        break;
                    case SubscribeOnYoutubeButtonId:
                        SubscribeOnYoutube();
                        break;
                    case ReviewInAppStoreButtonId:
                        ReviewInAppStore();
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// The grant is gated by the callback's paid flag; when it is false, nothing is added. On
    /// success it scans every button and adds BottlesCount for each one whose InAppPurchaseId
    /// equals prod_id, so the third pack's id adds 180000. Social buttons keep a null
    /// InAppPurchaseId and never match. Paid packs are not marked bought, so they can be bought
    /// again.
    /// </summary>
    private void BuyBottles(string prod_id)
    {
        InAppBilling.Purchase(prod_id, paid =>
        {
            foreach (BottlesButton button in BottlesButton.Instance.Buttons)
            {
                if (paid && button.InAppPurchaseId == prod_id)
                {
                    AddBottlesToTotalBottlesCount(button.BottlesCount);
                }
            }
        });
    }

    /// <summary>
    /// The reward is credited and recorded on the tap itself. This method opens no page and waits
    /// on no result.
    /// </summary>
    private static void ShareOnFacebook()
    {
        AddBottlesToTotalBottlesCount(ShareOnFacebookBottlesQuantity);
        MarkButtonAsBought(ShareOnFacebookButtonId);
    }

    /// <summary>
    /// Same pattern as ShareOnFacebook, with its own quantity and id.
    /// </summary>
    private static void ShareOnTwitter()
    {
        AddBottlesToTotalBottlesCount(ShareOnTwitterBottlesQuantity);
        MarkButtonAsBought(ShareOnTwitterButtonId);
    }

    private static void LikeOnFacebook()
    {
        AddBottlesToTotalBottlesCount(LikeOnFacebookBottlesQuantity);
        MarkButtonAsBought(LikeOnFacebookButtonId);
    }

    private static void FollowOnTwitter()
    {
        AddBottlesToTotalBottlesCount(FollowOnTwitterBottlesQuantity);
        MarkButtonAsBought(FollowOnTwitterButtonId);
    }

    private static void SubscribeOnYoutube()
    {
        AddBottlesToTotalBottlesCount(SubscribeOnYoutubeBottlesQuantity);
        MarkButtonAsBought(SubscribeOnYoutubeButtonId);
    }

    private static void ReviewInAppStore()
    {
        AddBottlesToTotalBottlesCount(ReviewInAppStoreBottlesQuantity);
        MarkButtonAsBought(ReviewInAppStoreButtonId);
    }

    /// <summary>
    /// The single path for crediting coins from both rewards and purchases.
    /// </summary>
    private static void AddBottlesToTotalBottlesCount(int addBottleCount)
    {
        StatsController.Instance.BuyBottleOnStore(addBottleCount);
    }

    /// <summary>
    /// Flags every button with this id as bought and writes 1 under its key, such as
    /// ShareOnFacebookIsBought, so InitButtons restores the flag on the next run. When no button
    /// has the id, nothing is flagged or written.
    /// </summary>
    private static void MarkButtonAsBought(string buttonId)
    {
        foreach (var button in BottlesButton.Instance.Buttons)
        {
            if (button.Id == buttonId)
            {
                Debug.Log(button.Id);
                button.IsBought = true;
                PlayerPrefs.SetInt(button.Id + IsBoughtPlayerPrefsPrefix, 1);
            }
        }
    }

    /// <summary>
    /// One class plays two roles. The static Instance is a container whose Buttons list holds the
    /// real entries, and each entry draws itself in DisplayButton.
    /// </summary>
    private class BottlesButton : MenuListButton
    {
        [System.NonSerialized]
        public static BottlesButton Instance;

        public delegate void BottlesButtonEventsHandler(BottlesButton button);
        /// <summary>
        /// Raised only from DisplayButton, and only when handleTap is true.
        /// </summary>
        public event BottlesButtonEventsHandler BottlesButtonClicked;

        public bool IsFree { get; set; }
        public int BottlesCount { get; set; }
        public float Price { get; set; }
        public Texture2D Icon { get; set; }
        public BottlesButtonType ButtonType { get; set; }
        public string InAppPurchaseId { get; set; }
        public GUISkin InGameSkin { get; set; }
        public GUISkin OptionsSkin { get; set; }

		/// <summary>
		/// Builds five paid packs that start unbought and five social rewards whose IsBought comes
		/// from PlayerPrefs. GetInt gives 0 for a missing key, so an unclaimed reward starts false.
		/// Social entries load an icon from Resources and leave Price at 0 and InAppPurchaseId
		/// null.
		/// </summary>
		public static void InitButtons ()
		{
			Instance = new BottlesButton {
				Buttons = new List<MenuListButton> {
					new BottlesButton {
						// Price is used only to draw the price label in DisplayButton.
						Id = UpgradeEverythingButtonId,
						Name = "Get 7500 coins",
						BottlesCount = UpgradeEverythingBottlesQuantity,
						IsBought = false,
						Price = 0.99f,
						ButtonType = BottlesButtonType.InAppPurchase,
						InAppPurchaseId = UpgradeEverythingInAppPurchaseId
					},
					new BottlesButton {
						Id = UpgradeEverythingButtonId1,
						Name = "Get 45000 coins",
						BottlesCount = UpgradeEverythingBottlesQuantity1,
						IsBought = false,
						Price = 4.99f,
						ButtonType = BottlesButtonType.InAppPurchase,
						InAppPurchaseId = UpgradeEverythingInAppPurchaseId1
					},

					new BottlesButton {
						Id = UpgradeEverythingButtonId2,
						Name = "Get 180000 coins",
						BottlesCount = UpgradeEverythingBottlesQuantity2,
						IsBought = false,
						Price = 19.99f,
						ButtonType = BottlesButtonType.InAppPurchase,
						InAppPurchaseId = UpgradeEverythingInAppPurchaseId2
					},

					new BottlesButton {
						Id = UpgradeEverythingButtonId3,
						Name = "Get 500000 coins",
						BottlesCount = UpgradeEverythingBottlesQuantity3,
						IsBought = false,
						Price = 49.99f,
						ButtonType = BottlesButtonType.InAppPurchase,
						InAppPurchaseId = UpgradeEverythingInAppPurchaseId3
					},

					new BottlesButton {
						Id = UpgradeEverythingButtonId4,
						Name = "Get 1200000 coins",
						BottlesCount = UpgradeEverythingBottlesQuantity4,
						IsBought = false,
						Price = 99.99f,
						ButtonType = BottlesButtonType.InAppPurchase,
						InAppPurchaseId = UpgradeEverythingInAppPurchaseId4
					},


					new BottlesButton {
						Id = ShareOnFacebookButtonId,
						Name = "Share Gangnam Run",
						BottlesCount = ShareOnFacebookBottlesQuantity,
						IsBought	= Convert.ToBoolean(PlayerPrefs.GetInt(ShareOnFacebookButtonId + IsBoughtPlayerPrefsPrefix)),
						Icon = Resources.Load("facebook-share") as Texture2D,
						ButtonType = BottlesButtonType.SocialPromotion
					},
					new BottlesButton {
						Id = ShareOnTwitterButtonId,
						Name = "Tweet Gangnam Run",
						BottlesCount = ShareOnTwitterBottlesQuantity,
						IsBought = Convert.ToBoolean(PlayerPrefs.GetInt(ShareOnTwitterButtonId + IsBoughtPlayerPrefsPrefix)),
						Icon = Resources.Load("twitter-share") as Texture2D,
						ButtonType = BottlesButtonType.SocialPromotion
					},
					new BottlesButton {
						Id = LikeOnFacebookButtonId,
						Name = "Like On Facebook",
						IsBought	= Convert.ToBoolean(PlayerPrefs.GetInt(LikeOnFacebookButtonId + IsBoughtPlayerPrefsPrefix)),
						BottlesCount = LikeOnFacebookBottlesQuantity,
						Icon = Resources.Load("facebook-like") as Texture2D,
						ButtonType = BottlesButtonType.SocialPromotion
					},
					new BottlesButton {
						Id = FollowOnTwitterButtonId,
						Name = "Follow On Twitter",
						IsBought	= Convert.ToBoolean(PlayerPrefs.GetInt(FollowOnTwitterButtonId + IsBoughtPlayerPrefsPrefix)),
						BottlesCount = FollowOnTwitterBottlesQuantity,
						Icon = Resources.Load("twitter-follow") as Texture2D,
						ButtonType = BottlesButtonType.SocialPromotion
					},
					new BottlesButton {
						Id = SubscribeOnYoutubeButtonId,
						Name = "Subscribe On YouTube",
						IsBought	= Convert.ToBoolean(PlayerPrefs.GetInt(SubscribeOnYoutubeButtonId + IsBoughtPlayerPrefsPrefix)),
						BottlesCount = SubscribeOnYoutubeBottlesQuantity,
						Icon = Resources.Load("youtube-subscribe") as Texture2D,
						ButtonType = BottlesButtonType.SocialPromotion
					}
				}
			};
		}

        /// <summary>
        /// Draws one entry shifted down by padding: a Buy button, a tappable background, an
        /// optional icon, the name, the coin count and the price, all placed by rects from Info.
        /// Info must be a BottlesButtonInfo, or the cast throws.
        /// </summary>
        public override void DisplayButton(float padding, bool handleTap)
        {
            GUI.skin = MenuSkin;

            var info = (BottlesButtonInfo)Info;

			// Copies the options skin's button style, so setting font and padding here leaves the
			// shared skin unchanged.
			GUIStyle buttonStyle = new GUIStyle (OptionsSkin.button);
			buttonStyle.font = ButtonNameFont;
			buttonStyle.padding.top = 2;

			bool buyClicked = false;
			// Drawn before the background so it can take the click first. Its result is kept in
			// buyClicked because the background may then not register the same click.
			if (GUI.Button(Tools.ScaledRect(info.buyButtonRect.x,info.buyButtonRect.y+padding,info.buyButtonRect.width,info.buyButtonRect.height,false,false),"Buy", buttonStyle))
			{
				Debug.Log("Buy button '" + Name + "' clicked");
				buyClicked = true;
			}

            GUIStyle backgroundStyle = new GUIStyle();
            backgroundStyle.normal.background = ButtonBackground;
            // A tap on either the background or Buy reaches this branch.
            if (AudioController.ButtonSound(Tools.ScaledRect(info.backgroundRect.x, info.backgroundRect.y + padding, info.backgroundRect.width, info.backgroundRect.height, true, false), string.Empty, backgroundStyle) || buyClicked)
            {
                if (handleTap)
                {
                    // Clear all, then toggle this entry. Because it was just cleared, SetChecked
                    // checks it unless it is bought, leaving at most one checked entry.
                    Instance.UncheckAll();
                    SetChecked(this);
                    if (BottlesButtonClicked != null)
                        BottlesButtonClicked(this);
                }
            }

			// Only social rewards get an icon; paid packs skip this.
			if (Icon != null)
			{
	            GUIStyle iconStyle = new GUIStyle();
	            iconStyle.normal.background = Icon;
	            // The icon is drawn as a button, but its result is ignored, so a tap on it
	            // triggers nothing.
	            AudioController.ButtonSound(Tools.ScaledRect(info.iconRect.x, info.iconRect.y + padding, info.iconRect.width, info.iconRect.height, false, false), string.Empty, iconStyle);
	        }

            GUIStyle nameStyle = new GUIStyle();
            nameStyle.font = ButtonNameFont;
            nameStyle.fontSize = 30;
            nameStyle.alignment = TextAnchor.MiddleLeft;
            nameStyle.normal.textColor = new Color(0, 0, 0);
            // When an icon exists, the name shifts right by the icon width plus iconPadding.width.
            // With nameRect.x 100, an icon width of 60 and a padding width of 10, it starts at
            // 170.
            GUI.Label(Tools.ScaledRect(info.nameRect.x + (Icon != null ? info.iconPadding.width + info.iconRect.width : 0), info.nameRect.y + padding, info.nameRect.width, info.nameRect.height, false, false), Name, nameStyle);

            GUIStyle bottlesStyle = new GUIStyle();
            bottlesStyle.font = InGameSkin.font;
            bottlesStyle.alignment = TextAnchor.MiddleRight;
            // A claimed entry shows its count in dark teal instead of black.
            bottlesStyle.normal.textColor = !IsBought ? new Color(0, 0, 0) : new Color(0.04f, 0.25f, 0.25f);

            // N0 adds group separators and drops decimals, so 45000 shows as 45,000 under an
            // English culture.
            GUI.Label(Tools.ScaledRect(info.bottlesRect.x, info.bottlesRect.y + padding, info.bottlesRect.width, info.bottlesRect.height, false, false), string.Format("{0:N0}",BottlesCount), bottlesStyle);

            GUIStyle priceStyle = new GUIStyle();
            priceStyle.font = info.priceFont;
            priceStyle.alignment = TextAnchor.MiddleRight;
            priceStyle.normal.textColor = new Color(0, 0, 0);
            
            // Shows two decimals after a dollar sign: 4.99f appears as $4.99, and a social entry
            // with the default 0 appears as $0.00.
            GUI.Label(Tools.ScaledRect(info.priceRect.x, info.priceRect.y + padding, info.priceRect.width, info.priceRect.height, false, false), string.Format("${0:0.00}", Price), priceStyle);
        }
    }

    /// <summary>
    /// Layout set in the Inspector, extending the base background and name rects. All values are
    /// unscaled, and padding is added to y when drawn.
    /// </summary>
    [Serializable]
    public class BottlesButtonInfo : MenuListButton.ButtonInfo
    {
        public Rect iconRect;
        public Rect bottlesRect;
        public Rect priceRect;
        public Font priceFont;
        /// <summary>
        /// Only its width is read, as the gap between the icon and the name.
        /// </summary>
        public Rect iconPadding;
        public Rect buyButtonRect;
    }

    /// <summary>
    /// Chooses how OnBottlesButtonClicked handles a tap.
    /// </summary>
    public enum BottlesButtonType
    {
        InAppPurchase,
        SocialPromotion
    }
}
