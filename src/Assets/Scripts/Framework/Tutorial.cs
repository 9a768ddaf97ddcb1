using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class Tutorial {

	public string Name;
	public List<TutorialPhase> phraseList; // 단계에 따른 튜토리얼 정보가 다 한 스테이지 튜토리얼.

	/// <summary>
	/// currentPhase is not serialized, so a freshly deserialized tutorial starts at the first
	/// phase.
	/// </summary>
	[XmlIgnore]
	private int currentPhase;

	public Tutorial()
	{
	}

	/// <summary>
	/// Past the last phase this returns null, and callers treat that as the end of the tutorial. An
	/// empty phraseList gives null at once.
	/// </summary>
	public TutorialPhase GetCurrentPhase() {
		if (currentPhase >= phraseList.Count) { // Out Of Index
			return null;
		}
		return phraseList[currentPhase];
	}

	/// <summary>
	/// The index advances before it is read, so after the last phase every further call returns
	/// null.
	/// </summary>
	public TutorialPhase NextPhase() {
		++currentPhase;	
		return GetCurrentPhase();
	}

	public static Tutorial GetSampleTutorial() {
		var tutorial = new Tutorial ();
		tutorial.Name = "Test";
		tutorial.phraseList = new List<TutorialPhase> ();
		var phrase = tutorial.phraseList;

		//// 예시: First Phase - Word : InfoSandDetail, with Image Next
		var phase = new TutorialPhase ();
		phase.Name = "Info";
		phase.ValidInputList = new List<string> { "Tile32", "Tile33", "Tile34" };
		phase.TargetCondition = "Next";
		phase.ShowingObjectList = new List<TutorialAnimation>();
		var attr = new TutorialAnimation();
		attr.Attr = "InfoSandDetail";
		attr.AnimIn = "BARtop-In";
		attr.AnimOut = "BARtop-Out";
		attr.Position = new Vector3 (0, 0, 0);
		attr.Delay = 1.10f;
		phase.ShowingObjectList.Add (attr);
		phrase.Add (phase);

		return tutorial;
	}
}

public class TutorialPhase {
	public string Name;
	public TutorialPhaseType PhaseType;
	
	public List<string> ValidInputList;
	public string TargetCondition;

	public List<TutorialAnimation> ShowingObjectList;

	/// <summary>
	/// Not serialized. InitPhase sets it only after every object of the phase has been created.
	/// </summary>
	[XmlIgnore]
	public bool IsReady; // Prefab이 전부 다 불러와져서 Input을 받을 준비가 됬는지 여부.
}

public class TutorialAnimation {
	public TutorialAnimType TaType;
	public TutorialAnimSpriteType SpriteName; // Type이 Sprite, Board 일 때 유효.
	public string Attr; // Type이 Info일 때 유효.

	public float Delay;
	public string AnimIn;
	public string AnimOut;

	public TutorialAnimPositionType PositionType;
	public Vector3 Position;
}
