// Stand-in for the ad SDKs: AdColony, Chartboost, Unity Ads (UnityEngine.Advertisements) and AdMob.
// Unity Ads has a rewarded video ready after Initialize; showing it completes at once through the callback.
// AdColony is never configured in the project, so it never has a video. Interstitials only print a line.
using System;
using UnityEngine;

namespace AdColony
{
	public static class AdColonyHandler
	{
		public static event Action<bool, string, int> OnVideoCompleted;	// completed, zone id, reward

		public static bool IsVideoAvailable()
		{
			return false;
		}

		public static void ShowAd()
		{
			Debug.Log("[Ads] AdColony: no video available");
			if (OnVideoCompleted != null)
				OnVideoCompleted(false, "", 0);
		}
	}
}

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");

		private readonly string name;

		private CBLocation(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public static class Chartboost
	{
		private static bool cached;

		public static void cacheInterstitial(CBLocation location)
		{
			cached = true;
		}

		public static bool hasInterstitial(CBLocation location)
		{
			return cached;
		}

		public static void showInterstitial(CBLocation location)
		{
			Debug.Log("[Ads] Chartboost interstitial shown (" + location + ")");
			cached = false;
		}

		public static bool isAnyViewVisible()
		{
			return false;
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		private static bool initialized;

		public static void Initialize(string gameId, bool testMode)
		{
			initialized = true;
		}

		public static bool IsReady(string zoneId)
		{
			return initialized;
		}

		public static void Show(string zoneId, ShowOptions options)
		{
			Debug.Log("[Ads] Unity Ads video shown (" + zoneId + ")");
			if (options != null && options.resultCallback != null)
				options.resultCallback(initialized ? ShowResult.Finished : ShowResult.Failed);
		}
	}
}

public static class AdmobHandler
{
	public static void RequestInterstitial()
	{
	}

	public static void ShowInterstitial()
	{
		Debug.Log("[Ads] AdMob interstitial shown");
	}
}
