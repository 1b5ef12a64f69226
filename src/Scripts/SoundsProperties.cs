/*
 * Holds the inspector-assigned audio clips for effects, background music per mode and buttons.
 * Awake publishes the component as the static Instance, so other scripts can read the clips from
 * Start onward.
 */
using UnityEngine;

public class SoundsProperties : MonoBehaviour
{
	public static SoundsProperties Instance { get; private set; }

	//specify sounds which are located for sound manager
	//effects
	public AudioClip magnetSound;
	public AudioClip tigerPowerSound;
	public AudioClip bottleHugeSound;
	public AudioClip roosterSound;
	public AudioClip rebirthAudio;
	public AudioClip bottlesSound;
	public AudioClip highscoreSound;

	//background music
	public AudioClip sceneMusicNormal;
	public AudioClip sceneMusicSurvival;	

	//buttons
	public AudioClip buttonsSound;

	#region MonoBehaviour implementation
	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}
	#endregion
}
