/*
 * Turns comma-separated pad records into pad graphics for the group held by an OutlineBuilder, and
 * builds filled surface shapes for rectangular and round pads with optional holes. Each parse
 * method strips "AB" from the line, reads fields in a fixed order, and registers any aperture
 * symbol it needs with g.Group.Observer under the id one above Observer.MaxId(). It then adds
 * pads, arcs, lines or surfaces that refer to that id to g.Group.Selectables and grows
 * g.Group.Bounds to cover each one. A polarity code of 0 gives a clear item, 2 gives one opposite
 * to isReady, and any other value gives a dark item.
 */
using System;
using System.Linq;
using App.Geometry;
using App.Items;
using App.Outlines;
using App.Schematic.Graphics;
using ArcShapes;
using Cad.PadSymbols;
using CadArcShapes;
using CadGeometry;
using CADClasses;
using CircleShapes;
using Equality;
using Geometry;
using Geometry2;
using Utilities;

namespace GerberImport
{
    public partial class GerberParser
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private SurfaceShape BuildRectangleShape(double width, double height, double holeWidth, double holeHeight, bool roundHole, ItemState state)
        {
            // The shape takes the caller's ItemState as its Layer, and the Bounds change below is
            // made on that same state object, so the caller's layer bounds grow too.
            SurfaceShape shape = new SurfaceShape();
            shape.Layer = state;

            SegmentedCurve region = new SegmentedCurve();
            // The outline starts at the top-left corner and runs clockwise through the four
            // corners back to its start, giving a width by height rectangle centred on the origin.
            region.origin = new MilPoint(-width / 2, height / 2);

            region.AddLineSegment(new MilPoint(-width / 2, height / 2), new MilPoint(width / 2, height / 2), true);
            region.AddLineSegment(new MilPoint(width / 2, height / 2), new MilPoint(width / 2, -height / 2), true);
            region.AddLineSegment(new MilPoint(width / 2, -height / 2), new MilPoint(-width / 2, -height / 2), true);
            region.AddLineSegment(new MilPoint(-width / 2, -height / 2), new MilPoint(-width / 2, height / 2), true);
            shape.Contours.Add(region);

            // Only the outer contour feeds the layer and shape bounds. Any hole contour added
            // later is left out of both.
            shape.Layer.Bounds = GeometryMath.CombineBounds(shape.Layer.Bounds, region.Bounds);
            shape.Bounds = GeometryMath.CombineBounds(shape.Bounds, region.Bounds);
            // A round hole uses holeWidth as its diameter and ignores holeHeight. A single curve
            // segment that starts and ends at (0, holeWidth/2) about the centre (0,0) closes a
            // full circle.
            if (holeWidth > 0 & roundHole)
            {
                region = new SegmentedCurve();
                region.IsHollow = true;
                region.origin = new MilPoint(0, holeWidth / 2);
                region.AddCurveSegment(new MilPoint(0, holeWidth / 2), new MilPoint(0, holeWidth / 2), new MilPoint(0, 0), false, true);
                shape.Contours.Add(region);
            }

            // A rectangular hole needs both sizes to be positive. Its corners are traced top-left,
            // bottom-left, bottom-right, top-right, the reverse of the outer outline's order.
            if (holeWidth > 0 && holeHeight > 0 && !roundHole)
            {
                region = new SegmentedCurve();
                region.IsHollow = true;
                region.origin = new MilPoint(-holeWidth / 2, holeHeight / 2);
                region.AddLineSegment(new MilPoint(-holeWidth / 2, holeHeight / 2), new MilPoint(-holeWidth / 2, -holeHeight / 2), true);
                region.AddLineSegment(new MilPoint(-holeWidth / 2, -holeHeight / 2), new MilPoint(holeWidth / 2, -holeHeight / 2), true);
                region.AddLineSegment(new MilPoint(holeWidth / 2, -holeHeight / 2), new MilPoint(holeWidth / 2, holeHeight / 2), true);
                region.AddLineSegment(new MilPoint(holeWidth / 2, holeHeight / 2), new MilPoint(-holeWidth / 2, holeHeight / 2), true);
                shape.Contours.Add(region);
            }

            // OrientContours runs after every contour is added, so the outer and hollow contours
            // are handled together.
            shape.OrientContours();
            return shape;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private SurfaceShape BuildObroundShape(double diameter, double holeWidth, double holeHeight, bool roundHole, ItemState state)
        {
            SurfaceShape shape = new SurfaceShape();
            shape.Layer = state;

            // The outer contour has two curve segments about the origin, from (0, d/2) to (0,
            // -d/2) and back. Together they close a circle of the given diameter.
            SegmentedCurve region = new SegmentedCurve();
            region.origin = new MilPoint(0, diameter / 2);
            // The last two flags here are true for both halves, while the round-hole circle passes
            // false and then true.
            region.AddCurveSegment(new MilPoint(0, diameter / 2), new MilPoint(0, -diameter / 2), new MilPoint(0, 0), true, true);
            region.AddCurveSegment(new MilPoint(0, -diameter / 2), new MilPoint(0, diameter / 2), new MilPoint(0, 0), true, true);
            shape.Contours.Add(region);
            shape.Layer.Bounds = GeometryMath.CombineBounds(shape.Layer.Bounds, region.Bounds);
            shape.Bounds = GeometryMath.CombineBounds(shape.Bounds, region.Bounds);

            // The hole handling matches BuildRectangleShape: a round hole sized by holeWidth, or a
            // rectangular hole only when both hole sizes are positive.
            if (holeWidth > 0 & roundHole)
            {
                region = new SegmentedCurve();
                region.IsHollow = true;
                region.origin = new MilPoint(0, holeWidth / 2);
                region.AddCurveSegment(new MilPoint(0, holeWidth / 2), new MilPoint(0, holeWidth / 2), new MilPoint(0, 0), false, true);
                shape.Contours.Add(region);
            }
            if (holeWidth > 0 && holeHeight > 0 && !roundHole)
            {
                region = new SegmentedCurve();
                region.IsHollow = true;
                region.origin = new MilPoint(-holeWidth / 2, holeHeight / 2);
                region.AddLineSegment(new MilPoint(-holeWidth / 2, holeHeight / 2), new MilPoint(-holeWidth / 2, -holeHeight / 2), true);
                region.AddLineSegment(new MilPoint(-holeWidth / 2, -holeHeight / 2), new MilPoint(holeWidth / 2, -holeHeight / 2), true);
                region.AddLineSegment(new MilPoint(holeWidth / 2, -holeHeight / 2), new MilPoint(holeWidth / 2, holeHeight / 2), true);
                region.AddLineSegment(new MilPoint(holeWidth / 2, holeHeight / 2), new MilPoint(-holeWidth / 2, holeHeight / 2), true);
                shape.Contours.Add(region);
            }

            shape.OrientContours();
            return shape;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ParseApertureDefinition(string line, ref OutlineBuilder g)
        {
            // Fields are read in order: x, y, outer radius, inner radius, spacing and start angle.
            // The start angle is parsed as a double and then truncated to an int, so 45.9 becomes
            // 45.
            line = line.Replace("AB","");
            PerforatedCircle nMacro = new PerforatedCircle();
            double x= ParseLength(TakeToken(ref line, ','));
            double y= ParseLength(TakeToken(ref line, ','));
            nMacro.OuterRadius = ParseLength(TakeToken(ref line, ','));
            nMacro.InnerRadius = ParseLength(TakeToken(ref line, ','));
            nMacro.Spacing = ParseLength(TakeToken(ref line, ','));
            nMacro.StartAngle = (int)double.Parse(TakeToken(ref line, ','), AppHelper.NumberFormat);
            // The hole count is fixed at 4 and is not read from the line.
            nMacro.HoleCount = 4;
            // The new symbol takes the id one above Observer.MaxId() and must be added to the
            // Observer before the next id is drawn, or two symbols would share an id.
            nMacro.Id = g.Group.Observer.MaxId() + 1;
            nMacro.Kind = Symbol_Type.ths;
            // The symbol's bounds are a square OuterRadius wide, centred on the origin. That width
            // becomes the pad's diameter below.
            nMacro.Bounds = new RectangleD(-nMacro.OuterRadius / 2.0, -nMacro.OuterRadius / 2.0,
                                                  nMacro.OuterRadius, nMacro.OuterRadius);
            g.Group.Observer.Add(nMacro);

            PadSymbol nMPad1 = new PadSymbol();
            nMPad1.GraphicType = Graphic_Type.Pad;
            nMPad1.Layer = g.Group;
            nMPad1.Location.X = x;
            nMPad1.Location.Y = y;
            // The pad points at the symbol only through its id, so the symbol must already be
            // registered under nMacro.Id.
            nMPad1.ApertureIndex = nMacro.Id;
            nMPad1.DarkPolarity = true;

            // RecalculateLocation runs before PadDiameter is set here. ParsePadArray and
            // ParsePolygonPad set the diameter first.
            nMPad1.RecalculateLocation();
            nMPad1.PadDiameter = nMacro.Bounds.Width;

            g.Group.Bounds = GeometryMath.CombineBounds(g.Group.Bounds, nMPad1.Bounds);
            g.Group.Selectables.Add(nMPad1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ParsePadArray(string line, ref OutlineBuilder g)
        {
            line = line.Replace("AB", "");
            // Exactly nine fields are needed: x, y, outer diameter, ring width, gap, ring count,
            // cross width, cross length and rotation. Any other count throws, and the message
            // includes the stripped line.
            string[] fields = line.Split(new char[] { ',' });
            if (fields.Length != 9)
            {
                throw new Exception("Parse of 'THM' failed ---- " + line);
            }

            double x = ParseLength(fields[0]);
            double y = ParseLength(fields[1]);

            double outer_diameter = ParseLength(fields[2]);
            double ring_width = ParseLength(fields[3]);

            double gap = ParseLength(fields[4]);
            int n_rings = int.Parse(fields[5]);
            double cross_width = ParseLength(fields[6]);
            double max_diameter = ParseLength(fields[7]);
            double rotation = double.Parse(fields[8], AppHelper.NumberFormat);

            // The cross length is shortened by the cross pen width and clamped at 0. For example,
            // a length of 50 with a cross width of 10 gives arms 40 long, and a cross width of 60
            // gives 0.
            max_diameter -= cross_width;
            if (max_diameter < 0)
                max_diameter = 0;

            // Two apertures are registered before the loop, one for the ring stroke and one for
            // the cross stroke. Each takes the next id in turn, so crossPen.Id ends up one above
            // ring.Id.
            CircleSymbol ring = new CircleSymbol();
            ring.Size = ring_width;
            ring.Id = g.Group.Observer.MaxId() + 1;
            ring.Kind = Symbol_Type.r;
            ring.Bounds = new RectangleD(-ring.Size / 2.0, -ring.Size / 2.0,
                                                  ring.Size, ring.Size);
            g.Group.Observer.Add(ring);
            CircleSymbol crossPen = new CircleSymbol();
            crossPen.Size = cross_width;
            crossPen.Id = g.Group.Observer.MaxId() + 1;
            crossPen.Kind = Symbol_Type.r;
            crossPen.Bounds = new RectangleD(-crossPen.Size / 2.0, -crossPen.Size / 2.0,
                                                  crossPen.Size, crossPen.Size);
            g.Group.Observer.Add(crossPen);

            for (int n = 0; n < n_rings; n++)
            {
                // Each ring's diameter shrinks by twice the gap plus the ring width. For outer
                // 100, ring 10 and gap 5, the diameters run 90, 60, 30, stopping at n_rings or
                // when the value drops to 0 or below.
                double len = outer_diameter - ring.Size - n * 2 * (gap + ring.Size);
                if (len <= 0)
                    break;
                // When the space left is smaller than the ring width, a solid round pad of
                // diameter len + ring width fills the centre and the loop ends. For example, len 6
                // with ring 10 gives a pad 16 across. Each such pad gets its own new aperture id.
                if (len < ring.Size)
                {
                    CircleSymbol isolationPad = new CircleSymbol();
                    isolationPad.Size = len + ring.Size;
                    isolationPad.Id = g.Group.Observer.MaxId() + 1;
                    isolationPad.Kind = Symbol_Type.r;
                    isolationPad.Bounds = new RectangleD(-isolationPad.Size / 2.0, -isolationPad.Size / 2.0,
                                                          isolationPad.Size, isolationPad.Size);
                    g.Group.Observer.Add(isolationPad);
                    PadSymbol mPad = new PadSymbol();
                    mPad.GraphicType = Graphic_Type.Pad;
                    mPad.Layer = g.Group;
                    mPad.Location.X = x;
                    mPad.Location.Y = y;
                    mPad.ApertureIndex = isolationPad.Id;
                    mPad.DarkPolarity = true;
                    mPad.PadDiameter = isolationPad.Size;
                    mPad.RecalculateLocation();

                    g.Group.Bounds = GeometryMath.CombineBounds(g.Group.Bounds, mPad.Bounds);
                    g.Group.Selectables.Add(mPad);

                    break;
                }

                /*построим дугу*/
                ArcShape macroArc = new ArcShape();
                macroArc.GraphicType = Graphic_Type.Arc;
                macroArc.Layer = g.Group;
                macroArc.IsFlagged = true;
                // The start and end points are the same and the control point is the centre, so
                // the arc is a full circle of diameter len. Stroked with the ring width, the first
                // ring's outer edge lies at len/2 + ring/2, which is 50 for the example above,
                // half the outer diameter.
                macroArc.StartPoint = new MilPoint(x + len / 2, y);
                macroArc.EndPoint = new MilPoint(x + len / 2, y);
                macroArc.ControlPoint = new MilPoint(x, y);
                macroArc.LineWidth = ring.Size;
                macroArc.ToolNumber = ring.Id;
                macroArc.ApertureIndex = ring.Id;
                macroArc.DarkPolarity = true;
                macroArc.Update();
                g.Group.Bounds = GeometryMath.CombineBounds(g.Group.Bounds, macroArc.Bounds);
                g.Group.Selectables.Add(macroArc);
            }


            // Both cross arms are drawn when either the clamped length or the pen width is
            // positive, so a zero-length arm can still be added when only the width is set.
            if (max_diameter > 0 || cross_width > 0)
            {
                SchematicLine macroLine = new SchematicLine();
                macroLine.GraphicType = Graphic_Type.Line;
                macroLine.Layer = g.Group;
                // The arm is built about the origin, rotated, and only then shifted to (x, y).
                // That order keeps the rotation centred on the pad instead of on the origin.
                macroLine.StartPoint = new MilPoint(0, max_diameter / 2);
                macroLine.EndPoint = new MilPoint(0, -max_diameter / 2);
                macroLine.LineWidth = crossPen.Size;
                macroLine.ToolNumber = crossPen.Id;
                macroLine.ApertureIndex = crossPen.Id;
                macroLine.DarkPolarity = true;
                if (rotation != 0)  macroLine.Rotate(rotation);
                macroLine.StartPoint.X += x;
                macroLine.StartPoint.Y += y;
                macroLine.EndPoint.X += x;
                macroLine.EndPoint.Y += y;
                // The bounds are worked out after the shift, with half the pen width as padding,
                // so they describe the final placed stroke.
                macroLine.Bounds = GeometryMath.GetLineBounds(macroLine.StartPoint, macroLine.EndPoint, macroLine.LineWidth / 2);
                g.Group.Bounds = GeometryMath.CombineBounds(g.Group.Bounds, macroLine.Bounds);
                g.Group.Selectables.Add(macroLine);


                SchematicLine macroLine2 = new SchematicLine();
                macroLine2.GraphicType = Graphic_Type.Line;
                macroLine2.Layer = g.Group;
                // The second arm is horizontal and goes through the same rotate-then-shift steps,
                // so the two arms stay at right angles after rotation.
                macroLine2.StartPoint = new MilPoint(max_diameter / 2, 0);
                macroLine2.EndPoint = new MilPoint(-max_diameter / 2, 0);
                macroLine2.LineWidth = crossPen.Size;
                macroLine2.ToolNumber = crossPen.Id;
                macroLine2.ApertureIndex = crossPen.Id;
                macroLine2.DarkPolarity = true;
                if (rotation != 0)  macroLine2.Rotate(rotation);
                macroLine2.StartPoint.X += x;
                macroLine2.StartPoint.Y += y;
                macroLine2.EndPoint.X += x;
                macroLine2.EndPoint.Y += y;
                macroLine2.Bounds = GeometryMath.GetLineBounds(macroLine2.StartPoint, macroLine2.EndPoint, macroLine2.LineWidth / 2);
                g.Group.Bounds = GeometryMath.CombineBounds(g.Group.Bounds, macroLine2.Bounds);
                g.Group.Selectables.Add(macroLine2);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ParseRotatedPad(string line, ref OutlineBuilder g)
        {
            line = line.Replace("AB", "");
            // The first field is the polarity code, read as an integer. The fields after it are
            // the aperture diameter, x, y and an optional angle.
            int x = int.Parse(TakeToken(ref line,','));
            CircleSymbol aperture = new CircleSymbol();
            aperture.Size = ParseLength(TakeToken(ref line, ','));

            aperture.Id = g.Group.Observer.MaxId() + 1;
            aperture.Kind = Symbol_Type.r;
            aperture.Bounds = new RectangleD(-aperture.Size / 2.0, -aperture.Size / 2.0,
                                                  aperture.Size, aperture.Size);
            g.Group.Observer.Add(aperture);

            PadSymbol pad = new PadSymbol();
            pad.GraphicType = Graphic_Type.Pad;
            pad.Layer = g.Group;
            pad.Location.X = ParseLength(TakeToken(ref line, ','));
            pad.Location.Y = ParseLength(TakeToken(ref line, ','));

            double grad = 0;
            // The angle is read only if text is left after y. If it fails to parse, the angle is 0
            // and the location is left as it is.
            if (line.Length > 0)
            {
                if (!double.TryParse(TakeToken(ref line, ','), System.Globalization.NumberStyles.Float, AppHelper.NumberFormat, out grad))
                    grad = 0;
                else
                    pad.Location = GeometryMath.Rotate(pad.Location, grad);
            }


            pad.ApertureIndex = aperture.Id;
            // Code 0 gives a clear pad and any other value gives a dark one. Code 2 then overrides
            // this to the opposite of isReady.
            pad.DarkPolarity = (x == 0) ? false : true;
            if (x == 2)
            {
                pad.DarkPolarity = !isReady;
            }


            // The location is recalculated before the diameter is assigned from the aperture size,
            // in the same order as in ParseApertureDefinition.
            pad.RecalculateLocation();
            pad.PadDiameter = aperture.Size;
            g.Group.Bounds = GeometryMath.CombineBounds(g.Group.Bounds, pad.Bounds);
            g.Group.Selectables.Add(pad);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ParsePolygonPad(string line, ref OutlineBuilder g)
        {
            line = line.Replace("AB", "");
            // The fields are read in order: polarity code, width, height, centre x, centre y and
            // rotation. Each call takes the next comma-separated token.
            int clearPolarity= int.Parse(TakeToken(ref line, ',')); //clear or dark polarity shape
            double width = ParseLength(TakeToken(ref line, ','));
            double height = ParseLength(TakeToken(ref line, ','));
            double position_x = ParseLength(TakeToken(ref line, ',')); //x of the shape origin
            double position_y = ParseLength(TakeToken(ref line, ',')); //y of the shape origin
            double rotation = 0;
            // If the rotation is not a number, a message naming the group is logged and the
            // rectangle is built unrotated instead of the parse failing.
            if (!double.TryParse(TakeToken(ref line, ','), System.Globalization.NumberStyles.Float, AppHelper.NumberFormat, out rotation))
            {
                Log.AppendLine("Invalid AD macro rotation, setting 0 deg for D" + g.GroupName);
                rotation = 0;
            }


            // The corners go top-left, top-right, bottom-right, bottom-left around the given
            // centre. For example, a 20 by 10 pad at (5,5) spans x 0 to 10 and y 0 to 10.
            MilPoint[] pts = new MilPoint[4];
            pts[0].X = position_x - width / 2.0;
            pts[0].Y = position_y + height / 2.0;
            pts[1].X = position_x + width / 2.0;
            pts[1].Y = position_y + height / 2.0;
            pts[2].X = position_x + width / 2.0;
            pts[2].Y = position_y - height / 2.0;
            pts[3].X = position_x - width / 2.0;
            pts[3].Y = position_y - height / 2.0;

            // The rotation is not applied here; it is passed to BuildPolygonShape along with the
            // corners.
            SurfaceShape mPad = BuildPolygonShape(pts, g.Group, rotation);
            mPad.DarkPolarity = (clearPolarity == 0) ? false : true;
            //Если поларность инверт ТО
            if (clearPolarity == 2)
            {
                mPad.DarkPolarity = !isReady;
            }
            // The group bounds grow from mPad.Bounds as returned by BuildPolygonShape. No aperture
            // symbol is registered for this surface.
            g.Group.Bounds = GeometryMath.CombineBounds(g.Group.Bounds, mPad.Bounds);
            g.Group.Selectables.Add(mPad);
        }

    }
}
