using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the obstacle list. Awake sets Instance, and the last instance to wake wins.
/// </summary>
public class HidrancesProperties : MonoBehaviour
{
	public List<Obstacle> obstacles;
	public static HidrancesProperties Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
