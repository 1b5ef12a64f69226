// The host's part of Unity for Gangnam Run: starts the player at the menu scene, runs frames, turns the commands a
// player types into touches, clicks and keys, and prints what the screen shows.
//   dotnet run --project example [-- --prefs FILE] [--seed N] [--platform NAME]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// Drives the player from typed commands: Start rebuilds a fresh session, Command turns one line
/// into input events plus frames, and Show prints what is on screen.
/// </summary>
public static class Host
{
	const string Help = "commands: click X Y | swipe left|right|up|down | key NAME | wait N | show | quit";
	/// <summary>
	/// Values of every writable static field in the game's assembly, captured on the first Start;
	/// each later Start writes them back, so a restart begins from the same static state as a new
	/// process.
	/// </summary>
	static List<KeyValuePair<FieldInfo, object>> freshStatics;

	/// <summary>
	/// All printing goes through this public writer, so assigning another writer redirects every
	/// line Show and Command produce.
	/// </summary>
	public static TextWriter Out = Console.Out;

	/// <summary>Starts the player as a new process would: fresh static state, the prefs file, the seed, the platform, level 0.</summary>
	public static void Start(string prefsPath, int seed, RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
	{
		Application.platform = platform;
		// Types with open generic parameters are skipped because reading their static fields
		// throws; readonly and const fields are left out because they cannot be written back.
		var fields = typeof(GameController).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(f => !f.IsInitOnly && !f.IsLiteral);
		if (freshStatics == null)
			freshStatics = fields.Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
		else
			freshStatics.ForEach(p => p.Key.SetValue(null, p.Value));

		// The prefs path, seed and time scale are set before Load(0), so scripts that run while
		// the menu scene loads already see them.
		PlayerPrefs.FilePath = prefsPath;
		UnityEngine.Random.seed = seed;
		Time.timeScale = 1;
		Scenes.AddResources();
		// The builder is assigned before Load(0) so that level 0 can come from Scenes.Build.
		Engine.LevelBuilder = Scenes.Build;
		Engine.Load(0);
		// Two frames run before the first command, so the menu has already updated and drawn once.
		Frames(2);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame();
			// The resume countdown counts real seconds: let them pass.
			if (Application.loadedLevel == 1 && GameController.Instance.countdownTexture.enabled) Thread.Sleep((int)(Engine.FrameTime * 1000));
		}
	}

	static void Touch(TouchPhase phase, Vector2 guiPoint, Vector2 delta)
	{
		// Commands give y down from the top, as GUI rects do, while touches count y up from the
		// bottom: on a 480-high screen, a click at y 100 becomes a touch at y 380.
		Input.AddTouch(new Touch { fingerId = 0, phase = phase, position = new Vector2(guiPoint.x, Screen.height - guiPoint.y), deltaPosition = delta });
	}

	/// <summary>Runs one command line; false when the player quits.</summary>
	public static bool Command(string line)
	{
		string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		float x, y;
		int n;
		KeyCode key;
		// An unknown word or bad arguments break out of the switch to print Help, and the loop
		// still goes on.
		switch (words[0])
		{
			case "click":
				if (words.Length < 3 || !float.TryParse(words[1], out x) || !float.TryParse(words[2], out y)) break;
				// The touch begins and ends on separate frames, and the same point is also fed to
				// the GUI as a click.
				Touch(TouchPhase.Began, new Vector2(x, y), Vector2.zero);
				GUI.Click(new Vector2(x, y));
				Frames(1);
				Touch(TouchPhase.Ended, new Vector2(x, y), Vector2.zero);
				Frames(1);
				return true;
			case "swipe":
				var directions = new Dictionary<string, Vector2> { { "left", new Vector2(-1, 0) }, { "right", new Vector2(1, 0) }, { "up", new Vector2(0, 1) }, { "down", new Vector2(0, -1) } };
				Vector2 step;
				if (words.Length < 2 || !directions.TryGetValue(words[1], out step)) break;
				// Starts 150 px from the centre, against the swipe; six 50 px moves then end 150
				// px past it. For swipe right on a 320-wide screen, x runs from 10 to 310.
				var at = new Vector2(Screen.width / 2f - step.x * 150, Screen.height / 2f + step.y * 150);
				Touch(TouchPhase.Began, at, Vector2.zero);
				Frames(1);
				for (int i = 0; i < 6; i++)
				{
					// The position moves in GUI space, where y grows downward, hence -step.y; the
					// delta is given in touch space, where up is positive.
					at += new Vector2(step.x, -step.y) * 50;
					Touch(TouchPhase.Moved, at, step * 50);
					Frames(1);
				}
				Touch(TouchPhase.Ended, at, Vector2.zero);
				Frames(1);
				return true;
			case "key":
				// The key name is matched case-insensitively to KeyCode, so "key escape" presses
				// KeyCode.Escape.
				if (words.Length < 2 || !Enum.TryParse(words[1], true, out key)) break;
				Input.PressKey(key);
				Frames(1);
				return true;
			case "wait":
				// A zero or negative N runs no frames.
				if (words.Length < 2 || !int.TryParse(words[1], out n)) break;
				Frames(n);
				return true;
			case "show":
				Show();
				return true;
			case "quit":
				return false;
		}
		Out.WriteLine(Help);
		return true;
	}

