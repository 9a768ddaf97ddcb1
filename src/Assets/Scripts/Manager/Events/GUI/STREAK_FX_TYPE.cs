/*
 * Names twelve streak effects, with implicit values running from VERTICAL = 0 up to DOUBLE_SLASH =
 * 11.
 */
using UnityEngine;

public enum STREAK_FX_TYPE
{
    VERTICAL = 0
    ,
    HORISONTAL
    ,
    SURROUND
    ,
    COLOR
    ,
    GRANDCROSS
    , 
    LARGESURROUNDBOMB
    ,
    ROW
    ,
    XBOMB
    ,
    LARGE_XBOMB
    ,
    RAINBOW
    ,
    SPARK
    ,
    DOUBLE_SLASH
}
