/*
 * Turns Gerber-style photoplot text into drawing primitives inside a caller-supplied Shape. Either
 * constructor copies the FormatSettings into the parser state and calls ReadCommands, which joins
 * physical lines into statements and splits them into the commandLines list. It then calls
 * ImportLines to build primitives in Document.Group, and logs how many primitives of each kind
 * resulted. ProcessCommand handles the '%'-delimited parameter commands and stores what it parses
 * in Options, MacroBlocks and MacroLines, which later drawing commands share. Failures are written
 * to Log and reported through IsLoaded rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using App.Geometry;
using App.Schematic.Graphics;
using App.Shapes;
using Cad.PadSymbols;
using CadArcShapes;
using CadGeometry;
using CamFormats;
using Utilities;

namespace GerberImport
{
    public partial class GerberParser
    {
        private Hashtable ObjectsByCode;
        private Dictionary<int, string> ApertureDefinitions;

        /// <summary>
        /// Set true only when ReadCommands produced commands, the import ran without an exception,
        /// and Document.Group ended up with at least one selectable.
        /// </summary>
        public bool IsLoaded;
        public string FilePath;
        /// <summary>
        /// Copied from settings.Digits at construction; neither constructor changes it afterwards.
        /// </summary>
        private int IntegerDigits;
        private int FractionDigits;
        /// <summary>
        /// Filled by ReadCommands with one entry per command: '%' statements whole, everything else
        /// as '*'-separated tokens. The constructors empty it once ImportLines has consumed it.
        /// </summary>
        private ArrayList commandLines;
        public Shape Document;
        /// <summary>
        /// Maps "M" plus the lower-cased macro ID to that macro's ArrayList of body lines. A later
        /// definition with the same ID replaces the earlier one.
        /// </summary>
        public Hashtable MacroBlocks;
        /// <summary>
        /// Holds the body of the most recently parsed %AM command. A fresh list is created for each
        /// macro, so bodies already stored in MacroBlocks are not changed by the next definition.
        /// </summary>
        public ArrayList MacroLines;
        private bool isReady;
        /// <summary>
        /// Collects the "No data found" messages, the per-type counts and any exception text, so
        /// callers can show the outcome of the import.
        /// </summary>
        public StringBuilder Log;
        private int commandCount;
        private string lastCommand;
        private ImportSettings Options;
        /// <summary>
        /// When non-null, ReadCommands reads from these bytes instead of opening FilePath. Only the
        /// byte-stream constructor sets it.
        /// </summary>
        private byte[] sourceBytes = null;
        private Dictionary<ArcShape, SegmentedCurve> pendingRegions = new Dictionary<ArcShape, SegmentedCurve>();


        /// <summary>
        /// Returns the current layer-polarity flag. ProcessCommand sets it true on "%LPD*%" and
        /// false on "%LPC*%", and the constructors store its negation in Document.IsMasked.
        /// </summary>
        internal bool IsSkipping()
        {
            return Options._currentObjectPolarProperty;
        }

        /// <summary>
        /// Trims leading whitespace, then returns the text before the first separator and leaves
        /// only the text after it in the ref argument; the separator itself is dropped. For
        /// example, text "%SFA1.5B2.0*%" with 'B' returns "%SFA1.5" and leaves "2.0*%". If the
        /// separator is absent, the whole text is returned and the ref argument becomes empty.
        /// </summary>
        private static string TakeToken(ref string text, char separator)
        {
            text = text.TrimStart();
            string token;
            int index = text.IndexOf(separator);
            if (index == -1)
            {
                token = text;
                text = "";
            }
            else
            {
                token = text.Substring(0, index);
                text = text.Substring(index + 1);
            }
            return token;
        }

        /// <summary>
        /// Counts the digit, sign and decimal-point characters up to the first other character
        /// after the number has started, and takes that many characters from the start. It also
        /// drops the one character that follows them. For example, "123Y45" gives "123" and leaves
        /// "45". Text made only of number characters gives the whole text and leaves it empty.
        /// </summary>
        private static string ReadNumber(ref string text)
        {
            string number = string.Empty;
            bool inNumber = false;
            int length = 0;
            foreach (char c in text)
            {
                if (char.IsDigit(c) || c == '-' || c == '+' || c == '.')
                {
                    length++;
                    inNumber = true;
                }
                else if (inNumber)
                {
                    break;
                }
            }
            number = text.Substring(0, length);
            if (text.Length > length)
            {
                text = text.Substring(length + 1);
            }
            else
            {
                text = text.Substring(length);
            }
            // One string-table value is swapped for another before the number is returned; all
            // other results pass through unchanged.
            if (number == Resources2.StringTable.Get(14234))
            {
                number = Resources2.StringTable.Get(15380);
            }
            return number;
        }

        #region [Constructors]
        /// <summary>
        /// Parses the data supplied in byteStream rather than a file. Parsing starts with linear x1
        /// interpolation and the aperture state OFF, and the zero-omission mode, units, digit
        /// counts and multiquadrant mode are taken from settings. If no commands are found or no
        /// primitives result, it logs "No data found" and leaves IsLoaded false. Any exception is
        /// appended to Log.
        /// </summary>
        public GerberParser(FormatSettings settings, string filename, byte[] byteStream, Shape layer)
        {
            Log = new StringBuilder();
            ObjectsByCode = new Hashtable();
            ApertureDefinitions = new Dictionary<int, string>();
            isReady = true;
            Log = new StringBuilder();

            // Must be stored before ReadCommands runs, because that method decides between a
            // memory stream and FilePath by checking whether this field is null.
            sourceBytes = byteStream;

            ObjectsByCode = new Hashtable();
            ApertureDefinitions = new Dictionary<int, string>();
            IsLoaded = false;
            FilePath = filename;
            Document = layer;
            MacroBlocks = new Hashtable();

            Options.OmitZeros = settings.OmitZeros;
            Options.interpolation = InputFilter.interpolation_t.LINEARx1;
            Options.Units = settings.Unit;
            Options.OmitZeros = settings.OmitZeros;
            Options.apertureState = InputFilter.aperture_state_t.OFF;
            IntegerDigits = settings.Digits.IntegerDigits;
            FractionDigits = settings.Digits.FractionDigits;
            Options.multiquadrant = settings.Multiquadrant;

            try
            {
                commandLines = new ArrayList();

                ReadCommands();

                if (commandLines.Count == 0)
                {
                    Log.AppendLine("No data found");
                    IsLoaded = false;
                    return;
                }

                // Uses the commandLines collected above, so it has to run after ReadCommands.
                ImportLines();

                commandLines.Clear();


                IsLoaded = true;
                // IsLoaded is set to true first, so an import that produced no primitives is
                // turned back into a failure here.
                if (Document.Group.Selectables.Count == 0)
                {
                    Log.AppendLine("No data found");
                    IsLoaded = false;
                    return;
                }

                // Refreshes the group bounds so that the GetBounds call below reflects the
                // primitives just imported.
                Document.UpdateGroupBounds();

                // When the polarity flag is false and the first selectable does not have
                // _surfaceFillapertureInv set, a rectangle covering the whole document bounds is
                // added to the group. This happens before the counting loop below.
                if ((!Options._currentObjectPolarProperty) && Document.Group.Selectables.Count > 0 &&
                    !((Board.Primitive) Document.Group.Selectables[0]).
                        _surfaceFillapertureInv)
                {
                    AddRectangle(Document.GetBounds(),
                                 Document.Group);
                }

                int padCount = 0, macroPadCount = 0, trackCount = 0, arcCount = 0;

                // The type tests run in order, so an object matching several of them is counted
                // once, under the first match, and objects of other types are not counted at all.
                // The foreach cast to Board.Primitive throws InvalidCastException for any other
                // element, and the catch below records it.
                foreach (Board.Primitive primitive in Document.Group.Selectables)
                {
                    if (primitive is ArcShape)
                    {
                        arcCount++;
                    }
                    else if (primitive is SchematicLine)
                    {
                        trackCount++;
                    }
                    else if (primitive is SurfaceShape)
                    {
                        macroPadCount++;
                    }
                    else if (primitive is PadSymbol)
                    {
                        padCount++;
                    }
                }
                Log.AppendLine("Track (+8/+D1) :  " + trackCount.ToString());
                Log.AppendLine("Arc (+D2):  " + arcCount.ToString());
                Log.AppendLine("Pad (+D3): " + padCount.ToString());
                Log.AppendLine("Macro Pad:" + macroPadCount.ToString());

                // Stores the opposite of the final polarity flag, so a file whose last polarity
                // command was "%LPC*%" ends up with IsMasked true.
                Document.IsMasked = !IsSkipping();
            }
            catch (Exception e)
            {
                Log.AppendLine();
                Log.AppendLine("Following exception has occured.");
                Log.Append(e.ToString());
                IsLoaded = false;
            }
        }


        /// <summary>
        /// Builds the parser from a file on disk. The rest matches the byte-stream constructor.
        /// </summary>
        public GerberParser(FormatSettings settings, string filename,
                            Shape layer)
        {
            Log = new StringBuilder();
            ObjectsByCode = new Hashtable();
            ApertureDefinitions = new Dictionary<int, string>();
            isReady = true;
            Log = new StringBuilder();

            ObjectsByCode = new Hashtable();
            ApertureDefinitions = new Dictionary<int, string>();
            // sourceBytes stays null in this constructor, so ReadCommands opens FilePath with
            // FileMode.Open and a missing file throws, which the catch below logs.
            IsLoaded = false;
            FilePath = filename;
            Document = layer;
            MacroBlocks = new Hashtable();

            Options.OmitZeros = settings.OmitZeros;
            Options.interpolation = InputFilter.interpolation_t.LINEARx1;
            Options.Units = settings.Unit;
            Options.OmitZeros = settings.OmitZeros;
            Options.apertureState = InputFilter.aperture_state_t.OFF;
            IntegerDigits = settings.Digits.IntegerDigits;
            FractionDigits = settings.Digits.FractionDigits;
            Options.multiquadrant = settings.Multiquadrant;

            try
            {
                commandLines = new ArrayList();

                ReadCommands();

                if (commandLines.Count == 0)
                {
                    Log.AppendLine("No data found");
                    IsLoaded = false;
                    return;
                }

                ImportLines();

                commandLines.Clear();


                IsLoaded = true;
                if (Document.Group.Selectables.Count == 0)
                {
                    Log.AppendLine("No data found");
                    IsLoaded = false;
                    return;
                }

                Document.UpdateGroupBounds();

                if ((!Options._currentObjectPolarProperty) && Document.Group.Selectables.Count > 0 &&
                    !((Board.Primitive) Document.Group.Selectables[0]).
                        _surfaceFillapertureInv)
                {
                    AddRectangle(Document.GetBounds(),
                                 Document.Group);
                }

                int padCount = 0, macroPadCount = 0, trackCount = 0, arcCount = 0;

                foreach (Board.Primitive primitive in Document.Group.Selectables)
                {
                    if (primitive is ArcShape)
                    {
                        arcCount++;
                    }
                    else if (primitive is SchematicLine)
                    {
                        trackCount++;
                    }
                    else if (primitive is SurfaceShape)
                    {
                        macroPadCount++;
                    }
                    else if (primitive is PadSymbol)
                    {
                        padCount++;
                    }
                }
                Log.AppendLine("Track (+8/+D1) :  " + trackCount.ToString());
                Log.AppendLine("Arc (+D2):  " + arcCount.ToString());
                Log.AppendLine("Pad (+D3): " + padCount.ToString());
                Log.AppendLine("Macro Pad:" + macroPadCount.ToString());
                Document.IsMasked = !IsSkipping();
            }
            catch (Exception e)
            {
                // Unlike the byte-stream constructor, no blank line is written before the message.
                Log.AppendLine("Following exception has occured.");
                Log.Append(e.ToString());
                IsLoaded = false;
            }
        }
        #endregion

        /// <summary>
        /// Reads the source one physical line at a time and buffers text until a line ends with '*'
        /// or '%'. The buffered statement is then cut after each "M02" and after "D01*", and the
        /// pieces are added to commandLines. Empty lines are skipped. Text after the last line that
        /// ends in '*' or '%' is never added.
        /// </summary>
        private void ReadCommands()
        {
            Stream fileStream = null;
            if (sourceBytes == null)
            {
                fileStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
            }
            else
            {
                fileStream = new MemoryStream(sourceBytes);
            }
            // Uses Encoding.Default to turn the bytes into text.
            StreamReader sr = new StreamReader(fileStream, Encoding.Default);

            string line;

            string allDataInOneLine = "";

            while (true)
            {
                line = sr.ReadLine();
                if (line != null)
                {
                    if (line.Length >= 1)
                    {
                        // Lines are concatenated without a separator, so a statement wrapped over
                        // several lines is rejoined exactly. For example, "X100Y" followed by
                        // "200D01*" becomes "X100Y200D01*".
                        allDataInOneLine = allDataInOneLine + line;

                        if (line.EndsWith("*") || line.EndsWith("%"))
                        {
                            line = allDataInOneLine;
                            // Repeated terminators collapse to one, so the '*' split below yields
                            // no empty tokens. Extended commands keep their closing "*%", which
                            // the aperture and polarity handlers look for.
                            while (line.Contains("**"))
                            {
                                line = line.Replace("**", "*");
                            }

                            var lines = new ArrayList();

                            // For example, "X1D01*M02*G04*" yields the chunk "X1D01*M02", and
                            // "*G04*" is left in line for the add below.
                            if (line.Contains("M02"))
                            {
                                // Each chunk ends with the matched "M02", and the remainder
                                // keeps everything after it.
                                while (line.Contains("M02"))
                                {
                                    int mPos = line.IndexOf("M02");
                                    var chunk = line.Substring(0, mPos + 3);
                                    lines.Add(chunk);
                                    line = line.Remove(0, mPos + 3);
                                }

                            }

                            // Whatever remains after the last "M02" is added as well, even when it
                            // is only a terminator.
                            lines.Add(line);


                            bool done;
                            var tempLines = new ArrayList();
                            // Splits a line at its first "D01*" and repeats the whole pass until a
                            // pass changes nothing. This is needed because one pass splits each
                            // line only once. Each piece ends after its "D01*".
                            do
                            {
                                done = false;
                                tempLines = new ArrayList();
                                foreach (var l in lines)
                                {
                                    // For example, "X1D01*X2D01*" becomes "X1D01*" and "X2D01*".
                                    // On the next pass each piece holds a single "D01*" at its end
                                    // and is passed through unchanged.
                                    if (!((string) l).StartsWith("%") && ((string) l).EndsWith("D01*") &&
                                        ((string) l).IndexOf("D01*") != ((string) l).LastIndexOf("D01*"))
                                    {
                                        int pos = ((string) l).IndexOf("D01*");
                                        var chunk = ((string) l).Substring(0, pos + 4);
                                        tempLines.Add(chunk);
                                        tempLines.Add(((string) l).Remove(0, pos + 4));
                                        done = true;
                                        continue;
                                    }
                                    // Covers a line that holds "D01*" followed by other commands.
                                    // For example, "X1D01*G04 x*" becomes "X1D01*" and "G04 x*".
                                    if (!((string) l).StartsWith("%") && !((string) l).EndsWith("D01*") &&
                                        ((string) l).IndexOf("D01*") > 0)
                                    {
                                        int pos = ((string) l).IndexOf("D01*");
                                        var chunk = ((string) l).Substring(0, pos + 4);
                                        tempLines.Add(chunk);
                                        tempLines.Add(((string) l).Remove(0, pos + 4));
                                        done = true;
                                        continue;
                                    }
                                    if (((string) l).StartsWith("%") && !((string) l).EndsWith("D01*") &&
                                        ((string) l).IndexOf("D01*") > 0)
                                    {
                                        int pos = ((string) l).IndexOf("D01*");
                                        var chunk = ((string) l).Substring(0, pos + 4);
                                        tempLines.Add(chunk);
                                        tempLines.Add(((string) l).Remove(0, pos + 4));
                                        done = true;
                                        continue;
                                    }

                                    // The inner loop stops as soon as the remainder no longer
                                    // begins with '%'. The remainder is then handled by the other
                                    // cases on the next pass.
                                    if (((string) l).StartsWith("%") &&
                                        ((string) l).IndexOf("D01*") != ((string) l).LastIndexOf("D01*"))
                                    {
                                        string newLine = (string) l;
                                        while (newLine.StartsWith("%") && newLine.Contains("D01*"))
                                        {
                                            var pos = newLine.IndexOf("D01*");
                                            var chunk = newLine.Substring(0, pos + 4);
                                            tempLines.Add(chunk);
                                            newLine = newLine.Remove(0, pos + 4);
                                        }
                                        if (newLine.Length > 0)
                                            tempLines.Add(newLine);
                                        done = true;
                                        continue;
                                    }

                                    tempLines.Add(l);
                                }
                                lines = tempLines;
                            } while (done);


                            // '%' pieces go in whole, keeping their '*' so that handlers can
                            // compare against literals such as "%LPD*%". Other pieces are split on
                            // '*', empty tokens are dropped and leading whitespace is trimmed, so
                            // "G01X1D01*" becomes "G01X1D01".
                            foreach (string l in lines)
                            {
                                if (l[0] != '%')
                                {
                                    foreach (String token in l.Split('*'))
                                    {
                                        if (token.Length > 0)
                                        {
                                            commandLines.Add(token.TrimStart());
                                        }
                                    }
                                }
                                else
                                    commandLines.Add(l);
                            }
                            allDataInOneLine = "";
                        }
                    }
                }
                else
                {
                    break;
                }
            }

            // Closes the reader and the underlying stream once the end of the data is reached.
            sr.Close();
            fileStream.Close();
            fileStream.Dispose();
            GC.Collect();
        }


        /// <summary>
        /// Returns true when the current element of lines is a parameter command handled here, and
        /// false otherwise, leaving the command to the caller. The prefix tests run in order and
        /// the first match wins. Only the %AM branch moves the enumerator; the others read just the
        /// current element.
        /// </summary>
        private bool ProcessCommand(ref IEnumerator lines)
        {
            string currentLine = string.Empty;

            currentLine = lines.Current.ToString();

            if (currentLine.StartsWith("%ADD"))
            {
                ParseAperture(currentLine);
                return true;
            }
            if (currentLine.StartsWith("%FS"))
            {
                ParseFormat(currentLine);
                return true;
            }
            if (currentLine.StartsWith("%MO"))
            {
                ParseUnits(currentLine);

                return true;
            }
            if (currentLine.StartsWith("%AM"))
            {
                // Macro body lines are either the '*'-separated parts after the ID on the same
                // line, or, when that line holds no inner '%', the following commands up to the
                // next one that starts with '%' or the end of the data. That closing command is
                // left current and is not processed here.
                MacroLines = new ArrayList();
                // For example, "%AMBOX*1,1,2,0,0*%" becomes "BOX*1,1,2,0,0*%". The ID is "BOX",
                // and the split adds "1,1,2,0,0" to the body and stops at the "%" part. The macro
                // is stored under "Mbox".
                currentLine = currentLine.Remove(0, 3).Trim();

                // Used as the ID only when no '*' follows the name; every '%' is stripped from it.
                string apertureID = currentLine.Replace("%", "");
                bool innerLoop = false;

                if (currentLine.IndexOf("*") > 0)
                {
                    apertureID = currentLine.Substring(0, currentLine.IndexOf("*"));
                    string[] newLine = currentLine.Split('*');

                    for (int i = 1; i < newLine.Length; i++)
                    {
                        if (((string) newLine[i]).StartsWith("%"))
                        {
                            innerLoop = true;
                            break;
                        }
                        if (newLine[i] != "")
                            MacroLines.Add(newLine[i]);
                    }
                }

                if (!innerLoop)
                {
                    while (lines.MoveNext() && !(currentLine = lines.Current.ToString()).StartsWith("%"))
                    {
                        MacroLines.Add(currentLine);
                    }
                }

                // Lower-casing makes macro IDs case-insensitive, and the "M" prefix forms the key
                // under which the macro is stored.
                if (!MacroBlocks.ContainsKey(("M" + apertureID.ToLowerInvariant())))
                {
                    MacroBlocks.Add(("M" + apertureID.ToLowerInvariant()), MacroLines);
                }
                else
                {
                    MacroBlocks["M" + apertureID.ToLowerInvariant()] = MacroLines;
                }

                return true;
            }
            // For example, "%SFA1.5B2.0*%": the text after 'B' up to '*' gives ScaleY 2.0, and the
            // text after the 'A' of "%SFA1.5" gives ScaleX 1.5. Both are parsed with
            // AppHelper.NumberFormat, so text that is not a number throws FormatException.
            if (currentLine.StartsWith("%SF"))
            {
                string apDef = TakeToken(ref currentLine, 'B');

                Options.ScaleY = double.Parse(TakeToken(ref currentLine, '*'),
                                                           AppHelper.NumberFormat);

                TakeToken(ref apDef, 'A');


                Options.ScaleX = double.Parse(apDef, AppHelper.NumberFormat);

                return true;
            }
            // MirrorX depends only on whether the text after the first 'B' starts with 'X'.
            // MirrorY depends on whether the text after the first 'A' of the part before it starts
            // with 'X'. Any other text sets each flag to false.
            if (currentLine.StartsWith("%ASA"))
            {
                string aperDef = TakeToken(ref currentLine, 'B');

                if (currentLine.StartsWith("X"))
                {
                    Options.MirrorX = true;
                }
                else
                {
                    Options.MirrorX = false;
                }

                TakeToken(ref aperDef, 'A');

                if (aperDef.StartsWith("X"))
                {
                    Options.MirrorY = true;
                }
                else
                {
                    Options.MirrorY = false;
                }

                return true;
            }
            if (currentLine.StartsWith("%AMIR"))
            {
                string inScale = TakeToken(ref currentLine, 'B');
                if (currentLine.Length > 0)
                {
                    Options._imageRotAngle = ParseLength(TakeToken(ref currentLine, '*'));
                }
                TakeToken(ref inScale, 'A');
                if (inScale.Length > 0)
                {
                    Options.ScaleY = ParseLength(inScale);
                }
                return true;
            }
            // Maps the keywords POS, NEG and OPS after "%IP" to 90, 180 and 270 in _imagePolar,
            // and any other text to 0.
            if (currentLine.StartsWith("%IP"))
            {
                currentLine = currentLine.Remove(0, 3);
                if (currentLine.StartsWith("POS"))
                {
                    Options._imagePolar = 90;
                }
                else if (currentLine.StartsWith("NEG"))
                {
                    Options._imagePolar = 180;
                }
                else if (currentLine.StartsWith("OPS"))
                {
                    Options._imagePolar = 270;
                }
                else
                {
                    Options._imagePolar = 0;
                }
                return true;
            }
            if (currentLine.StartsWith("%AMI"))
            {
                string inOffset = TakeToken(ref currentLine, 'B');
                if (currentLine.Length > 0)
                {
                    Options.OffsetX = ParseLength(TakeToken(ref currentLine, '*'));
                }
                TakeToken(ref inOffset, 'A');
                if (inOffset.Length > 0)
                {
                    Options.OffsetY = ParseLength(inOffset);
                }
                return true;
            }
            // "%SR*%" alone resets both repeat counts to 1. Otherwise the values after 'J' and 'I'
            // become StepDistanceY and StepDistanceX. In millimetres they are divided by 25.4 and
            // multiplied by 1000, so J2.54 gives 100; in other units they are only multiplied by
            // 1000, so J0.1 gives 100. A count whose letter is missing defaults to 1.
            if (currentLine.StartsWith("%SR"))
            {
                if (currentLine == "%SR*%")
                {
                    Options.StepCountY = 1;
                    Options.StepCountX = 1;
                    currentLine = "";
                }
                else
                {
                    string repYpos = TakeToken(ref currentLine, 'J');
                    if (currentLine.Length > 0)
                    {
                        Options.StepDistanceY = double.Parse(
                            TakeToken(ref currentLine, '*'), AppHelper.NumberFormat);

                        if (Options.Units == InputFilter.unit_t.MM)
                        {
                            Options.StepDistanceY = Options.StepDistanceY/25.4f*1000;
                        }
                        else
                        {
                            Options.StepDistanceY = Options.StepDistanceY*1000;
                        }
                    }

                    string repXpos = TakeToken(ref repYpos, 'I');
                    if (repYpos.Length > 0)
                    {
                        Options.StepDistanceX = double.Parse(repYpos,
                                                                        AppHelper.NumberFormat);
                        if (Options.Units == InputFilter.unit_t.MM)
                        {
                            Options.StepDistanceX = Options.StepDistanceX/25.4f*1000;
                        }
                        else
                        {
                            Options.StepDistanceX = Options.StepDistanceX*1000;
                        }
                    }

                    repYpos = TakeToken(ref repXpos, 'Y');
                    if (repXpos.Length > 0)
                    {
                        Options.StepCountX = int.Parse(TakeToken(ref repXpos, '*'),
                                                             AppHelper.NumberFormat);
                    }
                    else
                    {
                        Options.StepCountX = 1;
                    }
                    TakeToken(ref repYpos, 'X');
                    if (repYpos.Length > 0)
                    {
                        Options.StepCountY = int.Parse(TakeToken(ref repYpos, '*'),
                                                             AppHelper.NumberFormat);
                    }
                    else
                    {
                        Options.StepCountY = 1;
                    }
                }
                return true;
            }
            // These two exact commands set the polarity flag read by IsSkipping and by the
            // constructors' rectangle and IsMasked logic.
            if (currentLine == "%LPD*%")
            {
                Options._currentObjectPolarProperty = true;
                return true;
            }
            if (currentLine == "%LPC*%")
            {
                Options._currentObjectPolarProperty = false;
                return true;
            }
            if (currentLine == "%IPPOS*%")
            {
                Options._isImageNegative = false;
                return true;
            }
            if (currentLine == "%IPNEG*%")
            {
                Options._isImageNegative = true;
                return true;
            }
            // Reached for every command that matched none of the tests above, including all
            // commands that do not start with '%'.
            return false;
        }
    }
}
