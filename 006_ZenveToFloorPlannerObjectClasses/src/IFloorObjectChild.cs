using ZenveTo.FloorPlanner.DataUtil;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// An object that sits on a wall of its parent (a door or an opening drawn on a wall).
    /// </summary>
    public interface IFloorObjectChild
    {
        Wall CurrentWall { get; }
        Wall ParentWall { get; }
        FloorObjectDimension DistanceFromLeft { get; }
        FloorObjectType ObjectType { get; }
        WallSide Side { get; }
        void CalulateDistanceFromTopLeft();
    }
}
