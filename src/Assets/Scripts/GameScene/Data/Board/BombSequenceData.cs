namespace GameScene.Data.Board
{
    /// <summary>
    /// A bomb's blast that is consumed step by step: each step blasts the next BombStep tiles of TileList
    /// </summary>
    public class BombSequenceData : GenericBombSequence
    {
    }
}
