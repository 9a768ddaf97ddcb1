namespace GameScene.Data
{
    /// <summary>
    /// One entry of BoardSymbolReference.xml: what a board file symbol stands for
    /// </summary>
    public class BoardObjectType
    {
        public enum ObjectType
        {
            Tile = 0,

            Cube,

            Obstacle,

            Portal,
        }

        public ObjectType DataType { get; set; }
        /// <summary>
        /// Object name (tile class name, CubeType name, "RandomCube", portal type name)
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Symbol used in the board files
        /// </summary>
        public string Symbol { get; set; }
    }
}
