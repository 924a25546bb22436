/*
 * Turns a line-based program of tool definitions and coordinates into pads, lines, arcs and tool
 * symbols on a drawing layer. Each constructor loads the shared ParserState from the format
 * settings, reads the non-empty lines from a byte array or a file, runs ParseLines, and then
 * writes to Log how many primitives of each kind were added. ParseLines dispatches each line on
 * its prefix, updating position, mode, move type and tool, and calls the Add methods, which place
 * shapes at the current position plus the current offset. Pattern and repeat commands build a tree
 * of GroupElement and ShapeElement nodes, which ExpandElement and ExpandShapes turn into cloned
 * primitives when the pattern ends. ParseCoordinate and ParseToolSize convert every number to
 * thousandths of an inch.
 */
namespace Excellon
{
    public class ExcellonReader
    {
        /// <summary>
        /// Set to true only after parsing succeeds and the layer holds at least one primitive; an
        /// empty file, an empty result or any exception leaves it false.
        /// </summary>
        public bool IsLoaded;
        public string FilePath;
        /// <summary>
        /// Held as a struct field rather than a property, so statements like this.state.PosX = ...
        /// change the stored copy in place; reading it through a property would change only a
        /// temporary copy.
        /// </summary>
        private ParserState state;
        /// <summary>
        /// Holds every non-empty input line as a string between ReadLines and ParseLines, and is
        /// cleared once parsing finishes.
        /// </summary>
        private System.Collections.ArrayList lines = null;
        public App.Shapes.Shape drawing;
        /// <summary>
        /// Aperture id given to each new primitive and symbol; the tool-definition branch of
        /// ParseLines assigns it together with toolNumber, so the two normally hold the same id.
        /// </summary>
        private int symbolId;
        /// <summary>
        /// Current tool diameter in thousandths of an inch. AddLine and AddArc use it as the line
        /// width and AddPad as the pad diameter; until a tool line sets it, it stays at 1.0.
        /// </summary>
        private double toolSize = 1.0;
        /// <summary>
        /// After a tool line this is the symbol id chosen through toolMap, which can differ from
        /// the number written in the file.
        /// </summary>
        private int toolNumber;
        /// <summary>
        /// Counts the lines ParseLines has consumed, including the extra line a text command reads
        /// ahead.
        /// </summary>
        private int lineNumber = 0;
        /// <summary>
        /// Collects the summary counts, notices for skipped or unsupported lines, and the full
        /// exception text when loading fails.
        /// </summary>
        public System.Text.StringBuilder Log = new System.Text.StringBuilder();
        /// <summary>
        /// When null, ReadLines opens FilePath from disk instead of reading these bytes.
        /// </summary>
        private byte[] fileData;
        /// <summary>
        /// While true, the Add methods put new primitives into currentShapes instead of onto the
        /// layer, so they can be replicated when the pattern ends.
        /// </summary>
        private bool inPattern;
        /// <summary>
        /// Root of the pattern tree under construction; it is replaced when a pattern starts, when
        /// a nesting command wraps it, and after the tree is expanded.
        /// </summary>
        private GroupElement currentGroup = new GroupElement(null);
        /// <summary>
        /// Collects the primitives drawn inside the current pattern. ParseLines replaces it with a
        /// fresh element instead of setting it to null.
        /// </summary>
        private ShapeElement currentShapes = new ShapeElement();
        /// <summary>
        /// Largest digit count, without a leading sign, seen by ParseCoordinate in the non-explicit
        /// branches; -1 means no such token has been parsed.
        /// </summary>
        public int MaxDecimals = -1;
        /// <summary>
        /// Set by ParseCoordinate when an unsigned token starts with the string from key 15380.
        /// </summary>
        public bool HasDecimalPoint = false;
        /// <summary>
        /// Set by ParseCoordinate when a token ends with the string from key 15380.
        /// </summary>
        public bool HasTrailingPoint = false;
        /// <summary>
        /// Added to every point the Add methods emit. An offset command replaces it, and any axis
        /// that command leaves out becomes zero.
        /// </summary>
        private Geometry2.MilPoint offset;
        /// <summary>
        /// Maps a tool number from the file to the symbol id used in drawing.Group.Observer, so
        /// that file tools whose ids clash with existing symbols are renumbered consistently.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, int> toolMap = new System.Collections.Generic.Dictionary<int, int>();
        /// <summary>
        /// Most recent pad from AddPad. When a pattern closes with an empty shape list, it becomes
        /// the pattern's only shape.
        /// </summary>
        private Cad.PadSymbols.PadSymbol lastPad;

        /// <summary>
        /// Returns the text before the first splitChar and leaves the text after it in str,
        /// consuming the separator; for example "1000Y2000" split at 'Y' returns "1000" and leaves
        /// "2000". Without a separator the whole trimmed text is returned and str becomes empty.
        /// </summary>
        static string SplitAt(ref string str, char splitChar)
        {
            // TrimStart with an empty array removes leading white space, so a space between a
            // marker and its number does not end up in the number.
            str = str.TrimStart(new char[0]);
            string result;
            int pos = str.IndexOf(splitChar);
            if (pos == -1)
            {
                result = str;
                str = "";
            }
            else
            {
                result = str.Substring(0, pos);
                str = str.Substring(pos + 1);
            }
            return result;
        }

        /// <summary>
        /// Extracts the first run of digits, '+', '-' and '.' and leaves in a what follows that
        /// run. For "I250J-30", start is 1 and length is 3, so "250" is returned and a becomes
        /// "J-30". If there is no such run, start reaches a.Length, the result is empty and a
        /// becomes empty.
        /// </summary>
        static string ReadNumber(ref string a)
        {
            bool inNumber = false;
            int length = 0;
            int start = 0;
            for (int i = 0; i < a.Length; i++)
            {
                char c = a[i];
                if (char.IsDigit(c) || c == '+' || c == '-' || c == '.')
                {
                    length++;
                    inNumber = true;
                }
                else
                {
                    // Only the characters before the run count toward start; the first non-number
                    // character after the run ends the scan.
                    if (inNumber)
                    {
                        break;
                    }
                    start++;
                }
            }
            string result = a.Substring(start, length);
            a = a.Substring(start + length);
            return result;
        }

        /// <summary>
        /// Loads from the given bytes; the other constructor reads the named file. Both run the
        /// same steps, so a change to one usually needs the same change in the other.
        /// </summary>
        public ExcellonReader(CamFormats.FormatSettings settings, string filename, byte[] stream, App.Shapes.Shape layer)
        {
            this.state.ZeroSuppression = settings.OmitZeros;
            // ParseCoordinates adds the earlier position only when Absolute is false.
            this.state.Absolute = settings.CoordinateMode == InputFilter.coordinate_t.ABSOLUTE;
            this.IsLoaded = false;
            this.fileData = stream;
            this.FilePath = filename;
            this.state.IntegerDigits = settings.Digits.IntegerDigits;
            this.state.FractionDigits = settings.Digits.FractionDigits;
            this.state.Units = settings.Unit;
            this.drawing = layer;
            // Position, previous position and arc values start at zero, so the first incremental
            // move and the first line are measured from the origin.
            this.state.LastX = this.state.LastY = this.state.PosX = this.state.PosY = this.state.ArcRadius = this.state.ArcCenterX = this.state.ArcCenterY = 0.0;
            this.state.CurrentMode = Mode.Drill;
            this.state.MoveMode = MoveType.Linear;
            this.lines = new System.Collections.ArrayList();
            try
            {
                this.ReadLines();
                // A file with no non-empty lines is reported with the message from key 14252 and
                // leaves IsLoaded false without parsing.
                if (this.lines.Count == 0)
                {
                    this.Log.AppendLine(Resources2.StringTable.Get(14252));
                    this.IsLoaded = false;
                    return;
                }
                this.ParseLines();
                // The raw text is no longer needed after parsing; the primitives now hold the
                // result.
                this.lines.Clear();
                this.IsLoaded = true;
                // Marks the layer group as changed once parsing is done, even when the check below
                // then reports it as empty.
                this.drawing.Group.IsDirty = true;

                // Parsing can finish without adding anything, for example when every line is a
                // comment or a setting; IsLoaded is then turned back to false with the same
                // message as an empty file.
                if (layer.Group.Selectables.Count == 0)
                {
                    this.Log.AppendLine(Resources2.StringTable.Get(14252));
                    this.IsLoaded = false;
                    return;
                }

                int lineCount = 0;
                int arcCount = 0;
                int padCount = 0;
                int surfaceCount = 0;
                // Counts by the first matching type check, so a primitive matching none of these
                // four types is not counted anywhere.
                foreach (Board.Primitive entity in layer.Group.Selectables)
                {
                    if (entity is CadArcShapes.ArcShape)
                    {
                        arcCount++;
                    }
                    else if (entity is App.Schematic.Graphics.SchematicLine)
                    {
                        lineCount++;
                    }
                    else if (entity is CadGeometry.SurfaceShape)
                    {
                        surfaceCount++;
                    }
                    else if (entity is Cad.PadSymbols.PadSymbol)
                    {
                        padCount++;
                    }
                }
                this.Log.AppendLine(Resources2.StringTable.Get(14348) + arcCount.ToString());
                this.Log.AppendLine(Resources2.StringTable.Get(14366) + surfaceCount.ToString());
                this.Log.AppendLine(Resources2.StringTable.Get(14394) + lineCount.ToString());
                this.Log.AppendLine(Resources2.StringTable.Get(14414) + padCount.ToString());
            }
            catch (System.Exception ex)
            {
                this.Log.AppendLine();
                this.Log.AppendLine(Resources2.StringTable.Get(14432));
                this.Log.Append(ex.ToString());
                this.IsLoaded = false;
            }
        }

