/*
 * Runs the player's runner character. Each frame Update finds the terrain piece under the player
 * with a downward raycast, parents this object to it, and moves it forward at a speed that ramps
 * linearly from a minimum to a maximum. Swipes become lane changes and timed up or down arcs.
 * Trigger contacts either count as obstacle hits or collect bottles and power-ups. A hit, or
 * alcohol reaching zero, calls Stop, which spends a life and then either starts a short
 * invulnerable rebirth or ends the game. Awake sets the static Instance that the static accessors
 * read, and Restart must run before Update, because it creates the collider list and the smoothing
 * unit that Update and the trigger handlers use.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PersonController : MonoBehaviour
{
    /// <summary>
    /// Indexed by the numeric value of PlayerVehicle, so UFOFromPluto (3) maps to 5 lives. None has
    /// no entry, and SetLives starts its loop one below it.
    /// </summary>
    public static readonly int[] PlayerVehicleLives = new int[] { 1, 2, 3, 5 };

    public enum PlayerVehicle
    {
        TheFatDragon = 0,
        HoverBoard = 1,
        StolenCape = 2,
        UFOFromPluto = 3,
        /// <summary>
        /// Implicitly 4, one past the last real vehicle; SetLives uses it as the vehicle count.
        /// </summary>
        None
    }
    /// <summary>
    /// Read from PlayerPrefs on every Restart, defaulting to TheFatDragon (0).
    /// </summary>
    public static PlayerVehicle Vehicle { get; private set; }
    /// <summary>
    /// Set by SetLives on Restart and decremented by Stop on every hit or alcohol run-out.
    /// </summary>
    public static int Lives { get; private set; }

    private const bool IsBridgeCameraEnabled = false;
    /// <summary>
    /// When true, entering or leaving the rooster form shifts stationaryYPos by CameraDeltaY, and
    /// UpdateMoving shifts the following camera by the same amount.
    /// </summary>
    public bool IsFlyMode = true;

    public enum ViewType
    {
        FirstPerson,
        ThirdPerson
    }
    ViewType view;
    /// <summary>
    /// Reads and writes through the static Instance, so it only works after Awake has run.
    /// </summary>
    public static ViewType PersonView
    {
      get
      {
        return PersonController.Instance.view;
      }
      set
      {
        PersonController.Instance.view = value;
      }
    }
    private GameObject currentCharacter;
    public GameController gameController;
    public Transform person;
    public Camera followingCamera;
    public Camera personCamera;
    public InputController inputController;
    /// <summary>
    /// UpdateInput clears both flags before setting one, so at most one of movingUp and movingDown
    /// is true at a time.
    /// </summary>
    private bool movingUp = false;
    private bool movingDown = false;
    public bool IsRooster { get; private set; }
    private bool IsVerticalMotion { get { return movingUp || movingDown; } }
    private const float turningDelay = 1f;
    public TerrainController terrainController;
    public float forwardMinMovingSpeed;
    public float forwardMaxMovingSpeed;
    public float speedIncreasingTime;
    public float asideMovingSpeed;
    /// <summary>
    /// Lane n puts the person at local x = n * stripeWidth; for example, stripeWidth 2 and
    /// CurrentStripe -1 give x = -2.
    /// </summary>
    public float stripeWidth;
    public int minStripe;
    public int maxStripe;
    public int CurrentStripe { get; private set; }
    /// <summary>
    /// UpdateMoving multiplies the person's local x by this to get the following camera's local x,
    /// so the camera trails lane changes by a fraction.
    /// </summary>
    public float followingCameraCoeficient;
    public float movingUpTime;      //in seconds
    public float movingDownTime;    //in seconds
    public float movingUpAltitude;      //in meters
    public float movingDownAltitude;    //in meters
    public float movingUpXRotation;
    public float movingDownXRotation;
    public float collideRadius;

    public AudioClip magnetSound;
    public AudioClip tigerPowerSound;
    public AudioClip bottleHugeSound;
    public AudioClip roosterSound;
    /// <summary>
    /// Resting height that vertical arcs start from and return to. UpdateInput resyncs it to the
    /// person's height whenever no arc is running, and UpdateWormHole shifts it when the form
    /// changes.
    /// </summary>
    private float stationaryYPos;
    public Vector3 StationaryPosition
    {
        get
        {
            return new Vector3(Person.position.x, this.stationaryYPos, Person.position.z);
        }
    }
    public Transform flashTexture;

    [System.Serializable]
    public class SpecialEffectsInfo 
    {
        public SpecialEffect MagnetEffect;
        public SpecialEffect ShieldEffect;
        public SpecialEffect WineBoosterEffect;

        public Transform RebirthEffect;
    }

    public SpecialEffectsInfo specialEffects;

    private Vector3 ForwardMovingDirection
    {
        get { return transform.forward; }
    }
    private Vector3 RightMovingDirection
    {
        get { return transform.right; }
    }

    private bool IsRightWall
    {
        get { return IsWall(transform.right); }
    }
    private bool IsLeftWall
    {
        get { return IsWall(-transform.right); }
    }
    private bool IsForwardWall
    {
        get { return IsWall(CurrentMovingDirection); }
    }

    public float alcoholDecSpeed;
    public GUIText alcoholText;

    /// <summary>
    /// Clamped to 100 only at the start of UpdateAlcohol, so a bottle can push it above 100 until
    /// the next frame.
    /// </summary>
    public float Alcohol { get; private set; }

    void RefreshAlcohol()
    {
        Alcohol = 100;
    }

    private TerrainPart lastTerrainPart;
    private bool terrainPartChanged = false;
    public TerrainPart CurrentTerrainPart
    {
        // Casts from 3 units below the person straight down for 20 units. The last floor hit in
        // the returned array wins. When nothing is hit it falls back to the previous part, which
        // is null before the first hit. Every read also resets terrainPartChanged and may update
        // lastTerrainPart, so reading it twice in a frame can report different change states.
        get
        {
            Vector3 downVector = Vector3.down;
            Ray ray = new Ray(Person.position - Person.up * 3, downVector);
            Debug.DrawLine(Person.position - Person.up * 3, Person.position + downVector * 20, Color.white);
            TerrainPart result = null;
            RaycastHit[] hits = Physics.RaycastAll(ray, 20);
            foreach (RaycastHit hit in hits)
            {
                if (Floor.IsFloor(hit.collider.gameObject))
                {
                    result = hit.collider.GetComponent<TerrainPart>();
                }
            }

            terrainPartChanged = false;
            if (result != null)
            {
                if (result != lastTerrainPart)
                {
                    terrainPartChanged = true;
                    lastTerrainPart = result;
                }
            }
            else
            {
                result = lastTerrainPart;
            }

            return result;
        }
    }

    public float CurrentTerrainPartPercent
    {
        get
        {
            // Local z over 4, so a local z of 2 gives 0.5. UpdateMoving scales the part's
            // curvature by this to yaw the player along curved pieces.
            return transform.localPosition.z / 4.0f;
        }
    }

    /// <summary>
    /// Static, so every instance shares it. Stop sets it at game over and Restart clears it; while
    /// it is set, Update only animates the fall.
    /// </summary>
    public static bool stopped = false;

    private bool IsCurrentTerrainPartChanged
    {
        get
        {
            if (terrainPartChanged)
            {
                return true;
            }
            else
            {
                if (currTerrainPart != lastTerrainPart)
                {
                    return true;
                }
            }
            return false;
        }
    }

    private Vector3 CurrentMovingDirection { get; set; }
    private Vector3 CurrentLookingDirection { get; set; }

    /// <summary>
    /// Only the nearest hit within collideRadius counts, so a non-wall collider in front hides a
    /// wall behind it.
    /// </summary>
    private bool IsWall(Vector3 direction)
    {
        Ray ray = new Ray(Person.position, direction);

        Debug.DrawLine(Person.position, Person.position + direction * collideRadius, Color.red);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, collideRadius))
        {
            if (Wall.IsWall(hit.collider.gameObject))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsFirstPerson
    {
        get
        {
            return view == ViewType.FirstPerson;
        }
    }

    public Transform Person
    {
        get
        {
            return person;
        }
    }

    /// <summary>
    /// Looked up by name on every access, as are the model, renderer and animation chains below.
    /// CharacterRenderer takes the second child (index 1) of the inner model holder.
    /// </summary>
    public Transform Character
    {
        get
        {
            return person.FindChild("Character");
        }
    }

    private void SetCharacterVisibility(bool visibility)
    {
        CharacterRenderer.enabled = visibility;
    }

    private Transform CharacterModel
    {
        get
        {
            return Character.FindChild("Holder").GetChild(0);
        }
    }
    public Transform CharacterModelInnerHolder
    {
        get
        {
            return CharacterModel.FindChild("ModelHolder").GetChild(0);
        }
    }
    public Renderer CharacterRenderer
    {
        get
        {
            return CharacterModelInnerHolder.GetChild(1).renderer;
        }
    }

    private Animation CharacterAnimation
    {
        get
        {
            return CharacterModelInnerHolder.GetComponent<Animation>();
        }
    }

    public static Camera CurrentCamera
    {
        get
        {
            // Picks the camera by the current view, so callers get whichever camera UpdateCamera
            // has enabled.
            if (Instance.IsFirstPerson)
            {
                return Instance.personCamera;
            }
            else
            {
                return Instance.followingCamera;
            }
        }
    }

    public static Vector3 PlayerPosition
    {
        get
        {
            return Instance.Person.transform.position;
        }
    }

    private float Acceleration
    {
        get
        {
            // Constant acceleration of the speed ramp; for example, min 10, max 20 and ramp time
            // 50 give 0.2 per second squared.
            return (forwardMaxMovingSpeed - forwardMinMovingSpeed) / speedIncreasingTime;
        }
    }
    private float ZPosition(float time)
    {
        // Distance covered after time seconds. During the ramp it uses s = v0*t + a*t^2/2; after
        // the ramp it is the distance at the ramp's end plus max speed times the extra time. With
        // the numbers above, t = 50 gives 500 + 250 = 750, and t = 60 gives 750 + 200 = 950.
        if (time < speedIncreasingTime)
        {
            return forwardMinMovingSpeed * time + Mathf.Pow(time, 2) * Acceleration / 2;
        }
        else
        {
            return forwardMinMovingSpeed * speedIncreasingTime + Mathf.Pow(speedIncreasingTime, 2) * Acceleration / 2
                + forwardMaxMovingSpeed * (time - speedIncreasingTime);
        }
    }

    private float TerrainPartPosition(float time)
    {
        float z = ZPosition(time);
        // Terrain pieces are treated as 8 units long here, so a distance of 950 is 118.75 pieces.
        const float terrainPartZSize = 8;
        return z / terrainPartZSize;
    }

    public float TerrainPartPositionRelative(float pos0, float time0, float time)
    {
        // Shifts a known piece position pos0, observed at time0, by the number of pieces covered
        // between time0 and time.
        return pos0 + TerrainPartPosition(time) - TerrainPartPosition(time0);
    }

    public float SpeedAtTime(float time)
    {
        // Time derivative of ZPosition, and the same ramp that ForwardMovingSpeed computes from
        // the game start.
        if (time < speedIncreasingTime)
        {
            return forwardMinMovingSpeed + (forwardMaxMovingSpeed - forwardMinMovingSpeed) * (time / speedIncreasingTime);
        }
        else
        {
            return forwardMaxMovingSpeed;
        }
    }

    public float TimeAtZ(float z)
    {
        // Inverse of ZPosition. The first branch solves the quadratic of the ramp phase, which
        // requires forwardMaxMovingSpeed > forwardMinMovingSpeed because it divides by
        // Acceleration. The second solves the linear phase. With the numbers above, z = 950 gives
        // (950 - 250 + 50*10) / 20 = 60 seconds.
        float zin = ZPosition(speedIncreasingTime);
        if (z < zin)
        {
            return (Mathf.Sqrt(Mathf.Pow(forwardMinMovingSpeed, 2) + 2 * Acceleration * z) - forwardMinMovingSpeed) / Acceleration;
        }
        else
        {
            return (z - Acceleration * Mathf.Pow(speedIncreasingTime, 2) / 2 + speedIncreasingTime * (forwardMaxMovingSpeed - forwardMinMovingSpeed)) / forwardMaxMovingSpeed;
        }
    }

    /// <summary>
    /// Set in Awake; the static properties and other classes reach the controller through it.
    /// </summary>
    public static PersonController Instance;

    void Awake()
    {
        Instance = this;
    }

    private BoxCollider boxCollider;
    private Rigidbody rigid;

    private Vector3 followingCameraStartPos;
    private Vector3 followingCameraStartRot;
    private BlinkingRenderer blink;

    [HideInInspector]
    public TerrainPart currTerrainPart;
    private float gameStartTime;
    private float movingSpeed;

    // Use this for initialization
    void Start()
    {
        // Tuning values are copied from the properties singletons, replacing any inspector values
        // on this component.
        magnetSound = SoundsProperties.Instance.magnetSound;
        tigerPowerSound = SoundsProperties.Instance.tigerPowerSound;
        bottleHugeSound = SoundsProperties.Instance.bottleHugeSound;
        roosterSound = SoundsProperties.Instance.roosterSound;

        rebirthAudio = SoundsProperties.Instance.rebirthAudio;

        forwardMinMovingSpeed = SpeedProperties.Instance.forwardMinMovingSpeed;
        forwardMaxMovingSpeed = SpeedProperties.Instance.forwardMaxMovingSpeed;
        speedIncreasingTime = SpeedProperties.Instance.speedIncreasingTime;
        movingUpTime = SpeedProperties.Instance.movingUpTime;
        movingDownTime = SpeedProperties.Instance.movingDownTime;
        movingUpAltitude = SpeedProperties.Instance.movingUpAltitude;
        movingDownAltitude = SpeedProperties.Instance.movingDownAltitude;
        movingUpXRotation = SpeedProperties.Instance.movingUpXRotation;
        movingDownXRotation = SpeedProperties.Instance.movingDownXRotation;

        CameraDeltaY = SpeedProperties.Instance.cameraDeltaY;

        minFallShifted = CharactersProperties.Instance.MinFallShifted;
        maxFallShifted = CharactersProperties.Instance.MaxFallShifted;

        followingCamera.transform.position = new Vector3(followingCamera.transform.position.x, SpeedProperties.Instance.CameraTransform.position.y,
            SpeedProperties.Instance.CameraTransform.position.z);
        followingCamera.transform.rotation = SpeedProperties.Instance.CameraTransform.rotation;
        Person.transform.position = SpeedProperties.Instance.PersonTransform.position;

        // A kinematic, gravity-free Rigidbody lets the trigger callbacks fire while the object is
        // moved by its transform rather than by physics.
        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(2f, 1.5f, 7f);
        rigid = gameObject.AddComponent<Rigidbody>();
        rigid.isKinematic = true;
        rigid.useGravity = false;

        // Offsets the inset by a full screen and makes it three screens wide and tall, so the
        // flash covers the whole view. It starts fully transparent.
        flashTexture.guiTexture.pixelInset = new Rect(-Screen.width, -Screen.height, Screen.width * 3, Screen.height * 3);
        flashTexture.guiTexture.color = new Color(1, 1, 1, 0);

        blink = Character.FindChild("Holder").gameObject.AddComponent<BlinkingRenderer>();
        blink.period = 0.5f;
        // Created disabled; Rebirth enables it for the length of the invulnerability window.
        blink.enabled = false;

        // Captured after the camera is placed above; UpdateMoving applies the bridge and rooster
        // offsets relative to these values each frame.
        followingCameraStartPos = followingCamera.transform.localPosition;
        followingCameraStartRot = followingCamera.transform.localRotation.eulerAngles;
    }

    private void SetLives()
    {
        // Walks from the highest vehicle down and takes the lives of the first one bought, so
        // owning HoverBoard and StolenCape gives 3. The result ignores which Vehicle is selected.
        // If nothing is bought, Lives keeps its previous value.
        for (int i = (int)PlayerVehicle.None - 1; i >= 0; i--)
        {
            bool isBought = StoreMenuController.IsVehicleBought((PlayerVehicle)i);
            if (isBought)
            {
                Lives = PlayerVehicleLives[i];
                break;
            }
        }
    }

    /// <summary>
    /// Resets every per-run flag and timer. It also creates the collider list and smoothing unit,
    /// which must exist before Update or a trigger callback runs.
    /// </summary>
    public void Restart()
    {
        movingUp = false;
        movingDown = false;
        stopped = false;
        terrainPartChanged = false;
        CurrentStripe = 0;

        collidersEntered = new List<Collider>();

        Vehicle = (PlayerVehicle)PlayerPrefs.GetInt("PlayerVehicle", 0);
        SetLives();


        gameStartTime = Time.time;

        RefreshAlcohol();

        alcoholIsOver = false;
        smashed = false;
        updateAnimation = true;

        IsRooster = false;

        bridgeCoefficient = new SmoothUnit(SmoothUnit.SmoothUnitType.Float, followingCameraSmoothRate);

        turning = 0;

        failed = false;

        flash = false;

        rebirth = false;

        nextVerticalMotion = 0;

        // Drops the terrain-piece parent that Update assigns each frame before the transforms are
        // reset.
        transform.parent = null;
        GetComponent<ResettableObject>().Restart();
        followingCamera.GetComponent<ResettableObject>().Restart();
        Person.GetComponent<ResettableObject>().Restart();

        // Must follow the ResettableObject resets so the resting height is read from the restored
        // person position.
        stationaryYPos = Person.position.y;

        SetFirstCameraPosition();
    }

    private void SetFirstCameraPosition()
    {
        // For every vehicle except the dragon, places the person camera 1.5 units below and 0.5
        // units behind the person's local position. The dragon keeps its existing camera
        // placement.
        if (Vehicle != PlayerVehicle.TheFatDragon)
        {
            Instance.personCamera.transform.localPosition = new Vector3(0, Instance.Person.localPosition.y - 1.5f, Instance.Person.localPosition.z - 0.5f);
        }
    }

    public float ForwardMovingSpeed
    {
        get
        {
            // k is the fraction of the ramp time elapsed since Restart. For example, 25 seconds
            // into a 50-second ramp from 10 to 20 gives k = 0.5 and a speed of 15.
            float k = (Time.time - gameStartTime) / speedIncreasingTime;
            if (k >= 1)
            {
                return forwardMaxMovingSpeed;
            }
            else
            {
                return forwardMinMovingSpeed + k * (forwardMaxMovingSpeed - forwardMinMovingSpeed);
            }
        }
    }

    private float SpeedCoefficient
    {
        get
        {
            // Grows from 1 at the start to sqrt(max/min), for example sqrt(20/10) ≈ 1.41. Turn,
            // jump and duck durations are divided by it so they shorten as speed rises.
            return Mathf.Sqrt(ForwardMovingSpeed / forwardMinMovingSpeed);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Runs before the stopped check so the fall clip is chosen on the frame the game ends.
        UpdateAnimation();

        if (stopped)
        {
            CharacterFallDown();
            return;
        }

        movingSpeed = ForwardMovingSpeed;

        UpdateWormHole();
        bool IsShield = IsPowerUp(PowerUp.PowerUpType.TigerClaw);

        currTerrainPart = CurrentTerrainPart;

        // Movement is done in the piece's local space. The object is reparented each frame and its
        // local x is zeroed, while lane offsets live on the Person child instead.
        CurrentMovingDirection = currTerrainPart.transform.forward;
        CurrentLookingDirection = CurrentMovingDirection;

        transform.parent = currTerrainPart.transform;

        transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);

        UpdateCamera();

        UpdateInput();
        UpdateMoving();
        UpdateAlcohol();

        UpdateSpecialEffects();

        if (flash)
        {
            flashTexture.guiTexture.color = new Color(1, 1, 1, flashMotion.AbstractVector.x);
        }
    }

    private void UpdateSpecialEffects()
    {
        specialEffects.MagnetEffect.SetEnabled(IsPowerUp(PowerUp.PowerUpType.GoldenStaff));
        specialEffects.ShieldEffect.SetEnabled(IsPowerUp(PowerUp.PowerUpType.TigerClaw));
        specialEffects.WineBoosterEffect.SetEnabled(IsPowerUp(PowerUp.PowerUpType.WineBooster));
    }

    public bool IsWormHole { get; private set; }
    /// <summary>
    /// On a change between the normal and rooster forms, it first ends any running arc so the
    /// person rests at stationaryYPos. It then swaps the character, shifts the rest height by
    /// CameraDeltaY in fly mode, snaps the person to it and reinitialises the bottles. IsRooster is
    /// then synced to the power-up state.
    /// </summary>
    private void UpdateWormHole()
    {
        IsWormHole = IsPowerUp(PowerUp.PowerUpType.WormHole);

        bool changeToRooster = !IsRooster && IsWormHole;
        bool changeToNormal = IsRooster && !IsWormHole;
        if (changeToRooster || changeToNormal)
        {
            StopVerticalMoving();
            if (changeToRooster)
            {
                GameController.Instance.ChangeCharacterOnScene(GameController.Instance.RoosterAnimation, false, null);
                this.stationaryYPos += IsFlyMode ? CameraDeltaY : 0;
            }
            else
            {
                GameController.Instance.ChangeCharacterOnScene(GameController.Instance.saveCharacterString, true, null);
                this.stationaryYPos -= IsFlyMode ? CameraDeltaY : 0;
            }
            this.Person.position = this.StationaryPosition;

            ObstaclesController.ReinitBottles();
        }

        IsRooster = IsWormHole;
    }

    public bool AlcoConsumptionZero { get; set; }
    public bool GodMode { get; set; }
    private void UpdateAlcohol()
    {
        // With consumption switched off, alcohol is held at 100 every frame.
        if (AlcoConsumptionZero)
        {
            RefreshAlcohol();
        }
        else
        {
            if (Alcohol > 100)
            {
                Alcohol = 100;
            }

            if (!PowerUp.IsPowerUpAttached(gameObject, PowerUp.PowerUpType.WormHole))
            {
                // Drains alcoholDecSpeed per second except while the worm hole is attached; at 5
                // per second a full 100 lasts 20 seconds.
                Alcohol -= alcoholDecSpeed * Time.deltaTime;
            }

            // Stop either spends a life and starts a rebirth, which refills alcohol, or ends the
            // game, which makes Update return early from then on.
            if (Alcohol <= 0)
            {
                alcoholIsOver = true;
                Stop();
            }
        }
        // Color.Lerp clamps its factor, so values above 100 show pure green and 50 shows the
        // midpoint between red and green.
        alcoholText.material.color = Color.Lerp(Color.red, Color.green, Alcohol / 100);
        alcoholText.text = string.Format("Alcohol: {0:0}%", Alcohol);
    }

    public bool IsPowerUp(PowerUp.PowerUpType type)
    {
        return PowerUp.IsPowerUpAttached(gameObject, type);
    }

    /// <summary>
    /// True when any power-up component is present, whatever its type.
    /// </summary>
    public bool IsPowerUp()
    {
        return gameObject.GetComponent<PowerUp>() != null;
    }

    /// <summary>
    /// Colliders already handled. This keeps a repeated enter from counting twice until
    /// OnTriggerExit removes the collider or a pickup handler removes it on collection.
    /// </summary>
    List<Collider> collidersEntered;

    bool IsTriggerEntered(Collider col)
    {
        return collidersEntered.Any((Collider col_) => { return col_ == col; });
    }

    bool flash = false;
    Motion flashMotion;
    /// <summary>
    /// The flash guard stops overlapping flashes. Update copies the motion's x value into the
    /// texture alpha, and the end handler hides the texture and clears the flag so a later flash
    /// can start.
    /// </summary>
    void ShowFlash()
    {
        if (flash)
        {
            return;
        }
        flash = true;
        flashTexture.gameObject.active = true;
        flashTexture.guiTexture.color = new Color(1, 1, 1, 1);

        flashMotion = Motion.AddMotion(gameObject,
            Motion.MotionType.Abstract, Motion.BehaviourType.FromTo,
            Motion.FunctionType.Linear, 1, 0, new Vector3(1, 0, 0), new Vector3(0, 0, 0));
        flashMotion.OnEnd += () =>
        {
            flash = false;
            flashTexture.gameObject.active = false;
        };
    }

    private int lastBottleIndex;

    private void OnTriggerEnter(Collider col)
    {
        if (IsTriggerEntered(col))
        {
            return;
        }
        collidersEntered.Add(col);

        Obstacle obstacle = Obstacle.ObstacleRecursively(col.gameObject);
        if (obstacle != null)
        {
            // A hit is survived if TigerClaw, WormHole or GodMode is active, or during a rebirth.
            // It is also survived if, in the first half of an arc, the obstacle can be passed that
            // way: moving up past Up or UpDown, or moving down past Down or UpDown.
            bool avoid = IsPowerUp(PowerUp.PowerUpType.TigerClaw) || IsPowerUp(PowerUp.PowerUpType.WormHole) || this.GodMode;
            bool avoidWayCorrect = IsVerticalMovingFirstHalf && (movingUp && (obstacle.AvoidWay == Obstacle.ObstacleAvoidWay.Up ||
                obstacle.AvoidWay == Obstacle.ObstacleAvoidWay.UpDown) || movingDown && (obstacle.AvoidWay == Obstacle.ObstacleAvoidWay.Down ||
                obstacle.AvoidWay == Obstacle.ObstacleAvoidWay.UpDown));
            if (!avoid && !avoidWayCorrect && !rebirth)
            {
                smashed = true;
                Stop();

                Dictionary<string, string> data = new Dictionary<string, string>();

                string[] obstacles = new string[] { "Obstacle", "Arc", "Dragon", "DragonRight", "DragonLeft",
          "Portal", "Alcohol", "Claw", "Bonus", "Bridge", "WineBooster", "GoldenStaff",
          "ArcLanterns", "DragonsFire", "PortalEnd", "ArcLeft", "ArcMiddle", "ArcRight"};

                data.Add("Obstacle", obstacles[(int)obstacle.Type]);
            }
        }
        else
        {
            // Pickups are identified by the collider's parent, and the parent is what goes back to
            // the pool.
            if (Obstacle.IsAlcohol(col.transform.parent.gameObject))
            {
                // A bottle taken exactly AlcoholPeriod pieces after the previous one continues the
                // sound sequence; otherwise a new one starts. For example, with a period of 3,
                // bottles on pieces 10 and 13 chain.
                if (CurrentTerrainPart.IndexNumber - lastBottleIndex == ObstaclesController.Instance.AlcoholPeriod)
                {
                    BottlesSoundsController.PlayNext();
                }
                else
                {
                    BottlesSoundsController.PlayNew();
                }
                lastBottleIndex = CurrentTerrainPart.IndexNumber;

                StatsController.Instance.ReportBottle(IsPowerUp(PowerUp.PowerUpType.WineBooster));

                Alcohol += BottleAlcohol;

                ObjectsPool.Pull(col.transform.parent);

                // Removed from the list because the pooled object can come back and must register
                // as new.
                collidersEntered.Remove(col);
            }
            else if (Obstacle.IsWineBooster(col.transform.parent.gameObject))
            {
                AudioController.PlaySound(bottleHugeSound);

                PowerUp.AttachPowerUp(gameObject, PowerUp.PowerUpType.WineBooster, null);

                ObjectsPool.Pull(col.transform.parent);
                collidersEntered.Remove(col);

                StatsController.Instance.ReportPowerUpTaken(PowerUp.PowerUpType.WineBooster);
            }
            else if (Obstacle.IsGoldenStaff(col.transform.parent.gameObject))
            {
                AudioController.PlaySound(magnetSound);

                PowerUp.AttachPowerUp(gameObject, PowerUp.PowerUpType.GoldenStaff, null);

                ObjectsPool.Pull(col.transform.parent);
                collidersEntered.Remove(col);

                StatsController.Instance.ReportPowerUpTaken(PowerUp.PowerUpType.GoldenStaff);
            }
            else if (Obstacle.IsPortal(col.transform.parent.gameObject))
            {
                AudioController.PlaySound(roosterSound);
                
                // The worm hole's duration is used to predict the piece index the player will
                // reach when it ends. Obstacle requests are cleared from the current piece over
                // that span plus 50, visible obstacles are hidden, and a PortalEnd is queued at
                // that index. For example, current 100 and end 140 pass a count of 90.
                float duration = PowerUp.AttachPowerUp(gameObject, PowerUp.PowerUpType.WormHole, ShowFlash);
                ShowFlash();

                int currentIndex = this.currTerrainPart.IndexNumber;
                int portalEndIndex = Mathf.FloorToInt(this.TerrainPartPosition(Time.time + duration - GameController.StartTime));
                ObstaclesController.RemoveObstacleRequests(currentIndex, portalEndIndex - currentIndex + 50);
                ObstaclesController.HideCurrentObstacles();
                ObstaclesController.AddObstacleRequest(Obstacle.ObstacleType.PortalEnd, null, portalEndIndex);

                StatsController.Instance.ReportPowerUpTaken(PowerUp.PowerUpType.WormHole);
            }
            else if (Obstacle.IsClaw(col.transform.parent.gameObject))
            {
                AudioController.PlaySound(tigerPowerSound);

                PowerUp.AttachPowerUp(gameObject, PowerUp.PowerUpType.TigerClaw, null);


                ObjectsPool.Pull(col.transform.parent);
                collidersEntered.Remove(col);

                StatsController.Instance.ReportPowerUpTaken(PowerUp.PowerUpType.TigerClaw);
            }
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (IsTriggerEntered(col))
        {
            collidersEntered.Remove(col);
        }
    }

    private void UpdateCamera()
    {
        if (IsFirstPerson)
        {
            followingCamera.enabled = false;
            personCamera.enabled = true;
        }
        else
        {
            followingCamera.enabled = true;
            personCamera.enabled = false;
        }
    }

    private int nextVerticalMotion;
    private int turning;
    private float turningTime;
    private float verticalMotionStartTime;
    private float verticalMotionTime;
    private float startingYPos;
    private float startingXRotation;
    private float deltaYPosFirstHalf;
    private float deltaYPosSecondHalf;
    private float deltaXRotationFirstHalf;
    private float deltaXRotationSecondHalf;

    private void UpdateInput()
    {
        // Between arcs the resting height follows wherever the person actually is.
        if (!IsVerticalMotion)
        {
            stationaryYPos = Person.position.y;
        }

        if (!IsRooster)
        {
            bool upInput = inputController.IsInput(InputController.InputType.SwipeUp);
            bool downInput = inputController.IsInput(InputController.InputType.SwipeDown);

            // A repeated swipe in the direction already moving is queued only in the second half
            // of the arc and replayed once it ends; a first-half repeat is dropped.
            if ((upInput && movingUp) || (downInput && movingDown))
            {
                if (IsVerticalMotion && !IsVerticalMovingFirstHalf)
                {
                    nextVerticalMotion = upInput ? 1 : -1;
                }
            }

            if (!IsVerticalMotion && nextVerticalMotion != 0)
            {
                if (nextVerticalMotion == 1)
                {
                    upInput = true;
                }
                else
                {
                    downInput = true;
                }
                nextVerticalMotion = 0;
            }

            // A swipe in a direction not already moving starts a new arc from the current height,
            // time and camera pitch.
            if ((downInput && !movingDown) || (upInput && !movingUp))
            {
                deltaYPosFirstHalf = 0;
                deltaXRotationFirstHalf = 0;
                verticalMotionStartTime = Time.time;
                startingYPos = Person.position.y;
                startingXRotation = personCamera.transform.localRotation.eulerAngles.x;
            }

            // On a reversal, the first-half delta is first set to the gap back to the rest height
            // and then increased by the new altitude below. The peak therefore lands at
            // stationaryYPos + altitude whatever the current height: from rest 10 at height 12,
            // the delta becomes -2 + altitude.
            if ((movingUp && downInput) || (movingDown && upInput))
            {
                movingUp = false;
                movingDown = false;
                deltaYPosFirstHalf = stationaryYPos - Person.position.y;
                deltaXRotationFirstHalf = startingXRotation - personCamera.transform.localRotation.eulerAngles.x;
            }

            if (downInput || upInput)
            {
                if (upInput && !movingUp)
                {
                    movingUp = true;
                    deltaYPosFirstHalf += movingUpAltitude;
                    deltaXRotationFirstHalf += movingUpXRotation;
                    deltaYPosSecondHalf = movingUpAltitude;
                    deltaXRotationSecondHalf = movingUpXRotation;
                    // Shortened by SpeedCoefficient; for example, a 1-second jump at a coefficient
                    // of 1.41 takes about 0.71 seconds.
                    verticalMotionTime = movingUpTime / SpeedCoefficient;
                }
                else if (downInput && !movingDown)
                {
                    movingDown = true;
                    deltaYPosFirstHalf += movingDownAltitude;
                    deltaXRotationFirstHalf += movingDownXRotation;
                    deltaYPosSecondHalf = movingDownAltitude;
                    deltaXRotationSecondHalf = movingDownXRotation;
                    verticalMotionTime = movingDownTime / SpeedCoefficient;
                }
            }
        }

        bool rightInput = inputController.IsInput(InputController.InputType.SwipeRight);
        bool leftInput = inputController.IsInput(InputController.InputType.SwipeLeft);
        // A right swipe wins if both are reported. Swipes that would leave the
        // minStripe..maxStripe range are ignored.
        if (rightInput && CurrentStripe < maxStripe)
        {
            Turn(true);
        }
        else if (leftInput && CurrentStripe > minStripe)
        {
            Turn(false);
        }


        // Both branches set the same durations, because UpAnimationDuration updates the jump and
        // bend clips together.
        if (movingUp)
        {
            UpAnimationDuration();
        }
        else if (movingDown)
        {
            UpAnimationDuration();
        }
    }

    private void Turn(bool right)
    {
        // The lane index changes at once, while Person slides to the new x over turningTime; a
        // swipe during a turn starts a new motion toward the newer lane.
        CurrentStripe += right ? 1 : -1;

        turning = right ? 1 : -1;

        // asideMovingSpeed is in lanes per second; 4 at a coefficient of 1 gives a 0.25-second
        // turn.
        turningTime = 1 / (asideMovingSpeed * SpeedCoefficient);


        Tools.SetAnimationDuration(CharacterAnimation, "right", turningTime);
        Tools.SetAnimationDuration(CharacterAnimation, "left", turningTime);

        Motion motion = Motion.AddMotion(Person.gameObject,
            Motion.MotionType.Position, Motion.BehaviourType.To,
            Motion.FunctionType.Smooth, turningTime, 0, new Vector3(CurrentStripe * stripeWidth, 0, 0), Vector3.zero,
            true, false, false, true, false);
        motion.OnEnd += () =>
        {
            turning = 0;
        };
    }

    private void UpAnimationDuration()
    {
        // Shares the turningTime field with Turn, so the value written here replaces the last turn
        // duration.
        turningTime = 1 + 1 / (asideMovingSpeed * SpeedCoefficient);
        Tools.SetAnimationDuration(CharacterAnimation, "bend", turningTime);
        Tools.SetAnimationDuration(CharacterAnimation, "jump", turningTime);
    }

    SmoothUnit bridgeCoefficient;

    public float bridgeCameraAltitude;
    public float bridgeCameraRotation;
    public int followingCameraSmoothRate;
    private float FlyModeYFolowingCameraPosition = -5.8f;
    private float RoadRunModeYFolowingCameraPosition = -12.8f;
    private float CameraDeltaY = -7f;
    private const float RoosterDeltaY = -7;
    private const float RoosterDeltaX = 2;


    public float bridgeCameraDistance = 5f;
    void UpdateMoving()
    {
        transform.localPosition += Vector3.forward * movingSpeed * Time.deltaTime;

        // Only zero is ever fed in, so the smoothed bridge coefficient settles at 0 and the bridge
        // camera offsets fade out.
        bridgeCoefficient.Add(0f);

        float coefficient = bridgeCoefficient.GetSmoothFloat();
        followingCamera.transform.localPosition = followingCameraStartPos + Vector3.up * (bridgeCameraAltitude * coefficient + ((this.IsRooster && this.IsFlyMode) ? this.CameraDeltaY : 0));
        followingCamera.transform.localRotation = Quaternion.Euler(followingCameraStartRot + Vector3.right * bridgeCameraRotation * coefficient);

        // Yaws by the piece's curvature scaled by progress along it: curvature 30 at progress 0.5
        // turns the player by -15 degrees.
        transform.LookAt(transform.position + CurrentLookingDirection);

        Vector3 rotation = new Vector3(0, -this.CurrentTerrainPartPercent * currTerrainPart.curvature, 0);

        transform.Rotate(rotation);

        // Subtracting (0, -0.5, 1.5) puts the box 0.5 above and 1.5 behind the person's local
        // position.
        boxCollider.center = Person.transform.localPosition - new Vector3(0f, -0.5f, 1.5f);

        UpdateVerticalMoving();

        // The left side is read before the getter updates lastTerrainPart, so this is true when
        // the forward step made this frame has carried the ray onto a different piece.
        if (lastTerrainPart.IndexNumber != this.CurrentTerrainPart.IndexNumber)
        {
            StatsController.Instance.ReportDistance(1);

            if (Vehicle == PlayerVehicle.TheFatDragon)
            {
                StatsController.Instance.ReportDistanceOnDragon(1);
            }
        }

        // Once no turn motion is running, the lane x is forced to the exact lane position.
        if (turning == 0)
        {
            Person.localPosition = new Vector3(CurrentStripe * stripeWidth, Person.localPosition.y, Person.localPosition.z);
        }
        followingCamera.transform.localPosition = new Vector3(Person.localPosition.x * followingCameraCoeficient,
            followingCamera.transform.localPosition.y, followingCamera.transform.localPosition.z);
    }

    /// <summary>
    /// Added per bottle; three bottles from 50 reach 110 and are capped back to 100 on the next
    /// UpdateAlcohol.
    /// </summary>
    public const float BottleAlcohol = 20;

    bool failed;
    private Vector3 fallPosition;
    private Vector3 smoothFall;
    private float minFallShifted;
    private float maxFallShifted;
    /// <summary>
    /// Starting SmoothDamp velocity for the fall; its x is flipped when the fall goes left.
    /// </summary>
    private Vector3 fallVelocity = new Vector3(0.5f, 0, 5);
    float fallTime = 0.5f;

    void CharacterFallDown()
    {
        // The target is picked once per run: a random sideways offset within the character's
        // range, a fixed height of 3.75 and the current z. Each later frame SmoothDamps toward it
        // over about fallTime while the following camera keeps looking at the person.
        if (!failed)
        {
            failed = true;
            if (Tools.RandomBool)
            {
                fallPosition.x = person.transform.position.x + Random.Range(minFallShifted, maxFallShifted);
            }
            else
            {
                fallPosition.x = person.transform.position.x - Random.Range(minFallShifted, maxFallShifted);
                fallVelocity.x *= -1;
            }
            fallPosition.y = 3.75f;
            fallPosition.z = person.transform.position.z;
        }

        if (failed)
        {
            smoothFall.x = Mathf.SmoothDamp(person.transform.position.x, fallPosition.x, ref fallVelocity.x, fallTime);
            smoothFall.y = Mathf.SmoothDamp(person.transform.position.y, fallPosition.y, ref fallVelocity.y, fallTime);
            smoothFall.z = Mathf.SmoothDamp(person.transform.position.z, fallPosition.z, ref fallVelocity.z, fallTime);
            person.transform.position = new Vector3(smoothFall.x, smoothFall.y, smoothFall.z);
            followingCamera.transform.LookAt(person.transform);
        }
    }

    /// <summary>
    /// Fraction of the arc's duration at which the peak is reached; it must lie strictly between 0
    /// and 1, because both branches below divide by it or by 1 minus it.
    /// </summary>
    public float verticalMovingExtremalShift = 0.5f;

    private float VerticalMovingTimeCoefficient
    {
        get
        {
            // Piecewise-linear remap of elapsed time so that the shift maps to 0.5. With a shift
            // of 0.3, raw 0.3 gives 0.5, raw 0.65 gives 0.5 + 0.35 * 0.5 / 0.7 = 0.75, and raw 1
            // gives 1.
            float value = (Time.time - verticalMotionStartTime) / verticalMotionTime;
            if (value < verticalMovingExtremalShift)
            {
                value *= 0.5f / verticalMovingExtremalShift;
            }
            else
            {
                value = 0.5f + (value - verticalMovingExtremalShift) * 0.5f / (1 - verticalMovingExtremalShift);
            }
            return value;
        }
    }

    private bool IsVerticalMovingFirstHalf
    {
        get
        {
            return VerticalMovingTimeCoefficient < 0.5f;
        }
    }

    void UpdateVerticalMoving()
    {
        if (!IsVerticalMotion)
        {
            return;
        }

        float resultXRotation = startingXRotation;

        // The first half rises from the arc's starting height and the second half falls toward the
        // rest height. Both meet at the peak because starting height plus first delta equals rest
        // height plus second delta.
        float resultYPos = IsVerticalMovingFirstHalf ? startingYPos : stationaryYPos;
        if (VerticalMovingTimeCoefficient < 1)
        {
            if (movingUp)
            {
                // The shape factor 1 - |2c - 1|^n is 0 at both ends and 1 at the peak. Up uses n =
                // 2 and down uses n = 3, so at c = 0.25 up gives 0.75 and down gives 0.875.
                resultYPos += (IsVerticalMovingFirstHalf ? deltaYPosFirstHalf : deltaYPosSecondHalf) * (-Mathf.Pow(Mathf.Abs((2 * VerticalMovingTimeCoefficient) - 1), 2) + 1);
                resultXRotation += (IsVerticalMovingFirstHalf ? deltaXRotationFirstHalf : deltaXRotationSecondHalf) * (-Mathf.Pow(Mathf.Abs((2 * VerticalMovingTimeCoefficient) - 1), 2) + 1);
            }
            else if (movingDown)
            {
                resultYPos += (IsVerticalMovingFirstHalf ? deltaYPosFirstHalf : deltaYPosSecondHalf) * (-Mathf.Pow(Mathf.Abs((2 * VerticalMovingTimeCoefficient) - 1), 3) + 1);
                resultXRotation += (IsVerticalMovingFirstHalf ? deltaXRotationFirstHalf : deltaXRotationSecondHalf) * (-Mathf.Pow(Mathf.Abs((2 * VerticalMovingTimeCoefficient) - 1), 3) + 1);
            }

            Person.position = new Vector3(Person.position.x, resultYPos, Person.position.z);
            personCamera.transform.localRotation = Quaternion.Euler(resultXRotation, personCamera.transform.localRotation.eulerAngles.y, personCamera.transform.localRotation.eulerAngles.z);
        }
        else
        {
            // Once the arc is finished, the flags are cleared and height and pitch snap back to
            // their rest values so no rounding drift remains.
            movingUp = false;
            movingDown = false;
            Person.position = new Vector3(Person.position.x, stationaryYPos, Person.position.z);
            personCamera.transform.localRotation = Quaternion.Euler(startingXRotation,
                personCamera.transform.localRotation.eulerAngles.y, personCamera.transform.localRotation.eulerAngles.z);
        }
    }

    void StopVerticalMoving()
    {
        // Pretending the arc began two durations ago gives a raw time of 2, which maps to at least
        // 1 for any shift, so the finishing branch runs at once. It does nothing when no arc is
        // running.
        verticalMotionStartTime = Time.time - 2f * verticalMotionTime;
        UpdateVerticalMoving();
    }

  
    bool updateAnimation = true;

    private void UpdateAnimation()
    {
        if (!updateAnimation)
        {
            return;
        }

        // Stop's call to Rebirth clears smashed and alcoholIsOver before the next frame, so these
        // branches normally run only after the last life is lost. They then freeze animation
        // updates until Restart.
        if (smashed)
        {
            CharacterAnimation.CrossFade("fallBoth");
            updateAnimation = false;
        }
        else if (alcoholIsOver)
        {
            CharacterAnimation.CrossFade("fall");
            updateAnimation = false;
        }
        else if (IsVerticalMotion)
        {
            if (movingUp)
            {
                CharacterAnimation.CrossFade("jump");
            }
            if (movingDown)
            {
                CharacterAnimation.CrossFade("bend");
            }
        }
        else
        {
            if (turning != 0)
            {
                CharacterAnimation.CrossFade(turning == 1 ? "right" : "left");
            }
            else
            {
                CharacterAnimation.CrossFade("flying");
            }
        }




    }

    bool rebirth = false;

    public AudioClip rebirthAudio;

    bool alcoholIsOver = false;

    private const float RebirthTime = 4f;

    /// <summary>
    /// Refills alcohol and starts a 4-second window in which obstacles are ignored and the
    /// character blinks. The guard stops a second rebirth from stacking another timer.
    /// </summary>
    void Rebirth()
    {
        if (rebirth)
        {
            return;
        }

        rebirth = true;

        RefreshAlcohol();

        smashed = false;
        alcoholIsOver = false;

        ShowRebirthEffect();
        blink.enabled = true;

        Waiter waiter = gameObject.AddComponent<Waiter>();

        waiter.WaitingTime = RebirthTime;
        waiter.OnEnd += () =>
        {
            rebirth = false;
            blink.enabled = false;
        };
    }

    void ShowRebirthEffect()
    {
        // The effect takes its x and z from the SpecialEffects child and its y from the terrain
        // controller's height relative to this object.
        Vector3 relativePos = Character.FindChild("SpecialEffects").localPosition;
        float relativeYPosition = transform.InverseTransformPoint(TerrainController.Instance.transform.position).y;
        Transform effect = (Transform)Object.Instantiate(specialEffects.RebirthEffect);
        effect.parent = Character;
        effect.rotation = Quaternion.identity;
        effect.localPosition = new Vector3(relativePos.x, relativeYPosition, relativePos.z);
    }

    public bool smashed = false;

    void Stop()
    {
        // Every hit or alcohol run-out costs a life. With lives left the player is reborn;
        // otherwise the game stops, running motions on both objects are removed, and the game
        // controller is told the game is over.
        Lives--;
        if (Lives > 0)
        {
            AudioController.PlaySound(rebirthAudio);
            Rebirth();
        }
        else
        {
            stopped = true;
            Motion.RemoveMotions(gameObject);
            Motion.RemoveMotions(Person.gameObject);

            Debug.Log("Game over!");

            gameController.GameOver();
        }
    }

    void OnGUI()
    {
        if (Debug.isDebugBuild)
        {
        }
    }
}
