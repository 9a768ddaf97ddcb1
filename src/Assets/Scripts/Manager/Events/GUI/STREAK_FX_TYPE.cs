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
}