        /// <summary>
        /// Same sequence as the constructor above, but fileData stays null, so ReadLines opens
        /// FilePath as a FileStream.
        /// </summary>
        public ExcellonReader(CamFormats.FormatSettings settings, string filename, App.Shapes.Shape layer)
        {
            this.state.ZeroSuppression = settings.OmitZeros;
            this.state.Absolute = settings.CoordinateMode == InputFilter.coordinate_t.ABSOLUTE;
            this.IsLoaded = false;
            this.FilePath = filename;
            this.state.IntegerDigits = settings.Digits.IntegerDigits;
            this.state.FractionDigits = settings.Digits.FractionDigits;
            this.state.Units = settings.Unit;
            this.drawing = layer;
            this.state.LastX = this.state.LastY = this.state.PosX = this.state.PosY = this.state.ArcRadius = this.state.ArcCenterX = this.state.ArcCenterY = 0.0;
            this.state.CurrentMode = Mode.Drill;
            this.state.MoveMode = MoveType.Linear;
            this.lines = new System.Collections.ArrayList();
            try
            {
                this.ReadLines();
                if (this.lines.Count == 0)
                {
                    this.Log.AppendLine(Resources2.StringTable.Get(14252));
                    this.IsLoaded = false;
                    return;
                }
                this.ParseLines();
                this.lines.Clear();
                this.IsLoaded = true;
                this.drawing.Group.IsDirty = true;

                if (layer.Group.Selectables.Count == 0)
                {
                    this.Log.AppendLine(Resources2.StringTable.Get(14252));
                    this.IsLoaded = false;
                    return;
                }

                int trackCount = 0;
                int arcCount = 0;
                int padCount = 0;
                int surfaceCount = 0;

                foreach (Board.Primitive entity in layer.Group.Selectables)
                {
                    if (entity is CadArcShapes.ArcShape)
                    {
                        arcCount++;
                    }
                    else if (entity is App.Schematic.Graphics.SchematicLine)
                    {
                        trackCount++;
                    }
                    else if (entity is CadGeometry.SurfaceShape)
                    {
                        surfaceCount++;
                    }
                    else if (entity is Cad.PadSymbols.PadSymbol)
                    {
                        padCount++;
                    }
                }

                this.Log.AppendLine(Resources2.StringTable.Get(14348) + arcCount.ToString());
                this.Log.AppendLine(Resources2.StringTable.Get(14366) + surfaceCount.ToString());
                this.Log.AppendLine(Resources2.StringTable.Get(14394) + trackCount.ToString());
                this.Log.AppendLine(Resources2.StringTable.Get(14414) + padCount.ToString());
            }
            catch (System.Exception ex)
            {
                this.Log.AppendLine();
                this.Log.AppendLine(Resources2.StringTable.Get(14432));
                this.Log.Append(ex.ToString());
                this.IsLoaded = false;
            }
        }

        /// <summary>
        /// Fills lines from fileData when it is set, otherwise from the file at FilePath, decoding
        /// with Encoding.Default. Empty lines are dropped here, so ParseLines and its lineNumber
        /// count only non-empty lines.
        /// </summary>
        private void ReadLines()
        {
            System.IO.Stream stream = null;
            if (this.fileData == null)
            {
                stream = new System.IO.FileStream(this.FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            }
            else
            {
                stream = new System.IO.MemoryStream(this.fileData);
            }

            // The using block disposes the reader and, with it, the stream it wraps; the explicit
            // Close and Dispose calls below repeat that at the normal end.
            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, System.Text.Encoding.Default))
            {
                while (true)
                {
                    string text = streamReader.ReadLine();
                    if (text == null)
                    {
                        break;
                    }
                    if (text.Length >= 1)
                    {
                        this.lines.Add(text);
                    }
                }
                streamReader.Close();
                stream.Close();
                stream.Dispose();
            }
        }

        /// <summary>
        /// Moves the current point to the coordinates in a and keeps the old point in LastX/LastY,
        /// which AddLine and AddArc use as the start point. Text left over after the coordinates is
        /// handed to ParseArcParameters.
        /// </summary>
        private void ParseCoordinates(string a)
        {
            // Saving the old point before anything is parsed means that a line with no readable
            // coordinate still shifts Pos into Last.
            this.state.LastX = this.state.PosX;
            this.state.LastY = this.state.PosY;
            if (!this.state.Absolute)
            {
                // In incremental mode an axis the line omits must contribute zero, so the sum
                // below leaves that axis where it was; in absolute mode an omitted axis simply
                // keeps its previous value.
                this.state.PosX = this.state.PosY = 0.0;
            }

            if (a.StartsWith(Resources2.StringTable.Get(14464)) && a.Length > 1)
            {
                a = a.Remove(0, 1);
                int yIndex = a.IndexOf(Resources2.StringTable.Get(14470));
                int separatorIndex = a.IndexOf(Resources2.StringTable.Get(14730));
                // Both axes are read only when the second axis marker comes after the first
                // character and before any separator string from key 14730; otherwise the
                // separator belongs to a second point that ParseLines parses separately.
                if (yIndex > 0 && (separatorIndex < 0 || yIndex < separatorIndex))
                {
                    // The split is done at the literal 'Y', while yIndex above was found with the
                    // string from key 14470.
                    this.state.PosX = this.ParseCoordinate(SplitAt(ref a, 'Y'));
                    if (a.Length > 0)
                    {
                        this.state.PosY = this.ParseCoordinate(ReadNumber(ref a));
                    }
                }
                else
                {
                    if (a.IndexOf(Resources2.StringTable.Get(14470)) == 0)
                    {
                        a = a.Remove(0, 1);
                        if (a.Length > 0)
                        {
                            this.state.PosY = this.ParseCoordinate(ReadNumber(ref a));
                        }
                    }
                    else
                    {
                        this.state.PosX = this.ParseCoordinate(ReadNumber(ref a));
                    }
                }
            }
            else
            {
                if (a.StartsWith(Resources2.StringTable.Get(14470)) && a.Length > 1)
                {
                    a = a.Remove(0, 1);
                    this.state.PosY = this.ParseCoordinate(ReadNumber(ref a));
                }
            }

            if (!this.state.Absolute)
            {
                this.state.PosX = this.state.LastX + this.state.PosX;
                this.state.PosY = this.state.LastY + this.state.PosY;
            }

            // Whatever follows the last coordinate number, such as radius or centre values, is
            // parsed for arcs and circles.
            if (a.Length > 0)
            {
                this.ParseArcParameters(ref a);
            }
        }

        /// <summary>
        /// Reads radius and centre values from a and records in CircleDefinition which form was
        /// given last. A value that does not start the text is cut off from its marker onward and
        /// parsed by a recursive call, until none of the three markers remains.
        /// </summary>
        private void ParseArcParameters(ref string a)
        {
            // Both centre values are cleared on every call, including each recursive call, so a
            // centre value read before a split is lost unless the tail sets it again. ArcRadius is
            // not cleared and carries over from earlier lines.
            this.state.ArcCenterX = this.state.ArcCenterY = 0.0;

            while (a.Contains(Resources2.StringTable.Get(13904)) || a.Contains(Resources2.StringTable.Get(14476)) || a.Contains(Resources2.StringTable.Get(14482)))
            {
                if (a.StartsWith(Resources2.StringTable.Get(13904)))
                {
                    a = a.Remove(0, 1);
                    this.state.ArcRadius = this.ParseCoordinate(ReadNumber(ref a));
                    this.state.CircleDefinition = CircleMode.Radius;
                }
                else if (a.StartsWith(Resources2.StringTable.Get(14476)))
                {
                    a = a.Remove(0, 1);
                    this.state.ArcCenterX = this.ParseCoordinate(ReadNumber(ref a));
                    this.state.CircleDefinition = CircleMode.Center;
                }
                else if (a.StartsWith(Resources2.StringTable.Get(14482)))
                {
                    a = a.Remove(0, 1);
                    this.state.ArcCenterY = this.ParseCoordinate(ReadNumber(ref a));
                    this.state.CircleDefinition = CircleMode.Center;
                }
                else if (a.Contains(Resources2.StringTable.Get(14476)))
                {
                    int markerIndex = a.IndexOf(Resources2.StringTable.Get(14476));
                    string tail = a.Substring(markerIndex);
                    // Replace removes every occurrence of the tail text, not only the one at
                    // markerIndex; the recursive call then consumes the tail through its ref
                    // parameter.
                    a = a.Replace(tail, "");
                    this.ParseArcParameters(ref tail);
                }
                else
                {
                    if (a.Contains(Resources2.StringTable.Get(14482)))
                    {
                        string tail = a.Substring(a.IndexOf(Resources2.StringTable.Get(14482)));
                        a = a.Replace(tail, "");
                        this.ParseArcParameters(ref tail);
                    }
                    else if (a.Contains(Resources2.StringTable.Get(13904)))
                    {
                        string tail = a.Substring(a.IndexOf(Resources2.StringTable.Get(13904)));
                        a = a.Replace(tail, "");
                        this.ParseArcParameters(ref tail);
                    }
                }
            }
        }

