/*
 * Two switch states where ON is 0, so a default-initialized value reads as ON.
 */
using UnityEngine;

public enum SWITCH_STATE
{
    ON = 0
    ,
    OFF

}
