using System;
using System.Collections;
using System.Drawing;
using Geometry;
using Geometry2;

namespace Equality
{
    /// <summary>
    /// Shared geometry helpers. Angles are in degrees, counted counter-clockwise from the X axis;
    /// clockwise means a falling angle.
    /// </summary>
    public static partial class GeometryMath
    {
        /// <summary>Below this, two coordinates are the same.</summary>
        public static double Epsilon = 1E-06;

        /// <summary>Below this, two points of an outline are joined.</summary>
        public static double Tolerance = 0.001;

        public static double Distance(MilPoint a, MilPoint b)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static double Distance(System.Drawing.Point a, System.Drawing.Point b)
        {
            return Distance(new MilPoint(a.X, a.Y), new MilPoint(b.X, b.Y));
        }

        public static double RoundedDistance(MilPoint a, MilPoint b)
        {
            return Math.Round(Distance(a, b), 4);
        }

        public static bool AreEqual(MilPoint a, MilPoint b)
        {
            return AreClose(a, b, Epsilon);
        }

        public static bool AreClose(MilPoint a, MilPoint b, double tolerance)
        {
            return Math.Abs(a.X - b.X) <= tolerance && Math.Abs(a.Y - b.Y) <= tolerance;
        }

        public static MilPoint MidPoint(MilPoint a, MilPoint b)
        {
            return new MilPoint((a.X + b.X) / 2.0, (a.Y + b.Y) / 2.0);
        }

        /// <summary>The angle of the line from the centre to the point, 0 to 360.</summary>
        public static double AngleOfLine(MilPoint point, MilPoint center)
        {
            double angle = Math.Atan2(point.Y - center.Y, point.X - center.X) * 180.0 / Math.PI;
            return angle < 0.0 ? angle + 360.0 : angle;
        }

        /// <summary>The direction of the line from start to end, 0 to 360.</summary>
        public static double AngleDegrees(MilPoint start, MilPoint end)
        {
            return AngleOfLine(end, start);
        }

        /// <summary>
        /// The angle swept from start to end around the centre in the given direction, above 0 and
        /// up to 360; equal ends make a full circle.
        /// </summary>
        public static double SweepAngle(MilPoint start, MilPoint end, MilPoint center, bool clockwise)
        {
            if (AreEqual(start, end))
            {
                return 360.0;
            }
            double sweep = clockwise ? AngleOfLine(start, center) - AngleOfLine(end, center) : AngleOfLine(end, center) - AngleOfLine(start, center);
            return sweep <= 0.0 ? sweep + 360.0 : sweep;
        }

        public static bool IsClockwise(MilPoint start, MilPoint end, MilPoint center)
        {
            return (start.X - center.X) * (end.Y - center.Y) - (start.Y - center.Y) * (end.X - center.X) < 0.0;
        }

        /// <summary>The point at the given distance and angle from the origin.</summary>
        public static MilPoint PolarPoint(double radius, double angle)
        {
            double radians = angle * Math.PI / 180.0;
            return new MilPoint(radius * Math.Cos(radians), radius * Math.Sin(radians));
        }

        /// <summary>The point at the given distance from start, towards target.</summary>
        public static MilPoint PointAtDistance(MilPoint start, MilPoint target, double distance)
        {
            double length = Distance(start, target);
            if (length == 0.0)
            {
                return start;
            }
            return new MilPoint(start.X + (target.X - start.X) * distance / length, start.Y + (target.Y - start.Y) * distance / length);
        }

        /// <summary>
        /// The centre of the circle through the start, the middle and the end of the cubic Bezier
        /// start, control1, control2, end. Origin when those three points are in line.
        /// </summary>
        public static MilPoint CircleCenter(MilPoint start, MilPoint control1, MilPoint control2, MilPoint end)
        {
            MilPoint middle = new MilPoint((start.X + 3.0 * control1.X + 3.0 * control2.X + end.X) / 8.0, (start.Y + 3.0 * control1.Y + 3.0 * control2.Y + end.Y) / 8.0);
            return CircleCenter(start, middle, end);
        }

