/*
 * Compares two cell values as strings by one column's data type, which is read from the filter
 * settings; it has no direction and always orders ascending. Null sorts before any value. For a
 * Date column, IsDate screens both values with three StringTable patterns. A non-matching value
 * sorts before a matching one, and only pairs where both match reach the date parsing at the end.
 * Auto and Number columns use the same numeric test as the row comparer.
 */
using Resources2;
using FilteredListView;
using static ListViewFilter;
using System;
using System.Text.RegularExpressions;

namespace ListViewSortingObjects
{
	internal class ListViewObjectComparer : System.Collections.IComparer
	{
		private int columnIndex;

		private FilteredListView.FilterSettings settings;

		private ListViewFilter.LVFDataType dataType;

		/// <summary>
		/// No try guards the header lookup here, so a null filterSettings throws from the
		/// constructor.
		/// </summary>
		public ListViewObjectComparer(int column, FilteredListView.FilterSettings filterSettings)
		{
			Bootstrap.Bootstrap.EnsureInitialized();
			settings = filterSettings;
			columnIndex = column;
			if (columnIndex >= 0 && columnIndex < settings.Header.DataTypes.Count)
			{
				dataType = settings.Header.DataTypes.GetDataType(columnIndex);
			}
			else
			{
				dataType = ListViewFilter.LVFDataType.String;
			}
		}

		/// <summary>
		/// Returns true as soon as any of the three patterns matches, building a new Regex on each
		/// call.
		/// </summary>
		private bool IsDate(string value)
		{
			Regex first = new Regex(StringTable.Get(19666));
			if (first.IsMatch(value))
			{
				return true;
			}
			Regex second = new Regex(StringTable.Get(19590));
			if (second.IsMatch(value))
			{
				return true;
			}
			Regex third = new Regex(StringTable.Get(19628));
			if (third.IsMatch(value))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Uses the same rules as the public IsNumeric in the row comparer: a space after a digit
		/// returns true at once, and otherwise the whole text must parse.
		/// </summary>
		private bool IsNumeric(string value)
		{
			try
			{
				if (value.Length == 0)
				{
					return false;
				}
				int dotCount = 0;
				bool hasDigit = false;
				for (int i = 0; i < value.Length; i++)
				{
					char c = value[i];
					if (char.IsDigit(c))
					{
						hasDigit = true;
						continue;
					}
					if (i == 0 && c == '-')
					{
						continue;
					}
					if (i > 0 && c == '.')
					{
						dotCount++;
						if (dotCount > 1)
						{
							return false;
						}
						continue;
					}
					if (!hasDigit || c != ' ')
					{
						return false;
					}
					return true;
				}
				double.Parse(value, Utilities.AppHelper.NumberFormat);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public int Compare(object a, object b)
		{
			if (a == null && b != null)
			{
				return -1;
			}
			if (a != null && b == null)
			{
				return 1;
			}
			if (a == null && b == null)
			{
				return 0;
			}
			// In a date column, values that are not dates sort before dates and compare as text
			// among themselves.
			if (dataType == ListViewFilter.LVFDataType.Date)
			{
				bool firstIsDate = IsDate(a.ToString());
				bool secondIsDate = IsDate(b.ToString());
				if (!firstIsDate && !secondIsDate)
				{
					return string.Compare(a.ToString(), b.ToString());
				}
				if (!firstIsDate)
				{
					return -1;
				}
				if (!secondIsDate)
				{
					return 1;
				}
			}
			if (dataType == ListViewFilter.LVFDataType.Auto || dataType == ListViewFilter.LVFDataType.Number)
			{
				int result = 0;
				try
				{
					// The casts expect strings; any other type throws, the catch below swallows
					// it, and the pair compares as 0.
					string firstText = ((string)a).Replace(',', '.');
					string secondText = ((string)b).Replace(',', '.');
					bool firstIsNumber = IsNumeric(firstText);
					bool secondIsNumber = IsNumeric(secondText);
					if (firstIsNumber & secondIsNumber)
					{
						double firstValue;
						if (firstText.IndexOf(' ') >= 0)
						{
							// Only the firstText before the first space is parsed, so "12.5 kg"
							// compares as 12.5.
							firstValue = double.Parse(firstText.Substring(0, firstText.IndexOf(' ')), Utilities.AppHelper.NumberFormat);
						}
						else
						{
							firstValue = double.Parse(firstText, Utilities.AppHelper.NumberFormat);
						}
						double secondValue;
						if (secondText.IndexOf(' ') >= 0)
						{
							secondValue = double.Parse(secondText.Substring(0, secondText.IndexOf(' ')), Utilities.AppHelper.NumberFormat);
						}
						else
						{
							secondValue = double.Parse(secondText, Utilities.AppHelper.NumberFormat);
						}
						// Nothing here flips the sign, so numbers always sort ascending.
						if (firstValue < secondValue)
						{
							return -1;
						}
						if (firstValue > secondValue)
						{
							return 1;
						}
						return 0;
					}
					// Mixed or non-numeric pairs fall back to firstText comparison.
					result = string.Compare(firstText, secondText);
				}
				catch (Exception)
				{
				}
				return result;
			}
			if (dataType == LVFDataType.String)
			{
				// Unlike the numeric branch, this cast has no try, so a non-string value throws to
				// the caller.
				return string.Compare((string)a, (string)b);
			}
			if (dataType == ListViewFilter.LVFDataType.Date)
			{
				// Both values reach this point only after passing IsDate in the earlier Date
				// check.
				string firstDateText = (string)a;
				string secondDateText = (string)b;
				if (firstDateText != "" && secondDateText != "")
				{
					try
					{
						DateTime dateA = Convert.ToDateTime(firstDateText);
						DateTime dateB = Convert.ToDateTime(secondDateText);
						return DateTime.Compare(dateA, dateB);
					}
					catch
					{
						// If Convert.ToDateTime fails on either value, the pair counts as equal.
						return 0;
					}
				}
				// An empty value sorts before a non-empty one.
				if (firstDateText == "")
				{
					return -1;
				}
				if (secondDateText == "")
				{
					return 1;
				}
			}
			return 0;
		}
	}
}
