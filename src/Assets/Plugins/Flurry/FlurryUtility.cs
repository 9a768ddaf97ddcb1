/*
 * Forwards analytics and ad calls to the Android Flurry bridge (FlurryAndroid) and passes its ad
 * callbacks back to the game. The static methods are thin wrappers that can be called from
 * anywhere without an instance. A FlurryUtility component in the scene hooks
 * FlurryAndroidManager's ad events in OnEnable and unhooks them in OnDisable. While it is enabled,
 * each callback is logged and re-raised as one of this class's public static events with the space
 * name. Ad callbacks reach subscribers only while such a component is enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlurryUtility : MonoBehaviour
{
    /// <summary>
    /// Set from isInitAds by init and passed straight to onStartSession in the same call.
    /// </summary>
    private static bool _initialAds = false;
    private static bool _isEnableTestAds = false;
    /// <summary>
    /// These events are static, so listeners can subscribe without a reference to the scene
    /// component that raises them.
    /// </summary>
    public static event Action<string> spaceDidDismissEvent;
    public static event Action<string> spaceWillLeaveApplicationEvent;
    public static event Action<string> spaceDidFailToRenderEvent;

    public static event Action<string> spaceDidFailToReceiveAdEvent;
    public static event Action<string> spaceDidReceiveAdEvent;
		
    //init flurry
    static public void init (string flurryKey, Dictionary<string, string> cookie ,bool isTestMode, bool isInitAds = true)
    {
        // The flags are stored before the session starts, so they hold the values used by the last
        // init call.
        _initialAds = isInitAds;
        _isEnableTestAds = isTestMode;
        FlurryAndroid.onStartSession (flurryKey, _initialAds, isTestMode);
    }

    static public void startSession (int age, string gender, string userId, string flurryKey)
    {
        // An age of 0 or below is not sent, and an empty or null userId is not sent either; the
        // session starts in both cases.
        if (age > 0)
        {
            FlurryAndroid.setAge (age);
        }

        if (!string.IsNullOrEmpty (userId))
        {
            FlurryAndroid.setUserID (userId);
        }

        // This path always starts the session with ads on and test mode off, whatever init
        // received earlier.
        FlurryAndroid.onStartSession (flurryKey, true, false);

    }

    /// <summary>
    /// Same flow as startSession, except that the caller chooses the ad and test-mode flags.
    /// </summary>
    static public void startSessionAndroid (int age, string userId, string flurryKey, bool isTestMode, bool isInitAds = true)
    {
        Debug.LogWarning("FlurryUtility.startSessionAndroid Age:" + age + ", UserId:" + userId);
        if (age > 0)
        {
            FlurryAndroid.setAge (age);
        }
        
        if (!string.IsNullOrEmpty (userId))
        {
            FlurryAndroid.setUserID (userId);
        }
        
        FlurryAndroid.onStartSession (flurryKey, isInitAds, isTestMode);
    }

    //log event
    static public void logEvent (string eventName, bool isTimed)
    {
        // With isTimed true the event stays open until endTimedEvent is called with the same name.
        FlurryAndroid.logEvent (eventName, isTimed);
    }

    static public void logEventWithParameters (string eventName, Dictionary<string, string> parameters, bool isTimed = false)
    {
        Debug.LogWarning("FlurryUtility.logEventWithParameters EventName:" + eventName);

        FlurryAndroid.logEvent (eventName, parameters, isTimed);
    }
		
    static public void logTimedEvent (string eventName)
    {
        // Same as logEvent(eventName, true); close it with endTimedEvent using the identical name.
        FlurryAndroid.logEvent (eventName, true);
    }
		
    static public void endTimedEvent (string eventName)
    {
        FlurryAndroid.endTimedEvent (eventName);
    }
		
    static public void setSessionReportsOnCloseEnabled (bool sendSessionReportsOnClose)
    {
    }
		
    static public void setSessionReportsOnPauseEnabled(bool setSessionReportsOnPauseEnabled)
    {
    }
		
    static public void enableAds (bool enableTestAds)
    {
        _isEnableTestAds = enableTestAds;
    }
		
    static public void fetchAdForSpace (string space, FlurryAdPlacement adsPlaceMent)
    {
        FlurryAndroid.fetchAdsForSpace (space, adsPlaceMent);
    }
		
    static public void displayAdForSpace (string space, FlurryAdPlacement adsPlaceMent, int timeOutMillisec = 1000)
    {
        FlurryAndroid.displayAd (space, adsPlaceMent, timeOutMillisec);
    }
		
    static public void fetchAndDisplayAdForSpace (string space, FlurryAdPlacement adsPlaceMent)
    {
        // Requests the ad, then shows it with a fixed 1000 ms timeout, the same value as
        // displayAdForSpace's default.
        FlurryAndroid.fetchAdsForSpace (space, adsPlaceMent);
        displayAdForSpace(space, adsPlaceMent, 1000);
    }
		
    static public void removeAdFromSpace(string space)
    {
        FlurryAndroid.removeAd(space);
    }
		
    void OnEnable ()
    {
        // The handlers are static methods, so every enabled instance adds its own subscription;
        // two enabled instances would relay each callback twice.
        FlurryAndroidManager.onAdClosedEvent += spaceDidDismiss;
        FlurryAndroidManager.onApplicationExitEvent += spaceWillLeaveApplication;
        FlurryAndroidManager.onRenderFailedEvent += spaceDidFailToRender;

        FlurryAndroidManager.spaceDidReceiveAdEvent += spaceDidReceiveAd;
        FlurryAndroidManager.spaceDidFailToReceiveAdEvent += spaceDidFailToReceiveAd;
    }
		
    void OnDisable ()
    {
        FlurryAndroidManager.onAdClosedEvent -= spaceDidDismiss;
        FlurryAndroidManager.onApplicationExitEvent -= spaceWillLeaveApplication;
        FlurryAndroidManager.onRenderFailedEvent -= spaceDidFailToRender;

        FlurryAndroidManager.spaceDidReceiveAdEvent -= spaceDidReceiveAd;
        FlurryAndroidManager.spaceDidFailToReceiveAdEvent -= spaceDidFailToReceiveAd;
    }

    #region Private ad callback
    /// <summary>
    /// Each relay logs the space and raises its public event only when something is subscribed,
    /// because invoking an event with no subscribers would throw.
    /// </summary>
    private static void spaceDidDismiss (string space)
    {
        Debug.Log("spaceDidDismiss: " + space);
        if(spaceDidDismissEvent != null)
            spaceDidDismissEvent(space);
    }
    
    private static void spaceWillLeaveApplication (string space)
    {
        Debug.Log("spaceWillLeaveApplication: " + space);
        if(spaceWillLeaveApplicationEvent != null)
            spaceWillLeaveApplicationEvent(space);
    }
    
    private static void spaceDidFailToRender (string space)
    {
        Debug.Log("spaceDidFailToRender: " + space);
        if(spaceDidFailToRenderEvent != null)
            spaceDidFailToRenderEvent(space);
    }

    private static void spaceDidReceiveAd (string space)
    {
        Debug.Log("spaceDidReceiveAd: " + space);
        if(spaceDidReceiveAdEvent != null)
            spaceDidReceiveAdEvent(space);
    }
    
    private static void spaceDidFailToReceiveAd (string space)
    {
        Debug.Log("spaceDidFailToReceiveAd: " + space);
        if(spaceDidFailToReceiveAdEvent != null)
            spaceDidFailToReceiveAdEvent(space);
    }
    #endregion
}
