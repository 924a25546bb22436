using System;
using System.Drawing;
using Equality;
using Geometry;
using Geometry.Shapes;
using Geometry.Transforms;
using Geometry2;

namespace Curves
{
    /// <summary>
    /// A straight edge of an outline. The scanline fill steps it one row at a time: Init puts
    /// XFillValue on a row and Update moves it to the next one.
    /// </summary>
    public class LineEdge : Segments.Segment
    {
        private double stepPerRow;

        public LineEdge(MilPoint start, MilPoint end)
        {
            Start = start;
            End = end;
            SetBounds(start, end);
        }

        public override Polygon.EdgeType Type => Polygon.EdgeType.Line;

        /// <summary>
        /// Covers the rows from the first at or above MinY to the last below MaxY; a horizontal
        /// edge covers none.
        /// </summary>
        public override void PreProcess()
        {
            SetBounds(Start, End);
            StartBucket = (int)Math.Ceiling(MinY);
            EndBucket = (int)Math.Ceiling(MaxY);
            XMaxInt = (int)Math.Ceiling(MaxXExact);
            stepPerRow = DeltaY() == 0.0 ? 0.0 : DeltaX() / DeltaY();
            XFillValue = GetXValue(StartBucket);
        }

        public override void Init(int tick)
        {
            XFillValue = GetXValue(tick);
        }

        public override void Update()
        {
            XFillValue += stepPerRow;
        }

        public override void RestoreValues()
        {
            PreProcess();
        }

        public override double GetXValue(double y)
        {
            if (DeltaY() == 0.0)
            {
                return Math.Min(Start.X, End.X);
            }
            return Start.X + (y - Start.Y) * DeltaX() / DeltaY();
        }

        public override void Transform(AffineTransform xform, ref ShapePath o)
        {
            o.Edges.Add(TransformNoRotate(xform));
        }

        public override Segments.Segment TransformNoRotate(AffineTransform xform)
        {
            MilPoint start = Start;
            MilPoint end = End;
            xform.TransformPoint(ref start);
            xform.TransformPoint(ref end);
            return new LineEdge(start, end);
        }

        public override void Draw(Canvas.PixelCanvas gdi, Color d)
        {
            RasterGraphics.Rasterizer.DrawLine(gdi, Start.X, Start.Y, End.X, End.Y, d);
        }

        /// <summary>Draws one horizontal span of the scanline fill.</summary>
        public static void DrawLine(Canvas.PixelCanvas c, Point a, Point b, Color col)
        {
            RasterGraphics.Rasterizer.DrawIntegerLine(c, a.X, a.Y, b.X, b.Y, col);
        }

        public override RectangleD GetBounds()
        {
            return GeometryMath.RectangleFromPoints(Start.X, Start.Y, End.X, End.Y);
        }

        public override MilPoint GetMidPoint()
        {
            return GeometryMath.MidPoint(Start, End);
        }

        /// <summary>True when the point lies on the edge within Tolerance, ends included.</summary>
        public bool Contains(MilPoint point)
        {
            MilPoint nearest;
            return GeometryMath.PointSegmentDistance(point, Start, End, out nearest) <= GeometryMath.Tolerance;
        }

        /// <summary>Cuts the edge in two at a point on it; false at an end or off the edge.</summary>
        public override bool Split(MilPoint a, out Segments.Segment g, out Segments.Segment o)
        {
            g = null;
            o = null;
            if (!Contains(a) || GeometryMath.AreEqual(a, Start) || GeometryMath.AreEqual(a, End))
            {
                return false;
            }
            g = new LineEdge(Start, a);
            o = new LineEdge(a, End);
            return true;
        }

        public override bool SplitExact(MilPoint a, out Segments.Segment g, out Segments.Segment o)
        {
            return Split(a, out g, out o);
        }

