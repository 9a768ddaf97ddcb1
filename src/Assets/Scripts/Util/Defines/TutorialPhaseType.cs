/// <summary>
/// Three tutorial phase kinds, numbered Instruction 0, Quest 1 and Info 2.
/// </summary>
public enum TutorialPhaseType
{
    Instruction = 0
    ,
    Quest
    ,
    Info
}
