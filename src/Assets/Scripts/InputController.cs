/*
 * Turns raw input into discrete swipe directions and a smoothed tilt value. In the editor it reads
 * keyboard axes; on devices it tracks each touch from its Began phase and emits a swipe once the
 * finger's displacement passes SwipeDelta, and it samples the accelerometer. Tilt samples are
 * normalised to -1..1 and averaged over the last 15 frames. SetNewInput and ResetInput maintain
 * RealInput (this frame's swipe), CurrentInput (set only on the frame a new swipe appears) and
 * LastInputType/LastInputTime, which IsInput uses as a grace window.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class InputController : MonoBehaviour {

    public enum InputType
    {
        SwipeUp,
        SwipeDown,
        SwipeRight,
        SwipeLeft,
        None
    }

    /// <summary>
    /// Tilt is clamped to ±30 units and then divided by this, giving -1..1.
    /// </summary>
    private const float TiltMax = 30;
    /// <summary>
    /// SwipeDelta is screen height divided by this: on a 1920-pixel screen, 1920 / 42 ≈ 45.7, which
    /// rounds to 46 pixels.
    /// </summary>
    private const float SwipeReverseCoefficient = 42;
    /// <summary>
    /// Number of tilt samples averaged by CurrentTilt.
    /// </summary>
    private const int tiltApproximationRate = 15;

    private static int SwipeDelta;

    public static InputController Instance;

    private List<float> tilts;
    /// <summary>
    /// RealInput from the previous frame; a swipe equal to it doesn't set CurrentInput again.
    /// </summary>
    private InputType prevInput;

    class InputTouch
    {
        public int fingerId;
        public Vector2 startPosition;
        public Touch touch;

        /// <summary>
        /// Side effect: refreshes the stored touch snapshot. Returns false once the finger no
        /// longer appears in Input.touches, leaving the last snapshot in place.
        /// </summary>
        public bool IsTouchExists { get { Touch current; if (!GetTouchById(fingerId, out current)) return false; touch = current; return true; } }

        public override string ToString()
        {
            return string.Format("St:{0} Cur:{1} Ph: {2} {3}", startPosition, touch.position, touch.phase.ToString(), IsTouchExists);
        }
    }

    /// <summary>
    /// Linear search over this frame's touches; on a miss it returns a default Touch and false.
    /// </summary>
    static bool GetTouchById(int id, out Touch touch)
    {
        foreach (var t in Input.touches)
        {
            if (t.fingerId == id)
            {
                touch = t;
                return true;
            }
        }
        touch = new Touch();
        return false;
    }

    public InputType RealInput { get; private set; }
    public InputType CurrentInput { get; private set; }
    private float CurrentInputTime { get; set; }

    /// <summary>
    /// Returns 0 before Start creates the list or while it is empty.
    /// </summary>
    public float CurrentTilt { get { return tilts == null ? 0 : tilts.Count == 0 ? 0 : tilts.Sum() / tilts.Count; } }

    private InputType LastInputType { get; set; }
    private float LastInputTime { get; set; }

    public bool IsInput(InputType inputType)
    {
        return IsInput(inputType, 0);
    }

    /// <summary>
    /// True if CurrentInput matches, or the previous distinct swipe matched and happened at most
    /// time seconds ago. Example: a SwipeLeft recorded at 10.0 s still counts at 10.15 s when time
    /// is 0.2.
    /// </summary>
    public bool IsInput(InputType inputType, float time)
    {
        if (CurrentInput == inputType
            || (LastInputType == inputType) && (Time.time - LastInputTime <= time))
            return true;

        return false;
    }

	void Awake()
	{
		Instance = this;
	}
	
	void Start()
    {
        SwipeDelta = Mathf.RoundToInt(Screen.height / SwipeReverseCoefficient);

        Touches = new List<InputTouch>();
        LastInputType = InputType.None;
        LastInputTime = 0;
        RealInput = InputType.None;
        CurrentInput = InputType.None;
        CurrentInputTime = 0;
        tilts = new List<float>();
    }

    void Update()
    {
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
			UpdateInput();
		}
        else
        {
            UpdateTouches();
            UpdateAcceleration();
        }

        // Read by SetNewInput on the next frame. While a swipe is held, CurrentInput is set on its
        // first frame only, then cleared; once no swipe is seen, CurrentInput clears.
        prevInput = RealInput;
        if (RealInput == InputType.None)
            CurrentInput = InputType.None;
    }

    private List<InputTouch> Touches { get; set; }

    void UpdateTouches()
    {
        // Clears RealInput first, so it is None unless a swipe is recognised this frame.
        ResetInput();

        // Remember touches with phase "began"
        foreach (var t in Input.touches)
            if (t.phase == TouchPhase.Began)
                Touches.Add(new InputTouch() { fingerId = t.fingerId, startPosition = t.position });

        // Take actions on touches
        List<InputTouch> handledTouches = new List<InputTouch>();
        // Stationary touches are skipped. Moved, Ended or vanished ones are evaluated; a touch is
        // dropped once it yields a swipe, ends, or disappears.
        foreach (var t in Touches)
        {
            bool exists = t.IsTouchExists;
            if (!exists
                || t.touch.phase == TouchPhase.Moved || t.touch.phase == TouchPhase.Ended)
            {
                // EvaluateTouch runs before the existence check, so a vanished touch is still
                // judged on its last snapshot.
                if (EvaluateTouch(t) || !exists)
                    handledTouches.Add(t);
            }
        }

        // Remove handled touches
        foreach (var t in handledTouches)
            Touches.Remove(t);
    }

    /// <summary>
    /// Picks the dominant axis, with ties going to horizontal. Example with SwipeDelta 46: a
    /// displacement of (60, -20) gives SwipeRight. A displacement of (30, -20) gives no swipe; it
    /// returns true only if the touch has ended, and otherwise the touch stays tracked.
    /// </summary>
    private bool EvaluateTouch(InputTouch touch)
    {
        float deltaX = touch.touch.position.x - touch.startPosition.x;
        float deltaY = touch.touch.position.y - touch.startPosition.y;

        if (Mathf.Abs(deltaX) >= Mathf.Abs(deltaY))
        {
            if (deltaX > SwipeDelta)
            {
                SetNewInput(InputType.SwipeRight);
                return true;
            }
            else if (deltaX < -SwipeDelta)
            {
                SetNewInput(InputType.SwipeLeft);
                return true;
            }
        }
        else
        {
            if (deltaY > SwipeDelta)
            {
                SetNewInput(InputType.SwipeUp);
                return true;
            }
            else if (deltaY < -SwipeDelta)
            {
                SetNewInput(InputType.SwipeDown);
                return true;
            }
        }

        if (RealInput == InputType.None)
            ResetInput();

        if (touch.touch.phase == TouchPhase.Ended)
            return true;

        return false;
    }

    void UpdateGyro()
    {
        var delta = Input.gyro.rotationRate.z;

        if (delta > TiltMax)
            delta = TiltMax;
        if (delta < -TiltMax)
            delta = -TiltMax;

        AddTilt(delta / TiltMax);
    }

    /// <summary>
    /// Sliding window: appends the sample and drops the oldest ones beyond tiltApproximationRate.
    /// </summary>
    void AddTilt(float tilt)
    {
        tilts.Add(tilt);

        while (tilts.Count > tiltApproximationRate)
        {
            tilts.RemoveAt(0);
        }
    }

    void UpdateAcceleration()
    {
        // Android uses -y and iPhone uses x; on other platforms the value stays 0, which adds
        // neutral samples.
        float acceleraionValue = 0;
        if (Application.platform == RuntimePlatform.Android)
            acceleraionValue = -Input.acceleration.y;
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            acceleraionValue = Input.acceleration.x;

        // Scaled by 90 before clamping: an acceleration of 0.2 gives 18, normalised to 0.6; 0.5
        // gives 45, clamped to 30, normalised to 1.
        var tilting = acceleraionValue * 90;

        if (tilting > TiltMax)
            tilting = TiltMax;
        if (tilting < -TiltMax)
            tilting = -TiltMax;

        AddTilt(tilting / TiltMax);
    }

    /// <summary>
    /// Moves the previous RealInput and its time into the Last fields even when that input was
    /// None, then records the new input with the current time.
    /// </summary>
    void SetNewInput(InputType inputType)
    {
        LastInputType = RealInput;
        LastInputTime = CurrentInputTime;

        RealInput = inputType;
        CurrentInputTime = Time.time;

        if (RealInput == prevInput)
            CurrentInput = InputType.None;
        else
            CurrentInput = RealInput;
    }

    /// <summary>
    /// Only a real swipe is moved into the Last fields, so a None frame never overwrites the
    /// grace-window record.
    /// </summary>
    void ResetInput()
    {
        if (RealInput != InputType.None)
        {
            LastInputType = RealInput;
            LastInputTime = CurrentInputTime;
        }

        RealInput = InputType.None;
    }
	
	/// <summary>
	/// Horizontal wins over vertical when both are pressed; with neither, the input resets. The
	/// "Tilting" axis is added unscaled.
	/// </summary>
	void UpdateInput()
    {
        float horizontal = Input.GetAxisRaw("Horizontal");
        float vertical = Input.GetAxisRaw("Vertical");

        float tilting = Input.GetAxis("Tilting");
        AddTilt(tilting);

        if (horizontal > 0)
        {
            SetNewInput(InputType.SwipeRight);
        }
        else if (horizontal < 0)
        {
            SetNewInput(InputType.SwipeLeft);
        }
        else if (vertical > 0)
        {
            SetNewInput(InputType.SwipeUp);
        }
        else if (vertical < 0)
        {
            SetNewInput(InputType.SwipeDown);
        }
        else
            ResetInput();
	}

    /// <summary>
    /// Checks only the first touch that ended or was cancelled this frame. Returns true when no
    /// tracked touch has that finger id, and false when there is no such touch.
    /// </summary>
    public bool IsTouchHandled { get
    {
        var endedTouches = Input.touches.Where(touch => touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled).ToList();
        if (!endedTouches.Any())
            return false; //Nothing to do here

        var endedTouch = endedTouches.First();

        return Touches.All(touch => endedTouch.fingerId != touch.fingerId);
    } }
    
}
