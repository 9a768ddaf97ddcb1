/*
 * Wraps Prime31's FacebookUtility in static calls for login, profile and friend queries, activity
 * posts and friend requests. Login, graph queries and activity posts hand FacebookUtility a
 * matching result callback. On an error, the callback logs it, raises the Failed event with the
 * error text and stops. Otherwise it casts the result to a Hashtable, copies fields into
 * FacebookUser, FacebookFriendList or FacebookActivity, and raises the Success event. Events are
 * raised without a null check, so a handler must be subscribed before the reply arrives. The
 * single instance, set in Start, only runs the coroutine that downloads profile pictures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
public class SocialManager : MonoBehaviour
{
	public delegate void	SessionOpenSuccessEvent();
	public static event		SessionOpenSuccessEvent			SessionOpenSuccess;
	public delegate void	SessionOpenFailEvent(string error);
	public static event		SessionOpenFailEvent			SessionOpenFailed;
	
	public delegate void	GraphMeRequestSuccessEvent(FacebookUser fbUser);
	public static event		GraphMeRequestSuccessEvent		GraphMeRequestSuccess;
	public delegate void	GraphMeRequestFailEvent(string error);
	public static event		GraphMeRequestFailEvent			GraphMeRequestFailed;
	
	public delegate void	GraphFriendsRequestSuccessEvent(FacebookFriendList fbFriendList);
	/// <summary>
	/// Both friend queries raise this pair, so a handler can't tell from the event which query
	/// replied.
	/// </summary>
	public static event		GraphFriendsRequestSuccessEvent	GraphFriendsRequestSuccess;
	public delegate void	GraphFriendsRequestFailEvent(string error);
	public static event		GraphFriendsRequestFailEvent	GraphFriendsRequestFailed;
	
	public delegate void	PostCompletedLevelSuccessEvent(FacebookActivity fbActivity);
	public static event		PostCompletedLevelSuccessEvent	PostCompletedLevelSuccess;
	public delegate void	PostCompletedLevelFailEvent(string error);
	public static event		PostCompletedLevelFailEvent		PostCompletedLevelFailed;
	
	public delegate void	PostGaveTicketSuccessEvent(FacebookActivity fbActivity);
	public static event		PostGaveTicketSuccessEvent		PostGaveTicketSuccess;
	public delegate void	PostGaveTicketFailEvent(string error);
	public static event		PostGaveTicketFailEvent			PostGaveTicketFailed;
	
	public delegate void	PostGavePassportSuccessEvent(FacebookActivity fbActivity);
	public static event		PostGavePassportSuccessEvent	PostGavePassportSuccess;
	public delegate void	PostGavePassportFailEvent(string error);
	public static event		PostGavePassportFailEvent		PostGavePassportFailed;
	
	public delegate void	DialogRequestSuccessEvent(string url);
	public static event		DialogRequestSuccessEvent		DialogRequestSuccess;
	public delegate void	DialogRequestFailEvent(string error);
	public static event		DialogRequestFailEvent			DialogRequestFailed;
	
	/// <summary>
	/// The completed-level entry holds bracketed tokens that FacebookPostCompletedLevel replaces on
	/// each call; the two give entries are posted as they stand.
	/// </summary>
	private static Dictionary<string, string> 	facebookCompletedLevelMessage 			= new Dictionary<string, string> () {{ "level", "http://samples.ogp.me/319971828133199?levelNo=[LevelNo]&starGained=[StarGained]&scoreGained=[ScoreGained]" }}; // url with the parameters. e.x. http://samples.ogp.me/168237629875296?level=1&stars=3&score=$1
	private static Dictionary<string, object> 	facebookGaveTicketMessage 				= new Dictionary<string, object> () {{ "level", "http://samples.ogp.me/319970214800027" }}; // url without the parameters. e.x. http://samples.ogp.me/168312153211177
	private static Dictionary<string, object> 	facebookGavePassportMessage 			= new Dictionary<string, object> () {{ "level", "http://samples.ogp.me/319969094800139" }}; // url without the parameters. e.x. http://samples.ogp.me/168312153211177
	/// <summary>
	/// The single-friend request templates carry a [FriendId] token in "to" and are copied before
	/// it is replaced; the multi-friend templates have no "to" entry.
	/// </summary>
	private static Dictionary<string, string> 	facebookSendTicketToHelpFriendMessage 	= new Dictionary<string, string> () {{ "message", "Here is a ticket!" }, {  "title", "Give a ticket to your friend!" }, { "to", "[FriendId]" }};
	private static Dictionary<string, string> 	facebookSendPassportToHelpFriendMessage = new Dictionary<string, string> () {{ "message", "I will help you unlock the next episode!" }, {  "title", "Here is your passport!" }, { "to", "[FriendId]" }};
	private static Dictionary<string, string> 	facebookSendTicketRequestToFriendMessage 	= new Dictionary<string, string> () {{ "message", "I'm out of tickets could you please send me one?" }, {  "title", "This friend can help you out!" }, { "to", "[FriendId]" }};
	private static Dictionary<string, string> 	facebookSendPassportRequestToFriendMessage 	= new Dictionary<string, string> () {{ "message", "I need to unlock the next episode! Can you please help me out?" }, {  "title", "This friend can help you out!" }, { "to", "[FriendId]" }};
	private static Dictionary<string, string> 	facebookSendTicketRequestsToFriendsMessage 	= new Dictionary<string, string> () {{ "message", "I'm out of tickets could you please send me one?" }, {  "title", "These friends can help you out!" }};
	private static Dictionary<string, string> 	facebookSendPassportRequestsToFriendsMessage 	= new Dictionary<string, string> () {{ "message", "I need to unlock the next episode! Can you please help me out?" }, {  "title", "These friends can help you out!" }};
	
	public static SocialManager inst;
	
	/// <summary>
	/// inst stays null until Unity runs Start here, so the instance's LoadUserPic can't be reached
	/// through inst before then.
	/// </summary>
	public void	Start()
	{
		inst = this;
	}
	
	public static void	Init()
	{
		InitializeFacebook();
	}
	
	public static void  InitializeFacebook()
    {
        FacebookUtility.initialize();
		Debug.Log("SocialManager: Initialize Facebook");
    }
	
	public static void FacebookLogin()
	{
		FacebookUtility.login(FacebookLoginResultCallback);
		Debug.Log("SocialManager: FacebookLogin()");
	}
	
	/// <summary>
	/// Only the error is checked; the result is ignored, so SessionOpenSuccess carries no data.
	/// </summary>
	public static void FacebookLoginResultCallback(string error, object result)
	{
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookLoginResultCallback: " + error );
			SessionOpenFailed(error);
			return;
		}
		SessionOpenSuccess();
	}
	
	public static void FacebookGraphRequestMe()
	{
		FacebookUtility.graphRequestMe(FacebookGraphRequestMeResultCallback);
		Debug.Log("SocialManager: FacebookGraphRequestMe()");
	}
	
	/// <summary>
	/// Required keys id, name, first_name, last_name, timezone and locale are read directly, so a
	/// reply missing one throws. Optional keys are copied only when present and non-empty,
	/// otherwise the FacebookUser defaults stay.
	/// </summary>
	public static void FacebookGraphRequestMeResultCallback(string error, object result)
    {
        Debug.Log("SocialManager: FacebookGraphRequestMeResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookGraphRequestMeResultCallback: " + error );
			GraphMeRequestFailed(error);
			return;
		}
		Prime31.Utils.logObject(result);
		Hashtable dict = result as Hashtable;
		FacebookUser fbUser = new FacebookUser();
		fbUser.Id = dict["id"].ToString();
		fbUser.Name = dict["name"].ToString();
		fbUser.FirstName = dict["first_name"].ToString();
		fbUser.LastName = dict["last_name"].ToString();
		if (dict.ContainsKey("username")) { // username is optional
			if (!string.IsNullOrEmpty(dict["username"].ToString())) {
				fbUser.Username = dict["username"].ToString();
			}
		}
		if (dict.ContainsKey("gender")) { // gender is optional
			if (!string.IsNullOrEmpty(dict["gender"].ToString())) {
				fbUser.Gender = dict["gender"].ToString();
			}
		}
		if (dict.ContainsKey("email")) { // email is optional
			if (!string.IsNullOrEmpty(dict["email"].ToString())) {
				fbUser.Email = dict["email"].ToString();
			}
		}
		// Convert.ToInt32 accepts whatever boxed numeric type the parser produced; a double -5.0
		// becomes -5, and fractions are rounded.
		fbUser.Timezone = Convert.ToInt32(dict["timezone"]);
		fbUser.Locale = dict["locale"].ToString();
		GraphMeRequestSuccess(fbUser);
    }
	
	public static void FacebookGraphRequestFriends()
	{
		FacebookUtility.graphRequestFriends(FacebookGraphRequestFriendsResultCallback);
		Debug.Log("SocialManager: FacebookGraphRequestFriends()");
	}
	
	public static void FacebookGraphRequestFriendsResultCallback(string error, object result)
    {
        Debug.Log("SocialManager: FacebookGraphRequestFriendsResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookGraphRequestFriendsResultCallback: " + error );
			GraphFriendsRequestFailed(error);
			return;
		}
		Prime31.Utils.logObject(result);
		Hashtable dict = result as Hashtable;
		
		FacebookFriendList fbFriendList = new FacebookFriendList();
		// Friends sit in an array under "data"; each entry is a Hashtable with id and name, and a
		// missing installed flag counts as false.
		var friends = (ArrayList)dict["data"];
		foreach (var entry in friends) {
			var friend = entry as Hashtable;
			bool bInstalled = false;
			if (friend.ContainsKey("installed")) {
				bInstalled = (bool)friend["installed"];
			}
			fbFriendList.Add(friend["id"].ToString(), friend["name"].ToString(), bInstalled);
		}
		
		GraphFriendsRequestSuccess(fbFriendList);
    }
	
	public static void FacebookGraphRequestFriendsInstalledApp()
	{
		FacebookUtility.graphRequestFriendsInstalledApp(FacebookGraphRequestFriendsInstalledAppResultCallback);
		Debug.Log("SocialManager: FacebookGraphRequestFriendsInstalledApp()");
	}
	
	/// <summary>
	/// Parses like the plain friends callback, but entries without an installed key are skipped
	/// rather than defaulted; when present, the flag's value is kept as given.
	/// </summary>
	public static void FacebookGraphRequestFriendsInstalledAppResultCallback(string error, object result)
    {
        Debug.Log("SocialManager: FacebookGraphRequestFriendsInstalledAppResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookGraphRequestFriendsInstalledAppResultCallback: " + error );
			GraphFriendsRequestFailed(error);
			return;
		}
		
		Prime31.Utils.logObject(result);
		Hashtable dict = result as Hashtable;
		
		FacebookFriendList fbFriendList = new FacebookFriendList();
		var friends = (ArrayList)dict["data"];
		foreach (var entry in friends) {
			var friend = entry as Hashtable;
			if (friend.ContainsKey("installed")) { // only includes those that installed the app, and excludes otherwise
				fbFriendList.Add(friend["id"].ToString(), friend["name"].ToString(), (bool)friend["installed"]);
			}
		}
		
		GraphFriendsRequestSuccess(fbFriendList);
    }
	
	/// <summary>
	/// Level 12 with 3 stars and 4500 points turns [LevelNo], [StarGained] and [ScoreGained] into
	/// 12, 3 and 4500, and the result is posted as the "level" object of a "complete" action. The
	/// template keeps its tokens because Replace returns a new string.
	/// </summary>
	public static void FacebookPostCompletedLevel(int levelNo, int starGained, int scoreGained)
	{
		string str = facebookCompletedLevelMessage["level"];
		str = str.Replace("[LevelNo]", levelNo.ToString());
		str = str.Replace("[StarGained]", starGained.ToString());
		str = str.Replace("[ScoreGained]", scoreGained.ToString());
		Dictionary<string, object> properties = new Dictionary<string, object> () { { "level", str } };
		FacebookUtility.postActivity("complete", properties, FacebookPostCompletedLevelResultCallback);
		Debug.Log("SocialManager: FacebookPostCompletedLevelDialog: " + properties["level"]);
		Debug.Log("SocialManager: XXX completed XXX in Fruit Crush");
	}
	
	public static void FacebookPostCompletedLevelResultCallback(string error, object result)
    {
        Debug.Log("SocialManager: FacebookPostCompletedLevelResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookPostCompletedLevelResultCallback: " + error );
			PostCompletedLevelFailed(error);
			return;
		}
		
		Prime31.Utils.logObject(result);
		Hashtable dict = result as Hashtable;
		// Only the new activity's id is copied.
		FacebookActivity fbActivity = new FacebookActivity();
		fbActivity.Id = dict["id"].ToString();
		PostCompletedLevelSuccess(fbActivity);
	}
	
	/// <summary>
	/// Posts the static template itself as a "give" action; it has no tokens, so no copy is needed.
	/// </summary>
	public static void FacebookPostGaveTicket()
	{
		FacebookUtility.postActivity("give", facebookGaveTicketMessage, FacebookPostGaveTicketResultCallback);
		Debug.Log("SocialManager: XXX gave a ticket in Fruit Crush");
	}
	
	/// <summary>
	/// Same handling as the completed-level callback, raising the ticket events.
	/// </summary>
	public static void FacebookPostGaveTicketResultCallback(string error, object result)
    {
        Debug.Log("SocialManager: FacebookPostGaveTicketResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookPostGaveTicketResultCallback: " + error );
			PostGaveTicketFailed(error);
			return;
		}
		
		Prime31.Utils.logObject(result);
		Hashtable dict = result as Hashtable;
		FacebookActivity fbActivity = new FacebookActivity();
		fbActivity.Id = dict["id"].ToString();
		PostGaveTicketSuccess(fbActivity);
	}
	
	public static void FacebookPostGavePassport()
	{
		FacebookUtility.postActivity("give", facebookGavePassportMessage, FacebookPostGavePassportResultCallback);
		Debug.Log("SocialManager: XXX gave a passport in Fruit Crush");
	}
	
	/// <summary>
	/// Same handling again, raising the passport events.
	/// </summary>
	public static void FacebookPostGavePassportResultCallback(string error, object result)
    {
        Debug.Log("SocialManager: FacebookPostGavePassportResultCallback");
		if (error != null) {
			Debug.LogError("FacebookManager's FacebookPostGavePassportResultCallback: " + error );
			PostGavePassportFailed(error);
			return;
		}
		
		Prime31.Utils.logObject(result);
		Hashtable dict = result as Hashtable;
		FacebookActivity fbActivity = new FacebookActivity();
		fbActivity.Id = dict["id"].ToString();
		PostGavePassportSuccess(fbActivity);
	}
	
	public static void FacebookSendTicketRequestToFriendId(string friendId)
	{
		// The template is copied first: replacing "to" in the shared static dictionary would
		// remove the token and send every later request to the first friend.
		var properties = new Dictionary<string,string>(facebookSendTicketRequestToFriendMessage);
		properties["to"] = properties["to"].Replace("[FriendId]", friendId);
		FacebookUtility.sendRequestsToFriends(properties);
		Debug.Log("SocialManager: FacebookSendTicketRequestToFriendId(" + friendId + ")");
	}
	
	/// <summary>
	/// The multi-friend template names no recipient.
	/// </summary>
	public static void FacebookSendTicketRequestsToFriends()
	{
		FacebookUtility.sendRequestsToFriends(facebookSendTicketRequestsToFriendsMessage);
		Debug.Log("SocialManager: FacebookSendTicketRequestsToFriends()");
	}
	
	public static void FacebookSendPassportRequestToFriendId(string friendId)
	{
		// Same copy-then-replace as the ticket request, with the passport template.
		var properties = new Dictionary<string,string>(facebookSendPassportRequestToFriendMessage);
		properties["to"] = properties["to"].Replace("[FriendId]", friendId);
		FacebookUtility.sendRequestsToFriends(properties);
		Debug.Log("SocialManager: FacebookSendPassportRequestToFriendId(" + friendId + ")");
	}
	
	public static void FacebookSendPassportRequestsToFriends()
	{
		FacebookUtility.sendRequestsToFriends(facebookSendPassportRequestsToFriendsMessage);
		Debug.Log("SocialManager: FacebookSendPassportRequestsToFriends()");
	}
	
	public static void FacebookSendTicketToHelpFriendId(string friendId)
	{
		// Same copy-then-replace, with the template for giving a ticket.
		var properties = new Dictionary<string,string>(facebookSendTicketToHelpFriendMessage);
		properties["to"] = properties["to"].Replace("[FriendId]", friendId);
		FacebookUtility.sendRequestsToFriends(properties);
		Debug.Log("SocialManager: FacebookSendTicketToHelpFriendId(" + friendId + ")");
	}
	
	public static void FacebookSendPassportToHelpFriendId(string friendId)
	{
		// Same copy-then-replace, with the template for giving a passport.
		var properties = new Dictionary<string,string>(facebookSendPassportToHelpFriendMessage);
		properties["to"] = properties["to"].Replace("[FriendId]", friendId);
		FacebookUtility.sendRequestsToFriends(properties);
		Debug.Log("SocialManager: FacebookSendPassportToHelpFriendId(" + friendId + ")");
	}
	
	public static void FacebookLogout()
	{
		FacebookUtility.logout();
		Debug.Log("SocialManager: FacebookLogout()");
	}
	
	/*
	 * FBPicLoadStatus loadPicStatus could be one of the followings:
	 * - UNLOAD
	 * - LOADING
	 * - SUCCESS
	 */
	public void	LoadUserPic(FacebookBaseUser fbBaseUser)
	{
		StartCoroutine(LoadImageUrl(fbBaseUser));
	}
	
	/// <summary>
	/// Builds the Graph picture address from the user's id and GameConfig's profile size, and marks
	/// the user LOADING before the request starts.
	/// </summary>
	private IEnumerator	LoadImageUrl(FacebookBaseUser fbBaseUser)
	{
		int size = GameConfig.inst.FacebookProfileSize;
		string imgPath = "https://graph.facebook.com/" + fbBaseUser.Id + "/picture?width=" + size;
		fbBaseUser.loadPicStatus = FBPicLoadStatus.LOADING;
		var www = new WWW(imgPath);
 		// Yielding the WWW suspends the coroutine until the download ends.
 		yield return www;
		if (www.error == null) {
  			fbBaseUser.Pic = www.texture;
			fbBaseUser.loadPicStatus = FBPicLoadStatus.SUCCESS;
		}
		else {
			// On any WWW error the status returns to UNLOAD and Pic keeps its old value.
			fbBaseUser.loadPicStatus = FBPicLoadStatus.UNLOAD;
		}
	}
}
