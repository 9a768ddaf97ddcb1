using UnityEngine;

public enum SPRITE_FX_TYPE
{
    BOOM = 0
    ,
    BOOMWHITE
    ,
    BOOMPARTICLE
}
