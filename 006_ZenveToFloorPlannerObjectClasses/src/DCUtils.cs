/*
 * Builds a drying chamber outline from a selection of irregular shapes and drying chambers.
 * AddToSelectedObject toggles objects in a private selection. Complete then clears derived state
 * and orders wall endpoints in a GrahamPoint linked list to pick a starting wall. From that wall
 * it spreads across aligned walls and parent objects to collect walls with no aligned partner,
 * then walks point links from the first such wall into a stack. The stacked points are re-ordered
 * and de-duplicated through the linked list and fed into a new DryingChamber. Each step catches
 * and logs its own exceptions, so a failure gives a partial result or null rather than a throw.
 */
using ZenveTo.FloorPlanner.DataUtil;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// Instances keep state between calls: the selection lasts across Complete calls until
    /// ResetAll, while RootGrahamPoint, WallsInside, WallProcessed and ParentObjects are rebuilt
    /// during each Complete.
    /// </summary>
    public class DCUtils
    {
        public DCUtils()
        {
            SelectedObjects = new List<FloorObject>();
        }

        /// <summary>
        /// Only AddToSelectedObject adds to this list, so it holds only IrregularShape or
        /// DryingChamber objects, each at most once.
        /// </summary>
        private List<FloorObject> SelectedObjects { get; set; }
        /// <summary>
        /// Set only when Complete succeeds; Reset nulls it, so it stays null after a failed or
        /// incomplete Complete.
        /// </summary>
        public DryingChamber CurrentDryingChamber { get; set; }

        /// <summary>
        /// Starting wall for the inside-wall search. CreateFirstWall replaces it with the parent
        /// wall of the ordered list's head when one exists. Reset does not clear it.
        /// </summary>
        public Wall FirstWall { get; set; }

        private void CreateFirstWall()
        {
            try
            {
                FirstWall = null;
                RootGrahamPoint = null;
                // Validation is on only while these insertions run. The finally block switches it
                // off even after an exception, so the later insertions in Complete run without it.
                GrahamPoint.IsValidationRequied = true;
                // Fallback used when the ordered list ends up empty; with no selection FirstWall
                // stays null.
                if (SelectedObjects.Count > 0)
                    FirstWall = SelectedObjects[0].Walls[0];
                // Vertical walls go in first, so a horizontal wall's endpoint that IsEqual to one
                // already listed is dropped and the vertical wall's point keeps its place.
                AddToGrahamPoints(Direction.Vertical);
                AddToGrahamPoints(Direction.Horizontal);
            }
            catch (Exception ex) { ex.LogThis(); }
            finally
            {
                GrahamPoint.IsValidationRequied = false;
                // The head of the ordered list decides the first wall. The list is then discarded
                // so Complete can rebuild it from scratch.
                if (RootGrahamPoint != null 
                    && RootGrahamPoint.Point != null
                    && RootGrahamPoint.Point.ParentWall != null)
                    FirstWall = RootGrahamPoint.Point.ParentWall;
                RootGrahamPoint = null;
            }
        }

        private void AddToGrahamPoints(Direction direction)
        {
            foreach (FloorObject floorObject in SelectedObjects)
                AddToGrahamPoints(floorObject, direction);
        }

        private void AddToGrahamPoints(FloorObject floorObject, Direction direction)
        {
            foreach (Wall wall in floorObject.Walls)
                AddToGrahamPoints(wall, direction);
        }

        /// <summary>
        /// Only Left/Right walls count as Vertical and Top/Bottom walls as Horizontal. A wall with
        /// any other side stays Undefined and never matches, so its points are skipped in both
        /// passes.
        /// </summary>
        private void AddToGrahamPoints(Wall wall, Direction direction)
        {
            try
            {
                WallSide side = wall.Side;
                Direction dir = Direction.Undefined;
                switch (side)
                {
                    case WallSide.Left:
                    case WallSide.Right:
                        dir = Direction.Vertical;
                        break;
                    case WallSide.Top:
                    case WallSide.Bottom:
                        dir = Direction.Horizontal;
                        break;
                }
                if(dir == direction)
                {
                    AddToGrahamPoints(wall.Start);
                    AddToGrahamPoints(wall.End);
                }
            }
            catch (Exception ex) { ex.LogThis(); }
        }

        /// <summary>
        /// Head of a singly linked, ordered list of GrahamPoint nodes built by AddToGrahamPoints;
        /// null means the list is empty.
        /// </summary>
        private GrahamPoint RootGrahamPoint { get; set; }

        /// <summary>
        /// Ordered insertion: walks from the head until a node IsEqual to the point (then nothing
        /// is inserted) or IsValid for it (then the point goes in before that node); otherwise the
        /// point is appended at the tail. Example: with list A→B, if B.IsValid(p) holds the result
        /// is A→p→B; if neither node matches it is A→B→p.
        /// </summary>
        private void AddToGrahamPoints(BFPoint point)
        {
            try
            {
                GrahamPoint currentPoint = RootGrahamPoint;
                GrahamPoint newGrahamPoint = new GrahamPoint(point);
                if (currentPoint == null)
                    RootGrahamPoint = newGrahamPoint;
                else
                {
                    PointF newLocation = point.RoundedPoint;
                    while (currentPoint != null)
                    {
                        PointF currLocation = currentPoint.Point.RoundedPoint;
                        if (currentPoint.IsEqual(point))
                            break;
                        else if (currentPoint.IsValid(point))
                        {
                            currentPoint.AddBefore(newGrahamPoint);
                            // Inserting before the head makes the new node the head, so the root
                            // reference has to move with it.
                            if (RootGrahamPoint.Equals(currentPoint))
                                RootGrahamPoint = newGrahamPoint;
                            break;
                        }
                        currentPoint = currentPoint.Next;
                    }
                    // Null here means the walk passed every node without a match. A break on an
                    // equal point leaves it non-null, so duplicates are not appended.
                    if (currentPoint == null)
                        RootGrahamPoint.AddToLast(newGrahamPoint);
                }
            }
            catch (Exception ex) { ex.LogThis(); }
        }

        /// <summary>
        /// Toggles eligible objects: returns true when the object is added, and false when it is
        /// removed or its type is neither IrregularShape nor DryingChamber.
        /// </summary>
        public bool AddToSelectedObject(FloorObject floorObject)
        {
            try
            {
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.IrregularShape:
                    case FloorObjectType.DryingChamber:
                        if (!SelectedObjects.Contains(floorObject))
                        {
                            SelectedObjects.Add(floorObject);
                            return true;
                        }
                        SelectedObjects.Remove(floorObject);
                        break;
                }
            }
            catch (Exception ex) { ex.LogThis(); }
            return false;
        }

        /// <summary>
        /// Clears the selection as well as the derived state. Reset alone keeps the selection so
        /// that Complete can run again on it.
        /// </summary>
        public void ResetAll()
        {
            SelectedObjects.Clear();
            Reset();
        }

        private void Reset()
        {
            CurrentDryingChamber = null;
            WallsInside = null;
            WallProcessed = null;
            ParentObjects = null;
        }

        private List<Wall> WallsInside { get; set; }
        public List<FloorObject> ParentObjects { get; set; }
        private List<Wall> WallProcessed { get; set; }

        /// <summary>
        /// Builds WallsInside from FirstWall. With no first wall the list stays empty, which makes
        /// Complete's WallsInside[0] throw and return null.
        /// </summary>
        private void PopulateWallsInside()
        {
            try
            {
                if (WallsInside != null) WallsInside.Clear();
                CreateFirstWall();
                WallsInside = new List<Wall>();
                Wall firstWall = FirstWall;
                if (firstWall != null)
                    AddToWallsInside(firstWall);
            }
            catch (Exception ex) { ex.LogThis(); }
        }

        /// <summary>
        /// Recursive flood fill over walls. An unseen wall is marked processed and goes into
        /// WallsInside only if no wall of another selected object aligns with it; each aligned wall
        /// is then visited in reverse order of discovery. Separately, the first visit to any wall
        /// of a parent object queues every wall of that object, so the fill spreads through whole
        /// objects as well as across alignments. WallProcessed and ParentObjects stop revisits.
        /// </summary>
        private void AddToWallsInside(Wall currentWall)
        {
            try
            {
                if (WallProcessed == null)
                    WallProcessed = new List<Wall>();
                FloorObject parentObject = currentWall.ParentObject;
                if (currentWall != null
                    && !WallsInside.Contains(currentWall)
                    && !WallProcessed.Contains(currentWall))
                {
                    WallProcessed.Add(currentWall);
                    List<Wall> alignedWalls = new List<Wall>();
                    alignedWalls.Add(currentWall);
                    GetWallsAligned(currentWall, alignedWalls);
                    if (alignedWalls.Count.Equals(1))
                        WallsInside.Add(currentWall);
                    // Index 0 is currentWall itself, so the loop stops above it.
                    for (int i = alignedWalls.Count - 1; i > 0; i--)
                        AddToWallsInside(alignedWalls[i]);
                }
                else
                    WallProcessed.Add(currentWall);
                if (ParentObjects == null)
                    ParentObjects = new List<FloorObject>();
                if (!ParentObjects.Contains(parentObject))
                {
                    ParentObjects.Add(parentObject);
                    foreach (Wall wall in parentObject.Walls)
                        AddToWallsInside(wall);
                }
            }
            catch (Exception ex) { ex.LogThis(); }
        }

        /// <summary>
        /// Collects, transitively, walls from other selected objects that pass IsValidWallToAlign
        /// against the wall examined and whose inner-line external endpoints overlap the span of
        /// any collected wall, along that wall's direction. Each new wall is appended and searched
        /// from in turn, so alignedWalls ends up holding the whole chain and also serves as the
        /// visited set.
        /// </summary>
        private void GetWallsAligned(Wall currentWall, List<Wall> alignedWalls)
        {
            try
            {
                FloorObject parentObject = currentWall.ParentObject;
                foreach (FloorObject floorObject in SelectedObjects)
                {
                    switch (floorObject.ObjectType)
                    {
                        case FloorObjectType.IrregularShape:
                        case FloorObjectType.DryingChamber:
                        case FloorObjectType.Wall:
                            {
                                // Walls of the examined wall's own object are never aligned with
                                // it.
                                if (parentObject.Equals(floorObject)) continue;
                                foreach (Wall wall in floorObject.Walls)
                                {
                                    if (alignedWalls.Contains(wall)
                                        || !wall.IsValidWallToAlign(currentWall))
                                        continue;
                                    bool isOverLapping = false;
                                    PointF wallStart = wall.InnerLine.ExternalStartPoint.DrawingPoint;
                                    PointF wallEnd = wall.InnerLine.ExternalEndPoint.DrawingPoint;
                                    foreach (Wall alignedWall in alignedWalls)
                                    {
                                        PointF currStart = alignedWall.InnerLine.ExternalStartPoint.DrawingPoint;
                                        PointF currEnd = alignedWall.InnerLine.ExternalEndPoint.DrawingPoint;
                                        switch (alignedWall.Direction)
                                        {
                                            case Direction.Vertical:
                                                // Closed-interval overlap on Y: either range having
                                                // an endpoint inside the other counts, touching
                                                // included. Example: collected wall 0..10 and
                                                // candidate 10..20 give wallStart.Y 10 inside
                                                // [0,10], so they overlap. Each start is read as the
                                                // lower value.
                                                if((wallStart.Y >= currStart.Y && wallStart.Y <= currEnd.Y)
                                                    || (wallEnd.Y >= currStart.Y && wallEnd.Y <= currEnd.Y)
                                                    || (currStart.Y >= wallStart.Y && currStart.Y <= wallEnd.Y)
                                                    || (currEnd.Y >= wallStart.Y && currEnd.Y <= wallEnd.Y))
                                                    isOverLapping = true;
                                                break;
                                            case Direction.Horizontal:
                                                // Same closed-interval test, on X, for horizontal
                                                // walls.
                                                if((wallStart.X >= currStart.X && wallStart.X <= currEnd.X)
                                                    || (wallEnd.X >= currStart.X && wallEnd.X <= currEnd.X)
                                                    || (currStart.X >= wallStart.X && currStart.X <= wallEnd.X)
                                                    || (currEnd.X >= wallStart.X && currEnd.X <= wallEnd.X))
                                                    isOverLapping = true;
                                                break;
                                        }
                                        if (isOverLapping)
                                            break;
                                    }
                                    if (isOverLapping)
                                    {
                                        alignedWalls.Add(wall);
                                        GetWallsAligned(wall, alignedWalls);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex) { ex.LogThis(); }
        }

        /// <summary>
        /// Sorts every endpoint of the aligned walls along the parent wall's axis (Y for
        /// Left/Right, X for Top/Bottom) and returns currentPoint's neighbour on the side away from
        /// oppositePoint; at either end of the order it returns the only neighbour. Example: sorted
        /// X 0, 5, 10, 15 with current at 5 and opposite at 15 gives the point at 0. An index
        /// outside the list throws, is logged, and null is returned.
        /// </summary>
        private BFPoint GetNearestPoint(Wall parentWall, BFPoint currentPoint, BFPoint oppositePoint,
            List<Wall> alignedWalls)
        {
            try
            {
                WallSide side = parentWall.Side;
                List<BFPoint> sortedPoints = new List<BFPoint>();
                foreach (Wall wall in alignedWalls)
                {
                    Sort(sortedPoints, wall.Start, side);
                    Sort(sortedPoints, wall.End, side);
                }
                int currPointIndex = sortedPoints.IndexOf(currentPoint);
                int oppPointIndex = sortedPoints.IndexOf(oppositePoint);
                int count = sortedPoints.Count;
                if (currPointIndex.Equals(0))
                    return sortedPoints[currPointIndex + 1];
                else if (count.Equals(currPointIndex + 1))
                    return sortedPoints[currPointIndex - 1];
                else
                {
                    if(currPointIndex < oppPointIndex)
                        return sortedPoints[currPointIndex - 1];
                    else
                        return sortedPoints[currPointIndex + 1];
                }
            }
            catch (Exception ex) { ex.LogThis(); }
            return null;
        }

        /// <summary>
        /// Dispatches on the wall side. For a side other than the four named ones the point is not
        /// added at all.
        /// </summary>
        private void Sort(List<BFPoint> sortedList, BFPoint point, WallSide side)
        {
            try
            {
                switch (side)
                {
                    case WallSide.Left:
                    case WallSide.Right:
                        SortByYAxis(sortedList, point);
                        break;
                    case WallSide.Top:
                    case WallSide.Bottom:
                        SortByXAxis(sortedList, point);
                        break;
                }
            }
            catch (Exception ex) { ex.LogThis(); }
        }

        /// <summary>
        /// Insertion into a list already ascending on rounded X: the point goes before the first
        /// entry with a strictly greater X, so equal values keep their arrival order. Example:
        /// inserting 5 into 2, 5, 8 gives 2, 5, 5 (new), 8.
        /// </summary>
        private void SortByXAxis(List<BFPoint> sortedList, BFPoint point)
        {
            try
            {
                float newXPoint = point.RoundedPoint.X;
                int count = sortedList.Count;
                int i = 0;
                for (; i < count; i++)
                {
                    float currXPoint = sortedList[i].RoundedPoint.X;
                    if (currXPoint > newXPoint)
                    {
                        sortedList.Insert(i, point);
                        break;
                    }
                }
                // The loop reaches count only when no greater value was found, so the point
                // belongs at the end; this also covers an empty list.
                if (i.Equals(count))
                    sortedList.Add(point);
            }
            catch (Exception ex) { ex.LogThis(); }
        }

        /// <summary>
        /// Same ordered insertion as SortByXAxis, on rounded Y.
        /// </summary>
        private void SortByYAxis(List<BFPoint> sortedList, BFPoint point)
        {
            try
            {
                float newYPoint = point.RoundedPoint.Y;
                int count = sortedList.Count;
                int i = 0;
                for (; i < count; i++)
                {
                    float currYPoint = sortedList[i].RoundedPoint.Y;
                    if (currYPoint > newYPoint)
                    {
                        sortedList.Insert(i, point);
                        break;
                    }
                }
                if (i.Equals(count))
                    sortedList.Add(point);
            }
            catch (Exception ex) { ex.LogThis(); }
        }

        /// <summary>
        /// Projects the parent wall's two points and the aligned wall's two ends onto one axis (Y
        /// for Left/Right, X for Top/Bottom). If currentPoint lies strictly inside the aligned
        /// span, each aligned end is added only when it is not strictly inside the parent span;
        /// otherwise both ends are added. Example: current 5, opposite 15, aligned 0..10: 5 is
        /// inside (0,10); 0 is outside (5,15) so the start is added; 10 is inside, so the end is
        /// not.
        /// </summary>
        private void SetValidPoints(Wall parentWall, BFPoint currentPoint, BFPoint oppositePoint,
            Wall alignedWall, List<BFPoint> points)
        {
            try
            {
                PointF currPoint = currentPoint.RoundedPoint;
                PointF otherPoint = oppositePoint.RoundedPoint;
                BFPoint alignedStart = alignedWall.Start;
                BFPoint alignedEnd = alignedWall.End;
                WallSide wallSide = parentWall.Side;
                // These starting values last only for a side outside the four named ones; then the
                // range test below fails and both aligned ends are added.
                float currPointActualXVal = float.NegativeInfinity;
                float currPointActualYVal = float.NegativeInfinity;
                float otherPointActualXVal = float.NegativeInfinity;
                float otherPointActualYVal = float.NegativeInfinity;
                float alignedStartXVal = float.PositiveInfinity;
                float alignedStartYVal = float.PositiveInfinity;
                float alignedEndXVal = float.PositiveInfinity;
                float alignedEndYVal = float.NegativeInfinity;

                //noting the current point and its value
                switch (wallSide)
                {
                    case WallSide.Left:
                    case WallSide.Right:
                        currPointActualXVal = currPoint.Y;
                        currPointActualYVal = otherPoint.Y;
                        otherPointActualXVal = currPoint.Y;
                        otherPointActualYVal = otherPoint.Y;
                        alignedStartXVal = alignedStart.RoundedPoint.Y;
                        alignedEndXVal = alignedEnd.RoundedPoint.Y;
                        break;
                    case WallSide.Top:
                    case WallSide.Bottom:
                        currPointActualXVal = currPoint.X;
                        currPointActualYVal = otherPoint.X;
                        otherPointActualXVal = currPoint.X;
                        otherPointActualYVal = otherPoint.X;
                        alignedStartXVal = alignedStart.RoundedPoint.X;
                        alignedEndXVal = alignedEnd.RoundedPoint.X;
                        break;
                }
                //setting the other alligned point value
                alignedStartYVal = alignedStartXVal;
                alignedEndYVal = alignedEndXVal;
                //swapeinf dimensions, if current one is less than the other one
                SwapPoints(ref otherPointActualXVal, ref otherPointActualYVal);
                SwapPoints(ref alignedStartYVal, ref alignedEndYVal);
                if (currPointActualXVal > alignedStartYVal  //start of the noticed line
                    && currPointActualXVal < alignedEndYVal) // end of the noticed line
                {
                    if (!(alignedStartXVal > otherPointActualXVal   
                        && alignedStartXVal < otherPointActualYVal) 
                        )
                        points.Add(alignedStart);
                    if (!(alignedEndXVal > otherPointActualXVal
                        && alignedEndXVal < otherPointActualYVal)
                        )
                        points.Add(alignedEnd);
                }
                else
                {
                    points.Add(alignedStart);
                    points.Add(alignedEnd);
                }
            }
            catch (Exception ex) { ex.LogThis(); }
        }

        /// <summary>
        /// Puts the pair in ascending order without a temporary, using sums and differences.
        /// Example: p1 8, p2 3: p2 becomes 11, p1 becomes 3, p2 becomes 8.
        /// </summary>
        private void SwapPoints(ref float p1, ref float p2)
        {
            if (p2 < p1)
            {
                p2 = p1 + p2;
                p1 = p2 - p1;
                p2 = p2 - p1;
            }
        }

        /// <summary>
        /// Picks the candidate furthest from oppositePoint along the axis, on currentPoint's side.
        /// Differences are current minus candidate, on Y for Left/Right or X for Top/Bottom. If the
        /// opposite point has the greater coordinate (min below zero), the largest difference,
        /// meaning the smallest coordinate, wins; otherwise the largest coordinate wins. Example:
        /// current X 10, opposite 20, candidates 2, 8, 14 give 8, 2, -4, so the point at 2 is
        /// returned. Empty input returns null.
        /// </summary>
        private BFPoint GetNearestPoint(Wall parentWall, BFPoint currentPoint, BFPoint oppositePoint,
            List<BFPoint> points)
        {
            try
            {
                int count = points.Count;
                if (count > 0)
                {
                    PointF currPointLocation = currentPoint.RoundedPoint;
                    PointF oppPointLocation = oppositePoint.RoundedPoint;
                    WallSide wallSide = parentWall.Side;
                    float min = 0;
                    switch (wallSide)
                    {
                        case WallSide.Left:
                        case WallSide.Right:
                            min = currPointLocation.Y - oppPointLocation.Y;
                            break;
                        case WallSide.Top:
                        case WallSide.Bottom:
                            min = currPointLocation.X - oppPointLocation.X;
                            break;
                    }
                    float minValue = float.PositiveInfinity;
                    float maxValue = float.NegativeInfinity;
                    int minIndex = -1;
                    int maxIndex = -1;
                    float currValue = 0;
                    for (int i = 0; i < count; i++)
                    {
                        PointF figPoint = points[i].RoundedPoint;
                        switch (wallSide)
                        {
                            case WallSide.Left:
                            case WallSide.Right:
                                currValue = currPointLocation.Y - figPoint.Y;
                                break;
                            case WallSide.Top:
                            case WallSide.Bottom:
                                currValue = currPointLocation.X - figPoint.X;
                                break;
                        }
                        // Strict comparisons keep the first index when values tie.
                        if (minValue > currValue)
                        {
                            minValue = currValue;
                            minIndex = i;
                        }
                        if (maxValue < currValue)
                        {
                            maxValue = currValue;
                            maxIndex = i;
                        }
                    }
                    int index = -1;
                    if (min < 0)
                        index = maxIndex;
                    else
                        index = minIndex;
                    if (index > -1)
                        return points[index];
                }
            }
            catch (Exception ex) { ex.LogThis(); }
            return null;
        }

        /// <summary>
        /// Walks the outline from currentPoint and ends at a point already stacked or visited. A
        /// wall with no aligned partner pushes both ends, current first, and the walk moves to the
        /// AssociatedPoint of its opposite end. Otherwise the endpoint chosen by GetNearestPoint is
        /// pushed and the walk continues from that point's AssociatedPoint. A null next point also
        /// ends the walk. Each step recurses once, so depth grows with the points walked.
        /// </summary>
        private void CreateWallPoints(BFPoint currentPoint, Stack<BFPoint> pointStack, List<Wall> walls,
            List<BFPoint> visitedPoints)
        {
            try
            {
                BFPoint nextPointToProcess = null;
                BFPoint oppositePoint = null;
                Wall currentWall = currentPoint.ParentWall;
                oppositePoint = currentWall.GetOppsitePoint(currentPoint);
                if (!pointStack.Contains(currentPoint) && !visitedPoints.Contains(currentPoint))
                {
                    visitedPoints.Add(currentPoint);
                    List<Wall> alignedWalls = new List<Wall>();
                    alignedWalls.Add(currentWall);
                    GetWallsAligned(currentWall, alignedWalls);
                    if (alignedWalls.Count.Equals(1))
                    {
                        walls.Add(currentWall);
                        pointStack.Push(currentPoint);
                        pointStack.Push(oppositePoint);
                        nextPointToProcess = oppositePoint.AssociatedPoint;
                    }
                    else
                    {
                        BFPoint pointToAdd = GetNearestPoint(currentWall, currentPoint, oppositePoint, alignedWalls);
                        if (pointToAdd != null)
                        {
                            {
                                pointStack.Push(pointToAdd);
                                nextPointToProcess = pointToAdd.AssociatedPoint;
                                // The wall recorded is the one owning the chosen point, not the
                                // current wall.
                                walls.Add(pointToAdd.ParentWall);
                            }
                        }
                    }
                    if (nextPointToProcess != null)
                        CreateWallPoints(nextPointToProcess, pointStack, walls, visitedPoints);
                }
            }
            catch (Exception ex) { ex.LogThis(); }
        }

        /// <summary>
        /// Walks from both ends of the starting wall. visitedPoints is cleared between the walks
        /// but pointStack is shared, so the second walk stops once it reaches a point the first one
        /// pushed.
        /// </summary>
        private void CreateWallPoints(Wall currentWall, Stack<BFPoint> pointStack, List<Wall> walls)
        {
            try
            {
                List<BFPoint> visitedPoints = new List<BFPoint>();
                CreateWallPoints(currentWall.Start, pointStack, walls, visitedPoints);
                visitedPoints.Clear();
                CreateWallPoints(currentWall.End, pointStack, walls, visitedPoints);
            }
            catch (Exception ex) { ex.LogThis(); }
        }

        /// <summary>
        /// Builds a new chamber from the current selection and returns it, or null when any step
        /// throws or the shape cannot be completed, since Reset clears CurrentDryingChamber first.
        /// The selection itself is kept.
        /// </summary>
        public DryingChamber Complete()
        {
            try
            {
                Reset();
                PopulateWallsInside();
                Stack<BFPoint> pointStack = new Stack<BFPoint>();
                List<Wall> walls = new List<Wall>();
                // With no inside walls this index throws; the catch logs it and the method returns
                // null.
                CreateWallPoints(WallsInside[0], pointStack, walls);
                // Starts a fresh ordered list; GrahamPoint validation is off here because the
                // finally block in CreateFirstWall reset it.
                RootGrahamPoint = null;
                // Popping into the ordered list drops points IsEqual to one already listed and
                // orders the rest.
                while (!pointStack.Count.Equals(0))
                    AddToGrahamPoints(pointStack.Pop());
                GrahamPoint currPoint = RootGrahamPoint;
                // Pushing the list from head to tail and popping below feeds the chamber its
                // points in reverse list order.
                while (currPoint != null)
                {
                    pointStack.Push(currPoint.Point);
                    currPoint = currPoint.Next;
                }
                if (pointStack.Count > 0)
                {
                    // FirstWall is non-null here because WallsInside holds a wall, and walls are
                    // added only when a first wall exists.
                    DryingChamber dryingChamber = new DryingChamber(FirstWall.ZoomFactor);
                    while (!pointStack.Count.Equals(0))
                        dryingChamber.AddPoint(pointStack.Pop().DrawingPoint);
                    // Walls are associated, indexed and pruned only when CompleteShape accepts the
                    // outline; otherwise CurrentDryingChamber stays null.
                    if (dryingChamber.CompleteShape(true))
                    {
                        dryingChamber.AssociateWalls();
                        dryingChamber.SetWallIndices();
                        dryingChamber.RemoveInvalidWalls();
                        CurrentDryingChamber = dryingChamber;
                        CurrentDryingChamber.UniqueId = Guid.NewGuid().ToString();
                        // A copy, so later changes to the selection do not alter the chamber's
                        // areas.
                        CurrentDryingChamber.ChamberAreas = new List<FloorObject>(SelectedObjects);
                        CurrentDryingChamber.SetWallThickness(1);
                    }
                }                
            }
            catch (Exception ex) { ex.LogThis(); }
            return CurrentDryingChamber;
        }
  }
}
