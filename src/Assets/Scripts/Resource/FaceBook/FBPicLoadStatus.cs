/*
 * Tracks a picture load as UNLOAD 0, LOADING 1 or SUCCESS 2; the default is UNLOAD.
 */
using UnityEngine;

public enum FBPicLoadStatus
{
    UNLOAD = 0
    ,
    LOADING
    ,
    SUCCESS
    ,
}
