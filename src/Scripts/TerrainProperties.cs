/*
 * Inspector-set terrain and road settings published through a static Instance from Awake.
 * TerrainController copies them in its own Awake.
 */
using UnityEngine;

public class TerrainProperties : MonoBehaviour
{
	public static TerrainProperties Instance { get; private set; }

	//terrain
	public float destroyingDistance;
	public int curveParts;
	public int straightParts;
	public bool straight;

	public Texture2D roadTexture;
	public Vector2 roadTextureScale;
	public Color roadMaterialColor;
	public float roadWidth;
	public float roadAngle;
	
	public bool curve = true;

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
