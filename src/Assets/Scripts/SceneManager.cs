/*
 * Drives scene changes as a state machine that persists across loads. LoadScene despawns popups
 * and enters Destroying. Update waits until PopupManager is clean, then switches to Loading and
 * starts StartLoader. StartLoader hides and destroys the old scene, picks music, loads the new
 * level additively and either finishes through LoadSceneDone or runs an ad countdown. In the ad
 * case the continue button calls LoadSceneDone, and LoadSceneDone returns the state to Normal.
 * While Loading, Update shows a spinning loader or the ad panel, and in Normal it removes them.
 * PushMessageData routes messages to the current scene's handlers.
 */
using System; 
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// Class holding all data for dealing with GUI and input event in game
/// </summary>
public class SceneManager : MonoBehaviour
{
	public static SceneManager inst;

	public GameObject currentScene ;

	public string currentSceneName;

	[HideInInspector]
	public GameObject previousScene ;

	public Transform screenBlockPrefab;

	public Transform miniLoaderPrefab;

	public Transform adsLoaderPrefab;
	
	tk2dSprite miniLoader;

	tk2dSprite miniLoaderRing;

	float miniLoaderTimer = 0;

	float DPI ;

	public enum ScenceState
	{
		Loading , Normal , Destroying,
	}

	public ScenceState state = ScenceState.Normal;

	Vector3 initPos;

	Transform adsLoader;

	ClickItem screenBlock;

	bool toShowAds;

