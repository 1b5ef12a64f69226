// Stand-in for the Facebook and Twitter plug-ins (sign-in and posting services): the user signs in on this machine
// and what is posted is kept here, in memory; nothing leaves the machine.
using System;
using System.Collections.Generic;

public class SocialNetwork
{
	public static readonly SocialNetwork Facebook = new SocialNetwork("Facebook");
	public static readonly SocialNetwork Twitter = new SocialNetwork("Twitter");

	readonly string name;

	/// <summary>What was posted, in order.</summary>
	public readonly List<string> Posts = new List<string>();

	public bool IsLoggedIn { get; private set; }

	SocialNetwork(string name) { this.name = name; }

	public void Login(Action onLogin)
	{
		IsLoggedIn = true;
		Console.WriteLine("[" + name + "] signed in as " + Environment.UserName);
		onLogin();
	}

	/// <summary>Posts a message for the signed-in user; onSent gets the post's address.</summary>
	public void Post(string message, Action<string> onSent)
	{
		if (!IsLoggedIn)
		{
			Console.WriteLine("[" + name + "] not signed in: nothing posted");
			return;
		}
		Posts.Add(message);
		Console.WriteLine("[" + name + "] posted: " + message);
		onSent(name.ToLowerInvariant() + ":post/" + Posts.Count);
	}
}