        /// <summary>The centre of the circle through three points; Origin when they are in line.</summary>
        public static MilPoint CircleCenter(MilPoint a, MilPoint b, MilPoint c)
        {
            double d = 2.0 * (a.X * (b.Y - c.Y) + b.X * (c.Y - a.Y) + c.X * (a.Y - b.Y));
            if (Math.Abs(d) < Epsilon)
            {
                return MilPoint.Origin;
            }
            double s1 = a.X * a.X + a.Y * a.Y;
            double s2 = b.X * b.X + b.Y * b.Y;
            double s3 = c.X * c.X + c.Y * c.Y;
            return new MilPoint((s1 * (b.Y - c.Y) + s2 * (c.Y - a.Y) + s3 * (a.Y - b.Y)) / d, (s1 * (c.X - b.X) + s2 * (a.X - c.X) + s3 * (b.X - a.X)) / d);
        }

        public static MilPoint Rotate(MilPoint point, double angle)
        {
            double radians = angle * Math.PI / 180.0;
            double cos = Math.Cos(radians);
            double sin = Math.Sin(radians);
            return new MilPoint(point.X * cos - point.Y * sin, point.X * sin + point.Y * cos);
        }

        /// <summary>Mirrors across the Y axis: X changes sign.</summary>
        public static MilPoint MirrorPointX(MilPoint point)
        {
            return new MilPoint(-point.X, point.Y);
        }

        /// <summary>Mirrors across the X axis: Y changes sign.</summary>
        public static MilPoint MirrorPointY(MilPoint point)
        {
            return new MilPoint(point.X, -point.Y);
        }

