/*
 * Represents one flashed pad on a board layer, placed at a point with one of eight orientation
 * codes. Its shape comes from one of two sources, chosen by whether CellName returns text: a named
 * OutlineBuilder kept in Layer.Properties, or an aperture looked up through Layer.Observer. Every
 * geometry, drawing and hit-test method branches on that choice, then applies the same placement:
 * rotate by the orientation angle, mirror if the orientation is mirrored, then move to Location.
 * Rotate, MirrorX, MirrorY, SetOffset and ScaleLocations change Location or OrientationIndex,
 * clear Bounds, then call Update so RecalculateLocation rebuilds Bounds and widens the layer's
 * bounds.
 */
using App.Outlines;
using Board;
using CADClasses;
using Canvas;
using Equality;
using FloatingLib;
using Geometry;
using Geometry.Shapes;
using Geometry.Transforms;
using Geometry2;
using PolygonOps;
using RasterGraphics;
using Resources2;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Utilities;
using Viewport;

namespace Cad.PadSymbols
{
    public class PadSymbol : Primitive
    {
        /// <summary>
        /// Insertion point of the pad; every shape is built around the origin and shifted here
        /// last.
        /// </summary>
        public MilPoint Location;

        /// <summary>
        /// Orientation code, kept by StepOrientation and the mirror methods in 0 to 7. MirrorX
        /// pairs each code in 0 to 3 with the code four higher, so the two halves are the two
        /// mirror states.
        /// </summary>
        public int OrientationIndex;

        /// <summary>
        /// Rotation and IsMirrored are cached copies derived from OrientationIndex; they are
        /// refreshed after each change to it and are not read back by the geometry code.
        /// </summary>
        public double Rotation;

        public bool IsMirrored;

        /// <summary>
        /// Used as the circle diameter for round apertures, and overwritten with the aperture size
        /// whenever pad centers are drawn.
        /// </summary>
        public double PadDiameter;

        /// <summary>
        /// Returns the name of an outline cell for this pad's aperture; empty text means the shape
        /// comes directly from the aperture, and a pad with no layer always counts as
        /// aperture-based.
        /// </summary>
        public string CellName()
        {
            if (Layer == null)
            {
                return "";
            }
            return Layer.Observer.GetText(ApertureIndex);
        }

        /// <summary>
        /// The orientation starts at code 0 and the diameter at zero; drawing round pads depends on
        /// PadDiameter being set before use.
        /// </summary>
        public PadSymbol()
        {
            GraphicType = Graphic_Type.Pad;
            OrientationIndex = 0;
            PadDiameter = 0.0;
        }

        /// <summary>
        /// Bounds are only rebuilt once the pad sits on a layer that has an observer, since both
        /// shape sources need it.
        /// </summary>
        public override void Update()
        {
            if (Layer != null && Layer.Observer != null)
            {
                RecalculateLocation();
            }
        }

        /// <summary>
        /// Computes the pad's bounding box in layer coordinates and folds it into the layer's
        /// overall bounds, so the layer bounds only ever grow here.
        /// </summary>
        public void RecalculateLocation()
        {
            // A named cell that is missing from Layer.Properties leaves Bounds unchanged, which
            // after the transform methods is the empty rectangle they set.
            if (CellName().Length > 0)
            {
                if (Layer.Properties.Contains(CellName()))
                {
                    OutlineBuilder outlineBuilder = (OutlineBuilder)Layer.Properties[CellName()];
                    Bounds = outlineBuilder.GetGroupBounds();
                }
            }
            else
            {
                // A failed aperture lookup is only logged, leaving the earlier Bounds in place
                // before the transform steps below.
                try
                {
                    Bounds = Layer.Observer.Find(ApertureIndex).Bounds;
                }
                catch (Exception value)
                {
                    Console.WriteLine(value);
                }
            }
            double angle = 0.0;
            // The steps run rotate, then mirror, then offset, matching the order the path and
            // polygon builders apply to the shape itself.
            if (OrientationIndex != 0)
            {
                angle = Primitive.OrientationAngle(OrientationIndex);
                Bounds = GeometryMath.RotateRect(Bounds, angle);
            }
            if (Primitive.IsOrientationMirrored(OrientationIndex))
            {
                Bounds = GeometryMath.MirrorRect(Bounds);
            }
            Bounds = GeometryMath.OffsetRect(Bounds, Location.X, Location.Y);
            Layer.Bounds = GeometryMath.CombineBounds(Layer.Bounds, Bounds);
        }

