/*
 * Names two particle effects, STAR_BURST = 0 and STAR_BRUST_MINI = 1.
 */
using UnityEngine;

public enum PARTICLE_FX_TYPE
{
    STAR_BURST = 0
    ,
    STAR_BRUST_MINI
}
