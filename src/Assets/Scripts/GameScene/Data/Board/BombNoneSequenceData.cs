namespace GameScene.Data.Board
{
    /// <summary>
    /// A blast that is consumed all at once
    /// </summary>
    public class BombNoneSequenceData : GenericBombSequence
    {
    }
}
