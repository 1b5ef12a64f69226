using System.Collections.Generic;
using UnityEngine;

public class EnvironmentProperties : MonoBehaviour
{
    public static EnvironmentProperties Instance { get; private set; }
    /// <summary>
    /// BuildingsController.Start replaces its own list with this one.
    /// </summary>
    public List<BuildingsController.Environment> environments;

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
