/*
 * Bootstraps the app as a persistent object. Awake derives the global screen scale. Start
 * initializes data managers in dependency order (levels, config, settings, localization, user
 * info, boosters), starts an analytics session and loads the welcome scene. Pause and quit end the
 * session and resume restarts it.
 */
using System;
using System.Xml.Serialization;
using Random = UnityEngine.Random;

using UnityEngine;


public class Main : MonoBehaviour {

	public enum APP_STATE { MenuScene, GameScene }

	public static bool debugGenerateAllData = false;

	/// <summary>The instance.</summary>
	public static Main inst;

	// Scale factor of the screen against the base resolution
	public static float APP_SCALE;

	//scale width & height
	public static float BASE_WIDTH = 640f;
	public static float BASE_HEIGHT = 960f;
	public static bool BASED_WIDTH = true;

	public UserInfo userInfo ;

	public LevelData currentLevelData;

	public static string flurryKey = "YOUR_FLURRY_API_KEY";
	
	
	public Main() {
	}

	void Awake()
	{
		inst = this;

		// Scale against the 640x960 base, by width when BASED_WIDTH is set: a 1080-wide screen
		// gives 1080 / 640 = 1.6875.
		APP_SCALE = BASED_WIDTH ? Screen.width / BASE_WIDTH : Screen.height / BASE_HEIGHT;
		Application.targetFrameRate = 60;
		
	}
	
	// Use this for initialization
	void Start () 
	{
		// Kept alive across scene loads so inst and userInfo stay valid.
		DontDestroyOnLoad(this);

		LevelDataManager.Init();

		GameConfig.LoadGameConfig();
	    // Writes the just-loaded config back to the user file.
	    GameConfig.Save();

		GameSetting.LoadGameSetting();

		// Settings must be loaded first because the language code comes from them.
		Localization.Init(GameSetting.inst.languageCode);

		userInfo = UserInfoManager.Init();

		UserInfoManager.ValidataUserInfo();

		BoosterManager.inst.Init();

		Debug.LogWarning("Main.Start Call FlurryUtility.startSessionAndroid()");
		FlurryUtility.startSessionAndroid(0,null,flurryKey,true, true);

		SceneManager.inst.LoadScene("WelcomeScreen");
	}


	void Update()
	{
	}

	/// <summary>
	/// The analytics session is closed when the app is paused and reopened on resume.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if(pause)
		{
			Debug.LogWarning("Main.OnApplicationPause:True Call FlurryAndroid.onEndSession()");
			FlurryAndroid.onEndSession();
		}
		else
		{
			Debug.LogWarning("Main.OnApplicationPause:False Call FlurryUtility.startSessionAndroid()");
			FlurryUtility.startSessionAndroid(0,null,flurryKey,true,true);
		}
		
	}

	void OnApplicationQuit() 
	{
		Debug.LogWarning("Main.OnApplicationQuit : FlurryAndroid.onEndSession()");
		FlurryAndroid.onEndSession();
	}


}
