/*
 * Models a filled region made of closed contours (SegmentedCurve objects marked solid or hollow)
 * whose segments are lines and arcs. On demand the contours become two derived forms: a GDI+
 * GraphicsPath used for selection drawing and labels, and a ShapePath edge set used for scanline
 * filling and hit testing. Both forms are cached, and every transform method clears them and
 * rebuilds Bounds from the moved segments. Mirroring and scaling then call OrientContours so that
 * solid and hollow contours keep opposite directions. Static factories trace a ShapePath into
 * loops, nest those loops into outlines and holes, and build surfaces from them, while
 * SplitIntoSurfaces breaks one surface into one surface per solid contour.
 */
namespace CadGeometry {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.CompilerServices;
    using App.Geometry;
    using App.Schematic.Graphics;
    using Board;
    using CadArcShapes;
    using Canvas;
    using Curves;
    using Curves2;
    using Equality;
    using Geometry;
    using Geometry.EdgeSets;
    using Geometry.Shapes;
    using Geometry.Transforms;
    using Geometry2;
    using PolygonOps;
    using Resources2;
    using Segments;
    using Utilities;
    using Viewport;

    /// <summary>
    /// SplitIntoSurfaces treats each hollow contour in Contours as belonging to the nearest solid
    /// contour before it, so the list order carries meaning. The factories below produce that
    /// order: each outline is followed by its holes.
    /// </summary>
    public class SurfaceShape : Primitive {
        /// <summary>
        /// Every element is cast to SegmentedCurve in each foreach, so any other element type
        /// throws InvalidCastException on enumeration.
        /// </summary>
        public ArrayList Contours;

        /// <summary>
        /// Built lazily by getGraphicPath and reused until a transform method sets it back to null;
        /// null means it must be rebuilt.
        /// </summary>
        public GraphicsPath CachedPath;

        /// <summary>
        /// Shared lazy cache for Draw and PointInObject: whichever of them runs first builds it,
        /// and the transform methods reset it to null.
        /// </summary>
        public ShapePath CachedPolygon;

        /// <summary>
        /// Starts with an empty contour list and marks the graphic as a surface; Bounds and the
        /// caches stay unset until contours are added and a transform or factory fills them in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SurfaceShape() { Contours = new ArrayList(); GraphicType = CADClasses.Graphic_Type.Surface;}

        /// <summary>
        /// Builds the GDI+ path once and returns the same instance on later calls. Lines are
        /// chained so that each one after the first in a contour starts at the path's current last
        /// point. Flagged arcs become whole ellipses from ArcBounds, and other arcs are added as
        /// Bezier points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override GraphicsPath getGraphicPath() {
            if (CachedPath == null) {
                CachedPath = new GraphicsPath(FillMode.Winding);
                CachedPath.StartFigure();
                foreach (SegmentedCurve contour in Contours) {
                    bool isFirst = true;
                    List<GraphicsPath> circles = new List<GraphicsPath>();
                    foreach (Primitive segment in contour.segments) {
                        if (segment.GetType() == typeof(SchematicLine)) {
                            // Taking the start from the path's last point instead of the segment's
                            // own StartPoint keeps the figure connected even when consecutive
                            // segment endpoints differ slightly.
                            MilPoint start = !isFirst ? new MilPoint(CachedPath.GetLastPoint()) : ((SchematicLine)segment).StartPoint;
                            CachedPath.AddLine(start.ToPointF(), ((SchematicLine)segment).EndPoint.ToPointF());
                        } else if (segment.GetType() == typeof(ArcShape)) {
                            ArcShape arc = (ArcShape)segment;
                            // A flagged arc is drawn as a complete ellipse inside ArcBounds rather
                            // than as an arc span.
                            if (arc.IsFlagged) {
                                // When the path already ends exactly at the circle's start, the
                                // circle is held back and appended after this contour's figure is
                                // closed, so the ellipse does not join onto the open outline.
                                if (CachedPath.PointCount > 0 && GeometryMath.AreEqual(arc.StartPoint, new MilPoint(CachedPath.GetLastPoint()))) {
                                    GraphicsPath circle = new GraphicsPath();
                                    circle.AddEllipse((float)arc.ArcBounds.X, (float)arc.ArcBounds.Y, (float)arc.ArcBounds.Width, (float)arc.ArcBounds.Height);
                                    circles.Add(circle);
                                } else if (!contour.IsHollow) {
                                    GraphicsPath circle = new GraphicsPath();
                                    circle.AddEllipse((float)arc.ArcBounds.X, (float)arc.ArcBounds.Y, (float)arc.ArcBounds.Width, (float)arc.ArcBounds.Height);
                                    // Reversing flips the ellipse's direction; under the winding
                                    // fill rule, direction decides how the circle combines with
                                    // overlapping figures.
                                    circle.Reverse();
                                    CachedPath.AddPath(circle, false);
                                } else {
                                    CachedPath.AddEllipse((float)arc.ArcBounds.X, (float)arc.ArcBounds.Y, (float)arc.ArcBounds.Width, (float)arc.ArcBounds.Height);
                                }
                            } else {
                                // Arcs whose bounds have no width and no height are skipped
                                // entirely, and isFirst stays true for them because continue
                                // bypasses the reset below.
                                if (!(arc.GetBounds().Width > 0) && !(arc.GetBounds().Height > 0)) { continue;}
                                PointF[] points = arc.GetArcPoints();
                                if (points != null) {
                                    // More than two points are passed to AddBeziers, which GDI+
                                    // accepts only as a start point plus three points per curve.
                                    // Exactly two points collapse to a straight line, and one or
                                    // zero points add nothing.
                                    if (points.Length > 2) {
                                        CachedPath.AddBeziers(points);
                                    } else if (points.Length == 2) {
                                        CachedPath.AddLine(points[0], points[1]);
                                    }
                                } else { throw new Exception(StringTable.Get(60102));}
                            }
                        }
                        isFirst = false;
                    }
                    // The contour's figure is closed first, so the deferred circles become
                    // separate figures rather than extending the outline.
                    CachedPath.CloseFigure();
                    foreach (GraphicsPath circle in circles) {
                        CachedPath.AddPath(circle, false);
                    }
                    CachedPath.CloseAllFigures();
                }
                // Reasserts the winding rule so that every contour and circle figure is filled
                // according to its direction.
                CachedPath.FillMode = FillMode.Winding;
            }
            return CachedPath;
        }