        /// <summary>
        /// Builds a drawable path for the pad in layer coordinates; a named cell missing from the
        /// properties yields an empty path that is still transformed and returned.
        /// </summary>
        public override GraphicsPath getGraphicPath()
        {
            GraphicsPath graphicsPath;
            if (CellName().Length > 0)
            {
                graphicsPath = ((!Layer.Properties.Contains(CellName())) ? new GraphicsPath(FillMode.Winding) : ((OutlineBuilder)Layer.Properties[CellName()]).BuildOutlinePath());
            }
            else
            {
                graphicsPath = Layer.Observer.GetPath(ApertureIndex);
            }
            // Each Prepend call makes its operation act before the ones already set, so points are
            // rotated first, then mirrored, then translated to Location.
            Matrix matrix = new Matrix();
            matrix.Translate((float)Location.X, (float)Location.Y, MatrixOrder.Prepend);
            if (Primitive.IsOrientationMirrored(OrientationIndex))
            {
                matrix.Scale(-1f, 1f, MatrixOrder.Prepend);
            }
            if (OrientationIndex != 0)
            {
                float angle = Primitive.OrientationAngle(OrientationIndex);
                matrix.Rotate(angle, MatrixOrder.Prepend);
            }
            graphicsPath.Transform(matrix);
            // Winding fill makes overlapping sub-outlines fill solidly instead of cancelling each
            // other as alternate fill would.
            graphicsPath.FillMode = FillMode.Winding;
            return graphicsPath;
        }

        /// <summary>
        /// Produces the pad as a polygon in layer coordinates for scanline drawing and hit tests;
        /// it returns null, after logging the aperture index, when no polygon can be built.
        /// </summary>
        public override ShapePath getPolygon()
        {
            ShapePath shapePath = null;
            if (CellName().Length == 0)
            {
                shapePath = Layer.Observer.Find(ApertureIndex).GetPolygon();
            }
            else
            {
                shapePath = ((OutlineBuilder)Layer.Properties[CellName()]).BuildPolygon();
            }
            if (shapePath == null)
            {
                Console.WriteLine(StringTable.Get(59888) + ApertureIndex);
                return null;
            }
            // Builds the same offset, mirror and rotate sequence as getGraphicPath, but as an
            // AffineTransform applied to the polygon's segments.
            AffineTransform transform = new AffineTransform();
            transform.Offset(Location.X, Location.Y, true);
            if (Primitive.IsOrientationMirrored(OrientationIndex))
            {
                transform.Scale(-1.0, 1.0);
            }
            if (OrientationIndex != 0)
            {
                double angle = Primitive.OrientationAngle(OrientationIndex);
                transform.Rotate(angle);
            }
            shapePath = shapePath.TransformSegments(transform);
            // The result carries this pad as its style owner and takes its closed flag from the
            // pad's polarity.
            shapePath.OutlineStyle = this;
            shapePath.IsClosed = DarkPolarity;
            return shapePath;
        }

        /// <summary>
        /// Type code is 3 plus the aperture index for dark polarity and 10 more for clear; for
        /// example aperture 5 gives 8 when dark and 18 when clear.
        /// </summary>
        public override int getType()
        {
            if (DarkPolarity)
            {
                return 3 + ApertureIndex;
            }
            return 3 + ApertureIndex + 10;
        }

        /// <summary>
        /// Advances the orientation one quarter turn while keeping it inside its group of four:
        /// codes 0 to 3 count down and wrap 0 to 3, codes 4 to 7 count up and wrap 7 to 4, so the
        /// two mirror states turn in opposite directions.
        /// </summary>
        private void StepOrientation()
        {
            if (OrientationIndex < 4)
            {
                OrientationIndex--;
                if (OrientationIndex == -1)
                {
                    OrientationIndex = 3;
                }
            }
            else
            {
                OrientationIndex++;
                if (OrientationIndex == 8)
                {
                    OrientationIndex = 4;
                }
            }
        }