        public static int RoundToInt(double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The rectangle spanned by the given extents, maxima first.
        /// </summary>
        public static RectangleD BoundsFromExtents(double maxX, double maxY, double minX, double minY)
        {
            return new RectangleD(minX, minY, maxX - minX, maxY - minY);
        }

        public static RectangleD CreateRectangle(double x, double y, double width, double height)
        {
            return new RectangleD(x, y, width, height);
        }

        /// <summary>The rectangle with two opposite corners at the given points, in any order.</summary>
        public static RectangleD RectangleFromPoints(double x1, double y1, double x2, double y2)
        {
            return BoundsFromExtents(Math.Max(x1, x2), Math.Max(y1, y2), Math.Min(x1, x2), Math.Min(y1, y2));
        }

        /// <summary>The bounds of a line drawn with the given half width and round ends.</summary>
        public static RectangleD GetLineBounds(MilPoint start, MilPoint end, double halfWidth)
        {
            RectangleD bounds = RectangleFromPoints(start.X, start.Y, end.X, end.Y);
            bounds.Inflate(halfWidth, halfWidth);
            return bounds;
        }

        /// <summary>The union of two rectangles; an empty one adds nothing.</summary>
        public static RectangleD CombineBounds(RectangleD a, RectangleD b)
        {
            if (a == RectangleD.Empty)
            {
                return b;
            }
            if (b == RectangleD.Empty)
            {
                return a;
            }
            return RectangleD.Union(a, b);
        }

        public static RectangleD OffsetRect(RectangleD rect, double dx, double dy)
        {
            rect.Offset(dx, dy);
            return rect;
        }

        /// <summary>The bounds of the rectangle turned by the angle about the origin.</summary>
        public static RectangleD RotateRect(RectangleD rect, double angle)
        {
            Geometry.Transforms.AffineTransform rotation = new Geometry.Transforms.AffineTransform();
            rotation.Rotate(angle);
            return rotation.TransformBounds(rect);
        }

        /// <summary>Mirrors the rectangle across the Y axis, as MirrorPointX does a point.</summary>
        public static RectangleD MirrorRect(RectangleD rect)
        {
            return new RectangleD(-rect.Right, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>The bounds of the rectangle's corners through the matrix.</summary>
        public static RectangleF TransformRect(RectangleF rect, System.Drawing.Drawing2D.Matrix transform)
        {
            PointF[] corners = { new PointF(rect.Left, rect.Top), new PointF(rect.Right, rect.Top), new PointF(rect.Right, rect.Bottom), new PointF(rect.Left, rect.Bottom) };
            transform.TransformPoints(corners);
            float left = Math.Min(Math.Min(corners[0].X, corners[1].X), Math.Min(corners[2].X, corners[3].X));
            float top = Math.Min(Math.Min(corners[0].Y, corners[1].Y), Math.Min(corners[2].Y, corners[3].Y));
            float right = Math.Max(Math.Max(corners[0].X, corners[1].X), Math.Max(corners[2].X, corners[3].X));
            float bottom = Math.Max(Math.Max(corners[0].Y, corners[1].Y), Math.Max(corners[2].Y, corners[3].Y));
            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        public static bool RectsOverlap(RectangleD a, RectangleD b)
        {
            return a.IntersectsWith(b);
        }

        /// <summary>
        /// The crossing of the lines through a1-a2 and b1-b2. With segmentsOnly the crossing must
        /// lie on both segments. NoMilPoint when there is none.
        /// </summary>
        public static MilPoint LineIntersection(MilPoint a1, MilPoint a2, MilPoint b1, MilPoint b2, bool segmentsOnly)
        {
            double dax = a2.X - a1.X;
            double day = a2.Y - a1.Y;
            double dbx = b2.X - b1.X;
            double dby = b2.Y - b1.Y;
            double denominator = dax * dby - day * dbx;
            if (Math.Abs(denominator) < 1E-12)
            {
                return Utilities.AppHelper.NoMilPoint;
            }
            double t = ((b1.X - a1.X) * dby - (b1.Y - a1.Y) * dbx) / denominator;
            double u = ((b1.X - a1.X) * day - (b1.Y - a1.Y) * dax) / denominator;
            if (segmentsOnly && (t < -Epsilon || t > 1.0 + Epsilon || u < -Epsilon || u > 1.0 + Epsilon))
            {
                return Utilities.AppHelper.NoMilPoint;
            }
            return new MilPoint(a1.X + t * dax, a1.Y + t * day);
        }

        public static PointF LineIntersection(PointF a1, PointF a2, PointF b1, PointF b2, bool segmentsOnly)
        {
            MilPoint hit = LineIntersection(new MilPoint(a1), new MilPoint(a2), new MilPoint(b1), new MilPoint(b2), segmentsOnly);
            return new PointF((float)hit.X, (float)hit.Y);
        }

        /// <summary>The distance from the point to the segment, with the nearest point on it.</summary>
        public static double PointSegmentDistance(MilPoint point, MilPoint start, MilPoint end, out MilPoint nearest)
        {
            double dx = end.X - start.X;
            double dy = end.Y - start.Y;
            double lengthSquared = dx * dx + dy * dy;
            double t = lengthSquared == 0.0 ? 0.0 : ((point.X - start.X) * dx + (point.Y - start.Y) * dy) / lengthSquared;
            t = Math.Max(0.0, Math.Min(1.0, t));
            nearest = new MilPoint(start.X + t * dx, start.Y + t * dy);
            return Distance(point, nearest);
        }

        /// <summary>The distance between two segments, with the nearest point on each.</summary>
        public static double SegmentDistance(MilPoint a1, MilPoint a2, MilPoint b1, MilPoint b2, ref MilPoint onFirst, ref MilPoint onSecond)
        {
            MilPoint crossing = LineIntersection(a1, a2, b1, b2, true);
            if (crossing != Utilities.AppHelper.NoMilPoint)
            {
                onFirst = onSecond = crossing;
                return 0.0;
            }
            MilPoint nearest;
            double best = PointSegmentDistance(a1, b1, b2, out nearest);
            onFirst = a1;
            onSecond = nearest;
            double distance = PointSegmentDistance(a2, b1, b2, out nearest);
            if (distance < best)
            {
                best = distance;
                onFirst = a2;
                onSecond = nearest;
            }
            distance = PointSegmentDistance(b1, a1, a2, out nearest);
            if (distance < best)
            {
                best = distance;
                onFirst = nearest;
                onSecond = b1;
            }
            distance = PointSegmentDistance(b2, a1, a2, out nearest);
            if (distance < best)
            {
                best = distance;
                onFirst = nearest;
                onSecond = b2;
            }
            return best;
        }

        /// <summary>Adds the point unless an equal one is in the list; true when added.</summary>
        public static bool AddUniquePoint(ref ArrayList points, MilPoint point)
        {
            foreach (MilPoint existing in points)
            {
                if (AreEqual(existing, point))
                {
                    return false;
                }
            }
            points.Add(point);
            return true;
        }
    }
}
