/*
 * Walks the command lines in `commandLines` in order and turns each line into changes on the
 * shared `Options`, and into pads, lines and arcs added to `Document` through `AddPatternToJob`.
 * Each line goes through an inner loop. The loop strips one recognised prefix, updates `Options`
 * or `isReady`, and looks again at what is left. It stops when the text is empty, when the line is
 * handed to `ProcessCommand` or `ParseRegion`, or when it reaches the coordinate block. In that
 * block, `ParseCoordinates` reads the text. The shape that is built depends on the interpolation
 * mode, aperture state and arc offsets set at that moment, so the order of mode prefixes within a
 * line matters. `PreviousX`/`PreviousY` hold the position from before the line and
 * `CurrentX`/`CurrentY` the new one, while `lastUsedAperture` picks the symbol whose diameter sets
 * pad and stroke widths.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using CADClasses;
using FloatingLib;
using Utilities;
using Geometry2;

namespace GerberImport
{
    public partial class GerberParser
    {
		/// <summary>
		/// `NoInlining` tells the JIT never to inline this method, so it keeps its own frame in
		/// stack traces.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ImportLines()
        {
			
            // The maximum is one above the line count. `commandCount` is a field and is not reset
            // here, so progress continues from whatever value it already holds.
            AppHelper.MainWindow.progressBar.Maximum = commandLines.Count + 1;
            AppHelper.MainWindow.progressBar.Visible = true;
            // These `Options` are reset on each call. `multiquadrant`, `Units`, `CoordinateMode`,
            // `interpolation` and `apertureState` are not reset here, so their values carry over
            // from earlier use of `Options`.
            Options.armFP = true; Options.armFL = true;
            Options.scale = 1; Options.deltaScale = 1;
            Options.ScaleX = 1; Options.ScaleY = 1;
            Options.midX = 0; Options.midY = 0;
            Options.compactExp = false; Options.absoluteConv = false;
            Options.exponent = 0; Options.modifier = 1;
            Options.apertureCaptionLocation = 1;
            Options.OriginX = 0; Options.OriginY = 0;
            // `Double.MinValue` means no position is known yet. The flash check further down tests
            // for it before drawing a pad at the current point.
            Options.CurrentX = Options.CurrentY = Double.MinValue;
            // A value of -1 means no aperture has been selected yet. The flash check tests for it
            // as well.
            Options.lastUsedAperture = -1;
            string data = "";
            bool stopParsing = false;

            // This is the non-generic enumerator, and it is passed by `ref` to `ProcessCommand`
            // and `ParseRegion`. Any lines they consume from it are not seen again by this loop.
            IEnumerator gerberLine = commandLines.GetEnumerator();
            while (gerberLine.MoveNext())
            {
                try
                {
                    // The bar is refreshed once every 100 commands, when the count before the
                    // increment is 10, 110, 210 and so on. This keeps UI work off most lines.
                    if (commandCount % 100 == 10)
                    {
                        AppHelper.MainWindow.progressBar.Value = commandCount;
                        AppHelper.MainWindow.progressBar.Invalidate();
                    }
                    commandCount++;
                    data = gerberLine.Current.ToString();
                    bool applyModifiersToAperture;
                    // Each pass either strips a handled prefix and continues with the remaining
                    // text, or breaks to end the line. Several mode prefixes on one line are
                    // handled left to right in this way.
                    while (true)
                    {
                        // `lastCommand` is updated on every pass, so the error text thrown at the
                        // bottom shows the part of the line that was being handled when the
                        // failure happened, not the whole original line.
                        lastCommand = data;
                        applyModifiersToAperture = false;
                        if (data.Length == 0)
                            break;

                        // Lines starting with either of these two prefixes are skipped entirely.
                        if (data.StartsWith(Resources2.StringTable.Get(16740)) || data.StartsWith(Resources2.StringTable.Get(16750)))
                            break;

                        // When `ProcessCommand` returns true, it has handled the line and nothing
                        // below runs for it. This call comes before the stop check, so it sees the
                        // stop markers first.
                        if (ProcessCommand(ref gerberLine)) break;

                        // Two prefix matches and one exact match end the import. `stopParsing`
                        // makes the outer loop exit after this line, and any remaining lines are
                        // not read.
                        if (data.StartsWith(Resources2.StringTable.Get(15572))
                            || data.StartsWith(Resources2.StringTable.Get(14808))
                            || data == Resources2.StringTable.Get(16758))
                        {
                            stopParsing = true;
                            break;
                        }

                        // The position is saved before any coordinates are parsed. Lines and arcs
                        // use it as their start point, and the coordinate error handler restores
                        // it.
                        Options.PreviousX = Options.CurrentX;
                        Options.PreviousY = Options.CurrentY;

                        // `Replace` removes every occurrence of this token, not only the leading
                        // one. There is no `continue`, so the shortened text goes on through the
                        // checks below in the same pass.
                        if(data.StartsWith(Resources2.StringTable.Get(16766)))
                            data = data.Replace(Resources2.StringTable.Get(16766), "");

                        // `isReady` becomes the `DarkPolarity` of every later shape. Any text
                        // after this prefix is dropped.
                        if (data.StartsWith(Resources2.StringTable.Get(16776)))
                        {
                            isReady = true;
                            break;
                        }
                        if (data.StartsWith(Resources2.StringTable.Get(16788)))
                        {
                            isReady = false;
                            break;
                        }

                        // This handles aperture selection. The digits right after the marker form
                        // the code, and everything from the first non-digit on is kept in `afterD`
                        // for reprocessing. For example, a remainder of "12X5" gives `newData`
                        // "12" and `afterD` "X5".
                        if (data.StartsWith(Resources2.StringTable.Get(16800)) || data.StartsWith(Resources2.StringTable.Get(16734)))
                        {
                            string newData = "";
                            string afterD = "";
                            bool commaFound = false;
                            // If the 16734 marker is absent, which can happen when only the 16800
                            // prefix matched, `IndexOf` gives -1, so the substring starts at index
                            // 0 and the whole text is scanned.
                            string substring = data.Substring(data.IndexOf(Resources2.StringTable.Get(16734)) + 1);
                            for (int i = 0; i < substring.Length; i++)
                            {
                                char c = substring[i];
                                // Once a non-digit has been seen, `commaFound` stays true, so
                                // later digits go to `afterD` and not into the code.
                                if (Char.IsDigit(c) && commaFound == false) newData += c;
                                else
                                {
                                    commaFound = true;
                                    afterD += c;
                                }
                            }

                            if (newData.Length > 0)
                            {
                                int dCode = -1;
                                // A digit run that cannot be parsed as an `int`, for example one
                                // too long for `Int32`, ends handling of the line without logging.
                                if (int.TryParse(newData, out dCode) == false) break;
                                // Codes above 3 always select an aperture. Codes 0 to 3 select one
                                // only with the 16800 prefix. Otherwise the text falls through
                                // unchanged to the checks below.
                                if (dCode > 3 || data.StartsWith(Resources2.StringTable.Get(16800)))
                                {
                                    data = newData;
                                    Options.lastUsedAperture = dCode;
                                    // `ObjectsByCode` can map the file's code to a different
                                    // symbol id. The mapped id then replaces the code as the
                                    // current aperture.
                                    if (ObjectsByCode.ContainsKey(Options.lastUsedAperture)) Options.lastUsedAperture = (int)ObjectsByCode[Options.lastUsedAperture];
                                    // If no symbol exists for the id, a round symbol of size 1 is
                                    // registered. Its bounds run from (-0.5, -0.5) with width and
                                    // height 1, so later diameter lookups for this id have a
                                    // symbol to read.
                                    if (!Document.Group.Observer.ContainsId(Options.lastUsedAperture))
                                    {
                                        CircleShapes.CircleSymbol symbol = new CircleShapes.CircleSymbol();
                                        symbol.Size = 1;
                                        symbol.Id = Options.lastUsedAperture;
                                        symbol.Kind = Symbol_Type.r;
                                        symbol.Bounds = Equality.GeometryMath.CreateRectangle(-symbol.Size / 2, -symbol.Size / 2, symbol.Size, symbol.Size);
                                        Document.Group.Observer.Add(symbol);
                                    }
                                    // The text after the code is reprocessed from the top of the
                                    // inner loop. An empty remainder ends the line.
                                    data = afterD;
                                    if (data.Length == 0)
                                        break;
                                    continue;
                                }
                            }
                        }

                        if (data.StartsWith(Resources2.StringTable.Get(16810)))
                        {
                            // `ParseRegion` takes over the rest of the line and may read further
                            // lines through the shared enumerator.
                            ParseRegion(ref gerberLine);
                            break;
                        }

                        if (data.StartsWith(Resources2.StringTable.Get(16820)))
                        {
                            // `ResetPendingArcs` runs before the token is stripped. Any text after
                            // it is then handled in the next pass.
                            ResetPendingArcs();
                            data = data.Replace(Resources2.StringTable.Get(16820), "");
                            if (data.Length == 0) break;
                            continue;
                        }

                        if (data.StartsWith(Resources2.StringTable.Get(16830)))
                        {
                            // This is the only place in this method that turns `multiquadrant` on
                            // for good. The arc branches below change it only for a single arc and
                            // restore it afterwards.
                            Options.multiquadrant = InputFilter.multiquadrant_t.ON;
                            data = data.Replace(Resources2.StringTable.Get(16830), "");
                            if (data.Length == 0) break;
                            continue;
                        }

                        if (data.StartsWith(Resources2.StringTable.Get(16840)))
                        {
                            Options.Units = InputFilter.unit_t.INCH;
                            data = data.Replace(Resources2.StringTable.Get(16840), "");
                            if (data.Length == 0) break;
                            continue;
                        }

                        if (data.StartsWith(Resources2.StringTable.Get(16850)))
                        {
                            Options.Units = InputFilter.unit_t.MM;
                            data = data.Replace(Resources2.StringTable.Get(16850), "");
                            if (data.Length == 0) break;
                            continue;
                        }

                        if (data.StartsWith(Resources2.StringTable.Get(14592)))
                        {
                            Options.CoordinateMode = InputFilter.coordinate_t.ABSOLUTE;
                            data = data.Replace(Resources2.StringTable.Get(14592), "");
                            if (data.Length == 0) break;
                            continue;
                        }

                        if (data.StartsWith(Resources2.StringTable.Get(14602)))
                        {
                            Options.CoordinateMode = InputFilter.coordinate_t.INCREMENTAL;
                            data = data.Replace(Resources2.StringTable.Get(14602), "");
                            if (data.Length == 0) break;
                            continue;
                        }

                        if (data.StartsWith(Resources2.StringTable.Get(16860)))
                        {
                            // The three scaled linear modes each write a message to `Log` when
                            // they are selected.
                            Options.interpolation = InputFilter.interpolation_t.LINEARx10;
                            data = data.Replace(Resources2.StringTable.Get(16860), "");
                            Log.Append(Resources2.StringTable.Get(16870));
                            if (data.Length == 0) break;
                            continue;
                        }

                        if (data.StartsWith(Resources2.StringTable.Get(16918)))
                        {
                            Options.interpolation = InputFilter.interpolation_t.LINEARx01;
                            data = data.Replace(Resources2.StringTable.Get(16918), "");
                            Log.Append(Resources2.StringTable.Get(16928));
                            if (data.Length == 0) break;
                            continue;
                        }

                        if (data.StartsWith(Resources2.StringTable.Get(16976)))
                        {
                            Options.interpolation = InputFilter.interpolation_t.LINEARx001;
                            data = data.Replace(Resources2.StringTable.Get(16976), "");
                            Log.Append(Resources2.StringTable.Get(16986));
                            if (data.Length == 0) break;
                            continue;
                        }

                        // An exact match clears the text. The prefix form removes every occurrence
                        // of the 17034 token and keeps the rest, for example coordinates that
                        // follow it.
                        if (data.StartsWith(Resources2.StringTable.Get(17034)) || data == Resources2.StringTable.Get(17044))
                        {
                            Options.apertureState = InputFilter.aperture_state_t.ON;
                            if (data == Resources2.StringTable.Get(17044))
                                data = "";
                            else
                                data = data.Replace(Resources2.StringTable.Get(17034), "");
                            if (data.Length == 0) break;
                            continue;
                        }

                        if (data.StartsWith(Resources2.StringTable.Get(17052)) || data == Resources2.StringTable.Get(17062))
                        {
                            Options.apertureState = InputFilter.aperture_state_t.OFF;
                            if (data == Resources2.StringTable.Get(17062))
                                data = "";
                            else
                                data = data.Replace(Resources2.StringTable.Get(17052), "");
                            if (data.Length == 0) break;
                            continue;
                        }

                        // Only an exact match of the whole remaining text lands here. If an
                        // aperture is selected and a position is known, `applyModifiersToAperture`
                        // forces the coordinate block to run with empty text, which flashes a pad
                        // at the current point. `PreviousX` was just set equal to `CurrentX`, so
                        // nothing moves.
                        if (data == Resources2.StringTable.Get(17070) || data == Resources2.StringTable.Get(17080))
                        {
                            Options.apertureState = InputFilter.aperture_state_t.FLASH;
                            if (Options.lastUsedAperture != -1 && Options.CurrentX != Double.MinValue && Options.CurrentY != Double.MinValue)
                                applyModifiersToAperture = true;
                            data = "";
                        }

                        // A trailing state code sets the aperture state before the coordinates in
                        // front of it are parsed. This lets the coordinate block below draw with
                        // the state given on the same line.
                        if (data.EndsWith(Resources2.StringTable.Get(17070)) || data.EndsWith(Resources2.StringTable.Get(17080)))
                        {
                            Options.apertureState = InputFilter.aperture_state_t.FLASH;
                        }
                        if (data.EndsWith(Resources2.StringTable.Get(17034)) || data.EndsWith(Resources2.StringTable.Get(17044)))
                        {
                            Options.apertureState = InputFilter.aperture_state_t.ON;
                        }
                        if (data.EndsWith(Resources2.StringTable.Get(17052)) || data.EndsWith(Resources2.StringTable.Get(17062)))
                        {
                            Options.apertureState = InputFilter.aperture_state_t.OFF;
                        }

                        // This prefix is stripped and noted in `Log` with message 17088, with no
                        // other effect.
                        if (data.StartsWith(Resources2.StringTable.Get(14582)))
                        {
                            data = data.Replace(Resources2.StringTable.Get(14582), "");
                            Log.Append(Resources2.StringTable.Get(17088));
                            if (data.Length == 0) break;
                            continue;
                        }

                        // Both spellings of each interpolation code are removed wherever they
                        // appear in the text, not only at the start.
                        if(data.StartsWith(Resources2.StringTable.Get(14676)) || data.StartsWith(Resources2.StringTable.Get(14686)))
                        {
                            Options.interpolation = InputFilter.interpolation_t.LINEARx1;
                            data = data.Replace(Resources2.StringTable.Get(14676), "");
                            data = data.Replace(Resources2.StringTable.Get(14686), "");
                            if (data.Length < 1) break;
                            continue;
                        }
                        if(data.StartsWith(Resources2.StringTable.Get(14694)) || data.StartsWith(Resources2.StringTable.Get(14704)))
                        {
                            Options.interpolation = InputFilter.interpolation_t.CW_CIRCULAR;
                            data = data.Replace(Resources2.StringTable.Get(14694), "");
                            data = data.Replace(Resources2.StringTable.Get(14704), "");
                            if (data.Length < 1) break;
                            continue;
                        }
                        if(data.StartsWith(Resources2.StringTable.Get(14712)) || data.StartsWith(Resources2.StringTable.Get(14722)))
                        {
                            Options.interpolation = InputFilter.interpolation_t.CCW_CIRCULAR;
                            data = data.Replace(Resources2.StringTable.Get(14712), "");
                            data = data.Replace(Resources2.StringTable.Get(14722), "");
                            if (data.Length < 1) break;
                            continue;
                        }

                        // Coordinate text or a pending flash enters here. One shape at most is
                        // built per pass, from `PreviousX`/`PreviousY` to the
                        // `CurrentX`/`CurrentY` left by `ParseCoordinates`.
                        if (applyModifiersToAperture || data.StartsWith(Resources2.StringTable.Get(14464)) || data.StartsWith(Resources2.StringTable.Get(14470)) || data.StartsWith(Resources2.StringTable.Get(14476)) || data.StartsWith(Resources2.StringTable.Get(14482)))
                        {
                            // If coordinate parsing throws, the text is logged as unhandled, the
                            // previous position is kept and no shape is built for this line.
                            try
                            {
                                // With empty text, as from a bare flash, parsing is skipped and
                                // the current position is used unchanged.
                                if (data != "")
                                    ParseCoordinates(data);
                            }
                            catch (Exception)
                            {
                                Options.CurrentX = Options.PreviousX;
                                Options.CurrentY = Options.PreviousY;
                                Log.Append(Resources2.StringTable.Get(17136) + data + Resources2.StringTable.Get(13594));
                                break;
                            }

                            // An arc is built only while the aperture state is on and at least one
                            // centre offset is nonzero. With both offsets zero, control falls
                            // through to the straight line below.
                            if (Options.interpolation == InputFilter.interpolation_t.CW_CIRCULAR && Options.apertureState == InputFilter.aperture_state_t.ON)
                            {
                                if (Options.ArcOffsetI != 0 || Options.ArcOffsetJ != 0)
                                {
                                    CadArcShapes.ArcShape arcGraphic = new CadArcShapes.ArcShape();
                                    arcGraphic.Layer = Document.Group;
                                    arcGraphic.ApertureIndex = Options.lastUsedAperture;
                                    arcGraphic.StartPoint = new MilPoint(Options.PreviousX, Options.PreviousY);
                                    arcGraphic.EndPoint = new MilPoint(Options.CurrentX, Options.CurrentY);
                                    InputFilter.multiquadrant_t current_multiquadrant = Options.multiquadrant;
                                    // A negative offset forces multi-quadrant handling for this
                                    // arc only. The saved mode is restored after the control point
                                    // is set. The full-circle break skips that restore, but that
                                    // path runs only when the mode was not changed.
                                    if (Options.ArcOffsetI < 0 || Options.ArcOffsetJ < 0) Options.multiquadrant = InputFilter.multiquadrant_t.ON;
                                    if (Options.multiquadrant == InputFilter.multiquadrant_t.ON)
                                    {
                                        // In multi-quadrant mode, the control point is the start
                                        // point plus the offsets as given, for both clockwise and
                                        // counter-clockwise arcs.
                                        arcGraphic.ControlPoint = new MilPoint(Options.PreviousX + Options.ArcOffsetI, Options.PreviousY + Options.ArcOffsetJ);
                                    }
                                    else
                                    {
                                        // Without multi-quadrant mode, equal start and end points
                                        // produce a round pad at the start point with the
                                        // aperture's diameter, and no arc is drawn.
                                        if (arcGraphic.StartPoint == arcGraphic.EndPoint)	// Change to full circle!!
                                        {
                                            Cad.PadSymbols.PadSymbol circle = new Cad.PadSymbols.PadSymbol();
                                            circle.Layer = Document.Group;
                                            circle.ApertureIndex = Options.lastUsedAperture;
                                            circle.Location = new MilPoint(Options.PreviousX, Options.PreviousY);
                                            circle.DarkPolarity = isReady;
                                            circle.ToolNumber = Options.lastUsedAperture;
                                            circle.PadDiameter = Document.Group.Observer.GetSymbolDiameter(arcGraphic.ApertureIndex);
                                            circle.RecalculateLocation();
                                            AddPatternToJob(circle, Document);
                                            break;
                                        }
                                        else
                                        {
                                            // In single-quadrant mode, the sign of each offset is
                                            // chosen from the direction of travel. For example,
                                            // start (10,0) and end (0,10) match this first case,
                                            // so with I=0 and J=5 the control point is (10,5).
                                            if (arcGraphic.StartPoint.X >= arcGraphic.EndPoint.X && arcGraphic.StartPoint.Y <= arcGraphic.EndPoint.Y)
                                            {
                                                arcGraphic.ControlPoint = new MilPoint(Options.PreviousX + Options.ArcOffsetI, Options.PreviousY + Options.ArcOffsetJ);
                                            }
                                            else if (arcGraphic.StartPoint.X <= arcGraphic.EndPoint.X && arcGraphic.StartPoint.Y >= arcGraphic.EndPoint.Y)
                                            {
                                                arcGraphic.ControlPoint = new MilPoint(Options.PreviousX - Options.ArcOffsetI, Options.PreviousY - Options.ArcOffsetJ);
                                            }
                                            else if (arcGraphic.StartPoint.X > arcGraphic.EndPoint.X && arcGraphic.StartPoint.Y > arcGraphic.EndPoint.Y)
                                            {
                                                arcGraphic.ControlPoint = new MilPoint(Options.PreviousX - Options.ArcOffsetI, Options.PreviousY + Options.ArcOffsetJ);
                                            }
                                            else if (arcGraphic.StartPoint.X < arcGraphic.EndPoint.X && arcGraphic.StartPoint.Y < arcGraphic.EndPoint.Y)
                                            {
                                                arcGraphic.ControlPoint = new MilPoint(Options.PreviousX + Options.ArcOffsetI, Options.PreviousY - Options.ArcOffsetJ);
                                            }
                                            else
                                            {
                                                arcGraphic.ControlPoint = new MilPoint(Options.PreviousX - Options.ArcOffsetI, Options.PreviousY + Options.ArcOffsetJ);
                                            }
                                        }
                                    }
                                    Options.multiquadrant = current_multiquadrant; // reset to current setting after drawing the arc

                                    // `IsMirrored` is true for clockwise arcs and false for
                                    // counter-clockwise ones. The two arc parameter calls run only
                                    // after the start, end and control points are all set, and
                                    // `Bounds` is taken last.
                                    arcGraphic.IsMirrored = true;
                                    arcGraphic.DarkPolarity = isReady;
                                    arcGraphic.RecomputeControlPoint();
                                    arcGraphic.UpdateArcParameters();
                                    arcGraphic.ToolNumber = Options.lastUsedAperture;
                                    arcGraphic.LineWidth = Document.Group.Observer.GetSymbolDiameter(arcGraphic.ApertureIndex);
                                    arcGraphic.Bounds = arcGraphic.GetBounds();
                                    AddPatternToJob(arcGraphic, Document);
                                    break;
                                }
                            }

                            // The counter-clockwise branch mirrors the clockwise one. In each
                            // single-quadrant case, the offset signs are the reverse of the
                            // clockwise table.
                            if (Options.interpolation == InputFilter.interpolation_t.CCW_CIRCULAR && Options.apertureState == InputFilter.aperture_state_t.ON)
                            {
                                if (Options.ArcOffsetI != 0 || Options.ArcOffsetJ != 0)
                                {
                                    CadArcShapes.ArcShape arcGraphic = new CadArcShapes.ArcShape();
                                    arcGraphic.Layer = Document.Group;
                                    arcGraphic.ApertureIndex = Options.lastUsedAperture;
                                    arcGraphic.StartPoint = new MilPoint(Options.PreviousX, Options.PreviousY);
                                    arcGraphic.EndPoint = new MilPoint(Options.CurrentX, Options.CurrentY);
                                    InputFilter.multiquadrant_t current_multiquadrant = Options.multiquadrant;
                                    if (Options.ArcOffsetI < 0 || Options.ArcOffsetJ < 0) Options.multiquadrant = InputFilter.multiquadrant_t.ON;
                                    if (Options.multiquadrant == InputFilter.multiquadrant_t.ON)
                                    {
                                        arcGraphic.ControlPoint = new MilPoint(Options.PreviousX + Options.ArcOffsetI, Options.PreviousY + Options.ArcOffsetJ);
                                    }
                                    else
                                    {
                                        if (arcGraphic.StartPoint == arcGraphic.EndPoint)	// Change to full circle!!
                                        {
                                            Cad.PadSymbols.PadSymbol circle = new Cad.PadSymbols.PadSymbol();
                                            circle.Layer = Document.Group;
                                            circle.ApertureIndex = Options.lastUsedAperture;
                                            circle.Location = new MilPoint(Options.PreviousX, Options.PreviousY);
                                            circle.DarkPolarity = isReady;
                                            circle.ToolNumber = Options.lastUsedAperture;
                                            circle.PadDiameter = Document.Group.Observer.GetSymbolDiameter(arcGraphic.ApertureIndex);
                                            circle.RecalculateLocation();
                                            AddPatternToJob(circle, Document);
                                            break;
                                        }
                                        else
                                        {
                                            // The sign choice is the reverse of the clockwise
                                            // case. For start (10,0), end (0,10), I=0 and J=5, the
                                            // control point becomes (10,-5).
                                            if (arcGraphic.StartPoint.X >= arcGraphic.EndPoint.X && arcGraphic.StartPoint.Y <= arcGraphic.EndPoint.Y)
                                            {
                                                arcGraphic.ControlPoint = new MilPoint(Options.PreviousX - Options.ArcOffsetI, Options.PreviousY - Options.ArcOffsetJ);
                                            }
                                            else if (arcGraphic.StartPoint.X <= arcGraphic.EndPoint.X && arcGraphic.StartPoint.Y >= arcGraphic.EndPoint.Y)
                                            {
                                                arcGraphic.ControlPoint = new MilPoint(Options.PreviousX + Options.ArcOffsetI, Options.PreviousY + Options.ArcOffsetJ);
                                            }
                                            else if (arcGraphic.StartPoint.X > arcGraphic.EndPoint.X && arcGraphic.StartPoint.Y > arcGraphic.EndPoint.Y)
                                            {
                                                arcGraphic.ControlPoint = new MilPoint(Options.PreviousX + Options.ArcOffsetI, Options.PreviousY - Options.ArcOffsetJ);
                                            }
                                            else if (arcGraphic.StartPoint.X < arcGraphic.EndPoint.X && arcGraphic.StartPoint.Y < arcGraphic.EndPoint.Y)
                                            {
                                                arcGraphic.ControlPoint = new MilPoint(Options.PreviousX - Options.ArcOffsetI, Options.PreviousY + Options.ArcOffsetJ);
                                            }
                                            else
                                            {
                                                arcGraphic.ControlPoint = new MilPoint(Options.PreviousX + Options.ArcOffsetI, Options.PreviousY - Options.ArcOffsetJ);
                                            }
                                        }

                                    }
                                    Options.multiquadrant = current_multiquadrant; // reset to current setting after drawing the arc

                                    arcGraphic.IsMirrored = false;
                                    arcGraphic.DarkPolarity = isReady;
                                    arcGraphic.RecomputeControlPoint();
                                    arcGraphic.UpdateArcParameters();
                                    arcGraphic.ToolNumber = Options.lastUsedAperture;
                                    arcGraphic.LineWidth = Document.Group.Observer.GetSymbolDiameter(arcGraphic.ApertureIndex);
                                    arcGraphic.Bounds = arcGraphic.GetBounds();
                                    AddPatternToJob(arcGraphic, Document);
                                    break;
                                }

                            }

                            // A flash places a pad at the current point. `PadDiameter` is read
                            // from `Bounds.Width` only after `RecalculateLocation`, so the order
                            // of these two lines matters.
                            if (Options.apertureState == InputFilter.aperture_state_t.FLASH)
                            {
                                Cad.PadSymbols.PadSymbol flash = new Cad.PadSymbols.PadSymbol();
                                flash.Layer = Document.Group;
                                flash.GraphicType = Graphic_Type.Pad;
                                flash.Location = new MilPoint(Options.CurrentX, Options.CurrentY);
                                flash.ApertureIndex = Options.lastUsedAperture;
                                flash.ToolNumber = Options.lastUsedAperture;
                                flash.DarkPolarity = isReady;
                                flash.RecalculateLocation();
                                flash.PadDiameter = flash.Bounds.Width;
                                AddPatternToJob(flash, Document);
                            }
                            else if (Options.apertureState == InputFilter.aperture_state_t.ON)
                            {
                                App.Schematic.Graphics.SchematicLine lineGraphic = new App.Schematic.Graphics.SchematicLine();
                                lineGraphic.Layer = Document.Group;
                                lineGraphic.ToolNumber = Options.lastUsedAperture;
                                lineGraphic.GraphicType = Graphic_Type.Line;
                                lineGraphic.StartPoint = new MilPoint(Options.PreviousX, Options.PreviousY);
                                lineGraphic.EndPoint = new MilPoint(Options.CurrentX, Options.CurrentY);
                                lineGraphic.ApertureIndex = Options.lastUsedAperture;
                                lineGraphic.DarkPolarity = isReady;
                                lineGraphic.LineWidth = Document.Group.Observer.GetSymbolDiameter(Options.lastUsedAperture);
                                lineGraphic.Bounds = Equality.GeometryMath.GetLineBounds(lineGraphic.StartPoint, lineGraphic.EndPoint, lineGraphic.LineWidth / 2.0);
                                AddPatternToJob(lineGraphic, Document);
                            }

                        }

                        // Text left over is logged as unhandled unless it starts with the 14464 or
                        // 14470 prefix. Coordinate text starting with 14476 or 14482 still reaches
                        // this log, even after a shape was drawn.
                        if (data.Trim().Length > 0 && data.StartsWith(Resources2.StringTable.Get(14464)) == false && data.StartsWith(Resources2.StringTable.Get(14470)) == false)
                            Log.Append(Resources2.StringTable.Get(17136) + data + Resources2.StringTable.Get(13594));
                        break;
                    }
                    // The stop flag set inside the inner loop is checked only here, so it ends the
                    // outer loop after the current line.
                    if (stopParsing) break;
                }
                catch (Exception e)
                {
                    // Any exception, including one from `ProcessCommand` or `ParseRegion`, is
                    // rethrown as a plain `Exception`. Its message is the original's full text
                    // followed by `lastCommand`.
                    throw new Exception(e.ToString() + Resources2.StringTable.Get(17174) + lastCommand);
                }
            }

            // The bar is hidden only when the loop ends normally. A thrown exception leaves it
            // visible.
            AppHelper.MainWindow.progressBar.Visible = false;
        }
    }
}
