// Stand-ins for the AppLovin and Chartboost ad services: nothing is fetched; showing an ad prints one line.
using System;

public static class AppLovin {
	// nothing preloads an interstitial here
	public static bool HasPreloadedInterstitial() => false;
	public static void ShowInterstitial() => Console.WriteLine("Ad: AppLovin interstitial");
}

namespace ChartboostSDK {
	public enum CBLocation { GameOver }

	public static class Chartboost {
		public static void showInterstitial(CBLocation location) => Console.WriteLine("Ad: Chartboost interstitial at " + location);
	}
}
