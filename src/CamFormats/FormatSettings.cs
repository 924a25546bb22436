/*
 * Holds the settings for reading a CAM input file: format, units, zero omission, coordinate
 * digits, coordinate mode and multiquadrant mode. It also turns these settings to and from text.
 * The constructor fills in defaults, and Clone copies them with a separate digits object. ToString
 * builds a summary whose layout depends on Format. The static Parse methods map a string to one
 * enum value by comparing it with entries of Resources2.StringTable, and fall back to a fixed
 * default when the string is null or matches nothing.
 */
namespace CamFormats
{
	public class FormatSettings
	{
		public InputFilter.FormatTypes Format;
		public InputFilter.unit_t Unit;
		public InputFilter.omit_zeros_t OmitZeros;
		public CamPrecision.CoordinateDigits Digits;
		public InputFilter.coordinate_t CoordinateMode;
		public InputFilter.multiquadrant_t Multiquadrant;
		public bool HeaderOnly;
		public bool IsExtendedFormat;
		/// <summary>The format is detected from the file rather than set by hand.</summary>
		public bool AutoDetect = true;
		/// <summary>
		/// Null unless assigned elsewhere; GetTimeSpan returns it unchanged.
		/// </summary>
		public System.TimeSpan? FileTime;
		/// <summary>
		/// Defaults are unknown format, millimetres, leading zeros omitted, absolute coordinates,
		/// unknown multiquadrant mode, and 3 integer and 5 fraction digits; IsExtendedFormat stays
		/// false and AutoDetect keeps its initializer value of true.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public FormatSettings()
		{
			Format = InputFilter.FormatTypes.unknown;
			Unit = InputFilter.unit_t.MM;
			OmitZeros = InputFilter.omit_zeros_t.LEADING;
			CoordinateMode = InputFilter.coordinate_t.ABSOLUTE;
			// Starts as unknown here, although ParseMultiquadrant never returns unknown and falls
			// back to OFF instead.
			Multiquadrant = InputFilter.multiquadrant_t.unknown;
			Digits = new CamPrecision.CoordinateDigits();
			HeaderOnly = false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public System.TimeSpan? GetTimeSpan()
		{
			return FileTime;
		}

		/// <summary>
		/// Creates a new settings object and copies the listed fields over its constructor
		/// defaults.
		/// </summary>
		public FormatSettings Clone()
		{
			FormatSettings clone = new FormatSettings();
			clone.Format = Format;
			clone.Unit = Unit;
			clone.OmitZeros = OmitZeros;
			clone.CoordinateMode = CoordinateMode;
			clone.Multiquadrant = Multiquadrant;
			clone.HeaderOnly = HeaderOnly;
			clone.IsExtendedFormat = IsExtendedFormat;
			// A fresh CoordinateDigits is created so that changing the clone's digits leaves this
			// object's digits untouched; sharing the reference would tie the two objects together.
			clone.Digits = new CamPrecision.CoordinateDigits();
			clone.Digits.IntegerDigits = Digits.IntegerDigits;
			clone.Digits.FractionDigits = Digits.FractionDigits;
			return clone;
		}

		/// <summary>
		/// The fields shown depend on Format; formats with no branch here, such as Gerber274x and
		/// ExcellonHP3070, give an empty string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			string text = "";
			if (Format == InputFilter.FormatTypes.unknown)
			{
				// Unknown and Gerber274d share one layout: format, unit, zero mode, digits and
				// multiquadrant mode, joined by string table entry 13898; with defaults, the
				// digits part itself is 3, entry 13898, then 5.
				text = Format.ToString() + Resources2.StringTable.Get(13898) + Unit.ToString() + Resources2.StringTable.Get(13898) + OmitZeros.ToString() + Resources2.StringTable.Get(13898) + Digits.ToString() + Resources2.StringTable.Get(13898) + Multiquadrant.ToString();
			}
			else if (Format == InputFilter.FormatTypes.Gerber274d)
			{
				text = Format.ToString() + Resources2.StringTable.Get(13898) + Unit.ToString() + Resources2.StringTable.Get(13898) + OmitZeros.ToString() + Resources2.StringTable.Get(13898) + Digits.ToString() + Resources2.StringTable.Get(13898) + Multiquadrant.ToString();
			}
			else if (Format == InputFilter.FormatTypes.HPGL1)
			{
				// Both HPGL variants return the same fixed text from entry 17344, with no settings
				// included.
				text = Resources2.StringTable.Get(17344);
			}
			else if (Format == InputFilter.FormatTypes.HPGL2)
			{
				text = Resources2.StringTable.Get(17344);
			}
			else if (Format == InputFilter.FormatTypes.Excellon1)
			{
				text = Format.ToString();
				// In header-only mode, entry 17362 replaces the unit, zero and digit fields.
				if (HeaderOnly)
				{
					text = text + Resources2.StringTable.Get(17362);
				}
				else
				{
					text = text + Resources2.StringTable.Get(13898) + Unit.ToString() + Resources2.StringTable.Get(13898) + OmitZeros.ToString() + Resources2.StringTable.Get(13898) + Digits.ToString();
				}
			}
			else if (Format == InputFilter.FormatTypes.Excellon2 || Format == InputFilter.FormatTypes.Milling)
			{
				text = Format.ToString();
				if (HeaderOnly)
				{
					text = text + Resources2.StringTable.Get(17362);
				}
				else
				{
					text = text + Resources2.StringTable.Get(13898) + Unit.ToString() + Resources2.StringTable.Get(13898) + OmitZeros.ToString() + Resources2.StringTable.Get(13898) + Digits.ToString();
				}
			}
			else if (Format == InputFilter.FormatTypes.ASCII)
			{
				text = Format.ToString();
			}
			return text;
		}

