using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the example's commands, as a player types them, and returns what it printed.
static class Player
{
	public static string Start(params string[] prefs)
	{
		Host.Out = new StringWriter();
		// The prefs file as a device keeps it: a key and a value a line.
		string file = Path.GetTempFileName();
		File.WriteAllLines(file, Enumerable.Range(0, prefs.Length / 2).Select(i => prefs[2 * i] + "\t" + prefs[2 * i + 1]));
		// Each test's achievement checks see only the reports of its own run.
		Social.Achievements.Clear();
		Host.Start(file, 1);
		return Host.Out.ToString();
	}

	public static string Play(params string[] commands)
	{
		Host.Out = new StringWriter();
		System.Console.SetOut(Host.Out);
		foreach (string command in commands)
		{
			Host.Command(command);
		}
		return Host.Out.ToString();
	}

	public static DrawnControl Control(string textOrImage, int index = 0)
	{
		return GUI.Drawn.Where(c => c.Text == textOrImage || c.Image == textOrImage || c.Kind == textOrImage).ElementAt(index);
	}

	// A tap in the middle of the control drawn with this text or image in the last frame.
	public static string Tap(string textOrImage, int index = 0)
	{
		Rect r = Control(textOrImage, index).Rect;
		return Play(string.Format("click {0} {1}", (int)(r.x + r.width / 2), (int)(r.y + r.height / 2)));
	}

	public static string Screen() { return Play("show"); }

	public static T[] Active<T>() where T : Component
	{
		return Engine.Objects.Where(go => go.active).Select(go => go.GetComponent<T>()).Where(c => c != null).ToArray();
	}

	static float Ahead(Component thing)
	{
		return PersonController.Instance.transform.InverseTransformPoint(thing.transform.position).z;
	}

	static Obstacle Next(Obstacle.ObstacleType type)
	{
		return ObstaclesController.Instance.generatedObstacles
			.Where(o => o.gameObject.active && o.Type == type && Ahead(o) > 0).OrderBy(Ahead).FirstOrDefault();
	}

	// Runs frames until an obstacle or item of this type lies this far ahead of the runner, or nearer.
	public static Obstacle WaitFor(Obstacle.ObstacleType type, float metres)
	{
		for (int frame = 0; frame < 5000; frame++)
		{
			Obstacle next = Next(type);
			if (next != null && Ahead(next) <= metres)
			{
				return next;
			}
			Host.Frames(1);
		}
		throw new System.Exception("no " + type + " came");
	}

	// Moves the runner to this stripe, one swipe a stripe.
	public static void Steer(float stripe)
	{
		while (Mathf.RoundToInt(stripe) != PersonController.Instance.CurrentStripe)
		{
			Play(stripe > PersonController.Instance.CurrentStripe ? "swipe right" : "swipe left");
		}
	}

	// Runs frames, steering to the bottles ahead, until the runner has taken this many more.
	public static void Collect(int count)
	{
		int goal = StatsController.Instance.BottlesCount + count;
		for (int frame = 0; frame < 3000 && StatsController.Instance.BottlesCount < goal; frame++)
		{
			Obstacle bottle = Next(Obstacle.ObstacleType.Alcohol);
			if (bottle != null && Ahead(bottle) < 40) Steer(bottle.Stripe);
			Host.Frames(1);
		}
	}

	// How far ahead to swipe up or down so that the runner is highest or lowest as it passes.
	public static float Lead
	{
		get
		{
			PersonController runner = PersonController.Instance;
			float speed = runner.ForwardMovingSpeed;
			return speed * (2 * Engine.FrameTime + 0.4f / Mathf.Sqrt(speed / runner.forwardMinMovingSpeed)) - 1.5f;
		}
	}

	// The main menu's Play, then a tap on the first location.
	public static void StartRun(params string[] prefs)
	{
		Start(prefs);
		Tap("Play");
		Tap("location-town");
		Play("wait 2");
	}
}
