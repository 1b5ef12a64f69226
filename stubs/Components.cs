// Stand-in for the Unity engine (UnityEngine.dll): assets (textures, fonts, materials, meshes, clips) as blank
// placeholders, and the engine's components the scripts use: renderers with world bounds, cameras with a view
// volume, box colliders with raycasts and trigger overlaps, animations, audio (nothing is heard), particles and
// the GUIText/GUITexture elements. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Font : Object { }

	public class AudioClip : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1, 1);

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			// Only _MainTex is stored here and any other property name is ignored, while Unity
			// sets the named texture on the material's shader.
			if (propertyName == "_MainTex") mainTexture = texture;
		}
	}

	public class Mesh : Object
	{
		Vector3[] points = new Vector3[0];

		public Vector3[] vertices
		{
			get { return points; }
			set
			{
				points = value;
				bounds = Bounds.FromPoints(value);
			}
		}
		public Vector3[] normals;
		public Vector2[] uv;
		public int[] triangles;
		public Bounds bounds;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared = new Material();
		bool instanced;

		public Material sharedMaterial
		{
			get { return shared; }
			set
			{
				shared = value;
				instanced = false;
			}
		}

		public Material material
		{
			get
			{
				if (!instanced)
				{
					shared = new Material(shared);
					instanced = true;
				}
				return shared;
			}
			set { sharedMaterial = value; }
		}

		internal override void OnCloned() { instanced = false; }

		/// <summary>The world box around the object's mesh.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.mesh == null) return new Bounds(transform.position, Vector3.zero);
				return WorldBox(transform, filter.mesh.bounds.center, filter.mesh.bounds.size);
			}
		}

		internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
		{
			var corners = new Vector3[8];
			for (int i = 0; i < 8; i++)
			{
				var offset = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
				corners[i] = t.TransformPoint(center + Vector3.Scale(offset, size));
			}
			return Bounds.FromPoints(corners);
		}
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		/// <summary>
		/// Read-only here and always the screen's ratio; Unity's Camera.aspect can also be set.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }
	}

	public static class GeometryUtility
	{
		/// <summary>The six planes of the camera's view volume, their normals pointing inwards.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 p = t.position;
			double halfV = camera.fieldOfView * Math.PI / 360.0;
			double halfH = Math.Atan(Math.Tan(halfV) * camera.aspect);
			float cv = (float)Math.Cos(halfV), sv = (float)Math.Sin(halfV), ch = (float)Math.Cos(halfH), sh = (float)Math.Sin(halfH);
			Quaternion r = t.rotation;
			return new[]
			{
				new Plane(r * new Vector3(ch, 0, sh), p),
				new Plane(r * new Vector3(-ch, 0, sh), p),
				new Plane(r * new Vector3(0, cv, sv), p),
				new Plane(r * new Vector3(0, -cv, sv), p),
				new Plane(t.forward, p + t.forward * camera.nearClipPlane),
				new Plane(-t.forward, p + t.forward * camera.farClipPlane),
			};
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 min = bounds.min, max = bounds.max;
			foreach (Plane plane in planes)
			{
				var farthest = new Vector3(plane.normal.x >= 0 ? max.x : min.x, plane.normal.y >= 0 ? max.y : min.y, plane.normal.z >= 0 ? max.z : min.z);
				if (plane.GetDistanceToPoint(farthest) < 0) return false;
			}
			return true;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal bool Live { get { return enabled && !destroyed && gameObject.inScene && gameObject.activeSelf; } }

		// The collider as an oriented box: its centre, its three axes and its half sizes along them.
		internal virtual Vector3[] Box { get { return new[] { transform.position, Vector3.right, Vector3.up, Vector3.forward, Vector3.zero }; } }

		// Two oriented boxes overlap unless one of the fifteen axes of separation parts them.
		internal bool Overlaps(Collider other)
		{
			Vector3[] a = Box, b = other.Box;
			var axes = new List<Vector3> { a[1], a[2], a[3], b[1], b[2], b[3] };
			for (int i = 1; i <= 3; i++)
			{
				for (int j = 1; j <= 3; j++) axes.Add(Vector3.Cross(a[i], b[j]));
			}
			Vector3 between = b[0] - a[0];
			foreach (Vector3 axis in axes)
			{
				if (axis.magnitude < 1e-5f) continue;
				float reach = 0;
				for (int i = 1; i <= 3; i++)
				{
					reach += Math.Abs(Vector3.Dot(a[i], axis)) * a[4][i - 1] + Math.Abs(Vector3.Dot(b[i], axis)) * b[4][i - 1];
				}
				if (Math.Abs(Vector3.Dot(between, axis)) > reach) return false;
			}
			return true;
		}

		/// <summary>
		/// In this stub only BoxCollider is ever hit by rays, while in Unity every enabled collider
		/// shape can be hit.
		/// </summary>
		internal virtual bool Raycast(Ray ray, float maxDistance, out float distance)
		{
			distance = 0;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// As in Unity, a box added to an object with a mesh takes the mesh's bounds.
		internal override void OnAdded()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter != null && filter.mesh != null)
			{
				center = filter.mesh.bounds.center;
				size = filter.mesh.bounds.size;
			}
		}

		internal override Vector3[] Box
		{
			get
			{
				Quaternion r = transform.rotation;
				return new[] { transform.TransformPoint(center), r * Vector3.right, r * Vector3.up, r * Vector3.forward, Vector3.Scale(size, transform.lossyScale) * 0.5f };
			}
		}

		internal override bool Raycast(Ray ray, float maxDistance, out float distance)
		{
			distance = 0;
			Vector3 origin = transform.InverseTransformPoint(ray.origin);
			Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			const float epsilon = 1e-4f;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(direction[i]) < 1e-6f)
				{
					if (origin[i] < min[i] - epsilon || origin[i] > max[i] + epsilon) return false;
					continue;
				}
				float t1 = (min[i] - epsilon - origin[i]) / direction[i];
				float t2 = (max[i] + epsilon - origin[i]) / direction[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (near > far || near < 0 || near > maxDistance) return false;
			distance = near;
			return true;
		}
	}

	/// <summary>
	/// Fields only: here no body falls or moves, while Unity simulates gravity and forces on a
	/// non-kinematic rigidbody.
	/// </summary>
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
	}

	public static class Physics
	{
		internal struct Contact
		{
			public Component self;
			public Collider other;
			public bool entered;
		}

		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
		static List<Collider> colliders;
		static int collidersFrame = -1;

		internal static void Reset()
		{
			touching.Clear();
			collidersFrame = -1;
		}

		// The scene's colliders are gathered once a frame; those inactive now are passed over.
		static IEnumerable<Collider> Colliders()
		{
			if (collidersFrame != Time.frameCount)
			{
				colliders = Engine.Objects.SelectMany(go => go.components.OfType<Collider>()).ToList();
				collidersFrame = Time.frameCount;
			}
			return colliders.Where(c => c.Live);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Colliders().ToList())
			{
				float d;
				if (c.Raycast(ray, distance, out d))
				{
					hits.Add(new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d });
				}
			}
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			RaycastHit[] hits = RaycastAll(ray, distance);
			hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity);
		}

		// A rigidbody's collider that starts or stops overlapping a trigger: both sides get the message.
		internal static List<Contact> Triggers()
		{
			List<Collider> live = Colliders().ToList();
			var bodies = live.Where(c => c.GetComponent<Rigidbody>() != null).ToList();
			var now = new HashSet<Tuple<Collider, Collider>>();
			foreach (Collider body in bodies)
			{
				foreach (Collider trigger in live)
				{
					if (trigger.isTrigger && trigger.gameObject != body.gameObject && body.Overlaps(trigger))
					{
						now.Add(Tuple.Create(body, trigger));
					}
				}
			}
			var contacts = new List<Contact>();
			foreach (var pair in now.Where(p => !touching.Contains(p)))
			{
				contacts.Add(new Contact { self = pair.Item1, other = pair.Item2, entered = true });
				contacts.Add(new Contact { self = pair.Item2, other = pair.Item1, entered = true });
			}
			foreach (var pair in touching.Where(p => !now.Contains(p)))
			{
				contacts.Add(new Contact { self = pair.Item1, other = pair.Item2, entered = false });
				contacts.Add(new Contact { self = pair.Item2, other = pair.Item1, entered = false });
			}
			touching = now;
			return contacts;
		}
	}

	public class AnimationClip : Object
	{
		/// <summary>
		/// Every clip lasts one second here; in Unity the length comes from the clip's keys.
		/// </summary>
		public float length = 1f;
	}

	[Serializable]
	public class AnimationState
	{
		public string name;
		public float length;
		public float speed = 1f;
	}

	public class Animation : Behaviour
	{
		public List<AnimationState> states = new List<AnimationState>();

		public void AddClip(AnimationClip clip, string newName)
		{
			states.Add(new AnimationState { name = newName, length = clip.length });
		}

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

		/// <summary>
		/// Nothing is played or blended here; only a missing state is reported.
		/// </summary>
		public void CrossFade(string animation)
		{
			if (this[animation] == null)
			{
				Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
			}
		}
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float minDistance = 1f;
		public float maxDistance = 500f;

		public bool isPlaying { get; private set; }

		/// <summary>
		/// No sound is made, and isPlaying stays true until Stop even for a clip that doesn't loop,
		/// while in Unity it turns false when the clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;

		/// <summary>
		/// Play and Stop do nothing here; no particles are emitted or simulated.
		/// </summary>
		public void Play() { }
		public void Stop() { }
	}

	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public TextAnchor anchor;
		public Material material = new Material();

		internal override void OnCloned() { material = new Material(material); }
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Rect pixelInset;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}
}
