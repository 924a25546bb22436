/*
 * Converts Gerber region blocks into filled surface shapes measured in thousandths of an inch.
 * ParseRegion reads command lines from an enumerator until an M02 line. Along the way it updates
 * the shared Options state (interpolation, aperture on/off, units, quadrant mode, previous and
 * current position) and adds line segments, or arc segments through ProcessArc, to the current
 * contour. A D03 or the end of input closes the contour back to its origin and adds it to the
 * surface, which is then split, oriented and passed to AddPatternToJob. Arcs whose quadrant mode
 * is still undecided are kept in pendingRegions, so ResetPendingArcs can take them back out of
 * their curves if single-quadrant mode wins.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Collections;

using CircleShapes;
using App.Geometry;
using Utilities;
using CadGeometry;
using App.Schematic.Graphics;
using CadArcShapes;
using Geometry2;
using App.Shapes;

namespace GerberImport
{
    //  This public class performs the conversion of GERBER data to vectors
    //  For details, refer to the GERBER FORMAT SPECIFICATION Rev 5.7 from Ucamco
    public partial class GerberParser
    {
        /// <summary>
        /// Turns the move from the previous to the current position into an ArcShape on
        /// current_obj, but only while the aperture is ON; otherwise nothing is drawn and the
        /// previous position is left unchanged. The arc centre is worked out both ways,
        /// multi-quadrant (signed I/J added to the start) and single-quadrant (unsigned I/J with
        /// signs taken from the chord direction). When the mode is unknown, the centre that lies
        /// nearer to equidistant from both endpoints decides the mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessArc(string command, SegmentedCurve current_obj)
        {
            bool setClockWise = true;
            // Only CW_CIRCULAR counts as clockwise; every other interpolation value, CCW included,
            // leaves this false.
            if (Options.interpolation == InputFilter.interpolation_t.CW_CIRCULAR) setClockWise = true;
            else setClockWise = false;
            if (Options.apertureState == InputFilter.aperture_state_t.ON)
            {
                ArcShape drawLine = new ArcShape();
                drawLine.Layer = Document.Group;
                drawLine.ApertureIndex = -1;
                drawLine.StartPoint = new MilPoint(Options.PreviousX, Options.PreviousY);
                drawLine.EndPoint = new MilPoint(Options.CurrentX, Options.CurrentY);
                if (Options.ArcOffsetI < 0.0 || Options.ArcOffsetJ < 0.0) Options.multiquadrant = InputFilter.multiquadrant_t.ON;

                MilPoint point = MilPoint.Origin;//store the multi-quadrant center of arc here.
                MilPoint linePt = MilPoint.Origin; //Store the single-quadrant center of arc here.
                if (Options.multiquadrant == InputFilter.multiquadrant_t.ON || Options.multiquadrant == InputFilter.multiquadrant_t.unknown)
                {
                    point = new MilPoint(Options.PreviousX + Options.ArcOffsetI, Options.PreviousY + Options.ArcOffsetJ);
                }
                if (Options.multiquadrant == InputFilter.multiquadrant_t.OFF || Options.multiquadrant == InputFilter.multiquadrant_t.unknown)
                {
                    double I = Options.ArcOffsetI;
                    double J = Options.ArcOffsetJ;

                    // For counter-clockwise arcs the offsets are negated, so the same
                    // chord-direction table below gives the centre on the other side.
                    if (!setClockWise)
                    {
                        I = -I;
                        J = -J;
                    }
                    // Example: start (0,10), end (10,0), clockwise, I=0, J=10. The second branch
                    // applies (start X <= end X and start Y >= end Y), giving centre (0-0, 10-10)
                    // = (0,0), which is 10 from both ends.
                    if (drawLine.StartPoint.X >= drawLine.EndPoint.X && drawLine.StartPoint.Y <= drawLine.EndPoint.Y)
                        linePt = new MilPoint(Options.PreviousX + I, Options.PreviousY + J);
                    else if (drawLine.StartPoint.X <= drawLine.EndPoint.X && drawLine.StartPoint.Y >= drawLine.EndPoint.Y)
                        linePt = new MilPoint(Options.PreviousX - I, Options.PreviousY - J);
                    else if (drawLine.StartPoint.X > drawLine.EndPoint.X && drawLine.StartPoint.Y > drawLine.EndPoint.Y)
                        linePt = new MilPoint(Options.PreviousX - I, Options.PreviousY + J);
                    else if (drawLine.StartPoint.X < drawLine.EndPoint.X && drawLine.StartPoint.Y < drawLine.EndPoint.Y)
                        linePt = new MilPoint(Options.PreviousX + I, Options.PreviousY - J);
                    else
                        linePt = new MilPoint(Options.PreviousX - Options.ArcOffsetI, Options.PreviousY + Options.ArcOffsetJ);

                    // Equal start and end points make a full circle, which is only meaningful in
                    // multi-quadrant mode. In OFF mode the arc is dropped after the position
                    // advances. In unknown mode it is recorded as pending with the multi-quadrant
                    // centre and still drawn below.
                    if (drawLine.StartPoint == drawLine.EndPoint)
                    {
                        Options.PreviousX = Options.CurrentX;
                        Options.PreviousY = Options.CurrentY;

                        if (Options.multiquadrant == InputFilter.multiquadrant_t.unknown) //single quadrants cannot be speculated in this way
                        {
                            drawLine.ControlPoint = point;//I, J center is stored here
                            pendingRegions.Add(drawLine, current_obj);
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                if (Options.multiquadrant == InputFilter.multiquadrant_t.unknown)
                {
                    // a1 and a2 measure how far each candidate centre is from being equidistant to
                    // both endpoints. In the example above, point = (0,20) gives |10 - 22.36| =
                    // 12.36 and linePt gives 0, so single-quadrant wins. ResetPendingArcs then
                    // switches to OFF and withdraws earlier speculative arcs. A tie leaves the
                    // mode unknown.
                    double a1 = Math.Abs(Equality.GeometryMath.Distance(point, drawLine.StartPoint) - Equality.GeometryMath.Distance(point, drawLine.EndPoint));
                    double a2 = Math.Abs(Equality.GeometryMath.Distance(linePt, drawLine.StartPoint) - Equality.GeometryMath.Distance(linePt, drawLine.EndPoint));
                    if (a2 != a1)
                    {
                        if (a1 < a2) Options.multiquadrant = InputFilter.multiquadrant_t.ON;
                        else ResetPendingArcs();
                    }
                }

                if (Options.multiquadrant == InputFilter.multiquadrant_t.OFF)
                {
                    drawLine.ControlPoint = linePt;
                }
                else
                {
                    drawLine.ControlPoint = point;
                }
                // The clockwise flag is stored in IsMirrored; UpdateArcParameters then derives
                // radius and angles from the endpoints and centre.
                drawLine.IsMirrored = setClockWise;
                drawLine.DarkPolarity = isReady;
                drawLine.UpdateArcParameters();
                MilPoint p3 = drawLine.CalculateControlPoint();

                // Consistency check: if the control point recomputed from the arc differs from the
                // chosen centre by more than 5% of the radius (0.5 for radius 10), or the radius
                // is zero, the control point is rebuilt and the arc parameters recomputed. The
                // outcome is written to the log.
                if (drawLine.Radius == 0.0 || Equality.GeometryMath.RoundedDistance(p3, drawLine.ControlPoint) > drawLine.Radius * 0.05)
                {
                    drawLine.RecomputeControlPoint();
                    Log.AppendLine("Drawline Check Error! Success? " + drawLine.ControlPoint.X + " - " + drawLine.ControlPoint.Y);
                    drawLine.UpdateArcParameters();
                }

                drawLine.Level = 0;
                drawLine.LineWidth = 0.0;
                // Bounds are taken after any correction, so the curve's combined bounds match the
                // final arc.
                drawLine.Bounds = drawLine.GetBounds();
                current_obj.Bounds = Equality.GeometryMath.CombineBounds(current_obj.Bounds, drawLine.Bounds);

                current_obj.segments.Add(drawLine);
                // Advancing the previous position makes the next segment start where this arc
                // ended.
                Options.PreviousX = Options.CurrentX;
                Options.PreviousY = Options.CurrentY;
            }
        }

        /// <summary>
        /// Undoes speculative multi-quadrant arcs: it sets the mode to OFF and removes every arc in
        /// pendingRegions from the curve it was added to. A curve left with no segments is also
        /// removed from its layer's selectable objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetPendingArcs()
        {
            Options.multiquadrant = InputFilter.multiquadrant_t.OFF;

            //remove the potential multi-quadrant arcs from the curves they're associated with

            Dictionary<ArcShape, SegmentedCurve>.KeyCollection keyColl = pendingRegions.Keys;
            foreach (ArcShape line in keyColl)
            {
                SegmentedCurve so = pendingRegions[line];
                so.segments.Remove(line);
                if (so.segments.Count == 0)
                {
                    so.Layer.Selectables.Remove(so);
                }
            }
        }



        /// <summary>
        /// Reads one region from the enumerator, starting at the line after the current one and
        /// stopping at a line beginning with M02. The loop advances the enumerator only in the
        /// branches that call MoveNext. Lines cleared to empty are skipped by the length check on
        /// the next pass. The result is one SurfaceShape, possibly split into several, handed to
        /// AddPatternToJob.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ParseRegion(ref IEnumerator lines)
        {
            SurfaceShape current_obj = new SurfaceShape();
            current_obj.Layer = Document.Group;
            lines.MoveNext();
            string a = lines.Current.ToString();

            SegmentedCurve s = new SegmentedCurve();
            s.Layer = Document.Group;
            s.IsHollow = false;
            // needsOrigin means the next drawing move must first record the contour origin. It is
            // set again whenever a contour is closed.
            bool needsOrigin = true;
            while (!a.StartsWith("M02"))
            {
                // Empty lines, including those blanked after an aperture selection, only advance
                // the enumerator.
                if (a.Length < 1)
                {
                    lines.MoveNext();
                    a = lines.Current.ToString();
                    continue;
                }
                // An aperture selection line such as "G54D10" has no D01/D03 suffix. The text
                // after the first 'D' ("10") becomes the aperture number, which is mapped through
                // ObjectsByCode when a mapping exists.
                if (a.StartsWith("G54") | a.StartsWith("G01"))
                {
                    if (!a.EndsWith("D01") && !a.EndsWith("D1") && !a.EndsWith("D03") && !a.EndsWith("D3"))
                    {
                        a = a.Substring(a.IndexOf('D') + 1);
                        Options.lastUsedAperture = int.Parse(a);
                        if (ObjectsByCode.ContainsKey(Options.lastUsedAperture))
                        {
                            Options.lastUsedAperture = (int)ObjectsByCode[Options.lastUsedAperture];
                        }

                        // If the aperture id is not registered yet, a round symbol of size 1.0
                        // centred on the origin is added so the id resolves.
                        if (!Document.Group.Observer.ContainsId(Options.lastUsedAperture))
                        {
                            CircleSymbol symbol = new CircleSymbol();
                            symbol.Size = 1.0;
                            symbol.Id = Options.lastUsedAperture;
                            symbol.Kind = CADClasses.Symbol_Type.r;
                            symbol.Bounds = Equality.GeometryMath.CreateRectangle(-symbol.Size / 2, -symbol.Size / 2, symbol.Size, symbol.Size);
                            Document.Group.Observer.Add(symbol);
                        }
                        a = "";
                        continue;
                    }
                }
                //X or Y without I and J is a linear move.
                if (a.IndexOf('X') >= 0 || a.IndexOf('Y') >= 0)
                {
                    if (a.IndexOf('I') < 0 && a.IndexOf('J') < 0) Options.interpolation = InputFilter.interpolation_t.LINEARx1;
                }

                if (a.EndsWith("D01") || a.EndsWith("D1"))
                {
                    Options.apertureState = InputFilter.aperture_state_t.ON;
                    // Only a bare "D01" line is parsed here; D01 lines with coordinates are parsed
                    // in the branch further down.
                    if (a.Trim() == "D01")
                        ParseCoordinates(a);
                }
                else if (a.EndsWith("D03") | a.EndsWith("D3"))
                {
                    Options.apertureState = InputFilter.aperture_state_t.OFF;
                    // D03 ends the current contour. If its last segment does not end at the
                    // recorded origin, a closing line is added, and the contour joins the surface.
                    // A fresh curve is started and the next drawing move records a new origin.
                    if (s.segments.Count > 0)
                    {
                        Board.Primitive tmp_line = (Board.Primitive)(s.segments[s.segments.Count - 1]);
                        if (tmp_line is SchematicLine && ((SchematicLine)tmp_line).EndPoint != s.origin)
                            s.AddLineSegment(((SchematicLine)tmp_line).EndPoint, s.origin, true);
                        else if (tmp_line is ArcShape && ((ArcShape)tmp_line).EndPoint != s.origin)
                            s.AddLineSegment(((ArcShape)tmp_line).EndPoint, s.origin, true);
                        current_obj.Bounds = Equality.GeometryMath.CombineBounds(current_obj.Bounds, s.Bounds);
                        current_obj.Contours.Add(s);
                        current_obj.DarkPolarity = isReady;
                        needsOrigin = true;
                        s = new SegmentedCurve();
                    }
                }

                if (a.StartsWith("G36"))
                {
                    // G36 clears any pending speculative arcs and forces single-quadrant mode; G37
                    // forces multi-quadrant mode.
                    ResetPendingArcs();
                    lines.MoveNext();
                    a = lines.Current.ToString();
                }
                else if (a.StartsWith("G37"))
                {
                    Options.multiquadrant = InputFilter.multiquadrant_t.ON;
                    lines.MoveNext();
                    a = lines.Current.ToString();
                }
                else if (a.StartsWith("MOIN"))
                {
                    Options.Units = InputFilter.unit_t.INCH;
                    lines.MoveNext();
                    a = lines.Current.ToString();
                }
                else if (a.StartsWith("MOMM"))
                {
                    Options.Units = InputFilter.unit_t.MM;
                    lines.MoveNext();
                    a = lines.Current.ToString();
                }
                else
                {
                    // A G-code prefix fused to an X coordinate sets the interpolation and is
                    // stripped, so the remaining "X..." text goes to ParseCoordinates. G54 and G01
                    // mean linear, G55 and G02 clockwise, G56 and G03 counter-clockwise.
                    if (a.StartsWith("G54X"))
                    {
                        Options.interpolation = InputFilter.interpolation_t.LINEARx1;
                        a = a.Replace("G54X", "X");
                        if (a.Length < 1) { continue; }
                    }
                    if (a.StartsWith("G55X"))
                    {
                        Options.interpolation = InputFilter.interpolation_t.CW_CIRCULAR;
                        a = a.Replace("G55X", "X");
                        if (a.Length < 1) { continue; }
                    }
                    if (a.StartsWith("G56X"))
                    {
                        Options.interpolation = InputFilter.interpolation_t.CCW_CIRCULAR;
                        a = a.Replace("G56X", "X");
                        if (a.Length < 1) { continue; }
                    }
                    if (a.StartsWith("G01X"))
                    {
                        Options.interpolation = InputFilter.interpolation_t.LINEARx1;
                        a = a.Replace("G01X", "X");
                        if (a.Length < 1) { continue; }
                    }
                    if (a.StartsWith("G02X"))
                    {
                        Options.interpolation = InputFilter.interpolation_t.CW_CIRCULAR;
                        a = a.Replace("G02X", "X");
                        if (a.Length < 1) { continue; }
                    }
                    if (a.StartsWith("G03X"))
                    {
                        Options.interpolation = InputFilter.interpolation_t.CCW_CIRCULAR;
                        a = a.Replace("G03X", "X");
                        if (a.Length < 1) { continue; }
                    }

                    // A coordinate parse failure is only logged; the loop keeps processing with
                    // whatever position Options already holds.
                    try
                    {
                        if (a.StartsWith("G01") | a.StartsWith("X") | a.StartsWith("Y") | a.StartsWith("G54") | a.StartsWith("G55")) ParseCoordinates(a);
                    }
                    catch (Exception ex)
                    {
                        Log.Append("Error in " + ex.ToString());
                        Log.AppendLine();
                    }

                    // The origin is the previous position at the first move made with the aperture
                    // ON, which is the start point of the contour's first segment.
                    if (needsOrigin && Options.apertureState == InputFilter.aperture_state_t.ON)
                    {
                        s.origin.X = Options.PreviousX;
                        s.origin.Y = Options.PreviousY;
                        needsOrigin = false;
                    }
                    // For arcs, ProcessArc builds and adds the segment; the enumerator is advanced
                    // here in either branch.
                    if (Options.interpolation == InputFilter.interpolation_t.CW_CIRCULAR | Options.interpolation == InputFilter.interpolation_t.CCW_CIRCULAR)
                    {
                        ProcessArc(a, s);
                        lines.MoveNext();
                        a = lines.Current.ToString();
                    }
                    else
                    {
                        if (Options.apertureState == InputFilter.aperture_state_t.ON)
                        {
                            // Zero-length linear moves are skipped, and only lines drawn with the
                            // aperture ON become segments. Each line also widens both the curve's
                            // and the document group's bounds.
                            if (Options.PreviousX != Options.CurrentX || Options.PreviousY != Options.CurrentY)
                            {
                                SchematicLine tmp_line = new SchematicLine();
                                tmp_line.StartPoint = new MilPoint(Options.PreviousX, Options.PreviousY);
                                tmp_line.EndPoint = new MilPoint(Options.CurrentX, Options.CurrentY);
                                s.Bounds = Equality.GeometryMath.CombineBounds(s.Bounds, Equality.GeometryMath.RectangleFromPoints(tmp_line.StartPoint.X, tmp_line.StartPoint.Y, tmp_line.EndPoint.X, tmp_line.EndPoint.Y));
                                Document.Group.Bounds = Equality.GeometryMath.CombineBounds(Document.Group.Bounds, s.Bounds);
                                s.segments.Add(tmp_line);
                            }
                        }
                        lines.MoveNext();
                        a = lines.Current.ToString();
                    }
                }
            } //while
            // A contour still open when M02 arrives is closed and kept the same way a D03 would
            // close it.
            if (s.segments.Count > 0)
            {
                // Same closing step as for D03, but needsOrigin is not reset because parsing ends
                // here.
                Board.Primitive tmp_line = (Board.Primitive)(s.segments[s.segments.Count - 1]);
                if (tmp_line is SchematicLine && ((SchematicLine)tmp_line).EndPoint != s.origin)
                    s.AddLineSegment(((SchematicLine)tmp_line).EndPoint, s.origin, true);
                else if (tmp_line is ArcShape && ((ArcShape)tmp_line).EndPoint != s.origin)
                    s.AddLineSegment(((ArcShape)tmp_line).EndPoint, s.origin, true);
                current_obj.Bounds = Equality.GeometryMath.CombineBounds(current_obj.Bounds, s.Bounds);
                current_obj.Contours.Add(s);
            }
            // Several contours are split into separate surfaces; a single contour is used as it
            // is. An exception from OrientContours is ignored, and that surface is still added to
            // the job.
            if (current_obj.Contours.Count > 0)
            {
                current_obj.DarkPolarity = isReady;
                List<SurfaceShape> list_of_shapes = new List<SurfaceShape>();
                if (current_obj.Contours.Count > 1)
                    list_of_shapes = current_obj.SplitIntoSurfaces(false);
                else list_of_shapes.Add(current_obj);

                foreach (SurfaceShape so in list_of_shapes)
                {
                    try
                    {
                        so.OrientContours();
                    }
                    catch (Exception)
                    {
                    }
                    AddPatternToJob(so, Document);
                }
            }
        }

        /// <summary>
        /// Counts digits only: "-123" and "+123" give 3, "123" gives 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetSignAdjustedLength(string str)
        {
            if (str.StartsWith("-") || str.StartsWith("+"))
            {
                return str.Length - 1;// the sign is not counted as a digit.
            }

            return str.Length;
        }
        /// <summary>
        /// This method converts one coordinate value to thousandths of an inch,
        /// honouring the zero omission format, the digit counts and the units.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double ParseCoordinate(string strIG)
        {
            if (strIG.Length < 1)  // such as coordinate data is "D03*" only 
            {
                return 0.0f;
            }

            if (strIG.Contains(".") || Options.OmitZeros == InputFilter.omit_zeros_t.EXPLICIT)
            {
                // The decimal point is inserted only when the length equals the digit count
                // exactly, or that count plus one for a sign; other lengths are parsed unchanged.
                if (!strIG.Contains("."))
                {
                    if (strIG.Length == IntegerDigits + FractionDigits) //no sign.
                        strIG = strIG.Insert(IntegerDigits, ".");
                    else if (strIG.Length == IntegerDigits + FractionDigits + 1)//with sign.
                        strIG = strIG.Insert(IntegerDigits + 1, ".");
                }

                double inches_IG = double.Parse(strIG, AppHelper.NumberFormat);
                if (Options.Units == InputFilter.unit_t.MM)
                    inches_IG = inches_IG / 25.4f;

                return inches_IG * 1000;
            }
            // Leading zeros omitted: the value is an integer count of the last fraction digit.
            // "12345" with 4 fraction digits gives 1.2345 inches, giving 1234.5.
            if (Options.OmitZeros == InputFilter.omit_zeros_t.LEADING)
            {
                double d = double.Parse(strIG, AppHelper.NumberFormat);
                if (Options.Units == InputFilter.unit_t.MM)
                    d = d / 25.4f;
                return d / (double)Math.Pow(10, FractionDigits) * 1000;
            }
            // Trailing zeros omitted: the digits are padded right with zeros to the full width
            // before scaling. "12" with 2+4 digits becomes "120000", giving 12 inches, giving
            // 12000. "-12" pads the same way to "-120000" because the sign is not counted.
            if (Options.OmitZeros == InputFilter.omit_zeros_t.TRAILING)
            {
                int i = GetSignAdjustedLength(strIG);
                if (i < (IntegerDigits + FractionDigits))
                {
                    for (int x = i; x < (IntegerDigits + FractionDigits); x++)
                        strIG += "0";
                }
                double inches = double.Parse(strIG, AppHelper.NumberFormat);
                if (Options.Units == InputFilter.unit_t.MM)
                    inches = inches / 25.4f;
                return inches / (double)Math.Pow(10, FractionDigits) * 1000;
            }
            // Any other zero-omission setting yields 0 for a non-empty string.
            return 0.0f;
        }
    }
}
