using System;
using System.Collections;
using System.Drawing;
using Curves;
using Equality;
using Geometry;
using Geometry.Shapes;
using Geometry.Transforms;
using Geometry2;

namespace Curves2
{
    /// <summary>
    /// A circular arc edge of an outline, from Start to End around Center in the given direction.
    /// CreateArc cuts arcs at their highest and lowest points, so that the scanline fill and the
    /// ray tests meet each piece at most once per row.
    /// </summary>
    public class ArcEdge : Segments.Segment
    {
        public MilPoint Center;

        public double Radius;

        public bool IsClockwise;

        /// <summary>The point halfway along the arc.</summary>
        public MilPoint Control;

        private int row;

        /// <summary>The arc from start through control to end.</summary>
        public ArcEdge(MilPoint start, MilPoint end, MilPoint control)
        {
            MilPoint center = GeometryMath.CircleCenter(start, control, end);
            // Three points on a circle are passed clockwise when the turn start, control, end is.
            Initialize(start, end, center, GeometryMath.Distance(start, center), GeometryMath.IsClockwise(control, end, start));
        }

        public ArcEdge(MilPoint start, MilPoint end, MilPoint center, double radius, bool clockwise)
        {
            Initialize(start, end, center, radius, clockwise);
        }

        private void Initialize(MilPoint start, MilPoint end, MilPoint center, double radius, bool clockwise)
        {
            Start = start;
            End = end;
            Center = center;
            Radius = radius;
            IsClockwise = clockwise;
            Control = PointAtSweep(Sweep() / 2.0);
            SetBoundsFromArc();
        }

        /// <summary>Sets the Segment extents from the arc's bounds, its top and bottom included.</summary>
        private void SetBoundsFromArc()
        {
            RectangleD bounds = GetBounds();
            SetBounds(new MilPoint(bounds.Left, bounds.Top), new MilPoint(bounds.Right, bounds.Bottom));
        }

        public override Polygon.EdgeType Type => Polygon.EdgeType.Arc;

        /// <summary>The angle from Start to End in the arc's direction; a closed arc is 360.</summary>
        public double Sweep()
        {
            return GeometryMath.SweepAngle(Start, End, Center, IsClockwise);
        }

        private MilPoint PointAtSweep(double sweep)
        {
            return PointAtAngle(GeometryMath.AngleOfLine(Start, Center) + (IsClockwise ? -sweep : sweep));
        }

        /// <summary>The point of the arc's circle at the angle.</summary>
        private MilPoint PointAtAngle(double angle)
        {
            MilPoint offset = GeometryMath.PolarPoint(Radius, angle);
            return new MilPoint(Center.X + offset.X, Center.Y + offset.Y);
        }

        /// <summary>The sweep from Start to the point's angle, in the arc's direction.</summary>
        private double SweepTo(MilPoint point)
        {
            if (GeometryMath.AreEqual(point, Start))
            {
                return 0.0;
            }
            return GeometryMath.SweepAngle(Start, point, Center, IsClockwise);
        }

        /// <summary>True when the point lies on the arc within Tolerance, ends included.</summary>
        public bool Contains(MilPoint point)
        {
            if (Math.Abs(GeometryMath.Distance(point, Center) - Radius) > GeometryMath.Tolerance)
            {
                return false;
            }
            return GeometryMath.AreClose(point, Start, GeometryMath.Tolerance) || GeometryMath.AreClose(point, End, GeometryMath.Tolerance) || SweepTo(point) <= Sweep();
        }

        public override RectangleD GetBounds()
        {
            RectangleD bounds = GeometryMath.RectangleFromPoints(Start.X, Start.Y, End.X, End.Y);
            for (int angle = 0; angle < 360; angle += 90)
            {
                MilPoint point = PointAtAngle(angle);
                if (SweepTo(point) < Sweep())
                {
                    bounds = RectangleD.Union(bounds, GeometryMath.RectangleFromPoints(point.X, point.Y, point.X, point.Y));
                }
            }
            return bounds;
        }

        public override MilPoint GetMidPoint()
        {
            return Control;
        }

        public override void PreProcess()
        {
            SetBoundsFromArc();
            StartBucket = (int)Math.Ceiling(MinY);
            EndBucket = (int)Math.Ceiling(MaxY);
            XMaxInt = (int)Math.Ceiling(MaxXExact);
            Init(StartBucket);
        }

        public override void Init(int tick)
        {
            row = tick;
            XFillValue = GetXValue(row);
        }

        public override void Update()
        {
            row++;
            XFillValue = GetXValue(row);
        }

        public override void RestoreValues()
        {
            PreProcess();
        }