        /// <summary>Cuts at two points, nearer to the start first; a point at an end gives two pieces.</summary>
        public override bool Split(MilPoint a, MilPoint g, out Segments.Segment o, out Segments.Segment r, out Segments.Segment s)
        {
            o = r = s = null;
            if (GeometryMath.Distance(Start, g) < GeometryMath.Distance(Start, a))
            {
                MilPoint swap = a;
                a = g;
                g = swap;
            }
            return SplitInOrder(this, a, g, out o, out r, out s);
        }

        /// <summary>Cuts the edge at the first point, then the rest at the second.</summary>
        internal static bool SplitInOrder(Segments.Segment edge, MilPoint a, MilPoint g, out Segments.Segment o, out Segments.Segment r, out Segments.Segment s)
        {
            r = s = null;
            Segments.Segment rest;
            if (!edge.Split(a, out o, out rest))
            {
                return edge.Split(g, out o, out r);
            }
            if (!rest.Split(g, out r, out s))
            {
                r = rest;
            }
            return true;
        }

        /// <summary>
        /// The crossing of two edges. IsIntersecting with the point, IsColiniar for edges on one
        /// line, IsNotRelated otherwise; an unset point is NoMilPoint.
        /// </summary>
        public Polygon.ERelation IntersectWith(LineEdge other, ref MilPoint hit)
        {
            hit = Utilities.AppHelper.NoMilPoint;
            double denominator = DeltaX() * other.DeltaY() - DeltaY() * other.DeltaX();
            if (Math.Abs(denominator) < 1E-12)
            {
                if (IsOnLine(other.Start) && IsOnLine(other.End))
                {
                    return Polygon.ERelation.IsColiniar;
                }
                return Polygon.ERelation.IsNotRelated;
            }
            MilPoint crossing = GeometryMath.LineIntersection(Start, End, other.Start, other.End, true);
            if (crossing == Utilities.AppHelper.NoMilPoint)
            {
                return Polygon.ERelation.IsNotRelated;
            }
            hit = crossing;
            return Polygon.ERelation.IsIntersecting;
        }

        private bool IsOnLine(MilPoint point)
        {
            double length = GeometryMath.Distance(Start, End);
            if (length == 0.0)
            {
                return GeometryMath.AreEqual(point, Start);
            }
            return Math.Abs(DeltaX() * (point.Y - Start.Y) - DeltaY() * (point.X - Start.X)) / length <= GeometryMath.Epsilon;
        }

        /// <summary>
        /// For edges on one line that share more than a point: the two ends of the shared part.
        /// </summary>
        public bool GetOverlap(LineEdge other, ref MilPoint a, ref MilPoint b)
        {
            if (!IsOnLine(other.Start) || !IsOnLine(other.End))
            {
                return false;
            }
            double length = GeometryMath.Distance(Start, End);
            double ux = DeltaX() / length;
            double uy = DeltaY() / length;
            double t1 = (other.Start.X - Start.X) * ux + (other.Start.Y - Start.Y) * uy;
            double t2 = (other.End.X - Start.X) * ux + (other.End.Y - Start.Y) * uy;
            double from = Math.Max(0.0, Math.Min(t1, t2));
            double to = Math.Min(length, Math.Max(t1, t2));
            if (to - from <= GeometryMath.Epsilon)
            {
                return false;
            }
            a = new MilPoint(Start.X + ux * from, Start.Y + uy * from);
            b = new MilPoint(Start.X + ux * to, Start.Y + uy * to);
            return true;
        }

        /// <summary>The crossings of this edge with a line or an arc edge.</summary>
        public Polygon.ERelation FindIntersection(Segments.Segment edge, ref MilPoint a, ref MilPoint b)
        {
            b = Utilities.AppHelper.NoMilPoint;
            if (edge is LineEdge)
            {
                return IntersectWith((LineEdge)edge, ref a);
            }
            return ((Curves2.ArcEdge)edge).IntersectLine(this, ref a, ref b);
        }
    }
}
