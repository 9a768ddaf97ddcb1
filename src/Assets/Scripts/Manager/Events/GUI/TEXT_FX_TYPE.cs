using UnityEngine;

/// <summary>
/// Names five text effects, numbered from WHAT = 0 to DIGIT = 4.
/// </summary>
public enum TEXT_FX_TYPE
{
    WHAT = 0
    ,
    ADD_SCORE
    ,
    SCORE
    ,
    SCORE_NORMAL
    ,
    DIGIT
}
