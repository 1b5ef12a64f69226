using UnityEngine;

public class SpeedProperties : MonoBehaviour
{
	public static SpeedProperties Instance { get; private set; }

	public float forwardMinMovingSpeed;
	public float forwardMaxMovingSpeed;

	public float speedIncreasingTime;//in seconds

	public float obstaclesFreqFrequence;// delta of time when frequence change
	public float obstaclesFreqMin;
	public float obstaclesFreqMax;
	public float obstaclesFreqChangeCoefficient;

	public float doubleStripeFreqFrequence;// delta of time when frequence change
	public float doubleStripeFreqMin;
	public float doubleStripeFreqMax;
	public float doubleStripeFreqChangeCoefficient;

	public float movingUpTime; 			// time for movement up
	public float movingDownTime;		// time for movement down
	public float movingUpAltitude;		// altitude for up
	public float movingDownAltitude;	// altitude for down
	public float movingUpXRotation;		// angle for up
	public float movingDownXRotation;	// angle for down

	public float cameraDeltaY;

	public Transform CameraTransform;
	public Transform PersonTransform;

	#region MonoBehaviour implementation
	void Awake ()
	{
		// Set in Awake so other scripts can read these values from Start. Reading them from
		// another Awake depends on script execution order.
		Instance = this;
	}
	
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	#endregion
}
