/*
 * Declares only fields: a static screenshot file name and private user, log and scroll state.
 */
using UnityEngine;
using Prime31;

public class SocialGUIManager : MonoBehaviourGUI 
{
	public static string screenshotFilename = "someScreenshot.png";
	
	private string userId;
	private bool canUserUseFacebookComposer;
	private string logText;
	private Vector2 scrollPosition = Vector2.zero;
}
