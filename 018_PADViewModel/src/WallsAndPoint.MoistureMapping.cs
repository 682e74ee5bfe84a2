namespace PADViewModel
{
    /// <summary>
    /// A moisture point of a room in the list of the moisture-mapping screen, grouped by the wall (floor, ceiling) it
    /// stands on: WallId is its moisture area, AreaIndex the area's index (0 floor, below 0 ceiling, n wall n).
    /// </summary>
    public class WallsAndPoint
    {
        public string WallId { get; set; }
        public string WallName { get; set; }
        public string AreaIndex { get; set; }
        public string PointId { get; set; }
        public string PointText { get; set; }

        public override string ToString()
        {
            return PointText;
        }
    }
}
