/*
 * Names three tile layers, numbered Top 0, Mid 1 and Bottom 2.
 */
using UnityEngine;

public enum TileLayer
{
    Top = 0
    ,
    Mid
    ,
    Bottom
}
