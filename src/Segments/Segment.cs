/*
 * Defines the abstract base for polygon edges, holding endpoints, extents, bucket indices, fill X
 * values and relation state that subclasses and the comparers read. Subclasses supply the geometry
 * through the abstract members, and SetBounds fills the exact X range and the Y range from two
 * points. Deserialize builds a LineEdge or ArcEdge from text, and IsEquivalentTo compares two
 * edges by type and points. The nested debug view renders a segment into a 300 by 300 bitmap for
 * the debugger.
 */
#pragma warning disable 1591
using System;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;

namespace Segments
{
    [DebuggerTypeProxy(typeof(Segment.SegmentDebugView))]
    public abstract class Segment
    {
        /// <summary>
        /// The high bucket comes from StartBucket and the low bucket from EndBucket.
        /// </summary>
        public int GetBucketHigh()
        {
            return this.StartBucket;
        }

        public int GetBucketLow()
        {
            return this.EndBucket;
        }

        public double GetMaxY()
        {
            return this.MaxY;
        }

        public double GetMinY()
        {
            return this.MinY;
        }

        /// <summary>
        /// Both deltas are signed and measured from Start to End, so a segment from (0,4) to (3,1)
        /// gives DeltaX 3 and DeltaY -3.
        /// </summary>
        public double DeltaY()
        {
            return this.End.Y - this.Start.Y;
        }

        public double DeltaX()
        {
            return this.End.X - this.Start.X;
        }

        public abstract void PreProcess();

        public abstract void Init(int tick);

        public abstract void Update();

        public abstract void Transform(Geometry.Transforms.AffineTransform xform, ref Geometry.Shapes.ShapePath o);

        public abstract Segment TransformNoRotate(Geometry.Transforms.AffineTransform xform);

        public abstract void Draw(Canvas.PixelCanvas gdi, Color d);

        public abstract double GetXValue(double y);

        public abstract Polygon.EdgeType Type { get; }

        public abstract void RestoreValues();

        /// <summary>
        /// The default extents read fields below: XminFill and Xmin come from XFillValue, Xmax from
        /// XMaxInt, and XminF and XmaxF from the exact range stored by SetBounds. Subclasses may
        /// override any of them.
        /// </summary>
        public virtual double XminFill => this.XFillValue;

        public virtual int Xmin => Convert.ToInt32(this.XFillValue);

        public virtual int Xmax => this.XMaxInt;

        public virtual double XminF => this.MinXExact;

        public virtual double XmaxF => this.MaxXExact;

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Base splitting does nothing: both outputs are null, and false tells the caller no split
        /// happened. Subclasses that support splitting must override it.
        /// </summary>
        public virtual bool Split(Geometry2.MilPoint a, out Segment g, out Segment o)
        {
            g = null;
            o = null;
            return false;
        }

        public virtual bool SplitExact(Geometry2.MilPoint a, out Segment g, out Segment o)
        {
            g = null;
            o = null;
            return false;
        }

        public virtual bool Split(Geometry2.MilPoint a, Geometry2.MilPoint g, out Segment o, out Segment r, out Segment s)
        {
            o = null;
            r = null;
            s = null;
            return false;
        }

        public virtual Geometry2.MilPoint GetMidPoint()
        {
            return Geometry2.MilPoint.Origin;
        }

        public bool IsOnBoundaryFlag()
        {
            return this.IsOnBoundary;
        }

        /// <summary>
        /// Sorts each axis on its own: points (5,1) and (2,4) give MinXExact 2, MaxXExact 5, MinY
        /// 1, MaxY 4. Equal coordinates take the else branch, so min and max match. XFillValue,
        /// XMaxInt and the buckets are left as they were.
        /// </summary>
        protected void SetBounds(Geometry2.MilPoint a, Geometry2.MilPoint g)
        {
            if (a.X > g.X)
            {
                this.MinXExact = g.X;
                this.MaxXExact = a.X;
            }
            else
            {
                this.MinXExact = a.X;
                this.MaxXExact = g.X;
            }

            if (a.Y > g.Y)
            {
                this.MinY = g.Y;
                this.MaxY = a.Y;
                return;
            }
            this.MinY = a.Y;
            this.MaxY = g.Y;
        }

