/*
 * Static helpers shared across the floor planner: lazily created drawing resources, fixed colours
 * and list ids, a shared list of copied floor objects, and point-in-polygon tests. It also has
 * helpers that pin doors, windows and roll-up doors onto their parent wall, and a parser for
 * feet.inches text. The cached pen, font and copied-object list are process-wide state, created on
 * first read and reused by every caller. Most methods catch every exception and fall back to a
 * neutral result (false, the unchanged point or the default dimension) instead of throwing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using ZenveTo.FloorPlanner.DataUtil;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class FloorPlannerCommonUtil
    {
        #region Fields

        static Font _defaultFont;
        
        #endregion

        #region Properties

        /// <summary>
        /// One blue 1-pixel pen, created once and handed to every caller, so callers must not
        /// dispose it.
        /// </summary>
        static Pen _widthLinePen;
        public static Pen WidthLinePen 
        {
            get
            {
                if (_widthLinePen == null)
                    _widthLinePen = new Pen(Color.Blue, 1);
                return _widthLinePen;
            }
        }

        public static Color WallBorderColor
        {
            get
            {
                return Color.Black;
            }
        }

        public static Color WallColor
        {
            get
            {
                return Color.Silver;
            }
        }

        public static String MyShapesListId
        {
            get
            {
                return "UD-Shapes";
            }
        }

        public static String LibraryListId
        {
            get
            {
                return "CU-Shapes";
            }
        }

        /// <summary>
        /// To hold the entites being copied.
        /// </summary>
        static List<FloorObject> _copiedObjects;
        /// <summary>
        /// Process-wide copy buffer, created empty on first access and shared by all callers; its
        /// contents persist until some caller changes the list.
        /// </summary>
        public static List<FloorObject> CopiedObjects
        {
            get
            {
                if (_copiedObjects == null)
                    _copiedObjects = new List<FloorObject>();
                return _copiedObjects;
            }
        }

        public static Color SelectedColor
        {
            get
            {
                return Color.Cornsilk;
            }
        }

        public static Font DefaultFont
        {
            get
            {
                if(_defaultFont == null)
                    _defaultFont = new Font("Arial", 8, FontStyle.Regular);
                return _defaultFont;
            }
            set
            {
                _defaultFont = value;
            }
        }

        /// <summary>
        /// Returns a new vertical-text StringFormat on every read, so each caller owns its own
        /// instance.
        /// </summary>
        public static StringFormat VerticatFormat
        {
            get
            {
                return new StringFormat(StringFormatFlags.DirectionVertical);
            }
        }

        #endregion

        #region Utility Methods

        static float MIN(float x, float y)
        {
            return ((x < y) ? x : y);
        }

        static float MAX(float x, float y)
        {
            return ((x > y) ? x : y);
        }

        /// <summary>
        /// this function to determine whether point is inside the polygon.
        /// </summary>
        public static bool IsPointInsideTheArea(List<BFPoint> points, PointF p)
        {
            // Even-odd ray test: counts the polygon edges that a ray from p toward larger X
            // crosses, and an odd count means inside. An empty list makes points[0] throw, and the
            // catch turns that into outside.
            int count = 0;
            try
            {
                PointF p1, p2;
                double d;

                p1 = points[0].DrawingPoint;
                int num = points.Count;

                for (int i = 1; i <= num; i++)
                {
                    p2 = points[i % num].DrawingPoint;

                    // An edge counts only when p's Y is above its lower end and at or below its
                    // upper end, so a ray through a shared vertex is counted once. Horizontal
                    // edges are skipped, which also keeps the next division from dividing by zero.
                    if (p.Y > MIN(p1.Y, p2.Y) && p.Y <= MAX(p1.Y, p2.Y) && p.X <= MAX(p1.X, p2.X) && p1.Y != p2.Y)
                    {
                        // d is the X where the edge meets the horizontal line through p. For the
                        // square (0,0),(10,0),(10,10),(0,10) and p=(5,5), only the edge at X=10
                        // lies to the right, so count is 1 and p is inside.
                        d = (p.Y - p1.Y) * (p2.X - p1.X) / (p2.Y - p1.Y) + p1.X;

                        if (p1.X == p2.X || p.X <= d)
                            count += 1;
                    }

                    p1 = p2;
                }
            }
            catch
            {
            }
            // For the non-negative count this is count modulo 2.
            return ((count - 2 * (count / 2)) != 0);
        }

        /// <summary>
        /// this function to determine whether point is inside the polygon.
        /// </summary>
        public static bool IsPointInsideTheArea(List<PointF> points, PointF p)
        {
            // The same crossing test as above, on raw PointF vertices.
            int count = 0;
            try
            {
                PointF p1, p2;
                double d;

                p1 = points[0];
                int num = points.Count;

                for (int i = 1; i <= num; i++)
                {
                    p2 = points[i % num];

                    if (p.Y > MIN(p1.Y, p2.Y) && p.Y <= MAX(p1.Y, p2.Y) && p.X <= MAX(p1.X, p2.X) && p1.Y != p2.Y)
                    {
                        d = (p.Y - p1.Y) * (p2.X - p1.X) / (p2.Y - p1.Y) + p1.X;

                        if (p1.X == p2.X || p.X <= d)
                            count += 1;
                    }

                    p1 = p2;
                }
            }
            catch
            {
            }
            return ((count - 2 * (count / 2)) != 0);
        }

        /// <summary>
        /// Applies only to doors, windows and roll-up doors: both ends of the child's own wall are
        /// projected onto the parent wall with GetPoint, the width is recomputed, and the child is
        /// then clamped within the parent. Other object types are left untouched.
        /// </summary>
        public static void AdjustToParent(IFloorObjectChild child)
        {
            try
            {
                BFPoint bFPoint = child.ParentWall.ExternalStartPoint;
                float left = child.DistanceFromLeft.Pixel;

                switch (child.ObjectType)
                {
                    case FloorObjectType.Door:
                    case FloorObjectType.Window:
                    case FloorObjectType.RollUpDoor:
                        PointF p1 = child.ParentWall.GetPoint(child.CurrentWall.Start.DrawingPoint);
                        PointF p2 = child.ParentWall.GetPoint(child.CurrentWall.End.DrawingPoint);
                        child.CurrentWall.Start.X = p1.X;
                        child.CurrentWall.Start.Y = p1.Y;
                        child.CurrentWall.End.X = p2.X;
                        child.CurrentWall.End.Y = p2.Y;
                        // The width must be recomputed after the endpoints move and before
                        // clamping, because AdjustWithParentWall compares it with the parent's
                        // width.
                        child.CurrentWall.ChangeWidth();

                        AdjustWithParentWall(child);
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shift 
        /// </summary>
        public static void AdjustWithParentWall(IFloorObjectChild child)
        {
            // Keeps the child's span inside the parent's span along the wall's axis while
            // preserving the child's length.
            try
            {
                Wall parentWall = child.ParentWall;
                try
                {
                    // Clamps against the parent's InnerLine; if reading it throws, the parent wall
                    // itself is used.
                    parentWall = parentWall.InnerLine;
                }
                catch { }

                // A child wider than the parent cannot fit, so it takes the parent's external
                // endpoints outright and its distance from the top-left is recalculated, with no
                // sliding.
                if (child.CurrentWall.Width.Pixel > parentWall.Width.Pixel)
                {
                    child.CurrentWall.ExternalStartPoint.X = parentWall.ExternalStartPoint.X;
                    child.CurrentWall.ExternalStartPoint.Y = parentWall.ExternalStartPoint.Y;

                    child.CurrentWall.ExternalEndPoint.X = parentWall.ExternalEndPoint.X;
                    child.CurrentWall.ExternalEndPoint.Y = parentWall.ExternalEndPoint.Y;
                    child.CalulateDistanceFromTopLeft();
                    return;
                }

                float dif = 0f;
                switch (child.Side)
                {
                    case WallSide.Left:
                    case WallSide.Right:
                        // dif is the child's length along Y. Example: the parent spans Y 0..100
                        // and the child spans 90..120 (dif 30). The end is past 100, so the child
                        // slides back to 70..100. The start check then moves a child that begins
                        // above the parent down, keeping the same length.
                        dif = child.CurrentWall.ExternalEndPoint.Y - child.CurrentWall.ExternalStartPoint.Y;
                        if (child.CurrentWall.ExternalEndPoint.Y > parentWall.ExternalEndPoint.Y)
                        {
                            child.CurrentWall.ExternalStartPoint.Y = parentWall.ExternalEndPoint.Y - dif;
                            child.CurrentWall.ExternalEndPoint.Y = parentWall.ExternalEndPoint.Y;
                        }
                        if (child.CurrentWall.ExternalStartPoint.Y < parentWall.ExternalStartPoint.Y)
                        {
                            child.CurrentWall.ExternalStartPoint.Y = parentWall.ExternalStartPoint.Y;
                            child.CurrentWall.ExternalEndPoint.Y = child.CurrentWall.ExternalStartPoint.Y + dif;
                        }
                        break;
                    case WallSide.Top:
                    case WallSide.Bottom:
                        // Same clamping along X for top and bottom walls; any other side leaves
                        // the child as it is.
                        dif = child.CurrentWall.ExternalEndPoint.X - child.CurrentWall.ExternalStartPoint.X;
                        if (child.CurrentWall.ExternalEndPoint.X > parentWall.ExternalEndPoint.X)
                        {
                            child.CurrentWall.ExternalStartPoint.X = parentWall.ExternalEndPoint.X - dif;
                            child.CurrentWall.ExternalEndPoint.X = parentWall.ExternalEndPoint.X;
                        }
                        if (child.CurrentWall.ExternalStartPoint.X < parentWall.ExternalStartPoint.X)
                        {
                            child.CurrentWall.ExternalStartPoint.X = parentWall.ExternalStartPoint.X;
                            child.CurrentWall.ExternalEndPoint.X = child.CurrentWall.ExternalStartPoint.X + dif;
                        }
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the point on the line through p1 and p2 that lines up with p3. For a mostly
        /// horizontal line it keeps p3's X and computes Y from the slope; for a mostly vertical
        /// line it keeps p3's Y and computes X. The computed coordinate is rounded to an integer by
        /// Convert.ToInt32.
        /// </summary>
        public static PointF GetDoorPoint(PointF p1, PointF p2, PointF p3)
        {
            try
            {
                Direction direction = Direction.Horizontal;
                if (Math.Abs(p1.X - p2.X) >= Math.Abs(p1.Y - p2.Y))
                    direction = Direction.Horizontal;
                else
                    direction = Direction.Vertical;

                // For a vertical line this float division yields infinity or NaN rather than
                // throwing, which is why the vertical case checks p1.X == p2.X and uses p1.X
                // directly.
                float m = (p2.Y - p1.Y) / (p2.X - p1.X);
                float c = p1.Y - m * p1.X;

                switch (direction)
                {
                    case Direction.Horizontal:
                        // Example: p1 (0,0), p2 (10,5) and p3 (4,9) give m 0.5 and c 0, so the
                        // result is (4,2).
                        p2.Y = Convert.ToInt32(p3.X * m + c);
                        p2.X = p3.X;
                        break;
                    case Direction.Vertical:
                        p2.X = (p1.X == p2.X) ? p1.X : Convert.ToInt32((p3.Y - c) / m);
                        p2.Y = p3.Y;
                        break;
                }
            }
            catch
            {
            }
            // p2 is a local copy of the caller's struct. If a conversion throws, it is returned
            // exactly as it was passed.
            return p2;
        }

        /// <summary>
        /// this function to determine whether point is inside the polygon.
        /// </summary>
        public static bool IsPointInsideTheArea(List<PointF> points, BFPoint point)
        {
            // The same test again, with the probe taken from the BFPoint's DrawingPoint; a null
            // point throws inside the try and yields false.
            int count = 0;
            try
            {
                PointF p = point.DrawingPoint;
                PointF p1, p2;
                double d;

                p1 = points[0];
                int num = points.Count;

                for (int i = 1; i <= num; i++)
                {
                    p2 = points[i % num];

                    if (p.Y > MIN(p1.Y, p2.Y) && p.Y <= MAX(p1.Y, p2.Y) && p.X <= MAX(p1.X, p2.X) && p1.Y != p2.Y)
                    {
                        d = (p.Y - p1.Y) * (p2.X - p1.X) / (p2.Y - p1.Y) + p1.X;

                        if (p1.X == p2.X || p.X <= d)
                            count += 1;
                    }

                    p1 = p2;
                }
            }
            catch
            {
            }
            return ((count - 2 * (count / 2)) != 0);
        }

        /// <summary>
        /// Reads the text as feet, a dot, then whole inches, not as decimal feet. "10.6" gives
        /// 10*12 + 6 = 126 total inches, and "10.60" gives 180. "10" gives 120, because reading the
        /// missing inch part throws and is ignored. Text that doesn't parse as a double, or that
        /// parses to zero, returns defaultDimension.
        /// </summary>
        public static FloorObjectDimension GetDimension(string dimension, FloorObjectDimension defaultDimension)
        {
            try
            {
                double val = 0;
                if (Double.TryParse(dimension, out val))
                {
                    if (val != 0)
                    {
                        string[] s = dimension.Split('.');
                        int iFeet = Convert.ToInt32(s[0]) * 12;
                        try
                        {
                            iFeet += Convert.ToInt32(s[1]);
                        }
                        catch { }

                        FloorObjectDimension rtnValue = new FloorObjectDimension(100);
                        rtnValue.TotalInches = iFeet;
                        return rtnValue;
                    }
                }
            }
            catch { }
            return defaultDimension;
        }

        #endregion
   }
}
