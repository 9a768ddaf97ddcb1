/*
 * Lists level select events, numbered SHOW_GUI 0, HIDE_GUI 1 and UNLOCK_CHAPTER_BY_PASSPORT 2.
 */
using UnityEngine;

public enum LEVEL_SELECT_EVENT_TYPE
{
    SHOW_GUI = 0
    ,
    HIDE_GUI
    ,
    UNLOCK_CHAPTER_BY_PASSPORT
}
