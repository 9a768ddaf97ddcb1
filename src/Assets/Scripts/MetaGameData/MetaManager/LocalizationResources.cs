/*
 * Loads the active set of UI strings for a language code from XML and keeps it in the static res.
 * Init uses the user copy only when forceCopy is false and that file has text. Otherwise it loads
 * the bundled file, and SaveResource writes that into the user folder and sets res. When the
 * bundled file is also empty, res becomes a new LocalizationResources, whose field initializers
 * give English text, and code falls back to en-US. LocalizationResources is a flat XML-serialized
 * set of strings, with one public field per text.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;


public class Localization {
	/// <summary>
	/// Null until Init or SaveResource has run; every reader shares this one instance.
	/// </summary>
	public static LocalizationResources res;
	/// <summary>
	/// Set only when data for the requested code is found, so it names the language that res came
	/// from.
	/// </summary>
	public static string code = "en-US";
	
	/// <summary>
	/// While true, every Init reloads the bundled file and overwrites the user copy, so edits to
	/// the user file do not last.
	/// </summary>
	public static bool forceCopy = true;
	
	public Localization() {
	}
	
	public static void Init(string code = "en-US") {
		// The user file is read before forceCopy is checked, so it is loaded even when its text is
		// then ignored.
		var data = XML.LoadUserXML("LocalizationResources/"+code+".xml");
		if ( !forceCopy && data != string.Empty) {
			Localization.code = code;
			res = XML.DeserializeObject(data,"LocalizationResources") as LocalizationResources;
		} else {
			//try load from appbundle
			data = XML.LoadAppBundleXML("LocalizationResources/"+code+".xml");
			// Empty text means the bundle has no file for this code.
			if ( data != string.Empty ) {
				Localization.code = code;
				res = XML.DeserializeObject(data,"LocalizationResources") as LocalizationResources;
			
				// Writes the deserialized object back out instead of the raw bundle text;
				// SaveResource also assigns res again, to the same object.
				SaveResource(code , res);
			} else {
				// No file anywhere: the defaults come from the field initializers below and are
				// labeled en-US, whatever code was asked for.
				res = new LocalizationResources();
				Localization.code = "en-US";
			}
		}
	}
	
	public static void SaveResource(string code = "en-US", LocalizationResources r = null) {
		
		// Null is replaced by defaults, so SaveResource() with no arguments writes the English
		// defaults to en-US.xml and makes them active.
		if (r ==null) {
			r = new LocalizationResources();
		}
		
		var data = XML.SerializeObject(r,"LocalizationResources");		
		XML.CreateUserXML("LocalizationResources/"+code+".xml", data);		
		res = r;
	}
}

/// <summary>
/// Each public field is an XML element of the same name, so renaming a field stops it loading from
/// existing files. XmlSerializer builds the object with the default constructor first, so any
/// element missing from a file keeps the initializer value.
/// </summary>
public class LocalizationResources {

    // Info text
    public string InfoSand = "This is a sand level";
    /// <summary>
    /// Each objective has a heading, a Detail sentence like this one and a short Briefing line.
    /// </summary>
    public string InfoSandDetail = "Clear all the sand and reach the target score to complete the level";
    public string InfoSandBriefing = "Clear all the sand!";

    public string InfoBringDown = "This is a Cocktail Level";
    public string InfoBringDownDetail = "Bring all Cocktails down to the bottom to complete this level";
    public string InfoBringDownBriefing = "Bring down all the Cocktails!";

    public string InfoMoveScore = "This is a Score Level";
    /// <summary>
    /// {0} is a composite-format placeholder; formatting with 5000 gives "Reach 5000 score within
    /// the move limit to complete this level".
    /// </summary>
    public string InfoMoveScoreDetail = "Reach {0} score within the move limit to complete this level";
    /// <summary>
    /// Same placeholder: 5000 gives "Reach 5000 score!".
    /// </summary>
    public string InfoMoveScoreBriefing = "Reach {0} score!";

    public string InfoTimeScore = "This is a Score Level";
    /// <summary>
    /// Same {0} score placeholder as the move-limit text above.
    /// </summary>
    public string InfoTimeScoreDetail = "Reach {0} score within the time limit to complete this level";
    public string InfoTimeScoreBriefing = "Reach {0} score!";

    public string InfoOrder = "This is an Order Level";
    /// <summary>
    /// The element name in the XML must match this field name exactly as written.
    /// </summary>
    public string InfoOrdereDetail = "Fill up the order items to complete this level";
    public string InfoOrderBriefing = "Fill up the order items!";

    public string DebriefingWin = "Level completed, well done!";
    public string DebriefingLose = "Level failed, you didn't reach the goal";

    // Common word
    public string Level = "Level";
    public string Target = "Target";
    public string BeachShop = "Beach Shop";
    public string Mail = "Mail";
    public string SelectBoosters = "Select Boosters";
    public string Play = "Play";
    public string Next = "Next";
    public string Retry = "Retry";
    public string Continue = "Continue";
    public string Loading = "Loading";
    public string PLayOn = "Play On";
    public string EndGame = "End Game";
    public string GiveUp = "Give Up";
    public string OK = "OK";
    public string HowToPlay = "Play Like This";
    public string Hiscores = "High Scores";
    public string Score = "Score";
    public string Move = "Move";
    public string TimeRemain = "Time";
    public string HeartLocalNotificationAlertBody = "Are you ready to play Juice Cubes ?";
    public string HeartLocalNotificationAlertAction = "Play";

    // Level target name
    public string Cocktail = "Cocktail";
    public string Sand = "Sand";

    // Option Popup
    public string OptionTitle = "Options";
    public string OptionMusic = "Music";
    public string OptionSound = "Sound Effect";
    public string OptionHowToPlay = "How To Play";
    public string OptionMore = "More Option";
    public string OptionQuit = "Quit Game";
    public string OptionOn = "On";
    public string OptionOff = "Off";

    // Notification popup
    public string FailQuit = "You pressed the Quit button";
    public string FailTime = "You ran out of time!";
    public string FailMove = "You ran out of move!";
    public string FailBomb = "You did not defuse the bomb in time!";
    public string FailShuffle = "No more combination possible!";
    public string FailProgress = "Level Progress";
    public string YouFailed = "You Failed";

    public string FailSand = "You did not cleared all the sand!";
    public string FailBringDown = "You did not bring down all the Cocktails!";
    public string FailMoveScore = "You did not reach the target score!";
    public string FailTimeScore = "You did not reach the target score in time!";
    public string FailOrder = "You did not complete the Order!";

    // Get more ticket popup
    public string GetMoreTicketTitle = "Get More Hearts!";
    /// <summary>
    /// Each \n starts a new line, so this text shows as three lines.
    /// </summary>
    public string GetMoreTicketBody = "Get more hearts by asking\nyour friends for help\nor buy 5 extra hearts now!";
    public string GetMoreTicketBuy = "Buy Extra Hearts Now!";
    public string GetMoreTicketAsk = "Ask Friends For More?";
    public string GetMoreTicketAskBtn = "Ask Friends";

    public string NoMoreTicketTitle = "No More Hearts!";
    public string NoMoreTicketBody = "Get more hearts by asking\nyour friends for help\nor buy 5 extra hearts now!";
    public string NoMoreTicketBuy = "Get 5 Hearts Now!";
    public string NoMoreTicketAsk = "Wait For Friends?";
    public string NoMoreTicketAskBtn = "Ask Friends";
    public string NoMoreTicketWaitingTime = "Waiting Time";

    // Get more gold popup
    public string GetMoreGoldTitle = "Get Gold";
    public string GetMoreGoldCoins = "Gold Coins";
    /// <summary>
    /// {0} takes a number; formatting with 20 gives "GET 20% MORE", where the percent sign is
    /// literal text.
    /// </summary>
    public string GetMoreGoldSave = "GET {0}% MORE";

    // Ask passport popup
    public string AskPassportTitle = "Explore Map";
    public string AskPassportDesc = "Ask Your Friends To Send you 3 map pieces to unlock the next island";
    public string AskPassportAskBtn = "Ask Friends";

    // Shop popup
    public string ShopTitle = "Beach Shop";
    public string ShopLife = "Flurry Life";
    public string ShopLifeDesc = "Add 3 Extra Hearts Total";
    public string ShopFreezeTime = "Freeze Time";
    public string ShopFreezeTimeDesc = "Time Stops Flowing While You Thinking About Your Moves On Time Limit Stages";
    public string ShopPaintOne = "Paint One Fruit";

    // Unlock booster popup
    public string UnlockBoosterTitle = "Unlocked!?";
    /// <summary>
    /// {0} takes a level number; 10 gives "Finish Level 10 To Unlock This Booster".
    /// </summary>
    public string UnlockBoosterBody = "Finish Level {0} To Unlock This Booster";

    // Language Popup
    public string Languages = "Languages";

	//Booster Name
	public string TenMoreSecondTitle = "+10 SECONDS";
	/// <summary>
	/// Several names in this group match BoosterTypeDef members from BoosterManager with Title
	/// added (TenMoreSecond, FreezeTime, FiveMoreMove, StartWithVHBoom, StartWithColorBoom);
	/// renaming one side breaks that match.
	/// </summary>
	public string StartWithVHBoomTitle = "START WITH DYNAMITE";
	public string FreezeTimeTitle = "FREEZE TIME";
	public string FiveMoreMoveTitle = "+5 MOVES";
	public string StartWithColorBoomTitle = "START WITH MULTIFRUIT BOMB";
	public string ShuffleGameBoardTitle = "SHAKE";
	public string SwitchTwoFruitsTitle = "SWITCH TWO FRUITS";
	public string RemoveOneFruitTitle = "SLICE A FRUIT";
	public string FreezeSandCastleTitle = "FREEZE SAND CASTLE";
	public string DestroyCastleTitle = "OBSTACLE DESTROYER";
	public string MoreHeartSlotsTitle = "FLURRY LIFE";

	//Booster Desc
	public string TenMoreSecondText = "Add 10 seconds";
	/// <summary>
	/// The descriptions follow the same naming with Text added, e.g. FreezeTimeText.
	/// </summary>
	public string StartWithVHBoomText = "Start your game with 2 dynamite fruits";
	public string FreezeTimeText = "Time stops flowing while you think about your moves on time limit stages";
	public string FiveMoreMoveText = "Add 5 extra moves";
	public string StartWithColorBoomText = "Start your game with Multi-Fruit bomb";
	public string ShuffleGameBoardText = "Got struck? Shuffle the board";
	public string SwitchTwoFruitsText = "Switch the current positions of 2 fruits";
	public string RemoveOneFruitText = "Remove one fruit of your choice by simply pointing at it";
	public string FreezeSandCastleText = "Deactivate all sand castle to prevent the creeping";
	public string DestroyCastleText = "Destroy all obstacles on the board";
	public string MoreHeartSlotsText = "Upgrade your total hearts to 8";

	// Tutorial
	public string Tutorial1_2 = "Let's play juice cubes! Connect 3 cubes!";    
	/// <summary>
	/// Most names join two numbers with an underscore, as in Tutorial1_2, and Tutorial20 has one
	/// number; they are element names, so the XML files must spell them the same.
	/// </summary>
	public string Tutorial1_3 = "GOOD WORK! NOW TRY TO CONNECT 3 BANANAS!";
	public string Tutorial1_4 = "NICE! NOW FINISH THE LEVEL BY SLICING MORE FRUITS!";
	public string Tutorial2_1 = "LET'S MAKE DYNAMITE! COMBINE 4 FRUITS";
	public string Tutorial2_3 = "Slice through the dynamite to explode it!";
	public string Tutorial2_4 = "Earn at least one star to pass a level by clearing as many tiles as you can!";
	public string Tutorial2_5 = "DON'T RUN OUT OF MOVES!";
	public string Tutorial3_1 = "COMBINE TWO BOMBS FOR GREATER EFFECTS!";
	public string Tutorial3_2 = "TRY OTHER COMBINATIONS FOR DIFFERENT EFFECTS!";
	public string Tutorial6_1 = "CLEAR ALL SAND TILES!";
	public string Tutorial6_2 = "CUT THROUGH THE FRUITS TO REMOVE SANDS BELOW THEM!";
	public string Tutorial6_3 = "9 more sand tiles left! Clear them all!";
	public string Tutorial11_3 = "Bring the beach items down to the bottom, by cutting through fruit cubes below!";
	public string Tutorial20 = "Reach the target score before the timer runs out!";

}