        /// <summary>
        /// Only 90, 180 and 270 (after truncating to int) change the orientation, by one, two or
        /// three steps; other angles still rotate Location. For example code 0 turned 270 goes 0,
        /// 3, 2, 1, and code 4 turned 90 becomes 5.
        /// </summary>
        public override void Rotate(double Angle)
        {
            // Bounds are cleared first so the rebuild in Update does not start from the box for
            // the old placement.
            Bounds = RectangleD.Empty;
            switch ((int)Angle)
            {
                case 90:
                    StepOrientation();
                    break;
                case 180:
                    StepOrientation();
                    StepOrientation();
                    break;
                case 270:
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            StepOrientation();
                        }

                        break;
                    }
            }
            // The pad's position is rotated about the layer origin, not about the pad itself.
            Location = GeometryMath.Rotate(Location, Angle);
            Rotation = Primitive.OrientationAngle(OrientationIndex);
            IsMirrored = Primitive.IsOrientationMirrored(OrientationIndex);
            Update();
        }

        /// <summary>
        /// Swaps each code with its partner four apart (0 and 4, 1 and 5, 2 and 6, 3 and 7); codes
        /// outside 0 to 7 are left as they are.
        /// </summary>
        public override void MirrorX()
        {
            Bounds = RectangleD.Empty;
            if (OrientationIndex == 0)
            {
                OrientationIndex = 4;
            }
            else
            {
                if (OrientationIndex == 1)
                {
                    OrientationIndex = 5;
                }
                else
                {
                    if (OrientationIndex == 2)
                    {
                        OrientationIndex = 6;
                    }
                    else
                    {
                        if (OrientationIndex == 3)
                        {
                            OrientationIndex = 7;
                        }
                        else
                        {
                            if (OrientationIndex == 4)
                            {
                                OrientationIndex = 0;
                            }
                            else
                            {
                                if (OrientationIndex == 5)
                                {
                                    OrientationIndex = 1;
                                }
                                else
                                {
                                    if (OrientationIndex == 6)
                                    {
                                        OrientationIndex = 2;
                                    }
                                    else
                                    {
                                        if (OrientationIndex == 7)
                                        {
                                            OrientationIndex = 3;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // After the orientation changes, the position is mirrored and the cached angle and
            // mirror flag are recomputed before bounds are rebuilt.
            Location = GeometryMath.MirrorPointX(Location);
            Rotation = Primitive.OrientationAngle(OrientationIndex);
            IsMirrored = Primitive.IsOrientationMirrored(OrientationIndex);
            Update();
        }

        /// <summary>
        /// Maps 0 and 6, 1 and 7, 2 and 4, 3 and 5 onto each other, so each code crosses to the
        /// other mirror group and is also offset by two quarter steps; codes outside 0 to 7 are
        /// left as they are.
        /// </summary>
        public override void MirrorY()
        {
            Bounds = RectangleD.Empty;
            if (OrientationIndex == 0)
            {
                OrientationIndex = 6;
            }
            else
            {
                if (OrientationIndex == 1)
                {
                    OrientationIndex = 7;
                }
                else
                {
                    if (OrientationIndex == 2)
                    {
                        OrientationIndex = 4;
                    }
                    else
                    {
                        if (OrientationIndex == 3)
                        {
                            OrientationIndex = 5;
                        }
                        else
                        {
                            if (OrientationIndex == 4)
                            {
                                OrientationIndex = 2;
                            }
                            else
                            {
                                if (OrientationIndex == 5)
                                {
                                    OrientationIndex = 3;
                                }
                                else
                                {
                                    if (OrientationIndex == 6)
                                    {
                                        OrientationIndex = 0;
                                    }
                                    else
                                    {
                                        if (OrientationIndex == 7)
                                        {
                                            OrientationIndex = 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            Location = GeometryMath.MirrorPointY(Location);
            Rotation = Primitive.OrientationAngle(OrientationIndex);
            IsMirrored = Primitive.IsOrientationMirrored(OrientationIndex);
            Update();
        }

        /// <summary>
        /// Moves the pad by the given amounts and rebuilds its bounds from the new location.
        /// </summary>
        public override void SetOffset(double xOffset, double yOffset)
        {
            Bounds = RectangleD.Empty;
            Location.X += xOffset;
            Location.Y += yOffset;
            Update();
        }

        /// <summary>
        /// Only the position is scaled; the pad's shape and PadDiameter keep their size.
        /// </summary>
        public override void ScaleLocations(double scaleX, double scaleY)
        {
            Bounds = RectangleD.Empty;
            Location.X *= scaleX;
            Location.Y *= scaleY;
            Update();
        }

        /// <summary>
        /// Draws the pad highlighted as selected: hidden when the layer hides selected items, drawn
        /// as a plain dark fill via Draw when zoomed out below 0.1 or when selection detail is off,
        /// otherwise filled or, when invert is set, outlined.
        /// </summary>
        public override void DrawSelected(Graphics g, PixelCanvas canvas, Brush brush, SolidBrush dark_brush, Pen dark_highlight_pen, Color c, ViewTransform item, AffineTransform matrix, bool invert)
        {
            if (Layer.HideSelected && IsSelected)
            {
                return;
            }
            if (item.Scale < 0.1f || !AppHelper.Selection.ShowSelectionDetail())
            {
                Draw(g, canvas, dark_brush, dark_highlight_pen, dark_highlight_pen, DrawModeEnum.Filled, item, matrix);
                return;
            }
            if (CellName().Length == 0)
            {
                GraphicsPath graphicPath = getGraphicPath();
                if (graphicPath != null)
                {
                    if (invert)
                    {
                        // The outline width follows the application's scale step instead of the
                        // view zoom.
                        g.DrawPath(new Pen(GetColor(DrawModeEnum.Outline), AppHelper.ScaleStep), graphicPath);
                    }
                    else
                    {
                        g.FillPath(brush, graphicPath);
                    }
                    graphicPath.Dispose();
                    // Any failure while drawing the center marker is swallowed so the highlight
                    // itself is still shown.
                    try
                    {
                        MilPoint pointD = Location;
                        matrix.TransformPoint(ref pointD);
                        // The size test uses the stored PadDiameter before it is refreshed from
                        // the aperture, so a pad whose diameter is still zero never gets a marker.
                        // For example PadDiameter 60 at scale 0.1 gives 6, which passes.
                        if (Layer != null && Layer.ShowPadCenters && Layer.IsVisible && item.Scale * PadDiameter >= 5.0)
                        {
                            PadDiameter = Layer.Observer.Find(ApertureIndex).Size;
                            // The cross arms reach 0.71 of the on-screen radius along each
                            // diagonal, which puts their ends close to the circle; with radius 3
                            // pixels each end sits about 2.13 pixels from the center in x and y.
                            Rasterizer.DrawLine(canvas, pointD.X - PadDiameter / 2.0 * item.Scale * 0.71f, pointD.Y - PadDiameter / 2.0 * item.Scale * 0.71f, pointD.X + PadDiameter / 2.0 * item.Scale * 0.71f, pointD.Y + PadDiameter / 2.0 * item.Scale * 0.71f, Color.Gold);
                            Rasterizer.DrawLine(canvas, pointD.X + PadDiameter / 2.0 * item.Scale * 0.71f, pointD.Y - PadDiameter / 2.0 * item.Scale * 0.71f, pointD.X - PadDiameter / 2.0 * item.Scale * 0.71f, pointD.Y + PadDiameter / 2.0 * item.Scale * 0.71f, Color.Gold);
                            Rasterizer.DrawCircle(canvas, pointD.X, pointD.Y, PadDiameter / 2.0 * item.Scale, Color.Gold);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                return;
            }
            // For named cells, the Graphics transform is stacked with translate, mirror and rotate
            // inside a container, so the cell's outline path is drawn in its own coordinates and
            // the caller's transform is restored by EndContainer.
            if (Layer.Properties.Contains(CellName()))
            {
                OutlineBuilder outlineBuilder = (OutlineBuilder)Layer.Properties[CellName()];
                AffineTransform transform = matrix.Clone();
                GraphicsContainer container = g.BeginContainer();
                transform.Offset(Location.X, Location.Y, true);
                g.TranslateTransform((float)Location.X, (float)Location.Y, MatrixOrder.Prepend);
                if (Primitive.IsOrientationMirrored(OrientationIndex))
                {
                    g.ScaleTransform(-1f, 1f, MatrixOrder.Prepend);
                    transform.Scale(-1.0, 1.0, true);
                }
                if (OrientationIndex != 0)
                {
                    float angle = Primitive.OrientationAngle(OrientationIndex);
                    g.RotateTransform(angle, MatrixOrder.Prepend);
                    transform.Rotate(angle, true);
                }
                GraphicsPath graphicsPath = outlineBuilder.BuildOutlinePath();
                if (invert)
                {
                    g.DrawPath(new Pen(GetColor(DrawModeEnum.Outline), AppHelper.ScaleStep), graphicsPath);
                }
                else
                {
                    g.FillPath(brush, graphicsPath);
                }
                graphicsPath.Dispose();
                g.EndContainer(container);
            }
        }

        /// <summary>
        /// Renders the pad in the given mode: named cells delegate to their OutlineBuilder, round
        /// apertures are rasterized as circles, and all other apertures are scan-converted from
        /// their polygon.
        /// </summary>
        public override void Draw(Graphics g, PixelCanvas canvas, SolidBrush SolidBrush, Pen pen1, Pen pen2, DrawModeEnum DrawMode, ViewTransform item, AffineTransform matrix)
        {
            if (CellName().Length > 0)
            {
                if (Layer.Properties.Contains(CellName()))
                {
                    OutlineBuilder outlineBuilder = (OutlineBuilder)Layer.Properties[CellName()];
                    // The cloned view matrix gets the same placement steps as the Graphics object,
                    // so children drawn on either the Graphics or the pixel canvas land in the
                    // same place; the caller's matrix is left untouched.
                    AffineTransform transform = matrix.Clone();
                    GraphicsContainer container = g.BeginContainer();
                    transform.Offset(Location.X, Location.Y, true);
                    g.TranslateTransform((float)Location.X, (float)Location.Y, MatrixOrder.Prepend);
                    if (Primitive.IsOrientationMirrored(OrientationIndex))
                    {
                        g.ScaleTransform(-1f, 1f, MatrixOrder.Prepend);
                        transform.Scale(-1.0, 1.0, true);
                    }
                    if (OrientationIndex != 0)
                    {
                        float angle = Primitive.OrientationAngle(OrientationIndex);
                        g.RotateTransform(angle, MatrixOrder.Prepend);
                        transform.Rotate(angle, true);
                    }
                    outlineBuilder.DrawChildren(g, canvas, SolidBrush, pen1, pen2, DrawMode, item, transform, DarkPolarity);
                    g.EndContainer(container);
                }
                // A named cell not found in the properties draws nothing.
                return;
            }
            // Round apertures skip polygon building: the center is mapped to screen space and the
            // radius is PadDiameter scaled by the zoom and halved.
            if (Layer.Observer.GetSymbolKind(ApertureIndex) == Symbol_Type.r)
            {
                MilPoint pointD = Location;
                matrix.TransformPoint(ref pointD);
                // Filled and Both fill, Outline draws only the rim in pen1, and Both adds a rim in
                // pen2 once the zoom exceeds 0.15.
                if (DrawMode == DrawModeEnum.Filled || DrawMode == DrawModeEnum.Both)
                {
                    Rasterizer.DrawFilledCircle(canvas, pointD.X, pointD.Y, PadDiameter * item.Scale / 2.0, SolidBrush.Color);
                }
                if (DrawMode == DrawModeEnum.Outline)
                {
                    Rasterizer.DrawCircle(canvas, pointD.X, pointD.Y, PadDiameter * item.Scale / 2.0, pen1.Color);
                }
                if (item.Scale > 0.15 && DrawMode == DrawModeEnum.Both)
                {
                    Rasterizer.DrawCircle(canvas, pointD.X, pointD.Y, PadDiameter * item.Scale / 2.0, pen2.Color);
                }
                try
                {
                    if (Layer != null && Layer.ShowPadCenters && Layer.IsVisible && item.Scale * PadDiameter >= 5.0)
                    {
                        PadDiameter = Layer.Observer.Find(ApertureIndex).Size;
                        // The center marker takes its alpha from pen1 so it fades along with the
                        // layer's drawing color.
                        Rasterizer.DrawLine(canvas, pointD.X - PadDiameter / 2.0 * item.Scale * 0.71f, pointD.Y - PadDiameter / 2.0 * item.Scale * 0.71f, pointD.X + PadDiameter / 2.0 * item.Scale * 0.71f, pointD.Y + PadDiameter / 2.0 * item.Scale * 0.71f, Color.FromArgb(pen1.Color.A, Color.Gold));
                        Rasterizer.DrawLine(canvas, pointD.X + PadDiameter / 2.0 * item.Scale * 0.71f, pointD.Y - PadDiameter / 2.0 * item.Scale * 0.71f, pointD.X - PadDiameter / 2.0 * item.Scale * 0.71f, pointD.Y + PadDiameter / 2.0 * item.Scale * 0.71f, Color.FromArgb(pen1.Color.A, Color.Gold));
                        Rasterizer.DrawCircle(canvas, pointD.X, pointD.Y, PadDiameter / 2.0 * item.Scale, Color.FromArgb(pen1.Color.A, Color.Gold));
                    }
                }
                catch (Exception)
                {
                }
                return;
            }
            // The polygon is already in layer coordinates; the view matrix maps it to screen
            // space, and its edges are sorted before scanline filling.
            ShapePath shapePath = getPolygon();
            if (shapePath == null)
            {
                return;
            }
            shapePath = shapePath.TransformSegments(matrix);
            shapePath.SortEdges();
            if (DrawMode == DrawModeEnum.Filled || DrawMode == DrawModeEnum.Both)
            {
                shapePath.SetHatchColor(SolidBrush.Color);
                shapePath.FillScanlines(canvas);
            }
            if (DrawMode == DrawModeEnum.Outline)
            {
                shapePath.SetHatchColor(pen1.Color);
                shapePath.DrawEdges(canvas);
            }
            if (item.Scale > 0.15 && DrawMode == DrawModeEnum.Both)
            {
                shapePath.SetHatchColor(pen2.Color);
                shapePath.DrawEdges(canvas);
            }
        }

        /// <summary>
        /// Draws a size label over the pad. Unless forced, pads whose bounds are under 5 screen
        /// units wide or high are skipped.
        /// </summary>
        public override void DrawInfo(Graphics g, SolidBrush brush, Pen highlight_pen, ViewTransform item, bool force_acceptance)
        {
            if (!force_acceptance && Bounds.Width * item.Scale < 5.0)
            {
                return;
            }
            if (!force_acceptance && Bounds.Height * item.Scale < 5.0)
            {
                return;
            }
            // Round pads get two short yellow arrows pointing outward to the rim and the rounded
            // diameter centered in the pad.
            if (Layer.Observer.GetSymbolKind(ApertureIndex) == Symbol_Type.r)
            {
                GraphicsPath graphicsPath = new GraphicsPath();
                GraphicsPath graphicsPath2 = new GraphicsPath();
                Pen pen = new Pen(Color.Yellow);
                pen.EndCap = LineCap.ArrowAnchor;
                // Each arrow is a 6 unit segment ending at the rim on either side; widening with
                // an arrow-anchor end cap turns it into a fillable shape that includes the
                // arrowhead.
                graphicsPath.AddLine((float)(-PadDiameter / 2.0 + 6.0), 0f, (float)(-PadDiameter / 2.0), 0f);
                graphicsPath2.AddLine((float)(PadDiameter / 2.0 - 6.0), 0f, (float)(PadDiameter / 2.0), 0f);
                graphicsPath.Widen(pen);
                graphicsPath2.Widen(pen);
                double diameterValue;
                if (AppHelper.Selection.UseMillimeters())
                {
                    // With millimetres selected the diameter is multiplied by 25.4 before
                    // rounding, so 60 shows as 1524; otherwise it shows as 60.
                    diameterValue = Math.Round(PadDiameter * 25.4f);
                }
                else
                {
                    diameterValue = Math.Round(PadDiameter);
                }
                Matrix matrix = new Matrix();
                matrix.Reset();
                // Scale is appended before the translate, so the Y axis is flipped about the
                // origin and the result is then moved to Location, keeping text and arrows upright
                // in a Y-up layer.
                matrix.Scale(1f, -1f, MatrixOrder.Append);
                matrix.Translate((float)Location.X, (float)Location.Y, MatrixOrder.Append);
                graphicsPath.Transform(matrix);
                graphicsPath2.Transform(matrix);
                g.FillPath(Brushes.Yellow, graphicsPath);
                g.FillPath(Brushes.Yellow, graphicsPath2);
                graphicsPath.Dispose();
                graphicsPath2.Dispose();
                matrix.Reset();
                SizeF textSize = default(SizeF);
                // The text must stay under 90 percent of the diameter; the starting font size is
                // the diameter divided by 1.66.
                double maxTextSize = PadDiameter * 0.9;
                bool fits = true;
                float fontSize = (float)PadDiameter / 1.66f;
                while (true)
                {
                    textSize = g.MeasureString(diameterValue.ToString(), new Font(FontFamily.GenericSerif, fontSize, FontStyle.Bold));
                    if (textSize.Width < maxTextSize && textSize.Height < maxTextSize)
                    {
                        break;
                    }
                    // Each pass divides the font size by the larger overshoot ratio. For example a
                    // 60 unit pad starts near 36.1 with a limit of 54; text measuring 80 by 40
                    // overshoots by about 1.48 and the size drops to about 24.4.
                    double widthRatio = textSize.Width / maxTextSize;
                    double heightRatio = textSize.Height / maxTextSize;
                    double overshoot = Math.Max(widthRatio, heightRatio);
                    float previousSize = fontSize;
                    fontSize /= (float)overshoot;
                    // If float rounding leaves the size unchanged, it is stepped down by 1 so the
                    // loop always makes progress.
                    if (previousSize == fontSize)
                    {
                        fontSize -= 1f;
                    }
                    // Once the size reaches 2 or less the label is dropped, but the highlight
                    // outline is still drawn.
                    if (fontSize <= 2f)
                    {
                        fits = false;
                        break;
                    }
                }
                if (fits)
                {
                    matrix.Scale(1f, -1f, MatrixOrder.Append);
                    matrix.Translate((float)Location.X, (float)Location.Y, MatrixOrder.Append);
                    GraphicsContainer container = g.BeginContainer();
                    g.Transform = matrix;
                    // The text is offset by half its measured size so it is centered on the pad
                    // location.
                    g.DrawString(diameterValue.ToString(), new Font(FontFamily.GenericSerif, fontSize, FontStyle.Bold), brush, new PointF(-textSize.Width / 2f, -textSize.Height / 2f));
                    g.EndContainer(container);
                }
                // A failure building or drawing the highlight path is swallowed for round pads.
                try
                {
                    g.DrawPath(highlight_pen, getGraphicPath());
                }
                catch (Exception)
                {
                }
                return;
            }
            // Named cells get no label; only non-round apertures reach the width-by-height label
            // below.
            if (Layer.Observer.GetSymbolKind(ApertureIndex) == Symbol_Type.r || CellName().Length >= 1)
            {
                return;
            }
            double widthValue;
            double heightValue;
            if (AppHelper.Selection.UseMillimeters())
            {
                // Width and height come from the already placed Bounds, so a rotated pad shows its
                // rotated extents.
                widthValue = Math.Round(Bounds.Width * 25.4f);
                heightValue = Math.Round(Bounds.Height * 25.4f);
            }
            else
            {
                widthValue = Math.Round(Bounds.Width);
                heightValue = Math.Round(Bounds.Height);
            }
            string text = widthValue + StringTable.Get(59940) + heightValue;
            // A zero or negative width, including an empty box, gets no label and no highlight.
            if (!(Bounds.Width > 0.0))
            {
                return;
            }
            SizeF labelSize = default(SizeF);
            bool labelFits = true;
            // Same shrinking fit as the diameter label, but starting from the larger side of
            // GetBounds divided by 1.66 and fitted against that box's full width and height.
            float labelFontSize = (float)Math.Max(GetBounds().Width, GetBounds().Height) / 1.66f;
            while (true)
            {
                labelSize = g.MeasureString(text, new Font(FontFamily.GenericSerif, labelFontSize, FontStyle.Bold));
                if (labelSize.Width < GetBounds().Width && labelSize.Height < GetBounds().Height)
                {
                    break;
                }
                double labelWidthRatio = labelSize.Width / GetBounds().Width;
                double labelHeightRatio = labelSize.Height / GetBounds().Height;
                double labelOvershoot = Math.Max(labelWidthRatio, labelHeightRatio);
                float labelPreviousSize = labelFontSize;
                labelFontSize /= (float)labelOvershoot;
                if (labelPreviousSize == labelFontSize)
                {
                    labelFontSize -= 1f;
                }
                if (labelFontSize <= 2f)
                {
                    labelFits = false;
                    break;
                }
            }
            if (labelFits)
            {
                Matrix labelMatrix = new Matrix();
                labelMatrix.Scale(1f, -1f, MatrixOrder.Append);
                labelMatrix.Translate((float)Location.X, (float)Location.Y, MatrixOrder.Append);
                GraphicsContainer labelContainer = g.BeginContainer();
                g.Transform = labelMatrix;
                g.DrawString(text, new Font(FontFamily.GenericSerif, labelFontSize, FontStyle.Bold), brush, new PointF(-labelSize.Width / 2f, -labelSize.Height / 2f));
                g.EndContainer(labelContainer);
            }
            g.DrawPath(highlight_pen, getGraphicPath());
        }

        /// <summary>
        /// The bounding-box test rejects most points cheaply before the exact shape test.
        /// </summary>
        public override bool PointInObject(MilPoint mouse)
        {
            if (Bounds.Contains(mouse))
            {
                if (Layer.Observer.Find(ApertureIndex).Kind == Symbol_Type.r)
                {
                    // Round apertures use the distance to the center, with the rim counted as
                    // inside; for PadDiameter 40 a point 20 away is a hit.
                    if (GeometryMath.Distance(mouse, Location) <= PadDiameter / 2.0)
                    {
                        return true;
                    }
                    return false;
                }
                // Other shapes test against the placed polygon in layer coordinates.
                return PolygonOperations.IsPointInRegion(getPolygon(), mouse, false);
            }
            return false;
        }

        /// <summary>
        /// Builds a one-line summary; coordinates are divided by 1000 and, with millimetres
        /// selected, multiplied by 25.4, then rounded to two places. For example X 1500 shows as
        /// 1.5, or 38.1 in millimetres.
        /// </summary>
        public override string ToShortString()
        {
            double x = Location.X / 1000.0;
            double y = Location.Y / 1000.0;
            string apertureText;
            if (CellName().Length > 0)
            {
                apertureText = CellName();
            }
            else
            {
                // Aperture-based pads describe the aperture itself, using its ToString with
                // argument 2.
                apertureText = Layer.Observer.Find(ApertureIndex).ToString(2);
            }
            string polarity = (DarkPolarity ? StringTable.Get(36298) : StringTable.Get(36288));
            if (AppHelper.Selection.UseMillimeters())
            {
                x *= 25.4f;
                y *= 25.4f;
            }
            return Layer.Label + StringTable.Get(59462) + GetDescription() + StringTable.Get(59946) + OrientationIndex.ToString() + StringTable.Get(59978) + Math.Round(x, 2).ToString(AppHelper.NumberFormat) + StringTable.Get(59526) + Math.Round(y, 2).ToString(AppHelper.NumberFormat) + StringTable.Get(13996) + apertureText + StringTable.Get(13996) + polarity + StringTable.Get(59996) + Id.ToString(AppHelper.NumberFormat);
        }

        /// <summary>
        /// Builds a multi-line description of layer, type, aperture or cell name, and position;
        /// positions are rounded to four places, with the millimetre path first dividing by 1000
        /// and multiplying by 25.4.
        /// </summary>
        public override string ToString()
        {
            string text = StringTable.Get(42194) + Layer.Label + StringTable.Get(13594);
            text = text + StringTable.Get(59594) + GraphicType.ToString() + StringTable.Get(13594);
            text = text + StringTable.Get(59612) + GetDescription() + StringTable.Get(13594);
            text = ((CellName().Length <= 0) ? (text + StringTable.Get(59866) + Layer.Observer.Find(ApertureIndex).ToString(5) + StringTable.Get(13594)) : (text + StringTable.Get(59866) + CellName() + StringTable.Get(13594)));
            if (AppHelper.Selection.UseMillimeters())
            {
                text = text + StringTable.Get(60018) + Math.Round(Location.X * 25.4 / 1000.0, 4) + StringTable.Get(60046);
                text = text + StringTable.Get(60058) + Math.Round(Location.Y * 25.4 / 1000.0, 4) + StringTable.Get(44402);
            }
            else
            {
                text = text + StringTable.Get(60018) + Math.Round(Location.X, 4) + StringTable.Get(60086);
                text = text + StringTable.Get(60058) + Math.Round(Location.Y, 4) + StringTable.Get(44388);
            }
            return text;
        }

        /// <summary>
        /// The copy shares the layer and id and always starts unselected; calling Update rebuilds
        /// its bounds and widens the layer bounds, since Bounds is not copied.
        /// </summary>
        internal override Primitive Clone()
        {
            PadSymbol padSymbol = new PadSymbol
            {
                Layer = Layer,
                Id = Id,
                PadDiameter = PadDiameter,
                IsSelected = false,
                IsMirrored = IsMirrored,
                Location = Location,
                DarkPolarity = DarkPolarity,
                Rotation = Rotation,
                OrientationIndex = OrientationIndex,
                ApertureIndex = ApertureIndex,
                GraphicType = GraphicType
            };
            padSymbol.Update();
            return padSymbol;
        }
    }
}
