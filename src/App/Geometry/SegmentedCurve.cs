/*
 * Builds an ordered chain of straight and arc pieces from an edge set, then turns that chain into
 * a GDI+ path or a polygon and moves, rotates, mirrors or scales it. The constructor walks the
 * edges in order. Each edge either cancels the previous line, extends the previous line or arc, or
 * becomes a new piece attached at whichever open end of the chain it touches or lies nearest to.
 * Pieces are reversed when needed so the chain runs from its first piece's start to its last
 * piece's end. AddLineSegment and AddCurveSegment store each new piece and grow Bounds, and the
 * transform methods pass each call to every piece and rebuild Bounds from theirs.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using App.Schematic.Graphics;
using Board;
using CadArcShapes;
using Curves;
using Curves2;
using Equality;
using Geometry;
using Geometry.EdgeSets;
using Geometry.Shapes;
using Geometry2;
using PolygonOps;
using Segments;

namespace App.Geometry
{
    /// <summary>
    /// A primitive whose shape is the ordered list in segments; rendering, hit testing and every
    /// transform work through that list.
    /// </summary>
    public class SegmentedCurve : Primitive
    {
        /// <summary>
        /// Holds SchematicLine and ArcShape pieces in chain order; getGraphicPath and getPolygon
        /// draw each line after the first from the previous piece's end point, so the order
        /// matters.
        /// </summary>
        public ArrayList segments;
        /// <summary>
        /// Start point of the first piece after the edge-set constructor runs; the transform
        /// methods move it together with the pieces, and Clone copies it.
        /// </summary>
        public MilPoint origin;
        /// <summary>
        /// Chooses in getPolygon how a flagged arc is emitted: a circle when false, a quadratic
        /// curve from the arc's start back to itself when true.
        /// </summary>
        public bool IsHollow;

        /// <summary>
        /// Empty chain; Clone uses this and then fills in the pieces and the other fields itself.
        /// </summary>
        public SegmentedCurve() : base()
        {
            segments = new ArrayList();
            IsHollow = false;
        }

        /// <summary>
        /// Consumes the edges in the order the edge set gives them, so the result depends on that
        /// order as well as on the geometry.
        /// </summary>
        public SegmentedCurve(EdgeSet Outlines, bool isHollow) : base()
        {
            IsHollow = isHollow;
            segments = new ArrayList();

            // Number of decimal places kept when the collinearity test compares direction ratios
            // and components.
            int accuracy = 5;
            // segment is the line most recently added or extended, and lastArc the arc most
            // recently added or extended; each is cleared when the other kind of edge arrives, so
            // only directly consecutive edges of the same kind can merge.
            SchematicLine segment = null;
            ArcShape lastArc = null;
            // chainStart and chainEnd track the chain's two open ends: chainStart is the first
            // piece's start and chainEnd is the last piece's end. Every branch below must leave
            // them current.
            MilPoint chainStart = MilPoint.Origin;
            MilPoint chainEnd = MilPoint.Origin;

            // Edges whose start equals their end are skipped by the test below, so zero-length
            // edges never become pieces.
            foreach (Segment prim in Outlines.Edges)
            {
                if (prim.Start != prim.End)
                {
                    if (prim is LineEdge)
                    {
                        // Stays true unless the edge cancels or extends the previous line, in
                        // which case no new piece is added.
                        bool new_profile = true;
                        lastArc = null;

                        // check if we have a previous profile
                        if (segment != null)
                        {
                            // The new line is the previous line traced backwards, so the two
                            // cancel. The previous line is removed, and the chain end it held is
                            // taken from the neighbouring piece that remains.
                            if (segment.StartPoint == prim.End && segment.EndPoint == prim.Start)
                            {
                                // segment was placed at one end of the chain and has not been
                                // passed since, so i is either 0 or the last index.
                                int i = segments.IndexOf(segment);
                                // If the cancelled line is first, the new chain start is the next
                                // piece's start; if it is last, the new chain end is the previous
                                // piece's end.
                                if (i == 0)
                                {
                                    if (segments.Count > 1)
                                    {
                                        Primitive neighbour = (Primitive)segments[1];

                                        if (neighbour is ArcShape)
                                        {
                                            chainStart = ((ArcShape)neighbour).StartPoint;
                                        }
                                        if (neighbour is SchematicLine)
                                        {
                                            chainStart = ((SchematicLine)neighbour).StartPoint;
                                        }
                                    }
                                    else
                                    {
                                        // The cancelled line was the only piece, so the chain
                                        // becomes empty and the next edge takes the segments.Count
                                        // == 0 path.
                                        chainStart = MilPoint.Origin;
                                        chainEnd = MilPoint.Origin;
                                    }
                                }
                                else
                                {
                                    Primitive neighbour = (Primitive)segments[i - 1];

                                    if (neighbour is ArcShape)
                                    {
                                        chainEnd = ((ArcShape)neighbour).EndPoint;
                                    }
                                    if (neighbour is SchematicLine)
                                    {
                                        chainEnd = ((SchematicLine)neighbour).EndPoint;
                                    }
                                }

                                // The neighbour is read before this removal because removing
                                // shifts the indexes.
                                segments.RemoveAt(i);

                                // With segment cleared, the next line can neither extend nor
                                // cancel against the removed piece, and new_profile false keeps
                                // the reversed edge from being added.
                                segment = null;
                                new_profile = false;
                            }
                            else
                            {
                                // Is the new outline colinear with the old? If so, we can extend
                                // rather than start a new one.
                                // Just check if we can extend the last
                                double vx1 = segment.StartPoint.X - segment.EndPoint.X;
                                // Both direction vectors are start minus end, so the two edges are
                                // compared the same way whichever way each one runs.
                                double vy1 = segment.StartPoint.Y - segment.EndPoint.Y;
                                double vx2 = prim.Start.X - prim.End.X;
                                double vy2 = prim.Start.Y - prim.End.Y;

                                // Collinear means equal rounded x/y ratios, or both edges
                                // horizontal, or both vertical. For example, (0,0)→(2,1) gives
                                // ratio -2/-1 = 2, and (2,1)→(6,3) gives -4/-2 = 2, so they match.
                                if (Math.Round(vx2 / vy2, accuracy) == Math.Round(vx1 / vy1, accuracy) ||
                                    (Math.Round(vy2, accuracy) == 0 && Math.Round(vy1, accuracy) == 0) ||
                                    (Math.Round(vx2, accuracy) == 0 && Math.Round(vx1, accuracy) == 0))
                                {
                                    // Vectors are colinear
                                    new_profile = false;
                                    // A collinear line only extends the current line when it
                                    // touches a chain end that this line holds. Otherwise it falls
                                    // through and becomes a new piece.
                                    if (chainStart == prim.End && segments[0] == segment)
                                        segment.StartPoint = prim.Start;
                                    else if (chainEnd == prim.Start && segments[segments.Count - 1] == segment)
                                        segment.EndPoint = prim.End;
                                    else if (chainEnd == prim.End && segments[segments.Count - 1] == segment)
                                        segment.EndPoint = prim.Start;
                                    else if (chainStart == prim.Start && segments[0] == segment)
                                        segment.StartPoint = prim.End;
                                    else
                                        new_profile = true;

                                    // After extending, the chain end held by this line is moved to
                                    // the line's new end point.
                                    if (!new_profile)
                                    {
                                        if (segments[0] == segment)
                                            chainStart = segment.StartPoint;
                                        if (segments[segments.Count - 1] == segment)
                                            chainEnd = segment.EndPoint;
                                    }

                                }
                            }
                        }

                        // New pieces go after the chain end (atend true) or before the chain start
                        // (atend false). Their direction is flipped when needed, so the chain
                        // keeps running from chainStart to chainEnd.
                        if (new_profile)
                        {
                            // The first piece fixes both chain ends and the direction the rest of
                            // the chain follows.
                            if (segments.Count == 0)
                            {
                                segment = AddLineSegment(prim.Start, prim.End, true);
                                chainStart = segment.StartPoint;
                                chainEnd = segment.EndPoint;
                            }
                            else
                            {
                                // The four cases attach the edge at the end it touches. Appended
                                // pieces must start at chainEnd and prepended pieces must end at
                                // chainStart, so the edge is reversed when its matching point is
                                // on the wrong side.
                                if (chainEnd == prim.Start)
                                    segment = AddLineSegment(prim.Start, prim.End, true);
                                else if (chainEnd == prim.End)
                                    segment = AddLineSegment(prim.End, prim.Start, true);
                                else if (chainStart == prim.Start)
                                    segment = AddLineSegment(prim.End, prim.Start, false);
                                else if (chainStart == prim.End)
                                    segment = AddLineSegment(prim.Start, prim.End, false);
                                else
                                {
                                    // Choose shortest link
                                    double dsa = GeometryMath.Distance(chainStart, prim.Start);
                                    // The four distances pair each chain end with each edge end
                                    // point; on a tie, the first test below that holds wins.
                                    double dsb = GeometryMath.Distance(chainStart, prim.End);
                                    double dea = GeometryMath.Distance(chainEnd, prim.Start);
                                    double deb = GeometryMath.Distance(chainEnd, prim.End);

                                    // One segment is built from the far point of the edge to the
                                    // nearest chain end, so it covers both the gap and the edge
                                    // itself. For example, with chainStart=(0,0) and the edge
                                    // running from (1,0) to (5,0), the new segment runs from
                                    // (5,0) to (0,0).
                                    if (dsa <= dsb && dsa <= dea && dsa <= deb) segment = AddLineSegment(prim.End, chainStart, false);
                                    else if (dsb <= dsa && dsb <= dea && dsb <= deb) segment = AddLineSegment(prim.Start, chainStart, false);
                                    else if (dea <= dsa && dea <= dsb && dea <= deb) segment = AddLineSegment(chainEnd, prim.End, true);
                                    else if (deb <= dsa && deb <= dsb && deb <= dea) segment = AddLineSegment(chainEnd, prim.Start, true);
                                }
                                // A piece that is now last was appended, so it moves chainEnd;
                                // otherwise it was prepended and moves chainStart.
                                if (segments[segments.Count - 1] == segment)
                                    chainEnd = segment.EndPoint;
                                else
                                    chainStart = segment.StartPoint;
                            }
                        }

                    }
                    // Arc edges follow the same cases as lines. Reversing an arc also flips its
                    // direction flag, so the stored arc keeps its center and sweep.
                    if (prim is ArcEdge)
                    {
                        bool new_profile = true;
                        // Clearing segment stops a later line from extending or cancelling a line
                        // that sits before this arc.
                        ArcEdge Arc = (ArcEdge)prim;
                        segment = null;

                        // AddCurveSegment stores the center as ControlPoint, so this matches arcs
                        // that share a center with the previous arc.
                        if (lastArc != null && Arc.Center == lastArc.ControlPoint)
                        {
                            new_profile = false;
                            // arcStart and arcEnd are oriented from the clockwise flag. A
                            // clockwise arc keeps Start→End, and any other arc is taken as
                            // End→Start, which is the order stored with IsClockwise as the mirror
                            // flag.
                            MilPoint arcStart = Arc.IsClockwise ? Arc.Start : Arc.End;
                            MilPoint arcEnd = Arc.IsClockwise ? Arc.End : Arc.Start;
                            if (chainStart == arcEnd && segments[0] == lastArc)
                                lastArc.StartPoint = arcStart;
                            else if (chainEnd == arcStart && segments[segments.Count - 1] == lastArc)
                                lastArc.EndPoint = arcEnd;
                            else if (chainStart == arcStart && segments[0] == lastArc)
                                lastArc.StartPoint = arcEnd;
                            else if (chainEnd == arcEnd && segments[segments.Count - 1] == lastArc)
                                lastArc.EndPoint = arcStart;
                            else
                                new_profile = true;

                            if (!new_profile)
                            {
                                // The arc's derived values are recomputed because one of its end
                                // points has just moved.
                                lastArc.UpdateArcParameters();
                                if (segments[0] == lastArc)
                                    chainStart = lastArc.StartPoint;
                                if (segments[segments.Count - 1] == lastArc)
                                    chainEnd = lastArc.EndPoint;
                            }
                        }

                        if (new_profile)
                        {
                            if (segments.Count == 0)
                            {
                                // The first arc is stored in its oriented order with IsClockwise
                                // as its mirror flag, and both chain ends come from it.
                                lastArc = AddCurveSegment(Arc.IsClockwise ? Arc.Start : Arc.End, Arc.IsClockwise ? Arc.End : Arc.Start, Arc.Center, Arc.IsClockwise, true);
                                chainStart = lastArc.StartPoint;
                                chainEnd = lastArc.EndPoint;
                            }
                            else
                            {
                                MilPoint arcStart = Arc.IsClockwise ? Arc.Start : Arc.End;
                                MilPoint arcEnd = Arc.IsClockwise ? Arc.End : Arc.Start;
                                // The arc is added unchanged when it runs with the chain and
                                // reversed with its flag negated when it runs against it. For
                                // example, an arc whose arcEnd equals chainEnd is appended as
                                // arcEnd→arcStart with !IsClockwise.
                                if (chainEnd == arcStart)
                                    lastArc = AddCurveSegment(arcStart, arcEnd, Arc.Center, Arc.IsClockwise, true);
                                else if (chainEnd == arcEnd)
                                    lastArc = AddCurveSegment(arcEnd, arcStart, Arc.Center, !Arc.IsClockwise, true);
                                else if (chainStart == arcStart)
                                    lastArc = AddCurveSegment(arcEnd, arcStart, Arc.Center, !Arc.IsClockwise, false);
                                else if (chainStart == arcEnd)
                                    lastArc = AddCurveSegment(arcStart, arcEnd, Arc.Center, Arc.IsClockwise, false);
                                else
                                {
                                    // Choose shortest link
                                    double dsa = GeometryMath.Distance(chainStart, arcStart);
                                    double dsb = GeometryMath.Distance(chainStart, arcEnd);
                                    double dea = GeometryMath.Distance(chainEnd, arcStart);
                                    double deb = GeometryMath.Distance(chainEnd, arcEnd);

                                    // The new arc runs from the edge's far point to the nearest
                                    // chain end around the same center, bridging the gap as the
                                    // line case does. The flag is negated whenever the stored
                                    // order is the reverse of arcStart→arcEnd.
                                    if (dsa <= dsb && dsa <= dea && dsa <= deb) lastArc = AddCurveSegment(arcEnd, chainStart, Arc.Center, !Arc.IsClockwise, false);
                                    else if (dsb <= dsa && dsb <= dea && dsb <= deb) lastArc = AddCurveSegment(arcStart, chainStart, Arc.Center, Arc.IsClockwise, false);
                                    else if (dea <= dsa && dea <= dsb && dea <= deb) lastArc = AddCurveSegment(chainEnd, arcEnd, Arc.Center, Arc.IsClockwise, true);
                                    else if (deb <= dsa && deb <= dsb && deb <= dea) lastArc = AddCurveSegment(chainEnd, arcStart, Arc.Center, !Arc.IsClockwise, true);
                                }
                                // Same rule as for lines: a last piece moves chainEnd, anything
                                // else moves chainStart.
                                if (segments[segments.Count - 1] == lastArc)
                                    chainEnd = lastArc.EndPoint;
                                else
                                    chainStart = lastArc.StartPoint;
                            }

                        }

                    }

                }
            }

            // Bounds is replaced by the edge set's envelope, not the box the Add*Segment calls
            // built up. An empty chain leaves Bounds and origin as they were.
            if (segments.Count > 0)
            {
                Bounds = Outlines.EnsureEnvelope();
                if (segments[0] is SchematicLine)
                    origin = ((SchematicLine)segments[0]).StartPoint;
                if (segments[0] is ArcShape)
                    origin = ((ArcShape)segments[0]).StartPoint;
            }

        }

        /// <summary>
        /// Reverses the list order and swaps each piece's end points so the chain runs the other
        /// way. Arcs also toggle IsMirrored, matching how the constructor negates the flag whenever
        /// it stores an arc reversed.
        /// </summary>
        public void ReverseSegments()
        {
            segments.Reverse();
            foreach (Primitive piece in segments)
            {
                if (piece is SchematicLine)
                {
                    SchematicLine line = (SchematicLine)piece;
                    MilPoint s = line.StartPoint;
                    line.StartPoint = line.EndPoint;
                    line.EndPoint = s;
                }
                if (piece is ArcShape)
                {
                    ArcShape Arc = (ArcShape)piece;
                    MilPoint start = Arc.StartPoint;
                    Arc.StartPoint = Arc.EndPoint;
                    Arc.EndPoint = start;
                    Arc.IsMirrored = !Arc.IsMirrored;
                    // The arc's derived values are recomputed from the swapped points and the
                    // toggled flag.
                    Arc.UpdateArcParameters();
                }
            }
        }

        /// <summary>
        /// Creates a line from p1 to p2 and appends it (atend true) or inserts it at index 0.
        /// Bounds grows by the rectangle spanned by the two points, and the caller gets the piece
        /// back so it can keep extending it.
        /// </summary>
        public SchematicLine AddLineSegment(MilPoint p1, MilPoint p2, bool atend)
        {
            SchematicLine seg = new SchematicLine();

            seg.Id = -1;
            seg.StartPoint = p1;
            seg.EndPoint = p2;
            Bounds = GeometryMath.CombineBounds(Bounds, GeometryMath.RectangleFromPoints(p1.X, p1.Y, p2.X, p2.Y));

            if (atend)
            {
                segments.Add(seg);
            }
            else
            {
                segments.Insert(0, seg);
            }

            return seg;

        }

        /// <summary>
        /// Creates an arc with p3 stored as ControlPoint (the constructor passes the arc center)
        /// and inverse stored as IsMirrored. It then appends or prepends it as AddLineSegment does.
        /// </summary>
        public ArcShape AddCurveSegment(MilPoint p1, MilPoint p2, MilPoint p3, bool inverse, bool atend)
        {
            ArcShape arc = new ArcShape();

            arc.Id = -1;
            arc.StartPoint = p1;
            arc.EndPoint = p2;
            arc.ControlPoint = p3;
            arc.IsMirrored = inverse;
            // Parameters are recomputed before GetBounds so the bounds added to Bounds reflect the
            // new points.
            arc.UpdateArcParameters();
            Bounds = GeometryMath.CombineBounds(Bounds, arc.GetBounds());

            if (atend)
            {
                segments.Add(arc);
            }
            else
            {
                segments.Insert(0, arc);
            }

            return arc;
        }

        /// <summary>
        /// Adds a straight line from the last piece's end back to the first piece's start when they
        /// differ. For example, (0,0)→(5,0)→(5,5) gains (5,5)→(0,0). An empty chain is left alone,
        /// and IsClosed is not changed.
        /// </summary>
        public void CloseLoop()
        {
            if (segments.Count < 1) return;

            MilPoint s = new MilPoint();
            MilPoint e = new MilPoint();

            if (segments[0] is SchematicLine)
                s = ((SchematicLine)segments[0]).StartPoint;
            else if (segments[0] is ArcShape)
                s = ((ArcShape)segments[0]).StartPoint;

            if (segments[segments.Count - 1] is SchematicLine)
                e = ((SchematicLine)segments[segments.Count - 1]).EndPoint;
            else if (segments[segments.Count - 1] is ArcShape)
                e = ((ArcShape)segments[segments.Count - 1]).EndPoint;

            if (s != e)
                AddLineSegment(e, s, true);
        }

        /// <summary>
        /// Builds a winding-filled path in chain order. Lines after the first start at the path's
        /// current last point rather than their own start point.
        /// </summary>
        public override GraphicsPath getGraphicPath()
        {
            GraphicsPath graphicsPath = new GraphicsPath(FillMode.Winding);

            bool first = true;
            foreach (Primitive b in segments)
            {
                if (b.GetType() == typeof(SchematicLine))
                {
                    MilPoint a = first ? ((SchematicLine)b).StartPoint : new MilPoint(graphicsPath.GetLastPoint());
                    graphicsPath.AddLine(a.ToPointF(), ((SchematicLine)b).EndPoint.ToPointF());
                }
                else if (b.GetType() == typeof(ArcShape))
                {
                    ArcShape Arc = (ArcShape)b;

                    // A flagged arc is drawn as the full ellipse in ArcBounds. It is reversed and
                    // added unconnected, so no line joins it to the previous point.
                    if (Arc.IsFlagged)
                    {
                        GraphicsPath ArcPath = new GraphicsPath();
                        ArcPath.AddEllipse((float)Arc.ArcBounds.X, (float)Arc.ArcBounds.Y, (float)Arc.ArcBounds.Width, (float)Arc.ArcBounds.Height);
                        ArcPath.Reverse();
                        graphicsPath.AddPath(ArcPath, false);

                    }
                    else if (Arc.GetBounds().Width > 0 || Arc.GetBounds().Height > 0)
                    {
                        // More than two arc points are added as Bézier curves, exactly two as a
                        // straight line; a null result throws.
                        PointF[] p = Arc.GetArcPoints();
                        if (p != null)
                        {
                            if (p.Length > 2)
                            {
                                graphicsPath.AddBeziers(p);
                            }
                            else if (p.Length == 2)
                            {
                                graphicsPath.AddLine(p[0], p[1]);
                            }
                        }
                        else
                        {
                            throw new Exception("Arc profile of width zero");
                        }

                    }
                }
                first = false;
            }
            return graphicsPath;
        }

        /// <summary>
        /// Builds a ShapePath edge by edge. lastPoint carries the previous end point, and it is
        /// updated only by lines and by arcs that are not flagged.
        /// </summary>
        public override ShapePath getPolygon()
        {
            MilPoint lastPoint = new MilPoint();
            ShapePath polygon = new ShapePath();

            bool first = true;

            foreach (Primitive b in segments)
            {

                if (b.GetType() == typeof(SchematicLine))
                {
                    MilPoint a = first ? ((SchematicLine)b).StartPoint : lastPoint;
                    if (!IsHollow)
                    {
                        polygon.AddEdge(new LineEdge(a, ((SchematicLine)b).EndPoint));
                    }
                    else
                    {
                        polygon.AddEdge(new LineEdge(a, ((SchematicLine)b).EndPoint));

                    }

                    lastPoint = ((SchematicLine)b).EndPoint;
                }
                else if (b.GetType() == typeof(ArcShape))
                {
                    ArcShape Arc = (ArcShape)b;

                    // Flagged arcs become a circle at ControlPoint with radius half the ArcBounds
                    // width, or, when hollow, a quadratic curve from StartPoint back to
                    // StartPoint.
                    if (Arc.IsFlagged)
                    {
                        if (!IsHollow)
                            polygon.AddCircle(Arc.ControlPoint, Arc.ArcBounds.Width / 2);
                        else
                            polygon.AddQuadraticCurve(Arc.StartPoint, Arc.StartPoint, Arc.ControlPoint, true);

                    }
                    else
                    {
                        if (!IsHollow)
                            polygon.AddQuadraticCurve(Arc.StartPoint, Arc.EndPoint, Arc.ControlPoint, Arc.IsMirrored);
                        else
                            polygon.AddQuadraticCurve(Arc.StartPoint, Arc.EndPoint, Arc.ControlPoint, Arc.IsMirrored);
                        lastPoint = Arc.EndPoint;
                    }
                }
                first = false;
            }
            // The envelope is computed once after all edges are in, then the shape is tied back to
            // this object and takes its IsClosed value.
            polygon.RecalculateEnvelope();
            polygon.OutlineStyle = this;
            polygon.IsClosed = IsClosed;
            return polygon;
        }

        /// <summary>
        /// The bounds test runs first, so the polygon is only built for points inside Bounds.
        /// </summary>
        public override bool PointInObject(MilPoint point)
        {
            return Bounds.Contains(point) && PolygonOperations.IsPointInRegion(getPolygon(), point, false);
        }

        /// <summary>
        /// Rotates the origin and every piece, rebuilding Bounds as the union of the pieces' new
        /// bounds. The first piece's bounds are taken directly so the empty rectangle never joins
        /// the union. The layer's bounds are only grown.
        /// </summary>
        public override void Rotate(double Angle)
        {
            Bounds = RectangleD.Empty;
            origin = GeometryMath.Rotate(origin, Angle);
            foreach (Primitive b in segments)
            {
                b.Rotate(Angle);
                if (Bounds == RectangleD.Empty)
                    Bounds = b.Bounds;
                else
                    Bounds = GeometryMath.CombineBounds(Bounds, b.Bounds);
            }

            if (Layer != null)
                Layer.Bounds = GeometryMath.CombineBounds(Layer.Bounds, Bounds);
        }

        /// <summary>
        /// Same rebuild pattern as Rotate; unlike Rotate, this leaves Layer.Bounds as it is.
        /// </summary>
        public override void MirrorX()
        {
            Bounds = RectangleD.Empty;
            origin = GeometryMath.MirrorPointX(origin);
            foreach (Primitive b in segments)
            {
                b.MirrorX();
                if (Bounds == RectangleD.Empty)
                    Bounds = b.Bounds;
                else
                    Bounds = GeometryMath.CombineBounds(Bounds, b.Bounds);
            }
        }

        /// <summary>
        /// Same as MirrorX, using the Y mirror for the origin and each piece.
        /// </summary>
        public override void MirrorY()
        {
            Bounds = RectangleD.Empty;
            origin = GeometryMath.MirrorPointY(origin);
            foreach (Primitive b in segments)
            {
                b.MirrorY();
                if (Bounds == RectangleD.Empty)
                    Bounds = b.Bounds;
                else
                    Bounds = GeometryMath.CombineBounds(Bounds, b.Bounds);
            }
        }

        /// <summary>
        /// Shifts the origin and every piece by the offsets, so (2,3) moved by (10,-5) becomes
        /// (12,-2); Bounds is then rebuilt and the layer's bounds grown.
        /// </summary>
        public override void SetOffset(double OffsetX, double OffsetY)
        {
            Bounds = RectangleD.Empty;
            origin = new MilPoint(origin.X + OffsetX, origin.Y + OffsetY);

            foreach (Primitive b in segments)
            {
                b.SetOffset(OffsetX, OffsetY);
                if (Bounds == RectangleD.Empty)
                    Bounds = b.Bounds;
                else
                    Bounds = GeometryMath.CombineBounds(Bounds, b.Bounds);
            }
            if (Layer != null)
            {
                Layer.Bounds = GeometryMath.CombineBounds(Layer.Bounds, Bounds);
            }
        }

        /// <summary>
        /// The two arguments act as multiplying factors, not offsets: the origin (2,3) scaled by
        /// (2,0.5) becomes (4,1.5). Bounds is rebuilt from each piece as in SetOffset.
        /// </summary>
        public override void ScaleLocations(double OffsetX, double OffsetY)
        {
            Bounds = RectangleD.Empty;
            origin = new MilPoint(origin.X * OffsetX, origin.Y * OffsetY);
            foreach (Primitive b in segments)
            {
                b.ScaleLocations(OffsetX, OffsetY);
                if (Bounds == RectangleD.Empty)
                    Bounds = b.Bounds;
                else
                    Bounds = GeometryMath.CombineBounds(Bounds, b.Bounds);
            }
            if (Layer != null)
            {
                Layer.Bounds = GeometryMath.CombineBounds(Layer.Bounds, Bounds);
            }
        }

        /// <summary>
        /// Copies each piece through its own Clone but shares the Layer reference. Bounds is
        /// copied, not recomputed, and the copy always starts unselected.
        /// </summary>
        internal override Primitive Clone()
        {
            SegmentedCurve p2 = new SegmentedCurve();

            p2.Layer = Layer;

            foreach (Primitive b in segments)
            {
                p2.segments.Add(b.Clone());
            }

            p2.DarkPolarity = DarkPolarity;
            p2.Bounds = Bounds;
            p2.IsHollow = IsHollow;
            p2.IsSelected = false;
            p2.IsClosed = IsClosed;
            p2.Id = Id;
            p2.origin = origin;
            p2.ApertureIndex = ApertureIndex;

            return p2;
        }

    }
}