        /// <summary>
        /// Requires the same runtime type, and a null argument throws on a.GetType(). Points are
        /// compared in order, so an edge and its reverse are not equivalent.
        /// </summary>
        public bool IsEquivalentTo(Segment a)
        {
            if (base.GetType() != a.GetType())
            {
                return false;
            }
            // For arcs the control point must also match, with GeometryMath.AreEqual deciding each
            // pair.
            if (this is Curves2.ArcEdge && Equality.GeometryMath.AreEqual(((Curves2.ArcEdge)this).Control, ((Curves2.ArcEdge)a).Control) && Equality.GeometryMath.AreEqual(Start, a.Start) && Equality.GeometryMath.AreEqual(End, a.End))
            {
                return true;
            }
            if (this is Curves.LineEdge && Equality.GeometryMath.AreEqual(Start, a.Start) && Equality.GeometryMath.AreEqual(End, a.End))
            {
                return true;
            }
            // Types that are neither ArcEdge nor LineEdge reach this and return false, even for
            // the same instance.
            return false;
        }

        public virtual Geometry.RectangleD GetBounds()
        {
            return Geometry.RectangleD.Empty;
        }

        public void ResetBounds()
        {
            this.CachedBounds = Geometry.RectangleD.Empty;
        }

        /// <summary>
        /// Parses a trimmed string whose prefix, read from the string table, selects a line (two
        /// points) or an arc (start, end, control). Each point is read by skipping past the start
        /// marker, taking X up to the separator and Y up to the end marker, both parsed with
        /// AppHelper.NumberFormat. An unknown prefix gives null.
        /// </summary>
        public static Segment Deserialize(string a)
        {
            try
            {
                a = a.Trim();
                string startMarker = Resources2.StringTable.Get(13892);
                string separator = Resources2.StringTable.Get(13898);
                string endMarker = Resources2.StringTable.Get(13852);
                if (a.StartsWith(Resources2.StringTable.Get(13886)))
                {
                    Geometry2.MilPoint start = Geometry2.MilPoint.Origin;
                    Geometry2.MilPoint end = Geometry2.MilPoint.Origin;

                    // Adding 1 skips a single character after the start marker, and below after
                    // the separator, so each parse assumes those markers are one character long.
                    a = a.Substring(a.IndexOf(startMarker) + 1);
                    string text = a.Substring(0, a.IndexOf(separator));
                    start.X = double.Parse(text, Utilities.AppHelper.NumberFormat);
                    a = a.Substring(a.IndexOf(separator) + 1).Trim();
                    text = a.Substring(0, a.IndexOf(endMarker));
                    start.Y = double.Parse(text, Utilities.AppHelper.NumberFormat);

                    // The Y text is not consumed. This IndexOf finds the following start marker
                    // and moves past it.
                    a = a.Substring(a.IndexOf(startMarker) + 1);
                    text = a.Substring(0, a.IndexOf(separator));
                    end.X = double.Parse(text, Utilities.AppHelper.NumberFormat);
                    a = a.Substring(a.IndexOf(separator) + 1).Trim();
                    text = a.Substring(0, a.IndexOf(endMarker));
                    end.Y = double.Parse(text, Utilities.AppHelper.NumberFormat);

                    return new Curves.LineEdge(start, end);
                }
                if (a.StartsWith(Resources2.StringTable.Get(13904)))
                {
                    Geometry2.MilPoint arcStart = Geometry2.MilPoint.Origin;
                    Geometry2.MilPoint arcEnd = Geometry2.MilPoint.Origin;
                    Geometry2.MilPoint control = Geometry2.MilPoint.Origin;

                    a = a.Substring(a.IndexOf(startMarker) + 1);
                    string token = a.Substring(0, a.IndexOf(separator));
                    arcStart.X = double.Parse(token, Utilities.AppHelper.NumberFormat);
                    a = a.Substring(a.IndexOf(separator) + 1).Trim();
                    token = a.Substring(0, a.IndexOf(endMarker));
                    arcStart.Y = double.Parse(token, Utilities.AppHelper.NumberFormat);

                    a = a.Substring(a.IndexOf(startMarker) + 1);
                    token = a.Substring(0, a.IndexOf(separator));
                    arcEnd.X = double.Parse(token, Utilities.AppHelper.NumberFormat);
                    a = a.Substring(a.IndexOf(separator) + 1).Trim();
                    token = a.Substring(0, a.IndexOf(endMarker));
                    arcEnd.Y = double.Parse(token, Utilities.AppHelper.NumberFormat);

                    a = a.Substring(a.IndexOf(startMarker) + 1);
                    token = a.Substring(0, a.IndexOf(separator));
                    control.X = double.Parse(token, Utilities.AppHelper.NumberFormat);
                    a = a.Substring(a.IndexOf(separator) + 1).Trim();
                    token = a.Substring(0, a.IndexOf(endMarker));
                    control.Y = double.Parse(token, Utilities.AppHelper.NumberFormat);

                    return new Curves2.ArcEdge(arcStart, arcEnd, control);
                }
                return null;
            }
            catch (Exception)
            {
            }
            // A missing marker makes Substring throw and a bad number makes double.Parse throw.
            // Both land in the empty catch, so malformed text yields null rather than an
            // exception.
            return null;
        }

