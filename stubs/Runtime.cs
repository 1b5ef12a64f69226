// Stand-in for the Unity engine (UnityEngine.dll): time, input (touches as a phone gives them, keys, the arrow keys' axes), screen,
// application and level loading, console logging, Resources, PlayerPrefs (kept in a file as on a device) and
// render settings. The host feeds input through the same classes. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;

		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}
	}

	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None, Space, Return, Escape, UpArrow, DownArrow, LeftArrow, RightArrow,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	public class Gyroscope
	{
		public Vector3 rotationRate { get; internal set; }
	}

	public static class Input
	{
		static Touch[] current = new Touch[0];
		static readonly List<Touch> next = new List<Touch>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		static readonly Gyroscope gyroscope = new Gyroscope();

		/// <summary>Host: a touch that the next frame reports.</summary>
		public static void AddTouch(Touch touch) { next.Add(touch); }

		/// <summary>Host: a key that goes down in the next frame.</summary>
		public static void PressKey(KeyCode key) { nextKeys.Add(key); }

		internal static void BeginFrame()
		{
			current = next.ToArray();
			next.Clear();
			keys.Clear();
			keys.UnionWith(nextKeys);
			nextKeys.Clear();
		}

		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static Gyroscope gyro { get { return gyroscope; } }

		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

		// Unity's default "Horizontal" and "Vertical" axes: the arrow keys down this frame, -1, 0 or 1. Other axes
		// (a joystick's, a phone's) stay at 0.
		public static float GetAxisRaw(string axisName)
		{
			if (axisName == "Horizontal") return Axis(KeyCode.LeftArrow, KeyCode.RightArrow);
			if (axisName == "Vertical") return Axis(KeyCode.DownArrow, KeyCode.UpArrow);
			return 0;
		}

		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

		static float Axis(KeyCode negative, KeyCode positive)
		{
			return (keys.Contains(positive) ? 1 : 0) - (keys.Contains(negative) ? 1 : 0);
		}
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }

		static Screen()
		{
			width = 640;
			height = 960;
		}
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public class AsyncOperation : YieldInstruction { }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isLoadingLevel { get; internal set; }
		public static int loadedLevel { get { return Engine.LoadedLevel; } }

		public static void LoadLevel(int index) { Engine.LoadLevel(index, false); }

		public static AsyncOperation LoadLevelAsync(int index)
		{
			Engine.LoadLevel(index, true);
			return new AsyncOperation();
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

		// A debugging line in the editor's scene view, and a pause of the editor: nothing to do in a player.
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void Break() { }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>Host: an asset of the project's Resources folder, found by its name.</summary>
		public static void Add(Object asset) { assets[asset.name] = asset; }

		public static Object Load(string path)
		{
			Object asset;
			return assets.TryGetValue(path, out asset) ? asset : null;
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		/// <summary>Host: the file the preferences are kept in between runs (null keeps them in memory).</summary>
		public static string FilePath
		{
			get { return file; }
			set
			{
				file = value;
				values.Clear();
				if (file == null || !File.Exists(file)) return;
				foreach (string line in File.ReadAllLines(file))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string s;
			int v;
			return values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string s;
			float v;
			return values.TryGetValue(key, out s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { values[key] = value.ToString("R", CultureInfo.InvariantCulture); }

		public static void Save()
		{
			if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
		}
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}
}
