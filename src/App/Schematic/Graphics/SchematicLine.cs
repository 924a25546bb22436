/*
 * Models a straight line primitive between two end points whose width and end shape come from an
 * aperture looked up through Layer.Observer by ApertureIndex. Update reloads LineWidth from that
 * aperture and recomputes Bounds, and every geometric edit (rotate, mirror, offset, scale) moves
 * both ends and then calls Update. The same shape is produced three ways: as a GDI+ GraphicsPath
 * in getGraphicPath, as a ShapePath in getPolygon (which PointInObject tests against), and as
 * raster output on a PixelCanvas in DrawBody. For kinds s and rect, unless UseRawPath is set, a
 * six-corner outline built from rectangles centred on each end replaces the stroked line whenever
 * the direction is not a multiple of 90 degrees, and always for rect. The other kinds are stroked
 * with caps chosen by kind, or have pad shapes placed at both ends.
 */
using System;
using Canvas;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Outlines;
using Board;
using CADClasses;
using Cad.PadSymbols;
using Equality;
using Geometry;
using Geometry.Shapes;
using Geometry.Transforms;
using Geometry2;
using PolygonOps;
using RasterGraphics;
using Resources2;
using Shapes.RoundedRect;
using SymbolShapes;
using Utilities;
using Viewport;

namespace App.Schematic.Graphics
{
    /// <summary>
    /// All state is in public fields that callers change directly; after moving StartPoint or
    /// EndPoint by hand, call Update or UpdateBounds so that Bounds and the layer bounds follow.
    /// </summary>
    public class SchematicLine : Primitive
    {
        /// <summary>
        /// For special apertures the drawing and outline code treat these points as offsets from
        /// the centre of the aperture group, not as absolute positions.
        /// </summary>
        public MilPoint StartPoint;
        public MilPoint EndPoint;
        /// <summary>
        /// Update overwrites this from the aperture diameter, so a value assigned here lasts only
        /// until the next Update, Clone or transform.
        /// </summary>
        public double LineWidth;
        /// <summary>
        /// When true, getGraphicPath, getPolygon and DrawBody all skip the six-corner outline and
        /// use the stroked or capped form, even for s and rect kinds.
        /// </summary>
        public bool UseRawPath;

        public SchematicLine()
        {
            // Clone assigns GraphicType again from the source, so this default only holds for
            // lines created directly.
            GraphicType = Graphic_Type.Line;
        }

        public override void Update()
        {
            // Width is read only when a layer, an observer and a non-negative aperture index are
            // all present; otherwise it becomes 0 and the line is treated as a bare hairline.
            if ((Layer != null) && (Layer.Observer != null) && (ApertureIndex >= 0))
            {
                LineWidth = Layer.Observer.GetSymbolDiameter(ApertureIndex);
                // A special aperture that reports zero diameter gets width 1, so its stroke and
                // line bounds keep a nonzero extent.
                if ((Layer.Observer.GetSymbolKind(ApertureIndex) == Symbol_Type.special) && (LineWidth == 0))
                    LineWidth = 1;
            }
            else
                LineWidth = 0;
            // Bounds are recomputed on every path through Update, including the zero-width case.
            UpdateBounds();


        }
        /// <summary>
        /// Builds Bounds as the union of the aperture shape placed at each end plus the line grown
        /// by half the width. For example, symbol bounds of (-5,-5)-(5,5) with ends (0,0) and
        /// (100,0) give boxes centred on each end whose union spans x from -5 to 105, and then the
        /// line term is added.
        /// </summary>
        public void UpdateBounds()
        {
            RectangleD symbolBounds = RectangleD.Empty;
            if (Layer != null)
                if (Layer.Observer != null)
                {
                    // An aperture with text is looked up by that name in Layer.Properties and
                    // measured through its OutlineBuilder group bounds. If the name is not
                    // present, symbolBounds stays Empty.
                    if (Layer.Observer.GetText(ApertureIndex).Length > 0)
                    {
                        if (Layer.Properties.Contains(Layer.Observer.GetText(ApertureIndex)))
                        {
                            symbolBounds = ((OutlineBuilder)(Layer.Properties[Layer.Observer.GetText(ApertureIndex)])).GetGroupBounds();
                        }
                    }
                    else
                    {
                        // An aperture without text is measured from its own graphic path. Any
                        // exception from Find or getGraphicPath is written to the console and
                        // symbolBounds stays Empty, so the bounds rest on the remaining terms.
                        try
                        {
                            symbolBounds.SetFrom(Layer.Observer.Find(ApertureIndex).getGraphicPath().GetBounds());
                        }
                        catch (Exception exc)
                        {
                            Console.WriteLine(exc);
                        }
                    }
                }
            // The symbol box is offset to each end point in turn, so the line's bounds include
            // whatever the aperture shape covers at both ends.
            Bounds = GeometryMath.OffsetRect(symbolBounds, StartPoint.X, StartPoint.Y);
            Bounds = GeometryMath.CombineBounds(Bounds, GeometryMath.OffsetRect(symbolBounds, EndPoint.X, EndPoint.Y));
            // Half the width is passed here because the line spreads that far on each side of its
            // centre line.
            Bounds = GeometryMath.CombineBounds(Bounds, GeometryMath.GetLineBounds(StartPoint, EndPoint, LineWidth / 2));


            
            if (Layer != null)
            {
                // Layer bounds are only grown by combining, never reduced, so moving a line away
                // leaves the layer's old extent in place.
                Layer.Bounds = GeometryMath.CombineBounds(Layer.Bounds, Bounds);
            }
        }