        /// <summary>The X where the arc meets the row; of two such points, the one on the arc.</summary>
        public override double GetXValue(double y)
        {
            double dy = Math.Max(-Radius, Math.Min(Radius, y - Center.Y));
            double dx = Math.Sqrt(Radius * Radius - dy * dy);
            MilPoint right = new MilPoint(Center.X + dx, Center.Y + dy);
            MilPoint left = new MilPoint(Center.X - dx, Center.Y + dy);
            if (Contains(left) && !Contains(right))
            {
                return left.X;
            }
            if (Contains(right) && !Contains(left))
            {
                return right.X;
            }
            return Control.X < Center.X ? left.X : right.X;
        }

        /// <summary>Adds the transformed arc to the outline, cut again at its highest and lowest points.</summary>
        public override void Transform(AffineTransform xform, ref ShapePath o)
        {
            ArcEdge moved = (ArcEdge)TransformNoRotate(xform);
            o.AddArc(moved.Start, moved.End, moved.Center, moved.Radius, moved.IsClockwise);
        }

        /// <summary>The transformed arc; a mirroring transform turns its direction round.</summary>
        public override Segments.Segment TransformNoRotate(AffineTransform xform)
        {
            MilPoint start = Start;
            MilPoint end = End;
            MilPoint center = Center;
            xform.TransformPoint(ref start);
            xform.TransformPoint(ref end);
            xform.TransformPoint(ref center);
            double determinant = xform.Elements[0, 0] * xform.Elements[1, 1] - xform.Elements[0, 1] * xform.Elements[1, 0];
            return new ArcEdge(start, end, center, Radius * Math.Sqrt(Math.Abs(determinant)), determinant < 0.0 ? !IsClockwise : IsClockwise);
        }

        public override void Draw(Canvas.PixelCanvas gdi, Color d)
        {
            foreach (LineEdge line in ToSegments(0.25, 0.0))
            {
                line.Draw(gdi, d);
            }
        }

        /// <summary>
        /// The arc as line edges whose chords stay within the tolerance of it; points closer than
        /// minLength to the one before are left out.
        /// </summary>
        public ArrayList ToSegments(double tolerance, double minLength)
        {
            ArrayList lines = new ArrayList();
            double sweep = Sweep();
            double step = tolerance < Radius ? 2.0 * Math.Acos(1.0 - tolerance / Radius) * 180.0 / Math.PI : 90.0;
            int count = Math.Max(1, (int)Math.Ceiling(sweep / Math.Max(step, 0.1)));
            MilPoint previous = Start;
            for (int i = 1; i <= count; i++)
            {
                MilPoint next = i == count ? End : PointAtSweep(sweep * i / count);
                if (GeometryMath.Distance(previous, next) >= minLength && !GeometryMath.AreEqual(previous, next))
                {
                    lines.Add(new LineEdge(previous, next));
                    previous = next;
                }
            }
            return lines;
        }

        public override bool Split(MilPoint a, out Segments.Segment g, out Segments.Segment o)
        {
            g = null;
            o = null;
            if (!Contains(a) || GeometryMath.AreEqual(a, Start) || GeometryMath.AreEqual(a, End))
            {
                return false;
            }
            g = new ArcEdge(Start, a, Center, Radius, IsClockwise);
            o = new ArcEdge(a, End, Center, Radius, IsClockwise);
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
            if (SweepTo(g) < SweepTo(a))
            {
                MilPoint swap = a;
                a = g;
                g = swap;
            }
            return LineEdge.SplitInOrder(this, a, g, out o, out r, out s);
        }

        /// <summary>
        /// The crossings with a line edge, in a and b; an unset point is NoMilPoint.
        /// IsIntersecting when there is one, IsNotRelated otherwise.
        /// </summary>
        public Polygon.ERelation IntersectLine(LineEdge line, ref MilPoint a, ref MilPoint b)
        {
            a = b = Utilities.AppHelper.NoMilPoint;
            double dx = line.DeltaX();
            double dy = line.DeltaY();
            double fx = line.Start.X - Center.X;
            double fy = line.Start.Y - Center.Y;
            double qa = dx * dx + dy * dy;
            double qb = 2.0 * (fx * dx + fy * dy);
            double qc = fx * fx + fy * fy - Radius * Radius;
            double discriminant = qb * qb - 4.0 * qa * qc;
            if (qa == 0.0 || discriminant < 0.0)
            {
                return Polygon.ERelation.IsNotRelated;
            }
            double root = Math.Sqrt(discriminant);
            ArrayList hits = new ArrayList();
            foreach (double t in new double[] { (-qb - root) / (2.0 * qa), (-qb + root) / (2.0 * qa) })
            {
                MilPoint point = new MilPoint(line.Start.X + t * dx, line.Start.Y + t * dy);
                if (t >= -GeometryMath.Epsilon && t <= 1.0 + GeometryMath.Epsilon && Contains(point))
                {
                    GeometryMath.AddUniquePoint(ref hits, point);
                }
            }
            return StoreHits(hits, ref a, ref b);
        }

