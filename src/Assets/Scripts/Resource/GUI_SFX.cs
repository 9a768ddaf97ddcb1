using UnityEngine;

/// <summary>
/// Names twelve GUI sound effects, with values running from BUTTON_DOWN = 0 to FINALIZE = 11.
/// </summary>
public enum GUI_SFX
{
    BUTTON_DOWN = 0
    ,
    BUTTON_UP
    , 
    POPUP
    ,
    MSG_IN
    ,
    MSG_OUT
    ,
    WALKING
    ,
    UNLOCK_LEVEL
    ,
    STAR1
    ,
    STAR2
    ,
    STAR3
    ,
    TIMETICK
    ,
    FINALIZE
}
