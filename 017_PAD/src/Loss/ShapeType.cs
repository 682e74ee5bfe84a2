namespace PAD.Loss
{
    /// <summary>
    /// Declare the Shape types
    /// </summary>
    public enum ShapeType : int { FreeHand, Line, Rectangle, StraightLine };
    /// <summary>
    /// Declare the Status types
    /// </summary>
    public enum Status : int { BOTH, MMapping, PSYCHROMETRIC };

    public struct Position
    {
        public double X;
        public double Y;
    }
}
