/*
 * Names six sprite effects, numbered from BOOM = 0 to COOKIE_YELLOW = 5.
 */
using UnityEngine;

public enum SPRITE_FX_TYPE
{
    BOOM = 0
    ,
    BOOMWHITE
    ,
    BOOMPARTICLE
    ,
    SPARKLE
    ,
    COOKIE_WHITE
    ,
    COOKIE_YELLOW
}
