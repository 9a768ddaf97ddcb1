/*
 * Facebook test popup: it listens to the static success and failure events of SocialManager,
 * starts Facebook initialisation, and writes each result to an on-screen console text mesh and,
 * for most events, to the Unity log. Awake subscribes the handlers and OnDestroy removes the same
 * set, while Start resolves the child objects those handlers write to. A sample friend's picture
 * is requested in Start and polled in Update until it has loaded, then attached under the console.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestFacebookPopup : BasePopup
{
	private Button buttonClose;
	private Button initBtn, loginBtn,profileBtn,friendBtn, friendAppBtn, postBtn, sendRequestBtn, logoutBtn;

    private tk2dTextMesh titleText, logText;

    private FacebookFriend fbFriend;
    /// <summary>
    /// Set once the sample picture has been parented, so Update attaches it only once.
    /// </summary>
    private bool added = false;

	/// <summary>
	/// Every failure event shares ShowErrorMessage, which appends the error string as a new console
	/// line.
	/// </summary>
	private void Awake()
	{
        SocialManager.SessionOpenSuccess    += ShowSessionOpenedMessage;
        SocialManager.SessionOpenFailed     += ShowErrorMessage;

        SocialManager.GraphMeRequestSuccess += ShowMyProfile;
        SocialManager.GraphMeRequestFailed  += ShowErrorMessage;

        SocialManager.GraphFriendsRequestSuccess    += ShowFriendList;
        SocialManager.GraphFriendsRequestFailed     += ShowErrorMessage;

        SocialManager.PostCompletedLevelSuccess += ShowCompletedLevel;
        SocialManager.PostCompletedLevelFailed  += ShowErrorMessage;

        SocialManager.PostGaveTicketSuccess     += ShowGaveTicket;
        SocialManager.PostGaveTicketFailed      += ShowErrorMessage;

        SocialManager.PostGavePassportSuccess   += ShowGavePassport;
        SocialManager.PostGavePassportFailed    += ShowErrorMessage;

        SocialManager.DialogRequestSuccess      += ShowRequestUrl;
        SocialManager.DialogRequestFailed       += ShowErrorMessage;
	}

	/// <summary>
	/// Must mirror the Awake list exactly: a handler left on a static event keeps this popup
	/// reachable after it is destroyed and would still be invoked.
	/// </summary>
	private void OnDestroy()
	{
        SocialManager.SessionOpenSuccess    -= ShowSessionOpenedMessage;
        SocialManager.SessionOpenFailed     -= ShowErrorMessage;

        SocialManager.GraphMeRequestSuccess -= ShowMyProfile;
        SocialManager.GraphMeRequestFailed  -= ShowErrorMessage;

        SocialManager.GraphFriendsRequestSuccess    -= ShowFriendList;
        SocialManager.GraphFriendsRequestFailed     -= ShowErrorMessage;

        SocialManager.PostCompletedLevelSuccess -= ShowCompletedLevel;
        SocialManager.PostCompletedLevelFailed  -= ShowErrorMessage;

        SocialManager.PostGaveTicketSuccess     -= ShowGaveTicket;
        SocialManager.PostGaveTicketFailed      -= ShowErrorMessage;

        SocialManager.PostGavePassportSuccess   -= ShowGavePassport;
        SocialManager.PostGavePassportFailed    -= ShowErrorMessage;

        SocialManager.DialogRequestSuccess      -= ShowRequestUrl;
        SocialManager.DialogRequestFailed       -= ShowErrorMessage;
	}

	private void Start()
	{
        // node must be found first because every child lookup goes through it; a missing child
        // name makes the chained gameObject access throw.
        node = transform.FindChild("TransformNode");

		buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent< Button >();
        initBtn     = node.FindChild("Button1").gameObject.GetComponent< Button >();
        loginBtn    = node.FindChild("Button2").gameObject.GetComponent< Button >();
        profileBtn  = node.FindChild("Button3").gameObject.GetComponent< Button >();
        friendBtn   = node.FindChild("Button4").gameObject.GetComponent< Button >();
        friendAppBtn= node.FindChild("Button5").gameObject.GetComponent< Button >();
        postBtn     = node.FindChild("Button6").gameObject.GetComponent< Button >();
        sendRequestBtn  = node.FindChild("Button8").gameObject.GetComponent< Button >();
        logoutBtn   = node.FindChild("Button9").gameObject.GetComponent< Button >();

        // The console starts empty; a tk2dTextMesh shows changed text only after Commit(), which
        // is why each handler ends with it.
        logText     = node.FindChild("Console").gameObject.GetComponent< tk2dTextMesh >();
        logText.text = string.Empty;
        logText.Commit();

		// btnList receives every Button under node, including any not stored in a field here.
		btnList.AddRange(node.GetComponentsInChildren< Button >());

        toShow = true;

        // Called after Awake has subscribed the handlers, so they are already in place when
        // SocialManager starts raising its events.
        SocialManager.InitializeFacebook();

        // Hard-coded sample friend whose picture is requested at once; Update watches its
        // loadPicStatus.
        fbFriend        = new FacebookFriend();
        fbFriend.Id     = "100000000000001";
        fbFriend.Name   = "Sample Friend";
        SocialManager.inst.LoadUserPic( fbFriend );
	}

    public override void Update()
    {
        base.Update();

        // Polled every frame; any status other than SUCCESS just waits, so a failed load never
        // attaches anything.
        if( !added && fbFriend.loadPicStatus == FBPicLoadStatus.SUCCESS ) {
            GameObject pic = fbFriend.GetPictureGameObject();
            // Parenting under the console with a zero local position puts the picture at the
            // console's origin.
            pic.transform.parent = logText.transform;
            pic.transform.localPosition = Vector3.zero;

            added = true;
        }
    }

	/// <summary>
	/// Always false, so none of the buttons found in Start trigger an action from here.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
        return false;
	}

	/// <summary>
	/// Starts the slide-out animation and sets toDestroy, leaving the actual removal to whatever
	/// reads that flag.
	/// </summary>
	public override void DespawnPopup()
	{
		node.animation.Play( "Slide-TopOUT" );
		toDestroy = true;
	}

    private void ShowErrorMessage( string error )
    {
        // Each message goes on its own line; the text only grows and is never trimmed.
        logText.text += "\n" + error;
        logText.Commit();
    }

    private void ShowSessionOpenedMessage()
    {
        Debug.Log( "TEST: ShowSessionOpenedMessage()" );

        logText.text += "\nSession\'s opened!!!";
        logText.text += "\n++++++++++END++++++++++";
        logText.Commit();
    }

    private void ShowMyProfile( FacebookUser fbUser )
    {
        Debug.Log( "TEST: ShowMyProfile( FacebookUser fbUser )" );

        logText.text += "\nShowMyProfile";
        logText.text += "\n++++++++START++++++++++";

        // A null Id counts as no profile: only the heading and START marker are written, with no
        // END marker.
        if( fbUser.Id != null ) {
            logText.text += "\nID: " + fbUser.Id;
            Debug.Log( "\nID: " + fbUser.Id );

            logText.text += "\nName: " + fbUser.Name;
            Debug.Log( "\nName: " + fbUser.Name );

            logText.text += "\nFirst Name: " + fbUser.FirstName;
            Debug.Log( "\nFirst Name: " + fbUser.FirstName );

            logText.text += "\nLast Name: " + fbUser.LastName;
            Debug.Log( "\nLast Name: " + fbUser.LastName );

            logText.text += "\nUser Name: " + fbUser.Username;
            Debug.Log( "\nUser Name: " + fbUser.Username );

            logText.text += "\nGender: " + fbUser.Gender;
            Debug.Log( "\nGender: " + fbUser.Gender );

            logText.text += "\nEmail: " + fbUser.Email;
            Debug.Log( "\nEmail: " + fbUser.Email );

            logText.text += "\nTime Zone: " + fbUser.Timezone;
            Debug.Log( "\nTime Zone: " + fbUser.Timezone );

            logText.text += "\nLocale: " + fbUser.Locale;
            Debug.Log( "\nLocale: " + fbUser.Locale );

            logText.text += "\n++++++++++END++++++++++";
        }

        logText.Commit();
    }

    private void ShowFriendList( FacebookFriendList fbFriendList )
    {
        Debug.Log( "TEST: ShowFriendList( FacebookFriendList fbFriendList )" );

        logText.text += "\nShowFriendList";
        logText.text += "\n++++++++START++++++++++";

        // The loop variable hides the fbFriend field, so the sample friend is untouched. Each
        // friend adds three lines, so two friends give six lines between START and END, and an
        // empty list gives just the two markers.
        foreach( FacebookFriend fbFriend in fbFriendList.GetFacebookFriendsList() ) {
            logText.text += "\nID: " + fbFriend.Id;
            Debug.Log( "\nID: " + fbFriend.Id );

            logText.text += "\nName: " + fbFriend.Name;
            Debug.Log( "\nName: " + fbFriend.Name );

            logText.text += "\nInstalled: " + fbFriend.Installed;
            Debug.Log( "\nInstalled: " + fbFriend.Installed );
        }

        logText.text += "\n+++++++++END+++++++++++";
        logText.Commit();
    }

    private void ShowCompletedLevel( FacebookActivity fbActivity )
    {
        Debug.Log( "TEST: ShowCompletedLevel( FacebookActivity fbActivity )" );

        logText.text += "\nShowCompletedLevel";
        logText.text += "\n++++++++START++++++++++";

        // Same null-Id rule as ShowMyProfile; the logged sentence is fixed text with a placeholder
        // instead of the player's name.
        if( fbActivity.Id != null ) {
            logText.text += "\nID: " + fbActivity.Id; Debug.Log( "\nID: " + fbActivity.Id );

            logText.text += "\nXXX completed a level in Fruit Crush"; Debug.Log( "\nXXX completed a level in Fruit Crush" );

            logText.text += "\n++++++++++END++++++++++";
        }

        logText.Commit();
    }

    private void ShowGaveTicket( FacebookActivity fbActivity )
    {
        Debug.Log( "TEST: ShowGaveTicket( FacebookActivity fbActivity )" );

        logText.text += "\nShowGaveTicket";
        logText.text += "\n++++++++START++++++++++";

        // Same pattern as ShowCompletedLevel, with a different fixed sentence.
        if( fbActivity.Id != null ) {
            logText.text += "\nID: " + fbActivity.Id; Debug.Log( "\nID: " + fbActivity.Id );

            logText.text += "\nXXX gave a ticket in Fruit Crush"; Debug.Log( "\nXXX gave a ticket in Fruit Crush" );

            logText.text += "\n++++++++++END++++++++++";
        }

        logText.Commit();
    }

    private void ShowGavePassport( FacebookActivity fbActivity )
    {
        Debug.Log( "TEST: ShowGavePassport( FacebookActivity fbActivity )" );

        logText.text += "\nShowGavePassport";
        logText.text += "\n++++++++START++++++++++";

        // Same pattern again; only the fixed sentence differs.
        if( fbActivity.Id != null ) {
            logText.text += "\nID: " + fbActivity.Id; Debug.Log( "\nID: " + fbActivity.Id );

            logText.text += "\nXXX gave a passport in Fruit Crush"; Debug.Log( "\nXXX gave a passport in Fruit Crush" );

            logText.text += "\n++++++++++END++++++++++";
        }

        logText.Commit();
    }

    private void ShowRequestUrl( string url )
    {
        Debug.Log( "TEST: ShowRequestUrl( string url )" );

        // A null or empty URL writes nothing and skips Commit. Unlike the other handlers, this one
        // puts its heading inside the START and END markers.
        if( !string.IsNullOrEmpty( url ) ) {
            logText.text += "\n++++++++START++++++++++";
            logText.text += "\nShowRequestUrl(" + url + ")";
            logText.text += "\n+++++++++END+++++++++++";

            logText.Commit();
        }
    }
}
