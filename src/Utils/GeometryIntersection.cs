using System.Windows;

namespace Utils
{
    /// <summary>
    /// Whether two line segments meet.
    /// </summary>
    public enum Intersection { None, Intersecting }

    /// <summary>
    /// A straight segment between two points.
    /// </summary>
    public class Line
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Line(Point start, Point end)
        {
            this.Start = start;
            this.End = end;
        }

        /// <summary>
        /// Gets the start point of the segment.
        /// </summary>
        public Point Start
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the end point of the segment.
        /// </summary>
        public Point End
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Intersection tests between line segments.
    /// </summary>
    public static class GeometryIntersection
    {
        /// <summary>
        /// Intersecting when the two segments cross or touch. Parallel segments, a line running
        /// along the other among them, give None.
        /// </summary>
        public static Intersection IntersectionOf(Line line1, Line line2)
        {
            Vector d1 = line1.End - line1.Start;
            Vector d2 = line2.End - line2.Start;
            double denominator = Vector.CrossProduct(d1, d2);
            if (denominator == 0)
            {
                return Intersection.None;
            }

            // Where the crossing point lies along each segment, 0 at its start and 1 at its end.
            Vector startToStart = line2.Start - line1.Start;
            double t = Vector.CrossProduct(startToStart, d2) / denominator;
            double u = Vector.CrossProduct(startToStart, d1) / denominator;
            if (t >= 0 && t <= 1 && u >= 0 && u <= 1)
            {
                return Intersection.Intersecting;
            }
            return Intersection.None;
        }
    }
}
