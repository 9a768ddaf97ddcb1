/*
 * Welcome popup: Start resolves the Play, Options and Follow buttons, pins Options and Follow near
 * the bottom corners of the screen, labels Play and registers the three in btnList. ProcessInput
 * checks each button in turn. Play starts level 1 directly or opens level select, Options spawns a
 * popup, and Follow records a first visit and opens the configured Facebook page.
 */
using System.Collections.Generic;
using UnityEngine;

public class WelcomePopup : BasePopup
{
	private Button		buttonPlay;
	private Button		buttonInfo;
	private Button		buttonSocial;
	private Button		buttonFlurry;
    private Button      buttonOptions;
	private Button		buttonFollow;
	private Button      buttonStoreKit;
	private Switch		switchSound;
	private tk2dTextMesh titleText, objectiveText;
	
	private void Start()
	{
        node = transform.FindChild("TransformNode");
        
	    buttonPlay      = node.FindChild("ButtonPlay").GetComponent< Button >();
        buttonOptions   = node.FindChild("ButtonOption").GetComponent< Button >();
		buttonFollow	= node.FindChild("ButtonFollow").GetComponent< Button >();

        Transform button = node.FindChild("ButtonOption").transform;
        // Half the screen size in scaled units marks the edge. With width 960, height 640 and
        // APP_SCALE 2, Options lands at (-180, -80) and Follow at (90, -80); z is kept.
        button.localPosition = new Vector3( ( -Screen.width / ( 2.0f * Main.APP_SCALE ) ) + 60.0f, ( -Screen.height / ( 2.0f * Main.APP_SCALE ) ) + 80.0f, button.localPosition.z );
        button = node.FindChild("ButtonFollow").transform;
        button.localPosition = new Vector3( ( Screen.width / ( 2.0f * Main.APP_SCALE ) ) - 150.0f, ( -Screen.height / ( 2.0f * Main.APP_SCALE ) ) + 80.0f, button.localPosition.z );

        SetAllText();

        btnList.Add( buttonPlay );
        btnList.Add( buttonOptions );
        btnList.Add( buttonFollow );

        toShow = true;
	}

	public void ServerLoadSuccess( string message )
	{
		Debug.Log( "Done Loading!!!" );
    }

    public void ServerLoadFailed( string error )
	{
		Debug.Log( "Failed - " + error );
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
        if( buttonPlay != null && buttonPlay.ProcessInput( pressed, hold, released, ray ) )
		{
			// A player whose last unlocked level is 1 skips level select: the level id is set,
			// level 1 data is loaded and the game screen opens directly.
			int unlockedLevelNumber = Main.inst.userInfo.GetLastUnlockedLevel();

			if(unlockedLevelNumber == 1)
			{
				Main.inst.userInfo.levelId = 1;
				Main.inst.currentLevelData = LevelDataManager.LoadLevel(1);
				SceneManager.inst.LoadScene( "GameScreen", false );
			}
			else
			{
				SceneManager.inst.LoadScene( "LevelSelect", false );
			}
		}

        if( buttonFlurry != null && buttonFlurry.ProcessInput( pressed, hold, released, ray ) )
        {
            PopupManager.inst.SpawnPopup( POPUP_TYPE.TEST_FLURRY, string.Empty );
        }

        if( buttonStoreKit != null && buttonStoreKit.ProcessInput( pressed, hold, released, ray ) )
        {
            PopupManager.inst.SpawnPopup( POPUP_TYPE.TEST_STOREKIT, string.Empty );
        }

        if( buttonOptions != null && buttonOptions.ProcessInput( pressed, hold, released, ray ) )
		{
			PopupManager.inst.SpawnPopup( POPUP_TYPE.OPTION2, string.Empty );
		}

		if( buttonFollow != null && buttonFollow.ProcessInput( pressed, hold, released, ray ) )
		{
			// facebookLiked makes the VisitFB event, carrying the furthest unlocked level, log
			// only on the first press; the page opens on every press.
			if(!Main.inst.userInfo.facebookLiked)
			{
				Main.inst.userInfo.facebookLiked = true;
				Dictionary <string, string> parameters = new Dictionary <string, string>();
				parameters.Add("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel().ToString());
				FlurryUtility.logEventWithParameters("VisitFB",parameters,false);
			}
			Application.OpenURL(GameConfig.inst.FacebookUrl);
		}

        // Always false, even after a button has acted.
        return false;
	}

    /// <summary>
    /// Only the Play label is localized here; the Options and Follow buttons keep their existing
    /// text.
    /// </summary>
    public override void SetAllText()
    {
        buttonPlay.SetText( Localization.res.Play.ToUpper() );
    }
}
