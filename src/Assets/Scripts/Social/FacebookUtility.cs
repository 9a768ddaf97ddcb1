/*
 * Static pass-through from the game's social code to FacebookStandIn: each method forwards to a
 * single FacebookStandIn call and hands its callback result to the caller's
 * ResultCallbackDelegate. Login reports only an error, and the result argument is then null.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class FacebookUtility : MonoBehaviour 
{
	public delegate void ResultCallbackDelegate (string error, object result);
	/// <summary>
	/// Holds the dictionary from the last showDialog call; sendRequestsToFriends does not update
	/// it.
	/// </summary>
	public static Dictionary<string, string> parameters;
	public static bool isToShowDialog = false;

	public static void initialize()
	{
		FacebookStandIn.Init();
	}

	public static void login(ResultCallbackDelegate socialManagerMethod)
	{
		// Adapts the one-argument login callback to the two-argument delegate by passing null as
		// the result.
		FacebookStandIn.Login(error => socialManagerMethod(error, null));
	}

	public static void loginWithShowDialog()
	{
	}

	public static void graphRequestMe(ResultCallbackDelegate socialManagerMethod)
	{
		FacebookStandIn.GraphRequest("me", socialManagerMethod.Invoke);
	}

	public static void graphRequestFriends(ResultCallbackDelegate socialManagerMethod)
	{
		FacebookStandIn.GraphRequest("me/friends", socialManagerMethod.Invoke);
	}

	public static void graphRequestFriendsInstalledApp(ResultCallbackDelegate socialManagerMethod)
	{
		FacebookStandIn.GraphRequest("me/friends", socialManagerMethod.Invoke);
	}

	public static void postActivity(string actionType, Dictionary<string, object> param, ResultCallbackDelegate socialManagerMethod)
	{
		FacebookStandIn.PostActivity(actionType, param, socialManagerMethod.Invoke);
	}

	public static void sendRequestsToFriends(Dictionary<string, string> param)
	{
		FacebookStandIn.ShowDialog("apprequests", param);
	}

	public static void showDialog(string dialogType, Dictionary<string, string> param)
	{
		parameters = param;
		FacebookStandIn.ShowDialog(dialogType, param);
	}

	public static void logout()
	{
		FacebookStandIn.Logout();
	}
}
