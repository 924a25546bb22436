/*
 * Works out which CAM data format a file holds and fills one FormatSettings record with the format
 * type, unit, coordinate mode, zero omission, digit counts and related flags. Both constructors
 * store the name and any in-memory bytes, then call Init, which runs DetectFormat. DetectFormat
 * settles some files by name suffix alone. Otherwise it reads the whole content as text and tries
 * the detectors in a fixed order, stopping at the first that accepts, with the ASCII check as the
 * last resort. Most detectors count regex hits into a score and write Settings once the score
 * passes a threshold, but the Gerber scoring step can already write some fields through
 * ParseFormatSpec. Every detector catches its own exceptions and returns false.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using FloatingLib;
using CamFileFormats;
using System.Runtime.CompilerServices;
namespace CamFileFormats
{
	/// <summary>
	/// Detection runs inside the constructor, so Settings is filled as soon as construction
	/// returns, and no separate call is needed.
	/// </summary>
	public class CamFileLoader
	{
		/// <summary>
		/// For the disk constructor this is the path that DetectFormat opens. For the byte
		/// constructor it is the given name, which is used only for the suffix tests.
		/// </summary>
		public string FilePath;
		public string FileName;
		/// <summary>
		/// DetectFormat replaces this with a fresh instance, so any field that no accepting
		/// detector writes keeps the FormatSettings default.
		/// </summary>
		public CamFormats.FormatSettings Settings;
		/// <summary>
		/// Null means DetectFormat reads FilePath from disk. Non-null means these bytes are decoded
		/// instead and no file is opened.
		/// </summary>
		public byte[] FileContent;
		/// <summary>
		/// Leaves FileContent null, so detection reads the file itself. DetectFormat has no catch
		/// around opening the stream, so a missing or locked file throws out of this constructor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CamFileLoader(string filePath)
		{
			Bootstrap.Bootstrap.EnsureInitialized();
			this.FileContent = null;
			this.FilePath = filePath;
			// Path.GetFileName keeps only the last path segment, so a path "a/b.txt" gives
			// "b.txt".
			this.FileName = System.IO.Path.GetFileName(this.FilePath);
			this.Init();
		}
		/// <summary>
		/// Works purely from memory. The name serves as both FilePath and FileName, so the suffix
		/// tests in DetectFormat still apply to it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CamFileLoader(string fileName, byte[] content)
		{
			Bootstrap.Bootstrap.EnsureInitialized();
			this.FileContent = content;
			this.FilePath = fileName;
			this.FileName = fileName;
			this.Init();
		}
		/// <summary>
		/// Reads zero omission, coordinate mode and digit counts from one format-spec string and
		/// returns true only when all three were read. The fields are written in order, so a false
		/// result can still leave OmitZeros, or OmitZeros and CoordinateMode, already changed in
		/// Settings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ParseFormatSpec(string spec)
		{
			try
			{
				// The three zero-omission markers are tested in a fixed order and the first one
				// found wins. If none is found, the last else below also falls back to LEADING.
				if (spec.IndexOf(Resources2.StringTable.Get(13886)) > -1)
				{
				    this.Settings.OmitZeros = InputFilter.omit_zeros_t.LEADING;
				}
				else
				{
				    if (spec.IndexOf(Resources2.StringTable.Get(14498)) > -1)
				    {
				        this.Settings.OmitZeros = InputFilter.omit_zeros_t.TRAILING;
				    }
				    else
				    {
				        if (spec.IndexOf(Resources2.StringTable.Get(16734)) > -1)
				        {
				            this.Settings.OmitZeros = InputFilter.omit_zeros_t.EXPLICIT;
				        }
				        else
				        {
				            this.Settings.OmitZeros = InputFilter.omit_zeros_t.LEADING;
				        }
				    }
				}
				// The coordinate mode is required. If neither the absolute nor the incremental
				// marker is present, the method returns false before the digit counts are touched.
				if (spec.IndexOf(Resources2.StringTable.Get(13904)) > -1)
				{
				    this.Settings.CoordinateMode = InputFilter.coordinate_t.ABSOLUTE;
				}
				else
				{
				    if (spec.IndexOf(Resources2.StringTable.Get(14476)) > -1)
				    {
				        this.Settings.CoordinateMode = InputFilter.coordinate_t.INCREMENTAL;
				    }
				    else
				    {
				        return false;
				    }
				}
				// Drops everything up to and including the first 'X'. When there is no 'X',
				// IndexOf gives -1, Remove(0, 0) leaves the string unchanged, and the digits are
				// read from the very start of the spec.
				spec = spec.Remove(0, spec.IndexOf('X') + 1);
				// Each count is a single character, so only values 0 to 9 fit. For example, a
				// remainder starting "24" gives IntegerDigits 2 and FractionDigits 4. A non-digit,
				// or a remainder shorter than two characters, throws, and the catch turns that
				// into false.
				this.Settings.Digits.IntegerDigits = int.Parse(spec[0].ToString());
				this.Settings.Digits.FractionDigits = int.Parse(spec[1].ToString());
				return true;
			}
			catch(System.Exception )
			{
			}
			// Reached on a missing coordinate marker only through the earlier return; this line
			// itself follows a caught exception.
			return false;
		}
		/// <summary>
		/// Gerber 274X test. It scores seven indicators and accepts at two or more. The format-spec
		/// indicator counts only when ParseFormatSpec succeeds on it. The multiquadrant pattern is
		/// matched but adds nothing to the score.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsGerber274x(ref string text)
		{
			try
			{
				Regex mmRegex = new Regex(Resources2.StringTable.Get(17696), RegexOptions.None);
				Regex unitRegex = new Regex(Resources2.StringTable.Get(17718), RegexOptions.None);
				Regex absoluteRegex = new Regex(Resources2.StringTable.Get(17740), RegexOptions.None);
				Regex incrementalRegex = new Regex(Resources2.StringTable.Get(17754), RegexOptions.None);
				Regex markerRegex = new Regex(Resources2.StringTable.Get(17768), RegexOptions.None);
				Regex formatRegex = new Regex(Resources2.StringTable.Get(17782), RegexOptions.None);
				Regex extendedRegex = new Regex(Resources2.StringTable.Get(17806), RegexOptions.None);
				Regex multiquadrantRegex = new Regex(Resources2.StringTable.Get(17826), RegexOptions.None);
				Match mmMatch = mmRegex.Match(text);
				Match unitMatch = unitRegex.Match(text);
				Match absoluteMatch = absoluteRegex.Match(text);
				Match incrementalMatch = incrementalRegex.Match(text);
				Match formatMatch = formatRegex.Match(text);
				Match extendedMatch = extendedRegex.Match(text);
				Match markerMatch = markerRegex.Match(text);
				Match multiquadrantMatch = multiquadrantRegex.Match(text);
				int score = 0;
				if (mmMatch.Value.Length > 0)
				{
				    score++;
				}
				if (unitMatch.Value.Length > 0)
				{
				    score++;
				}
				if (absoluteMatch.Value.Length > 0)
				{
				    score++;
				}
				if (incrementalMatch.Value.Length > 0)
				{
				    score++;
				}
				// ParseFormatSpec writes Settings here during scoring, so those fields change even
				// when the score later stays below two and the method returns false.
				if (formatMatch.Value.Length > 0 && this.ParseFormatSpec(formatMatch.Value))
				{
				    score++;
				}
				if (extendedMatch.Value.Length > 0)
				{
				    score++;
				}
				if (markerMatch.Value.Length > 0)
				{
				    score++;
				}
				// For example, a unit hit plus an absolute hit gives a score of 2, which is enough
				// to accept.
				if (score >= 2)
				{
					// A millimetre hit gives MM. Anything else, including no unit hit at all,
					// gives INCH.
					if (mmMatch.Value.Length > 0)
					{
					    this.Settings.Unit = InputFilter.unit_t.MM;
					}
					else
					{
					    this.Settings.Unit = InputFilter.unit_t.INCH;
					}
					// Match.Length equals Value.Length here. If both patterns match, absolute
					// wins. If neither matches, the mode is INCREMENTAL.
					if (absoluteMatch.Length > 0)
					{
					    this.Settings.CoordinateMode = InputFilter.coordinate_t.ABSOLUTE;
					}
					else
					{
					    this.Settings.CoordinateMode = InputFilter.coordinate_t.INCREMENTAL;
					}
					// This second parse runs after the mode was set above, so a coordinate marker
					// inside the spec overrides it. If the spec lacks a marker, ParseFormatSpec
					// returns false after setting only OmitZeros, and the mode from above stands.
					if (formatMatch.Length > 0)
					{
					    this.ParseFormatSpec(formatMatch.Value);
					}
					// This only ever sets ON. Without a match, Multiquadrant keeps its
					// FormatSettings default.
					if (multiquadrantMatch.Value.Length > 0)
					{
					    this.Settings.Multiquadrant = InputFilter.multiquadrant_t.ON;
					}
					this.Settings.IsExtendedFormat = extendedMatch.Value.Length > 0;
					this.Settings.Format = InputFilter.FormatTypes.Gerber274x;
					return true;
				}
			}
			catch(System.Exception )
			{
			}
			return false;
		}
		/// <summary>
		/// Excellon 1 test. It scores seven indicators, and the three inch patterns together count
		/// only once. It accepts at three or more, but only when neither exclude pattern matches.
		/// It then fills the unit, zero omission and digits from the most specific evidence
		/// available.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsExcellon1(ref string text)
		{
			try
			{
				Regex extendedRegex = new Regex(Resources2.StringTable.Get(17852), RegexOptions.None);
				Regex inchRegex = new Regex(Resources2.StringTable.Get(17878), RegexOptions.None);
				Regex inchAltRegex = new Regex(Resources2.StringTable.Get(17892), RegexOptions.None);
				Regex metricRegex = new Regex(Resources2.StringTable.Get(17906), RegexOptions.None);
				Regex inchFormatRegex = new Regex(Resources2.StringTable.Get(17920), RegexOptions.None);
				Regex metricFormatRegex = new Regex(Resources2.StringTable.Get(17968), RegexOptions.None);
				Regex absoluteRegex = new Regex(Resources2.StringTable.Get(17740), RegexOptions.None);
				Regex incrementalRegex = new Regex(Resources2.StringTable.Get(17754), RegexOptions.None);
				Regex coordinateRegex = new Regex(Resources2.StringTable.Get(18020), RegexOptions.None);
				Regex digitsRegex = new Regex(Resources2.StringTable.Get(18068), RegexOptions.None);
				Regex extraRegex = new Regex(Resources2.StringTable.Get(18116), RegexOptions.None);
				Regex excludeRegex = new Regex(Resources2.StringTable.Get(18130), RegexOptions.None);
				Regex excludeAltRegex = new Regex(Resources2.StringTable.Get(18144), RegexOptions.None);
				Match extendedMatch = extendedRegex.Match(text);
				Match inchMatch = inchRegex.Match(text);
				Match inchAltMatch = inchAltRegex.Match(text);
				Match inchFormatMatch = inchFormatRegex.Match(text);
				Match metricFormatMatch = metricFormatRegex.Match(text);
				MatchCollection coordinateMatches = coordinateRegex.Matches(text);
				Match metricMatch = metricRegex.Match(text);
				Match absoluteMatch = absoluteRegex.Match(text);
				Match incrementalMatch = incrementalRegex.Match(text);
				Match excludeMatch = excludeRegex.Match(text);
				Match excludeAltMatch = excludeAltRegex.Match(text);
				Match digitsMatch = digitsRegex.Match(text);
				Match extraMatch = extraRegex.Match(text);
				int score = 0;
				if (extendedMatch.Value.Length > 0)
				{
				    score++;
				}
				if (inchMatch.Value.Length > 0 || inchAltMatch.Value.Length > 0 || inchFormatMatch.Value.Length > 0)
				{
				    score++;
				}
				if (metricMatch.Value.Length > 0 || metricFormatMatch.Value.Length > 0)
				{
				    score++;
				}
				if (absoluteMatch.Value.Length > 0)
				{
				    score++;
				}
				if (incrementalMatch.Value.Length > 0)
				{
				    score++;
				}
				if (coordinateMatches.Count > 0)
				{
				    score++;
				}
				if (extraMatch.Value.Length > 0)
				{
				    score++;
				}
				// For example, an extended hit, an inch hit and one coordinate hit give a score of
				// 3, which is accepted unless an exclude pattern is present.
				if (score > 2 && excludeMatch.Value.Length == 0 && excludeAltMatch.Value.Length == 0)
				{
				    // HeaderOnly is set to true here, and this method never clears it.
				    this.Settings.HeaderOnly = true;
				    this.Settings.Format = InputFilter.FormatTypes.Excellon1;
				    this.Settings.OmitZeros = InputFilter.omit_zeros_t.LEADING;
				    this.Settings.IsExtendedFormat = extendedMatch.Value.Length > 0;
				    // When both modes match, incremental wins, which is the reverse of the
				    // precedence in the Gerber test.
				    if (incrementalMatch.Value.Length > 0)
				    {
				        this.Settings.CoordinateMode = InputFilter.coordinate_t.INCREMENTAL;
				    }
				    else
				    {
				        this.Settings.CoordinateMode = InputFilter.coordinate_t.ABSOLUTE;
				    }
					bool digitsFound = false;
					// Takes the single character on each side of the separator, so a separator at
					// index 4 reads the characters at 3 and 5. A separator at index 0 or at the
					// end makes Substring throw, and the whole method returns false after Settings
					// has already been partly written.
					if (digitsMatch.Length > 0)
					{
						int separatorIndex = digitsMatch.Value.IndexOf(Resources2.StringTable.Get(15514));
						this.Settings.Digits.IntegerDigits = int.Parse(digitsMatch.Value.Substring(separatorIndex - 1, 1));
						this.Settings.Digits.FractionDigits = int.Parse(digitsMatch.Value.Substring(separatorIndex + 1, 1));
						digitsFound = true;
					}
					if (inchFormatMatch.Value.Length > 0)
					{
					    this.Settings.Unit = InputFilter.unit_t.INCH;
					    // The test uses > 0, so a marker sitting at position 0 of the match does
					    // not count and LEADING is kept.
					    if (inchFormatMatch.Value.IndexOf(Resources2.StringTable.Get(18158)) > 0)
					    {
					        this.Settings.OmitZeros = InputFilter.omit_zeros_t.TRAILING;
					    }
					    else
					    {
					        this.Settings.OmitZeros = InputFilter.omit_zeros_t.LEADING;
					    }
						// Skips past two commas, then splits the tail at '.'. Each side must be
						// empty once every copy of one fixed token is removed, and its length in
						// characters becomes the digit count. A tail of three token characters, a
						// dot, and four token characters gives 3 and 4. This overrides any result
						// from digitsMatch.
						string formatText = inchFormatMatch.Value.Trim();
						if (formatText.IndexOf(',') > 0)
						{
							formatText = formatText.Substring(formatText.IndexOf(',') + 1);
							if (formatText.IndexOf(',') > 0)
							{
								formatText = formatText.Substring(formatText.IndexOf(',') + 1);
								if (formatText.IndexOf('.') > 0)
								{
									string[] parts = formatText.Split(new char[]
									{
										'.'
									});
									// Exactly two parts are required, so a tail with two dots
									// leaves the digits untouched.
									if (parts.Length == 2 && parts[0].Replace(Resources2.StringTable.Get(15380), "").Length == 0 && parts[1].Replace(Resources2.StringTable.Get(15380), "").Length == 0)
									{
									    this.Settings.Digits.IntegerDigits = parts[0].Length;
									    this.Settings.Digits.FractionDigits = parts[1].Length;
										digitsFound = true;
									}
								}
							}
						}
					}
					else
					{
						// This is the same parsing as in the inch branch, used when only the
						// metric format line is present.
						if (metricFormatMatch.Value.Length > 0)
						{
						    this.Settings.Unit = InputFilter.unit_t.MM;
						    if (metricFormatMatch.Value.IndexOf(Resources2.StringTable.Get(18158)) > 0)
						    {
						        this.Settings.OmitZeros = InputFilter.omit_zeros_t.TRAILING;
						    }
						    else
						    {
						        this.Settings.OmitZeros = InputFilter.omit_zeros_t.LEADING;
						    }
							string formatText = metricFormatMatch.Value.Trim();
							if (formatText.IndexOf(',') > 0)
							{
								formatText = formatText.Substring(formatText.IndexOf(',') + 1);
								if (formatText.IndexOf(',') > 0)
								{
									formatText = formatText.Substring(formatText.IndexOf(',') + 1);
									if (formatText.IndexOf('.') > 0)
									{
										string[] parts = formatText.Split(new char[]
										{
											'.'
										});
										if (parts.Length == 2 && parts[0].Replace(Resources2.StringTable.Get(15380), "").Length == 0 && parts[1].Replace(Resources2.StringTable.Get(15380), "").Length == 0)
										{
										    this.Settings.Digits.IntegerDigits = parts[0].Length;
										    this.Settings.Digits.FractionDigits = parts[1].Length;
											digitsFound = true;
										}
									}
								}
							}
						}
						else
						{
							// With no format line at all, the unit comes from the plain inch
							// patterns, and MM is the fallback.
							if (inchMatch.Value.Length > 0 || inchAltMatch.Value.Length > 0)
							{
							    this.Settings.Unit = InputFilter.unit_t.INCH;
							}
							else
							{
							    this.Settings.Unit = InputFilter.unit_t.MM;
							}
						}
					}
					// Starts from 3 and 3, then looks for the first coordinate whose digit run has
					// exactly 8 digits and switches to 3 and 5.
					if (!digitsFound)
					{
					    this.Settings.Digits.IntegerDigits = 3;
					    this.Settings.Digits.FractionDigits = 3;
						foreach (Match coordinate in coordinateMatches)
						{
							if (coordinate.Value.Length > 0)
							{
								// The first character of the match is dropped. One sign at the
								// start of the rest is skipped, and counting stops at the first
								// other non-digit. For example, "-01234567" after the first
								// character counts 8 digits.
								string digitsText = coordinate.Value.Substring(1);
								int digitCount = 0;
								for (int i = 0; i < digitsText.Length; i++)
								{
									char c = digitsText[i];
									if (i != 0 || c != '-')
									{
										if (i != 0 || c != '+')
										{
											if (!char.IsDigit(c))
											{
												break;
											}
											digitCount++;
										}
									}
								}
								// The break makes the first 8-digit coordinate decide the result.
								// Runs of any other length leave 3 and 3.
								if (digitCount == 8)
								{
								    this.Settings.Digits.IntegerDigits = 3;
								    this.Settings.Digits.FractionDigits = 5;
									break;
								}
							}
						}
					}
					return true;
				}
			}
			catch(System.Exception )
			{
			}
			return false;
		}
		/// <summary>
		/// Excellon 2 test. It accepts only with a header match and a score above two. It sets
		/// HeaderOnly to true and clears it only when a format line yields explicit digit counts.
		/// Digit defaults depend on the unit branch taken.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsExcellon2(ref string text)
		{
			try
			{
				Regex extendedRegex = new Regex(Resources2.StringTable.Get(17852), RegexOptions.None);
				Regex inchFormatRegex = new Regex(Resources2.StringTable.Get(17920), RegexOptions.None);
				Regex metricFormatRegex = new Regex(Resources2.StringTable.Get(17968), RegexOptions.None);
				Regex absoluteAltRegex = new Regex(Resources2.StringTable.Get(18168), RegexOptions.None);
				Regex incrementalAltRegex = new Regex(Resources2.StringTable.Get(18190), RegexOptions.None);
				Regex absoluteRegex = new Regex(Resources2.StringTable.Get(17740), RegexOptions.None);
				Regex incrementalRegex = new Regex(Resources2.StringTable.Get(17754), RegexOptions.None);
				Regex headerRegex = new Regex(Resources2.StringTable.Get(18210), RegexOptions.None);
				Regex coordinateRegex = new Regex(Resources2.StringTable.Get(18020), RegexOptions.None);
				Regex format33Regex = new Regex(Resources2.StringTable.Get(18230), RegexOptions.None);
				Regex format32Regex = new Regex(Resources2.StringTable.Get(18248), RegexOptions.None);
				Regex format42Regex = new Regex(Resources2.StringTable.Get(18266), RegexOptions.None);
				Match extendedMatch = extendedRegex.Match(text);
				Match inchFormatMatch = inchFormatRegex.Match(text);
				Match metricFormatMatch = metricFormatRegex.Match(text);
				Match absoluteAltMatch = absoluteAltRegex.Match(text);
				Match incrementalAltMatch = incrementalAltRegex.Match(text);
				Match absoluteMatch = absoluteRegex.Match(text);
				Match incrementalMatch = incrementalRegex.Match(text);
				Match headerMatch = headerRegex.Match(text);
				MatchCollection coordinateMatches = coordinateRegex.Matches(text);
				MatchCollection format33Matches = format33Regex.Matches(text);
				MatchCollection format32Matches = format32Regex.Matches(text);
				MatchCollection format42Matches = format42Regex.Matches(text);
				int score = 0;
				if (extendedMatch.Value.Length > 0)
				{
				    score++;
				}
				if (inchFormatMatch.Value.Length > 0)
				{
				    score++;
				}
				if (metricFormatMatch.Value.Length > 0)
				{
				    score++;
				}
				if (absoluteAltMatch.Value.Length > 0 || absoluteMatch.Value.Length > 0)
				{
				    score++;
				}
				if (incrementalAltMatch.Value.Length > 0 || incrementalMatch.Value.Length > 0)
				{
				    score++;
				}
				if (headerMatch.Value.Length > 0)
				{
				    score++;
				}
				if (score > 2 && headerMatch.Value.Length > 0)
				{
				    this.Settings.HeaderOnly = true;
				    this.Settings.Format = InputFilter.FormatTypes.Excellon2;
				    this.Settings.IsExtendedFormat = extendedMatch.Value.Length > 0;
				    // As in the Excellon 1 test, incremental wins over absolute when both kinds
				    // match.
				    if (incrementalAltMatch.Value.Length > 0 || incrementalMatch.Length > 0)
				    {
				        this.Settings.CoordinateMode = InputFilter.coordinate_t.INCREMENTAL;
				    }
				    else
				    {
				        this.Settings.CoordinateMode = InputFilter.coordinate_t.ABSOLUTE;
				    }
					// The inch branch defaults to 2 and 4 and refines that only from the format
					// line. The fixed-format patterns and the coordinate scan are used only in the
					// metric branch.
					if (inchFormatMatch.Value.Length > 0)
					{
					    this.Settings.Unit = InputFilter.unit_t.INCH;
					    if (inchFormatMatch.Value.IndexOf(Resources2.StringTable.Get(18158)) > 0)
					    {
					        this.Settings.OmitZeros = InputFilter.omit_zeros_t.TRAILING;
					    }
					    else
					    {
					        this.Settings.OmitZeros = InputFilter.omit_zeros_t.LEADING;
					    }
					    this.Settings.Digits.IntegerDigits = 2;
					    this.Settings.Digits.FractionDigits = 4;
						string formatText = inchFormatMatch.Value.Trim();
						if (formatText.IndexOf(',') > 0)
						{
							formatText = formatText.Substring(formatText.IndexOf(',') + 1);
							if (formatText.IndexOf(',') > 0)
							{
								formatText = formatText.Substring(formatText.IndexOf(',') + 1);
								if (formatText.IndexOf('.') > 0)
								{
									string[] parts = formatText.Split(new char[]
									{
										'.'
									});
									if (parts.Length == 2 && parts[0].Replace(Resources2.StringTable.Get(15380), "").Length == 0 && parts[1].Replace(Resources2.StringTable.Get(15380), "").Length == 0)
									{
									    this.Settings.Digits.IntegerDigits = parts[0].Length;
									    this.Settings.Digits.FractionDigits = parts[1].Length;
									    // Digits that are declared explicitly clear HeaderOnly.
									    this.Settings.HeaderOnly = false;
									}
								}
							}
						}
					}
					else
					{
					    // This branch also runs when no metric format line matched. A failed match
					    // has an empty Value, so the marker test finds nothing and LEADING is
					    // chosen, with MM as the unit.
					    this.Settings.Unit = InputFilter.unit_t.MM;
					    if (metricFormatMatch.Value.IndexOf(Resources2.StringTable.Get(18158)) > 0)
					    {
					        this.Settings.OmitZeros = InputFilter.omit_zeros_t.TRAILING;
					    }
					    else
					    {
					        this.Settings.OmitZeros = InputFilter.omit_zeros_t.LEADING;
					    }
					    this.Settings.Digits.IntegerDigits = 3;
					    this.Settings.Digits.FractionDigits = 3;
						bool digitsFound = false;
						string formatText = metricFormatMatch.Value.Trim();
						if (formatText.IndexOf(',') > 0)
						{
							formatText = formatText.Substring(formatText.IndexOf(',') + 1);
							if (formatText.IndexOf(',') > 0)
							{
								formatText = formatText.Substring(formatText.IndexOf(',') + 1);
								if (formatText.IndexOf('.') > 0)
								{
									string[] parts = formatText.Split(new char[]
									{
										'.'
									});
									if (parts.Length == 2 && parts[0].Replace(Resources2.StringTable.Get(15380), "").Length == 0 && parts[1].Replace(Resources2.StringTable.Get(15380), "").Length == 0)
									{
									    this.Settings.Digits.IntegerDigits = parts[0].Length;
									    this.Settings.Digits.FractionDigits = parts[1].Length;
										digitsFound = true;
									    this.Settings.HeaderOnly = false;
									}
								}
							}
						}
						// This fallback chain is tried in order: a 3.3 pattern, then 3.2, then
						// 4.2, then the coordinate scan. The first with any match decides the
						// counts.
						if (!digitsFound)
						{
						    if (format33Matches.Count > 0)
						    {
						        this.Settings.Digits.IntegerDigits = 3;
						        this.Settings.Digits.FractionDigits = 3;
						    }
						    else if (format32Matches.Count > 0)
						    {
						        this.Settings.Digits.IntegerDigits = 3;
						        this.Settings.Digits.FractionDigits = 2;
						    }
						    else if (format42Matches.Count > 0)
						    {
						        this.Settings.Digits.IntegerDigits = 4;
						        this.Settings.Digits.FractionDigits = 2;
						    }
						    else
						    {
						        // Counts leading digits after the first character, without
						        // skipping a sign, so "-" counts 0. A 5-digit run sets
						        // FractionDigits to 2 and keeps scanning, while a 6-digit run sets
						        // 3 and stops. So 5-then-6 ends at 3, and 5-digit runs alone end
						        // at 2. IntegerDigits stays 3 throughout.
						        foreach (Match coordinate in coordinateMatches)
						        {
						            if (coordinate.Value.Length > 0)
						            {
						                string digitsText = coordinate.Value.Substring(1);
						                int digitCount = 0;
						                for (int i = 0; i < digitsText.Length; i++)
						                {
						                    if (!char.IsDigit(digitsText[i]))
						                    {
						                        break;
						                    }
						                    digitCount++;
						                }
						                if (digitCount == 5)
						                {
						                    this.Settings.Digits.FractionDigits = 2;
						                }
						                if (digitCount == 6)
						                {
						                    this.Settings.Digits.FractionDigits = 3;
						                    break;
						                }
						            }
						        }
						    }
						}
					}
					return true;
				}
			}
			catch(System.Exception )
			{
			}
			return false;
		}
		/// <summary>
		/// Milling test. It scores six indicators and accepts above two. Whatever unit it finds, it
		/// sets TRAILING and 3 and 5 digits. HeaderOnly is left as it is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsMilling(ref string text)
		{
			try
			{
				Regex extendedRegex = new Regex(Resources2.StringTable.Get(17852), RegexOptions.None);
				Regex inchRegex = new Regex(Resources2.StringTable.Get(17878), RegexOptions.None);
				Regex inchAltRegex = new Regex(Resources2.StringTable.Get(17892), RegexOptions.None);
				Regex metricRegex = new Regex(Resources2.StringTable.Get(17906), RegexOptions.None);
				Regex absoluteRegex = new Regex(Resources2.StringTable.Get(17740), RegexOptions.None);
				Regex incrementalRegex = new Regex(Resources2.StringTable.Get(17754), RegexOptions.None);
				Regex millingRegex = new Regex(Resources2.StringTable.Get(18284), RegexOptions.None);
				Match extendedMatch = extendedRegex.Match(text);
				Match inchMatch = inchRegex.Match(text);
				Match inchAltMatch = inchAltRegex.Match(text);
				Match metricMatch = metricRegex.Match(text);
				Match absoluteMatch = absoluteRegex.Match(text);
				Match incrementalMatch = incrementalRegex.Match(text);
				Match millingMatch = millingRegex.Match(text);
				int score = 0;
				if (extendedMatch.Value.Length > 0)
				{
				    score++;
				}
				if (inchMatch.Value.Length > 0 || inchAltMatch.Value.Length > 0)
				{
				    score++;
				}
				if (metricMatch.Value.Length > 0)
				{
				    score++;
				}
				if (absoluteMatch.Value.Length > 0)
				{
				    score++;
				}
				if (incrementalMatch.Value.Length > 0)
				{
				    score++;
				}
				if (millingMatch.Value.Length > 0)
				{
				    score++;
				}
				if (score > 2)
				{
				    this.Settings.Format = InputFilter.FormatTypes.Milling;
				    this.Settings.IsExtendedFormat = extendedMatch.Value.Length > 0;
				    if (incrementalMatch.Value.Length > 0)
				    {
				        this.Settings.CoordinateMode = InputFilter.coordinate_t.INCREMENTAL;
				    }
				    else
				    {
				        this.Settings.CoordinateMode = InputFilter.coordinate_t.ABSOLUTE;
				    }
					// Either inch pattern gives INCH, and otherwise the unit is MM. The metric
					// pattern counts only toward the score.
					if (inchMatch.Value.Length > 0 || inchAltMatch.Value.Length > 0)
					{
					    this.Settings.Unit = InputFilter.unit_t.INCH;
					    this.Settings.OmitZeros = InputFilter.omit_zeros_t.TRAILING;
					    this.Settings.Digits.IntegerDigits = 3;
					    this.Settings.Digits.FractionDigits = 5;
					}
					else
					{
					    this.Settings.Unit = InputFilter.unit_t.MM;
					    this.Settings.OmitZeros = InputFilter.omit_zeros_t.TRAILING;
					    this.Settings.Digits.IntegerDigits = 3;
					    this.Settings.Digits.FractionDigits = 5;
					}
					return true;
				}
			}
			catch(System.Exception )
			{
			}
			return false;
		}
		/// <summary>
		/// Accepts when the pattern matches at least six times, that is, a count above 5. Only the
		/// format and INCH are set here, and the remaining fields keep their defaults.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsExcellonHP3070(ref string text)
		{
			try
			{
				Regex hp3070Regex = new Regex(Resources2.StringTable.Get(18350), RegexOptions.None);
				if (hp3070Regex.Matches(text).Count > 5)
				{
				    this.Settings.Format = InputFilter.FormatTypes.ExcellonHP3070;
				    this.Settings.Unit = InputFilter.unit_t.INCH;
					return true;
				}
			}
			catch(System.Exception )
			{
			}
			return false;
		}
		/// <summary>
		/// The first two patterns need a match longer than three characters, and the third needs
		/// any match. A score above 2 therefore requires all three.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsHpgl1(ref string text)
		{
			try
			{
				Regex commandRegex1 = new Regex(Resources2.StringTable.Get(18370), RegexOptions.None);
				Regex commandRegex2 = new Regex(Resources2.StringTable.Get(18404), RegexOptions.None);
				Regex commandRegex3 = new Regex(Resources2.StringTable.Get(18438), RegexOptions.None);
				Match commandMatch1 = commandRegex1.Match(text);
				Match commandMatch2 = commandRegex2.Match(text);
				Match commandMatch3 = commandRegex3.Match(text);
				int score = 0;
				if (commandMatch1.Value.Length > 3)
				{
				    score++;
				}
				if (commandMatch2.Value.Length > 3)
				{
				    score++;
				}
				if (commandMatch3.Value.Length > 0)
				{
				    score++;
				}
				if (score > 2)
				{
				    this.Settings.Format = InputFilter.FormatTypes.HPGL1;
					return true;
				}
			}
			catch(System.Exception )
			{
			}
			return false;
		}
		/// <summary>
		/// Both patterns must match for the score to exceed 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsHpgl2(ref string text)
		{
			try
			{
				Regex commandRegex1 = new Regex(Resources2.StringTable.Get(18450), RegexOptions.None);
				Regex commandRegex2 = new Regex(Resources2.StringTable.Get(18484), RegexOptions.None);
				Match commandMatch1 = commandRegex1.Match(text);
				Match commandMatch2 = commandRegex2.Match(text);
				int score = 0;
				if (commandMatch1.Value.Length > 0)
				{
				    score++;
				}
				if (commandMatch2.Value.Length > 0)
				{
				    score++;
				}
				if (score > 1)
				{
				    this.Settings.Format = InputFilter.FormatTypes.HPGL2;
					return true;
				}
			}
			catch(System.Exception )
			{
			}
			return false;
		}
		/// <summary>
		/// Rejects the text if it holds any character below U+001F other than tab, LF or CR. Empty
		/// text passes and is marked ASCII. On rejection, Format keeps its default from the fresh
		/// Settings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsAscii(ref string text)
		{
			try
			{
				string content = text;
				for (int i = 0; i < content.Length; i++)
				{
					char c = content[i];
					if (c < '\u001f' && c != '\t' && c != '\n' && c != '\r')
					{
						return false;
					}
				}
				this.Settings.Format = InputFilter.FormatTypes.ASCII;
				return true;
			}
			catch(System.Exception )
			{
			}
			return false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DetectFormat()
		{
		    // A fresh instance each run, so no values from an earlier detection survive.
		    this.Settings = new CamFormats.FormatSettings();
			// The suffix tests work on the lower-cased full path. Each of the three groups below
			// returns before any content is read, so such files are never opened.
			if (this.FilePath.ToLower().EndsWith(Resources2.StringTable.Get(18518)) || this.FilePath.ToLower().EndsWith(Resources2.StringTable.Get(18528)) || this.FilePath.ToLower().EndsWith(Resources2.StringTable.Get(18538)) || this.FilePath.ToLower().EndsWith(Resources2.StringTable.Get(18548)) || this.FilePath.ToLower().EndsWith(Resources2.StringTable.Get(18558)))
			{
			    this.Settings.Format = InputFilter.FormatTypes.unknown;
				return;
			}
			if (this.FilePath.ToLower().EndsWith(Resources2.StringTable.Get(18568)) || this.FilePath.ToLower().EndsWith(Resources2.StringTable.Get(18578)) || this.FilePath.ToLower().EndsWith(Resources2.StringTable.Get(18590)) || this.FilePath.ToLower().EndsWith(Resources2.StringTable.Get(18600)) || this.FilePath.ToLower().EndsWith(Resources2.StringTable.Get(18610)))
			{
			    this.Settings.Format = InputFilter.FormatTypes.Picture;
				return;
			}
			if (this.FilePath.ToLower().EndsWith(Resources2.StringTable.Get(18620)))
			{
			    this.Settings.Format = InputFilter.FormatTypes.Document;
				return;
			}
			System.IO.Stream stream = null;
			// Content comes from the file only when no bytes were supplied to the constructor.
			if (this.FileContent == null)
			{
				stream = new System.IO.FileStream(this.FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			} else
			{
				stream = new System.IO.MemoryStream(this.FileContent);
			}
			// Encoding.Default depends on the runtime and system settings, so text from bytes
			// outside ASCII can decode differently between machines.
			System.IO.StreamReader reader = new System.IO.StreamReader(stream, Encoding.Default);
			string text = reader.ReadToEnd();
			// The && chain short-circuits, so the first detector that returns true decides the
			// format and later ones never run. Excellon 2 is tried before Excellon 1, and both
			// come after Gerber. Reordering would change the result for any text that several
			// detectors accept. The detectors take text by ref but do not reassign it.
			if (!this.IsGerber274x(ref text) && !this.IsExcellon2(ref text) && !this.IsExcellon1(ref text) && !this.IsExcellonHP3070(ref text) && !this.IsMilling(ref text) && !this.IsHpgl1(ref text) && !this.IsHpgl2(ref text))
			{
			    // The return value is ignored. If the ASCII test fails too, Format stays at its
			    // FormatSettings default.
			    this.IsAscii(ref text);
			}
			reader.Close();
			stream.Close();
		}
		/// <summary>
		/// Both constructors call this after setting the fields, and its only step is DetectFormat.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Init()
		{
		    this.DetectFormat();
		}
	}
}