        /// <summary>The crossings with another arc, in a and b; arcs on one circle have none.</summary>
        public Polygon.ERelation IntersectArc(ArcEdge other, ref MilPoint a, ref MilPoint b)
        {
            a = b = Utilities.AppHelper.NoMilPoint;
            double d = GeometryMath.Distance(Center, other.Center);
            if (d < GeometryMath.Epsilon || d > Radius + other.Radius + GeometryMath.Epsilon || d < Math.Abs(Radius - other.Radius) - GeometryMath.Epsilon)
            {
                return Polygon.ERelation.IsNotRelated;
            }
            double along = (Radius * Radius - other.Radius * other.Radius + d * d) / (2.0 * d);
            double h = Math.Sqrt(Math.Max(0.0, Radius * Radius - along * along));
            double ux = (other.Center.X - Center.X) / d;
            double uy = (other.Center.Y - Center.Y) / d;
            MilPoint foot = new MilPoint(Center.X + along * ux, Center.Y + along * uy);
            ArrayList hits = new ArrayList();
            foreach (MilPoint point in new MilPoint[] { new MilPoint(foot.X - h * uy, foot.Y + h * ux), new MilPoint(foot.X + h * uy, foot.Y - h * ux) })
            {
                if (Contains(point) && other.Contains(point))
                {
                    GeometryMath.AddUniquePoint(ref hits, point);
                }
            }
            return StoreHits(hits, ref a, ref b);
        }

        private static Polygon.ERelation StoreHits(ArrayList hits, ref MilPoint a, ref MilPoint b)
        {
            if (hits.Count > 0)
            {
                a = (MilPoint)hits[0];
            }
            if (hits.Count > 1)
            {
                b = (MilPoint)hits[1];
            }
            return hits.Count > 0 ? Polygon.ERelation.IsIntersecting : Polygon.ERelation.IsNotRelated;
        }

        /// <summary>For arcs on one circle that share more than a point: the two ends of the shared part.</summary>
        public bool GetOverlap(ArcEdge other, ref MilPoint a, ref MilPoint b)
        {
            if (!GeometryMath.AreClose(Center, other.Center, GeometryMath.Epsilon) || Math.Abs(Radius - other.Radius) > GeometryMath.Epsilon)
            {
                return false;
            }
            ArrayList ends = new ArrayList();
            foreach (MilPoint point in new MilPoint[] { other.Start, other.End })
            {
                if (Contains(point))
                {
                    GeometryMath.AddUniquePoint(ref ends, point);
                }
            }
            foreach (MilPoint point in new MilPoint[] { Start, End })
            {
                if (other.Contains(point))
                {
                    GeometryMath.AddUniquePoint(ref ends, point);
                }
            }
            if (ends.Count < 2)
            {
                return false;
            }
            a = (MilPoint)ends[0];
            b = (MilPoint)ends[1];
            return true;
        }

        /// <summary>
        /// The arc from start to end around center, cut at its highest and lowest points. The
        /// pieces run from start to end; for an anticlockwise arc they are listed end first, and
        /// EdgeSet.AddArc turns the list round.
        /// </summary>
        public static void CreateArc(MilPoint s, MilPoint e, MilPoint c, double r, bool cw, ArrayList outPieces)
        {
            ArcEdge whole = new ArcEdge(s, e, c, r, cw);
            SortedList cuts = new SortedList();
            foreach (int angle in new int[] { 90, 270 })
            {
                MilPoint point = whole.PointAtAngle(angle);
                double sweep = whole.SweepTo(point);
                if (!cuts.ContainsKey(sweep))
                {
                    cuts.Add(sweep, point);
                }
            }
            ArrayList pieces = new ArrayList();
            Segments.Segment rest = whole;
            foreach (MilPoint point in cuts.Values)
            {
                Segments.Segment first;
                Segments.Segment second;
                if (rest.Split(point, out first, out second))
                {
                    pieces.Add(first);
                    rest = second;
                }
            }
            pieces.Add(rest);
            if (!cw)
            {
                pieces.Reverse();
            }
            outPieces.AddRange(pieces);
        }

        /// <summary>The circular arc from start to end around center.</summary>
        public static void CreateQuadraticCurve(MilPoint s, MilPoint e, MilPoint center, bool cw, ArrayList outPieces)
        {
            CreateArc(s, e, center, GeometryMath.Distance(s, center), cw, outPieces);
        }

        public static void CreateCubicCurve(MilPoint s, MilPoint e, MilPoint center, bool cw, ArrayList outPieces)
        {
            CreateQuadraticCurve(s, e, center, cw, outPieces);
        }
    }
}