        /// <summary>
        /// Returns null whenever the caller should use the plain stroked form: when the ends
        /// coincide, when an s kind runs at a multiple of 90 degrees, or when a rect aperture is
        /// square and axis-aligned. The angle is rounded to whole degrees first, so 89.6 becomes 90
        /// and counts as axis-aligned.
        /// </summary>
        private GraphicsPath BuildRectPath(Symbol_Type symbolType)
        {
            if (StartPoint == EndPoint)
                return null;
            double angle = Math.Round(GeometryMath.AngleDegrees(StartPoint, EndPoint), 0);
            double width = LineWidth;
            // Only axis-aligned s lines skip this branch; rect always enters it so that non-square
            // rectangles keep their own width and height.
            if ((angle % 90 != 0) || (symbolType == Symbol_Type.rect))
            {
                GraphicsPath path = new GraphicsPath();
                MilPoint corner2 = new MilPoint();
                MilPoint corner1 = new MilPoint();
                MilPoint corner3 = new MilPoint();
                MilPoint corner4 = new MilPoint();
                MilPoint corner5 = new MilPoint();
                MilPoint corner6 = new MilPoint();
                // For s both halves come from LineWidth, giving a square footprint at each end;
                // rect may replace them with the symbol's own width and height.
                double halfWidth = width / 2;
                double halfHeight = width / 2;

                if (symbolType == Symbol_Type.rect)
                {
                    // Only a RoundedRectSymbol supplies separate width and height; any other
                    // symbol leaves both halves at LineWidth / 2.
                    SymbolBase symbol = Layer.Observer.Find(ApertureIndex);
                    if (symbol is RoundedRectSymbol)
                    {
                        halfWidth = ((RoundedRectSymbol)(symbol)).Width / 2;
                        halfHeight = ((RoundedRectSymbol)(symbol)).Height / 2;
                        // A square rect aperture at 0, 90, 180 or 270 degrees needs no special
                        // outline, so null sends the caller to the stroked fallback.
                        if ((halfWidth == halfHeight) && (angle % 90 == 0))
                            return null;
                    }
                }


                // Each quadrant of the rounded angle picks which three corners of the start
                // rectangle and which three corners of the end rectangle form the outline. For
                // example, at 45 degrees with both halves 5, start (0,0) and end (100,100), the
                // corners in path order are (-5,5), (5,5), (5,-5), (105,95), (95,95), (95,105).
                if (angle < 90)
                {
                    corner2.X = StartPoint.X + halfWidth;
                    corner2.Y = StartPoint.Y + halfHeight;
                    corner3.X = StartPoint.X + halfWidth;
                    corner3.Y = StartPoint.Y - halfHeight;
                    corner4.X = EndPoint.X + halfWidth;
                    corner4.Y = EndPoint.Y - halfHeight;
                    corner5.X = EndPoint.X - halfWidth;
                    corner5.Y = EndPoint.Y - halfHeight;
                    corner6.X = EndPoint.X - halfWidth;
                    corner6.Y = EndPoint.Y + halfHeight;
                    corner1.X = StartPoint.X - halfWidth;
                    corner1.Y = StartPoint.Y + halfHeight;
                }
                

                else if (angle < 180)
                {
                    corner2.X = StartPoint.X - halfWidth;
                    corner2.Y = StartPoint.Y + halfHeight;
                    corner3.X = StartPoint.X + halfWidth;
                    corner3.Y = StartPoint.Y + halfHeight;
                    corner4.X = EndPoint.X + halfWidth;
                    corner4.Y = EndPoint.Y + halfHeight;
                    corner5.X = EndPoint.X + halfWidth;
                    corner5.Y = EndPoint.Y - halfHeight;
                    corner6.X = EndPoint.X - halfWidth;
                    corner6.Y = EndPoint.Y - halfHeight;
                    corner1.X = StartPoint.X - halfWidth;
                    corner1.Y = StartPoint.Y - halfHeight;
                }
                
                else if (angle < 270)
                {
                    corner2.X = EndPoint.X - halfWidth;
                    corner2.Y = EndPoint.Y + halfHeight;
                    corner3.X = EndPoint.X + halfWidth;
                    corner3.Y = EndPoint.Y + halfHeight;
                    corner4.X = EndPoint.X + halfWidth;
                    corner4.Y = EndPoint.Y - halfHeight;
                    corner5.X = StartPoint.X + halfWidth;
                    corner5.Y = StartPoint.Y - halfHeight;
                    corner6.X = StartPoint.X - halfWidth;
                    corner6.Y = StartPoint.Y - halfHeight;
                    corner1.X = StartPoint.X - halfWidth;
                    corner1.Y = StartPoint.Y + halfHeight;
                }
                else
                {
                    corner2.X = EndPoint.X + halfWidth;
                    corner2.Y = EndPoint.Y + halfHeight;
                    corner3.X = StartPoint.X + halfWidth;
                    corner3.Y = StartPoint.Y + halfHeight;
                    corner4.X = StartPoint.X + halfWidth;
                    corner4.Y = StartPoint.Y - halfHeight;
                    corner5.X = StartPoint.X - halfWidth;
                    corner5.Y = StartPoint.Y - halfHeight;
                    corner6.X = EndPoint.X - halfWidth;
                    corner6.Y = EndPoint.Y - halfHeight;
                    corner1.X = EndPoint.X - halfWidth;
                    corner1.Y = EndPoint.Y + halfHeight;
                }

                // The six edges are added in corner order and the last edge returns to corner1, so
                // the path traces one closed loop.
                path.AddLine(corner1.ToPointF(), corner2.ToPointF());
                path.AddLine(corner2.ToPointF(), corner3.ToPointF());
                path.AddLine(corner3.ToPointF(), corner4.ToPointF());
                path.AddLine(corner4.ToPointF(), corner5.ToPointF());
                path.AddLine(corner5.ToPointF(), corner6.ToPointF());
                path.AddLine(corner6.ToPointF(), corner1.ToPointF());
                return path;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns a path for drawing and measuring. Any exception is swallowed, and the method
        /// returns either the partial path built so far or, if none was built, an empty path, so
        /// callers never receive null.
        /// </summary>
        public override GraphicsPath getGraphicPath()
        {
            GraphicsPath path = null;
            try
            {
                // A missing layer or observer throws here, and the catch below turns that into an
                // empty path.
                Symbol_Type symbolType = Layer.Observer.GetSymbolKind(ApertureIndex);
                if (!UseRawPath)
                {
                    if ((symbolType == Symbol_Type.s) ||
                        (symbolType == Symbol_Type.rect))
                    {
                        path = BuildRectPath(symbolType);
                        if (path != null)
                            return path;
                    }
                }


                path = new GraphicsPath();
                // End caps follow the aperture kind: round for r, square for s, and flat for every
                // other kind, including rect when it falls back here.
                Pen pen = new Pen(Color.White, (float)LineWidth);
                if (symbolType == Symbol_Type.r)
                {
                    pen.StartCap = pen.EndCap = LineCap.Round;
                }
                else if (symbolType == Symbol_Type.s)
                {
                    pen.StartCap = pen.EndCap = LineCap.Square;
                }
                else
                {
                    pen.StartCap = pen.EndCap = LineCap.Flat;
                }



                MilPoint from = StartPoint;
                MilPoint to = EndPoint;

                // A special aperture's ends are shifted by the centre of its named group bounds.
                // If the name is not in Layer.Properties, the raw end points are used.
                if (symbolType == Symbol_Type.special)
                {
                    string macroName = Layer.Observer.GetText(ApertureIndex);
                    if (Layer.Properties.Contains(macroName))
                    {
                        MilPoint center = ((OutlineBuilder)(Layer.Properties[macroName])).GetGroupBounds().GetCenter();

                        from = new MilPoint(center.X + StartPoint.X, center.Y + StartPoint.Y);
                        to = new MilPoint(center.X + EndPoint.X, center.Y + EndPoint.Y);
                    }
                }

                if (from != to)
                {
                    // Zero width adds only the centre line without widening, so the path has
                    // points but no area.
                    if (LineWidth == 0)
                        path.AddLine(from.ToPointF(), to.ToPointF());
                    else if (LineWidth < 1)
                    {
                        Matrix matrix = new Matrix();
                        pen = new Pen(Color.White, (float)LineWidth * 100);
                        path.AddLine(from.ToPointF(), to.ToPointF());
                        matrix.Scale(100, 100);
                        path.Transform(matrix); matrix.Reset();
                        matrix.Scale((float)0.01, (float)0.01);
                        path.Widen(pen);
                        path.Transform(matrix);
                    }
                    else
                    {
                        path.AddLine(from.ToPointF(), to.ToPointF());
                        path.Widen(pen);
                    }

                }
                // No points were added when from equals to, so a single dot of size LineWidth
                // centred on from is used instead: a circle for r and a square for every other
                // kind.
                if (path.PointCount == 0)
                {
                    if (symbolType == Symbol_Type.r)
                    {
                        path.AddEllipse((float)(from.X - LineWidth / 2),
                           (float)(from.Y - LineWidth / 2),
                           (float)(LineWidth), (float)(LineWidth));

                    }
                    else
                        path.AddRectangle(new RectangleF((float)(from.X - LineWidth / 2),
                           (float)(from.Y - LineWidth / 2),
                           (float)(LineWidth), (float)(LineWidth)));
                }

            }
            catch (Exception)
            {
            }
            // Reached when an exception occurred before path was assigned.
            if (path == null)
            {
                path = new GraphicsPath();
            }
            return path;

        }


        /// <summary>
        /// Produces the same six-corner outline as BuildRectPath, with identical null conditions
        /// and corner choice, but as a ShapePath built from MilPoints for polygon operations and
        /// scanline fill.
        /// </summary>
        private ShapePath BuildRectPolygon(Symbol_Type symbolType)
        {
            if (StartPoint == EndPoint)
                return null;

            double angle = Math.Round(GeometryMath.AngleDegrees(StartPoint, EndPoint), 0);
            double width = LineWidth;
            if ((angle % 90 != 0) || (symbolType == Symbol_Type.rect))
            {
                ShapePath polygon = new ShapePath();
                MilPoint corner2 = new MilPoint();
                MilPoint corner1 = new MilPoint();
                MilPoint corner3 = new MilPoint();
                MilPoint corner4 = new MilPoint();
                MilPoint corner5 = new MilPoint();
                MilPoint corner6 = new MilPoint();

                double halfWidth = width / 2;
                double halfHeight = width / 2;
                if (symbolType == Symbol_Type.rect)
                {
                    // The rounded-rect dimensions are taken here just as in BuildRectPath, so the
                    // raster outline and the GDI+ path have the same size.
                    SymbolBase symbol = Layer.Observer.Find(ApertureIndex);
                    if (symbol is RoundedRectSymbol)
                    {
                        halfWidth = ((RoundedRectSymbol)(symbol)).Width / 2;
                        halfHeight = ((RoundedRectSymbol)(symbol)).Height / 2;
                        if ((halfWidth == halfHeight) && (angle % 90 == 0))
                            return null;
                    }
                }


                if (angle < 90)
                {
                    corner2.X = StartPoint.X + halfWidth;
                    corner2.Y = StartPoint.Y + halfHeight;
                    corner3.X = StartPoint.X + halfWidth;
                    corner3.Y = StartPoint.Y - halfHeight;
                    corner4.X = EndPoint.X + halfWidth;
                    corner4.Y = EndPoint.Y - halfHeight;
                    corner5.X = EndPoint.X - halfWidth;
                    corner5.Y = EndPoint.Y - halfHeight;
                    corner6.X = EndPoint.X - halfWidth;
                    corner6.Y = EndPoint.Y + halfHeight;
                    corner1.X = StartPoint.X - halfWidth;
                    corner1.Y = StartPoint.Y + halfHeight;
                }


                else if (angle < 180)
                {
                    corner2.X = StartPoint.X - halfWidth;
                    corner2.Y = StartPoint.Y + halfHeight;
                    corner3.X = StartPoint.X + halfWidth;
                    corner3.Y = StartPoint.Y + halfHeight;
                    corner4.X = EndPoint.X + halfWidth;
                    corner4.Y = EndPoint.Y + halfHeight;
                    corner5.X = EndPoint.X + halfWidth;
                    corner5.Y = EndPoint.Y - halfHeight;
                    corner6.X = EndPoint.X - halfWidth;
                    corner6.Y = EndPoint.Y - halfHeight;
                    corner1.X = StartPoint.X - halfWidth;
                    corner1.Y = StartPoint.Y - halfHeight;
                }
                
                else if (angle < 270)
                {
                    corner2.X = EndPoint.X - halfWidth;
                    corner2.Y = EndPoint.Y + halfHeight;
                    corner3.X = EndPoint.X + halfWidth;
                    corner3.Y = EndPoint.Y + halfHeight;
                    corner4.X = EndPoint.X + halfWidth;
                    corner4.Y = EndPoint.Y - halfHeight;
                    corner5.X = StartPoint.X + halfWidth;
                    corner5.Y = StartPoint.Y - halfHeight;
                    corner6.X = StartPoint.X - halfWidth;
                    corner6.Y = StartPoint.Y - halfHeight;
                    corner1.X = StartPoint.X - halfWidth;
                    corner1.Y = StartPoint.Y + halfHeight;
                }
                else
                {
                    corner2.X = EndPoint.X + halfWidth;
                    corner2.Y = EndPoint.Y + halfHeight;
                    corner3.X = StartPoint.X + halfWidth;
                    corner3.Y = StartPoint.Y + halfHeight;
                    corner4.X = StartPoint.X + halfWidth;
                    corner4.Y = StartPoint.Y - halfHeight;
                    corner5.X = StartPoint.X - halfWidth;
                    corner5.Y = StartPoint.Y - halfHeight;
                    corner6.X = EndPoint.X - halfWidth;
                    corner6.Y = EndPoint.Y - halfHeight;
                    corner1.X = EndPoint.X - halfWidth;
                    corner1.Y = EndPoint.Y + halfHeight;
                }

                // The edges are added in corner order and closed back to corner1, matching the
                // GraphicsPath version edge for edge.
                polygon.AddLine2(corner1, corner2);
                polygon.AddLine2(corner2, corner3);
                polygon.AddLine2(corner3, corner4);
                polygon.AddLine2(corner4, corner5);
                polygon.AddLine2(corner5, corner6);
                polygon.AddLine2(corner6, corner1);
                return polygon;
            }
            else
                return null;

        }
        /// <summary>
        /// Produces the region used for hit testing and polygon work. Unlike getGraphicPath it has
        /// no exception handling, so a missing layer, observer or macro name propagates to the
        /// caller, including PointInObject.
        /// </summary>
        public override ShapePath getPolygon()
        {
            ShapePath polygon = null;
            Symbol_Type symbolType = Layer.Observer.GetSymbolKind(ApertureIndex);
            if (!UseRawPath)
            {
                if ((symbolType == Symbol_Type.s) ||
                    (symbolType == Symbol_Type.rect))
                {
                    polygon = BuildRectPolygon(symbolType);
                    if (polygon != null)
                    {
                        // Every returned polygon carries this line as its outline style and takes
                        // IsClosed from DarkPolarity.
                        polygon.OutlineStyle = this;
                        polygon.IsClosed = DarkPolarity;
                        return polygon;
                    }
                }
            }


            polygon = new ShapePath();
            polygon.OutlineStyle = this;
            polygon.IsClosed = DarkPolarity;

            // For r and s the capped stroke alone forms the region; only the remaining kinds go on
            // to add pad shapes at the ends.
            if (symbolType == Symbol_Type.r)
                polygon.AddStrokeCap(StartPoint, EndPoint, LineWidth, 'r');
            else if (Layer.Observer.GetSymbolKind(ApertureIndex) == Symbol_Type.s)
                polygon.AddStrokeCap(StartPoint, EndPoint, LineWidth, 's');
            else
            {

                // The fields are shifted temporarily so AddStrokeCap sees the centred positions,
                // then restored before the pads are placed, so the pads sit on the unshifted end
                // points.
                MilPoint savedStart = StartPoint;
                MilPoint savedEnd = EndPoint;
                if (symbolType == Symbol_Type.special)
                {
                    // This lookup does not check Layer.Properties for the name first, so it
                    // depends on the special aperture's group being registered there.
                    MilPoint center = ((OutlineBuilder)(Layer.Properties[Layer.Observer.GetText(ApertureIndex)])).GetGroupBounds().GetCenter();
                    StartPoint = new MilPoint(center.X + StartPoint.X, center.Y + StartPoint.Y);
                    EndPoint = new MilPoint(center.X + EndPoint.X, center.Y + EndPoint.Y);
                }

                polygon.AddStrokeCap(StartPoint, EndPoint, LineWidth, 's');
                StartPoint = savedStart;
                EndPoint = savedEnd;


                // A single PadSymbol is reused: it is placed at the start, its polygon is
                // appended, and then it is moved to the end and appended again.
                PadSymbol pad = new PadSymbol();
                pad.Layer = Layer; pad.PadDiameter = LineWidth;

                pad.DarkPolarity = DarkPolarity;
                pad.Location = StartPoint;
                pad.ApertureIndex = ApertureIndex; pad.GraphicType = Graphic_Type.Pad;
                pad.Bounds = GeometryMath.GetLineBounds(StartPoint, StartPoint, LineWidth); polygon.AddSegmentsFrom(pad.getPolygon());
                pad.Bounds = GeometryMath.GetLineBounds(EndPoint, EndPoint, LineWidth);
                pad.Location = EndPoint;
                polygon.AddSegmentsFrom(pad.getPolygon());
            }
            return polygon;
        }
        /// <summary>
        /// Builds a grouping key from the aperture index, with clear-polarity lines offset by 10.
        /// For example, index 3 gives 5 when dark and 15 when clear.
        /// </summary>
        public override int getType()
        {
            if (DarkPolarity)
                return 2 + ApertureIndex;
            else
                return 2 + ApertureIndex + 10;
        }

        /// <summary>
        /// Each transform clears Bounds before moving the ends, and then Update reloads the width
        /// and rebuilds Bounds from the new positions.
        /// </summary>
        public override void Rotate(double Angle)
        {
            Bounds = RectangleD.Empty;
            StartPoint = GeometryMath.Rotate(StartPoint, Angle);
            EndPoint = GeometryMath.Rotate(EndPoint, Angle);
            Update();
        }

        public override void MirrorX()
        {
            Bounds = RectangleD.Empty;
            StartPoint = GeometryMath.MirrorPointX(StartPoint);
            EndPoint = GeometryMath.MirrorPointX(EndPoint);

            Update();
        }

        public override void MirrorY()
        {
            Bounds = RectangleD.Empty;
            StartPoint = GeometryMath.MirrorPointY(StartPoint);
            EndPoint = GeometryMath.MirrorPointY(EndPoint);
            Update();
        }

        /// <summary>
        /// Both ends move by the same amount, so length and direction stay unchanged.
        /// </summary>
        public override void SetOffset(double x, double y)
        {
            Bounds = RectangleD.Empty;
            StartPoint.X += x; StartPoint.Y += y;
            EndPoint.X += x; EndPoint.Y += y;
            Update();
        }

        /// <summary>
        /// Only the coordinates are scaled; LineWidth is reloaded from the aperture by Update, so
        /// the width does not follow the scale factors.
        /// </summary>
        public override void ScaleLocations(double x, double y)
        {
            Bounds = RectangleD.Empty;
            StartPoint.X *= x; StartPoint.Y *= y;
            EndPoint.X *= x;
            EndPoint.Y *= y;
            Update();
        }

        /// <summary>
        /// Draws the line as selected with GDI+. It skips drawing entirely when the layer hides
        /// selected items, and falls back to a plain filled Draw at zoom below 0.1 or when
        /// selection detail is off.
        /// </summary>
        public override void DrawSelected(System.Drawing.Graphics graphics, PixelCanvas canvas, System.Drawing.Brush fillBrush,
            System.Drawing.SolidBrush brush, System.Drawing.Pen pen, Color color,
            ViewTransform view, AffineTransform transform, bool outlineOnly)
        {
            if ((Layer.HideSelected) &&
                (IsSelected))
                return;

            if ((view.Scale < 0.1f) ||
                (!AppHelper.Selection.ShowSelectionDetail()))
            {
                // The same pen is passed for both the pen and the outline pen, so the fallback
                // draws in a single colour.
                Draw(graphics, canvas, brush, pen, pen, DrawModeEnum.Filled, view, transform);
                return;
            }


            GraphicsPath path = getGraphicPath();

            if (outlineOnly)
            {

                // Outline-only mode draws the path edge with a pen of width AppHelper.ScaleStep
                // instead of filling it.
                graphics.DrawPath(new Pen(GetColor(DrawModeEnum.Outline),
                    AppHelper.ScaleStep), path);

            }
            else
                if (LineWidth == 0)
                    graphics.DrawPath(new Pen(color,
                            (float)(0.0001)), path);
                else
                {
                    // The body is filled first. For every kind except s, the aperture's own shape
                    // is then filled at each end, inside its own container so that each
                    // translation is undone before the next.
                    graphics.FillPath(fillBrush, path);
                    if (Layer.Observer.GetSymbolKind(ApertureIndex) != Symbol_Type.s)
                    {
                        GraphicsPath symbolPath = Layer.Observer.Find(ApertureIndex).getGraphicPath();
                        GraphicsContainer startContainer = graphics.BeginContainer();
                        graphics.TranslateTransform((float)StartPoint.X, (float)StartPoint.Y, MatrixOrder.Append);
                        graphics.FillPath(fillBrush, symbolPath);
                        graphics.EndContainer(startContainer);
                        GraphicsContainer endContainer = graphics.BeginContainer();
                        graphics.TranslateTransform((float)EndPoint.X, (float)EndPoint.Y, MatrixOrder.Append);
                        graphics.FillPath(fillBrush, symbolPath);
                        graphics.EndContainer(endContainer);
                        symbolPath = null;
                    }
                }
            // Only the body path is disposed here; the aperture path is fetched fresh on each
            // call.
            path.Dispose();
        }

        /// <summary>
        /// Draw passes every argument unchanged to DrawBody.
        /// </summary>
        public override void Draw(System.Drawing.Graphics graphics, PixelCanvas canvas, SolidBrush brush, Pen pen, Pen outlinePen, DrawModeEnum drawMode, ViewTransform view, AffineTransform transform)
        {
            DrawBody(graphics, canvas, brush, pen, outlinePen, drawMode, view, transform);
        }

        /// <summary>
        /// Rasterizes the line onto the canvas in screen space. Kinds s and rect use the scanline
        /// polygon when one exists; other cases compute two transformed end points and draw a thick
        /// line, an outline rectangle, round end caps or pads, depending on kind and drawMode.
        /// </summary>
        public void DrawBody(System.Drawing.Graphics graphics, PixelCanvas canvas, SolidBrush brush,
            Pen pen, Pen outlinePen, DrawModeEnum drawMode, ViewTransform view, AffineTransform transform)
        {
            // Holds the two end points, which TransformVectors later converts to canvas
            // coordinates in place.
            MilPoint[] ends = new MilPoint[2];
            Symbol_Type symbolType = Layer.Observer.GetSymbolKind(ApertureIndex);
            // The six-corner polygon is transformed, sorted and filled in brush colour for Filled
            // or Both; its edges are drawn in pen colour for Outline, or in outline colour for
            // Both when zoom exceeds 0.15. The method then returns.
            if ((symbolType == Symbol_Type.s) || (symbolType == Symbol_Type.rect))
            {
                if (StartPoint != EndPoint)
                {
                    ShapePath polygon = null;
                    if (!UseRawPath)
                        polygon = BuildRectPolygon(symbolType);
                    if (polygon != null)
                    {
                        polygon = polygon.TransformSegments(transform);
                        polygon.SortEdges();
                        if ((drawMode == DrawModeEnum.Filled) ||
                            (drawMode == DrawModeEnum.Both))
                        {
                            polygon.SetHatchColor(brush.Color);
                            polygon.FillScanlines(canvas);
                        }
                        if (drawMode == DrawModeEnum.Outline)
                        {
                            polygon.SetHatchColor(pen.Color);
                            polygon.DrawEdges(canvas);
                        }
                        if ((view.Scale > 0.15) && (drawMode == DrawModeEnum.Both))
                        {
                            polygon.SetHatchColor(outlinePen.Color);
                            polygon.DrawEdges(canvas);
                        }
                        return;
                    }
                    // The polygon is missing here (axis-aligned s, square rect or UseRawPath), so
                    // the ends are pushed outward by half the width along the line direction to
                    // stand in for square caps. For example, (0,0) to (100,0) at width 10 becomes
                    // (-5,0) to (105,0).
                    ends[0] = new MilPoint(StartPoint.X - LineWidth / 2 * UnitDirectionX(), StartPoint.Y - LineWidth / 2 * UnitDirectionY());
                    ends[1] = new MilPoint(EndPoint.X + LineWidth / 2 * UnitDirectionX(), EndPoint.Y + LineWidth / 2 * UnitDirectionY());
                }
                else
                {
                    // Coincident ends are stretched horizontally by half the width each way, so
                    // the dot draws as a stub one width long.
                    ends[0] = new MilPoint(StartPoint.X - LineWidth / 2, StartPoint.Y);
                    ends[1] = new MilPoint(EndPoint.X + LineWidth / 2, EndPoint.Y);
                }
            }
            else if (symbolType == Symbol_Type.special)
            {
                // The special offset here uses the centre of the found symbol's Bounds, not the
                // OutlineBuilder group bounds used by getGraphicPath and getPolygon.
                MilPoint center = Layer.Observer.Find(ApertureIndex).Bounds.GetCenter();
                ends[0] = new MilPoint(center.X + StartPoint.X, center.Y + StartPoint.Y);
                ends[1] = new MilPoint(center.X + EndPoint.X, center.Y + EndPoint.Y);
            }
            else
            {
                ends[0] = StartPoint; ends[1] = EndPoint;
            }
            transform.TransformVectors(ends);

            if ((drawMode == DrawModeEnum.Filled) || (drawMode == DrawModeEnum.Both))
            {
                // A line at least one pixel wide is filled as a thick line. Round kinds add end
                // circles only from 3 pixels up and return early below that, and s returns unless
                // outlines are also wanted.
                if (LineWidth * view.Scale >= 1)
                {
                    Rasterizer.FillThickLine(canvas,
                        ends[0].X, ends[0].Y, ends[1].X, ends[1].Y,
                        LineWidth * view.Scale, brush.Color);
                    if (ApertureIndex > -1)
                        if (symbolType == Symbol_Type.r)
                        {
                            if (LineWidth * view.Scale < 3)
                                return;
                            Rasterizer.DrawFilledCircle(canvas, ends[0].X, ends[0].Y, LineWidth * view.Scale / 2, brush.Color);
                            Rasterizer.DrawFilledCircle(canvas, ends[1].X, ends[1].Y, LineWidth * view.Scale / 2, brush.Color);
                            if (drawMode != DrawModeEnum.Both)
                                return;
                        }
                        else if ((symbolType == Symbol_Type.s) && (drawMode != DrawModeEnum.Both))
                            return;
                }
                else
                {
                    // Below one pixel a single-pixel line is drawn, and the method stops here
                    // except for special apertures, which go on to outline and pads.
                    Rasterizer.DrawLine(canvas,
                        ends[0].X, ends[0].Y, ends[1].X, ends[1].Y, brush.Color);
                    if (symbolType != Symbol_Type.special)
                        return;
                }
            }

            // Outline mode draws a rectangle around the centre line, offset perpendicular by half
            // the width in pixels. For example, ends (0,0) and (100,0) with width 10 at scale 1
            // give the corners (0,5), (100,5), (100,-5) and (0,-5).
            if ((drawMode == DrawModeEnum.Outline) || (drawMode == DrawModeEnum.Both))
            {
                Color outlineColor = pen.Color;
                if (drawMode == DrawModeEnum.Both)
                    outlineColor = outlinePen.Color;
                double dy = ends[1].Y - ends[0].Y;
                double dx = ends[1].X - ends[0].X;
                double length = (double)Math.Sqrt(dx * dx + dy * dy);
                double offsetX = -dy / length * LineWidth / 2 * view.Scale;
                double offsetY = dx / length * LineWidth / 2 * view.Scale;
                // These overrides replace the NaN that the division gives when dx and dy are both
                // 0, and fix the sign for purely vertical or horizontal lines.
                if (dx == 0)
                    offsetX = LineWidth / 2 * view.Scale;
                if (dy == 0)
                    offsetY = LineWidth / 2 * view.Scale;

                double negOffsetX = -offsetX;
                double negOffsetY = -offsetY;

                double x1 = ends[0].X + offsetX;
                double y1 = ends[0].Y + offsetY;
                double x2 = ends[1].X + offsetX;
                double y2 = ends[1].Y + offsetY;
                double x3 = ends[1].X + negOffsetX;
                double y3 = ends[1].Y + negOffsetY;
                double x4 = ends[0].X + negOffsetX;
                double y4 = ends[0].Y + negOffsetY;
                // The rectangle is skipped when the transformed ends coincide, because it would
                // collapse to nothing.
                if (ends[0] != ends[1])
                {
                    Rasterizer.DrawLine(canvas, x1, y1, x2, y2, outlineColor);
                    Rasterizer.DrawLine(canvas, x3, y3, x4, y4, outlineColor);
                    Rasterizer.DrawLine(canvas, x2, y2, x3, y3, outlineColor);
                    Rasterizer.DrawLine(canvas, x4, y4, x1, y1, outlineColor);
                }

                // Round apertures add outlined end circles and return, and s returns too, so only
                // the other kinds reach the pad drawing below.
                if (ApertureIndex > -1)
                    if (symbolType == Symbol_Type.r)
                    {
                        Rasterizer.DrawCircle(
                          canvas, ends[0].X, ends[0].Y,
                          LineWidth / 2 * view.Scale, outlineColor);
                        Rasterizer.DrawCircle(
                    canvas, ends[1].X, ends[1].Y,
                    LineWidth / 2 * view.Scale, outlineColor); return;
                    }
                    else if (symbolType == Symbol_Type.s)
                        return;
            }
            // Without a valid aperture there is no pad shape to draw at the ends.
            if (ApertureIndex < 0)
                return;

            // One PadSymbol is drawn at the start and then moved to the end and drawn again,
            // carrying this line's selection state, width, layer, colour and polarity.
            PadSymbol pad = new PadSymbol()
            {
                IsSelected = IsSelected, PadDiameter = LineWidth, Layer = Layer
            };

            pad.SetColor(pen.Color);
            pad.DarkPolarity = DarkPolarity;
            pad.Location = StartPoint;
            pad.ApertureIndex = ApertureIndex;
            pad.GraphicType = Graphic_Type.Pad;
            pad.Bounds = GeometryMath.GetLineBounds(StartPoint, StartPoint, LineWidth);
            pad.Draw(graphics, canvas, brush, pen, outlinePen,
                        drawMode, view, transform);
            pad.Bounds = GeometryMath.GetLineBounds(EndPoint, EndPoint, LineWidth);
            pad.Location = EndPoint;
            pad.Draw(graphics, canvas, brush, pen, outlinePen,
                   drawMode, view, transform);
        }

        /// <summary>
        /// Returns the X component of the unit vector from start to end, taking its magnitude from
        /// the absolute difference and its sign from which end is larger; zero-length lines give 0.
        /// For example, start (0,0) and end (30,-40) give length 50, X 0.6 and Y -0.8.
        /// </summary>
        public double UnitDirectionX()
        {
            double length = Math.Sqrt(Math.Pow(StartPoint.X - EndPoint.X, 2) + Math.Pow(StartPoint.Y - EndPoint.Y, 2));
            if (length == 0)
                return 0;
            double direction = Math.Abs(StartPoint.X - EndPoint.X) / length;
            if (StartPoint.X > EndPoint.X)
                direction *= -1;
            return (double)direction;
        }

        /// <summary>
        /// Mirrors UnitDirectionX for the Y axis, with the same zero-length rule.
        /// </summary>
        public double UnitDirectionY()
        {
            double length = Math.Sqrt(Math.Pow(StartPoint.X - EndPoint.X, 2) + Math.Pow(StartPoint.Y - EndPoint.Y, 2));
            if (length == 0)
                return 0;
            double direction = Math.Abs(StartPoint.Y - EndPoint.Y) / length;
            if (StartPoint.Y > EndPoint.Y)
                direction *= -1;
            return (double)direction;
        }

        /// <summary>
        /// Labels round-aperture lines with their width, centred on the midpoint and turned along
        /// the line. Unless alwaysShow is set, it stays silent while the line is under 5 pixels
        /// wide on screen.
        /// </summary>
        public override void DrawInfo(System.Drawing.Graphics graphics, SolidBrush brush, Pen pen, ViewTransform view, bool alwaysShow)
        {
            if ((!alwaysShow) && (LineWidth * view.Scale < 5))
                return;

            if (Layer.Observer.GetSymbolKind(ApertureIndex) == Symbol_Type.r)
            {
                string text = "";

                // In millimetre mode the width is multiplied by 25.4 before rounding to a whole
                // number; otherwise it is shown rounded in its own units.
                if (AppHelper.Selection.UseMillimeters())
                    text = Math.Round(LineWidth * 25.4f, 0).
                        ToString(AppHelper.NumberFormat);
                else
                    text = Math.Round(LineWidth, 0).ToString(AppHelper.NumberFormat);


                MilPoint center = MidPoint(
                    StartPoint,
                    EndPoint);

                SizeF textSize = new SizeF();
                double length = GeometryMath.Distance(StartPoint, EndPoint);


                bool textFits = true;
                // The font starts at width / 1.66 and shrinks until the measured text is shorter
                // than the line and lower than its width, or until it reaches 2 or less, in which
                // case no text is drawn.
                float fontSize = (float)LineWidth / 1.66f;
                do
                {
                    textSize = graphics.MeasureString(text,
                        new Font(FontFamily.GenericSerif, fontSize));

                    if ((textSize.Width < length) && (textSize.Height < LineWidth))
                        break;
                    double widthRatio = textSize.Width / length;
                    double heightRatio = textSize.Height / LineWidth;
                    double ratio = Math.Max(widthRatio, heightRatio);
                    float previousSize = fontSize;
                    fontSize /= (float)ratio;
                    // When the ratio is exactly 1 the size would not change, so subtracting 1
                    // guarantees that the loop keeps shrinking and ends.
                    if (previousSize == fontSize)
                        fontSize -= 1;
                    textFits = fontSize > 2;

                } while (textFits);

                if (textFits)
                {
                    Matrix matrix = new Matrix();
                    float angle = (float)GeometryMath.AngleDegrees(StartPoint, EndPoint);
                    // Angles in (90, 270] are turned back by 180 so the text never reads upside
                    // down. For example, 135 becomes -45 and 200 becomes 20.
                    if ((angle > 90) && (angle <= 180))
                        angle -= 180;
                    else if ((angle > 180) && (angle <= 270))
                        angle -= 180;


                    // The label is rotated first, then flipped vertically, then moved to the
                    // midpoint; it is drawn offset by half its measured size so that it sits
                    // centred there.
                    matrix.Rotate(-1 * angle, MatrixOrder.Append);
                    matrix.Scale(1, -1, MatrixOrder.Append);
                    matrix.Translate((float)center.X, (float)center.Y, MatrixOrder.Append);
                    GraphicsContainer container = graphics.BeginContainer();
                    graphics.Transform = matrix;
                    graphics.DrawString(text, new Font(FontFamily.GenericSerif, fontSize), brush,
                        new PointF((float)-textSize.Width / 2, (float)-textSize.Height / 2));

                    graphics.EndContainer(container);
                }

                // The line outline is drawn whether or not the text fitted.
                graphics.DrawPath(pen, getGraphicPath());
            }
        }


        /// <summary>
        /// Hit-tests a point: first against Bounds, then for r as a distance of at most half the
        /// width from the segment, which matches round caps, and for every other kind through the
        /// polygon from getPolygon.
        /// </summary>
        public override bool PointInObject(MilPoint point)
        {
            if (Bounds.Contains(point))
            {
                if (Layer.Observer.GetSymbolKind(ApertureIndex) != Symbol_Type.r)
                {
                    if (PolygonOperations.IsPointInRegion(getPolygon(), point, false))
                        return true;
                    else
                        return false;
                }
                else
                {
                    MilPoint nearest = MilPoint.Origin;
                    if (GeometryMath.PointSegmentDistance(point, StartPoint, EndPoint, out nearest) <= LineWidth / 2)
                        return true;
                    else
                        return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Builds a one-line summary of layer, description, end points, aperture and polarity.
        /// Coordinates are divided by 1000 and, in millimetre mode, multiplied by 25.4, then
        /// rounded to two decimals; for example, an X of 2500 shows as 2.5, or as 63.5 in
        /// millimetres.
        /// </summary>
        public override string ToShortString()
        {
            double startX = StartPoint.X / 1000;
            double startY = StartPoint.Y / 1000;
            double endX = EndPoint.X / 1000;
            double endY = EndPoint.Y / 1000;
            string polarity = StringTable.Get(36298);
            if (!DarkPolarity)
                polarity = StringTable.Get(36288);
            if (AppHelper.Selection.UseMillimeters())
            {
                startX *= 25.4f;
                startY *= 25.4f;
                endX *= 25.4f;
                endY *= 25.4f;
            }

            return Layer.Label + StringTable.Get(59462) + GetDescription()
            + StringTable.Get(59838) + Math.Round(startX, 2).ToString(AppHelper.NumberFormat)
            + StringTable.Get(59526) + Math.Round(startY, 2).ToString(AppHelper.NumberFormat)
            + StringTable.Get(59542) + Math.Round(endX, 2).ToString(AppHelper.NumberFormat)
            + StringTable.Get(59558) + Math.Round(endY, 2).ToString(AppHelper.NumberFormat)
            + StringTable.Get(13996) + Layer.Observer.Find(ApertureIndex).ToString(2) + StringTable.Get(13996) + polarity
            + StringTable.Get(59574) + Id.ToString();

        }

        /// <summary>
        /// Builds a multi-field description with the width and both end points, each rounded to
        /// four decimals. In millimetre mode each value is multiplied by 0.0254 and given the
        /// matching unit label, so a width of 10 shows as 0.254.
        /// </summary>
        public override string ToString()
        {
            string tmp = StringTable.Get(42194) + Layer.Label + StringTable.Get(13594);

            tmp += StringTable.Get(59594) + GraphicType.ToString() + StringTable.Get(13594);

            tmp += StringTable.Get(59612) + GetDescription() + StringTable.Get(13594);

            tmp += StringTable.Get(59866) + Layer.Observer.Find(ApertureIndex).ToString(5) + StringTable.Get(13594);
            double factor = 1;

            string unit = StringTable.Get(42264);
            if (AppHelper.Selection.UseMillimeters())
            {
                factor = 0.0254;
                unit = StringTable.Get(42276);
            }

            tmp += StringTable.Get(59626) + Math.Round(LineWidth * factor, 4).ToString() +
                StringTable.Get(6544) + unit + StringTable.Get(13594);


            tmp += StringTable.Get(59652) + Math.Round(StartPoint.X * factor, 4).ToString()
            + StringTable.Get(6544) + unit + StringTable.Get(13594);

            tmp += StringTable.Get(59674) + Math.Round(StartPoint.Y * factor, 4).ToString()
            + StringTable.Get(6544) + unit + StringTable.Get(13594);

            tmp += StringTable.Get(59696) + Math.Round(EndPoint.X * factor, 4).ToString()
            + StringTable.Get(6544) + unit + StringTable.Get(13594);

            tmp += StringTable.Get(59714) + Math.Round(EndPoint.Y * factor, 4).ToString()
            + StringTable.Get(6544) + unit;

            return tmp;
        }

        /// <summary>
        /// The copy shares the same Layer and Id, starts unselected and leaves UseRawPath at false.
        /// Its Update reloads the width and bounds from the aperture and also grows the layer
        /// bounds.
        /// </summary>
        internal override Primitive Clone()
        {
            SchematicLine copy = new SchematicLine();

            copy.Layer = Layer;
            copy.Id = Id;
            copy.LineWidth = LineWidth;
            copy.EndPoint = EndPoint;
            copy.IsSelected = false;
            copy.DarkPolarity = DarkPolarity;
            copy.ApertureIndex = ApertureIndex;
            copy.StartPoint = StartPoint;
            copy.GraphicType = GraphicType;

            copy.Update();
            return copy;
        }
    }
}