        /// <summary>
        /// Places one pad of the current tool at the current position plus offset; inside a pattern
        /// it is collected for later replication instead of being put on the layer.
        /// </summary>
        private void AddPad()
        {
            Cad.PadSymbols.PadSymbol pad = new Cad.PadSymbols.PadSymbol();
            pad.Layer = this.drawing.Group;
            pad.GraphicType = CADClasses.Graphic_Type.Pad;
            pad.ToolNumber = this.toolNumber;
            pad.Location = new Geometry2.MilPoint(this.state.PosX + this.offset.X, this.state.PosY + this.offset.Y);
            pad.ApertureIndex = this.symbolId;
            pad.IsVisible = true;
            pad.PadDiameter = this.toolSize;
            pad.RecalculateLocation();
            if (this.inPattern)
            {
                this.currentShapes.Shapes.Add(pad);
            }
            else
            {
                this.drawing.Group.Selectables.Add(pad);
            }
            // Remembered so that the pattern-end branch of ParseLines can use it when a pattern
            // captured no shapes of its own.
            this.lastPad = pad;
        }

        /// <summary>
        /// Adds a straight segment from the previous position to the current one, both shifted by
        /// the offset, with the current tool's diameter as its width.
        /// </summary>
        private void AddLine()
        {
            App.Schematic.Graphics.SchematicLine line = new App.Schematic.Graphics.SchematicLine();
            line.Layer = this.drawing.Group;
            line.GraphicType = CADClasses.Graphic_Type.Line;
            line.ToolNumber = this.toolNumber;
            line.StartPoint = new Geometry2.MilPoint(this.state.LastX + this.offset.X, this.state.LastY + this.offset.Y);
            line.EndPoint = new Geometry2.MilPoint(this.state.PosX + this.offset.X, this.state.PosY + this.offset.Y);
            line.ApertureIndex = this.symbolId;
            line.IsVisible = true;
            line.LineWidth = this.toolSize;
            line.UpdateBounds();
            if (this.inPattern)
            {
                this.currentShapes.Shapes.Add(line);
            }
            else
            {
                this.drawing.Group.Selectables.Add(line);
            }
        }

        /// <summary>
        /// Draws a as dot-matrix text starting at the current position. Each character's glyph is
        /// read as 7 rows by 4 columns of booleans, and each true cell becomes one pad.
        /// </summary>
        private void AddText(string a)
        {
            Geometry2.MilPoint origin = new Geometry2.MilPoint(this.state.PosX + this.offset.X, this.state.PosY + this.offset.Y);
            double dotSize = this.toolSize;
            // Dots are at least 25 thousandths of an inch. For example, a tool of 10 gives dotSize
            // 25, a dot pitch of 30 and a character pitch of 180, which is six dot pitches.
            if (this.toolSize <= 25.0)
            {
                dotSize = 25.0;
            }
            double dotPitch = 1.2 * dotSize;
            double characterPitch = 7.2 * dotSize;
            int characterIndex = 0;
            for (int i = 0; i < a.Length; i++)
            {
                bool[,] glyph = Fonts.Font2.GetGlyph(a[i]);
                if (glyph == null)
                {
                    // Characters without a glyph still advance the position, so they leave a blank
                    // space in the text.
                    characterIndex++;
                }
                else
                {
                    for (int j = 0; j < 4; j++)
                    {
                        for (int k = 6; k >= 0; k--)
                        {
                            if (glyph[k, j])
                            {
                                Cad.PadSymbols.PadSymbol pad = new Cad.PadSymbols.PadSymbol();
                                pad.Layer = this.drawing.Group;
                                pad.GraphicType = CADClasses.Graphic_Type.Pad;
                                pad.ToolNumber = this.toolNumber;
                                // Row k is placed (6 - k) dot pitches above the origin, so row 0
                                // ends up at the top; with a dot pitch of 30, row 0 lies 180 above
                                // the baseline and row 6 on it.
                                pad.Location = new Geometry2.MilPoint(origin.X + j * dotPitch + characterIndex * characterPitch, origin.Y + (6 - k) * dotPitch);
                                pad.ApertureIndex = this.symbolId;
                                pad.IsVisible = true;
                                pad.PadDiameter = dotSize;
                                pad.RecalculateLocation();
                                if (this.inPattern)
                                {
                                    this.currentShapes.Shapes.Add(pad);
                                }
                                else
                                {
                                    this.drawing.Group.Selectables.Add(pad);
                                }
                            }
                        }
                    }
                    characterIndex++;
                }
            }
        }

        /// <summary>
        /// Adds an arc from the previous position to the current one. Its ControlPoint comes from
        /// the stored centre values when CircleDefinition is Center and the resulting sweep is
        /// within ±180 degrees; otherwise it comes from ArcRadius and the chord.
        /// </summary>
        private void AddArc()
        {
            CadArcShapes.ArcShape arc = new CadArcShapes.ArcShape();
            arc.Layer = this.drawing.Group;
            arc.GraphicType = CADClasses.Graphic_Type.Arc;
            arc.ToolNumber = this.toolNumber;
            arc.StartPoint = new Geometry2.MilPoint(this.state.LastX + this.offset.X, this.state.LastY + this.offset.Y);
            arc.EndPoint = new Geometry2.MilPoint(this.state.PosX + this.offset.X, this.state.PosY + this.offset.Y);
            arc.ApertureIndex = this.symbolId;
            arc.IsVisible = true;
            arc.LineWidth = this.toolSize;
            // Clockwise arcs are flagged through IsMirrored; the radius construction below uses
            // the same direction to choose its side.
            arc.IsMirrored = this.state.MoveMode == MoveType.CW;
            bool centerResolved = false;
            while (true)
            {
                if (this.state.CircleDefinition != CircleMode.Center)
                {
                    break;
                }
                // The control point is the start point minus the stored centre values, and
                // UpdateArcParameters derives the sweep from it.
                arc.ControlPoint = new Geometry2.MilPoint(arc.StartPoint.X - this.state.ArcCenterX, arc.StartPoint.Y - this.state.ArcCenterY);
                arc.UpdateArcParameters();
                if (!(arc.SweepAngle > 180.0) && !(arc.SweepAngle < -180.0))
                {
                    centerResolved = true;
                    break;
                }
                // For a sweep beyond ±180 degrees, the length of the centre vector becomes the
                // radius and the mode switches to Radius; the loop then ends at the check above.
                // The switch stays in the shared state, so later arcs also use the radius form
                // until new centre values are read.
                this.state.ArcRadius = Equality.GeometryMath.Distance(new Geometry2.MilPoint(0.0, 0.0), new Geometry2.MilPoint(this.state.ArcCenterX, this.state.ArcCenterY));
                this.state.CircleDefinition = CircleMode.Radius;
            }
            if (!centerResolved)
            {
                double chord = Equality.GeometryMath.Distance(arc.StartPoint, arc.EndPoint);
                // A radius no longer than half the chord cannot reach both ends, so the chord
                // midpoint is used and the arc becomes a half circle; for example start (0,0), end
                // (200,0) and radius 100 gives control point (100,0).
                if (this.state.ArcRadius <= chord / 2.0)
                {
                    arc.ControlPoint = Equality.GeometryMath.MidPoint(arc.StartPoint, arc.EndPoint);
                }
                else
                {
                    Geometry2.MilPoint middle = Equality.GeometryMath.MidPoint(arc.StartPoint, arc.EndPoint);
                    // The centre lies centerDistance away from the chord midpoint along the
                    // perpendicular (dy, -dx) / chord. With start (0,0), end (200,0) and radius
                    // 125: centerDistance = sqrt(15625 - 10000) = 75, perpendicularX = 0 and
                    // perpendicularY = -75, so CW gives (100,-75) and CCW gives (100,75).
                    double centerDistance = System.Math.Sqrt(this.state.ArcRadius * this.state.ArcRadius - chord / 2.0 * (chord / 2.0));
                    double unitX = (arc.EndPoint.X - arc.StartPoint.X) / chord;
                    double perpendicularX = (arc.EndPoint.Y - arc.StartPoint.Y) / chord * centerDistance;
                    double perpendicularY = -unitX * centerDistance;
                    if (this.state.MoveMode == MoveType.CW)
                    {
                        arc.ControlPoint = new Geometry2.MilPoint(middle.X + perpendicularX, middle.Y + perpendicularY);
                    }
                    else
                    {
                        arc.ControlPoint = new Geometry2.MilPoint(middle.X - perpendicularX, middle.Y - perpendicularY);
                    }
                }
            }
            arc.Update();
            if (this.inPattern)
            {
                this.currentShapes.Shapes.Add(arc);
            }
            else
            {
                this.drawing.Group.Selectables.Add(arc);
            }
        }