	float adsDelayTime;

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad (gameObject);
	}
	
	// Use this for initialization
	void Start () {

		DPI = Screen.dpi;

		// Screen.dpi is 0 when the platform cannot report it, so a fixed density is used instead.
		if( DPI == 0)
			DPI = Device.PPI_IPHONE;

		initPos = new Vector3(Screen.width * 0.5f , Screen.height * 0.5f , 0);

		Utils.LogWarning ("SceneManager:Start() ");
		EtceteraAndroid.initTTS();
		
		string uid = SystemInfo.deviceUniqueIdentifier;
		Utils.LogWarning("UID : " + uid );
	}
	
	// Update is called once per frame
	void Update () {

		if(state == ScenceState.Loading)
		{
			if(!toShowAds)
			{
				if(miniLoader == null)
				{
					Vector3 camPos = currentScene.camera.transform.position;
					camPos.x += Screen.width * 0.5f;
					camPos.y += Screen.height * 0.5f;
					camPos.z +=  0.305f;

					// A screen at exactly BASE_PPI gets a loader scale of 1.5; denser screens get
					// proportionally larger.
					float factor = DPI * 1.5f / Device.BASE_PPI;

					miniLoader = ((Instantiate(miniLoaderPrefab, camPos , Quaternion.identity) as Transform).GetComponent<tk2dSprite>());
					miniLoader.transform.localScale = new Vector3(factor , factor , 1);

					miniLoaderRing = (miniLoader.gameObject.transform.FindChild("Ring").GetComponent<tk2dSprite>());

					miniLoaderTimer = 0;
				}

				// Counts down 500 per second and is used directly as the ring's z angle in
				// degrees, spinning it continuously.
				miniLoaderTimer -= Time.deltaTime * 500;
				miniLoaderRing.transform.eulerAngles = new Vector3(0,0,miniLoaderTimer);

			}
			else
			{
				if(adsLoader == null)
				{

					Vector3 camPos = currentScene.camera.transform.position;
					camPos.x += Screen.width * 0.5f;
					camPos.y += Screen.height * 0.5f;
					camPos.z = -17;

					adsLoader = Instantiate(adsLoaderPrefab, camPos , Quaternion.identity) as Transform;

					float factor = Main.APP_SCALE;
					adsLoader.transform.localScale = new Vector3(factor , factor , 1);

					Button continueBtn = adsLoader.FindChild("ButtonContinue").GetComponent<Button>();
					continueBtn.SetText(Localization.res.Continue.ToUpper());

					tk2dTextMesh loadingTxt = adsLoader.FindChild("LoadingText").FindChild("Anim").GetComponent<tk2dTextMesh>();
					loadingTxt.text = Localization.res.Loading.ToUpper();
					loadingTxt.Commit();
					
				}
				else
				{
					// Devices read every touch, the editor reads mouse button 0; in both cases the
					// input reaches this class's ProcessInput, which handles the ad panel.
					if(!Application.isEditor)
					{
						foreach (Touch touch in Input.touches) {
							if(ProcessInput(touch.phase == TouchPhase.Began , touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved , touch.phase == TouchPhase.Ended , touch.position,touch.fingerId))
								continue;
						}
					}
					else
					{
						if(ProcessInput(Input.GetMouseButtonDown(0) , Input.GetMouseButton(0) ,Input.GetMouseButtonUp(0) , Input.mousePosition , 0))
							return;
					}
				}
			}
		}
		else if(state == ScenceState.Normal)
		{
			CheckExitAndroidAppCondition();
			// The spinner is removed once the state is back to Normal; otherwise an ad panel still
			// on screen is destroyed and the ad flag cleared.
			if(!toShowAds && miniLoader != null)
			{
				Destroy(miniLoader.gameObject);
				miniLoader = miniLoaderRing = null;
			}
			else if(adsLoader != null)
			{
				Destroy(adsLoader.gameObject);
				toShowAds = false;
			}
		}
		else if(state == ScenceState.Destroying)
		{
			// Loading waits until every popup has finished despawning.
			if(PopupManager.inst.IsClean())
			{
				state = ScenceState.Loading;
				StartCoroutine(StartLoader(currentSceneName));
			}
		}
		
	}
	
	/// <summary>
	/// Messages for LevelSelect or Game are delivered only when the current scene carries that
	/// component; Profile messages are dropped.
	/// </summary>
	public void PushMessageData (MessageData messageData)
	{
		switch((GameUtils.TO_WHOM)messageData.To)
		{
			case GameUtils.TO_WHOM.LevelSelect:
			{
				LevelSelect levelManager = currentScene.GetComponent<LevelSelect>();
				if(levelManager != null)
				{
					levelManager.MessageReciever(messageData);
				}
				break;
			}
			case GameUtils.TO_WHOM.Game:
			{
				GameScene.GameSceeneManager gameManager = currentScene.GetComponent<GameScene.GameSceeneManager>();
				if(gameManager != null)
				{
					gameManager.MessageReciever(messageData);
				}
				break;
			}
			case GameUtils.TO_WHOM.Profile:
			{
				break;
			}
			case GameUtils.TO_WHOM.Popup:
			{
				PopupManager.inst.MessageReciever(messageData);
				break;
			}
		}
	}

	/// <summary>
	/// Requests made while not in Normal are ignored, so a second call during a transition has no
	/// effect.
	/// </summary>
	public void LoadScene(string sceneName , bool toShowAds = false)
	{
		if(state == ScenceState.Normal)
		{
			this.toShowAds = toShowAds;
			this.currentSceneName = sceneName;
			//despawn all popups
			PopupManager.inst.DespawnAllPopup();
			
			state = ScenceState.Destroying;
		}
	}
	
	IEnumerator StartLoader(string loadSceneName)
	{
		state = ScenceState.Loading;
		// Deactivating stops the old scene; the screen block covers input only when no ad panel
		// will be shown.
		currentScene.SetActive(false);

		if(!toShowAds)
		{
			SpawnScreenBlock();
		}

		currentScene.GetComponent<BaseScene>().Destroy();
		
		if(loadSceneName.Equals("GameScreen"))
		{
			try
			{
				// Uses the level's bgm name as an enum value; a parse failure or missing level
				// data falls back to gameplay music.
				BGM bgm = (BGM)(System.Enum.Parse( typeof(BGM) , Main.inst.currentLevelData.bgm));
				AudioManager.inst.PlayBGM(bgm , true);
			}
			catch
			{
				AudioManager.inst.PlayBGM(BGM.GAMEPLAY , true);
			}
		}
		else
		{
			AudioManager.inst.PlayBGM(BGM.MENU_MAP , true);
		}

		yield return new WaitForSeconds(0.1f);

		// The load is additive, so the old scene's objects stay until destroyed below.
		AsyncOperation async = Application.LoadLevelAdditiveAsync(loadSceneName);
		yield return async;


		if(currentScene)
		{
			foreach(Transform child in currentScene.transform)
				Destroy(child.gameObject);
			Destroy(currentScene);
		}

		Resources.UnloadUnusedAssets();

		
		yield return new WaitForSeconds(0.1f);

		if(!toShowAds)
		{
			StartCoroutine(LoadSceneDone());
		}
		else
		{
			// Ad path: counts StaticAdsRemainingTime (3.1 s by default) down frame by frame, then
			// animates the loading text out and the continue button in; LoadSceneDone runs only
			// after that button is pressed.
			adsDelayTime = GameConfig.inst.StaticAdsRemainingTime;
			while(adsDelayTime > 0)
			{
				adsDelayTime -= Time.deltaTime;
				yield return null;
			}

			adsLoader.FindChild("LoadingText").FindChild("Anim").animation.Play("BARbottom-Out");

			adsLoader.FindChild("ButtonContinue").transform.FindChild("Anim").animation.Play("ScaleIN");

		}

	}
	
	IEnumerator LoadSceneDone ()
	{
		// Every loaded scene must have a root object named "Camera" with a BaseScene component; it
		// is scaled by APP_SCALE.
		currentScene = GameObject.Find("Camera");
		currentScene.transform.localScale = new Vector3(Main.APP_SCALE , Main.APP_SCALE , 1);
		BaseScene scene = currentScene.GetComponent<BaseScene>();
		
		// Init runs only after the scene reports isDone, and the screen block stays up until 0.1 s
		// after Init.
		while(!scene.isDone)
		{
			yield return null;
		}

		scene.Init();

		yield return new WaitForSeconds(0.1f);

		DespawnScreenBlock();

		state = ScenceState.Normal;
	}

	public bool IsLoading()
	{
		return state == ScenceState.Loading;
	}

	void SpawnScreenBlock ()
	{
		if(screenBlock == null)
		{
			screenBlock = ((Instantiate(screenBlockPrefab, Vector3.zero , Quaternion.identity) as Transform).gameObject.GetComponent<ClickItem>());
			screenBlock.Init();
			// Stretched by the screen size over 128 per axis, e.g. 640x960 gives 5 by 7.5.
			screenBlock.transform.localScale = new Vector3(Screen.width / 128f , Screen.height / 128f , 1);
		}
		screenBlock.transform.position = initPos + new Vector3(0 , currentScene.camera.transform.position.y ,currentScene.camera.transform.position.z + 0.41f);
	}

	void DespawnScreenBlock () 
	{
		if(screenBlock != null)
		{
			GameObject.Destroy(screenBlock.gameObject);
			screenBlock = null;
		}
	}

	/// <summary>
	/// Used only while the ad panel exists. The continue button is disabled and finishes the load,
	/// and a tap on the board opens the store page. It always returns false.
	/// </summary>
	public bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
	{
		Ray ray = GetRay(inputPosition);

		Button newButton = adsLoader.FindChild("ButtonContinue").GetComponent<Button>();
		ClickItem boardNode = adsLoader.FindChild("BoardNode").GetComponent<ClickItem>();

		if(newButton != null &&newButton.ProcessInput(pressed , hold , released , ray))
		{
			newButton.disabled = true;
			StartCoroutine(LoadSceneDone());
		}
		else if(boardNode != null && boardNode.ProcessInput(pressed , hold , released , ray))
		{
			Application.OpenURL(GameConfig.inst.StaticAdsAndroidUrl);
			
		}

		return false;
	}

	public Ray GetRay(Vector2 inputPosition)
	{
		// Rays come from whichever object is named "Camera"; with none, a default Ray is returned.
		GameObject cameraObject = GameObject.Find("Camera");
		if(cameraObject != null)
			return cameraObject.camera.ScreenPointToRay(new Vector3(inputPosition.x , inputPosition.y , 0));

		return new Ray();
	}


	// asks for confirmation before exiting when the back key is pressed
	void CheckExitAndroidAppCondition() 
	{
		if ( Input.GetKeyDown( KeyCode.Escape ) ) 
		{
			// The handler is added on each back-key press and removed again in the callback.
			EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraExitOkCancelPressed;
			EtceteraAndroid.showAlert( "Warning", "Do you want to exit game?", "OK", "Cancel" );
			

		}
	}
	
	// handle event click OK or Cancel for exit android app
	void onEtceteraExitOkCancelPressed( string msg )
	{
		// Compares the pressed button's label case-insensitively with "ok"; any other label only
		// unsubscribes.
		if (msg.ToLowerInvariant () == "ok") {			
			Utils.LogWarning("Main:Exit App OK");
			StopAllCoroutines();
			Application.Quit(); 
			// The process is killed right after Quit.
			Process.GetCurrentProcess().Kill();
			EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraExitOkCancelPressed;
		} else {
			EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraExitOkCancelPressed;
		}
	}
	


}
