namespace GameScene.Data.Board
{
    /// <summary>
    /// A gap in the board: no scene object, no cube; cubes fall past it
    /// </summary>
    public class EmpthyBoardTile : GenericBoardTileData
    {
    }
}
