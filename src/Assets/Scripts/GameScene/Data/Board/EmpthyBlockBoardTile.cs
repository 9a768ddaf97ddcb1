namespace GameScene.Data.Board
{
    /// <summary>
    /// A wall in the board: no scene object, no cube; it stops falls and refills from above
    /// </summary>
    public class EmpthyBlockBoardTile : GenericBoardTileData
    {
    }
}
