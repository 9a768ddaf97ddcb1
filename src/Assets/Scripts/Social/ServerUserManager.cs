/*
 * Chains a Facebook sign-in through SocialManager events and saves the outcome as user XML.
 * LoadAllInitialServerUserData starts the login and stores the caller's callbacks. An opened
 * session triggers the "me" graph request, which stores fbUser and requests friends. The friends
 * result stores fbFriendList, reports success with an empty string and saves. A failure at any
 * step passes its error to the failed callback. Handlers are attached in Start, so a login started
 * before Start gets no continuation.
 */
using UnityEngine;

public class ServerUserManager : MonoBehaviour 
{
	public delegate void ResultCallbackDelegate(string error);
	/// <summary>
	/// Assigned with "=" in LoadAllInitialServerUserData, which replaces earlier subscribers, so
	/// only the latest caller is notified.
	/// </summary>
	public static event ResultCallbackDelegate successEventCallBack;
	public static event ResultCallbackDelegate failedEventCallBack;
	/// <summary>
	/// Set to the most recently started instance.
	/// </summary>
	public static ServerUserManager inst = null;

	public FacebookUser fbUser { get; set; }
	public FacebookFriendList fbFriendList { get; set; }

	// Use this for initialization
	void Start () 
	{
		inst = this;
		SocialManager.SessionOpenSuccess += sessionOpenedEvent;
		SocialManager.SessionOpenFailed += loginFailedEvent;
		SocialManager.GraphMeRequestSuccess += graphMeRequestCompletedEvent;
		SocialManager.GraphMeRequestFailed += graphMeRequestFailedEvent;
		SocialManager.GraphFriendsRequestSuccess += graphFriendsRequestCompletedEvent;
		SocialManager.GraphFriendsRequestFailed += graphFriendsRequestFailedEvent;
	}
	
	void OnDestroy ()
	{
		SocialManager.SessionOpenSuccess -= sessionOpenedEvent;
		SocialManager.SessionOpenFailed -= loginFailedEvent;
		SocialManager.GraphMeRequestSuccess -= graphMeRequestCompletedEvent;
		SocialManager.GraphMeRequestFailed -= graphMeRequestFailedEvent;
		SocialManager.GraphFriendsRequestSuccess -= graphFriendsRequestCompletedEvent;
		SocialManager.GraphFriendsRequestFailed -= graphFriendsRequestFailedEvent;
	}

	// Update is called once per frame
	void Update () 
	{
	}

	public void LoadAllInitialServerUserData(ResultCallbackDelegate successEvent, ResultCallbackDelegate failedEvent)
	{
		SocialManager.FacebookLogin ();

		successEventCallBack = successEvent;
		failedEventCallBack = failedEvent;
	}

	/// <summary>
	/// Clearing both fields makes Save delete the stored XML files.
	/// </summary>
	public void LogOut ()
	{
		fbUser = null;
		fbFriendList = null;

		Save ();
	}

	void sessionOpenedEvent()
	{
		SocialManager.FacebookGraphRequestMe ();
	}

	void loginFailedEvent(string error)
	{
		// Assumes LoadAllInitialServerUserData has already set the callback.
		failedEventCallBack(error);
	}

	void graphMeRequestCompletedEvent(FacebookUser fbUserResult)
	{
		this.fbUser = fbUserResult;
		SocialManager.FacebookGraphRequestFriendsInstalledApp ();
	}
	
	void graphMeRequestFailedEvent(string error)
	{
		failedEventCallBack(error);
	}

	void graphFriendsRequestCompletedEvent(FacebookFriendList fbFriendListResult)
	{
		this.fbFriendList = fbFriendListResult;

		// Success is reported before the data is written to disk.
		successEventCallBack(string.Empty);
		
		Save ();
	}
	
	void graphFriendsRequestFailedEvent(string error)
	{
		failedEventCallBack(error);
	}

	/// <summary>
	/// Mirrors the current fields on disk: a non-null field is serialized, and a null one deletes
	/// its file.
	/// </summary>
	private void Save ()
	{
		if (fbUser != null) {
			string xmlTextFacebookUser = XML.SerializeObject (fbUser, "FacebookUser");
			XML.CreateUserXML("SocialData/FacebookUser.xml", xmlTextFacebookUser);
		} else {
			XML.DeleteUserXML("SocialData/FacebookUser.xml");
		}
		
		if (fbFriendList != null) {
			string xmlTextFacebookFriendList = XML.SerializeObject (fbFriendList, "FacebookFriendList");
			XML.CreateUserXML("SocialData/FacebookFriendList.xml", xmlTextFacebookFriendList);
		} else {
			XML.DeleteUserXML("SocialData/FacebookFriendList.xml");
		}
	}

	/// <summary>
	/// An empty string from LoadUserXML means no saved file; that field then keeps its current
	/// value.
	/// </summary>
	private void Load ()
	{
		string xmlTextFacebookUser = XML.LoadUserXML ("SocialData/FacebookUser.xml");
		if (xmlTextFacebookUser != string.Empty) {
			fbUser = XML.DeserializeObject (xmlTextFacebookUser, "FacebookUser") as FacebookUser;
		}
		
		string xmlTextFacebookFriendList = XML.LoadUserXML ("SocialData/FacebookFriendList.xml");
		if (xmlTextFacebookFriendList != string.Empty) {
			fbFriendList = XML.DeserializeObject (xmlTextFacebookFriendList, "FacebookFriendList") as FacebookFriendList;
		}
	}
}
