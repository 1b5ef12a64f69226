/*
 * Runs one menu screen: Start builds a header text, a background and drifting cloud textures as
 * child GUI objects, and Update moves the clouds by elapsed wall-clock time. Other components draw
 * their content through two events raised from OnGUI, one of them inside a touch-dragged scroll
 * view whose speed is averaged over the last scrollSmoothness samples. Both events receive a flag
 * that says whether a touch release should count as a tap. A dialog opened with the public
 * ShowDialog blocks scrolling and taps until one of its buttons fires its event, which also clears
 * IsDialogShown. On the store screen OnGUI also bobs a hint arrow whose visibility is kept in the
 * StoreArrow player preference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuScreen : MonoBehaviour {
    [Serializable]
    public class MenuCloud {
        public Texture2D image;
        public float speed;
        public Vector2 startingPos;

        /// <summary>
        /// Both fields are filled at run time: guiTexture by Start and pos by Start and DrawClouds.
        /// </summary>
        [HideInInspector]
        public GUITexture guiTexture;
        [HideInInspector]
        public Vector2 pos;
    }

    [Serializable]
    public class MenuText {
        public Font font;
        public Vector2 position;
        public string text;
    }

    [Serializable]
    public class ButtonsSeriesInfo {
        public Rect labelRect;
        public float labelBottomPadding;
        public float labelTopPadding;
        public Rect buttonsPadding;
    }

    [Serializable]
    public class DialogParams {
        public GUISkin MenuSkin;
        public GUISkin InGameMenu;
        public Font MessageFont;
        public Rect LabelRect;
        public Rect MessageRect;
        public Rect ButtonsRect;
        public Rect FrameRect;
        public Texture2D Background;
        public Texture2D Frame;
    }

    [Serializable]
    public class DialogInfo {
        /// <summary>
        /// The three Clicked methods raise their event only if a handler is attached, so pressing a
        /// button with no listener does nothing.
        /// </summary>
        public delegate void DialogEventHandler();
        public enum DialogButtonsType { YesNo, Ok };
        public string Label;
        public string Message;
        public DialogButtonsType ButtonsType;
        public DialogParams Params;

        public void YesClicked() {
            if (OnYes != null) {
                OnYes();
            }
        }
        public void NoClicked() {
            if (OnNo != null) {
                OnNo();
            }
        }
        public void OkClicked() {
            if (OnOk != null) {
                OnOk();
            }
        }
        public event DialogEventHandler OnYes;
        public event DialogEventHandler OnNo;
        public event DialogEventHandler OnOk;
    }

    /// <summary>
    /// handleTap is false while a dialog is open, or when the first touch is ending after moving
    /// more than MoveDelta from where it began.
    /// </summary>
    public delegate void MenuScreenEventHandler(bool handleTap);
    public event MenuScreenEventHandler OnScrollViewGUI;
    public event MenuScreenEventHandler OnNonScrollViewGUI;

    /// <summary>
    /// Serves twice: as the drag distance that cancels a tap, and as the upper bound of the store
    /// arrow's bobbing counter.
    /// </summary>
    private const float MoveDelta = 100f;

    public GUISkin menuSkin;
    public Texture2D background;
    public List<MenuCloud> clouds;
    public float cloudsSize;
    public MenuText header;

    public Rect scrollViewRect;
    public float scrollHeight;

    public Texture storeArrow;

    /// <summary>
    /// Reset when a menu is shown again, so time spent hidden does not make the clouds jump on the
    /// next Update.
    /// </summary>
    private DateTime lastCloudsDrawn;

    private Vector2 scrollPosition;
    /// <summary>
    /// Fixed-length window of the last scrollSmoothness drag deltas; UpdateDelta keeps its length
    /// constant.
    /// </summary>
    private List<Vector2> deltas;
    public int scrollSmoothness;

    private int scrollTouchId;
    private Vector2 scrollTouchStartPos;

    private float arrowX;
    /// <summary>
    /// arrowDelta swings between -1 and 100 in steps of arrowUpDown (±1), one step per OnGUI call;
    /// the drawing divides it by 8, so the arrow moves roughly 12 units below arrowY.
    /// </summary>
    private float arrowY = 65f;
    private float arrowDelta = 1f;
    private float arrowUpDown = 1f;

    private DialogInfo dialogInfo;
    [HideInInspector]
    public DialogParams dialogParams;

    /// <summary>
    /// A null pixelInset becomes an empty rect, which leaves the texture's on-screen size to the
    /// transform's scale, as Start sets for clouds.
    /// </summary>
    public static GUITexture CreateGuiTexture(string name, Transform guiParent, Vector3 pos, Texture2D texture, Rect? pixelInset = null) {
        var textureObject = new GameObject(name);
        textureObject.transform.parent = guiParent;
        textureObject.transform.localPosition = pos;
        var guiTexture = textureObject.AddComponent<GUITexture>();
        guiTexture.texture = texture;
        guiTexture.pixelInset = (pixelInset != null) ? (Rect)pixelInset : new Rect(0f, 0f, 0f, 0f);
        return guiTexture;
    }

    /// <summary>
    /// Every header uses the same fixed size (35) and gold colour, centred on pos.
    /// </summary>
    private static GUIText CreateGuiText(string name, Transform guiParent, Vector3 pos, Font font, string content) {
        var textObject = new GameObject(name);
        textObject.transform.parent = guiParent;
        textObject.transform.localPosition = pos;
        var guiText = textObject.AddComponent<GUIText>();
        guiText.font = font;
        guiText.fontSize = 35;
        guiText.material.color = new Color(232.0f / 255.0f, 187.0f / 255.0f, 7.0f / 255.0f);
        guiText.text = content;
        guiText.anchor = TextAnchor.MiddleCenter;
        return guiText;
    }

    public void ResetCloudsDeltaTime() {
        lastCloudsDrawn = System.DateTime.Now;
    }

    // Use this for initialization
    void Start() {
        dialogParams = new DialogParams() {
            MenuSkin = Resources.Load("DM_GUI_Menu_Skin") as GUISkin,
            InGameMenu = Resources.Load("DM_GUI_In-Game_Menu_Skin") as GUISkin,
            LabelRect = new Rect(0f, 150f, 300f, 50f),
            MessageRect = new Rect(0f, 165f, 180f, 100f),
            ButtonsRect = new Rect(45f, 250f, 85f, 20f),
            FrameRect = new Rect(0f, 70f, 240f, 300f),
            Background = Resources.Load("dialog-background") as Texture2D,
            Frame = Resources.Load("dialog-frame") as Texture2D
        };

        // The header, background and clouds are all parented to this object, so
        // SetActiveRecursively on it shows or hides them together.
        CreateGuiText("Header", transform, header.position, header.font, header.text);
        CreateGuiTexture("Background", transform, new Vector3(0.5f, 0.5f, 0f), background);
        foreach (var cloud in clouds) {
            cloud.pos = cloud.startingPos;
            cloud.guiTexture = CreateGuiTexture("Cloud", transform, new Vector3(), cloud.image);
            // Height is multiplied by width/height of the screen to keep the image's aspect: a
            // 100x50 image with cloudsSize 0.001 on 1920x1080 gets scale (0.1, 0.089), which is
            // 192x96 pixels.
            cloud.guiTexture.transform.localScale = new Vector3(cloud.image.width * cloudsSize * 1f, cloud.image.height * cloudsSize / ((float)Screen.height / Screen.width), 1f);
        }
        // Starts the timer here so the first DrawClouds measures only the time since setup.
        this.ResetCloudsDeltaTime();
        
        scrollPosition = Vector2.zero;
        // Must run before OnGUI reads SmoothDelta, because deltas is null until it is filled.
        ResetDeltas();
    }

    // Update is called once per frame
    void Update() {
        DrawClouds();
    }

    private void DrawClouds() {
        // Seconds since the last draw, taken from the system clock rather than Time, so the rate
        // is unaffected by the game's time scale.
        float delta = (float)(DateTime.Now - lastCloudsDrawn).TotalMilliseconds / 1000;
        foreach (var cloud in clouds) {
            cloud.pos += new Vector2(cloud.speed * delta, 0);
            // Past 1.2 (off the right edge) a cloud restarts at -0.2 (off the left) on its own
            // row; at speed 0.05 a crossing takes 1.4 / 0.05 = 28 s.
            if (cloud.pos.x >= 1.2f) {
                cloud.pos = new Vector2(-0.2f, cloud.startingPos.y);
            }
            cloud.guiTexture.transform.localPosition = new Vector3(cloud.pos.x, cloud.pos.y, 1f);
        }
        lastCloudsDrawn = System.DateTime.Now;
    }

    /// <summary>
    /// Each key is drawn right-aligned and its value left-aligned in half-width columns, pushed
    /// apart by padding.x / 2 on either side of rect.x, with each row padding.y below the previous
    /// one in the dictionary's enumeration order.
    /// </summary>
    public static void DisplayListPair(Dictionary<string, string> lists, GUISkin skin, Font fontRight, Font fontLeft, Rect rect, Vector2 padding) {
        GUI.skin = skin;
        var labelLeftStyle = new GUIStyle();
        labelLeftStyle.font = fontLeft;
        labelLeftStyle.alignment = TextAnchor.MiddleRight;
        labelLeftStyle.normal.textColor = new Color(255/255f, 235/255f, 26/255f);

        var labelRightStyle = new GUIStyle();
        labelRightStyle.font = fontRight;
        labelRightStyle.alignment = TextAnchor.MiddleLeft;
        labelRightStyle.normal.textColor = new Color(7/255f, 98/255f, 35/255f);

        float y = 0f;
        foreach (var item in lists) {
            GUI.Label(Tools.ScaledRect(rect.x - padding.x / 2, rect.y + y, rect.width / 2, rect.height), item.Key, labelLeftStyle);
            GUI.Label(Tools.ScaledRect(rect.x + padding.x / 2, rect.y + y, rect.width / 2, rect.height), item.Value, labelRightStyle);
            y += padding.y;
        }
        
    }

    private void ResetDeltas() {
        deltas = new List<Vector2>();
        // The window starts as scrollSmoothness zero vectors, so scrolling eases in over the first
        // frames of a drag.
        for (int i = 0; i != scrollSmoothness; i++) {
            deltas.Add(Vector2.zero);
        }
    }

    private void UpdateDelta(Vector2 delta) {
        // The new delta is appended and the oldest dropped, so the count never changes.
        deltas.Add(delta);
        deltas.RemoveAt(0);
    }

    private Vector2 SmoothDelta {
        get {
            // Averages the window: with four entries (0,0), (0,0), (0,8), (0,12) the result is
            // (0,5); once drag input stops, zeros push the older deltas out and the scroll slows
            // to a stop.
            return deltas.Aggregate(Vector2.zero, (current, delta) => current + delta) / deltas.Count;
        }
    }

    private bool IsDialogShown { get; set; }

    void OnGUI() {
        if (IsDialogShown) {
            ShowDialog();
        }
        if (OnNonScrollViewGUI != null) {
            OnNonScrollViewGUI(!IsDialogShown);
        }
        if (OnScrollViewGUI != null) {
            GUI.skin = menuSkin;
            Rect scrollRect = Tools.ScaledRect(scrollViewRect.x, scrollViewRect.y, scrollViewRect.width, scrollViewRect.height);
            // Widening by the scrollbar's width and shifting left by half of it keeps the content
            // area centred while the vertical scrollbar fits inside.
            scrollRect.width += GUI.skin.verticalScrollbar.fixedWidth + 1f;
            scrollRect.x -= GUI.skin.verticalScrollbar.fixedWidth / 2;
            if (!IsDialogShown) {
                // Only the first touch is tracked; its start point is kept for the tap test below.
                if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began) {
                    scrollTouchStartPos = Input.touches[0].position;
                }
                // A drag counts only while the finger is inside the scroll area; any other frame
                // feeds a zero delta and lets the motion decay.
                if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Moved && Tools.IsInsideRect(Input.touches[0].position, scrollRect)) {
                    UpdateDelta(Input.touches[0].deltaPosition);
                } else {
                    UpdateDelta(Vector2.zero);
                }
                scrollPosition += SmoothDelta / Tools.ScreenHeightCoefficient;
            }

            // The vertical scrollbar is always shown; the content height is scrollHeight, passed
            // through the same scaling as the view.
            scrollPosition = GUI.BeginScrollView(scrollRect, scrollPosition, Tools.ScaledRect(0, 0, scrollViewRect.width, scrollHeight), false, true);

            // Example: a finger lifted 150 scaled units from its start point exceeds MoveDelta
            // (100), so the release is treated as a scroll and not as a tap.
            var handleTap = !
                (Input.touchCount > 0 &&
                 (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
                && (Tools.ScaleScalar((Input.touches[0].position - scrollTouchStartPos).magnitude) > MoveDelta))
                && !IsDialogShown;

            OnScrollViewGUI(handleTap);
            GUI.EndScrollView();
        }
        if (IsDialogShown) {
            ShowDialog();
        }
        // H hides the store arrow and S shows it again, by writing the StoreArrow preference.
        if(Input.GetKeyDown(KeyCode.H)) {
            PlayerPrefs.SetInt("StoreArrow", 1);
        }
        if (Input.GetKeyDown(KeyCode.S)) {
            PlayerPrefs.SetInt("StoreArrow", 0);
        }
        if (SelectModeSceneController.Instance != null && SelectModeSceneController.Instance.CurrentType == SelectModeSceneController.UIType.StoreMenu) {
            // Any noticeable scroll on the store screen sets the StoreArrow preference to 1, which
            // hides the arrow from then on.
            if (Mathf.Abs(SmoothDelta.y) > 0.01f) {
                PlayerPrefs.SetInt("StoreArrow", 1);
            }

            var oldGuiDepth = GUI.depth;
            GUI.depth = 1;
            // The direction flips once the counter reaches MoveDelta or drops below zero, before
            // the step is applied.
            if (arrowDelta >= MoveDelta || arrowDelta < 0f) {
                arrowUpDown *= -1f;
            }
            arrowDelta += arrowUpDown;
            if (PlayerPrefs.GetInt("StoreArrow") == 0) {
                GUI.DrawTexture(Tools.ScaleRect(new Rect(arrowX, arrowY + arrowDelta / 8f, 100f, 100f), true, true), Resources.Load("menuStoreArrow") as Texture);
            }


            GUI.depth = oldGuiDepth;
        }
    }

    /// <summary>
    /// Returns the series height: with labelBottomPadding 40, three unchecked buttons 50 apart and
    /// labelTopPadding 10, y ends at 190 and the result is 190 - 50 + 10 = 150; a checked button
    /// adds the height difference between its checked and normal backgrounds.
    /// </summary>
    public float DisplayButtonsSeries(string label, List<MenuListButton> buttons, ButtonsSeriesInfo info, bool handleTap) {
        var style = new GUIStyle {
            font = header.font,
            fontSize = 20,
            alignment = TextAnchor.MiddleCenter,
            normal = { textColor = new Color(1, 1, 1) }
        };

        GUI.Label(Tools.ScaleRect(info.labelRect), label, style);
        float y = info.labelBottomPadding;
        foreach (MenuListButton button in buttons) {
            button.DisplayButton(y, handleTap);
            y += info.buttonsPadding.height;
            if (button.IsChecked) {
                y += button.CheckedInfo.backgroundRect.height - button.Info.backgroundRect.height;
            }
        }
        return y - info.buttonsPadding.height + info.labelTopPadding;
    }

    public void ShowDialog(string label, string message, DialogInfo.DialogButtonsType buttonsType, DialogInfo.DialogEventHandler onYes = null, DialogInfo.DialogEventHandler onNo = null, DialogInfo.DialogEventHandler onOk = null) {
        // While a dialog is open, further requests are ignored rather than queued.
        if (IsDialogShown) {
            return;
        }
        IsDialogShown = true;
        dialogInfo = new DialogInfo() {
            Label = label,
            Message = message,
            ButtonsType = buttonsType,
            Params = dialogParams
        };
        // Each caller handler is attached before the handler that closes the dialog, so callbacks
        // run while IsDialogShown is still true; a null handler adds nothing.
        dialogInfo.OnNo += onNo;
        dialogInfo.OnNo += () => IsDialogShown = false;
        dialogInfo.OnYes += onYes;
        dialogInfo.OnYes += () => IsDialogShown = false;
        dialogInfo.OnOk += onOk;
        dialogInfo.OnOk += () => IsDialogShown = false;
    }

    /// <summary>
    /// Draws the open dialog: a 60%-alpha background covering twice the screen size, the frame, the
    /// black title, the word-wrapped message, and then the buttons.
    /// </summary>
    private void ShowDialog() {
        GUI.skin = dialogInfo.Params.MenuSkin;
        GUI.color = new Color(1f, 1f, 1f, 0.6f);
        GUI.Label(new Rect(-0.5f * Screen.width, -0.5f * Screen.height, 2 * Screen.width, 2 * Screen.height), dialogInfo.Params.Background, dialogInfo.Params.InGameMenu.button);
        GUI.color = new Color(1f, 1f, 1f, 1f);
        GUI.Label(Tools.ScaleRect(dialogInfo.Params.FrameRect), dialogInfo.Params.Frame, dialogInfo.Params.InGameMenu.button);

        var style = new GUIStyle(GUI.skin.label);
        style.alignment = TextAnchor.MiddleCenter;
        style.normal.textColor = Color.black;
        GUI.Label(Tools.ScaleRect(dialogInfo.Params.LabelRect), dialogInfo.Label, style);

        var msgStyle = new GUIStyle {
            font = dialogInfo.Params.MessageFont,
            alignment = TextAnchor.MiddleLeft,
            normal = { textColor = new Color(0, 0, 0) },
            wordWrap = true
        };
        GUI.Label(Tools.ScaleRect(dialogInfo.Params.MessageRect), dialogInfo.Message, msgStyle);
        if (dialogInfo.ButtonsType == DialogInfo.DialogButtonsType.YesNo) {
            // Yes sits at -ButtonsRect.x and No at +ButtonsRect.x, mirroring each other, while OK
            // uses x 0.
            if (AudioController.ButtonSound(Tools.ScaledRect(-dialogInfo.Params.ButtonsRect.x, dialogInfo.Params.ButtonsRect.y, dialogInfo.Params.ButtonsRect.width, dialogInfo.Params.ButtonsRect.height), "Yes")) {
                dialogInfo.YesClicked();
            }
            if (AudioController.ButtonSound(Tools.ScaledRect(dialogInfo.Params.ButtonsRect.x, dialogInfo.Params.ButtonsRect.y, dialogInfo.Params.ButtonsRect.width, dialogInfo.Params.ButtonsRect.height), "No")) {
                dialogInfo.NoClicked();
            }
        } else if (dialogInfo.ButtonsType == DialogInfo.DialogButtonsType.Ok) {
            if (AudioController.ButtonSound(Tools.ScaledRect(0f, dialogInfo.Params.ButtonsRect.y, dialogInfo.Params.ButtonsRect.width, dialogInfo.Params.ButtonsRect.height), "OK")) {
                dialogInfo.OkClicked();
            }
        }
    }
}
