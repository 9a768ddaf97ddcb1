// Stand-in for Prime31's Flurry plugin for Android (FlurryAndroid, FlurryAndroidManager,
// FlurryAdPlacement): analytics and ads. No network: the stand-in records the session and the events
// for the host and tests, through two extra members:
//   FlurryAndroid.SessionActive  true between onStartSession and onEndSession;
//   FlurryAndroid.LoggedEvents   every logged event in order: the event name, then for an event with
//                                parameters ": key=value, key=value" in the parameters' order.
// Asking for an ad answers that none came: fetchAdsForSpace raises spaceDidFailToReceiveAdEvent(space)
// and displayAd (there is never a fetched ad to show) raises onRenderFailedEvent(space), on a later frame.
using System;
using System.Collections.Generic;

public enum FlurryAdPlacement
{
	// No placement is named by the game: it only passes the value through FlurryUtility.
}

public static class FlurryAndroid
{
	// Not Prime31 members: what the stand-in recorded.
	public static bool SessionActive { get; private set; }
	public static readonly List<string> LoggedEvents = new List<string>();

	public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds)
	{
		SessionActive = true;
	}

	public static void onEndSession()
	{
		SessionActive = false;
	}

	// The user's age and id go with the session's reports; nothing here reports.
	public static void setAge(int age)
	{
	}

	public static void setUserID(string userId)
	{
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		LoggedEvents.Add(eventName);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in parameters)
			pairs.Add(pair.Key + "=" + pair.Value);
		LoggedEvents.Add(eventName + ": " + string.Join(", ", pairs.ToArray()));
	}

	// Ends the timing of a timed event; the stand-in keeps no durations.
	public static void endTimedEvent(string eventName)
	{
	}

	public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement adSize)
	{
		StandInCallbacks.Later(() => FlurryAndroidManager.RaiseSpaceDidFailToReceiveAd(adSpace));
	}

	public static void displayAd(string adSpace, FlurryAdPlacement adSize, long timeout)
	{
		StandInCallbacks.Later(() => FlurryAndroidManager.RaiseRenderFailed(adSpace));
	}

	// No ad is ever shown, so there is none to remove.
	public static void removeAd(string adSpace)
	{
	}
}

public static class FlurryAndroidManager
{
#pragma warning disable 0067	// never raised: no ad ever comes, so none is received, closed or left for
	public static event Action<string> onAdClosedEvent;
	public static event Action<string> onApplicationExitEvent;
	public static event Action<string> onRenderFailedEvent;
	public static event Action<string> spaceDidReceiveAdEvent;
	public static event Action<string> spaceDidFailToReceiveAdEvent;
#pragma warning restore 0067

	internal static void RaiseRenderFailed(string adSpace)
	{
		if (onRenderFailedEvent != null)
			onRenderFailedEvent(adSpace);
	}

	internal static void RaiseSpaceDidFailToReceiveAd(string adSpace)
	{
		if (spaceDidFailToReceiveAdEvent != null)
			spaceDidFailToReceiveAdEvent(adSpace);
	}
}
