/*
 * XML-serialized configuration for one level: objective, constraint, score thresholds, target
 * types with counts, and the board, background and bgm names. DebugGenerateDefault fills a
 * placeholder level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;


public class LevelData
{
	
	public enum CONSTRAINT : int { MoveCount, TimeAttack }
    public enum TARGET_TYPE : int { BeachBall , Apple, PineApple, Mango, Coconut, Grape, Strawberry, HBomb, VBomb, SurroundBomb,};
    public enum OBJECTIVE : int {DestroyGel, DropToBottom, ReachScore, DestroyCube};
	
	//Level Data
    public int id;
    public string name;
    public List<int> scoreTarget;
    public OBJECTIVE objective;
    public CONSTRAINT constraint;
    public int objConfig;
    //Matriks Data
    public List<TARGET_TYPE > targetType;
    public List<int> targetNumber;
    public string boardName;
    /// <summary>
    /// These default values stay in place when the XML has no such element.
    /// </summary>
    public string backgroundName = "Background1";
    public string bgm = "GAMEPLAY";
    
    public void DebugGenerateDefault(int _id) {
        id = _id;
        name = "Level" + _id;
        // Left empty; UserInfo.GetLevelStar reads indexes 0 to 2 of this list.
        scoreTarget = new List<int>();
        objective = OBJECTIVE.DestroyGel;
        constraint = CONSTRAINT.MoveCount;
        // Pads to two digits: id 7 gives Board07 and id 12 gives Board12.
        boardName = "Board" + _id.ToString("00");
        targetType = new List<TARGET_TYPE>();
        targetType.Add(TARGET_TYPE.BeachBall);
        targetNumber = new List<int>();
    }
}
