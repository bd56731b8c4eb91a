/*
 * Wraps Flurry Analytics in static calls: gaining focus starts a session, losing focus ends it,
 * and the Log and EndTimedEvent overloads pass events straight through. The sessionStarted flag
 * keeps EndSession from closing a session that was never started, and both session calls do
 * nothing in the editor.
 */
using UnityEngine;
using Prime31;
using System.Collections.Generic;

public static class GameStats
{

	private const string androidKey = "YOUR_FLURRY_ANDROID_KEY";
	private const string androidKey_debug = "YOUR_FLURRY_ANDROID_DEBUG_KEY";
	private const string iOSKey = "YOUR_FLURRY_IOS_KEY";
	private const string iOSKey_debug = "YOUR_FLURRY_IOS_DEBUG_KEY";

	
	public static void OnStartGame()
	{
	}
	
	public static void OnGainFocus()
	{
        
		// We got a focus gain, lets start a session
		StartSession();
    }
	
	public static void OnLoseFocus()
	{
		// We lost focus, lets end the session
		EndSession();
	}
	
	public static void StartSession()
	{
		
		// don't bother starting the session in the editor
		if (Application.isEditor)
			return;


        
        // The Android keys are used on every platform; debug builds report under the debug key.
        if (Debug.isDebugBuild)
			FlurryAnalytics.startSession(androidKey_debug, false);
		else
			FlurryAnalytics.startSession(androidKey, false);

        sessionStarted = true;
	}
	
	public static void EndSession()
	{
		// don't bother ending the session in the editor
		if (Application.isEditor)
			return;
		
		// This is the first run it seems
		if (!sessionStarted)
			return;
		
		// Cleared before the native call, so a failing end is not retried on the next focus loss.
		sessionStarted = false;

		// The native end call is made only when the Prime31 lifecycle helper exists, and any
		// exception it throws is logged instead of passed on.
		if (AbstractManager.lifecycleHelper)
		{
			try
			{
				FlurryAnalytics.onEndSession();
			}
			catch (System.Exception ex)
			{
				Debug.LogError(ex.Message);
			}
		}
    }
	
	static bool sessionStarted = false;
	
	public static void Log(string eventId)
	{
		Log(eventId, false);
	}
	
	public static void Log(string eventId, Dictionary<string, string> parameters)
	{
		Log(eventId, parameters, false);
	}
	
	/// <summary>
	/// Overloads without isTimed log an untimed event; a timed event stays open until EndTimedEvent
	/// is called with the same id.
	/// </summary>
	public static void Log(string eventId, bool isTimed)
	{
		FlurryAnalytics.logEvent(eventId, isTimed);
	}
	
	public static void Log(string eventId, Dictionary<string, string> parameters, bool isTimed)
	{
		FlurryAnalytics.logEvent(eventId, parameters, isTimed);
	}
	
	public static void EndTimedEvent(string eventId)
	{
		FlurryAnalytics.endTimedEvent(eventId);
	}
	
	public static void EndTimedEvent(string eventId, Dictionary<string, string> parameters)
	{
		FlurryAnalytics.endTimedEvent(eventId);
	}
	
}