        /// <summary>
        /// A full circle: start and end are the same point, radius to the right of the centre, and
        /// clockwise sets the direction.
        /// </summary>
        private void AddCircle(Geometry2.MilPoint center, double radius, bool clockwise)
        {
            CadArcShapes.ArcShape arc = new CadArcShapes.ArcShape();
            arc.Layer = this.drawing.Group;
            arc.GraphicType = CADClasses.Graphic_Type.Arc;
            arc.ToolNumber = this.toolNumber;
            arc.StartPoint = (arc.EndPoint = new Geometry2.MilPoint(center.X + radius + this.offset.X, center.Y + this.offset.Y));
            // The centre, like the start point, is shifted by the current offset, so circles move
            // with offset commands just as pads and lines do.
            arc.ControlPoint = new Geometry2.MilPoint(center.X + this.offset.X, center.Y + this.offset.Y);
            arc.IsFlagged = true;
            arc.ApertureIndex = this.symbolId;
            arc.IsVisible = true;
            arc.LineWidth = this.toolSize;
            arc.IsMirrored = clockwise;
            arc.Update();
            if (this.inPattern)
            {
                this.currentShapes.Shapes.Add(arc);
            }
            else
            {
                this.drawing.Group.Selectables.Add(arc);
            }
        }

        /// <summary>
        /// Registers a round symbol for the current tool in the layer's Observer, with id symbolId
        /// and size toolSize; the bounds are a square of side Size positioned at minus half the
        /// size on both axes, so a size of 40 gives (-20, -20, 40, 40).
        /// </summary>
        private void AddToolSymbol()
        {
            CircleShapes.CircleSymbol symbol = new CircleShapes.CircleSymbol();
            symbol.Size = this.toolSize;
            symbol.Id = this.symbolId;
            symbol.Kind = CADClasses.Symbol_Type.r;
            symbol.Bounds = Equality.GeometryMath.CreateRectangle(-symbol.Size / 2.0, -symbol.Size / 2.0, symbol.Size, symbol.Size);
            this.drawing.Group.Observer.Add(symbol);
        }

        /// <summary>
        /// Converts a tool diameter to thousandths of an inch: millimetres are divided by 25.4
        /// first. "0.8" in millimetres gives about 31.5, and "0.032" in inches gives 32. Unlike
        /// ParseCoordinate, no zero-suppression handling is applied.
        /// </summary>
        private double ParseToolSize(string stringDouble)
        {
            double size = double.Parse(stringDouble, Utilities.AppHelper.NumberFormat);
            if (this.state.Units == InputFilter.unit_t.MM)
            {
                size /= 25.399999618530273;
            }
            return size * 1000.0;
        }

