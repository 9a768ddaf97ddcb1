/// <summary>
/// Four tutorial animation anchors, numbered BottomLeft 0, Center 1, TopLeft 2 and Random 3.
/// </summary>
public enum TutorialAnimPositionType
{
    BottomLeft = 0
    , 
    Center
    ,
    TopLeft
    ,
    Random
}