	public static void Show()
	{
		Out.WriteLine("-- level {0}, frame {1} --", Application.loadedLevel, Time.frameCount);
		foreach (DrawnControl control in GUI.Drawn) Out.WriteLine(control);
		var shown = Engine.Objects.Where(go => go.active).ToList();
		foreach (GUIText text in shown.Select(go => go.GetComponent<GUIText>()).Where(t => t != null && t.enabled))
			Out.WriteLine("text {0} \"{1}\" at ({2:0.00}, {3:0.00})", text.name, text.text, text.transform.position.x, text.transform.position.y);
		// Images whose alpha is 0 count as hidden, which is how NewHighscore stays out of the list
		// until it is faded in.
		var images = shown.Select(go => go.GetComponent<GUITexture>()).Where(t => t != null && t.enabled && t.texture != null && t.color.a > 0);
		Out.WriteLine("images: " + string.Join(", ", images.Select(t => t.name + "<" + t.texture.name + ">")));
		if (Application.loadedLevel == 1) ShowRun();
	}

	// What the game camera shows, as text: the runner and what lies on the road ahead.
	static void ShowRun()
	{
		PersonController runner = PersonController.Instance;
		Transform person = runner.Person;
		// The character name is the first child under Character/Holder, with "(Clone)" removed; if
		// paused and fallen are both true, only paused is shown.
		Out.WriteLine("runner: stripe {0}, height {1:0.0}, {2}, lives {3}, distance {4} m, {5}{6}{7}",
			runner.CurrentStripe, person.position.y, runner.Character.FindChild("Holder").GetChild(0).name.Replace("(Clone)", ""),
			PersonController.Lives, StatsController.Instance.Distance, BuildingsController.CurrentEnvironment.Type,
			GameController.IsPaused ? ", paused" : PersonController.stopped ? ", fallen" : "",
			runner.CharacterRenderer.enabled ? "" : ", not drawn");
		var ahead = new List<string>();
		foreach (Obstacle obstacle in ObstaclesController.Instance.generatedObstacles.Where(o => o.gameObject.active))
		{
			// Positions are taken in the runner's local space, so z is the distance ahead; only
			// obstacles from 5 m behind to 120 m ahead are listed.
			Vector3 p = runner.transform.InverseTransformPoint(obstacle.transform.position);
			if (p.z < -5 || p.z > 120) continue;
			string stripes = obstacle.FreeStripes != null ? "free " + string.Join(",", obstacle.FreeStripes)
				: obstacle.Width == Obstacle.ObstacleWidth.OneStripe ? "stripe " + obstacle.Stripe : "all stripes";
			ahead.Add(string.Format("{0} {1} height {2:0.0} at {3:0} m", obstacle.Type, stripes, obstacle.transform.position.y, p.z));
		}
		Out.WriteLine("ahead: " + string.Join("; ", ahead));
		foreach (PowerUp powerUp in runner.GetComponents<PowerUp>())
			Out.WriteLine("power-up: {0}, {1:0}% left", powerUp.powerUpType, 100 * (1 - powerUp.Progress));
	}

	public static int Main(string[] args)
	{
		string prefs = "gangnamrun.prefs";
		int seed = Environment.TickCount;
		RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		// Arguments are read in pairs; unknown options are skipped, and a last option with no
		// value is ignored; a bad number or platform name throws.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--prefs") prefs = args[i + 1];
			else if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
			else if (args[i] == "--platform") platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1]);
		}
		Start(prefs, seed, platform);
		Out.WriteLine("Gangnam Run. " + Help);
		string line;
		while ((line = Console.ReadLine()) != null && Command(line))
		{
		}
		// Prefs are saved both at end of input and on quit.
		PlayerPrefs.Save();
		return 0;
	}
}
