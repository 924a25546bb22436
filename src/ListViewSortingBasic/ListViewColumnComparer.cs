/*
 * Orders ListViewItem rows by the text of one column so a ListView can sort with it. The
 * constructor stores the column and the sort direction, and reads the column's data type from the
 * filter settings' header. It falls back to String when the column is out of range. Compare picks
 * a numeric, string or date comparison from that type. Rows lacking the column come first when
 * ascending, and descending order reverses every result.
 */
using Resources2;
using FilteredListView;
using static ListViewFilter;
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ListViewSortingBasic
{
	internal class ListViewColumnComparer : System.Collections.IComparer
	{
		private int columnIndex;

		private bool ascending;

		private FilteredListView.FilterSettings settings;

		private ListViewFilter.LVFDataType dataType;

		public ListViewColumnComparer(int column, bool sortAscending, FilteredListView.FilterSettings filterSettings)
		{
			// Any exception in the try below is swallowed; if the header lookup throws, dataType
			// keeps the enum's default value.
			Bootstrap.Bootstrap.EnsureInitialized();
			ascending = true;
			try
			{
				columnIndex = column;
				ascending = sortAscending;
				settings = filterSettings;
				if (columnIndex >= 0 && columnIndex < settings.Header.DataTypes.Count)
				{
					dataType = settings.Header.DataTypes.GetDataType(columnIndex);
				}
				else
				{
					dataType = ListViewFilter.LVFDataType.String;
				}
			}
			catch (Exception)
			{
			}
		}

		private bool IsDate(string value)
		{
			Regex first = new Regex(StringTable.Get(19590));
			if (first.IsMatch(value))
			{
				return true;
			}
			Regex second = new Regex(StringTable.Get(19628));
			if (second.IsMatch(value))
			{
				return true;
			}
			Regex third = new Regex(StringTable.Get(19666));
			if (third.IsMatch(value))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts an optional leading minus, digits and at most one dot that is not at position 0.
		/// The first space after a digit ends the scan with true, so "12.5 kg" passes without being
		/// parsed. Text with no such space must also parse under AppHelper.NumberFormat. Any other
		/// character, or a space before any digit, gives false, as do "-" alone and null, whose
		/// exceptions are caught.
		/// </summary>
		public static bool IsNumeric(string value)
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
			if (columnIndex < 0)
			{
				return 0;
			}
			ListViewItem itemA = (ListViewItem)a;
			ListViewItem itemB = (ListViewItem)b;
			// A row whose SubItems don't reach columnIndex counts as smaller than one that does;
			// with columnIndex 2, a row needs at least 3 subitems to hold the value.
			if (itemA.SubItems.Count < columnIndex + 1 && itemB.SubItems.Count >= columnIndex + 1)
			{
				if (!ascending)
				{
					return 1;
				}
				return -1;
			}
			if (itemA.SubItems.Count >= columnIndex + 1 && itemB.SubItems.Count < columnIndex + 1)
			{
				if (!ascending)
				{
					return -1;
				}
				return 1;
			}
			if (itemA.SubItems.Count < columnIndex + 1 && itemB.SubItems.Count < columnIndex + 1)
			{
				return 0;
			}
			if (dataType == LVFDataType.Auto || dataType == LVFDataType.Number)
			{
				int result = 0;
				try
				{
					// Commas become dots, so "3,5" and "3.5" are tested and parsed alike.
					string first = itemA.SubItems[columnIndex].Text.Replace(',', '.');
					string second = itemB.SubItems[columnIndex].Text.Replace(',', '.');
					bool firstIsNumber = IsNumeric(first);
					bool secondIsNumber = IsNumeric(second);
					if (firstIsNumber & secondIsNumber)
					{
						double firstValue;
						// Only the part before the first space is parsed, which matches IsNumeric
						// returning true at that space.
						if (first.IndexOf(' ') >= 0)
						{
							firstValue = double.Parse(first.Substring(0, first.IndexOf(' ')), Utilities.AppHelper.NumberFormat);
						}
						else
						{
							firstValue = double.Parse(first, Utilities.AppHelper.NumberFormat);
						}
						double secondValue;
						if (second.IndexOf(' ') >= 0)
						{
							secondValue = double.Parse(second.Substring(0, second.IndexOf(' ')), Utilities.AppHelper.NumberFormat);
						}
						else
						{
							secondValue = double.Parse(second, Utilities.AppHelper.NumberFormat);
						}
						if (ascending)
						{
							if (firstValue < secondValue)
							{
								return -1;
							}
							if (firstValue > secondValue)
							{
								return 1;
							}
						}
						else
						{
							if (firstValue < secondValue)
							{
								return 1;
							}
							if (firstValue > secondValue)
							{
								return -1;
							}
						}
						return 0;
					}
					// If either side is not numeric, the comma-replaced texts compare as strings,
					// with the operands swapped for descending order.
					if (ascending)
					{
						result = string.Compare(first, second);
					}
					else
					{
						result = string.Compare(second, first);
					}
				}
				catch (Exception)
				{
				}
				// If anything above throws, result stays 0 and the two rows count as equal.
				return result;
			}
			if (dataType == LVFDataType.String)
			{
				return string.Compare(itemA.SubItems[columnIndex].Text, itemB.SubItems[columnIndex].Text) * ((!ascending) ? -1 : 1);
			}
			if (dataType == LVFDataType.Date)
			{
				string firstText = itemA.SubItems[columnIndex].Text;
				string secondText = itemB.SubItems[columnIndex].Text;
				// Both texts go through Convert.ToDateTime, and if either fails to convert, the
				// rows count as equal.
				if (firstText != "" && secondText != "")
				{
					try
					{
						DateTime dateA = Convert.ToDateTime(firstText);
						DateTime dateB = Convert.ToDateTime(secondText);
						return DateTime.Compare(dateA, dateB) * ((!ascending) ? -1 : 1);
					}
					catch
					{
						return 0;
					}
				}
				// An empty date sorts before a filled one when ascending and after it when
				// descending.
				if (firstText == "")
				{
					if (!ascending)
					{
						return 1;
					}
					return -1;
				}
				if (secondText == "")
				{
					if (!ascending)
					{
						return -1;
					}
					return 1;
				}
			}
			return 0;
		}
	}
}
