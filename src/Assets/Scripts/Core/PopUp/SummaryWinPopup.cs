/*
 * Level complete popup. Start fills in the title and labels and sets up the score label to run
 * from 0 to the final score. It then works out a star count against the level's three score
 * targets, queues that many star sprites in showList, and registers the next and retry buttons.
 * Retry logs analytics and reopens the in-game brief with "RevisitInstant", and next loads level
 * select.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SummaryWinPopup : BasePopup {
	#region Fields
	
	Button buttonRetry;
	Button buttonNext;
	Switch switchSound;
	
	
	Transition stamp;

	tk2dTextMesh highScoreText;
	tk2dTextMesh scoreText;
	tk2dTextMesh titleText;
	#endregion
	
	#region MonoBehaviour methods
	
	void Start () 
	{	
		node = transform.FindChild("TransformNode");
		friendNode = transform.FindChild("FriendTransformNode");
		
		//Cache all the buttons
		buttonRetry = node.FindChild("ButtonRetry").gameObject.GetComponent<Button>();
		buttonNext 	= node.FindChild("ButtonNext").gameObject.GetComponent<Button>();
		scoreText 	= node.FindChild("ScoreText").gameObject.GetComponent<tk2dTextMesh>();
		titleText 	= node.FindChild("Title").gameObject.GetComponent<tk2dTextMesh>();
		titleText.text = Localization.res.Level.ToUpper() + " " + Main.inst.currentLevelData.id;
		titleText.Commit();

		tk2dTextMesh title = friendNode.FindChild("HighscoreText").GetComponent<tk2dTextMesh>();
		title.text = Localization.res.Hiscores.ToUpper();
		title.Commit();
		
		AnimationDriver.SetupRunningText(node.FindChild("ScoreText").gameObject, 0, GameScene.GameSceeneManager.Score, 1.0f, "#,0");
		
		tk2dTextMesh text = node.FindChild("Text").GetComponent<tk2dTextMesh>();
		text.text = Localization.res.Score.ToUpper() + ":";
		text.Commit();
		LevelData level = Main.inst.currentLevelData;
		int stars = 0;
		// Each target must be strictly exceeded. With targets 1000, 2000 and 3000, a score of 2500
		// gives 2 stars, exactly 2000 gives 1 and exactly 1000 gives 0. scoreTarget needs at least
		// three entries.
		if (GameScene.GameSceeneManager.Score > level.scoreTarget[2])
		{
			stars = 3;
		}
		else if (GameScene.GameSceeneManager.Score > level.scoreTarget[1])
		{
			stars = 2;
		}
		else if (GameScene.GameSceeneManager.Score > level.scoreTarget[0])
		{
			stars = 1;
		}
		// Stars are looked up as Star1 up to StarN under "StarGrp", so a 2-star win adds only
		// Star1 and Star2.
		for(int i=1; i<=stars; ++i)
		{
			var star = node.FindChild("StarGrp").FindChild("Star" + i).GetComponentInChildren<tk2dSprite>();
			showList.Add(star.transform);
		}
		
		buttonNext.SetText(Localization.res.Next.ToUpper());
		buttonRetry.SetText(Localization.res.Retry.ToUpper());
		
		//Add button to button list, for custom touch processing
		btnList.Add(buttonNext);
		btnList.Add(buttonRetry);
		
		toShow = true;

	}
	#endregion
	
	#region Public methods
	
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{	
		if (buttonRetry!=null && buttonRetry.ProcessInput(pressed, hold, released, ray))
		{
			Dictionary<string, string> evtParams = new Dictionary<string, string>();
			
			evtParams.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
			FlurryUtility.logEventWithParameters("PressRetry", evtParams);
			
			// The same dictionary is reused, so "RevisitInstant" is logged with both the level
			// number and the furthest unlocked level.
			evtParams.Add("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel().ToString());
			FlurryUtility.logEventWithParameters("RevisitInstant", evtParams);
			PopupManager.inst.DespawnPopup(this);
			PopupManager.inst.SpawnPopup(POPUP_TYPE.BRIEF_IN_GAME,"RevisitInstant");

			return true;
		}
		else if (buttonNext!=null && buttonNext.ProcessInput(pressed, hold, released, ray))
		{
			SceneManager.inst.LoadScene("LevelSelect",true);
			return true;
		}
		
    	return false;
		
	}
	
	#endregion
	
	/// <summary>
	/// Coroutine that waits the given number of seconds and then activates the stamp's "Start"
	/// node.
	/// </summary>
	IEnumerator PlayStampAnimation(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		stamp.ActivateNode("Start");
	}
}
