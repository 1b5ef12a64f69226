/*
 * Shows the game modes as a row of tiles that slides sideways on swipes and starts the chosen mode
 * on a tap. Update turns swipe input into Next or Previous. Move animates startPosition toward the
 * target tile's offset with a MotionsCollection and changes currentLocation only when the motion
 * ends. DisplayLocations, hooked into MenuScreen, draws every tile relative to startPosition, so
 * the animation moves them all together.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocationMenuController : MonoBehaviour
{

    /// <summary>
    /// Duration given to Motion for one slide.
    /// </summary>
    private const float LocationsListMovingTime = 0.2f;

    public List<Texture2D> locationsTextures;
    public Vector2 locationsSize;
    /// <summary>
    /// x is the gap before each tile, width is the extra gap between tiles, and y is the vertical
    /// step per tile.
    /// </summary>
    public Rect locationsPadding;
    public Vector2 startPosition;
    public Texture2D lockTexture;
    public Rect lockedRect;
    public GUISkin menuSkin;
    public Rect buttonBackRect;
    public Texture2D buttonBackground;
    public Font buttonNameFont;
    public GUISkin noBordersSkin;

    /// <summary>
    /// Index of the only tile that accepts taps; it changes when a slide finishes.
    /// </summary>
    private int currentLocation;

    /// <summary>
    /// True while a slide runs. Move ignores further calls until the end handler clears it.
    /// </summary>
    private bool moving;
    private MotionsCollection movingMotion;
    /// <summary>
    /// Copy of the starting startPosition, so Move computes targets from a fixed origin rather than
    /// the animated value.
    /// </summary>
    private Vector2 stPos;

    private void Start()
    {
        currentLocation = 0;
        moving = false;
        stPos = startPosition;

        GetComponent<MenuScreen>().OnNonScrollViewGUI += DisplayLocations;
    }

    private void Update()
    {
        if (InputController.Instance.IsInput(InputController.InputType.SwipeLeft))
        {
            Next();
        }

        if (InputController.Instance.IsInput(InputController.InputType.SwipeRight))
        {
            Previous();
        }

        // Copies the motion's current x into startPosition each frame, so DisplayLocations draws
        // the row mid-slide.
        if (moving)
        {
            startPosition = new Vector2(movingMotion[0].AbstractVector.x, startPosition.y);
        }
    }

    /// <summary>
    /// Tile 0 is never locked. Tile 1 stays locked while SurvivalModeIsBought is 0 or missing. Any
    /// other index counts as unlocked.
    /// </summary>
    private static bool GetLocked(int index)
    {
        switch (index)
        {
            case 0:
                return false;
            case 1:
                return PlayerPrefs.GetInt("SurvivalModeIsBought",0)==0;
        }

        return false;
    }

    /// <summary>
    /// Stores the tile's mode under GameMode, returns the UI to the main menu and loads scene 1
    /// asynchronously. An unmapped index returns before doing any of this.
    /// </summary>
    private static void RunLocation(int index)
    {
        switch (index)
        {
            case 0:
                PlayerPrefs.SetInt("GameMode", (int)GameController.GameMode.Normal);
                break;
            case 1:
                PlayerPrefs.SetInt("GameMode", (int)GameController.GameMode.Survival);
                break;
            default:
                return;
        }

        SelectModeSceneController.Instance.SetUiType(SelectModeSceneController.UIType.MainMenu);
        Application.LoadLevelAsync(1);
    }

    /// <summary>
    /// Tile i sits at startPosition.x + (i+1)*padding.x + i*(padding.width + size.x). With
    /// padding.x 20, padding.width 30 and size.x 400, tile 2 is at start + 920, one 450 step after
    /// tile 1.
    /// </summary>
    private void DisplayLocations(bool handleTap)
    {
        GUI.skin = noBordersSkin;

        for (var i = 0; i != locationsTextures.Count; i++)
        {
            var rect = Tools.ScaledRect(startPosition.x + (i + 1) * locationsPadding.x + i * locationsPadding.width + i * locationsSize.x, startPosition.y + (i + 1) * locationsPadding.y, locationsSize.x, locationsSize.y, false, false, true);

            GUI.BeginGroup(rect);

            // Only the current tile responds, and only when MenuScreen allows taps and no other
            // input has claimed the touch. A locked tile still plays the click sound.
            if (GUI.Button(new Rect(0, 0, rect.width, rect.height), locationsTextures[i]) && i == currentLocation && handleTap && !InputController.Instance.IsTouchHandled)
            {
                AudioController.PlayButtonSound();
                if (!GetLocked(i))
                {
                    RunLocation(i);
                }
            }

            // lockedRect is relative to the group, so the lock is drawn over the tile.
            if (GetLocked(i))
                GUI.Button(Tools.ScaleRect(lockedRect), lockTexture);

            GUI.EndGroup();
        }

       
    }

    private void OnGUI()
    {
        GUI.skin = menuSkin;

        if (AudioController.ButtonSound(Tools.ScaleRect(buttonBackRect, true, false), "Back"))
        {
            SelectModeSceneController.Instance.SetUiType(SelectModeSceneController.UIType.MainMenu);
        }
    }

    /// <summary>
    /// destX moves the origin left by one step per target index. With a step of 450 and stPos.x 0,
    /// going from 0 to 1 gives -450, and going back gives 0. The end handler sets startPosition to
    /// exactly destX.
    /// </summary>
    private void Move(bool next)
    {
        if (moving)
            return;

        var destX = stPos.x + (locationsSize.x + locationsPadding.x + locationsPadding.width) * (currentLocation + (next ? 1 : -1)) * -1;

        movingMotion = new MotionsCollection();
        movingMotion.AddMotion(Motion.AddMotion(gameObject, Motion.MotionType.Abstract, Motion.BehaviourType.FromTo, Motion.FunctionType.SquareRoot, LocationsListMovingTime, 0, new Vector3(startPosition.x, 0, 0), new Vector3(destX, 0, 0)));
        moving = true;

        movingMotion.OnMotionsEnd += () =>
                                     {
                                         moving = false;
                                         currentLocation += next ? 1 : -1;
                                         startPosition = new Vector2(destX, startPosition.y);
                                     };
    }

    /// <summary>
    /// Stops at the last tile, so swiping past the end does nothing.
    /// </summary>
    private void Next()
    {
        if (currentLocation == locationsTextures.Count - 1)
            return;
        Move(true);
    }

    /// <summary>
    /// Stops at the first tile.
    /// </summary>
    private void Previous()
    {
        if (currentLocation == 0)
            return;
        Move(false);
    }
}
