using System.IO;

// Plays the example's commands, as a player types them, and returns what it printed.
static class Player
{
	public static string Start(string prefs = null)
	{
		Host.Out = new StringWriter();
		Host.Start(prefs, 1);
		return Host.Out.ToString();
	}

	public static string Play(params string[] commands)
	{
		Host.Out = new StringWriter();
		foreach (string command in commands)
		{
			Host.Command(command);
		}
		return Host.Out.ToString();
	}

	// The main menu's Play, then a tap on the first location.
	public static void StartRun()
	{
		Start();
		Play("click 320 300", "click 320 400", "wait 2");
	}
}