        /// <summary>
        /// Walks the lines once, dispatching each on its prefix. Some branches rewrite text and set
        /// retry, which runs the same line through the dispatch again. checkNotices asks for the
        /// line to be checked against unsupported-command prefixes after dispatch, and newGroup and
        /// repeatsInserted track where block repeats go in the pattern tree.
        /// </summary>
        private void ParseLines()
        {
            string text = "";
            this.lineNumber = 0;
            // True while the current pattern group has not yet received a block repeat; the first
            // such repeat wraps a clone of the group, and later ones insert siblings instead.
            bool newGroup = true;
            // Number of repeat groups inserted before the last children of currentGroup since the
            // last pattern expansion; it sets the insertion index so that later repeats go in
            // front of earlier ones.
            int repeatsInserted = 0;

            var enumerator = this.lines.GetEnumerator();
            while (enumerator.MoveNext())
            {
                this.lineNumber++;
                text = enumerator.Current.ToString();
                bool checkNotices = false;
                bool retry;
                do
                {
                    retry = false;
                    // Lines matching these four tests are skipped without any effect or notice.
                    if (text.StartsWith(Resources2.StringTable.Get(13952)) || text == Resources2.StringTable.Get(14488) || text == "" || text.StartsWith(Resources2.StringTable.Get(1788)))
                    {
                    }
                    else if (text.StartsWith(Resources2.StringTable.Get(14498)))
                    {
                        try
                        {
                            // The first character is dropped and the number after it becomes both
                            // the tool and the symbol id; the diameter is read after the string
                            // from key 14504.
                            text = text.Remove(0, 1);
                            this.symbolId = (this.toolNumber = int.Parse(ReadNumber(ref text)));
                            text = text.Substring(text.IndexOf(Resources2.StringTable.Get(14504)) + 1);
                            string stringDouble = ReadNumber(ref text);
                            if (stringDouble.Length > 0)
                            {
                                this.toolSize = this.ParseToolSize(stringDouble);
                                // A file tool seen for the first time keeps its own number when
                                // Observer has no symbol with that id. Otherwise it gets MaxId() +
                                // 1: for file tool 1 when ids 1 to 5 are taken, symbol 6 is
                                // created and the map holds 1 → 6.
                                if (!this.toolMap.ContainsKey(this.toolNumber))
                                {
                                    if (!this.drawing.Group.Observer.ContainsId(this.toolNumber))
                                    {
                                        this.AddToolSymbol();
                                        this.toolMap.Add(this.toolNumber, this.toolNumber);
                                    }
                                    else
                                    {
                                        int key = this.toolNumber;
                                        this.symbolId = (this.toolNumber = this.drawing.Group.Observer.MaxId() + 1);
                                        this.AddToolSymbol();
                                        this.toolMap.Add(key, this.toolNumber);
                                    }
                                }
                                else
                                {
                                    // A tool that is defined again with a different diameter first
                                    // reuses any symbol with that diameter, without changing the
                                    // map, and only otherwise gets a new id and a new mapping;
                                    // with an equal diameter the mapped id is used.
                                    if (this.drawing.Group.Observer.GetSymbolDiameter(this.toolMap[this.toolNumber]) != this.toolSize)
                                    {
                                        SymbolShapes.SymbolBase existing = this.drawing.Group.Observer.FindByDiameter(this.toolSize);
                                        if (existing == null)
                                        {
                                            int key = this.toolNumber;
                                            this.symbolId = (this.toolNumber = this.drawing.Group.Observer.MaxId() + 1);
                                            this.AddToolSymbol();
                                            this.toolMap[key] = this.toolNumber;
                                        }
                                        else
                                        {
                                            this.symbolId = (this.toolNumber = existing.Id);
                                        }
                                    }
                                    else
                                    {
                                        this.symbolId = (this.toolNumber = this.toolMap[this.toolNumber]);
                                    }
                                }
                            }
                            else
                            {
                                // A tool line without a diameter reuses the mapped symbol and its
                                // diameter. An unknown tool gets a symbol of size 1.0 under its
                                // own number, without the Observer id check used above.
                                if (this.toolMap.ContainsKey(this.toolNumber))
                                {
                                    this.symbolId = this.toolMap[this.toolNumber];
                                    this.toolNumber = this.symbolId;
                                    this.toolSize = this.drawing.Group.Observer.GetSymbolDiameter(this.symbolId);
                                }
                                else
                                {
                                    this.toolSize = 1.0;
                                    this.AddToolSymbol();
                                    this.toolMap.Add(this.toolNumber, this.toolNumber);
                                    this.toolSize = this.drawing.Group.Observer.GetSymbolDiameter(this.toolNumber);
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            this.Log.Append(Resources2.StringTable.Get(14510) + enumerator.Current.ToString());
                            this.Log.AppendLine();
                        }
                    }
                    else if (text == Resources2.StringTable.Get(14564) || text == Resources2.StringTable.Get(14574))
                    {
                        this.state.CurrentMode = Mode.Drill;
                    }
                    else if (text.StartsWith(Resources2.StringTable.Get(14582)))
                    {
                        // Sets the mode to None and takes the position from the rest of the line,
                        // so the move itself creates no primitive, and later coordinate lines draw
                        // nothing until a mode command sets Drill or Rout again.
                        this.state.CurrentMode = Mode.None;
                        text = text.Substring(3);
                        this.ParseCoordinates(text);
                    }
                    else if (text.StartsWith(Resources2.StringTable.Get(14592)))
                    {
                        this.state.Absolute = true;
                    }
                    else if (text.StartsWith(Resources2.StringTable.Get(14602)))
                    {
                        this.state.Absolute = false;
                    }
                    else if (text.StartsWith(Resources2.StringTable.Get(14612)) || text.StartsWith(Resources2.StringTable.Get(14622)))
                    {
                        // Direction comes from which of the two prefixes matched; the first three
                        // characters are then dropped.
                        if (text.StartsWith(Resources2.StringTable.Get(14612)))
                        {
                            this.state.MoveMode = MoveType.CW;
                        }
                        else
                        {
                            this.state.MoveMode = MoveType.CCW;
                        }
                        text = text.Substring(3);
                        if (!text.StartsWith(Resources2.StringTable.Get(14464)) && !text.StartsWith(Resources2.StringTable.Get(14470)))
                        {
                            // Without coordinates, only the radius or centre values are stored,
                            // for a later arc or circle command.
                            this.ParseArcParameters(ref text);
                        }
                        else
                        {
                            this.ParseCoordinates(text);
                            // A circle whose radius does not exceed half the tool diameter is
                            // logged instead of drawn; with a tool of 40 a radius of 15 is
                            // skipped, because 15 ≤ 20.
                            if (this.state.ArcRadius <= this.toolSize / 2.0)
                            {
                                this.Log.AppendLine(Resources2.StringTable.Get(14632) + enumerator.Current.ToString());
                            }
                            else
                            {
                                // The parsed position is the circle centre; AddCircle adds the
                                // offset itself.
                                this.AddCircle(new Geometry2.MilPoint(this.state.PosX, this.state.PosY), this.state.ArcRadius, this.state.MoveMode == MoveType.CW);
                            }
                        }
                    }
                    else
                    {
                        bool lineDone = false;
                        // A motion prefix sets the move type and is stripped; three or two
                        // characters are removed depending on which of the two forms matched. If
                        // the line held only the prefix, lineDone stops any further dispatch.
                        if (text.StartsWith(Resources2.StringTable.Get(14676)) || text.StartsWith(Resources2.StringTable.Get(14686)))
                        {
                            this.state.MoveMode = MoveType.Linear;
                            if (text.StartsWith(Resources2.StringTable.Get(14676)))
                            {
                                text = text.Substring(3);
                            }
                            else
                            {
                                text = text.Substring(2);
                            }
                            lineDone = text.Length == 0;
                        }
                        else if (text.StartsWith(Resources2.StringTable.Get(14694)) || text.StartsWith(Resources2.StringTable.Get(14704)))
                        {
                            this.state.MoveMode = MoveType.CW;
                            if (text.StartsWith(Resources2.StringTable.Get(14694)))
                            {
                                text = text.Substring(3);
                            }
                            else
                            {
                                text = text.Substring(2);
                            }
                            if (text.Length > 0)
                            {
                                // Arc values written straight after the prefix are consumed here;
                                // the coordinates that follow are handled below.
                                this.ParseArcParameters(ref text);
                            }
                            lineDone = text.Length == 0;
                        }
                        else if (text.StartsWith(Resources2.StringTable.Get(14712)) || text.StartsWith(Resources2.StringTable.Get(14722)))
                        {
                            this.state.MoveMode = MoveType.CCW;
                            if (text.StartsWith(Resources2.StringTable.Get(14712)))
                            {
                                text = text.Substring(3);
                            }
                            else
                            {
                                text = text.Substring(2);
                            }
                            if (text.Length > 0)
                            {
                                this.ParseArcParameters(ref text);
                            }
                            lineDone = text.Length == 0;
                        }

                        if (!lineDone)
                        {
                            // Coordinate lines either place a pad, draw by the current move type,
                            // or only move, depending on the mode; a line containing the separator
                            // string from key 14730 always yields one line segment.
                            if (text.StartsWith(Resources2.StringTable.Get(14464)) || text.StartsWith(Resources2.StringTable.Get(14470)))
                            {
                                this.ParseCoordinates(text);
                                if (text.Contains(Resources2.StringTable.Get(14730)))
                                {
                                    // The second point is parsed from three characters past the
                                    // start of the separator. Because it becomes Pos and the first
                                    // point becomes Last, the segment runs from the first point to
                                    // the second; in incremental mode the second point is relative
                                    // to the first.
                                    this.ParseCoordinates(text.Substring(text.IndexOf(Resources2.StringTable.Get(14730)) + 3));
                                    this.AddLine();
                                }
                                else if (this.state.CurrentMode == Mode.Drill)
                                {
                                    this.AddPad();
                                }
                                else if (this.state.CurrentMode != Mode.None)
                                {
                                    if (this.state.MoveMode == MoveType.Linear)
                                    {
                                        this.AddLine();
                                    }
                                    else
                                    {
                                        this.AddArc();
                                    }
                                }
                            }
                            else if (text.StartsWith(Resources2.StringTable.Get(14592)) || text.StartsWith(Resources2.StringTable.Get(14602)) || text.StartsWith(Resources2.StringTable.Get(14740)) || text.StartsWith(Resources2.StringTable.Get(14750)) || text.StartsWith(Resources2.StringTable.Get(14760)) || text.StartsWith(Resources2.StringTable.Get(14770)))
                            {
                            }
                            else if (text.StartsWith(Resources2.StringTable.Get(14780)))
                            {
                                // An offset command clears both axes first, so an axis it omits
                                // resets to zero. The new offset applies to every primitive
                                // emitted afterwards, but not to positions stored earlier or to
                                // coordinates parsed with it.
                                text = text.Substring(3);
                                double offsetX = 0.0;
                                double offsetY = 0.0;
                                if (text.StartsWith(Resources2.StringTable.Get(14464)) && text.Length > 1)
                                {
                                    text = text.Remove(0, 1);
                                    if (text.IndexOf(Resources2.StringTable.Get(14470)) > 0)
                                    {
                                        offsetX = this.ParseCoordinate(SplitAt(ref text, 'Y'));
                                        if (text.Length > 0)
                                        {
                                            offsetY = this.ParseCoordinate(ReadNumber(ref text));
                                        }
                                    }
                                    else
                                    {
                                        if (text.IndexOf(Resources2.StringTable.Get(14470)) == 0)
                                        {
                                            text = text.Remove(0, 1);
                                            if (text.Length > 0)
                                            {
                                                offsetY = this.ParseCoordinate(ReadNumber(ref text));
                                            }
                                        }
                                        else
                                        {
                                            offsetX = this.ParseCoordinate(ReadNumber(ref text));
                                        }
                                    }
                                }
                                else
                                {
                                    if (text.StartsWith(Resources2.StringTable.Get(14470)) && text.Length > 1)
                                    {
                                        text = text.Remove(0, 1);
                                        offsetY = this.ParseCoordinate(ReadNumber(ref text));
                                    }
                                }
                                this.offset = new Geometry2.MilPoint(offsetX, offsetY);
                                // After the offset is applied, the remaining text is still checked
                                // against the unsupported-command prefixes below.
                                checkNotices = true;
                            }
                            else if (text.StartsWith(Resources2.StringTable.Get(14790)))
                            {
                                if (text.StartsWith(Resources2.StringTable.Get(14798)))
                                {
                                    // Nesting pushes the shapes collected so far into the current
                                    // group, then starts a new group whose Parent is those shapes
                                    // and whose only child is the old group, and collects further
                                    // shapes in a fresh element.
                                    if (this.currentShapes != null)
                                    {
                                        this.currentShapes.IncludeFirst = true;
                                    }
                                    else
                                    {
                                        this.currentShapes = new ShapeElement();
                                    }
                                    this.currentGroup.Children.Add(this.currentShapes);
                                    GroupElement group = new GroupElement(this.currentShapes);
                                    group.Children.Add(this.currentGroup);
                                    this.currentGroup = group;
                                    this.currentShapes = new ShapeElement();
                                    newGroup = true;
                                }
                                else if (text.StartsWith(Resources2.StringTable.Get(14808)))
                                {
                                    // This form is rewritten with the string from key 14818 in
                                    // front and dispatched again.
                                    text = Resources2.StringTable.Get(14818) + text;
                                    retry = true;
                                }
                                else if (text.StartsWith(Resources2.StringTable.Get(14826)))
                                {
                                    // Closing a pattern replicates the whole tree onto the layer.
                                    // A group still collecting shapes without IncludeFirst gets
                                    // them inserted as its first child, so that ExpandElement,
                                    // which walks children from last to first, reaches them at the
                                    // end.
                                    this.inPattern = false;
                                    if (!this.currentShapes.IncludeFirst)
                                    {
                                        if (this.currentShapes.Shapes.Count == 0)
                                        {
                                            // A pattern that captured nothing repeats the pad
                                            // placed before it.
                                            this.currentShapes.Shapes.Add(this.lastPad);
                                        }
                                        this.currentGroup.Children.Insert(0, this.currentShapes);
                                    }
                                    Geometry2.MilPoint position = default(Geometry2.MilPoint);
                                    // Expansion starts at the root group's own offset; afterwards
                                    // the state is reset so that a later pattern starts with an
                                    // empty tree.
                                    this.ExpandElement(this.currentGroup, this.currentGroup.Offset.X + position.X, this.currentGroup.Offset.Y + position.Y, ref position);
                                    repeatsInserted = 0;
                                    this.currentShapes = new ShapeElement();
                                    this.currentGroup = new GroupElement(this.currentShapes);
                                    newGroup = true;
                                }
                            }
                            else if (text.StartsWith(Resources2.StringTable.Get(14836)) || text.StartsWith(Resources2.StringTable.Get(14846)))
                            {
                                // The text to draw starts at index 4. If the second
                                // space-separated word is a coordinate, the first word is drawn
                                // there. Otherwise the next line must hold the position and the
                                // whole remainder is drawn; if that next line is not a coordinate,
                                // the text is logged and dropped, and the consumed line is not
                                // dispatched.
                                string label = text.Substring(4);
                                string[] words = label.Split(new char[]
                                {
                                    ' '
                                });
                                bool positionOnNextLine = true;
                                bool positionFound = true;
                                if (words.Length > 1)
                                {
                                    if (words[1].StartsWith(Resources2.StringTable.Get(14464)) || words[1].StartsWith(Resources2.StringTable.Get(14470)))
                                    {
                                        this.ParseCoordinates(words[1]);
                                        positionOnNextLine = false;
                                    }
                                }
                                if (positionOnNextLine)
                                {
                                    if (!enumerator.MoveNext())
                                    {
                                        // A text command on the last line ends parsing of the
                                        // whole file.
                                        return;
                                    }
                                    this.lineNumber++;
                                    text = enumerator.Current.ToString();
                                    if (text.StartsWith(Resources2.StringTable.Get(14464)) || text.StartsWith(Resources2.StringTable.Get(14470)))
                                    {
                                        this.ParseCoordinates(text);
                                    }
                                    else
                                    {
                                        this.Log.AppendLine(Resources2.StringTable.Get(14856) + label + Resources2.StringTable.Get(14900));
                                        positionFound = false;
                                    }
                                }
                                if (positionFound)
                                {
                                    if (!positionOnNextLine)
                                    {
                                        this.AddText(words[0]);
                                    }
                                    else
                                    {
                                        this.AddText(label);
                                    }
                                    checkNotices = true;
                                }
                            }
                            else if (text.StartsWith(Resources2.StringTable.Get(14948)) && text.Length > 1 && char.IsDigit(text[1]))
                            {
                                // The count is read between the first character and the first
                                // coordinate marker. A count ending with the string from key 14808
                                // repeats the whole pattern block rather than the last primitive;
                                // when no coordinate follows, the entire line is parsed, and
                                // because TryParse sets 0 on failure, repeatCount can be 0.
                                int repeatCount = 1;
                                int xIndex = text.IndexOf(Resources2.StringTable.Get(14464));
                                int yIndex = text.IndexOf(Resources2.StringTable.Get(14470));
                                string countText = text;
                                if (xIndex > 0 || yIndex > 0)
                                {
                                    countText = text.Substring(1, ((xIndex > 0) ? xIndex : yIndex) - 1);
                                }
                                bool repeatsBlock = false;
                                if (countText.EndsWith(Resources2.StringTable.Get(14808)))
                                {
                                    countText = countText.Replace(Resources2.StringTable.Get(14808), "");
                                    repeatsBlock = true;
                                }
                                int.TryParse(countText, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out repeatCount);
                                if (!repeatsBlock)
                                {
                                    if (!this.inPattern)
                                    {
                                        // Each copy is cloned from the previous copy and shifted
                                        // by the step through SetOffset, so copies chain along the
                                        // step; a count of 3 adds three primitives after the
                                        // original. Nothing is added without a step or without an
                                        // existing primitive.
                                        if (this.drawing.Group.Selectables.Count > 0 && (xIndex > 0 || yIndex > 0))
                                        {
                                            ShapeElement step = new ShapeElement();
                                            string offsetText = text.Substring((xIndex > 0) ? xIndex : yIndex);
                                            this.ParseOffset(step, offsetText);
                                            Board.Primitive previous = (Board.Primitive)this.drawing.Group.Selectables[this.drawing.Group.Selectables.Count - 1];
                                            for (int j = 0; j < repeatCount; j++)
                                            {
                                                Board.Primitive copy = previous.Clone();
                                                copy.SetOffset(step.Offset.X, step.Offset.Y);
                                                previous = copy;
                                                this.drawing.Group.Selectables.Add(copy);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (this.currentShapes != null && this.currentShapes.Shapes.Count > 0 && (xIndex > 0 || yIndex > 0))
                                        {
                                            ShapeElement step = new ShapeElement();
                                            string offsetText = text.Substring((xIndex > 0) ? xIndex : yIndex);
                                            this.ParseOffset(step, offsetText);
                                            Board.Primitive previous = this.currentShapes.Shapes[this.currentShapes.Shapes.Count - 1];
                                            for (int k = 0; k < repeatCount; k++)
                                            {
                                                Board.Primitive copy = previous.Clone();
                                                copy.SetOffset(step.Offset.X, step.Offset.Y);
                                                previous = copy;
                                                this.currentShapes.Shapes.Add(copy);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    GroupElement repeated;
                                    if (newGroup)
                                    {
                                        // The first block repeat of a group wraps a clone of that
                                        // group and stores one less than the file count, because
                                        // the group itself is also expanded once; a count of 4
                                        // stores 3.
                                        repeated = new GroupElement(this.currentGroup.Clone());
                                        repeatCount--;
                                        repeated.RepeatCount = repeatCount;
                                        if (xIndex > 0 || yIndex > 0)
                                        {
                                            string offsetText = text.Substring((xIndex > 0) ? xIndex : yIndex);
                                            this.ParseOffset(repeated, offsetText);
                                        }
                                        this.currentGroup.Children.Add(repeated);
                                    }
                                    else
                                    {
                                        // Later block repeats become siblings marked as group
                                        // boundaries. If the current group already repeats, it is
                                        // first wrapped in a new group with the same parent, and
                                        // in that case the count is stored without the decrement.
                                        repeated = new GroupElement(this.currentGroup.Parent);
                                        if (xIndex > 0 || yIndex > 0)
                                        {
                                            string offsetText = text.Substring((xIndex > 0) ? xIndex : yIndex);
                                            this.ParseOffset(repeated, offsetText);
                                        }
                                        repeated.IsGroupBoundary = true;
                                        if (this.currentGroup.RepeatCount > 0)
                                        {
                                            GroupElement wrapper = new GroupElement(this.currentGroup.Parent);
                                            wrapper.Children.Add(this.currentGroup);
                                            this.currentGroup = wrapper;
                                        }
                                        else
                                        {
                                            repeatCount--;
                                        }
                                        repeated.RepeatCount = repeatCount;
                                        repeatsInserted++;
                                        // With three children and a first insertion, the index is
                                        // 2, just before the last child; every further insertion
                                        // goes one place earlier, which matters because expansion
                                        // walks children from last to first.
                                        this.currentGroup.Children.Insert(this.currentGroup.Children.Count - repeatsInserted, repeated);
                                    }
                                    newGroup = false;
                                }
                                checkNotices = true;
                            }
                            else if (text.StartsWith(Resources2.StringTable.Get(14954)))
                            {
                                // Starting a pattern makes a fresh group over the current shapes;
                                // from here on, the Add methods collect into currentShapes instead
                                // of the layer.
                                this.currentGroup = new GroupElement(this.currentShapes);
                                this.inPattern = true;
                                newGroup = true;
                            }
                            else if (text.StartsWith(Resources2.StringTable.Get(14964)))
                            {
                                // The line is rewritten to the nesting form from key 14808 and
                                // dispatched again; Replace rewrites every occurrence in the line.
                                text = text.Replace(Resources2.StringTable.Get(14964), Resources2.StringTable.Get(14808));
                                retry = true;
                            }
                            else if (text.StartsWith(Resources2.StringTable.Get(14974)) || text.StartsWith(Resources2.StringTable.Get(14982)))
                            {
                            }
                            else if (text.StartsWith(Resources2.StringTable.Get(14990)) || text.StartsWith(Resources2.StringTable.Get(15000)))
                            {
                                this.state.CurrentMode = Mode.Rout;
                            }
                            else if (text.StartsWith(Resources2.StringTable.Get(15010)) || text.StartsWith(Resources2.StringTable.Get(15020)))
                            {
                                this.state.CurrentMode = Mode.None;
                            }
                            else if (text.StartsWith(Resources2.StringTable.Get(15030)))
                            {
                            }
                            else if (text.StartsWith(Resources2.StringTable.Get(15040)))
                            {
                                // The line is rewritten to the pattern-end form from key 14826 and
                                // dispatched again.
                                text = text.Replace(Resources2.StringTable.Get(15040), Resources2.StringTable.Get(14826));
                                retry = true;
                            }
                            else
                            {
                                // Any other line is checked for notices unless it starts with the
                                // string from key 15050.
                                checkNotices = !text.StartsWith(Resources2.StringTable.Get(15050));
                            }
                        }
                    }
                }
                while (retry);

                // The prefixes are tested against text as left by dispatch, while the logged line
                // is the original from the enumerator.
                if (checkNotices)
                {
                    if (text.StartsWith(Resources2.StringTable.Get(15060)) || text.StartsWith(Resources2.StringTable.Get(15070)))
                    {
                        this.Log.AppendLine(Resources2.StringTable.Get(15080) + enumerator.Current.ToString());
                    }
                    else
                    {
                        if (text.StartsWith(Resources2.StringTable.Get(15160)) || text.StartsWith(Resources2.StringTable.Get(15170)) || text.StartsWith(Resources2.StringTable.Get(15180)) || text.StartsWith(Resources2.StringTable.Get(15190)))
                        {
                            this.Log.AppendLine(Resources2.StringTable.Get(15200) + enumerator.Current.ToString());
                        }
                        else
                        {
                            if (text.StartsWith(Resources2.StringTable.Get(15286)) || text.StartsWith(Resources2.StringTable.Get(15292)) || text.StartsWith(Resources2.StringTable.Get(15298)))
                            {
                                // Lines in this third group are logged only when they lack the
                                // string from key 15304 and are not exactly the string from key
                                // 15320.
                                if (!text.Contains(Resources2.StringTable.Get(15304)) && !(text == Resources2.StringTable.Get(15320)))
                                {
                                    this.Log.AppendLine(Resources2.StringTable.Get(15330) + enumerator.Current.ToString());
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursively replicates a pattern tree onto the layer from the base point (x, y). A group
        /// is run RepeatCount times, each time walking its children from last to first: child
        /// groups are expanded at the base shifted by the group's offset times the repeat index,
        /// and shape children at the running x and y. position accumulates how far the expanded
        /// content reaches, and callers use it to place what follows.
        /// </summary>
        private void ExpandElement(Element2 element, double x, double y, ref Geometry2.MilPoint position)
        {
            if (element is GroupElement)
            {
                if (element.RepeatCount < 1)
                {
                    // A repeat count below 1 is raised to 1 and written back into the element, so
                    // a group runs at least once.
                    element.RepeatCount = 1;
                }
                Geometry2.MilPoint start = new Geometry2.MilPoint(x, y);
                for (int i = 0; i < element.RepeatCount; i++)
                {
                    Geometry2.MilPoint advance = Geometry2.MilPoint.Origin;
                    x = start.X;
                    y = start.Y;
                    if (((GroupElement)element).Children.Count > 0)
                    {
                        for (int j = ((GroupElement)element).Children.Count - 1; j >= 0; j--)
                        {
                            Element2 child = ((GroupElement)element).Children[j];
                            if (child is GroupElement)
                            {
                                this.ExpandElement(child, i * element.Offset.X + x, i * element.Offset.Y + y, ref advance);
                                // After a child group, the running point advances by that child's
                                // offset times its repeat count, or, when the child has no repeat
                                // or no offset, by the extent reported through advance.
                                if (child.RepeatCount > 0 && !child.Offset.IsEmpty())
                                {
                                    x += child.Offset.X * child.RepeatCount;
                                    y += child.Offset.Y * child.RepeatCount;
                                }
                                else
                                {
                                    x += advance.X;
                                    y += advance.Y;
                                }
                            }
                            else
                            {
                                position = this.ExpandShapes(child, x, y, position);
                            }
                        }
                    }
                    else if (((GroupElement)element).Parent != null)
                    {
                        // A group with no children expands its Parent instead, which is how a
                        // wrapped clone from a block repeat reproduces the shapes it was made
                        // from.
                        this.ExpandElement(((GroupElement)element).Parent, i * element.Offset.X + x, i * element.Offset.Y + y, ref position);
                    }
                }
                // The group's total step is added to position, so, for example, 3 repeats with
                // offset (100,0) add (300,0).
                position.X += element.RepeatCount * element.Offset.X;
                position.Y += element.RepeatCount * element.Offset.Y;
                return;
            }
            if (element is ShapeElement)
            {
                position = this.ExpandShapes(element, x, y, position);
            }
        }

        /// <summary>
        /// Adds clones of the stored shapes to the drawing. A negative RepeatCount places one copy
        /// at (x, y) with no step; any other count places one copy per step starting from
        /// index 0 or 1.
        /// </summary>
        private Geometry2.MilPoint ExpandShapes(Element2 element, double x, double y, Geometry2.MilPoint position)
        {
            if (element.RepeatCount < 0)
            {
                foreach (Board.Primitive primitive in ((ShapeElement)element).Shapes)
                {
                    Board.Primitive copy = primitive.Clone();
                    copy.SetOffset(x, y);
                    this.drawing.Group.Selectables.Add(copy);
                }
            }
            else
            {
                if (element.RepeatCount < 1)
                {
                    element.RepeatCount = 1;
                }
                // Without IncludeFirst the step at index 0 is skipped, because those shapes are
                // already on the layer. With RepeatCount 3, offset (100,0) and base (10,0), copies
                // land at 110 and 210, and (200,0) is returned; with RepeatCount 1 nothing is
                // added and position comes back unchanged.
                for (int i = (element.IncludeFirst ? 0 : 1); i < element.RepeatCount; i++)
                {
                    foreach (Board.Primitive primitive in ((ShapeElement)element).Shapes)
                    {
                        Board.Primitive copy = primitive.Clone();
                        copy.SetOffset(i * element.Offset.X + x, i * element.Offset.Y + y);
                        this.drawing.Group.Selectables.Add(copy);
                    }
                    position = new Geometry2.MilPoint(i * element.Offset.X, i * element.Offset.Y);
                }
            }
            return position;
        }

        /// <summary>
        /// Reads a step for a repeat or group from text that starts with a coordinate marker.
        /// Unlike the offset command in ParseLines, only the axes present are written, so an
        /// omitted axis keeps the element's existing offset, which is zero for a new element.
        /// </summary>
        private void ParseOffset(Element2 element, string a)
        {
            if (a.StartsWith(Resources2.StringTable.Get(14464)) && a.Length > 1)
            {
                a = a.Remove(0, 1);
                if (a.IndexOf(Resources2.StringTable.Get(14470)) > 0)
                {
                    element.Offset.X = this.ParseCoordinate(SplitAt(ref a, 'Y'));
                    if (a.Length > 0)
                    {
                        element.Offset.Y = this.ParseCoordinate(ReadNumber(ref a));
                        return;
                    }
                }
                else
                {
                    if (a.IndexOf(Resources2.StringTable.Get(14470)) == 0)
                    {
                        a = a.Remove(0, 1);
                        if (a.Length > 0)
                        {
                            element.Offset.Y = this.ParseCoordinate(ReadNumber(ref a));
                            return;
                        }
                    }
                    else
                    {
                        element.Offset.X = this.ParseCoordinate(ReadNumber(ref a));
                        return;
                    }
                }
            }
            else
            {
                if (a.StartsWith(Resources2.StringTable.Get(14470)) && a.Length > 1)
                {
                    a = a.Remove(0, 1);
                    element.Offset.Y = this.ParseCoordinate(ReadNumber(ref a));
                }
            }
        }

        /// <summary>
        /// Converts a coordinate token to thousandths of an inch, following the zero-suppression
        /// setting. An empty token gives 0, and millimetre values are divided by 25.4 before any
        /// scaling, which gives the same result as scaling first.
        /// </summary>
        private double ParseCoordinate(string stringDouble)
        {
            if (string.IsNullOrEmpty(stringDouble))
            {
                return 0.0;
            }
            double value = double.Parse(stringDouble, Utilities.AppHelper.NumberFormat);
            if (this.state.Units == InputFilter.unit_t.MM)
            {
                value /= 25.399999618530273;
            }
            // When the explicit setting is active and the token lacks the string from key 13600,
            // that string is inserted after the integer digits and the token is parsed again. With
            // 2 integer and 4 fraction digits, a 6-character token gets it after its second
            // character, or after its third when it has 7 characters, as with a sign.
            if (stringDouble.Contains(Resources2.StringTable.Get(13600)) || this.state.ZeroSuppression == InputFilter.omit_zeros_t.EXPLICIT)
            {
                if (!stringDouble.Contains(Resources2.StringTable.Get(13600)))
                {
                    if (stringDouble.Length == this.state.IntegerDigits + this.state.FractionDigits)
                    {
                        stringDouble = stringDouble.Insert(this.state.IntegerDigits, Resources2.StringTable.Get(13600));
                    }
                    else
                    {
                        if (stringDouble.Length == this.state.IntegerDigits + this.state.FractionDigits + 1)
                        {
                            stringDouble = stringDouble.Insert(this.state.IntegerDigits + 1, Resources2.StringTable.Get(13600));
                        }
                    }
                }
                value = double.Parse(stringDouble, Utilities.AppHelper.NumberFormat);
                if (this.state.Units == InputFilter.unit_t.MM)
                {
                    value /= 25.399999618530273;
                }
            }
            else
            {
                // With trailing suppression, the value is scaled by tens until its digit count
                // equals IntegerDigits. With IntegerDigits 2, "125" becomes 12.5 and then 12500,
                // and "5" becomes 50 and then 50000.
                if (this.state.ZeroSuppression == InputFilter.omit_zeros_t.TRAILING)
                {
                    int digitCount = this.CountDigits(stringDouble);
                    if (digitCount > this.MaxDecimals)
                    {
                        this.MaxDecimals = digitCount;
                    }
                    if (!this.HasDecimalPoint && stringDouble.Trim(new char[]
                    {
                        '+'
                    }).Trim(new char[]
                    {
                        '-'
                    }).StartsWith(Resources2.StringTable.Get(15380)))
                    {
                        this.HasDecimalPoint = true;
                    }
                    if (!this.HasTrailingPoint && stringDouble.EndsWith(Resources2.StringTable.Get(15380)))
                    {
                        this.HasTrailingPoint = true;
                    }
                    while (digitCount < this.state.IntegerDigits)
                    {
                        digitCount++;
                        value *= 10.0;
                    }
                    while (digitCount > this.state.IntegerDigits)
                    {
                        digitCount--;
                        value /= 10.0;
                    }
                }
                else
                {
                    int digitCount = this.CountDigits(stringDouble);
                    if (digitCount > this.MaxDecimals)
                    {
                        this.MaxDecimals = digitCount;
                    }
                    if (!this.HasDecimalPoint && stringDouble.Trim(new char[]
                    {
                        '+'
                    }).Trim(new char[]
                    {
                        '-'
                    }).StartsWith(Resources2.StringTable.Get(15380)))
                    {
                        this.HasDecimalPoint = true;
                    }
                    if (!this.HasTrailingPoint && stringDouble.EndsWith(Resources2.StringTable.Get(15380)))
                    {
                        this.HasTrailingPoint = true;
                    }
                    // Otherwise the last FractionDigits digits are the fraction: with 4 fraction
                    // digits, "12500" gives 1.25 and then 1250.
                    value /= System.Math.Pow(10.0, this.state.FractionDigits);
                }
            }
            return value * 1000.0;
        }

        /// <summary>
        /// Returns the token length, minus one when the token starts with either string from keys
        /// 14234 or 14228, so a leading prefix character is not counted as a digit.
        /// </summary>
        private int CountDigits(string token)
        {
            if (token.StartsWith(Resources2.StringTable.Get(14234)) || token.StartsWith(Resources2.StringTable.Get(14228)))
            {
                return token.Length - 1;
            }
            return token.Length;
        }

        /// <summary>
        /// Base node of the pattern tree: Offset is the step between copies, RepeatCount is how
        /// many times ExpandElement or ExpandShapes places the node, and IncludeFirst decides
        /// whether step 0 is placed as well.
        /// </summary>
        internal class Element2
        {
            internal Geometry2.MilPoint Offset;
            internal int RepeatCount;
            internal bool IncludeFirst;

            internal virtual Element2 Clone()
            {
                return new Element2
                {
                    Offset = this.Offset,
                    RepeatCount = this.RepeatCount,
                    IncludeFirst = this.IncludeFirst
                };
            }
        }

        internal class ShapeElement : Element2
        {
            internal System.Collections.Generic.List<Board.Primitive> Shapes;

            /// <summary>
            /// Copies the step, count and flag into a new list, but the list holds the same
            /// primitive objects; expansion clones the primitives themselves when it places them.
            /// </summary>
            internal override Element2 Clone()
            {
                ShapeElement shapeElement = new ShapeElement();
                shapeElement.Offset = this.Offset;
                shapeElement.RepeatCount = this.RepeatCount;
                shapeElement.IncludeFirst = this.IncludeFirst;
                foreach (Board.Primitive item in this.Shapes)
                {
                    shapeElement.Shapes.Add(item);
                }
                return shapeElement;
            }

            public override string ToString()
            {
                // Builds a text summary of the repeat count, offset, IncludeFirst and shape count,
                // using labels from the string table.
                return Resources2.StringTable.Get(60642) + this.RepeatCount + Resources2.StringTable.Get(17174) + this.Offset.X
                       + Resources2.StringTable.Get(60658) + this.Offset.Y + Resources2.StringTable.Get(60668) + IncludeFirst + Resources2.StringTable.Get(60690)
                       + this.Shapes.Count + Resources2.StringTable.Get(60712);
            }

            public ShapeElement()
            {
                this.Shapes = new System.Collections.Generic.List<Board.Primitive>();
            }
        }

        /// <summary>
        /// Pattern node holding children that ExpandElement walks in reverse order, plus a Parent
        /// that it expands in their place when there are none. IsGroupBoundary marks groups created
        /// by a later block repeat.
        /// </summary>
        internal class GroupElement : Element2
        {
            internal Element2 Parent;
            internal System.Collections.Generic.List<Element2> Children;
            internal bool IsGroupBoundary = false;

            internal GroupElement(Element2 parent)
            {
                this.Children = new System.Collections.Generic.List<Element2>();
                this.Parent = parent;
            }

            internal override Element2 Clone()
            {
                // The parent is copied deeply through its own Clone, while children are shared by
                // reference. IncludeFirst and IsGroupBoundary are not copied and keep their
                // defaults in the clone.
                Element2 parentCopy = (this.Parent != null) ? this.Parent.Clone() : null;
                GroupElement groupElement = new GroupElement(parentCopy);
                groupElement.Parent = parentCopy;
                groupElement.RepeatCount = this.RepeatCount;
                groupElement.Offset = this.Offset;
                foreach (Element2 item in this.Children)
                {
                    groupElement.Children.Add(item);
                }
                return groupElement;
            }

            public override string ToString()
            {
                // Summarises the repeat count, offset, child count and, when there is a parent,
                // the parent's repeat count.
                return Resources2.StringTable.Get(60720) + this.RepeatCount + Resources2.StringTable.Get(60736) + this.Offset.X + Resources2.StringTable.Get(60658) + this.Offset.Y + Resources2.StringTable.Get(60752) + this.Children.Count + ((this.Parent == null) ? Resources2.StringTable.Get(6544) : (Resources2.StringTable.Get(60786) + this.Parent.RepeatCount));
            }
        }

        /// <summary>
        /// Chooses how AddArc finds its control point: from stored centre values or from ArcRadius
        /// and the chord.
        /// </summary>
        public enum CircleMode
        {
            Center,
            Radius
        }

        /// <summary>
        /// Decides what a coordinate line creates: Drill places pads, Rout draws lines or arcs by
        /// MoveMode, and None only moves.
        /// </summary>
        public enum Mode
        {
            Drill,
            Rout,
            None
        }

        /// <summary>
        /// Linear makes coordinate lines in Rout mode draw lines; CW and CCW make them draw arcs,
        /// set the arc direction, and choose the side of the centre in the radius construction.
        /// </summary>
        public enum MoveType
        {
            Linear,
            CW,
            CCW
        }

        /// <summary>
        /// Per-file parsing state shared by all parse methods: the number format from the settings,
        /// the current and previous positions, the active modes and the last arc values.
        /// </summary>
        private struct ParserState
        {
            public InputFilter.unit_t Units;
            public int IntegerDigits;
            public int FractionDigits;
            /// <summary>
            /// True when coordinates are absolute; absolute and incremental commands switch it
            /// during parsing.
            /// </summary>
            public bool Absolute;
            public double PosX;
            public double PosY;
            public double LastX;
            public double LastY;
            public ExcellonReader.MoveType MoveMode;
            public ExcellonReader.Mode CurrentMode;
            /// <summary>
            /// Carries over from earlier lines until a radius is read again or AddArc derives one
            /// from centre values.
            /// </summary>
            public double ArcRadius;
            public double ArcCenterX;
            public double ArcCenterY;
            public ExcellonReader.CircleMode CircleDefinition;
            public InputFilter.omit_zeros_t ZeroSuppression;
        }
    }
}
