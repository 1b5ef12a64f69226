/*
 * Publishes the inspector-assigned normal and survival skybox materials through a static Instance
 * set in Awake.
 */
using UnityEngine;

public class SkyboxesProperties : MonoBehaviour
{
	public static SkyboxesProperties Instance { get; private set; }

	//specify materials for skyboxes
	public Material normalSkybox;
	public Material survivalSkybox;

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
