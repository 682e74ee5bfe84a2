/*
 * Holds the part of a floor object's outline that shows on the surface, and clips polygons to a
 * rectangle for it. Clip sends the polygon through ClipEdge once per side of the rectangle, and
 * each pass keeps the points on the inner side of that edge and adds the crossing points that AtX
 * or AtY work out.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// The part of a floor object's outline that shows on the planner surface
    /// (<see cref="FloorObject.CurrentLattice"/>).
    /// </summary>
    public class FloorLattice
    {
        public FloorLattice(List<BFPoint> points)
        {
            Points = points;
        }

        public List<BFPoint> Points { get; private set; }

        /// <summary>Clips a polygon to a rectangle (Sutherland–Hodgman, one edge of the rectangle at a time).</summary>
        internal static List<PointF> Clip(List<PointF> polygon, RectangleF r)
        {
            polygon = ClipEdge(polygon, p => p.X >= r.Left, (a, b) => AtX(a, b, r.Left));
            polygon = ClipEdge(polygon, p => p.X <= r.Right, (a, b) => AtX(a, b, r.Right));
            polygon = ClipEdge(polygon, p => p.Y >= r.Top, (a, b) => AtY(a, b, r.Top));
            polygon = ClipEdge(polygon, p => p.Y <= r.Bottom, (a, b) => AtY(a, b, r.Bottom));
            return polygon;
        }

        private static List<PointF> ClipEdge(List<PointF> input, System.Func<PointF, bool> inside, System.Func<PointF, PointF, PointF> cut)
        {
            List<PointF> output = new List<PointF>();
            for (int i = 0; i < input.Count; i++)
            {
                // For i = 0 the previous point wraps to the last one, so the closing edge is
                // tested too; with 4 points, i 0 pairs with index 3.
                PointF current = input[i], previous = input[(i + input.Count - 1) % input.Count];
                if (inside(current))
                {
                    // An edge coming in from outside adds its crossing point before the inside
                    // point.
                    if (!inside(previous)) output.Add(cut(previous, current));
                    output.Add(current);
                }
                else if (inside(previous))
                    output.Add(cut(previous, current));
            }
            // An empty input gives an empty output, and a polygon wholly outside the edge also
            // comes back empty.
            return output;
        }

        private static PointF AtX(PointF a, PointF b, float x)
        {
            // This is only reached when a and b lie on opposite sides of x, so b.X - a.X is never
            // zero. For example, a (0,0), b (10,20) and x 5 give y 10.
            return new PointF(x, a.Y + (b.Y - a.Y) * (x - a.X) / (b.X - a.X));
        }

        private static PointF AtY(PointF a, PointF b, float y)
        {
            return new PointF(a.X + (b.X - a.X) * (y - a.Y) / (b.Y - a.Y), y);
        }
    }
}
