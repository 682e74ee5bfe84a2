/*
 * Node of a doubly linked list of BFPoints that AutoCompleteUtil uses as a sorted, duplicate-free
 * point list, plus angle tests that decide whether a corner is convex. Equality and ordering
 * compare rounded coordinates and depend on two static flags shared by every list:
 * IsValidationRequied turns on X-then-Y ordering, and IsCrossCheck widens equality to 5 units per
 * axis. The insertion helpers link nodes but leave tracking of the head to the caller.
 */
using System;
using System.Drawing;
using ZenveTo.FloorPlanner.DataUtil;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    //Graham Scan Points
    public class GrahamPoint
    {
        #region Properties

        /// <summary>
        /// When false, IsValid always returns false, so inserting callers append to the tail.
        /// </summary>
        public static bool IsValidationRequied { get; set; }
        /// <summary>
        /// Turned on by CreateAutoCompletePoints for its final sort and reset in its finally block.
        /// </summary>
        public static bool IsCrossCheck { get; set; }

        #endregion

        #region Constructor

        public GrahamPoint(BFPoint point)
        {
            Point = point;
        }

        #endregion

        #region Properties

        public BFPoint Point { get; set; }
        public GrahamPoint Previous { get; set; }
        public GrahamPoint Next { get; set; }

        #endregion

        #region Dispose
        public void Dispose()
        {
            Point = null;
            Previous = null;
            Next = null;
        }
        #endregion

        #region Add

        public bool IsValid(BFPoint point)
        {
            var p1 = Point.RoundedPoint;
            var p2 = point.RoundedPoint;
            return (IsValid(p1, p2));
        }

        public bool IsEqual(BFPoint point)
        {
            var p1 = Point.RoundedPoint;
            var p2 = point.RoundedPoint;
            return ((IsEqual(p1, p2)));
        }

        /// <summary>
        /// True when p2 belongs before p1: smaller X, or the same X with a larger Y; equal points
        /// never qualify. Example: p1 (20,5) with p2 (10,50) gives true, with (20,8) true, with
        /// (20,3) false.
        /// </summary>
        private static bool IsValid(PointF p1, PointF p2)
        {
            if (IsValidationRequied)
            {
                if (!IsEqual(p1, p2))
                {
                    if (p2.X < p1.X)
                        return true;
                    if (p1.X.Equals(p2.X) && p2.Y > p1.Y)
                        return true;
                }
            }
            return false;
        }

        public static bool IsEqual(BFPoint p1, BFPoint p2)
        {
            return ((IsEqual(p1.RoundedPoint, p2.RoundedPoint)));
        }

        public static bool IsEqual(PointF p1, PointF p2)
        {
            // Math.Round rounds midpoints to even, so 2.5 and 1.5 both become 2. Under
            // IsCrossCheck, (100.4,50) and (104,52) round apart, but they differ by 3.6 and 2, so
            // they count as equal.
            bool isResult = Math.Round(p1.X).Equals(Math.Round(p2.X)) && Math.Round(p1.Y).Equals(Math.Round(p2.Y));
            if (!isResult && IsCrossCheck)//BUG ID 61950
                isResult = Math.Abs(p1.X - p2.X) <= 5 && Math.Abs(p1.Y - p2.Y) <= 5;
            return isResult;
        }

        /// <summary>
        /// Links newPoint between this node and its old Previous. If this node was the head, the
        /// caller must move its head reference.
        /// </summary>
        public void AddBefore(GrahamPoint newPoint)
        {
            try
            {
                newPoint.Previous = this.Previous;
                newPoint.Next = this;
                this.Previous = newPoint;
                if (newPoint.Previous != null)
                    newPoint.Previous.Next = newPoint;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public void AddAfter(GrahamPoint newPoint)
        {
            try
            {
                newPoint.Next = this.Next;
                newPoint.Previous = this;
                this.Next = newPoint;
                if (newPoint.Next != null)
                    newPoint.Next.Previous = newPoint;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Walks to the tail on every call, so appending costs time proportional to the list
        /// length.
        /// </summary>
        public void AddToLast(GrahamPoint newPoint)
        {
            GrahamPoint lastPoint = this;
            while (lastPoint.Next != null)
                lastPoint = lastPoint.Next;
            lastPoint.AddAfter(newPoint);
        }

        public GrahamPoint Last
        {
            get
            {
                GrahamPoint lastPoint = this;
                while (lastPoint.Next != null)
                    lastPoint = lastPoint.Next;
                return lastPoint;
            }
        }
        #endregion

        #region Check IsConvexPoint

        /// <summary>
        /// Both neighbours must exist. Previous supplies the prev point and Next the next point of
        /// the three-point test.
        /// </summary>
        public static Boolean IsConvexPoint(GrahamPoint grahamPoint)
        {
            var p = grahamPoint.Point.RoundedPoint;
            var prevP = grahamPoint.Next.Point.RoundedPoint;
            var nextP = grahamPoint.Previous.Point.RoundedPoint;
            return IsConvexPoint(nextP, p, prevP);
        }

        /// <summary>
        /// Same test, taking the neighbours from the previousPoint and nextPoint arguments.
        /// </summary>
        public static Boolean IsConvexPoint(GrahamPoint currentPoint, GrahamPoint previousPoint, GrahamPoint nextPoint)
        {
            var p = currentPoint.Point.RoundedPoint;
            var prevP = nextPoint.Point.RoundedPoint;
            var nextP = previousPoint.Point.RoundedPoint;

            double previousAngle = FindAngle(p, nextP);
            double nextAngle = FindAngle(p, prevP);
            if (previousAngle > nextAngle) // If the angle c to b is bigger than angle c to a
            {
                var subtractedValue = previousAngle - nextAngle;
                if (subtractedValue > 180)
                    return (false);
                return (true);
            }
            else if (previousAngle == nextAngle)
                return (false);
            else if (previousAngle == 180)
                return (true);
            return (previousAngle - nextAngle + 360 <= 180);
        }

        /// <summary>
        /// Compares the angles from current to each neighbour. If the prev angle is larger, the
        /// corner is convex when the gap is at most 180. Equal angles are not convex. Otherwise it
        /// is convex when the prev angle is exactly 180 or next minus prev is at least 180. Example
        /// at (0,0): prev (0,10) at 90 and next (10,0) at 0 give true; swapped they give 0 − 90 +
        /// 360 = 270, so false.
        /// </summary>
        public static Boolean IsConvexPoint(PointF prev, PointF current, PointF next)
        {
            double previousAngle = FindAngle(current, prev);
            double nextAngle = FindAngle(current, next);
            if (previousAngle > nextAngle) // If the angle c to b is bigger than angle c to a
            {
                var subtractedValue = previousAngle - nextAngle;
                if (subtractedValue > 180)
                    return (false);
                return (true);
            }
            else if (previousAngle == nextAngle)
                return (false);
            else if (previousAngle == 180)
                return (true);
            return (previousAngle - nextAngle + 360 <= 180);
        }

        private static double FindAngle(PointF p1,PointF p2)
        {
            return FindAngle(p1.X, p1.Y, p2.X, p2.Y);
        }

        /// <summary>
        /// Returns degrees in [0,360), and coincident points give 0. Example: (0,0) to (0,−10) has
        /// Atan2 −90, which becomes 270.
        /// </summary>
        private static double FindAngle(double x1, double y1, double x2, double y2)
        {
            var xDiff = x2 - x1;
            var yDiff = y2 - y1;
            if (xDiff == 0 && yDiff == 0)
                return (0);
            var angle = Math.Atan2(yDiff, xDiff) * (180 / Math.PI);
            if (angle < 0)
                angle += 360;
            return (angle);
        }

        #endregion
    }
}
