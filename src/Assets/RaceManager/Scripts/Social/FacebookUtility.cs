using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class FacebookUtility : MonoBehaviour 
{
	public delegate void ResultCallbackDelegate (string error, object result);
	public static Dictionary<string, string> parameters;
	public static bool isToShowDialog = false;

	public static void initialize()
	{
	}

	public static void login()
	{
	}

	public static void loginWithShowDialog()
	{
	}

	public static void graphRequestMe(ResultCallbackDelegate socialManagerMethod)
	{
	}

	public static void graphRequestFriends(ResultCallbackDelegate socialManagerMethod)
	{
	}

	public static void graphRequestFriendsInstalledApp(ResultCallbackDelegate socialManagerMethod)
	{
	}

	public static void postActivity(string actionType, Dictionary<string, object> param, ResultCallbackDelegate socialManagerMethod)
	{
	}

	public static void sendRequestsToFriends(Dictionary<string, string> param)
	{
	}

	public static void showDialog(string dialogType, Dictionary<string, string> param)
	{
		parameters = param;
	}

	public static void logout()
	{
	}
}