        /// <summary>
        /// Each new segment gets its own relation state and Empty cached bounds, so Relation is not
        /// shared between segments built here.
        /// </summary>
        protected Segment()
        {
            this.Relation = new EdgeRelations.EdgeRelationState();
            this.CachedBounds = Geometry.RectangleD.Empty;
        }

        public bool IsFlipped;

        public int Id;

        public object Attributes;

        public EdgeRelations.EdgeRelationState Relation;

        protected Geometry.RectangleD CachedBounds;

        public Geometry2.MilPoint Start;

        public Geometry2.MilPoint End;

        /// <summary>
        /// Exact X range filled by SetBounds and returned by XminF and XmaxF.
        /// </summary>
        protected double MinXExact;

        protected double MaxXExact;

        /// <summary>
        /// Fill X value read by XFillComparer and, rounded, by the base Xmin that XMinComparer
        /// sorts on.
        /// </summary>
        public double XFillValue;

        protected int StartBucket;

        protected int EndBucket;

        public int BucketIndex;

        protected int XMaxInt;

        /// <summary>
        /// Y range filled by SetBounds. MinY is public because DescendingYComparer reads it
        /// directly, while SegmentYRangeComparer calls GetMinY.
        /// </summary>
        public double MinY;

        protected double MaxY;

        protected bool IsOnBoundary;

        /// <summary>
        /// Debugger proxy named by the attribute on Segment, wrapping the segment passed to its
        /// constructor.
        /// </summary>
        public class SegmentDebugView
        {
            public SegmentDebugView(Segment a)
            {
                this.segment = a;
            }

            public Geometry2.MilPoint GetStart()
            {
                return this.segment.Start;
            }

            public Geometry2.MilPoint GetEnd()
            {
                return this.segment.End;
            }

            /// <summary>
            /// Non-arc segments report the origin as their control point.
            /// </summary>
            public Geometry2.MilPoint GetControl()
            {
                if (this.segment is Curves2.ArcEdge)
                {
                    return ((Curves2.ArcEdge)this.segment).Control;
                }
                return Geometry2.MilPoint.Origin;
            }

            public Geometry.RectangleD GetSegmentBounds()
            {
                return this.segment.GetBounds();
            }

            public EdgeRelations.EdgeRelationState GetEdgeState()
            {
                return this.segment.Relation;
            }

            /// <summary>
            /// Gets the canvas bitmap, clears the pixels and fits the segment's bounds to the 300
            /// by 300 area. It then draws in red the segment returned by TransformNoRotate under
            /// the offset and scale transform.
            /// </summary>
            public Bitmap RenderPreview()
            {
                Canvas.PixelCanvas canvas = new Canvas.PixelCanvas(300, 300);
                Bitmap bitmap = canvas.GetBitmap();
                canvas.ClearPixels();
                this.FitToRectangle(this.segment.GetBounds(), new Rectangle(0, 0, 300, 300));
                Geometry.Transforms.AffineTransform transform = new Geometry.Transforms.AffineTransform();
                transform.Offset(-this.offset.X, -this.offset.Y, false);
                transform.Scale(this.scale, this.scale, false);
                this.segment.TransformNoRotate(transform).Draw(canvas, Color.Red);
                return bitmap;
            }

            /// <summary>
            /// Scale comes from the target width alone, divided by the larger side of the bounds:
            /// bounds 600 wide and 150 tall give 300 / 600 = 0.5. The offset is the bounds corner,
            /// which RenderPreview negates.
            /// </summary>
            private void FitToRectangle(Geometry.RectangleD a, Rectangle g)
            {
                double width = (double)g.Width;
                this.scale = width / Math.Max(a.Width, a.Height);
                this.offset.X = a.X;
                this.offset.Y = a.Y;
            }

            private Segment segment;

            private double scale;

            private Geometry2.MilPoint offset;
        }
    }
}