		/// <summary>
		/// Checks the string against one table entry per format, in order, and returns the first
		/// match; string == compares ordinally and is case-sensitive. Null or unmatched input gives
		/// unknown.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static InputFilter.FormatTypes ParseFormatType(string value)
		{
			if (value != null)
			{
				if (value == Resources2.StringTable.Get(17378))
				{
					return InputFilter.FormatTypes.HPGL1;
				}
				if (value == Resources2.StringTable.Get(17392))
				{
					return InputFilter.FormatTypes.HPGL2;
				}
				if (value == Resources2.StringTable.Get(17406))
				{
					return InputFilter.FormatTypes.Excellon1;
				}
				if (value == Resources2.StringTable.Get(17428))
				{
					return InputFilter.FormatTypes.Excellon2;
				}
				if (value == Resources2.StringTable.Get(17450))
				{
					return InputFilter.FormatTypes.Milling;
				}
				if (value == Resources2.StringTable.Get(17468))
				{
					return InputFilter.FormatTypes.ExcellonHP3070;
				}
				if (value == Resources2.StringTable.Get(17500))
				{
					return InputFilter.FormatTypes.Gerber274x;
				}
				if (value == Resources2.StringTable.Get(17524))
				{
					return InputFilter.FormatTypes.Gerber274d;
				}
				if (value == Resources2.StringTable.Get(17548))
				{
					return InputFilter.FormatTypes.ASCII;
				}
			}
			return InputFilter.FormatTypes.unknown;
		}

		/// <summary>
		/// Null, or any string other than the two table entries, gives MM, the same as the
		/// constructor default.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static InputFilter.unit_t ParseUnit(string value)
		{
			if (value != null)
			{
				if ((value == Resources2.StringTable.Get(16726)))
				{
					return InputFilter.unit_t.MM;
				}
				else
				{
					if ((value == Resources2.StringTable.Get(17562)))
					{
						return InputFilter.unit_t.INCH;
					}
				}
			}
			return InputFilter.unit_t.MM;
		}

		/// <summary>
		/// Three values are recognized; anything else, including null, falls back to LEADING.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static InputFilter.omit_zeros_t ParseOmitZeros(string value)
		{
			if (value != null)
			{
				if ((value == Resources2.StringTable.Get(17574)))
				{
					return InputFilter.omit_zeros_t.LEADING;
				}
				else
				{
					if ((value == Resources2.StringTable.Get(17592)))
					{
						return InputFilter.omit_zeros_t.TRAILING;
					}
					else
					{
						if ((value == Resources2.StringTable.Get(17612)))
						{
							return InputFilter.omit_zeros_t.EXPLICIT;
						}
					}
				}
			}
			return InputFilter.omit_zeros_t.LEADING;
		}

		/// <summary>
		/// Unrecognized or null input gives ABSOLUTE, matching the constructor default.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static InputFilter.coordinate_t ParseCoordinateMode(string value)
		{
			if (value != null)
			{
				if ((value == Resources2.StringTable.Get(17632)))
				{
					return InputFilter.coordinate_t.ABSOLUTE;
				}
				else
				{
					if ((value == Resources2.StringTable.Get(17652)))
					{
						return InputFilter.coordinate_t.INCREMENTAL;
					}
				}
			}
			return InputFilter.coordinate_t.ABSOLUTE;
		}

		/// <summary>
		/// Falls back to OFF rather than unknown, so a parsed value is never unknown.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static InputFilter.multiquadrant_t ParseMultiquadrant(string value)
		{
			if (value != null)
			{
				if ((value == Resources2.StringTable.Get(17678)))
				{
					return InputFilter.multiquadrant_t.ON;
				}
				else
				{
					if ((value == Resources2.StringTable.Get(17686)))
					{
						return InputFilter.multiquadrant_t.OFF;
					}
				}
			}
			return InputFilter.multiquadrant_t.OFF;
		}
	}
}
