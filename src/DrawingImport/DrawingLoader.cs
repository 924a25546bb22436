/*
 * Reads a line-based drawing from a byte buffer or a file and turns its coordinate, tool and
 * repeat records into pads and lines in the document's selectable group, writing shape counts or
 * errors to Log. The constructor runs ReadLines to collect the non-empty lines, then ParseLines,
 * which picks a branch by each line's leading marker and keeps a running state (current and
 * previous position, tool id held as both color and layer, and width) that AddPad, AddLine and
 * AddToolSymbol read. Coordinates and sizes go through ParseCoordinate or ParseSize, which apply
 * the configured zero mode, digit format and unit and return the inch value times 1000. New shapes
 * collect in an EntityGroup tree that reaches the document only through EmitTo, either at a flush
 * marker or at end of input. toolMap records which source tool numbers were moved to other symbol
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DrawingImport
{
	/// <summary>
	/// The whole load happens inside the constructor; callers read Loaded and Log afterwards.
	/// </summary>
	public class DrawingLoader
	{
		/// <summary>
		/// Trims leading white space, returns the text before the first separator, and leaves text
		/// holding what follows it; with no separator the whole rest is returned and text becomes
		/// empty. Example: "  12Y34" with 'Y' gives "12" and leaves "34".
		/// </summary>
		private static string TakeUntil(ref string text, char separator)
		{
			text = text.TrimStart(new char[0]);
			string result;
			int index = text.IndexOf(separator);
			if (index == -1)
			{
				result = text;
				text = "";
			}
			else
			{
				result = text.Substring(0, index);
				text = text.Substring(index + 1);
			}
			return result;
		}

		/// <summary>
		/// Expects text to start with a number and returns its leading run of digits, signs and
		/// points, so "-12.5T3" gives "-12.5" and leaves "3". Empty text gives "" and stays "".
		/// </summary>
		private static string TakeNumber(ref string text)
		{
			bool started = false;
			int length = 0;
			foreach (char c in text)
			{
				if (char.IsDigit(c) || c == '-' || c == '+' || c == '.')
				{
					length++;
					started = true;
				}
				else if (started)
				{
					break;
				}
			}
			string result = text.Substring(0, length);
			// One character after the number is dropped as its separator; when the number fills
			// the text, nothing is left to drop.
			if (text.Length > length)
			{
				text = text.Substring(length + 1);
			}
			else
			{
				text = text.Substring(length);
			}
			return result;
		}

		/// <summary>
		/// Returns text with the first occurrence of code and the numeric run after it cut out, or
		/// text unchanged when code is absent; the ref argument itself is not modified. Example:
		/// "12F5S3" with 'F' gives "12S3".
		/// </summary>
		private static string RemoveCodeWithNumber(ref string text, char code)
		{
			string result = string.Empty;
			bool started = false;
			int length = 0;
			int index = text.IndexOf(code);
			if (index < 0)
			{
				return text;
			}
			result = text.Substring(0, index);
			// The scan begins on the code character itself, which is not numeric and so is skipped
			// until the run starts.
			for (int i = index; i < text.Length; i++)
			{
				char c = text[i];
				if (char.IsDigit(c) || c == '+' || c == '-' || c == '.')
				{
					length++;
					started = true;
				}
				else if (started)
				{
					break;
				}
			}
			// Skips the code character (the +1) plus the counted run, keeping whatever follows.
			result += text.Substring(length + index + 1);
			return result;
		}

		/// <summary>
		/// Loads from data when it is non-null; with null data ReadLines falls back to opening
		/// path.
		/// </summary>
		public DrawingLoader(CamFormats.FormatSettings settings, string path, byte[] data, App.Shapes.Shape document)
		{
			// These defaults are overwritten from settings a few lines below.
			this.integerDigits = 3;
			this.decimalDigits = 5;
			this.currentWidth = 1.0;
			this.Log = new StringBuilder();
			this.MaxDigitCount = -1;
			this.toolMap = new Dictionary<int, int>();
			this.currentGroup = new DrawingLoader.EntityGroup();
			this.HasLeadingPoint = false;
			this.HasTrailingPoint = false;
			this.MaxDigitCount = -1;
			this.ZeroMode = settings.OmitZeros;
			this.Loaded = false;
			this.sourceData = data;
			this.SourcePath = path;
			this.integerDigits = settings.Digits.IntegerDigits;
			this.decimalDigits = settings.Digits.FractionDigits;
			this.Unit = settings.Unit;
			this.Document = document;
			this.isExtendedFormat = settings.IsExtendedFormat;
			this.lines = new System.Collections.ArrayList();
			try
			{
				// Exceptions from reading or parsing are caught below, so bad input shows up as
				// Loaded false with details in Log instead of a throw.
				this.ReadLines();
				if (this.lines.Count == 0)
				{
					this.Log.AppendLine(Resources2.StringTable.Get(15386));
					this.Loaded = false;
				}
				else
				{
					this.ParseLines();
					// The raw lines are only needed during parsing.
					this.lines.Clear();
					this.Loaded = true;
					this.Document.Group.IsDirty = true;
					// Counts every selectable in the document group, including any that were there
					// before this load.
					if (document.Group.Selectables.Count == 0)
					{
						this.Log.AppendLine(Resources2.StringTable.Get(15386));
						this.Loaded = false;
					}
					else
					{
						int lineCount = 0;
						int arcCount = 0;
						int padCount = 0;
						int surfaceCount = 0;
						// Primitives of any other type fall into none of the four totals.
						foreach (Board.Primitive primitive in document.Group.Selectables)
						{
							if (primitive is CadArcShapes.ArcShape)
							{
								arcCount++;
							}
							else if (primitive is App.Schematic.Graphics.SchematicLine)
							{
								lineCount++;
							}
							else if (primitive is CadGeometry.SurfaceShape)
							{
								surfaceCount++;
							}
							else if (primitive is Cad.PadSymbols.PadSymbol)
							{
								padCount++;
							}
						}
						this.Log.AppendLine(Resources2.StringTable.Get(14348) + arcCount.ToString());
						this.Log.AppendLine(Resources2.StringTable.Get(14366) + surfaceCount.ToString());
						this.Log.AppendLine(Resources2.StringTable.Get(14394) + lineCount.ToString());
						this.Log.AppendLine(Resources2.StringTable.Get(14414) + padCount.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				this.Log.AppendLine();
				this.Log.AppendLine(Resources2.StringTable.Get(14432));
				this.Log.Append(ex.ToString());
				this.Loaded = false;
			}
		}

		/// <summary>
		/// Same sequence as the other constructor, but with no byte buffer ReadLines always opens
		/// SourcePath.
		/// </summary>
		public DrawingLoader(CamFormats.FormatSettings settings, string path, App.Shapes.Shape document)
		{
			this.integerDigits = 3;
			this.decimalDigits = 5;
			this.currentWidth = 1.0;
			this.Log = new StringBuilder();
			this.MaxDigitCount = -1;
			this.toolMap = new Dictionary<int, int>();
			this.currentGroup = new DrawingLoader.EntityGroup();
			this.HasLeadingPoint = false;
			this.HasTrailingPoint = false;
			this.MaxDigitCount = -1;
			this.ZeroMode = settings.OmitZeros;
			this.Loaded = false;
			this.SourcePath = path;
			this.integerDigits = settings.Digits.IntegerDigits;
			this.decimalDigits = settings.Digits.FractionDigits;
			this.Unit = settings.Unit;
			this.Document = document;
			this.isExtendedFormat = settings.IsExtendedFormat;
			this.lines = new System.Collections.ArrayList();
			try
			{
				this.ReadLines();
				if (this.lines.Count == 0)
				{
					this.Log.AppendLine(Resources2.StringTable.Get(15386));
					this.Loaded = false;
				}
				else
				{
					this.ParseLines();
					this.lines.Clear();
					this.Loaded = true;
					this.Document.Group.IsDirty = true;
					if (document.Group.Selectables.Count == 0)
					{
						this.Log.AppendLine(Resources2.StringTable.Get(15386));
						this.Loaded = false;
					}
					else
					{
						int lineCount = 0;
						int arcCount = 0;
						int padCount = 0;
						int surfaceCount = 0;
						foreach (Board.Primitive primitive in document.Group.Selectables)
						{
							if (primitive is CadArcShapes.ArcShape)
							{
								arcCount++;
							}
							else if (primitive is App.Schematic.Graphics.SchematicLine)
							{
								lineCount++;
							}
							else if (primitive is CadGeometry.SurfaceShape)
							{
								surfaceCount++;
							}
							else if (primitive is Cad.PadSymbols.PadSymbol)
							{
								padCount++;
							}
						}
						this.Log.AppendLine(Resources2.StringTable.Get(14348) + arcCount.ToString());
						this.Log.AppendLine(Resources2.StringTable.Get(14366) + surfaceCount.ToString());
						this.Log.AppendLine(Resources2.StringTable.Get(14394) + lineCount.ToString());
						this.Log.AppendLine(Resources2.StringTable.Get(14414) + padCount.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				this.Log.AppendLine();
				this.Log.AppendLine(Resources2.StringTable.Get(14432));
				this.Log.Append(ex.ToString());
				this.Loaded = false;
			}
		}

		/// <summary>
		/// Decodes with Encoding.Default and keeps lines in file order; empty lines are dropped, so
		/// lineNumber in ParseLines counts only non-empty lines.
		/// </summary>
		private void ReadLines()
		{
			Stream stream = null;
			if (this.sourceData == null)
			{
				stream = new FileStream(this.SourcePath, FileMode.Open, FileAccess.Read);
			}
			else
			{
				stream = new MemoryStream(this.sourceData);
			}
			using (StreamReader streamReader = new StreamReader(stream, Encoding.Default))
			{
				for (;;)
				{
					string line = streamReader.ReadLine();
					if (line == null)
					{
						break;
					}
					if (line.Length >= 1)
					{
						this.lines.Add(line);
					}
				}
				streamReader.Close();
				stream.Close();
				stream.Dispose();
			}
		}

		/// <summary>
		/// Saves the current position as previous first, so after two calls previous holds the
		/// first point and current the second, which is what AddLine draws between. An axis missing
		/// from text keeps its old value.
		/// </summary>
		private void ParseCoordinates(string text)
		{
			this.previousX = this.currentX;
			this.previousY = this.currentY;
			if (text.StartsWith(Resources2.StringTable.Get(14464)))
			{
				text = text.Remove(0, 1);
				int yIndex = text.IndexOf(Resources2.StringTable.Get(14470));
				int separatorIndex = text.IndexOf(Resources2.StringTable.Get(14730));
				// Splits on 'Y' only when the second-axis marker lies after the first value and
				// before the separator marker, so a second axis belonging to the part after the
				// separator is not taken.
				if (yIndex > 0 && (separatorIndex < 0 || yIndex < separatorIndex))
				{
					this.currentX = this.ParseCoordinate(DrawingLoader.TakeUntil(ref text, 'Y'));
					this.currentY = this.ParseCoordinate(DrawingLoader.TakeNumber(ref text));
					return;
				}
				this.currentX = this.ParseCoordinate(DrawingLoader.TakeNumber(ref text));
				return;
			}
			else if (text.StartsWith(Resources2.StringTable.Get(14470)))
			{
				text = text.Remove(0, 1);
				this.currentY = this.ParseCoordinate(DrawingLoader.TakeNumber(ref text));
			}
		}

		/// <summary>
		/// Makes sure a symbol exists for the current id before the pad references it; the pad goes
		/// into currentGroup and reaches the document only when that group is emitted.
		/// </summary>
		private void AddPad()
		{
			if (!this.Document.Group.Observer.ContainsId(this.currentColor))
			{
				this.AddToolSymbol();
				this.toolMap.Add(this.currentColor, this.currentColor);
			}
			Cad.PadSymbols.PadSymbol pad = new Cad.PadSymbols.PadSymbol();
			pad.Layer = this.Document.Group;
			pad.GraphicType = CADClasses.Graphic_Type.Pad;
			pad.Level = this.currentLayer;
			pad.Location = new Geometry2.MilPoint(this.currentX, this.currentY);
			pad.ApertureIndex = this.currentColor;
			pad.IsActive = true;
			pad.PadDiameter = this.currentWidth;
			pad.RecalculateLocation();
			this.currentGroup.Children.Add(pad);
		}

		/// <summary>
		/// Draws from the previous to the current position, so ParseCoordinates must have run for
		/// both ends first.
		/// </summary>
		private void AddLine()
		{
			App.Schematic.Graphics.SchematicLine line = new App.Schematic.Graphics.SchematicLine();
			line.Layer = this.Document.Group;
			line.GraphicType = CADClasses.Graphic_Type.Line;
			line.Level = this.currentLayer;
			line.StartPoint = new Geometry2.MilPoint(this.previousX, this.previousY);
			line.EndPoint = new Geometry2.MilPoint(this.currentX, this.currentY);
			line.ApertureIndex = this.currentColor;
			line.IsActive = true;
			line.LineWidth = this.currentWidth;
			line.UpdateBounds();
			this.currentGroup.Children.Add(line);
		}

		/// <summary>
		/// Registers a symbol whose Id is currentLayer and whose bounds are a square of side
		/// currentWidth centred on the origin; width 10 gives the rectangle (-5, -5, 10, 10).
		/// AddPad keys the check by currentColor, which the tool branch keeps equal to
		/// currentLayer.
		/// </summary>
		private void AddToolSymbol()
		{
			CircleShapes.CircleSymbol symbol = new CircleShapes.CircleSymbol();
			symbol.Size = this.currentWidth;
			symbol.Id = this.currentLayer;
			symbol.Kind = CADClasses.Symbol_Type.r;
			symbol.Bounds = Equality.GeometryMath.CreateRectangle(-symbol.Size / 2.0, -symbol.Size / 2.0, symbol.Size, symbol.Size);
			this.Document.Group.Observer.Add(symbol);
		}

		/// <summary>
		/// Millimetre input is divided by 25.4, then scaled by 1000: "0.8" in MM gives about 31.5,
		/// "0.035" in inches gives 35.
		/// </summary>
		private double ParseSize(string text)
		{
			double value = double.Parse(text, Utilities.AppHelper.NumberFormat);
			if (this.Unit == InputFilter.unit_t.MM)
			{
				value /= (double)25.4f;
			}
			value *= 1000.0;
			return value;
		}

		private void ParseLines()
		{
			string line = "";
			// Incremented before each line, so it holds the 1-based index among non-empty lines.
			this.lineNumber = 0;
			System.Collections.IEnumerator enumerator = this.lines.GetEnumerator();
			this.currentGroup = new DrawingLoader.EntityGroup();
			// The first group starts from the state before any line is read.
			this.currentGroup.Origin = new Geometry2.MilPoint(this.currentX, this.currentY);
			this.currentGroup.Layer = this.currentLayer;
			this.currentGroup.Color = this.currentColor;
			this.currentGroup.Width = this.currentWidth;
			this.currentGroup.RepeatCount = -1;
			while (enumerator.MoveNext())
			{
				this.lineNumber++;
				line = enumerator.Current.ToString();
				if (line.StartsWith(Resources2.StringTable.Get(14464)) || line.StartsWith(Resources2.StringTable.Get(14470)))
				{
					if (line.Contains(Resources2.StringTable.Get(14730)))
					{
						this.ParseCoordinates(line);
						// The second coordinate set begins 3 characters past the start of the
						// separator marker.
						this.ParseCoordinates(line.Substring(line.IndexOf(Resources2.StringTable.Get(14730)) + 3));
						this.AddLine();
					}
					else
					{
						this.ParseCoordinates(line);
						this.AddPad();
					}
				}
				else if (line.StartsWith(Resources2.StringTable.Get(1788)))
				{
					if (!this.isExtendedFormat)
					{
						// Header scan: starting 9 characters past the key, takes the digits and
						// points after the first '=', skipping spaces before them and stopping at
						// a second '=', a space after digits, or any other character. "= 0.8 ..."
						// yields "0.8".
						int keyIndex = line.IndexOf(Resources2.StringTable.Get(15482));
						if (keyIndex > 0)
						{
							StringBuilder digits = new StringBuilder();
							bool afterEquals = false;
							for (int i = keyIndex + 9; i < line.Length; i++)
							{
								if (line[i] == '=')
								{
									if (afterEquals)
									{
										break;
									}
									afterEquals = true;
								}
								else if (afterEquals)
								{
									if (char.IsNumber(line[i]) || line[i] == '.')
									{
										digits.Append(line[i]);
									}
									else if (line[i] != ' ' || digits.Length != 0)
									{
										break;
									}
								}
							}
							if (digits.Length > 0)
							{
								CircleShapes.CircleSymbol symbol = new CircleShapes.CircleSymbol();
								// ParseSize returns inches times 1000, so dividing by 1000 stores
								// the size in inches.
								symbol.Size = this.ParseSize(digits.ToString()) / 1000.0;
								// Each header symbol gets the current symbol count as its id.
								symbol.Id = this.Document.Group.Observer.Symbols.Count;
								symbol.Kind = CADClasses.Symbol_Type.r;
								symbol.Bounds = Equality.GeometryMath.CreateRectangle(-symbol.Size / 2.0, -symbol.Size / 2.0, symbol.Size, symbol.Size);
								this.Document.Group.Observer.Add(symbol);
							}
						}
					}
				}
				else if (line.StartsWith(Resources2.StringTable.Get(14498)))
				{
					// A failing tool line is logged and skipped; parsing goes on with the next
					// line.
					try
					{
						line = line.Remove(0, 1);
						// Both code-and-number pairs are removed so the tool number is the first
						// number left.
						if (line.Contains(Resources2.StringTable.Get(15502)))
						{
							line = DrawingLoader.RemoveCodeWithNumber(ref line, 'F');
						}
						if (line.Contains(Resources2.StringTable.Get(15508)))
						{
							line = DrawingLoader.RemoveCodeWithNumber(ref line, 'S');
						}
						// The tool number becomes both color and layer; a non-numeric start throws
						// into the catch below.
						this.currentColor = (this.currentLayer = int.Parse(DrawingLoader.TakeNumber(ref line)));
						int sizeIndex = line.IndexOf(Resources2.StringTable.Get(15514));
						// When the size marker is missing, sizeIndex is -1 and the whole remaining
						// line is kept.
						line = line.Substring(sizeIndex + 1).Trim();
						string sizeText = DrawingLoader.TakeNumber(ref line);
						// With no size on the line the tool reuses its mapped symbol, or gets a
						// new symbol of width 1, and continue skips all width normalisation below.
						if (sizeText.Length > 0)
						{
							this.currentWidth = this.ParseSize(sizeText);
						}
						else
						{
							if (this.toolMap.ContainsKey(this.currentLayer))
							{
								this.currentColor = this.toolMap[this.currentLayer];
								this.currentLayer = this.currentColor;
								this.currentWidth = this.Document.Group.Observer.GetSymbolDiameter(this.currentColor);
							}
							else
							{
								this.currentWidth = 1.0;
								this.AddToolSymbol();
								this.toolMap.Add(this.currentLayer, this.currentLayer);
								this.currentWidth = this.Document.Group.Observer.GetSymbolDiameter(this.currentLayer);
							}
							continue;
						}
						// A zero width can still be read from text after the other marker.
						if (this.currentWidth == 0.0 && line.Contains(Resources2.StringTable.Get(14504)))
						{
							int index = line.IndexOf(Resources2.StringTable.Get(14504));
							if (index >= 0 && index - 1 <= line.Length)
							{
								this.currentWidth = this.ParseSize(line.Substring(index + 1));
							}
						}
						// Widths over 2000 are divided by 1000, e.g. 35000 becomes 35.
						if (this.currentWidth > 2000.0)
						{
							this.currentWidth /= 1000.0;
						}
						if (this.currentWidth == 0.0)
						{
							this.currentWidth = 1.0;
						}
						// First sighting of a tool number: if no symbol has that id it is created
						// and mapped to itself; otherwise a fresh id MaxId()+1 is allocated and
						// the tool number maps to it. Example: a header symbol already holds id 3,
						// so tool 3 gets a new id.
						if (!this.toolMap.ContainsKey(this.currentLayer))
						{
							if (!this.Document.Group.Observer.ContainsId(this.currentLayer))
							{
								this.AddToolSymbol();
								this.toolMap.Add(this.currentLayer, this.currentLayer);
							}
							else
							{
								int previousLayer = this.currentLayer;
								this.currentColor = (this.currentLayer = this.Document.Group.Observer.MaxId() + 1);
								this.AddToolSymbol();
								this.toolMap.Add(previousLayer, this.currentLayer);
							}
						}
						else if (this.Document.Group.Observer.GetSymbolDiameter(this.toolMap[this.currentLayer]) != this.currentWidth)
						{
							SymbolShapes.SymbolBase existing = this.Document.Group.Observer.FindByDiameter(this.currentWidth);
							if (existing == null)
							{
								int previousLayer = this.currentLayer;
								this.currentColor = (this.currentLayer = this.Document.Group.Observer.MaxId() + 1);
								this.AddToolSymbol();
								this.toolMap[previousLayer] = this.currentLayer;
							}
							else
							{
								this.currentColor = (this.currentLayer = existing.Id);
							}
						}
						else
						{
							// Same width as before, so the mapped id is used as is.
							this.currentColor = (this.currentLayer = this.toolMap[this.currentLayer]);
						}
					}
					catch (Exception)
					{
						// Logs the unmodified source line, since line has been cut down above.
						this.Log.Append(Resources2.StringTable.Get(15520) + enumerator.Current.ToString());
						this.Log.AppendLine();
					}
				}
				else if (line.StartsWith(Resources2.StringTable.Get(14954)) || line.StartsWith(Resources2.StringTable.Get(14798)) || line.StartsWith(Resources2.StringTable.Get(15040)))
				{
					// A non-empty group is nested inside a new group that starts at the current
					// position; an empty one is only refreshed with the current state.
					if (this.currentGroup.Children.Count > 0)
					{
						DrawingLoader.EntityGroup previousGroup = this.currentGroup;
						this.currentGroup = new DrawingLoader.EntityGroup();
						this.currentGroup.Origin = new Geometry2.MilPoint(this.currentX, this.currentY);
						this.currentGroup.Layer = this.currentLayer;
						this.currentGroup.Color = this.currentColor;
						this.currentGroup.Width = this.currentWidth;
						this.currentGroup.Children.Add(previousGroup);
					}
					else
					{
						this.currentGroup.Origin = new Geometry2.MilPoint(this.currentX, this.currentY);
						this.currentGroup.Layer = this.currentLayer;
						this.currentGroup.Color = this.currentColor;
						this.currentGroup.Width = this.currentWidth;
					}
					this.currentGroup.RepeatCount = -1;
				}
				else if (line.StartsWith(Resources2.StringTable.Get(14826)))
				{
					// Pushes the group tree into the document and starts a fresh group; nothing is
					// kept of the emitted tree.
					this.currentGroup.EmitTo(this.Document, this.currentGroup.Origin);
					this.currentGroup = new DrawingLoader.EntityGroup();
					this.currentGroup.Origin = new Geometry2.MilPoint(this.currentX, this.currentY);
					this.currentGroup.Layer = this.currentLayer;
					this.currentGroup.Color = this.currentColor;
					this.currentGroup.Width = this.currentWidth;
				}
				else if (line.StartsWith(Resources2.StringTable.Get(14948)))
				{
					// Repeat line: the count is the text between the first character and the first
					// axis marker, and each step goes through ParseCoordinate, where an empty step
					// gives 0.
					bool isGroupRepeat = false;
					if (line.Contains(Resources2.StringTable.Get(14808)))
					{
						line = line.Replace(Resources2.StringTable.Get(14808), "");
						isGroupRepeat = true;
					}
					double startX = this.currentX;
					double startY = this.currentY;
					int repeatCount = 1;
					double stepX = 0.0;
					double stepY = 0.0;
					int xIndex = line.IndexOf(Resources2.StringTable.Get(14464));
					int yIndex = line.IndexOf(Resources2.StringTable.Get(14470));
					string countText = line;
					if (xIndex > 0 || yIndex > 0)
					{
						countText = line.Substring(1, ((xIndex > 0) ? xIndex : yIndex) - 1);
					}
					// On a failed parse TryParse sets repeatCount to 0, so no pads are added.
					int.TryParse(countText, NumberStyles.Number, CultureInfo.InvariantCulture, out repeatCount);
					string stepXText = "";
					if (xIndex > 0)
					{
						stepXText = ((yIndex > 0) ? line.Substring(xIndex + 1, yIndex - xIndex - 1) : line.Substring(xIndex + 1));
					}
					string stepYText = "";
					if (yIndex > 0)
					{
						stepYText = line.Substring(yIndex + 1);
					}
					stepX = this.ParseCoordinate(stepXText);
					stepY = this.ParseCoordinate(stepYText);
					// A group repeat only stores count and step on the current group; the copies
					// are made later in EmitTo.
					if (isGroupRepeat)
					{
						this.currentGroup.Width = this.currentWidth;
						this.currentGroup.Color = this.currentColor;
						this.currentGroup.Layer = this.currentLayer;
						this.currentGroup.Origin = new Geometry2.MilPoint(this.currentX, this.currentY);
						this.currentGroup.StepX = stepX;
						this.currentGroup.StepY = stepY;
						this.currentGroup.RepeatCount = repeatCount;
					}
					else
					{
						// Pads land at start + step * i for i from 1, not at the start itself;
						// count 3 with step 100 from x = 0 gives pads at 100, 200 and 300, and
						// leaves currentX at 300.
						for (int i = 1; i <= repeatCount; i++)
						{
							this.currentX = startX + stepX * (double)i;
							this.currentY = startY + stepY * (double)i;
							this.AddPad();
						}
					}
				}
				else if (line.StartsWith(Resources2.StringTable.Get(15572)))
				{
					// In the non-extended format this line moves to the next id without creating a
					// symbol.
					if (!this.isExtendedFormat)
					{
						this.currentLayer++;
						this.currentColor++;
					}
				}
			}
			// Emits whatever the last flush marker left behind.
			if (this.currentGroup.Children.Count > 0)
			{
				this.currentGroup.EmitTo(this.Document, this.currentGroup.Origin);
			}
		}

		/// <summary>
		/// Expands a child list straight into the document: pad children are cloned at origin, and
		/// group children repeat from origin by their steps. Returns false when it meets a group
		/// holding exactly one pad; such a group runs count+1 times (i from 0 to count), others run
		/// count times. A false result from a nested call moves origin to the last computed
		/// position. An empty group adds a pad through AddPad with the group's stored width, color
		/// and layer.
		/// </summary>
		private bool ExpandGroup(List<object> children, Geometry2.MilPoint origin)
		{
			bool result = true;
			using (List<object>.Enumerator enumerator = children.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					object child = enumerator.Current;
					if (child is Cad.PadSymbols.PadSymbol)
					{
						Cad.PadSymbols.PadSymbol pad = (Cad.PadSymbols.PadSymbol)((Cad.PadSymbols.PadSymbol)child).Clone();
						pad.Location = origin;
						pad.RecalculateLocation();
						this.Document.Group.Selectables.Add(pad);
					}
					else if (child is DrawingLoader.EntityGroup)
					{
						DrawingLoader.EntityGroup group = (DrawingLoader.EntityGroup)child;
						int count = group.RepeatCount;
						if (group.Children.Count != 1 || !(group.Children[0] is Cad.PadSymbols.PadSymbol))
						{
							count--;
						}
						else
						{
							result = false;
						}
						for (int i = 0; i <= count; i++)
						{
							this.currentX = origin.X + group.StepX * (double)i;
							this.currentY = origin.Y + group.StepY * (double)i;
							if (group.Children.Count == 0)
							{
								this.currentWidth = group.Width;
								this.currentColor = group.Color;
								this.currentLayer = group.Layer;
								this.AddPad();
							}
							else if (!this.ExpandGroup(group.Children, new Geometry2.MilPoint(this.currentX, this.currentY)))
							{
								origin = new Geometry2.MilPoint(this.currentX, this.currentY);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns 0 for empty text; otherwise the result is the inch value times 1000, with
		/// millimetres divided by 25.4 first.
		/// </summary>
		private double ParseCoordinate(string text)
		{
			if (text.Length < 1)
			{
				return 0.0;
			}
			// When the point entry is missing in EXPLICIT mode, it is inserted after integerDigits
			// characters, or one later when the text has one extra character, then parsed as
			// written.
			if (text.Contains(Resources2.StringTable.Get(13600)) || this.ZeroMode == InputFilter.omit_zeros_t.EXPLICIT)
			{
				if (!text.Contains(Resources2.StringTable.Get(13600)))
				{
					if (text.Length == this.integerDigits + this.decimalDigits)
					{
						text = text.Insert(this.integerDigits, Resources2.StringTable.Get(13600));
					}
					else if (text.Length == this.integerDigits + this.decimalDigits + 1)
					{
						text = text.Insert(this.integerDigits + 1, Resources2.StringTable.Get(13600));
					}
				}
				double value = double.Parse(text, Utilities.AppHelper.NumberFormat);
				if (this.Unit == InputFilter.unit_t.MM)
				{
					value /= (double)25.4f;
				}
				value *= 1000.0;
				return value;
			}
			// LEADING mode: the number is read as an integer count of the last decimalDigits
			// places; with 5 decimal digits, "12500" in inches gives 12500 / 100000 * 1000 = 125.
			if (this.ZeroMode == InputFilter.omit_zeros_t.LEADING)
			{
				// MaxDigitCount and the point flags only record what was seen across coordinates;
				// they do not change the value returned.
				int digitCount = this.CountDigits(text);
				if (digitCount > this.MaxDigitCount)
				{
					this.MaxDigitCount = digitCount;
				}
				if (!this.HasLeadingPoint && text.Trim(new char[]
				{
					'+'
				}).Trim(new char[]
				{
					'-'
				}).StartsWith(Resources2.StringTable.Get(15380)))
				{
					this.HasLeadingPoint = true;
				}
				if (!this.HasTrailingPoint && text.EndsWith(Resources2.StringTable.Get(15380)))
				{
					this.HasTrailingPoint = true;
				}
				double value = -1.0;
				// An unparsable value is logged and treated as 0.
				if (!double.TryParse(text, NumberStyles.Any, Utilities.AppHelper.NumberFormat, out value))
				{
					this.Log.AppendLine(Resources2.StringTable.Get(15582) + text);
					return 0.0;
				}
				if (this.Unit == InputFilter.unit_t.MM)
				{
					value /= (double)25.4f;
				}
				return value / Math.Pow(10.0, (double)this.decimalDigits) * 1000.0;
			}
			else
			{
				// Any zero mode other than EXPLICIT, LEADING or TRAILING yields 0 for text without
				// the point entry.
				if (this.ZeroMode != InputFilter.omit_zeros_t.TRAILING)
				{
					return 0.0;
				}
				int digitCount = this.CountDigits(text);
				if (digitCount > this.MaxDigitCount)
				{
					this.MaxDigitCount = digitCount;
				}
				if (!this.HasLeadingPoint && text.Trim(new char[]
				{
					'+'
				}).Trim(new char[]
				{
					'-'
				}).StartsWith(Resources2.StringTable.Get(15380)))
				{
					this.HasLeadingPoint = true;
				}
				if (!this.HasTrailingPoint && text.EndsWith(Resources2.StringTable.Get(15380)))
				{
					this.HasTrailingPoint = true;
				}
				// TRAILING mode appends entry 15380 once per missing digit, padding to
				// integerDigits + decimalDigits digits before the same scaling as LEADING.
				if (digitCount < this.integerDigits + this.decimalDigits)
				{
					for (int i = digitCount; i < this.integerDigits + this.decimalDigits; i++)
					{
						text += Resources2.StringTable.Get(15380);
					}
				}
				double value = double.Parse(text, Utilities.AppHelper.NumberFormat);
				if (this.Unit == InputFilter.unit_t.MM)
				{
					value /= (double)25.4f;
				}
				return value / Math.Pow(10.0, (double)this.decimalDigits) * 1000.0;
			}
		}

		/// <summary>
		/// One of two string-table prefixes is left out of the digit count.
		/// </summary>
		private int CountDigits(string text)
		{
			if (text.StartsWith(Resources2.StringTable.Get(14234)) || text.StartsWith(Resources2.StringTable.Get(14228)))
			{
				return text.Length - 1;
			}
			return text.Length;
		}

		/// <summary>
		/// True only when parsing finished without an exception and the document group holds at
		/// least one selectable.
		/// </summary>
		public bool Loaded;

		public InputFilter.omit_zeros_t ZeroMode;

		public string SourcePath;

		public InputFilter.unit_t Unit;

		private int integerDigits;

		private int decimalDigits;

		/// <summary>
		/// Filled by ReadLines and cleared after ParseLines.
		/// </summary>
		private System.Collections.ArrayList lines;

		public App.Shapes.Shape Document;

		/// <summary>
		/// Set by ParseCoordinates to the position before the latest update; the start point for
		/// AddLine.
		/// </summary>
		private double previousX;

		private double previousY;

		private double currentX;

		private double currentY;

		/// <summary>
		/// Symbol id given to new pads and lines; the tool branch keeps it equal to currentLayer.
		/// </summary>
		private int currentColor;

		/// <summary>
		/// Inch value times 1000 from ParseSize, or a diameter read back from a symbol.
		/// </summary>
		private double currentWidth;

		private int currentLayer;

		private int lineNumber;

		public StringBuilder Log;

		private byte[] sourceData;

		/// <summary>
		/// Stays -1 until a LEADING or TRAILING coordinate is parsed.
		/// </summary>
		public int MaxDigitCount;

		public bool HasLeadingPoint;

		public bool HasTrailingPoint;

		private bool isExtendedFormat;

		/// <summary>
		/// Maps a source tool number to the symbol id its shapes use.
		/// </summary>
		private Dictionary<int, int> toolMap;

		/// <summary>
		/// Collects shapes until a flush marker or end of input emits them.
		/// </summary>
		private DrawingLoader.EntityGroup currentGroup;

		/// <summary>
		/// Node of the pending shape tree, holding the state captured when it was opened and an
		/// optional repeat.
		/// </summary>
		private class EntityGroup
		{
			internal void EmitTo(App.Shapes.Shape document, Geometry2.MilPoint origin)
			{
				// RepeatCount below 0 means no repeat: pads and lines are cloned unchanged, and
				// nested groups are emitted at this group's Origin.
				if (this.RepeatCount < 0)
				{
					foreach (object child in this.Children)
					{
						if (child is Cad.PadSymbols.PadSymbol)
						{
							Cad.PadSymbols.PadSymbol pad = (Cad.PadSymbols.PadSymbol)((Cad.PadSymbols.PadSymbol)child).Clone();
							document.Group.Selectables.Add(pad);
						}
						else if (child is App.Schematic.Graphics.SchematicLine)
						{
							App.Schematic.Graphics.SchematicLine line = (App.Schematic.Graphics.SchematicLine)((App.Schematic.Graphics.SchematicLine)child).Clone();
							document.Group.Selectables.Add(line);
						}
						else if (child is DrawingLoader.EntityGroup)
						{
							((DrawingLoader.EntityGroup)child).EmitTo(document, this.Origin);
						}
					}
				}
				else
				{
					// Repeat: each pad child is cloned RepeatCount times at origin + step * i for
					// i from 0, ignoring its own location; count 3 with step (100, 0) from (0, 0)
					// places pads at x = 0, 100 and 200. Only pad and group children are handled
					// here.
					Geometry2.MilPoint start = new Geometry2.MilPoint(origin.X, origin.Y);
					foreach (object child in this.Children)
					{
						for (int i = 0; i <= this.RepeatCount - 1; i++)
						{
							if (child is Cad.PadSymbols.PadSymbol)
							{
								double x = start.X + this.StepX * (double)i;
								double y = start.Y + this.StepY * (double)i;
								Cad.PadSymbols.PadSymbol pad = (Cad.PadSymbols.PadSymbol)((Cad.PadSymbols.PadSymbol)child).Clone();
								pad.Location = new Geometry2.MilPoint(x, y);
								pad.RecalculateLocation();
								document.Group.Selectables.Add(pad);
							}
							else if (child is DrawingLoader.EntityGroup)
							{
								foreach (object nested in ((DrawingLoader.EntityGroup)child).Children)
								{
									if (nested is Cad.PadSymbols.PadSymbol)
									{
										Cad.PadSymbols.PadSymbol nestedPad = (Cad.PadSymbols.PadSymbol)((Cad.PadSymbols.PadSymbol)nested).Clone();
										// A nested group's pads keep their own location plus the
										// step offset.
										nestedPad.Location = new Geometry2.MilPoint(nestedPad.Location.X + this.StepX * (double)i, nestedPad.Location.Y + this.StepY * (double)i);
										nestedPad.RecalculateLocation();
										document.Group.Selectables.Add(nestedPad);
									}
									else if (nested is DrawingLoader.EntityGroup)
									{
										((DrawingLoader.EntityGroup)nested).EmitTo(document, this.Origin);
									}
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// The -1 values mark unset state; RepeatCount -1 makes EmitTo copy without repeating.
			/// </summary>
			public EntityGroup()
			{
				this.RepeatCount = -1;
				this.Color = -1;
				this.Layer = -1;
				this.Width = -1.0;
				this.Children = new List<object>();
			}

			internal int RepeatCount;

			internal double StepX;

			internal double StepY;

			internal Geometry2.MilPoint Origin;

			internal int Color;

			internal int Layer;

			internal double Width;

			internal List<object> Children;
		}
	}
}
