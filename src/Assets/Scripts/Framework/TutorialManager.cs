/*
 * Loads a stage's tutorial from XML, shows each phase's prefabs under a holder object named after
 * the phase, and moves forward when input or game events match. Because forceReplace is true,
 * StartTutorial always reads the app-bundle copy and writes it to the user directory. NextPhase is
 * reached either through the Next button in ProcessInput or through PushEvent when an event equals
 * TargetCondition. It starts DestoryPhase on the old phase and InitPhase on the new one, and calls
 * finishCallback after the last phase. IsInputValid rejects stage input until InitPhase sets the
 * phase's IsReady, and Start must run first because it sets inst and the screen anchors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

public class TutorialManager : MonoBehaviour {
	public static TutorialManager inst;
	Tutorial currentTutorial;

	public Transform[] TutorialAnimationSpritePrefabs;
	public Transform ButtonNextPrefab;

	Button buttonNext;
	System.Action finishCallback;

	Vector3 centerPosition;
	Vector3 topLeft;
	
	/// <summary>
	/// While this is true the user-directory copy is never read, so each start overwrites it with
	/// the app-bundle XML.
	/// </summary>
	static bool forceReplace = true;

	void Start() {
		inst = this;
		this.transform.localScale = new Vector3 (Main.APP_SCALE, Main.APP_SCALE, 1f);
		// Screen centre in pixels, using integer division; a 1024x768 screen gives (512, 384, 0).
		centerPosition = new Vector3 (Screen.width / 2, Screen.height / 2, 0);
		topLeft = new Vector3 (0, Screen.height, 0);
	}
		
	void Update() {
	}

	// Block input properly while tutorial is active
	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
		// Returning false leaves the input to the caller. buttonNext is only set at the end of
		// InitPhase, so during an Info phase's delays nothing is intercepted here.
		if (currentTutorial == null || buttonNext == null || currentTutorial.GetCurrentPhase().PhaseType != TutorialPhaseType.Info) {
			return false;
		}

		// Input is consumed (true) whether or not the button reports a press.
		if (buttonNext.ProcessInput(pressed, hold, released, ray)) {
			NextPhase();
		}

		return true;
	}

	// If tutorial is active, return true
	public bool IsOn() {
		return currentTutorial != null;
	}

	public bool StartTutorial(string StageName, System.Action finishCallback) {
		string filename = "Tutorial/" + StageName + ".xml";

		// Load from User Directory
		string UserXmlString = XML.LoadUserXML(filename);
		if (!forceReplace && (UserXmlString != string.Empty)) {
			currentTutorial = XML.DeserializeObject(UserXmlString, "Tutorial") as Tutorial;
		}
		else { // Load from App Directory
			string AppXmlString = XML.LoadAppBundleXML(filename);
			// An empty result ends the call with false and leaves currentTutorial as it was.
			if (AppXmlString != string.Empty) {
				currentTutorial = XML.DeserializeObject(AppXmlString, "Tutorial") as Tutorial;

				// Update Xml on User Directory
				XML.CreateUserXML(filename, AppXmlString);
			}
			else { // No Tutorial data
				return false;
			}
		}

		StartCoroutine(InitPhase(currentTutorial.GetCurrentPhase())); // First phase
		this.finishCallback = finishCallback;
		return true;
	}

	public bool IsInputValid(string stageName, string inputName) {
		// Input is allowed freely when no tutorial runs or the tutorial belongs to another stage.
		if (currentTutorial == null || !currentTutorial.Name.Equals(stageName)) {
			return true;
		}
		else if (!currentTutorial.GetCurrentPhase().IsReady) {
			return false;
		}

		List<string> validInputList = currentTutorial.GetCurrentPhase().ValidInputList;
		string target = currentTutorial.GetCurrentPhase().TargetCondition;
		// The TargetCondition name is accepted so the advancing action can be performed, and an
		// "Any" entry lets every input through.
		return validInputList.Contains(inputName) || target.Equals(inputName) || validInputList.Contains("Any");
	}

	public void PushEvent(string stageName, string eventName) {
		if (currentTutorial == null || !currentTutorial.Name.Equals(stageName)) {
			return;
		}

		// Each matching event advances exactly one phase.
		if (currentTutorial.GetCurrentPhase().TargetCondition.Equals(eventName)) {
			NextPhase();
		}
	}

	void NextPhase() {
		if (currentTutorial == null) {
			return;
		}

		// The coroutine runs up to its first yield right away, so out-animations start and
		// buttonNext is cleared before the index moves; the holder is destroyed a second later.
		StartCoroutine(DestoryPhase(currentTutorial.GetCurrentPhase()));
		TutorialPhase nextPhase = currentTutorial.NextPhase();
		if (nextPhase == null) {
			// Cleared before the callback so IsOn already reports false inside it.
			currentTutorial = null;
			finishCallback();
			return;
		}

		StartCoroutine(InitPhase(nextPhase));
	}

	IEnumerator InitPhase(TutorialPhase phase) {
		var holder = new GameObject();
		holder.name = phase.Name;
		holder.transform.parent = transform;
		holder.transform.localScale = Vector3.one;

		foreach (TutorialAnimation anim in phase.ShowingObjectList) {
			// Delays add up: delays of 1.1 and 0.5 show the second item 1.6 s after the phase
			// starts.
			yield return new WaitForSeconds(anim.Delay);

			// Scales the stored Position itself; with APP_SCALE 2, (10, 20, 0) becomes (20, 40,
			// 0).
			anim.Position *= Main.APP_SCALE;
			Vector3 pos;
			if (anim.PositionType == TutorialAnimPositionType.Center) {
				pos = centerPosition + anim.Position;
			}
			else if (anim.PositionType == TutorialAnimPositionType.TopLeft) {
				// topLeft has y = Screen.height, so offsets are measured from the top edge.
				pos = topLeft + anim.Position;
			}
			else if (anim.PositionType == TutorialAnimPositionType.Random) {
				pos = anim.Position;
			}
			else {
				// Invalid Content
				pos = anim.Position;
			}

			// The SpriteName enum value indexes the prefab array, and its name becomes the child
			// name that DestoryPhase searches for.
			Transform sprite = (Transform)Instantiate(TutorialAnimationSpritePrefabs[(int)anim.SpriteName], pos, Quaternion.identity);
			sprite.parent = holder.transform;
			sprite.localScale = Vector3.one;
			sprite.name = anim.SpriteName.ToString();


			// Custom Settings
			if (anim.TaType == TutorialAnimType.Hint) {
				// Without a board manager, the item's hint setup and its AnimIn are both skipped.
				if (GameScene.GameSceeneManager.boardManager == null) {
					continue;
				}

				// The hint's board is placed and scaled like the first board tile so it overlays
				// it.
				Transform board = sprite.transform.FindChild("BoardTile");
				Transform boardTile = GameScene.GameSceeneManager.boardManager.transform.FindChild("1_BoardTile");

				Vector3 boardPos = boardTile.localPosition;
				board.localScale = boardTile.localScale;
				board.localPosition = new Vector3(boardPos.x, boardPos.y, 0);

				tk2dSprite[] fillers = board.FindChild("Filler").GetComponentsInChildren<tk2dSprite>();
				foreach (tk2dSprite filler in fillers) {
					filler.animation.Play("FadeIn");
				}
			}
			else if (anim.TaType == TutorialAnimType.Info) {
				if (anim.Attr != null && !anim.Attr.Equals(string.Empty)) {
					tk2dTextMesh text = sprite.FindChild("TransformNode").FindChild("Text").GetComponent<tk2dTextMesh>();
					// Attr names a field of LocalizationResources, read by reflection from
					// Localization.res.
					text.text = (string)typeof(LocalizationResources).GetField(anim.Attr).GetValue(Localization.res);
					text.Commit();
				}
			}
			else if (anim.TaType == TutorialAnimType.Sprite && sprite.FindChild("TransformNode").FindChild("Filler") != null) {
				tk2dSprite[] fillers = sprite.FindChild("TransformNode").FindChild("Filler").GetComponentsInChildren<tk2dSprite>();
				foreach (tk2dSprite filler in fillers) {
					filler.animation.Play("FadeIn");
				}

			}

			if (anim.AnimIn != string.Empty) {
				sprite.FindChild("TransformNode").animation.Play(anim.AnimIn);
			}
		}

		if (phase.PhaseType == TutorialPhaseType.Info) {
			Transform button = (Transform)Instantiate(ButtonNextPrefab, new Vector3(200 * Main.APP_SCALE, 200 * Main.APP_SCALE, 0), Quaternion.identity); 
			buttonNext = button.GetComponent<Button>();

			button.FindChild("Anim").animation.Play("ScaleIN");
			button.parent = holder.transform;
			button.localScale = Vector3.one;
		}
		else if (phase.PhaseType == TutorialPhaseType.Quest) {
			GameScene.GameSceeneManager.OnTutorial = true;
		}

		// Set only after every item has spawned, so IsInputValid rejects input until then.
		phase.IsReady = true;
	}

	IEnumerator DestoryPhase(TutorialPhase phase) {
		// Looked up by phase name, so phases sharing a name resolve to the first matching child.
		Transform holder = transform.FindChild (phase.Name);

		foreach (TutorialAnimation anim in phase.ShowingObjectList) {
			Transform found = holder.FindChild (anim.SpriteName.ToString());

			if (anim.AnimOut != string.Empty) {
				found.FindChild("TransformNode").animation.Play(anim.AnimOut);
			}

			if (anim.TaType == TutorialAnimType.Hint) {
				tk2dSprite[] fillers = found.FindChild("BoardTile").FindChild("Filler").GetComponentsInChildren<tk2dSprite>();
				foreach (tk2dSprite filler in fillers) {
					filler.animation.Play("FadeOut");
				}

				Transform arrow = found.FindChild("BoardTile").FindChild("ArrowNode").FindChild("Arrow");
				arrow.animation.Play("FadeOut");
			}
			else if (anim.TaType == TutorialAnimType.Sprite && found.FindChild("TransformNode").FindChild("Filler") != null) {
				tk2dSprite[] fillers = found.FindChild("TransformNode").FindChild("Filler").GetComponentsInChildren<tk2dSprite>();
				foreach (tk2dSprite filler in fillers) {
					filler.animation.Play("FadeOut");
				}
				
			}
		}

		
		// Clearing buttonNext stops ProcessInput from intercepting input.
		if (buttonNext != null) {
			buttonNext.transform.FindChild("Anim").animation.Play("ScaleOUT");
			buttonNext = null;
		}

		// 1초 지나면 사라짐
		yield return new WaitForSeconds(1f);
		Destroy (holder.gameObject);
	}

	// Debug
	public static bool IsAlwaysShow;
}