        /// <summary>
        /// Converts the contours into a fresh ShapePath each call; only callers store the result in
        /// CachedPolygon. Line ends are chained through lastPoint, and arcs become quadratic curves
        /// whose last argument is a direction flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ShapePath getPolygon() {
            MilPoint lastPoint;
            lastPoint = default;
            ShapePath polygon = new ShapePath();
            foreach (SegmentedCurve contour in Contours) {
                bool isFirst = true;
                foreach (Primitive segment in contour.segments) {
                    if (segment.GetType() == typeof(SchematicLine)) {
                        MilPoint start = !isFirst ? lastPoint : ((SchematicLine)segment).StartPoint;
                        polygon.AddEdge(new LineEdge(start, ((SchematicLine)segment).EndPoint));
                        lastPoint = ((SchematicLine)segment).EndPoint;
                        isFirst = false;
                    } else if (segment.GetType() == typeof(ArcShape)) {
                        ArcShape arc = (ArcShape)segment;
                        // A flagged arc is passed with the same start and end point, which
                        // describes a closed curve. The direction flag is true for solid contours
                        // and false for hollow ones, and lastPoint is left unchanged here.
                        if (arc.IsFlagged) {
                            if (!contour.IsHollow) {
                                polygon.AddQuadraticCurve(arc.StartPoint, arc.StartPoint, arc.ControlPoint, true);
                            } else { polygon.AddQuadraticCurve(arc.StartPoint, arc.StartPoint, arc.ControlPoint, false);}
                        } else {
                            // Ordinary arcs take their direction flag from IsMirrored and move
                            // lastPoint to their end, so a following line starts there.
                            polygon.AddQuadraticCurve(arc.StartPoint, arc.EndPoint, arc.ControlPoint, arc.IsMirrored);
                            lastPoint = arc.EndPoint;
                        }
                    }
                    isFirst = false;
                }
            }
            // The envelope is recomputed after all edges are added, so Draw and PointInObject see
            // bounds that match the finished edge set.
            polygon.RecalculateEnvelope();
            polygon.OutlineStyle = this;
            // IsClosed is taken from DarkPolarity, not from the contour geometry.
            polygon.IsClosed = DarkPolarity;
            return polygon;
        }

        /// <summary>
        /// Returns one of two fixed type codes, chosen only by DarkPolarity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int getType() => DarkPolarity ? 4 : 14;

        /// <summary>
        /// Rotates every contour origin and segment by Angle, drops both caches, and rebuilds
        /// Bounds as the union of the rotated segment bounds. The first segment seeds the union
        /// because Bounds starts as Empty. No reorientation is done, since rotation keeps each
        /// contour's direction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Rotate(double Angle) {
            CachedPath = null;
            CachedPolygon = null;
            Bounds = RectangleD.Empty;
            foreach (SegmentedCurve contour in Contours) {
                contour.origin = GeometryMath.Rotate(contour.origin, Angle);
                foreach (Primitive segment in contour.segments) {
                    segment.Rotate(Angle);
                    if (Bounds == RectangleD.Empty) {
                        Bounds = segment.Bounds;
                    } else { Bounds = GeometryMath.CombineBounds(Bounds, segment.Bounds);}
                }
            }
            // The layer bounds are only ever enlarged here and are never shrunk to the rotated
            // shape.
            Layer.Bounds = GeometryMath.CombineBounds(Layer.Bounds, Bounds);
        }

        /// <summary>
        /// Mirrors each contour origin and segment, and rebuilds Bounds the same way Rotate does.
        /// Mirroring reverses every contour's traversal direction, so OrientContours runs last to
        /// give solid and hollow contours their opposite directions again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void MirrorX() {
            CachedPath = null;
            CachedPolygon = null;
            Bounds = RectangleD.Empty;
            foreach (SegmentedCurve contour in Contours) {
                contour.origin = GeometryMath.MirrorPointX(contour.origin);
                foreach (Primitive segment in contour.segments) {
                    segment.MirrorX();
                    if (Bounds == RectangleD.Empty) {
                        Bounds = segment.Bounds;
                    } else { Bounds = GeometryMath.CombineBounds(Bounds, segment.Bounds);}
                }
            }
            OrientContours();
        }

        /// <summary>
        /// Same steps as MirrorX for the other axis, including the closing OrientContours call,
        /// because this mirror also reverses contour direction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void MirrorY() {
            CachedPath = null;
            CachedPolygon = null;
            Bounds = RectangleD.Empty;
            foreach (SegmentedCurve contour in Contours) {
                contour.origin = GeometryMath.MirrorPointY(contour.origin);
                foreach (Primitive segment in contour.segments) {
                    segment.MirrorY();
                    if (Bounds == RectangleD.Empty) {
                        Bounds = segment.Bounds;
                    } else { Bounds = GeometryMath.CombineBounds(Bounds, segment.Bounds);}
                }
            }
            OrientContours();
        }

        /// <summary>
        /// Translates each contour origin and segment by (dx, dy) and unions the moved segment
        /// bounds. Translation keeps each contour's direction, so no reorientation follows, and the
        /// layer bounds are not touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetOffset(double dx, double dy) {
            CachedPath = null;
            CachedPolygon = null;
            Bounds = RectangleD.Empty;
            foreach (SegmentedCurve contour in Contours) {
                contour.origin = new MilPoint(contour.origin.X + dx, contour.origin.Y + dy);
                foreach (Primitive segment in contour.segments) {
                    segment.SetOffset(dx, dy);
                    if (Bounds == RectangleD.Empty) {
                        Bounds = segment.Bounds;
                    } else { Bounds = GeometryMath.CombineBounds(Bounds, segment.Bounds);}
                }
            }
        }

        /// <summary>
        /// Delegates scaling to each contour and builds Bounds from whole-contour bounds instead of
        /// segment bounds. OrientContours follows because a negative factor, for example scaleX =
        /// -1, mirrors the shape and reverses its contours.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ScaleLocations(double scaleX, double scaleY) {
            CachedPath = null;
            CachedPolygon = null;
            Bounds = RectangleD.Empty;
            foreach (SegmentedCurve contour in Contours) {
                contour.ScaleLocations(scaleX, scaleY);
                if (Bounds == RectangleD.Empty) {
                    Bounds = contour.Bounds;
                } else { Bounds = GeometryMath.CombineBounds(Bounds, contour.Bounds);}
            }
            OrientContours();
        }

        /// <summary>
        /// Draws nothing when the layer hides selected items. Below a view scale of 0.1, or when
        /// selection detail is turned off, it falls back to a plain filled Draw using the same pen
        /// for outline and border. Otherwise it fills or outlines the cached GDI+ path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DrawSelected(Graphics graphics, PixelCanvas canvas, Brush selectionBrush, SolidBrush fillBrush, Pen pen, Color color, ViewTransform view, AffineTransform transform, bool outlineOnly) {
            if (Layer.HideSelected && IsSelected) { return;}
            if (view.Scale < 0.100000001f || !AppHelper.Selection.ShowSelectionDetail()) { Draw(graphics, canvas, fillBrush, pen, pen, CADClasses.DrawModeEnum.Filled, view, transform); return;}
            GraphicsPath path = getGraphicPath();
            if (outlineOnly) {
                graphics.DrawPath(new Pen(GetColor(CADClasses.DrawModeEnum.Outline), AppHelper.ScaleStep), path);
            } else { graphics.FillPath(selectionBrush, path);}
        }

        /// <summary>
        /// Scanline-renders the cached edge set in device space. A transform without rotation uses
        /// TransformWithoutRotation; a rotated transform produces a copy whose edges are sorted
        /// again. Filled and Both fill the shape, Outline draws the edges, and Both adds the border
        /// only when the view scale is above 0.15, so at low zoom Both gives a fill with no border.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Draw(Graphics graphics, PixelCanvas canvas, SolidBrush fillBrush, Pen outlinePen, Pen borderPen, CADClasses.DrawModeEnum drawMode, ViewTransform view, AffineTransform transform) {
            if (CachedPolygon == null) {
                CachedPolygon = getPolygon();
                CachedPolygon.SortEdges();
            }
            // An empty edge set returns early, which also protects the Edges[0] access below.
            if (CachedPolygon.Edges.Count == 0) { return;}
            AffineTransform matrix = transform;
            ShapePath transformed = null;
            if (!matrix.IsRotated) {
                transformed = CachedPolygon.TransformWithoutRotation(matrix);
                // After the transform, the cached edges are sorted again if the first edge's start
                // Y is greater than the last edge's start Y.
                if (((Segment)CachedPolygon.Edges[0]).Start.Y > ((Segment)CachedPolygon.Edges[CachedPolygon.Edges.Count - 1]).Start.Y) { CachedPolygon.SortEdges();}
            } else {
                transformed = CachedPolygon.TransformSegments(matrix);
                transformed.SortEdges();
            }
            if (drawMode == CADClasses.DrawModeEnum.Filled || drawMode == CADClasses.DrawModeEnum.Both) {
                transformed.SetHatchColor(fillBrush.Color);
                transformed.FillScanlines(canvas);
            }
            if (drawMode == CADClasses.DrawModeEnum.Outline) {
                transformed.SetHatchColor(outlinePen.Color);
                transformed.DrawEdges(canvas);
            }
            if (view.Scale > 0.15 && drawMode == CADClasses.DrawModeEnum.Both) {
                transformed.SetHatchColor(borderPen.Color);
                transformed.DrawEdges(canvas);
            }
        }

        /// <summary>
        /// Unless force is set, the size label is skipped when either side of Bounds is under 5
        /// device units at the current scale. The GDI+ outline is drawn in every case that passes
        /// this test, even when the label does not fit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DrawInfo(Graphics graphics, SolidBrush textBrush, Pen outlinePen, ViewTransform view, bool force) {
            if (!force && Bounds.Width * view.Scale < 5d) { return;}
            if (!force && Bounds.Height * view.Scale < 5d) { return;}
            double width, height;
            // In millimetre mode each side is multiplied by 25.4 before rounding to a whole
            // number; for example, a width of 2000 gives 50800.
            if (AppHelper.Selection.UseMillimeters()) {
                width = System.Math.Round(Bounds.Width * 25.4f, 0);
                height = System.Math.Round(Bounds.Height * 25.4f, 0);
            } else {
                width = System.Math.Round(Bounds.Width, 0);
                height = System.Math.Round(Bounds.Height, 0);
            }
            string label = width.ToString() + StringTable.Get(59940) + height.ToString();
            MilPoint center = GetBounds().GetCenter();
            SizeF textSize;
            bool fits = false;
            // The search starts with the font size at the larger side of the bounds divided by
            // 1.66. For 100 by 50 bounds that is about 60.2.
            float fontSize = (float)System.Math.Max(GetBounds().Width, GetBounds().Height) / 1.66f;
            do {
                textSize = graphics.MeasureString(label, new Font(FontFamily.GenericSerif, fontSize, FontStyle.Bold));
                // The comparison is strict, so text exactly as wide or as tall as the bounds
                // counts as not fitting.
                if (textSize.Width < GetBounds().Width && textSize.Height < GetBounds().Height) { fits = true; break;}
                double widthRatio = textSize.Width / GetBounds().Width;
                double heightRatio = textSize.Height / GetBounds().Height;
                double ratio = System.Math.Max(widthRatio, heightRatio);
                float previousSize = fontSize;
                // Shrinks the font by the worse of the two overflow ratios. For example, text
                // measuring 150 by 70 in 100 by 50 bounds gives ratios 1.5 and 1.4, so the size is
                // divided by 1.5. If the division leaves the size unchanged, it drops by one so
                // the loop keeps moving.
                fontSize /= (float)ratio;
                if (previousSize == fontSize) { fontSize--;}
            } while (!(fontSize <= 2f));
            if (fits) {
                // The Y flip followed by a translation to the centre draws the text upright in the
                // Y-flipped view. Offsetting by half the measured size centres the text on the
                // shape.
                Matrix matrix = new Matrix();
                matrix.Scale(1, -1, MatrixOrder.Append);
                matrix.Translate((float)center.X, (float)center.Y, MatrixOrder.Append);
                // The container restores the previous Graphics state after the label, because
                // assigning Transform replaces the world transform for the string.
                GraphicsContainer container = graphics.BeginContainer();
                graphics.Transform = matrix;
                graphics.DrawString(label, new Font(FontFamily.GenericSerif, fontSize, FontStyle.Bold), textBrush, new PointF(-textSize.Width / 2f, -textSize.Height / 2f));
                graphics.EndContainer(container);
            }
            graphics.DrawPath(outlinePen, getGraphicPath());
        }

        /// <summary>
        /// Rejects points outside Bounds first, as a cheap test, and only then runs the region test
        /// on the edge set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool PointInObject(MilPoint point) {
            if (Bounds.Contains(point)) {
                if (CachedPolygon == null) {
                    CachedPolygon = getPolygon();
                    // Only this path rebuilds the edge index; if Draw built the shared cache
                    // first, this block is skipped.
                    CachedPolygon.RebuildIndex(true);
                    CachedPolygon.SortEdges();
                }
                if (PolygonOperations.IsPointInRegion(CachedPolygon, point, true)) { return true;}
                return false;
            }
            return false;
        }

        /// <summary>
        /// Centre, width and height are divided by 1000 and, in millimetre mode, also multiplied by
        /// 25.4, then rounded to two places. For example, a width of 2000 becomes 2, or 50.8 in
        /// millimetres.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToShortString() {
            double centerX = Bounds.X / 1000d + Bounds.Width / 2d / 1000d;
            double centerY = Bounds.Y / 1000d + Bounds.Height / 2d / 1000d;
            double width = Bounds.Width / 1000d;
            double height = Bounds.Height / 1000d;
            // The polarity word is chosen by DarkPolarity, and the remaining text pieces come from
            // StringTable.
            string polarity = DarkPolarity ? StringTable.Get(36298) : StringTable.Get(36288);
            if (AppHelper.Selection.UseMillimeters()) {
                centerX *= 25.4f;
                centerY *= 25.4f;
                width *= 25.4f;
                height *= 25.4f;
            }
            return Layer.Label + StringTable.Get(59462) + GetDescription() + StringTable.Get(60158) + Math.Round(centerX, 2).ToString(AppHelper.NumberFormat) + StringTable.Get(59496) + Math.Round(centerY, 2).ToString(AppHelper.NumberFormat) + StringTable.Get(60192) + Math.Round(width, 2).ToString(AppHelper.NumberFormat) + StringTable.Get(60216) + Math.Round(height, 2).ToString(AppHelper.NumberFormat) + StringTable.Get(13996) + polarity;
        }

        /// <summary>
        /// Builds a longer description from StringTable pieces. Coordinates and sizes are
        /// multiplied by 0.0254 in millimetre mode, with a unit string to match, and rounded to
        /// four places; for example, a width of 2000 becomes 50.8.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() {
            string text = StringTable.Get(42194);
            text = text + Layer.Label + StringTable.Get(13594);
            text = text + StringTable.Get(59594) + GraphicType.ToString() + StringTable.Get(13594);
            text = text + StringTable.Get(59612) + GetDescription() + StringTable.Get(13594);
            // Factor 1 leaves values in Bounds units for the default unit string.
            double factor = 1d;
            string unit = StringTable.Get(42264);
            if (AppHelper.Selection.UseMillimeters()) {
                factor = 0.0254;
                unit = StringTable.Get(42276);
            }
            text = text + StringTable.Get(59732) + Math.Round((Bounds.X + Bounds.Width / 2d) * factor, 4).ToString() + StringTable.Get(6544) + unit + StringTable.Get(13594);
            text = text + StringTable.Get(59756) + Math.Round((Bounds.Y + Bounds.Height / 2d) * factor, 4).ToString() + StringTable.Get(6544) + unit + StringTable.Get(13594);
            text = text + StringTable.Get(60240) + Math.Round(Bounds.Width * factor, 4).ToString() + StringTable.Get(6544) + unit + StringTable.Get(13594);
            text = text + StringTable.Get(60260) + Math.Round(Bounds.Height * factor, 4).ToString() + StringTable.Get(6544) + unit;
            return text;
        }

        /// <summary>
        /// Gives each non-empty contour a fixed direction. It finds the leftmost edge crossing a
        /// horizontal line through the middle of the contour's envelope, ignoring horizontal edges.
        /// Solid contours are reversed unless that edge ascends, and hollow contours are reversed
        /// if it ascends. Any exception is swallowed, leaving the rest of the contours as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OrientContours() {
            try {
                ShapePath polygon = new ShapePath();
                foreach (SegmentedCurve contour in Contours) {
                    if (contour.segments.Count != 0) {
                        bool ascending = false;
                        polygon = contour.getPolygon();
                        // Taking the envelope's mid-height means at least one non-horizontal edge
                        // of a closed contour normally crosses the line. For an envelope with Y
                        // from 0 to 10, midY is 5.
                        double midY = polygon.EnsureEnvelope().Y + polygon.EnsureEnvelope().Height / 2d;
                        Segment leftmost = null;
                        double minX = double.MaxValue;
                        foreach (Segment edge in polygon.Edges) {
                            RectangleD bounds = edge.GetBounds();
                            // An edge qualifies only if its vertical span covers midY and its
                            // height is nonzero; GetXValue then gives the point where it crosses
                            // the line.
                            if (bounds.Top <= midY && bounds.Bottom >= midY && bounds.Height != 0d) {
                                double xValue = edge.GetXValue(midY);
                                if (xValue < minX) {
                                    minX = xValue;
                                    leftmost = edge;
                                }
                            }
                        }
                        try {
                            // If no edge qualifies, leftmost stays null, ascending stays false,
                            // and a solid contour is reversed while a hollow one is left alone.
                            if (leftmost is LineEdge) {
                                if (leftmost.Start.Y < leftmost.End.Y) {
                                    ascending = true;
                                } else { ascending = false;}
                            } else if (leftmost is ArcEdge) {
                                ArcEdge arc = (ArcEdge)leftmost;
                                // For an arc, the start-to-end rise is combined with IsClockwise
                                // to decide whether the boundary moves upward at its leftmost
                                // crossing.
                                if (leftmost.Start.Y < leftmost.End.Y) {
                                    ascending = arc.IsClockwise;
                                } else { ascending = !arc.IsClockwise;}
                            }
                        } catch (Exception) {}
                        // The rule gives solid and hollow contours opposite directions. For
                        // example, a solid square whose left side runs from (0,0) up to (0,10)
                        // ascends and is kept, while a hollow square with the same left side is
                        // reversed.
                        if (!contour.IsHollow && !ascending) { contour.ReverseSegments();}
                        if (contour.IsHollow & ascending) { contour.ReverseSegments();}
                    }
                }
            } catch (Exception) {}
        }

        /// <summary>
        /// Same orientation rule as OrientContours, but it works on the contour's flattened GDI+
        /// path. Only consecutive pairs of PathPoints are examined as edges, and each crossing X
        /// comes from intersecting that pair with the horizontal line through midY.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OrientPathsByScanline() {
            try {
                GraphicsPath path = null;
                foreach (SegmentedCurve contour in Contours) {
                    if (contour.segments.Count != 0) {
                        bool ascending = false;
                        path = contour.getGraphicPath();
                        path.Flatten();
                        float midY = path.GetBounds().Y + path.GetBounds().Height / 2f;
                        PointF edgeStart = new PointF(float.MinValue, float.MinValue);
                        PointF edgeEnd = new PointF(float.MinValue, float.MinValue);
                        PointF previous = new PointF(float.MinValue, float.MinValue);
                        PointF current;
                        double minX = double.MaxValue;
                        foreach (PointF point in path.PathPoints) {
                            // float.MinValue marks that no previous point exists yet, so the first
                            // point only seeds previous.
                            if (previous.X == float.MinValue) {
                                previous = point;
                            } else {
                                current = point;
                                // Pairs that span midY with different Y values are candidates. The
                                // two points at X of -10 and 10 only set the direction of the
                                // horizontal line at midY.
                                if (Math.Min(previous.Y, current.Y) <= midY && Math.Max(previous.Y, current.Y) >= midY && previous.Y - current.Y != 0f) {
                                    double xValue = GeometryMath.LineIntersection(new PointF(-10f, midY), new PointF(10f, midY), previous, current, false).X;
                                    if (xValue < minX) {
                                        minX = xValue;
                                        edgeStart = previous;
                                        edgeEnd = current;
                                    }
                                }
                                previous = point;
                            }
                        }
                        try {
                            // If no pair crossed, both points keep their float.MinValue sentinels,
                            // ascending is false, and a solid contour is reversed.
                            if (edgeStart.Y < edgeEnd.Y) {
                                ascending = true;
                            } else { ascending = false;}
                        } catch (Exception) {}
                        if (!contour.IsHollow && !ascending) { contour.ReverseSegments();}
                        if (contour.IsHollow & ascending) { contour.ReverseSegments();}
                    }
                }
            } catch (Exception) {}
        }

        /// <summary>
        /// Starts a new surface at each solid contour and attaches the following hollow contours to
        /// it. Each new surface copies DarkPolarity, ApertureIndex and Layer, and takes the solid
        /// contour's bounds. The first contour must be solid, because a leading hollow one
        /// dereferences a null current. Without cloneContours the pieces share contour objects with
        /// this surface, so transforming one moves the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<SurfaceShape> SplitIntoSurfaces(bool cloneContours = false) {
            List<SurfaceShape> surfaces = new List<SurfaceShape>();
            SurfaceShape current = null;
            foreach (SegmentedCurve contour in Contours) {
                if (!contour.IsHollow) {
                    if (current != null) { surfaces.Add(current);}
                    current = new SurfaceShape();
                    current.DarkPolarity = DarkPolarity;
                    current.ApertureIndex = ApertureIndex;
                    current.Bounds = contour.Bounds;
                    current.Layer = Layer;
                    if (cloneContours) {
                        current.Contours.Add((SegmentedCurve)contour.Clone());
                    } else { current.Contours.Add(contour);}
                } else {
                    current.GetBounds().Contains(contour.GetBounds());
                    if (cloneContours) {
                        current.Contours.Add((SegmentedCurve)contour.Clone());
                    } else { current.Contours.Add(contour);}
                }
            }
            // The last surface under construction is added here, since additions inside the loop
            // happen only when the next solid contour starts.
            if (current != null) { surfaces.Add(current);}
            // Orders the pieces by bounding-box area, smallest first.
            if (surfaces.Count > 1) { surfaces.Sort(new AreaComparer());}
            return surfaces;
        }

        /// <summary>
        /// Deep-copies each contour by cloning it and copies the remaining properties. The copy
        /// starts unselected with empty caches, and Update runs only after all of them are set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override Primitive Clone() {
            SurfaceShape copy = new SurfaceShape();
            copy.Layer = Layer;
            copy.ApertureIndex = ApertureIndex;
            copy.IsSelected = false;
            foreach (SegmentedCurve contour in Contours) {
                copy.Contours.Add((SegmentedCurve)contour.Clone());
            }
            copy.CachedPolygon = null;
            copy.CachedPath = null;
            copy.DarkPolarity = DarkPolarity;
            copy.Attributes = Attributes;
            copy.GraphicType = GraphicType;
            copy.Bounds = Bounds;
            copy.Update();
            return copy;
        }

        /// <summary>
        /// Traces the polygon's edges into loops, sorts them by area, and nests them: each loop
        /// becomes a hole of the first existing outline that contains it, unless it also lies
        /// inside one of that outline's holes. In that case the search stops and the loop becomes a
        /// new outline of its own. All loops end up in one surface whose Bounds is the whole
        /// polygon envelope, and any exception returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SurfaceShape CreateFromPolygon(ShapePath polygon) {
            try {
                SurfaceShape surface = new SurfaceShape();
                ArrayList loops = PolygonOperations.TraceLoopsMarked(polygon.Edges);
                // The nesting pass depends on this order, because a loop can only be matched
                // against outlines already in the table.
                loops.Sort(new global::Sorting.AreaOrder.AreaComparer(true));
                Hashtable outlines = new Hashtable();
                ArrayList contours;
                foreach (ShapePath loop in loops) {
                    bool assigned = false;
                    foreach (ShapePath outer in outlines.Keys) {
                        if (PolygonOperations.IsHoleOf(loop, outer, true)) {
                            ArrayList holes = (ArrayList)outlines[outer];
                            bool insideHole = false;
                            foreach (ShapePath hole in holes) {
                                if (PolygonOperations.IsHoleOf(loop, hole, true)) {
                                    insideHole = true;
                                    break;
                                }
                            }
                            if (insideHole) { break;}
                            assigned = true;
                            holes.Add(loop);
                            break;
                        }
                    }
                    if (!assigned) { outlines.Add(loop, new ArrayList());}
                }
                contours = new ArrayList();
                // Each outline is emitted as a solid contour directly followed by its holes, which
                // is the order SplitIntoSurfaces expects. The order between outlines follows
                // Hashtable enumeration.
                foreach (EdgeSet outer in outlines.Keys) {
                    SegmentedCurve curve = new SegmentedCurve(outer, false);
                    contours.Add(curve);
                    foreach (object hole in (ArrayList)outlines[outer]) {
                        curve = new SegmentedCurve((EdgeSet)hole, true);
                        contours.Add(curve);
                    }
                }
                surface.Contours = new ArrayList();
                foreach (SegmentedCurve curve in contours) { surface.Contours.Add(curve);}
                surface.Bounds = polygon.EnsureEnvelope();
                return surface;
            } catch (Exception) { return null;}
        }

        /// <summary>
        /// Uses the same tracing and nesting as CreateFromPolygon, with two differences. A loop
        /// found inside a hole of one outline is still tested against the other outlines instead of
        /// ending the search. Each outline then becomes its own surface with its holes. A null
        /// trace result returns an empty list, while an exception returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SurfaceShape> CreateSurfacesFromPolygon(ShapePath polygon) {
            try {
                ArrayList loops = PolygonOperations.TraceLoopsMarked(polygon.Edges);
                if (loops == null) { return new List<SurfaceShape>();}
                loops.Sort(new global::Sorting.AreaOrder.AreaComparer(true));
                Hashtable outlines = new Hashtable();
                List<SurfaceShape> surfaces;
                foreach (ShapePath loop in loops) {
                    bool assigned = false;
                    foreach (ShapePath outer in outlines.Keys) {
                        if (PolygonOperations.IsHoleOf(loop, outer, true)) {
                            ArrayList holes = (ArrayList)outlines[outer];
                            bool insideHole = false;
                            foreach (ShapePath hole in holes) {
                                if (PolygonOperations.IsHoleOf(loop, hole, true)) {
                                    insideHole = true;
                                    break;
                                }
                            }
                            // A loop lying inside one of this outline's holes is not attached
                            // here, so the search moves on to the next outline; if no outline
                            // takes it, it becomes a new outline below.
                            if (!insideHole) {
                                assigned = true;
                                holes.Add(loop);
                                break;
                            }
                        }
                    }
                    if (!assigned) { outlines.Add(loop, new ArrayList());}
                }
                surfaces = new List<SurfaceShape>();
                foreach (ShapePath outer in outlines.Keys) {
                    SurfaceShape surface = new SurfaceShape();
                    ArrayList contours = new ArrayList();
                    SegmentedCurve curve = new SegmentedCurve((EdgeSet)outer, false);
                    contours.Add(curve);
                    foreach (object hole in (ArrayList)outlines[outer]) {
                        curve = new SegmentedCurve((EdgeSet)hole, true);
                        contours.Add(curve);
                    }
                    surface.Contours = new ArrayList();
                    foreach (SegmentedCurve contour in contours) { surface.Contours.Add(contour);}
                    // Every surface gets the bounds of its own outer loop, since its holes lie
                    // inside it.
                    surface.Bounds = outer.EnsureEnvelope();
                    surfaces.Add(surface);
                }
                return surfaces;
            } catch (Exception) { return null;}
        }

        /// <summary>
        /// Orders surfaces by the area of their bounding boxes, not by their true filled area.
        /// </summary>
        internal class AreaComparer: IComparer<SurfaceShape> {
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal AreaComparer() {}

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int Compare(SurfaceShape first, SurfaceShape second) {
                if (first == second) { return 0;}
                RectangleD firstBounds = first.GetBounds();
                RectangleD secondBounds = second.GetBounds();
                double firstArea = firstBounds.Width * firstBounds.Height;
                double secondArea = secondBounds.Width * secondBounds.Height;
                if (firstArea < secondArea) {
                    return -1;
                }
                if (firstArea > secondArea) {
                    return 1;
                }
                return 0;
            }
        }
    }
}
