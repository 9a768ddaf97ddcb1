using UnityEngine;

/// <summary>
/// Transform kinds from NONE = 0; COUNT is last, so its value 7 equals the number of members before
/// it.
/// </summary>
public enum TRANS_TYPE
{
    NONE = 0
    ,
    POSITION
    ,
    ROTATION
    ,
    SCALE
    ,
    COLOR
    ,
    NUMBER
    ,
    PARENT
    ,
    COUNT


}
