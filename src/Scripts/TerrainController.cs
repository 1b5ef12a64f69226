/*
 * Builds an endless road from two pooled template pieces, a curved one and a straight one, each a
 * flat trapezoid mesh. Awake copies settings from TerrainProperties and creates and pools the
 * templates, and Restart places the first piece at the origin. Each frame, new pieces are chained
 * onto the last one while it lies within 300 units of the person, and runs of curved and straight
 * pieces alternate. The oldest pieces go back to the pool once they are behind the person, unseen
 * and far away. Every placed piece triggers obstacle and roadside building generation.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerrainController : MonoBehaviour
{
	public PersonController personController;

	//generator
	public const float RoadPartHalfLenght = 4; //Hackish use this variable for all roadparts
	public float destroyingDistance;
	public int curveParts;
	public int straightParts;
	public bool straight;
	/// <summary>
	/// Placed pieces in path order: index 0 is the oldest and is removed first, and new pieces
	/// attach to the last one.
	/// </summary>
	private List<TerrainPart> generatedTerrainParts;
	
	private int partsGenerated;
	private int nextPartDirectionChange;

	//terrain
	private float fieldOfView =300;
	public static TerrainController Instance;

	//Road part
	public Texture2D roadTexture;
	public Vector2 roadTextureScale;
	public Color roadMaterialColor;
	public float roadWidth;
	public float roadAngle;
	/// <summary>
	/// Scratch values written by CreateRoadMesh: road width, half-length, and the complement of the
	/// edge angle in radians.
	/// </summary>
	private float w;
	private float h;
	private float b;
	public bool curve = true;

	private Vector3 nextPartLocalPos;
	/// <summary>
	/// Value of partsGenerated at the last curve/straight switch; run lengths are measured from it.
	/// </summary>
	private int lastCurveSwitched;

	public TerrainPart LastPart
	{
		get
		{
			// Null before Restart or while the list is empty.
			if (generatedTerrainParts == null || generatedTerrainParts.Count == 0)
				return null;
			return generatedTerrainParts[generatedTerrainParts.Count - 1];
		}
	}

	public TerrainPart FirstPart
	{
		get
		{
			if (generatedTerrainParts == null || generatedTerrainParts.Count == 0)
				return null;
			return generatedTerrainParts[0];
		}
	}

	/// <summary>
	/// Templates that the pool copies for every placed piece; the templates themselves stay
	/// inactive.
	/// </summary>
	private TerrainPart TerrainForwardCurve { get; set; }
	private TerrainPart TerrainForwardStraight { get; set; }

	#region MonoBehavoiur implementation

	void Awake()
	{
		Instance = this;
		// Needs TerrainProperties.Instance to be set already.
		destroyingDistance = TerrainProperties.Instance.destroyingDistance;
		curveParts = TerrainProperties.Instance.curveParts;
		straightParts = TerrainProperties.Instance.straightParts;
		straight = TerrainProperties.Instance.straight;
		
		//Road
		roadTexture = TerrainProperties.Instance.roadTexture;
		roadTextureScale = TerrainProperties.Instance.roadTextureScale;
		roadMaterialColor = TerrainProperties.Instance.roadMaterialColor;
		roadWidth = TerrainProperties.Instance.roadWidth;
		roadAngle = TerrainProperties.Instance.roadAngle;
		curve = TerrainProperties.Instance.curve;
		
		TerrainForwardCurve = GenerateCurveTerrainPart("RoadPartCurve", roadAngle);
		TerrainForwardStraight = GenerateCurveTerrainPart("RoadPartStraight", 0);
		ObjectsPool.Instance.AddPoolElement(new ObjectsPool.PoolElement { obj = TerrainForwardCurve.transform, count = 100 });
		TerrainForwardCurve.gameObject.active = false; // Workaround
		ObjectsPool.Instance.AddPoolElement(new ObjectsPool.PoolElement { obj = TerrainForwardStraight.transform, count = 100 });
		TerrainForwardStraight.gameObject.active = false; // Workaround
	}

	void Start()
	{
	}

	/// <summary>
	/// Must run before the first Update, because the generation loop reads LastPart.transform. It
	/// also restarts IndexNumber at 0.
	/// </summary>
	public void Restart()
	{
		generatedTerrainParts = new List<TerrainPart>();
		partsGenerated = 0;
		lastCurveSwitched = 0;
		GenerateTerrainPart();
	}

	private TerrainPart GenerateCurveTerrainPart(string name, float curvature)
	{
		float m, n;
		// The collider and Floor marker let GetCurrentTerrainPart find the piece by raycast.
		// TerrainPart keeps the curvature and the half-edge lengths m and n needed for chaining.
		var go = CreateRoadMesh(name, curvature, out m, out n).gameObject;
		go.AddComponent<BoxCollider>();
		go.AddComponent<Floor>();
		var terrainPart = go.AddComponent<TerrainPart>();
		terrainPart.curvature = curvature;
		terrainPart.m = m;
		terrainPart.n = n;
		return terrainPart;
	}

	private Transform CreateRoadMesh(string name, float angle, out float m, out float n)
	{
		var vertices = new Vector3[4];
		var normals = new Vector3[4];
		var uv = new Vector2[4];
		var triangles = new int[6];

		var mesh = new Mesh();
		var go = new GameObject();
		go.name = name;
		go.transform.parent = transform;
		go.AddComponent<MeshFilter>();
		go.GetComponent<MeshFilter>().mesh = mesh;

		Vector3 X = Vector3.right;
		Vector3 Z = Vector3.forward;

		w = roadWidth;
		h = RoadPartHalfLenght;
		// The left edge spans ±n and the right edge ±m along Z, so both end edges lean by angle.
		// With angle 0, b is 90°, the tangent is huge and n = m = 4, giving an 8-long rectangle.
		// With width 6 and angle 10, n ≈ 4 − 6/(2·5.67) ≈ 3.47 and m ≈ 4.53.
		b = Mathf.PI / 180f * (90f - angle);
		n = h - w / (2 * Mathf.Tan(b));
		m = 2 * h - n;

		vertices[0] = -w / 2 * X + n * Z;
		vertices[1] = +w / 2 * X + m * Z;
		vertices[2] = +w / 2 * X - m * Z;
		vertices[3] = -w / 2 * X - n * Z;

		normals[0] = Vector3.up;
		normals[1] = Vector3.up;
		normals[2] = Vector3.up;
		normals[3] = Vector3.up;

		// The right edge takes the full 0..1 range of V and the left edge a centred slice in
		// proportion n/m, so the texture is not squeezed on the shorter side.
		uv[0] = new Vector2(0, (m + n) / (2 * m));
		uv[1] = new Vector2(1, 1);
		uv[2] = new Vector2(1, 0);
		uv[3] = new Vector2(0, (m - n) / (2 * m));

		// Both triangles are wound clockwise seen from above, so they face up in line with the
		// normals.
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 3;

		triangles[3] = 3;
		triangles[4] = 1;
		triangles[5] = 2;

		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.triangles = triangles;
		
		go.AddComponent<MeshRenderer>();
		go.renderer.material.SetTexture("_MainTex", roadTexture);
		go.renderer.material.color = roadMaterialColor;
		go.renderer.material.mainTextureScale = roadTextureScale;

		return go.transform;
	}

	void Update()
	{
		UpdateTerrainGeneration();
		UpdateTerrainDestroying();
	}

	#endregion

	private void UpdateTerrainGeneration()
	{
		// Forcing curve off before the loop means a switch made at the end of the previous frame
		// never produces a curved piece while straight is set.
		if (straight)
			curve = false;
		// Adds as many pieces as needed within one frame; after Restart this fills the whole
		// 300-unit range at once.
		while (Vector3.Distance(personController.Person.position, LastPart.transform.position) < fieldOfView)
		{
			GenerateTerrainPart();
		}

		//Generator of curve/strait road parts
		if (curve && partsGenerated >= lastCurveSwitched + curveParts ||
		    !curve && partsGenerated >= lastCurveSwitched + straightParts)
		{
			// The run length is checked once per frame, after the loop, so a frame that adds
			// several pieces can make a run longer than curveParts or straightParts.
			curve = !curve;
			lastCurveSwitched = partsGenerated;
		}
	}

	private void GenerateTerrainPart()
	{
		TerrainPart partForGeneration;
		if (curve)
		{
			partForGeneration = TerrainForwardCurve;
		}	
		else
		{
			partForGeneration = TerrainForwardStraight;
		}
	
		if (LastPart == null)
		{
			GenerateTerrainPart(partForGeneration, new Vector3(0, 0, 0), new Vector3(0, 0, 0));
		}
		else
		{
			// The joint turns by the sum of both curvatures. The new centre sits h + H·sin(alpha)
			// ahead and H·cos(alpha) to the left, where h and H both equal RoadPartHalfLenght
			// because m + n = 8. Two straight pieces give (0, 0, 8). Two curved pieces at 10° give
			// alpha 70°, about (−1.37, 0, 7.76), and a yaw of −20°.
			float alpha = Mathf.PI / 180f * (90f - (LastPart.curvature + partForGeneration.curvature));

			float h = (LastPart.m + LastPart.n) / 2;
			float H = (partForGeneration.m + partForGeneration.n) / 2;

			nextPartLocalPos = new Vector3(-H * Mathf.Cos(alpha), 0, h + H * Mathf.Sin(alpha));
			var nextPartPos = LastPart.transform.TransformPoint(nextPartLocalPos);


			GenerateTerrainPart(partForGeneration, nextPartPos, LastPart.transform.rotation.eulerAngles + new Vector3(0, -(LastPart.curvature + partForGeneration.curvature), 0));
		}
		// Incremented after placement, so the first piece carries IndexNumber 0.
		partsGenerated++;
	}

	private void GenerateTerrainPart(TerrainPart partForGeneration, Vector3 pos, Vector3 rot)
	{
		TerrainPart terrainPart = ObjectsPool.Push(partForGeneration.transform, pos, Quaternion.Euler(rot)).GetComponent<TerrainPart>();

		// Re-parented so that the pooled copies stay under this object.
		terrainPart.transform.parent = transform;
		generatedTerrainParts.Add(terrainPart);

		// ObstaclesController keys this piece's obstacles by this index, and
		// UpdateTerrainDestroying uses it to drop them.
		terrainPart.IndexNumber = partsGenerated;


		ObstaclesController.GenerateObstacle(terrainPart.transform);
		BuildingsController.GenerateRoadsideBuildings(terrainPart.transform);

		// Only the fractional part of scale.y × count becomes the V offset, so the texture
		// continues across pieces: scale.y 0.3 at part 5 gives 1.5, then 0.5.
		float uniqueRoadPart = roadTextureScale.y * partsGenerated;
		terrainPart.renderer.material.mainTextureOffset = new Vector2(0, uniqueRoadPart - Mathf.FloorToInt(uniqueRoadPart));
	}

	private void UpdateTerrainDestroying()
	{
		// Removes pieces from the front only. It stops at the first piece that is the person's
		// current part, is still visible, or lies within destroyingDistance in 2D.
		while (FirstPart != personController.CurrentTerrainPart
			   && !FirstPart.IsVisible 
			   && Tools.Distance2D(FirstPart.transform.position, personController.Person.position) > destroyingDistance)
		{
			if (FirstPart == personController.currTerrainPart)
			{
				return;
			}
			
			// Obstacle requests are cleared before the piece returns to the pool.
			ObstaclesController.RemoveObstacleRequests(FirstPart.IndexNumber);
			ObjectsPool.Pull(FirstPart.transform);
			generatedTerrainParts.RemoveAt(0);
		}
	}

	public static TerrainPart GetCurrentTerrainPart(Transform target)
	{
		return GetCurrentTerrainPart(target, Vector3.zero);
	}

	public static TerrainPart GetCurrentTerrainPart(Transform target, Vector3 delta)
	{
		// The ray starts at target plus delta and points straight down. It returns a TerrainPart
		// only when the first collider hit is marked as floor; any other hit, or none, gives null.
		// The distance value only sets the length of the debug line, not the raycast.
		var direction = Vector3.down;
		var distance = 20f;

		var r = new Ray(target.position + delta, direction);
		Debug.DrawLine(target.position + delta, target.position + delta + direction*distance, Color.white);
		RaycastHit hit;
		if (Physics.Raycast(r, out hit))
		{
			if(!Floor.IsFloor(hit.collider.gameObject))
			{
				return null;
			}
			return hit.collider.GetComponent<TerrainPart>();
		}
		return null;
	}

	void OnGUI()
	{
		if (Debug.isDebugBuild)
		{
		}
	}
}
