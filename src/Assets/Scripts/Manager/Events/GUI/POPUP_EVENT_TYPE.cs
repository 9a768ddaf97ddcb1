/*
 * Lists popup events, numbered SPAWN 0, DESPAWN 1, SPAWN_SPECIAL 2 and DESPAWN_ALL 3.
 */
using UnityEngine;

public enum POPUP_EVENT_TYPE
{
    SPAWN = 0
    ,
    DESPAWN
    ,
    SPAWN_SPECIAL
    ,
    DESPAWN_ALL
}
