// Stand-ins for the AppLovin and Chartboost ad plug-ins (Android/iOS native SDKs): no ads are served here;
// each call prints one line saying what was asked.
using System;

public static class AppLovin
{
	public static void InitializeSdk() { Console.WriteLine("[AppLovin] InitializeSdk"); }
	public static void ShowInterstitial() { Console.WriteLine("[AppLovin] ShowInterstitial"); }
}

public static class ChartboostAndroid
{
	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInTestMode)
	{
		Console.WriteLine("[Chartboost] init " + appId);
	}

	public static void cacheInterstitial(string location) { Console.WriteLine("[Chartboost] cacheInterstitial " + (location ?? "default")); }
	public static void showInterstitial(string location) { Console.WriteLine("[Chartboost] showInterstitial " + (location ?? "default")); }
}
