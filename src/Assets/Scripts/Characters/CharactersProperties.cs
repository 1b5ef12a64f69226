/*
 * Holds scene references to the character animation objects and two fall shift limits, reachable
 * through Instance once Awake has run.
 */
using UnityEngine;

public class CharactersProperties : MonoBehaviour {
	public static CharactersProperties Instance { get; private set; }

	public GameObject TheFatDragonAnimation;
    public GameObject HoverBoardAnimation;
    public GameObject StolenCapeAnimation;

    public GameObject UFOFromPlutoAnimation;
    public GameObject RoosterAnimation;
	
	/// <summary>
	/// Hidden from the inspector; 3 and 6 are the field defaults.
	/// </summary>
	[HideInInspector] public float MinFallShifted = 3f;
	[HideInInspector] public float MaxFallShifted = 6f;

	void Awake() {
		Instance = this;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
