/*
 * Runs the level-select map scene: a pannable, pinch-zoomable map whose level buttons are grouped
 * into chapters, with bars showing gold and ticket hearts. Start caches transforms and leaves
 * stageScene not ready, so Update does nothing until Init reads each level's unlock state, hides
 * chapters not yet reached and places the user indicator. When a level was just passed, Init runs
 * the chapter-reveal coroutine or the avatar-move coroutine; while these run, stageScene holds an
 * unlocking value and Update skips input and inertia. ProcessInput sets the pan and zoom velocity
 * fields while touching, and Update decays them after release. Messages from other scenes show or
 * hide the bars or try a passport chapter unlock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;                      

public class LevelSelect : BaseScene
{
	/// <summary>
	/// Values for stageScene. Update only acts in STAGE_NORMAL; the coroutines set the unlocking
	/// values and restore STAGE_NORMAL when they finish.
	/// </summary>
	const uint STAGE_NOT_READY 		= 0;
	const uint STAGE_NORMAL 		= 1;
	const uint STAGE_UNLOCKING_LEVEL		= 2;
	const uint STAGE_UNLOCKING_CHAPTER		= 3;
	
	BasePopup popup;
	
	Button[] levelButtons;
	
	Button optionButton;
	Button moreTicketButton;
	Button moreGoldButton;
	Button shopButton;
	Button mailButton;
	
	ButtonWithStar currentLevel;
	ButtonWithStar prevLevel;

	Transform userIndicator;
	Transform map;
	Transform topGUI;
	Transform botGUI;
	Transform hp;
	Transform extraHp;
	tk2dTextMesh timeText;
	tk2dTextMesh goldText;
	uint stageScene;
	/// <summary>
	/// Set by Init to the unlocked level that comes last in chapter order, then in button-number
	/// order.
	/// </summary>
	int lastUnlockedLevel;
	int currentChapter;
	int lastLevelChapter;
	Color showingColor;
	Transform unlockingChapter;
	
	public Color HiddingColor;
	public float ChapterShowingTime;
	public float IndicatorMovingTime;
	/// <summary>
	/// ZoomMin and ZoomMax are soft limits on map.localScale.x. A pinch can go past them, and
	/// Update then eases the scale back inside.
	/// </summary>
	public float ZoomDefault,ZoomMax, ZoomMin;
	public float ZoomSensitivity, ZoomFriction,MoveFriction;
	/// <summary>
	/// Pan limits for the negated map local position at scale 1. Update widens them by
	/// SafeBorderDistance and by the extra size that zooming adds.
	/// </summary>
	public Vector2 MoveLowerLeft, MoveUpperRight;
	public float SafeBorderDistance, Reflect;
	private float startDistant;
	private float startMapScale;
	/// <summary>
	/// Static, so the zoom survives reloading the scene; -1 means no zoom has been stored and Start
	/// uses ZoomDefault.
	/// </summary>
	public static float lastZoomLevel = -1;
	Vector3 startMapPosition;
	Vector3 originalMapPosition;
	Vector3 halfScreen;
	/// <summary>
	/// Each inertia step uses 2*velocity minus the start value captured when the gesture set it.
	/// </summary>
	float startZoomVelocity, zoomVelocity;

	bool pressed;
	Vector2 oldInputPosition = Vector2.zero;
	Color normalColor = new Color(1,1,1,1);

	Vector2 startMoveVelocity = Vector2.zero;
	Vector2 moveVelocity = Vector2.zero;
	Vector2 obMoveVelocity = Vector2.zero;
	bool GUIShowing = true;
	/// <summary>
	/// Starts at -1 so the first UpdateTicket call always redraws the hearts.
	/// </summary>
	int currentTicket = -1;

	DateTime lastPlayTime;
	public Vector2 MapBoundLowerLeft, MapBoundUpperRight; //left lower conner, right upper conner
	/// <summary>
	/// Recomputed by Update on frames with no touch held; ProcessInput reads the last computed
	/// values while dragging.
	/// </summary>
	Vector2 moveLowerLeftScale, moveUpperRightScale;
	float xRightScale, yUpScale;
	float safeBorderDistanceScale;
	
	/// <summary>
	/// Cleared during a fast drag so that releasing over a level button after a fling does not
	/// count as a tap.
	/// </summary>
	bool validClick =true;
	/// <summary>
	/// Counts frames of near-zero drag speed during which the previous fling velocity is kept.
	/// Reset on release.
	/// </summary>
	int dragStopCount = 0;
	public override void Start()
	{
		levelButtons = new Button[0];
		Input.multiTouchEnabled = true;

		// Half the base resolution. Multiplied by APP_SCALE, it is the pivot that keeps the screen
		// centre fixed while zooming.
		halfScreen = new Vector3(Main.BASE_WIDTH/2f, Main.BASE_HEIGHT/2f, 0);
		
		map = this.gameObject.transform.FindChild("Map");
		Debug.LogWarning("LevelSelect:Start ");
		Debug.Log(map.gameObject);
		this.originalMapPosition = map.position;
		levelButtons = map.GetComponentsInChildren<Button>();
		
	
		userIndicator = map.FindChild("UserInd");
		
		topGUI = this.gameObject.transform.FindChild("TopGUI");
		// Pins the top bar to the screen's top edge, converted to base units.
		topGUI.position = new Vector3(topGUI.position.x,Screen.height/Main.APP_SCALE,topGUI.position.z);

		hp = topGUI.FindChild("Anim").FindChild("HeartPanel").FindChild("HeartGrp");
		extraHp = topGUI.FindChild("Anim").FindChild("HeartPanel").FindChild("ExtraHeart");
		timeText = topGUI.FindChild("Anim").FindChild("HeartPanel").FindChild("Time").GetComponent<tk2dTextMesh>();
		goldText = topGUI.FindChild("Anim").FindChild("GoldPanel").FindChild("Text").GetComponent<tk2dTextMesh>();
		moreTicketButton = topGUI.FindChild("Anim").FindChild("HeartPanel").FindChild("ButtonMoreTicket").GetComponent<Button>();
		moreGoldButton = topGUI.FindChild("Anim").FindChild("GoldPanel").FindChild("Button").GetComponent<Button>();
		shopButton = topGUI.FindChild("Anim").FindChild("ShopPanel").FindChild("Button").GetComponent<Button>();
		mailButton = topGUI.FindChild("Anim").FindChild("MailPanel").FindChild("Button").GetComponent<Button>();

		tk2dTextMesh shopText = topGUI.FindChild("Anim").FindChild("ShopPanel").FindChild("Text").GetComponent<tk2dTextMesh>();
		shopText.text = Localization.res.BeachShop.ToUpper();
		shopText.Commit();

		tk2dTextMesh mailText = topGUI.FindChild("Anim").FindChild("MailPanel").FindChild("Text").GetComponent<tk2dTextMesh>();
		mailText.text = Localization.res.Mail.ToUpper();
		mailText.Commit();
		
		botGUI = this.gameObject.transform.FindChild("BotGUI");
		optionButton = botGUI.FindChild("Anim").FindChild("ButtonOption").GetComponent<Button>();
		
		// Update stays idle until Init switches this to STAGE_NORMAL.
		stageScene = STAGE_NOT_READY;

		UpdateGold();
		
		// All heart icons start hidden, so UpdateTicket only needs to enable the first ones.
		extraHp.renderer.enabled = false;
		for(int i=0; i<GameConfig.inst.TicketSlot; i++)
		{
			hp.GetChild(i).renderer.enabled = false;
		}
		UpdateTicket();

		// On a device, the width in inches is Screen.width/Screen.dpi, and the offset is (6 -
		// inches)*0.3. For example, 1080 px at 360 dpi gives 3 inches and an offset of 0.9, so
		// ZoomDefault and ZoomMax rise by 0.9 and ZoomMin by 0.45. In the editor the inspector
		// values stay and the map scale is not touched.
		if(!Application.isEditor)
		{
			float dpi = Screen.width/Screen.dpi;
			float offset = (6 - dpi)*0.3f;
			ZoomDefault+=offset;
			ZoomMax+=offset;
			ZoomMin+=offset*0.5f;

			map.localScale = lastZoomLevel == -1 ? new Vector3(ZoomDefault,ZoomDefault,1) : new Vector3(lastZoomLevel,lastZoomLevel,1);
			Debug.Log("Zoom de "+ZoomDefault + " Max "+ ZoomMax +" Min "+ ZoomMin);
		}

		// xRightScale is the upper-right x bound over the full width; for x bounds -500..1500 it
		// is 0.75. yUpScale is the full height over the upper y bound, so it is 1 or more when the
		// lower bound is negative. Update uses both to split the extra pan range that zoom adds.
		xRightScale = MapBoundUpperRight.x/(MapBoundUpperRight.x-MapBoundLowerLeft.x);
		yUpScale = (MapBoundUpperRight.y-MapBoundLowerLeft.y)/MapBoundUpperRight.y;

	  
		base.Start();
	}
	/// <summary>
	/// The unused string parameter lets this be passed as the callback for the gold popup in
	/// ProcessInput.
	/// </summary>
	public void UpdateGold(string param="")
	{
		goldText.text = ""+Main.inst.userInfo.gold;
		goldText.Commit();
	}
	void UpdateTicket()
	{
		// A non-zero TimeSpan is shown as a countdown, but only while tickets are at or below the
		// slot count.
		TimeSpan t = Main.inst.userInfo.UpdateTicket();
		if(t!=TimeSpan.Zero && Main.inst.userInfo.ticket<=GameConfig.inst.TicketSlot)
		{
			// Adds one second and carries into minutes: 4m59s shows "05:00" and 2m10s shows
			// "02:11". Hours are not displayed.
			timeText.text = (t.Minutes+(t.Seconds+1)/60).ToString("00")+":"+((t.Seconds+1)%60).ToString("00");
			timeText.Commit();
		}
		
		// Hearts are redrawn only when the ticket count changes. At exactly full, the timer is
		// cleared. Above full, the text shows the surplus: 7 tickets with 5 slots gives " +2",
		// fills all 5 hearts and shows the extra heart.
		if(currentTicket!=Main.inst.userInfo.ticket)
		{
			currentTicket = Main.inst.userInfo.ticket;
			int slot = currentTicket;
			if(Main.inst.userInfo.ticket == GameConfig.inst.TicketSlot)
			{
				timeText.text = "";
				extraHp.renderer.enabled = false;
			}
			else if(Main.inst.userInfo.ticket>GameConfig.inst.TicketSlot)
			{
				timeText.text = " +"+(Main.inst.userInfo.ticket-GameConfig.inst.TicketSlot);
				slot = GameConfig.inst.TicketSlot;
				extraHp.renderer.enabled = true;
			}
			timeText.Commit();
			for(int i = 0; i<slot; i++)
			{
				hp.GetChild(i).renderer.enabled = true;
			}
		}
	}
	public override void Update()
	{
		if(stageScene == STAGE_NOT_READY)
		{
			return;
		}

		if(stageScene == STAGE_NORMAL)
		{
			// Runs only while the scene manager is in its normal state, not during a transition.
			if(SceneManager.inst.state == SceneManager.ScenceState.Normal)
			{
				UpdateTicket();

				if(!pressed)
				{
					//slowing down when moving
					
					#region deceleration
					Vector3 pos = (map.localPosition*-1);

					// The soft border grows with zoom, so the bounce zone stays the same size on
					// screen.
					this.safeBorderDistanceScale = this.SafeBorderDistance*map.localScale.x;

					Vector2 safeBorderDistanceVector = new Vector2(this.safeBorderDistanceScale, this.safeBorderDistanceScale);

					moveLowerLeftScale = MoveLowerLeft - safeBorderDistanceVector;
					moveUpperRightScale = MoveUpperRight  + safeBorderDistanceVector;

					// Movable is the extra size from zooming. A width of 1000 at scale 1.5 gives
					// 500; with xRightScale 0.75, the lower-left limit drops by 125 and the
					// upper-right rises by 375.
					float xMovable = (MoveUpperRight.x-MoveLowerLeft.x) * map.localScale.x - (MoveUpperRight.x-MoveLowerLeft.x);
					float yMovable = (MoveUpperRight.y-MoveLowerLeft.y) * map.localScale.x - (MoveUpperRight.y-MoveLowerLeft.y);
				
					moveLowerLeftScale.x -=  xMovable*(1-xRightScale);
					moveUpperRightScale.x += xMovable * xRightScale;
					moveLowerLeftScale.y +=  yMovable *(1-yUpScale);
					moveUpperRightScale.y +=  yMovable*yUpScale;
					
					

					// Predicted velocity, using the same extrapolation as the frame step. If the
					// map is past a padded edge and not already heading back, the velocity becomes
					// a fixed bounce of Reflect times zoom, pointing back inside.
					Vector2 velocity = (2*moveVelocity-startMoveVelocity);
					
					if(pos.x-this.safeBorderDistanceScale < moveLowerLeftScale.x && velocity.x>=0)
					{
						startMoveVelocity.x = moveVelocity.x = -Reflect*map.localScale.x;
					}
					else if(pos.x+this.safeBorderDistanceScale > moveUpperRightScale.x && velocity.x <=0)
					{
						startMoveVelocity.x = moveVelocity.x = Reflect*map.localScale.x;
					}
					
					if(pos.y-this.safeBorderDistanceScale < moveLowerLeftScale.y && velocity.y>=0)
					{
						startMoveVelocity.y = moveVelocity.y = -Reflect*map.localScale.x;
					}
					else if(pos.y+this.safeBorderDistanceScale > moveUpperRightScale.y && velocity.y <=0)
					{
						startMoveVelocity.y = moveVelocity.y = Reflect*map.localScale.x;
						
					}
					if(!moveVelocity.Equals(Vector2.zero))
				    {
						
						// Per-frame displacement from the current velocity.
						Vector2 speed = ((2*moveVelocity-startMoveVelocity))*Time.deltaTime*1;

						// Still outside an edge and moving outward: below 10 units per frame the
						// motion flips to the bounce, otherwise extra friction is applied on that
						// axis.
						if(pos.x-this.safeBorderDistanceScale < moveLowerLeftScale.x && startMoveVelocity.x>0)
						{
							if(speed.x<10)
							{
								startMoveVelocity.x = moveVelocity.x = -Reflect*map.localScale.x;
							}
							else
							{
								moveVelocity.x-=speed.x*MoveFriction;
							}
						}
						else if(pos.x+this.safeBorderDistanceScale > moveUpperRightScale.x && startMoveVelocity.x<0)
						{
							if(speed.x > -10)
							{
								startMoveVelocity.x = moveVelocity.x = Reflect*map.localScale.x;
							}
							else
							{
								moveVelocity.x-=speed.x*MoveFriction;
							}
						}
						
						if(pos.y-this.safeBorderDistanceScale < moveLowerLeftScale.y && startMoveVelocity.y>0)
						{
							if(speed.y<10)
							{
								startMoveVelocity.y = moveVelocity.y = -Reflect*map.localScale.x;
							}
							else
							{
								moveVelocity.y-=speed.y*MoveFriction;
							}
						}
						else if(pos.y+this.safeBorderDistanceScale > moveUpperRightScale.y && startMoveVelocity.y<0)
						{
							if(speed.y > -10)
							{
								startMoveVelocity.y = moveVelocity.y = Reflect*map.localScale.x;
							}
							else
							{
								moveVelocity.y-=speed.y*MoveFriction;
							}
						}
						
						
						// Friction removes a share of each step, so the velocity decays
						// geometrically.
						moveVelocity-=(speed*MoveFriction);
						
						map.Translate(speed);
						
						// Below sqrMagnitude 250 (about 15.8 units/s) the glide stops outright.
						if(moveVelocity.sqrMagnitude < 250)
						{
							moveVelocity = Vector2.zero;
						}
					}
					#endregion
					
					#region zoom recoil
					// Outside the zoom limits, the scale moves toward the range at twice its own
					// size per second.
					if(map.localScale.x < ZoomMin || map.localScale.x>ZoomMax)
					{
						float step = 0;
						if(map.localScale.x < ZoomMin)
						{
							step = (map.localScale.x*2)*Time.deltaTime;
						}
						else
						{
							step = -(map.localScale.x*2)*Time.deltaTime;
						}
						Vector3 targetScale = new Vector3(map.localScale.x + step,map.localScale.y+step,1);
						
						// Keeps the screen centre fixed: p + (p - centre)*(Δs/s). With p.x 100,
						// centre 480 and scale 1 to 1.1, the new x is 100 - 38 = 62. Z is restored
						// and the zoom is stored for the next Start.
						Vector3 targPos = map.position+(map.position-halfScreen*Main.APP_SCALE)*(targetScale.x-map.localScale.x)/map.localScale.x;
						targPos.z = originalMapPosition.z;
						map.position = targPos;
						map.localScale = targetScale;
						lastZoomLevel = targetScale.x;
						
						// Clears pinch inertia so it cannot push the map back out of range.
						zoomVelocity = 0;
					}
					else if(zoomVelocity != 0)
					{
						
						// Zoom inertia is applied only while the new scale stays strictly inside
						// the limits; otherwise it stops.
						float step = ((2*zoomVelocity-startZoomVelocity))*Time.deltaTime*1;
						
						Vector3 targetScale = new Vector3(map.localScale.x + step,map.localScale.y+step,1);
						zoomVelocity-=step*ZoomFriction;
						if(targetScale.x > ZoomMin &&  targetScale.x < ZoomMax)
						{
							Vector3 targPos = map.position+(map.position-halfScreen*Main.APP_SCALE)*(targetScale.x-map.localScale.x)/map.localScale.x;
							Debug.Log("Half X"+halfScreen.x+ " Half Y" +halfScreen.y);
							targPos.z = originalMapPosition.z;
							map.position = targPos;
							map.localScale = targetScale;
							lastZoomLevel = targetScale.x;
						}
						else
						{
							zoomVelocity = 0;
						}
					}
					#endregion
				}

				// Input is handled on every normal frame after the inertia step, whether or not a
				// touch is held.
				ProcessInput();
			}
		}
	}
	
	public override void Init()
	{
		Debug.LogWarning("LevelSelect:Init ");
		// Enables Update. A coroutine started below may switch this to an unlocking stage.
		stageScene = STAGE_NORMAL;
		int prevUnlockLevel = 0;
		for(int i=1;i<=LevelDataManager.ChapterCount;i++)
		{
			ButtonWithStar[] buttons = map.FindChild("Chapter"+i).GetComponentsInChildren<ButtonWithStar>();
			// Buttons are sorted by the number after "Level". Every button name must parse as an
			// int, or the sort throws.
			Array.Sort(buttons,(Button b1,Button b2)=>int.Parse(b1.name.Replace("Level",string.Empty))-int.Parse(b2.name.Replace("Level",string.Empty)));
			foreach(ButtonWithStar b in buttons)
			{
				
				int levelId = Convert.ToInt32(b.name.Replace("Level",string.Empty));
				bool unlocked = Main.inst.userInfo.GetLevelUnlocked(levelId);
				b.SetStar(levelId, true);
				if(!unlocked)
				{
					b.disabled = true;
				}
				else
				{
					// Ids above 10000 are chapter gate buttons. A gate whose hiscore is 3 or more
					// gets the special disabled look.
					if(levelId>10000 && Main.inst.userInfo.GetLevelHiscore(levelId)>=3)
					{
						b.SetSpecialDisabled();
					}
					// prevUnlockLevel trails lastUnlockedLevel by one unlocked level in the scan
					// order.
					prevUnlockLevel = lastUnlockedLevel;
					lastUnlockedLevel = levelId;
				}
			}
		}

		this.currentChapter = LevelDataManager.GetCurrentChapterNo(lastUnlockedLevel);
		// After passing a level, the view uses the previous level's chapter, so a newly reached
		// chapter stays hidden until it is revealed.
		this.lastLevelChapter = Main.inst.userInfo.isPassLevel?LevelDataManager.GetCurrentChapterNo(prevUnlockLevel):currentChapter;

		for(int i=this.lastLevelChapter+1; i<=LevelDataManager.ChapterCount; i++)
		{
			Transform chapter = map.FindChild("Chapter"+i);
			if(chapter!=null)
			{
				SetChapterForbidden(chapter, true);
			}
		}
		
		// The as cast yields null for buttons that are not ButtonWithStar.
		currentLevel = Array.Find(levelButtons,(element)=>element.name=="Level"+lastUnlockedLevel) as ButtonWithStar;
		prevLevel = Array.Find(levelButtons,(element)=>element.name=="Level"+prevUnlockLevel) as ButtonWithStar;
		// True when the level just unlocked opens a new chapter.
		bool doUnlockChapter = lastLevelChapter!=currentChapter;
		if(Main.inst.userInfo.isPassLevel)
		{
			// Starts on the level just finished. The new level is disabled with its label hidden,
			// and the indicator sits 55 units above the finished level at z -210.
			FocusToObject(prevLevel.transform);
			
			currentLevel.disabled = true;
			currentLevel.transform.FindChild("Anim").FindChild("Text").renderer.enabled = false;
			userIndicator.localPosition = new Vector3(prevLevel.transform.localPosition.x,prevLevel.transform.localPosition.y, -210);
			userIndicator.localPosition+=new Vector3(0,55,0);
			if(doUnlockChapter)
			{
				Transform chapter = map.FindChild("Chapter"+currentChapter);
				if(chapter!=null)
				{
					unlockingChapter = chapter;
					showingColor = HiddingColor;

					stageScene = STAGE_UNLOCKING_CHAPTER;
					// ShowingChapter ends by starting MoveAvatarToNextLevel.
					StartCoroutine(ShowingChapter(unlockingChapter));
				}
			}
			else
			{
				StartCoroutine(MoveAvatarToNextLevel());
			}
		}
		else
		{

			// Focuses on the last played level if there is one, otherwise on the latest unlocked
			// level.
			Button focusButton = Main.inst.currentLevelData!=null?Array.Find(levelButtons,(element)=>element.name=="Level"+Main.inst.currentLevelData.id):currentLevel;
			FocusToObject(focusButton.transform);
			userIndicator.localPosition = new Vector3(currentLevel.transform.localPosition.x,currentLevel.transform.localPosition.y, -210);
			userIndicator.localPosition+=new Vector3(0,55,0);
		}
	}
	public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
	{
		Ray inputRay = GetRay(inputPosition);

		// Popups take input first, then the bar buttons in a fixed order. Each bar button hides
		// the bars before spawning its popup.
		if(PopupManager.inst.ProcessInput(pressed, hold, released, inputRay)) return true;
		
		if(optionButton.ProcessInput(pressed, hold, released, inputRay)){
			SetShowGUI(false);
			PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.OPTION);
			return true;
		}
		
		if(moreTicketButton.ProcessInput(pressed, hold, released, inputRay)){
			SetShowGUI(false);
			PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.GET_TICKET);
			return true;
		}
		
		if(moreGoldButton.ProcessInput(pressed, hold, released, inputRay)){
			SetShowGUI(false);
			FlurryCustomEventManager.inst.LogViewGoldEvent("ViewGoldAdventure");
			PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.GET_GOLD, string.Empty, UpdateGold);
			return true;
		}
		
		if(shopButton.ProcessInput(pressed, hold, released, inputRay))
		{
			SetShowGUI(false);
			FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("ViewBeachShop");
			PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.SHOP);
			return true;
		}
		
		if(mailButton.ProcessInput(pressed, hold, released, inputRay)){
			SetShowGUI(false);
			PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.FEEDBACK);
			return true;
		}

		// A press stops all inertia. When a second finger lands, it records the pinch start
		// distance, scale and position.
		if(pressed)
		{
			
			validClick = true;
			oldInputPosition = inputPosition;

			this.pressed = true;
			moveVelocity = startMoveVelocity = Vector2.zero;
			zoomVelocity = startZoomVelocity = 0;
			
			if(Input.touchCount>1 && fingerId ==1)
			{
				this.startDistant = MathUtils.DistanceVector2d(Input.GetTouch(0).position,Input.GetTouch(1).position);
				this.startMapScale = map.localScale.x;
				startMapPosition = map.position;
			}
		}
		else if(released && fingerId==0)
		{
			this.pressed = false;
			this.startDistant = 0;
			this.startMapScale = 0;
			startMapPosition = Vector3.zero;
			oldInputPosition = Vector2.zero;
			dragStopCount = 0;
		}

		if(hold)
		{
			if(Input.touchCount>1)
			{
				if( fingerId==0 && startMapScale!=0)
				{
					oldInputPosition = Vector2.zero;
					float distance = MathUtils.DistanceVector2d(Input.GetTouch(0).position,Input.GetTouch(1).position);
					// Scale follows finger spread: start 1.2 with spread going from 200 to 300 px
					// gives 1.8.
					float scale = (startMapScale*distance/startDistant);

					this.zoomVelocity = scale-map.localScale.x;
					// Release inertia is the gap to the current scale, amplified 6x when growing
					// and 3x when shrinking.
					startZoomVelocity = zoomVelocity = zoomVelocity>0?zoomVelocity*6:zoomVelocity*3;
				
					float diffScale = scale-startMapScale;
					
					scale = startMapScale+diffScale*ZoomSensitivity;
				
					// Past a limit, the excess is pulled back (90% above max, 60% below min) as a
					// rubber band. Start 1.5, diff 1, sensitivity 1 and max 2 give 2.5 - 0.45 =
					// 2.05.
					if(scale<=ZoomMin || scale>=ZoomMax)
					{
		
						float overload = diffScale>0?(scale-ZoomMax)*0.9f:(scale-ZoomMin)*0.6f;
						scale = startMapScale+diffScale*ZoomSensitivity-overload;
						
						Debug.Log("scale"+map.localScale.x+" new scale"+scale+ " overload "+overload + " start scale"+startMapScale + " diffScale"+ diffScale);
					
					}
					map.localScale = new Vector3(scale,scale,1);
					Vector3 targPos = startMapPosition+(startMapPosition-halfScreen*Main.APP_SCALE)*(scale-startMapScale)/startMapScale;
					targPos.z = startMapPosition.z;
					this.map.position = targPos;
					this.moveVelocity = Vector2.zero;

					// Consuming the pinch keeps the level buttons from seeing it.
					return true;
				}
			}
			else 
			{
				// A zero position means there is no drag anchor; press sets one, and a pinch or
				// release clears it.
				if(!oldInputPosition.Equals(Vector2.zero))
				{
					Vector3 toBorder = (map.localPosition*-1);
				
					Vector2 velocity = (inputPosition-oldInputPosition);
				 
					toBorder.x -= velocity.x;
					toBorder.y -= velocity.y;
				
					// toBorder is the predicted position after this drag. Beyond the widened limit
					// the axis stops; inside the soft border it moves at 10%.
					if(toBorder.x<this.moveLowerLeftScale.x || toBorder.x>this.moveUpperRightScale.x)
					{
						velocity.x = 0;
					}
					else if(toBorder.x -this.safeBorderDistanceScale<this.moveLowerLeftScale.x || toBorder.x+this.safeBorderDistanceScale>this.moveUpperRightScale.x)
					{
						velocity.x *= 0.1f;
					}

					if(toBorder.y<this.moveLowerLeftScale.y || toBorder.y>this.moveUpperRightScale.y)
					{
						velocity.y = 0;
					}
					else if(toBorder.y-this.safeBorderDistanceScale<this.moveLowerLeftScale.y || toBorder.y+this.safeBorderDistanceScale>this.moveUpperRightScale.y)
					{
						velocity.y*=0.1f;
					}

					Vector2 tmpMoveVelocity = velocity/Time.deltaTime;
					// A near-stop keeps the previous velocity for up to 5 frames, so a brief pause
					// does not kill the fling.
					if(tmpMoveVelocity.sqrMagnitude < 10 && dragStopCount <5)//khi di chuyen cham hoac dung yen
					{
						tmpMoveVelocity = moveVelocity; 
						dragStopCount++;
					}

					this.moveVelocity = this.startMoveVelocity = tmpMoveVelocity;
				
					// A sqrMagnitude above 50000 (about 224 units/s) marks the gesture as a drag
					// rather than a click.
					if(moveVelocity.SqrMagnitude() > 50000)
					{
						validClick = false;
					}

					map.Translate(new Vector3(velocity.x,velocity.y,0));
					oldInputPosition = inputPosition;
				}
			}
		}
		
		foreach(Button b in levelButtons)
		{
			if(b.ProcessInput(pressed, hold, released, inputRay))
			{
				if(!validClick)
				{
					return false;//khong phai click tren nut
				}
				//copy level data to main
				Main.inst.userInfo.levelId = Convert.ToInt32(b.name.Replace("Level",string.Empty));

				Main.inst.userInfo.levelName = b.name;

				Main.inst.currentLevelData =  LevelDataManager.LoadLevel(Main.inst.userInfo.levelId);
				// A gate id whose offset from 10000 equals ChapterCount shows "coming soon" and
				// keeps the bars. Other gates ask for passports, and plain levels send a message
				// that opens the brief scene with the BRIEF popup.
				if(Main.inst.userInfo.levelId >10000 && Main.inst.userInfo.levelId - 10000 == LevelDataManager.ChapterCount)
				{
					PopupManager.inst.SpawnPopup(POPUP_TYPE.COMMING_SOON);
					SetShowGUI(true);
				}
				else if(Main.inst.userInfo.levelId >10000)
				{
					PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.ASK_PASSPORT);
					SetShowGUI(false);
				}
				else 
				{
					MessageData gotoBrief = new MessageData();
					gotoBrief.To = (int)SCENE.BRIEF;
					gotoBrief.From = (int)SCENE.LEVEL_SELECT;
					gotoBrief.EventType = MessageData.MSG_TO_SCENE_EVENT;
					gotoBrief.Data.Add(POPUP_TYPE.BRIEF);
					SceneManager.inst.PushMessageData(gotoBrief);
					
					SetShowGUI(false);
				}

				return true;
			}
		}
		
		return false;
	}
	IEnumerator MoveAvatarToNextLevel()
	{
		// Blocks input until the avatar arrives.
		this.stageScene = STAGE_UNLOCKING_LEVEL;
		bool isPassChapter = currentChapter!=lastLevelChapter;
		currentLevel.disabled = true;
		// Resets zoom, snaps the map to the previous level, then pans to the new level while the
		// indicator slides to 55 above it at z -220, both over IndicatorMovingTime.
		map.localScale = new Vector3(ZoomDefault,ZoomDefault,1);

		FocusToObject(prevLevel.transform);

		FocusToObject(currentLevel.transform, true, IndicatorMovingTime);

		Vector3 pos = new Vector3(currentLevel.transform.localPosition.x, currentLevel.transform.localPosition.y+55, -220);
		AnimationDriver.SetupMovingSprite(userIndicator.GetComponent<Transition>(), pos, IndicatorMovingTime);

		AudioManager.inst.PlayGUISfx(GUI_SFX.WALKING,0);

		yield return new WaitForSeconds(IndicatorMovingTime); 

		currentLevel.disabled = false;
		AudioManager.inst.PlayGUISfx(GUI_SFX.UNLOCK_LEVEL,0);

		// Clears the passed flag and saves, so the animation does not replay on the next Init.
		Main.inst.userInfo.isPassLevel = false;
		UserInfoManager.Save();
		stageScene = STAGE_NORMAL;
	}
	
	/// <summary>
	/// With forbid, the Anim child of each button and island is scaled to zero, and batched sprites
	/// are tinted HiddingColor then rebuilt. Without forbid, only the tint returns to white.
	/// </summary>
	void SetChapterForbidden(Transform chapter, bool forbid)
	{
		Color fColor = forbid ? this.HiddingColor : new Color(1,1,1,1);

		Button[] butons = chapter.GetComponentsInChildren<Button>();
		foreach(Button b in butons)
		{
			if(forbid)
			{
				b.transform.FindChild("Anim").localScale = new Vector3(0,0,1);
			}
		}
		int index = 1;
		// Islands are found as Island1, Island2 and so on; the scan stops at the first missing
		// number, so numbering must be contiguous.
		Transform island = chapter.FindChild("Island"+index);
		while(island!=null)
		{
			if(forbid)
			{
				island.FindChild("Anim").localScale = new Vector3(0,0,1);
			}
			index++;
			island = chapter.FindChild("Island"+index);
		}

		tk2dStaticSpriteBatcher[] batch = chapter.GetComponentsInChildren<tk2dStaticSpriteBatcher>();
		foreach(tk2dStaticSpriteBatcher b in batch)
		{
			foreach(tk2dBatchedSprite s in b.batchedSprites)
			{
				s.color = fColor;
			}
			b.ForceBuild();
		}
	}
	IEnumerator ShowingChapter(Transform chapter)
	{
		int islandNo = 1;
		Transform island = chapter.FindChild("Island"+islandNo);
		
		Vector3 focus1Pos = (chapter.FindChild("Focus1").position);
		Vector3 focus2Pos= (chapter.FindChild("Focus2").position);
		
		// The focus point is the midpoint of the chapter's Focus1 and Focus2 markers, held by a
		// new object parented to the chapter.
		Vector3 focusPos = (focus1Pos+focus2Pos)/2;

		GameObject focus = new GameObject("Focus");
		focus.transform.parent = chapter;
		focus.transform.position = focusPos;

		this.FocusToObject(focus.transform, true,2);
		yield return new WaitForSeconds(2);

		float startZoom = map.localScale.x;
		float st = 0;

		// Target zoom fits the markers' horizontal gap to the screen width: 1080 px over a gap of
		// 1800 gives 0.6. The map is re-centred on the focus every frame while zooming.
		float zoomOut = Screen.width/(Mathf.Abs(focus1Pos.x-focus2Pos.x));
		while(map.localScale.x >zoomOut)
		{
			float scaleX = MathUtils.EaseOutQuad(startZoom, zoomOut,st);
			map.localScale = new Vector3(scaleX,scaleX,1);
			this.FocusToObject(focus.transform,false,2);
			st+=Time.deltaTime;
			yield return null;
		}

		// Islands and then buttons (in numeric order) play their appear animations 0.2 s apart.
		while(island!=null)
		{
			island.FindChild("Anim").animation.Play();
			islandNo++;
			island = chapter.FindChild("Island"+islandNo);
			yield return new WaitForSeconds(0.2f);
		}

		yield return new WaitForSeconds(0.5f);

		Button[] btnList = chapter.GetComponentsInChildren<Button>();
		Array.Sort(btnList,(Button b1,Button b2)=>int.Parse(b1.name.Replace("Level",string.Empty))-int.Parse(b2.name.Replace("Level",string.Empty)));
		foreach(Button b in btnList)
		{
			b.transform.FindChild("Anim").animation.Play("ScaleIN");
			yield return new WaitForSeconds(0.2f);

		}
		
		yield return new WaitForSeconds(0.5f);

		// Each channel rises by ChapterShowingTime*0.3 per second and is clamped to 1 once it
		// reaches or passes 1, so the loop ends when the colour is exactly white.
		while(!normalColor.Equals(this.showingColor))
		{
			tk2dStaticSpriteBatcher[] batchs = chapter.GetComponentsInChildren<tk2dStaticSpriteBatcher>();
			foreach(tk2dStaticSpriteBatcher batch in batchs)
			{
				foreach(tk2dBatchedSprite sp in batch.batchedSprites)
				{
					sp.color = this.showingColor;
				}
				batch.ForceBuild();
			}

			if(showingColor.r<1)
				showingColor.r+=this.ChapterShowingTime*Time.deltaTime*0.3f;
			else showingColor.r = 1;
			if(showingColor.g<1)
				showingColor.g+=this.ChapterShowingTime*Time.deltaTime*0.3f;
			else showingColor.g = 1;
			if(showingColor.b<1)
				showingColor.b+=this.ChapterShowingTime*Time.deltaTime*0.3f;
			else showingColor.b = 1;
			if(showingColor.a<1)
				showingColor.a+=this.ChapterShowingTime*Time.deltaTime*0.3f;
			else showingColor.a = 1;
			
			yield return null;
		}
		// Pans back to the previous level and zooms back to the starting scale, then marks it
		// special-disabled and starts the avatar move.
		FocusToObject(prevLevel.transform, true, 2);

		yield return new WaitForSeconds(2);
		float t = 0;
		float currentZoom = map.localScale.x;

		while(map.localScale.x <startZoom)
		{
			float scaleX = MathUtils.EaseOutQuad(currentZoom, startZoom,t);
			map.localScale = new Vector3(scaleX,scaleX,1);
			this.FocusToObject(prevLevel.transform,false,2);
			t+=	Time.deltaTime;
			yield return null;
		}
		
		yield return new WaitForSeconds(1); //doi map zoom out
		
		prevLevel.SetSpecialDisabled();
		this.stageScene = STAGE_UNLOCKING_LEVEL;
	
		StartCoroutine(MoveAvatarToNextLevel());
	}
	private void FocusToObject(Transform target, bool doAnimation=false, float movingTime = 2)
	{
		// Places the map so the target sits at the screen centre: target x 400 at scale 1.5 with
		// half width 480 gives -120. Map z is kept.
		Vector3 mapPosition = new Vector3(-target.localPosition.x* this.map.localScale.x+halfScreen.x,
		                                -target.localPosition.y*this.map.localScale.y+halfScreen.y,
		                                this.map.localPosition.z);

		if(doAnimation)
		{
			AnimationDriver.SetupMovingSprite(this.map.GetComponent<Transition>(), mapPosition, movingTime);
		}
		else
		{
			this.map.localPosition = mapPosition;
		}
	}
	bool UnlockNewChapterByPassport(int levelId)
	{
		// Adds all held passports to the gate level's hiscore and empties them, whether or not the
		// chapter unlocks.
		UserLevelData levelData = Main.inst.userInfo.userLevelData.Find(m=>m.levelId == levelId);

		BorderLevel borderData =LevelDataManager.GetChapterBorder(levelData.levelId);

		levelData.hiScore+=Main.inst.userInfo.passport;
		Main.inst.userInfo.passport = 0; //empty_passport

		// On reaching the required count, it unlocks the level after the border level, targets the
		// next chapter and the gate of the current chapter, redraws the gate's stars, and starts
		// the reveal. It returns whether the chapter was unlocked.
		if(levelData.hiScore >= borderData.requiredPassportNo)
		{
			Main.inst.userInfo.userLevelData.Find(m=>m.levelId == borderData.level+1).unlocked = true;

			Transform chapter = map.FindChild("Chapter"+ ((levelId%10000)+1));

			prevLevel =  Array.Find(levelButtons,(element)=>element.name=="Level"+ (10000+currentChapter)) as ButtonWithStar; //unlock next passport chapter gate
			currentLevel =  Array.Find(levelButtons,(element)=>element.name=="Level"+ (borderData.level+1)) as ButtonWithStar;//next chapter new level
			
			unlockingChapter= chapter;
			
			prevLevel.SetStar(10000+currentChapter, false);
			
			showingColor = HiddingColor;  
			this.stageScene =STAGE_UNLOCKING_CHAPTER;
			StartCoroutine(ShowingChapter(unlockingChapter));
			
			return true;
		}
		
		return false;
		
	}
	
	/// <summary>
	/// GUIShowing makes repeated calls with the same value do nothing, so the bar animations are
	/// not replayed. Showing the bars also refreshes the gold text.
	/// </summary>
	void SetShowGUI(bool show)
	{
		if(show)
		{
			if(!GUIShowing)
			{
				GUIShowing = true;
				topGUI.FindChild("Anim").animation.Play("BARtop-In");
				botGUI.FindChild("Anim").animation.Play("ScaleIN");

				goldText.text = Main.inst.userInfo.gold.ToString();
				goldText.Commit();
			}
		}
		else
		{
			if(GUIShowing)
			{
				GUIShowing = false;
				topGUI.FindChild("Anim").animation.Play("BARtop-Out");
				botGUI.FindChild("Anim").animation.Play("ScaleOUT");
			}
		}
	}

	/// <summary>
	/// A scene event that is not a popup event triggers a passport unlock attempt for the last
	/// selected level. The method returns true for every message.
	/// </summary>
	public override bool MessageReciever(MessageData data)
	{
		if(data.EventType == (int)LEVEL_SELECT_EVENT_TYPE.SHOW_GUI)
		{
			SetShowGUI(true);
		}
		else if(data.EventType == (int)LEVEL_SELECT_EVENT_TYPE.HIDE_GUI)
		{
			SetShowGUI(false);
		}
		else if(data.EventType==MessageData.MSG_TO_SCENE_EVENT)//not popup
		{
			UnlockNewChapterByPassport(Main.inst.userInfo.levelId);
		}

		return true;
	}
}
