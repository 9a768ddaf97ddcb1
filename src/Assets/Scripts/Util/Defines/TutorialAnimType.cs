/// <summary>
/// Four tutorial animation kinds, numbered Popup 0, Sprite 1, Hint 2 and Info 3.
/// </summary>
public enum TutorialAnimType
{
    Popup = 0
    , 
    Sprite
    ,
    Hint
    ,
    Info
}
