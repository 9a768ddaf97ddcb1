using UnityEngine;

public enum TEXT_FX_TYPE
{
    WHAT = 0
}
