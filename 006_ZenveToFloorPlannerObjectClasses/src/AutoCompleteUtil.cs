/*
 * Works out the points that close an unfinished IrregularShape by running along the walls of
 * neighbouring shapes and stairways. The constructor calls Init, which finds the walls of other
 * objects that the open shape's first start and last end line up with, records the shape's outline
 * in Points and collects opening and fixture corners that lie inside it. CreateAutoCompletePoints
 * then gathers the walls reachable from the wall at the last end and orders their corners through
 * a GrahamPoint list into a closed TempShape. It finds the TempShape walls that the two open ends
 * meet and walks TempShape's corners between them into PointsList. RootGrahamPoint is the shared
 * head of that scratch list and is set to null before each sort, and the GrahamPoint static flags
 * affect every sort.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZenveTo.FloorPlanner.DataUtil;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class AutoCompleteUtil
    {
        /// <summary>
        /// Created on first read. After CreateAutoCompletePoints returns true it holds the closing
        /// path, ordered through the GrahamPoint list.
        /// </summary>
        private List<BFPoint> _pointsList;
        public List<BFPoint> PointsList
        {
            get
            {
                if (_pointsList == null) _pointsList = new List<BFPoint>();
                return _pointsList;
            }
        }
        /// <summary>
        /// Shapes and Stairs are the other floor objects searched for walls near the open ends.
        /// Shapes are always tried before stairs, and a null list yields no wall.
        /// </summary>
        public List<IrregularShape> Shapes { get; set; }
        public List<Stairway> Stairs { get; set; }
        /// <summary>
        /// Set by SetIntesectingWalls to the TempShape walls that the open shape's first start and
        /// last end meet. CreatePoints walks from the last one to the first.
        /// </summary>
        private Wall FirstPointIntesectingWall { get; set; }
        private Wall LastPointIntesectingWall { get; set; }
        /// <summary>
        /// The open shape being completed. Init reads its FirstWall and LastWall during
        /// construction, so it must be non-null.
        /// </summary>
        public IrregularShape Shape { get; set; }
        /// <summary>
        /// Drawing points of every wall start plus the last wall's end, in wall order. CreatePoints
        /// puts these ahead of the closing path to form a candidate outline.
        /// </summary>
        private List<PointF> _points;
        public List<PointF> Points
        {
            get
            {
                if (_points == null) _points = new List<PointF>();
                return _points;
            }
        }
        public Wall FirstWall { get; set; }
        public Wall LastWall { get; set; }
        /// <summary>
        /// Walls of other shapes or stairs that the first wall's start and the last wall's end line
        /// up with, found once in Init. CanAutoComplete needs both to be non-null.
        /// </summary>
        public Wall FirstWall_IntersectingWall { get; set; }
        public Wall LastWall_IntersectingWall { get; set; }
        /// <summary>
        /// Owners of the two walls above, or null when no wall was found.
        /// </summary>
        public FloorObject FirstWall_ParentObject { get; set; }
        public FloorObject LastWall_ParentObject { get; set; }
        /// <summary>
        /// Corners of opening and fixture objects that fall inside the shape's inner outline,
        /// filled during Init.
        /// </summary>
        private List<BFPoint> _pointsInside;
        public List<BFPoint> PointsInside
        {
            get
            {
                if (_pointsInside == null) _pointsInside = new List<BFPoint>();
                return _pointsInside;
            }
        }
        /// <summary>
        /// Head of the GrahamPoint doubly linked list used as a scratch sorted list. Every sorting
        /// pass sets it to null first so earlier nodes do not leak in.
        /// </summary>
        private GrahamPoint RootGrahamPoint { get; set; }
        /// <summary>
        /// Filled by PopulateWallsInside with walls that have no aligned partner. WallsInside[0]
        /// seeds the corner walk.
        /// </summary>
        private List<Wall> WallsInside { get; set; }
        /// <summary>
        /// FirstPoint and LastPoint return the shape's own BFPoint objects, so writing X and Y
        /// through them in SetIntesectingWalls moves the drawn shape's ends.
        /// </summary>
        private BFPoint FirstPoint
        {
            get { return FirstWall.Start; }
        }
        private BFPoint LastPoint
        {
            get { return LastWall.End; }
        }
        /// <summary>
        /// ParentObjects and WallProcessed stop AddToWallsInside from revisiting objects and walls.
        /// Neither is reset between calls.
        /// </summary>
        private List<FloorObject> ParentObjects { get; set; }
        private List<Wall> WallProcessed { get; set; }
        /// <summary>
        /// Closed outline rebuilt from the neighbouring walls. Its walls and corner links form the
        /// path that CreatePoints follows.
        /// </summary>
        public IrregularShape TempShape { get; set; }
        /// <summary>
        /// Init runs immediately, so the shape's first and last walls must already exist when the
        /// constructor is called.
        /// </summary>
        public AutoCompleteUtil(IrregularShape shape, List<IrregularShape> shapes, List<Stairway> stairs)
        {
            Shape = shape;
            Shapes = shapes;
            Stairs = stairs;
            Init();
        }

        #region Dispose

        //BUG ID 56340
        public void Dispose()
        {
            try
            {
                if (WallProcessed != null)
                    WallProcessed.Clear();
                WallProcessed = null;
                if (ParentObjects != null)
                    ParentObjects.Clear();
                ParentObjects = null;
                Stairs = null;
                Shapes = null;
                Shape = null;
                if (PointsList != null)
                    PointsList.Clear();
                _pointsList = null;
                FirstPointIntesectingWall = null;
                LastPointIntesectingWall = null;
                Points.Clear();
                _points = null;
                FirstWall = null;
                LastWall = null;
                FirstWall_IntersectingWall = null;
                LastWall_IntersectingWall = null;
                FirstWall_ParentObject = null;
                LastWall_ParentObject = null;
                PointsInside.Clear();
                _pointsInside = null;
                if (WallsInside != null)
                    WallsInside.Clear();
                WallsInside = null;
                RootGrahamPoint = null;
                if (TempShape != null)
                    TempShape.Dispose();
                TempShape = null;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Init

        /// <summary>
        /// CalculateMinAndMaxPoints runs before any wall is read. Each lookup gets a copy of the
        /// end point, so any adjustment it makes through ref p is discarded and only the wall found
        /// is kept.
        /// </summary>
        public void Init()
        {
            //BUG ID: 57328
            Shape.CalculateMinAndMaxPoints(false);
            FirstWall = Shape.FirstWall;
            LastWall = Shape.LastWall;
            //Find the nearest wall of the first wall and last wall
            PointF p = FirstWall.Start.DrawingPoint;
            FirstWall_IntersectingWall = SetNearestWallPoint(ref p);
            p = LastWall.End.DrawingPoint;
            LastWall_IntersectingWall = SetNearestWallPoint(ref p);
            FirstWall_ParentObject = FirstWall_IntersectingWall != null ? FirstWall_IntersectingWall.ParentObject : null;
            LastWall_ParentObject = LastWall_IntersectingWall != null ? LastWall_IntersectingWall.ParentObject : null;
            //Init the Points of Existing Shape
            InitPoints();
        }

        /// <summary>
        /// For n walls, Points gets n+1 entries: each start plus the final end. For example, walls
        /// A→B, B→C and C→D give A, B, C, D. Must run after FirstWall and LastWall are set.
        /// </summary>
        private void InitPoints()
        {
            try
            {
                foreach (Wall wall in Shape.Walls)
                    Points.Add(wall.Start.DrawingPoint);
                Points.Add(LastWall.End.DrawingPoint);
                //Find the Points inside the Shapes
                SetPointsInsideArea(Shapes);
                SetPointsInsideArea(Stairs);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        /// <summary>
        /// Compares the two walls found in Init. FirstWall_IntersectingWall must be non-null, so
        /// check CanAutoComplete first.
        /// </summary>
        public bool IsIntersectingWallsAreEquals
        {
            get
            {
                return FirstWall_IntersectingWall.Equals(LastWall_IntersectingWall);
            }
        }

        /// <summary>
        /// True only for an open shape whose two ends both lined up with a wall of another shape or
        /// stairway. An exception reads as false.
        /// </summary>
        public bool CanAutoComplete
        {
            get
            {
                try
                { return !Shape.Closed && (FirstWall_IntersectingWall != null && LastWall_IntersectingWall != null); }
                catch (Exception ex)
                { ex.LogThis(); }
                return false;
            }
        }

        #region Init the Points of Existing Shape

        /// <summary>
        /// Each object is tested on its own; a null list throws in the foreach and is logged,
        /// adding nothing.
        /// </summary>
        private void SetPointsInsideArea<T>(List<T> floorObjects) where T : FloorObject
        {
            try
            {
                foreach (T floorObject in floorObjects)
                {
                    SetPointsInsideArea(floorObject);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Only Opening and Fixture objects contribute. Both ends of each of their walls are
        /// tested, so a corner shared by two walls can be added twice.
        /// </summary>
        private void SetPointsInsideArea(FloorObject floorObject)
        {
            try
            {
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.Opening:
                    case FloorObjectType.Fixture:
                        foreach (Wall wall in floorObject.Walls)
                        {
                            AddToPointsInside(wall.Start);
                            AddToPointsInside(wall.End);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// The test uses Shape.InnerWallPoints, the inner outline, not the drawn Points.
        /// </summary>
        private void AddToPointsInside(BFPoint point)
        {
            try
            {
                if (FloorPlannerCommonUtil.IsPointInsideTheArea(Shape.InnerWallPoints, point.DrawingPoint))
                    PointsInside.Add(point);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Graham Algorithm method to Add the points in correct order(based on the angle between the points, subtract the greater Angle with Lesser Angle should be 
        /// greater than 180 if it turns more to inside , else if it turns to outside then it should be lesser than 180)
        /// </summary>
        /// <param name="point"></param>
        private void AddToGrahamPoints(BFPoint point)
        {
            try
            {
                // Walks from the head. A point whose rounded coordinates equal an existing node's
                // (within 5 units while IsCrossCheck is on) is dropped. Otherwise it goes before
                // the first node for which IsValid holds, or at the tail when none does. With
                // IsValidationRequied on, this keeps ascending X with ties in descending Y; with
                // it off, IsValid is false, so points keep arrival order minus duplicates.
                // Example: X 10, 30 plus X 20 gives 10, 20, 30.
                GrahamPoint rootPointAlt = RootGrahamPoint;
                var p = new GrahamPoint(point);
                if (rootPointAlt == null)
                    RootGrahamPoint = p;
                else
                {
                    var pp = point.RoundedPoint;
                    while (rootPointAlt != null)
                    {
                        PointF i = rootPointAlt.Point.RoundedPoint;
                        if (rootPointAlt.IsEqual(point))
                            break;
                        if (rootPointAlt.IsValid(point))
                        {
                            rootPointAlt.AddBefore(p);
                            // Inserting before the head makes the new node the head, and AddBefore
                            // does not track that itself.
                            if (RootGrahamPoint.Equals(rootPointAlt))
                                RootGrahamPoint = p;
                            break;
                        }
                        rootPointAlt = rootPointAlt.Next;
                    }
                    // rootPointAlt is null only when the loop ran past the tail without finding a
                    // duplicate or an insert position.
                    if (rootPointAlt == null)
                        RootGrahamPoint.AddToLast(p);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        public bool IsFirstWallPointsOutsideTheArea
        {
            get
            {
                try
                {
                    // True when neither end of the first matched wall lies inside the open outline
                    // Points. A null FirstWall_IntersectingWall throws, which is logged and gives
                    // false.
                    return (!FloorPlannerCommonUtil.IsPointInsideTheArea(Points, FirstWall_IntersectingWall.Start.DrawingPoint) && !FloorPlannerCommonUtil.IsPointInsideTheArea(Points, FirstWall_IntersectingWall.End.DrawingPoint));
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return false;
            }
        }

        private void PopulateWallsInside()
        {
            try
            {
                // WallsInside is rebuilt on every call, but WallProcessed and ParentObjects are
                // not cleared here.
                WallsInside = new List<Wall>();
                AddToWallsInside(LastWall_IntersectingWall);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// A wall not seen before is marked processed and its aligned walls are gathered into a
        /// list that starts with itself. If nothing is aligned, the wall is kept in WallsInside;
        /// otherwise the other aligned walls are visited recursively and the wall itself is not
        /// kept. Next, every wall of each owner object is visited once, so the collection spreads
        /// through every object reached. WallProcessed and ParentObjects end the recursion.
        /// </summary>
        private void AddToWallsInside(Wall currentWall)
        {
            try
            {
                if (WallProcessed == null) WallProcessed = new List<Wall>();
                var parentObject = currentWall.ParentObject;
                //BUG ID 61713
                if (currentWall != null && !WallsInside.Contains(currentWall) && !WallProcessed.Contains(currentWall))
                {
                    WallProcessed.Add(currentWall);
                    var walls = new List<Wall> { currentWall };
                    currentWall.ParentObject.GetWallsAligned(currentWall, walls);
                    // A count of 1 means GetWallsAligned added nothing beyond currentWall.
                    if (walls.Count.Equals(1))//BUG ID 61713
                        WallsInside.Add(currentWall);
                    // Stops above index 0 because that entry is currentWall itself.
                    for (var i = walls.Count - 1; i > 0; i--)
                        AddToWallsInside(walls[i]);
                }
                else
                    WallProcessed.Add(currentWall);//BUG ID 61713
                //VERY IMPORTANT: TO Work as Expected For BUG ID: 58517
                if (ParentObjects == null) ParentObjects = new List<FloorObject>();
                // Each owner is expanded only once, so walls of the same object do not keep
                // re-entering this loop.
                if (!ParentObjects.Contains(parentObject))
                {
                    ParentObjects.Add(parentObject);
                    foreach (var wall in parentObject.Walls)
                        AddToWallsInside(wall);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #region Create Temp Shape For Walls Inside
        /// <summary>
        /// Set only when CreateWallPoints managed to close TempShape. CreateAutoCompletePoints
        /// checks it before looking for intersecting walls.
        /// </summary>
        public bool IsTempShapeCreated { get; set; }

        /// <summary>
        /// Merges the endpoints of all aligned walls into one list sorted along the run: X for
        /// Top/Bottom, Y for Left/Right. It returns the next point when currentPoint is first and
        /// the previous point when it is last. Otherwise it returns the neighbour on the side away
        /// from oppositePoint. Example: X order 0, 10, 20, 30 with current 10 and opposite 20 gives
        /// 0; current 0 gives 10. Exceptions give null.
        /// </summary>
        private BFPoint GetNearestPoint(Wall parentWall, BFPoint currentPoint, BFPoint oppositePoint, List<Wall> alignedWalls)
        {
            try
            {
                WallSide wallSide = parentWall.Side;
                var points = new List<BFPoint>();
                foreach (var alignedWall in alignedWalls)
                {
                    Sort(points, alignedWall.Start, wallSide);
                    Sort(points, alignedWall.End, wallSide);
                }

                var currentPointIndex = points.IndexOf(currentPoint);
                var oppositePointIndex = points.IndexOf(oppositePoint);
                var pointsCount = points.Count;

                //BUG Id: 58913
                if (currentPointIndex.Equals(0))
                    return (points[currentPointIndex + 1]);

                //BUG Id: 59650
                if (pointsCount.Equals(currentPointIndex + 1))
                    return (points[currentPointIndex - 1]);

                if (currentPointIndex < oppositePointIndex)
                    return (points[currentPointIndex - 1]);

                return (points[currentPointIndex + 1]);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

        /// <summary>
        /// Sides other than the four handled leave the point out of the list.
        /// </summary>
        private void Sort(List<BFPoint> sortedList, BFPoint point, WallSide side)
        {
            try
            {
                switch (side)
                {
                    case WallSide.Bottom:
                    case WallSide.Top:
                        SortByXAxis(sortedList, point);
                        break;
                    case WallSide.Left:
                    case WallSide.Right:
                        SortByYAxis(sortedList, point);
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// One insertion-sort step: the point goes before the first entry with a strictly larger
        /// rounded X, so equal X values keep their insertion order. Example: X 0, 10, 30 plus 10 is
        /// inserted at index 2, before 30.
        /// </summary>
        private void SortByXAxis(List<BFPoint> sortedList, BFPoint point)
        {
            try
            {
                var pointX = point.RoundedPoint.X;
                var listCount = sortedList.Count;
                var index = 0;
                for (; index < listCount; index++)
                {
                    var tempX = sortedList[index].RoundedPoint.X;
                    if (tempX <= pointX) continue;
                    sortedList.Insert(index, point);
                    break;
                }
                // index reaches listCount only when no larger X was found, including on an empty
                // list, so the point is appended.
                if (index.Equals(listCount))
                    sortedList.Add(point);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Same insertion step as SortByXAxis, ordering by rounded Y.
        /// </summary>
        private void SortByYAxis(List<BFPoint> sortedList, BFPoint point)
        {
            try
            {
                var pointY = point.RoundedPoint.Y;
                var listCount = sortedList.Count;
                var index = 0;
                for (; index < listCount; index++)
                {
                    var tempY = sortedList[index].RoundedPoint.Y;
                    if (tempY <= pointY) continue;
                    sortedList.Insert(index, point);
                    break;
                }
                if (index.Equals(listCount))
                    sortedList.Add(point);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Walks out from both ends of the seed wall. The visited list is cleared between the
        /// walks, but the shared stack still stops the second walk at points the first one pushed.
        /// </summary>
        private void CreateWallPoints(Wall currentWall, Stack<BFPoint> pointStack, List<Wall> walls)
        {
            try
            {
                var visitedPoints = new List<BFPoint>();
                CreateWallPoints(currentWall.Start, pointStack, walls, visitedPoints);
                visitedPoints.Clear();
                CreateWallPoints(currentWall.End, pointStack, walls, visitedPoints);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Order matters: collect the walls, walk the corners onto a stack from WallsInside[0],
        /// then deduplicate and order them through the Graham list, then build TempShape. An empty
        /// WallsInside throws here, which is logged and leaves IsTempShapeCreated false.
        /// </summary>
        private void CreateWallPoints()
        {
            try
            {
                PopulateWallsInside();
                var pointStack = new Stack<BFPoint>();
                var walls = new List<Wall>();
                CreateWallPoints(WallsInside[0], pointStack, walls);
                //Pop the Points from the Stack (By Graham Sorting)
                RootGrahamPoint = null;
                while (!pointStack.Count.Equals(0))
                    AddToGrahamPoints(pointStack.Pop());
                // The list is pushed head to tail and then popped, so TempShape receives the
                // points tail first, the reverse of list order.
                GrahamPoint tempRootGPoint = RootGrahamPoint;
                while (tempRootGPoint != null)
                {
                    pointStack.Push(tempRootGPoint.Point);
                    tempRootGPoint = tempRootGPoint.Next;
                }
                if (pointStack.Count > 0)
                {
                    TempShape = new IrregularShape(Shape.ZoomFactor);
                    while (!pointStack.Count.Equals(0))
                        TempShape.AddPoint(pointStack.Pop().DrawingPoint);
                    // Wall association, indexing and straight-wall removal run only when the
                    // outline closes, and only then is the flag set.
                    if (TempShape.CompleteShape(true))
                    {
                        TempShape.AssociateWalls();
                        TempShape.SetWallIndices();
                        TempShape.RemoveStraightWalls(false);
                        IsTempShapeCreated = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Recursive corner walk. A point not yet pushed or visited is marked. If its wall has no
        /// aligned partner, both ends are pushed and the walk continues at the far end's
        /// AssociatedPoint. Otherwise only the nearest endpoint among the aligned walls is pushed,
        /// and the walk continues from that point's AssociatedPoint. The walk ends when a point
        /// repeats, no nearest point exists, or the AssociatedPoint is null.
        /// </summary>
        private void CreateWallPoints(BFPoint currentPoint, Stack<BFPoint> pointStack, List<Wall> walls,
            List<BFPoint> visitedPoints)
        {
            try
            {
                BFPoint alignedPoint = null;
                BFPoint oppositePoint = null;
                var parentWall = currentPoint.ParentWall;
                oppositePoint = parentWall.GetOppsitePoint(currentPoint);
                if (!pointStack.Contains(currentPoint) && !visitedPoints.Contains(currentPoint))
                {
                    visitedPoints.Add(currentPoint);
                    var alignedWalls = new List<Wall>();
                    alignedWalls.Add(parentWall);
                    parentWall.ParentObject.GetWallsAligned(parentWall, alignedWalls);
                    if (alignedWalls.Count.Equals(1))
                    {
                        walls.Add(parentWall);
                        pointStack.Push(currentPoint);
                        pointStack.Push(oppositePoint);
                        alignedPoint = oppositePoint.AssociatedPoint;
                    }
                    else
                    {
                        var nearestPoint = GetNearestPoint(parentWall, currentPoint, oppositePoint, alignedWalls);
                        if (nearestPoint != null)
                        {
                            pointStack.Push(nearestPoint);
                            alignedPoint = nearestPoint.AssociatedPoint;
                            walls.Add(nearestPoint.ParentWall);
                        }
                    }
                    if (alignedPoint != null)
                        CreateWallPoints(alignedPoint, pointStack, walls, visitedPoints);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        #endregion

        /// <summary>
        /// Measures each point's offset from currentPoint along Y for Top/Bottom walls or X for
        /// Left/Right walls. When currentPoint's offset from oppositePoint is negative, the point
        /// with the largest offset wins; otherwise the smallest wins. Example, Top wall: current Y
        /// 10 and opposite Y 20 give −10; points Y 5, 15, 30 give 5, −5, −20, so Y 5 is returned.
        /// For other sides all offsets are 0 and the first point is returned.
        /// </summary>
        private BFPoint GetNearestPoint(Wall parentWall, BFPoint currentPoint, BFPoint oppositePoint, List<BFPoint> points)
        {
            try
            {
                var pointCount = points.Count;
                if (pointCount > 0)
                {
                    PointF cPoint = currentPoint.RoundedPoint;
                    PointF oPoint = oppositePoint.RoundedPoint;
                    WallSide side = parentWall.Side;
                    //Find the difference value between the current point and the Opposite point
                    float diffValue = 0.0f;
                    switch (side)
                    {
                        case WallSide.Top:
                        case WallSide.Bottom:
                            diffValue = cPoint.Y - oPoint.Y;
                            break;
                        case WallSide.Left:
                        case WallSide.Right:
                            diffValue = cPoint.X - oPoint.X;
                            break;
                    }
                    float minDiffValue = float.PositiveInfinity;
                    float maxDiffValue = float.NegativeInfinity;
                    int minDiffValueIndex = -1;
                    int maxDiffValueIndex = -1;
                    float pointValue = 0.0f;
                    for (int index = 0; index < pointCount; index++)
                    {
                        var p = points[index].RoundedPoint;
                        switch (side)
                        {
                            case WallSide.Top:
                            case WallSide.Bottom:
                                pointValue = cPoint.Y - p.Y;
                                break;
                            case WallSide.Left:
                            case WallSide.Right:
                                pointValue = cPoint.X - p.X;
                                break;
                        }
                        if (minDiffValue > pointValue)
                        {
                            minDiffValue = pointValue;
                            minDiffValueIndex = index;
                        }
                        if (maxDiffValue < pointValue)
                        {
                            maxDiffValue = pointValue;
                            maxDiffValueIndex = index;
                        }
                    }
                    var nearestPointIndex = -1;
                    if (diffValue < 0)
                        nearestPointIndex = maxDiffValueIndex;
                    else
                        nearestPointIndex = minDiffValueIndex;
                    // An empty list skips the search and falls through to null.
                    if (nearestPointIndex > -1)
                        return points[nearestPointIndex];
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

        private bool SetIntesectingWalls()
        {
            try
            {
                //Find the intersecting walls of the First Point and Last Point Based on X and Y Axis Comparision
                PointF p = FirstPoint.DrawingPoint;
                Wall wall = TempShape.IsPointAlignWithObjectWalls(ref p);
                if (wall != null)
                {
                    FirstPointIntesectingWall = wall;
                    FirstPoint.X = p.X; FirstPoint.Y = p.Y;
                }
                p = LastPoint.DrawingPoint;
                wall = TempShape.IsPointAlignWithObjectWalls(ref p);
                if (wall != null)
                {
                    LastPointIntesectingWall = wall;
                    LastPoint.X = p.X; LastPoint.Y = p.Y;
                }
                //Find the intesecting the by Checking the points present inside the valid area of Shape
                if (FirstPointIntesectingWall == null || LastPointIntesectingWall == null)
                {
                    foreach (Wall currentWall in TempShape.Walls)
                    {
                        if (FirstPointIntesectingWall == null)
                        {
                            if (currentWall.IsPointInsideThisWall(FirstPoint.DrawingPoint) ||
                                GrahamPoint.IsEqual(FirstPoint, currentWall.Start) ||
                                GrahamPoint.IsEqual(FirstPoint, currentWall.End))
                                FirstPointIntesectingWall = currentWall;
                        }
                        if (LastPointIntesectingWall == null)
                        {
                            if (currentWall.IsPointInsideThisWall(LastPoint.DrawingPoint) ||
                                GrahamPoint.IsEqual(LastPoint, currentWall.Start) ||
                                GrahamPoint.IsEqual(LastPoint, currentWall.End))
                                LastPointIntesectingWall = currentWall;
                        }
                        if (FirstPointIntesectingWall != null && LastPointIntesectingWall != null)
                            break;
                    }
                }

                // Pass three takes a wall for which IsPointInside reports the end point.
                if (FirstPointIntesectingWall == null || LastPointIntesectingWall == null)
                {
                    foreach (Wall currentWall in TempShape.Walls)
                    {
                        if (FirstPointIntesectingWall == null)
                        {
                            if (currentWall.IsPointInside(FirstPoint, true))
                                FirstPointIntesectingWall = currentWall;
                        }
                        if (LastPointIntesectingWall == null)
                        {
                            if (currentWall.IsPointInside(LastPoint, true))
                                LastPointIntesectingWall = currentWall;
                        }
                        if (FirstPointIntesectingWall != null && LastPointIntesectingWall != null)
                            break;
                    }
                }
                // When both ends landed on the same wall and an end sits on one of its corners,
                // that end switches to the wall joined at that corner. For example, a last point
                // on the wall's Start takes the wall attached through Start.AssociatedPoint.
                if (FirstPointIntesectingWall != null &&
                    FirstPointIntesectingWall.Equals(LastPointIntesectingWall))
                {
                    if (LastPoint.IsEquals(LastPointIntesectingWall.Start))
                        LastPointIntesectingWall = LastPointIntesectingWall.Start.AssociatedPoint.ParentWall;
                    else if (LastPoint.IsEquals(LastPointIntesectingWall.End))
                        LastPointIntesectingWall = LastPointIntesectingWall.End.AssociatedPoint.ParentWall;
                    if (FirstPoint.IsEquals(FirstPointIntesectingWall.Start))
                        FirstPointIntesectingWall = FirstPointIntesectingWall.Start.AssociatedPoint.ParentWall;
                    else if (FirstPoint.IsEquals(FirstPointIntesectingWall.End))
                        FirstPointIntesectingWall = FirstPointIntesectingWall.End.AssociatedPoint.ParentWall;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            // True only when both walls were found, even if an exception cut the passes short.
            return (FirstPointIntesectingWall != null && LastPointIntesectingWall != null);
        }

        /// <summary>
        /// TempShape must be built before its intersecting walls can be found. The path is tried
        /// from the last matched wall's Start first and then its End, going the two ways round
        /// TempShape. The first path that passes CreatePoints' check stays in PointsList and is
        /// then reordered.
        /// </summary>
        public bool CreateAutoCompletePoints()
        {
            //BUG: 56673 Issue: unable to use proceed despite showing a yellow colour for the actual wall
            try
            {
                CreateWallPoints();
                //BUG Id: 57706 
                if (IsTempShapeCreated)
                {
                    if (SetIntesectingWalls())
                    {
                        if (CreatePoints(LastPointIntesectingWall.Start, FirstPointIntesectingWall) || CreatePoints(LastPointIntesectingWall.End, FirstPointIntesectingWall))
                        {
                            //Perform Graham Sorting Over it
                            GrahamPoint.IsCrossCheck = true;
                            RootGrahamPoint = null;
                            foreach (BFPoint point in PointsList)
                                AddToGrahamPoints(point);
                            GrahamPoint p = RootGrahamPoint;
                            PointsList.Clear();
                            while (p != null)
                            {
                                PointsList.Add(p.Point);
                                p = p.Next;
                            }
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                GrahamPoint.IsCrossCheck = false;
            }
            return false;
        }

        /// <summary>
        /// Inclusive range test on rounded coordinates after putting the ends in order. Example:
        /// p1.X 30, p2.X 10, p.X 10 becomes the range 10..30, so the result is true. Other
        /// Direction values give false.
        /// </summary>
        private bool IsPointInBetween(Direction direction, BFPoint p1, BFPoint p2, BFPoint p)
        {
            var p1Point = p1.RoundedPoint;
            var p2Point = p2.RoundedPoint;
            var testPoint = p.RoundedPoint;
            switch (direction)
            {
                case Direction.Horizontal:
                    //ensure x1 < x2
                    if (p1Point.X > p2Point.X)
                    {
                        p1Point = p2.RoundedPoint;
                        p2Point = p1.RoundedPoint;
                    }
                    return testPoint.X >= p1Point.X && testPoint.X <= p2Point.X;
                case Direction.Vertical:
                    //ensure y1 < y2
                    if (p1Point.Y > p2Point.Y)
                    {
                        p1Point = p2.RoundedPoint;
                        p2Point = p1.RoundedPoint;
                    }
                    return testPoint.Y >= p1Point.Y && testPoint.Y <= p2Point.Y;
            }
            return false;
        }

        /// <summary>
        /// PointsList starts with nextPoint and then crosses to the joined wall through
        /// AssociatedPoint. For each wall until firstPointIntesectingWall, it adds the corner
        /// entered and that wall's far corner, so every intermediate wall adds two points.
        /// </summary>
        private bool CreatePoints(BFPoint nextPoint, Wall firstPointIntesectingWall)
        {
            try
            {
                PointsList.Clear();
                PointsList.Add(nextPoint);
                nextPoint = nextPoint.AssociatedPoint;
                while (!firstPointIntesectingWall.Equals(nextPoint.ParentWall))
                {
                    var nextWall = nextPoint.ParentWall;
                    PointsList.Add(nextPoint);
                    nextPoint = nextWall.GetOppsitePoint(nextPoint);
                    PointsList.Add(nextPoint);
                    nextPoint = nextPoint.AssociatedPoint;
                }
                // The open outline followed by the path forms a candidate closed outline. It is
                // accepted only if it closes and TempShape's center lies outside it, so the path
                // that does not wrap around TempShape's center is chosen.
                var combineShapes = new IrregularShape(Shape.ZoomFactor);
                foreach (var point in Points)
                    combineShapes.AddPoint(point);
                foreach (var point in PointsList)
                    combineShapes.AddPoint(point.DrawingPoint);
                if (combineShapes.CompleteShape(true))
                {
                    TempShape.Points = null;
                    PointF centerPoint = TempShape.CenterPoint;
                    combineShapes.Points = null;
                    if (!FloorPlannerCommonUtil.IsPointInsideTheArea(combineShapes.Points, centerPoint))
                        return true;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        /// <summary>
        /// Shapes are searched before stairs. The matching object's check may adjust the point
        /// through ref.
        /// </summary>
        private Wall SetNearestWallPoint(ref PointF point)
        {
            var resultWall = SetNearestWallPoint(Shapes, ref point);
            if (resultWall == null)
                resultWall = SetNearestWallPoint(Stairs, ref point);
            return resultWall;
        }

        /// <summary>
        /// The first object that returns a wall wins. An exception or a null list gives null for
        /// that list.
        /// </summary>
        private Wall SetNearestWallPoint<T>(List<T> floorObjects, ref PointF p) where T : FloorObject
        {
            try
            {
                foreach (T floorObject in floorObjects)
                {
                    Wall resultWall = floorObject.IsPointAlignWithObjectWalls(ref p);
                    if (resultWall != null)
                        return resultWall;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

        /// <summary>
        /// Sorts the inner-line start of every wall, plus the last wall's again, where a repeat
        /// with equal rounded coordinates is dropped. Each wall has its own try, so one failing
        /// wall does not stop the rest. RootGrahamPoint is cleared afterwards so the list does not
        /// carry into later sorts.
        /// </summary>
        private List<PointF> GetInnerWallPoints(IrregularShape shape)
        {
            List<PointF> innerPoints = new List<PointF>();
            RootGrahamPoint = null;
            foreach (Wall wall in shape.Walls)
            {
                try
                {
                    AddToGrahamPoints(wall.InnerLine.Start);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
            try
            {
                AddToGrahamPoints(shape.LastWall.InnerLine.Start);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            var rootAltPoint = RootGrahamPoint;
            while (rootAltPoint != null)
            {
                innerPoints.Add(rootAltPoint.Point.RoundedPoint);
                rootAltPoint = rootAltPoint.Next;
            }
            RootGrahamPoint = null;
            return innerPoints;
        }
    }
}
