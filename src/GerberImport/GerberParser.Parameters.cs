/*
 * Parses Gerber header statements: aperture definitions, the unit statement and the coordinate
 * format, plus the numeric dimension text inside them. ParseAperture reads the aperture number
 * with ParseLeadingInt and records the definition. It gives a new id to a number already used by a
 * symbol. It then either hands a macro-based aperture to ProcessEntityGroup or builds a standard
 * circle, rectangle, obround or polygon symbol. Plain shapes become symbols in
 * Document.Group.Observer, while shapes with holes and polygons also store an OutlineBuilder in
 * Document.Group.Properties under a group name. Every dimension goes through ParseLength, whose
 * result depends on Options.Units, so ParseUnits has to run before apertures for millimetre values
 * to be converted. ParseFormat sets zero omission and coordinate mode on Options and the digit
 * counts on the parser.
 */
using System;
using System.Collections.Generic;
using App.Shapes;
using App.Outlines;
using CadGeometry;
using CircleShapes;
using Geometry;
using Geometry.Shapes;
using OvalShapes;
using Shapes.RoundedRect;
using Utilities;
using CADClasses;
using Shapes.Square;
using Shapes.Text;
using System.Text.RegularExpressions;

namespace GerberImport
{
	public partial class GerberParser
	{
        /// <summary>
        /// Registers one aperture definition. The letter after the number picks the branch: C, R, O
        /// and P build standard apertures, and anything else is treated as a macro aperture. Each
        /// branch returns after registering its symbol, and a wrong parameter count or invalid size
        /// throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ParseAperture(string definition)
		{
			string macroParams = "";
			int code = ParseLeadingInt(definition);
            string previousDefinition = "";
            // The previous text is kept so a redefinition can be compared with it below; the
            // dictionary always ends up holding the newest text.
            if (ApertureDefinitions.ContainsKey(code))
            {
                previousDefinition = ApertureDefinitions[code];
                ApertureDefinitions[code] = definition;
            }
            else
            {
                ApertureDefinitions.Add(code, definition);
            }
			int numberLength;
			string shapeText;
			// If the number already belongs to a symbol, an identical repeat of the text is
			// ignored, while a new or changed text gets the next free id. ObjectsByCode maps the
			// file's number to that id and the log records it. Example: if 10 is taken and MaxId()
			// is 42, the aperture is built as 43 and ObjectsByCode[10] becomes 43.
			if (Document.Group.Observer.Symbols.ContainsKey(code))
			{
                if (string.IsNullOrEmpty(previousDefinition) || previousDefinition != ApertureDefinitions[code])
                {
                    int originalCode = code;
                    code = Document.Group.Observer.MaxId() + 1;
                    if (!ObjectsByCode.ContainsKey(originalCode))
                    {
                        ObjectsByCode.Add(originalCode, code);
                    }
                    else
                    {
                        ObjectsByCode[originalCode] = code;
                    }
                    Log.AppendLine("%ADD" + originalCode + "C," + code + "*%");
                }
                else
                    return;
			}
			numberLength = CountLeadingNumberChars(definition);
			shapeText = definition.Substring(numberLength - 1);
			if (!shapeText.StartsWith("C") && !shapeText.StartsWith("R") && !shapeText.StartsWith("O") && !shapeText.StartsWith("P"))
			{
				// Parameters after the first comma go on as macroParams. Leading digits are split
				// off as macroNumber, and percent signs and asterisks are removed before
				// lowercasing, so the key built below ignores case and those delimiters.
				if (definition.IndexOf(",") >= 0)
				{
					macroParams = definition.Substring(definition.IndexOf(",") + 1);
					definition = definition.Substring(0, definition.IndexOf(","));
				}
				definition = definition.Substring(definition.IndexOf("%AM'") + 3);
				string macroNumber = "";
				string text = definition;
				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					if (!char.IsDigit(c))
					{
						break;
					}
					macroNumber += c.ToString();
				}
				definition = definition.Substring(macroNumber.Length);
				definition = definition.Replace("%", "");
				definition = definition.Replace("*", "");
				definition = definition.ToLowerInvariant();
				// The key includes the macro number and the lowercased group name, so the same
				// macro in different groups gives separate entries.
				// The macro's body is stored under "M" and its lowercased name, the text after the code.
				ProcessEntityGroup("AM-" + definition + "-" + macroNumber + "-" + Document.Group.Label.ToLowerInvariant(), "M" + shapeText.Split(',', '*')[0].ToLowerInvariant(), code, macroParams);
			}
			else
			{
				if (shapeText.StartsWith("C"))
				{
					// The same cutting is done in each standard branch: shapeText loses everything
					// from its last '*', and the parameter list runs from after the first comma to
					// the last '*', split on 'X'. Example: "%ADD10C,0.05X0.02*%" in inches gives a
					// diameter of 50 and a round hole of 20. A shapeText without '*' makes
					// Substring throw.
					shapeText = shapeText.Substring(0, shapeText.LastIndexOf("*"));
					definition = definition.Substring(definition.IndexOf(',') + 1);
					if (definition.LastIndexOf("*") > 0)
					{
						definition = definition.Substring(0, definition.LastIndexOf("*"));
					}
					string[] parts = definition.Split(new char[]
					{
						'X'
					});
					if (parts.Length < 1 || parts.Length > 3)
					{
						throw new Exception("Invalid C-Macros Encountered - T-Aperture " + shapeText);
					}
					// ParseLength returns -1 for an empty part, and that is clamped here to a zero
					// diameter. The R and O branches have no such clamp, so an empty width there
					// fails the check and throws.
					double diameter = ParseLength(parts[0]);
					if (diameter < 0.0)
					{
						diameter = 0.0;
					}
					double holeX = 0.0;
					double holeY = 0.0;
					bool roundHole = true;
					if (parts.Length > 1)
					{
						holeX = ParseLength(parts[1]);
						if (parts.Length == 3)
						{
							roundHole = false;
							holeY = ParseLength(parts[2]);
						}
					}
					// One extra part is a round hole of diameter holeX. Two extra parts make a
					// rectangular hole holeX by holeY, and both sizes must then be non-zero. A
					// hole larger than the diameter is rejected.
					if (holeX > diameter || holeY > diameter || diameter < 0.0 || (!roundHole && (holeX == 0.0 || holeY == 0.0)))
					{
						throw new Exception("Invalid C-Macros Encountered - T-Aperture " + shapeText);
					}
					// Without a hole the aperture is a plain CircleSymbol with bounds centred on
					// the origin.
					if (holeX == 0.0 && holeY == 0.0)
					{
						CircleSymbol circle = new CircleSymbol();
						circle.Id = code;
						circle.Size = diameter;
						circle.Bounds = new RectangleD(-circle.Size / 2.0, -circle.Size / 2.0, circle.Size, circle.Size);
						circle.Kind = Symbol_Type.r;
						Document.Group.Observer.Add(circle);
						return;
					}
                    // A shape with a hole is represented twice. A TextSymbol named after the group
                    // goes into the observer, and the OutlineBuilder holding the filled surface
                    // goes into Properties under the same name, replacing any earlier builder with
                    // that name.
                    OutlineBuilder builder = new OutlineBuilder();
					builder.Group.IsFilled = true;
					builder.GroupName = code.ToString() + shapeText;
					builder.GroupName = builder.GroupName.Replace(",", ",");
					SurfaceShape surface = BuildObroundShape(diameter, holeX, holeY, roundHole, builder.Group);
					builder.Group.Selectables.Add(surface);
					surface.ApertureIndex = code;
					TextSymbol symbol = new TextSymbol(builder.GroupName, code);
					symbol.Size = diameter;
					Document.Group.Observer.Add(symbol);
					if (!Document.Group.Properties.ContainsKey(builder.GroupName))
					{
						Document.Group.Properties.Add(builder.GroupName, builder);
						return;
					}
					Document.Group.Properties[builder.GroupName] = builder;
					return;
				}
				else if (shapeText.StartsWith("R"))
				{
					shapeText = shapeText.Substring(0, shapeText.LastIndexOf("*"));
					definition = definition.Substring(definition.IndexOf(',') + 1);
					if (definition.LastIndexOf("*") > 0)
					{
						definition = definition.Substring(0, definition.LastIndexOf("*"));
					}
					string[] parts = definition.Split(new char[]
					{
						'X'
					});
					if (parts.Length < 1 || parts.Length > 4)
					{
						throw new Exception("Invalid R-Macros Encountered - T-Aperture " + shapeText);
					}
					// A single part gives equal sides, because height defaults to width. Holes are
					// checked against the shorter side.
					double width = ParseLength(parts[0]);
					double height = width;
					if (parts.Length > 1)
					{
						height = ParseLength(parts[1]);
					}
					double holeX = 0.0;
					double holeY = 0.0;
					bool roundHole = true;
					if (parts.Length > 2)
					{
						holeX = ParseLength(parts[2]);
						if (parts.Length == 4)
						{
							roundHole = false;
							holeY = ParseLength(parts[3]);
						}
					}
					if (holeX > Math.Min(width, height) || holeY > Math.Min(width, height) || width < 0.0 || height < 0.0 || (!roundHole && (holeX == 0.0 || holeY == 0.0)))
					{
						throw new Exception("Invalid R-Macros Encountered - T-Aperture " + shapeText);
					}
					if (holeX == 0.0 && holeY == 0.0)
					{
						// Sides that differ by more than 1E-07 give a RoundedRectSymbol whose Size
						// is the shorter side. Otherwise a SquareSymbol is built with Size and
						// Size2 both set to width. Example: 0.06X0.04 inches gives width 60,
						// height 40 and Size 40.
						if (Math.Abs(width - height) > 1E-07)
						{
							RoundedRectSymbol rect = new RoundedRectSymbol();
							rect.Id = code;
							rect.Width = width;
							rect.Height = height;
							if (rect.Width == rect.Height)
							{
								rect.Size = rect.Width;
							}
							else
							{
								rect.Size = Math.Min(height, width);
							}
							rect.Bounds = new RectangleD(-rect.Width / 2.0, -rect.Height / 2.0, rect.Width, rect.Height);
							rect.Kind = Symbol_Type.rect;
							Document.Group.Observer.Add(rect);
							return;
						}
                        SquareSymbol square = new SquareSymbol();
						square.Id = code;
						square.Size2 = (square.Size = width);
						square.Bounds = new RectangleD(-square.Size / 2.0, -square.Size / 2.0, square.Size, square.Size);
						square.Kind = Symbol_Type.s;
						Document.Group.Observer.Add(square);
						return;
					}
					else
					{
                        OutlineBuilder builder = new OutlineBuilder();
						builder.Group.IsFilled = true;
						builder.GroupName = code.ToString() + shapeText;
						SurfaceShape surface = BuildRectangleShape(width, height, holeX, holeY, roundHole, builder.Group);
						builder.Group.Selectables.Add(surface);
						surface.ApertureIndex = code;
						TextSymbol symbol = new TextSymbol(builder.GroupName, code);
						// The TextSymbol gets a Size only for a square outline; any other
						// rectangle keeps the size it was constructed with.
						if (width == height)
						{
							symbol.Size = width;
						}
						Document.Group.Observer.Add(symbol);
						if (!Document.Group.Properties.ContainsKey(builder.GroupName))
						{
							Document.Group.Properties.Add(builder.GroupName, builder);
							return;
						}
						Document.Group.Properties[builder.GroupName] = builder;
						return;
					}
				}
				else if (shapeText.StartsWith("O"))
				{
					shapeText = shapeText.Substring(0, shapeText.LastIndexOf("*"));
					definition = definition.Substring(definition.IndexOf(',') + 1);
					if (definition.LastIndexOf("*") > 0)
					{
						definition = definition.Substring(0, definition.LastIndexOf("*"));
					}
					string[] parts = definition.Split(new char[]
					{
						'X'
					});
					// Obround apertures need both width and height. Without a hole the
					// OvalSymbol's Size is the longer side, so 60 by 40 gives 60.
					if (parts.Length < 2 || parts.Length > 4)
					{
						throw new Exception("Invalid O-Macros Encountered - T-Aperture " + shapeText);
					}
					double width = ParseLength(parts[0]);
					double height = ParseLength(parts[1]);
					double holeX = 0.0;
					double holeY = 0.0;
					bool roundHole = true;
					if (parts.Length > 2)
					{
						holeX = ParseLength(parts[2]);
						if (parts.Length == 4)
						{
							roundHole = false;
							holeY = ParseLength(parts[3]);
						}
					}
					if (holeX > Math.Min(width, height) || holeY > Math.Min(width, height) || width < 0.0 || height < 0.0 || (!roundHole && (holeX == 0.0 || holeY == 0.0)))
					{
						throw new Exception("Invalid O-Macros Encountered - T-Aperture " + shapeText);
					}
					if (holeX == 0.0 && holeY == 0.0)
					{
                        OvalSymbol oval = new OvalSymbol();
						oval.Id = code;
						oval.Width = width;
						oval.Height = height;
						oval.Size = Math.Max(width, height);
						oval.Bounds = new RectangleD(-oval.Width / 2.0, -oval.Height / 2.0, oval.Width, oval.Height);
						oval.Kind = Symbol_Type.oval;
						Document.Group.Observer.Add(oval);
						return;
					}
					else
                    {
						OutlineBuilder builder = new OutlineBuilder();
						builder.Group.IsFilled = true;
						builder.GroupName = code.ToString() + shapeText;
						SurfaceShape surface = CreateRectangle(width, height, holeX, holeY, roundHole, builder.Group);
						builder.Group.Selectables.Add(surface);
						surface.ApertureIndex = code;
						TextSymbol symbol = new TextSymbol(builder.GroupName, code);
						Document.Group.Observer.Add(symbol);
						if (!Document.Group.Properties.ContainsKey(builder.GroupName))
						{
							Document.Group.Properties.Add(builder.GroupName, builder);
							return;
						}
						Document.Group.Properties[builder.GroupName] = builder;
						return;
					}
                }
                else if (shapeText.StartsWith("P"))
                {
					shapeText = shapeText.Substring(0, shapeText.LastIndexOf("*"));
					definition = definition.Substring(definition.IndexOf(',') + 1);
					if (definition.LastIndexOf("*") > 0)
					{
						definition = definition.Substring(0, definition.LastIndexOf("*"));
					}
					string[] parts = definition.Split(new char[]
					{
						'X'
					});
					// The parts are diameter, vertex count, rotation in degrees, then optional
					// hole sizes; a fifth part makes the hole rectangular. Rotation is read with
					// double.Parse rather than ParseLength, so it is neither unit converted nor
					// multiplied by 1000.
					if (parts.Length < 2 || parts.Length > 5)
					{
						throw new Exception("Invalid P-Macros Encountered - T-Aperture " + shapeText);
					}
					double diameter = ParseLength(parts[0]);
					int vertices = int.Parse(parts[1]);
					double rotation = 0.0;
					double holeX = 0.0;
					double holeY = 0.0;
					bool roundHole = true;
					if (parts.Length > 2)
					{
						rotation = double.Parse(parts[2], AppHelper.NumberFormat);
						if (parts.Length > 3)
						{
							holeX = ParseLength(parts[3]);
						}
						if (parts.Length > 4)
						{
							roundHole = false;
							holeY = ParseLength(parts[4]);
						}
					}
					// The loops bring rotation into the range -360 to 360, so 725 becomes 365 and
					// then 5. After them, only the vertex count (3 to 12), the hole sizes and the
					// diameter decide the check below.
					while (rotation > 360.0)
					{
						rotation -= 360.0;
					}
					while (rotation < -360.0)
					{
						rotation += 360.0;
					}
					if (vertices < 3 || vertices > 12 || rotation < -360.0 || rotation > 360.0 || holeX > diameter || holeY > diameter || diameter < 0.0)
					{
						throw new Exception("Invalid P-Macros Encountered - T-Aperture " + shapeText);
					}
                    OutlineBuilder builder = new OutlineBuilder();
					builder.Group.IsFilled = true;
					builder.GroupName = code.ToString() + shapeText;
					SurfaceShape surface = CreateRegularPolygon(diameter, vertices, rotation, holeX, holeY, roundHole, builder.Group);
					builder.Group.Selectables.Add(surface);
					surface.ApertureIndex = code;
					TextSymbol symbol = new TextSymbol(builder.GroupName, code);
					Document.Group.Observer.Add(symbol);
					// If the TextSymbol has no positive size after being added, its bounds come
					// from its polygon when it has one, else from the builder's group bounds. Size
					// then becomes the larger side of those bounds.
					if (symbol.Size <= 0.0)
					{
                        ShapePath path = symbol.GetPolygon();
						if (path != null)
						{
							path.RecalculateEnvelope();
							symbol.Bounds = path.EnsureEnvelope();
						}
						else
						{
							symbol.Bounds = builder.GetGroupBounds();
						}
						symbol.Size = Math.Max(symbol.Bounds.Width, symbol.Bounds.Height);
					}
					if (!Document.Group.Properties.ContainsKey(builder.GroupName))
					{
						Document.Group.Properties.Add(builder.GroupName, builder);
						return;
					}
					Document.Group.Properties[builder.GroupName] = builder;
				}
			}
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ParseUnits(string text)
		{
			// Removing the delimiters first lets a statement such as "%MOMM*%" end in "MM".
			text = text.Replace("*", "");
			text = text.Replace("%", "");
			// Only a text ending in "MM" selects millimetres. Every other unit string, including
			// an empty one, falls back to inches.
			if (text.EndsWith("MM"))
			{
				Options.Units = InputFilter.unit_t.MM;
				return;
			}
			Options.Units = InputFilter.unit_t.INCH;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ParseFormat(string format)
		{
			// Each setting changes only when its marker is present. A format string that matches
			// none of the markers keeps the earlier value.
			if (format.IndexOf("FSLAX") > -1)
			{
				Options.OmitZeros = InputFilter.omit_zeros_t.LEADING;
			}
			else if (format.IndexOf("FSTAX") > -1)
			{
				Options.OmitZeros = InputFilter.omit_zeros_t.TRAILING;
			}
			else if (format.IndexOf("FSNAX") > -1)
			{
				Options.OmitZeros = InputFilter.omit_zeros_t.EXPLICIT;
			}
			if (format.IndexOf("FSLA") > -1)
			{
				Options.CoordinateMode = InputFilter.coordinate_t.ABSOLUTE;
			}
			else if (format.IndexOf("FSIN") > -1)
			{
				Options.CoordinateMode = InputFilter.coordinate_t.INCREMENTAL;
			}
			// The two characters after the first 'X' are read as single digits. Example:
			// "%FSLAX25Y25*%" gives IntegerDigits 2 and FractionDigits 5. Fewer than two
			// characters, or a non-digit, makes this throw.
			int index = format.IndexOf('X');
			if (index >= 0)
			{
				format = format.Remove(0, index + 1);
				this.IntegerDigits = int.Parse(format[0].ToString());
				this.FractionDigits = int.Parse(format[1].ToString());
			}
		}

        /// <summary>
        /// Converts a dimension to thousandths of an inch. It accepts a plain number, with a comma
        /// taken as the decimal point, or one expression a/b, aXb, a-b or a+b. Millimetre input is
        /// divided by 25.4 before scaling. Example: with MM units "2.54" becomes 0.1 inch and
        /// returns 100; in inches "0.05" returns 50.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private double ParseLength(string text)
		{
			double value = 0.0;
			try
			{
				// Sign pairs collapse to a single '+' and one leading '+' is dropped, so "--0.5"
				// becomes "0.5".
				text = text.Replace("--", "+").Replace("++", "+").Replace("-+", "+").Replace("+-", "+");
				if (text.StartsWith("+"))
				{
					text = text.Substring(1);
				}
				if (text.IndexOf('/') > -1)
				{
					string left = text.Substring(0, text.IndexOf("/"));
					string right = text.Substring(text.IndexOf("/") + 1);
					double leftValue = double.Parse(left, AppHelper.NumberFormat);
					double rightValue = double.Parse(right, AppHelper.NumberFormat);
					value = leftValue / rightValue;
				}
				else if (text.IndexOf('X') > -1)
				{
					string left = text.Substring(0, text.IndexOf("X"));
					string right = text.Substring(text.IndexOf("X") + 1);
					double leftValue = double.Parse(left, AppHelper.NumberFormat);
					double rightValue = double.Parse(right, AppHelper.NumberFormat);
					value = leftValue * rightValue;
				}
				else
				{
					// Empty text returns -1 straight from here, skipping the unit conversion and
					// the scaling by 1000. Callers see it as a negative size.
					if (text.Length == 0)
					{
						return -1.0;
					}
					// A '-' after the first character means subtraction, while a leading '-' stays
					// part of the number. So "-1-0.5" gives -1.5 before scaling.
					if (text.IndexOf('-', 1) >= 1)
					{
						int signOffset = 0;
						if (text.StartsWith("+"))
						{
							signOffset = 1;
						}
						string left = text.Substring(0, text.IndexOf("-", 1));
						string right = text.Substring(text.IndexOf("-", 1) + 1);
						double leftValue = double.Parse(left, AppHelper.NumberFormat);
						double rightValue = double.Parse(right, AppHelper.NumberFormat);
						if (signOffset > 0)
						{
							leftValue = -1.0 * leftValue;
						}
						value = leftValue - rightValue;
					}
					else if (text.IndexOf('+') > -1)
					{
						string left = text.Substring(0, text.IndexOf("+"));
						string right = text.Substring(text.IndexOf("+") + 1);
						double leftValue = double.Parse(left, AppHelper.NumberFormat);
						double rightValue = double.Parse(right, AppHelper.NumberFormat);
						value = leftValue + rightValue;
					}
					else
					{
						value = double.Parse(text.Replace(',', '.'), AppHelper.NumberFormat);
					}
				}
				if (Options.Units == InputFilter.unit_t.MM)
				{
					value /= 25.399999618530273;
				}
			}
			catch (FormatException)
			{
				// Text that still fails to parse falls back to the part from its last '.', so
				// "1.2.5" is read from ".5". This value skips the millimetre conversion, and a
				// failure in this second parse is not caught here.
				if (text.LastIndexOf('.') > -1)
				{
					value = double.Parse(text.Substring(text.LastIndexOf('.')), AppHelper.NumberFormat);
				}
			}
			catch (Exception)
			{
			}
			// Any exception other than FormatException leaves value at 0, so the result is 0.
			return value * 1000.0;
		}

        /// <summary>
        /// Returns the first run of digits anywhere in the text, skipping any non-digits before it.
        /// For example, "%ADD12R,..." gives 12 and "AD1X2" gives 1. Text with no digits makes
        /// int.Parse throw on an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ParseLeadingInt(string text)
		{
			string digits = string.Empty;
			bool found = false;
			string source = text;
			for (int i = 0; i < source.Length; i++)
			{
				char c = source[i];
				if (char.IsDigit(c))
				{
					found = true;
					digits += c.ToString();
				}
				else if (found)
				{
					break;
				}
			}
			return int.Parse(digits);
		}
	}
}
