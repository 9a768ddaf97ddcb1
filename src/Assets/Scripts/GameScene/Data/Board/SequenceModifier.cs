namespace GameScene.Data.Board
{
    /// <summary>
    /// How a bomb sequence's step (tiles blasted per step) changes after each step
    /// </summary>
    public static class SequenceModifier
    {
        public enum Operator
        {
            None = 0,

            Multiply,
        }
    }
}
