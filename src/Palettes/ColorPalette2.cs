/*
 * Keeps a 256-entry colour table, built from six fixed colours followed by a generated sequence,
 * whose entries can be overridden and persisted in an XML file. InitColors builds the table and
 * then calls LoadColors, which applies the file's overrides and may set the application background
 * colour. SetColor, RemoveColor and ResetColors change the overrides, then save or rebuild.
 * AcquireColor and ReleaseColor hand out table colours by index and track the indices handed out
 * in usedIndices, which is separate from the file.
 */
using System;using System.Collections.Generic;
using System.Text;using System.Drawing;
using System.Xml;using System.IO;
using System.Windows.Forms;using System.Collections;


namespace Palettes
{
	public class ColorPalette2
	{
		private Color[] colors;
		/// <summary>
		/// Maps an index to its Color for overridden entries only. SaveColors writes exactly this
		/// map.
		/// </summary>
		private Hashtable customColors;
		private ArrayList usedIndices;
		private string fileName = "";

		public enum ColorMode
		{
			Default,
			Layer
		}
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ColorPalette2(string filename)
		{
			this.colors = new Color[256];
			this.customColors = new Hashtable();
			this.usedIndices = new ArrayList();
			this.fileName = filename;
			this.InitColors();
		}

    /// <summary>
    /// Returns the colour the table holds at an index before file overrides, without touching the
    /// table. Indices 0 to 5 give the fixed colours, and the others run the same counter as
    /// InitColors. For example, index 6 is the seventh counter value, (128,255,0).
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Color GenerateColor(int index)
		{
			int alpha = 255;
			if (index == 0)
			{
				return Color.FromArgb(alpha, 220, 0, 10);
			}
			if (index == 1)
			{
				return Color.FromArgb(alpha, 0, 180, 10);
			}
			if (index == 2)
			{
				return Color.FromArgb(alpha, 40, 40, 180);
			}
			if (index == 3)
			{
				return Color.FromArgb(alpha, 200, 200, 0);
			}
			if (index == 4)
			{
				return Color.FromArgb(alpha, 0, 230, 230);
			}
			if (index == 5)
			{
				return Color.FromArgb(alpha, 230, 0, 230);
			}
			// Steps each channel through 0, 128, 255 like a base-3 counter with red lowest, so
			// the first value is (128,0,0).
			int red = 0;
			int green = 0;
			int blue = 0;
			for (int i = 0; i < 256; i++)
			{
				if (red == 0)
				{
					red = 128;
				}
				else if (red == 128)
				{
					red = 255;
				}
				else
				{
					red = 0;
					if (green == 0)
					{
						green = 128;
					}
					else if (green == 128)
					{
						green = 255;
					}
					else
					{
						green = 0;
						if (blue == 0)
						{
							blue = 128;
						}
						else if (blue == 128)
						{
							blue = 255;
						}
						else
						{
							blue = 0;
						}
					}
				}
				// White and black are skipped by undoing the increment, so the next counter value
				// reuses this index. The counter cycles through 27 states, with white at the 26th
				// and black at the 27th. Indices 0 to 24 therefore get 25 distinct colours, and
				// index 25 starts over at (128,0,0).
				if (i > 5 && red == 255 && green == 255 && blue == 255)
				{
					i--;
				}
				else if (i > 5 && red == 0 && green == 0 && blue == 0)
				{
					i--;
				}
				else if (i == index)
				{
					return Color.FromArgb(alpha, red, green, blue);
				}
			}
			// Reached only for indices outside 0 to 255, since the loop matches every in-range
			// index.
			return Color.Empty;
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitColors()
		{
			// The map is rebuilt solely from the file by LoadColors. That is why RemoveColor saves
			// before calling this and ResetColors deletes the file first.
			this.customColors = new Hashtable();
			int alpha = 255;
			int red = 0;
			int green = 0;
			int blue = 0;
			for (int i = 0; i < 256; i++)
			{
				if (red == 0)
				{
					red = 128;
				}
				else if (red == 128)
				{
					red = 255;
				}
				else
				{
					red = 0;
					if (green == 0)
					{
						green = 128;
					}
					else if (green == 128)
					{
						green = 255;
					}
					else
					{
						green = 0;
						if (blue == 0)
						{
							blue = 128;
						}
						else if (blue == 128)
						{
							blue = 255;
						}
						else
						{
							blue = 0;
						}
					}
				}
				if (i > 5 && red == 255 && green == 255 && blue == 255)
				{
					i--;
				}
				else if (i > 5 && red == 0 && green == 0 && blue == 0)
				{
					i--;
				}
				else
				{
					this.colors[i] = Color.FromArgb(alpha, red, green, blue);
				}
			}
			// The fixed colours overwrite the counter values at 0 to 5 before LoadColors runs, so
			// file entries for those indices still win.
			this.colors[0] = Color.FromArgb(alpha, 220, 0, 10);
			this.colors[1] = Color.FromArgb(alpha, 0, 180, 10);
			this.colors[2] = Color.FromArgb(alpha, 40, 40, 180);
			this.colors[3] = Color.FromArgb(alpha, 200, 200, 0);
			this.colors[4] = Color.FromArgb(alpha, 0, 230, 230);
			this.colors[5] = Color.FromArgb(alpha, 230, 0, 230);
			this.LoadColors();
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LoadColors()
		{
			if (File.Exists(this.fileName))
			{
				XmlTextReader rdr = new XmlTextReader(this.fileName);
				rdr.WhitespaceHandling = WhitespaceHandling.None;
				rdr.XmlResolver = null;
				try
				{
					// These hold the entry being read. Child text sets them, and the next entry
					// element, or the end of the file, commits them.
					int index = -1;
					Color color = Color.Empty;
					string localName = "";
					string theme = "";
					while (rdr.Read())
					{
						if (rdr.NodeType == XmlNodeType.Element)
						{
							// Both entry element names start a new entry, so the previous entry is
							// committed here before its values are cleared.
							if (rdr.Name == Resources2.StringTable.Get(59008) || rdr.Name == Resources2.StringTable.Get(59036))
							{
								// An entry is applied only if both an index and a non-color colour
								// were read; a duplicate index overwrites the earlier one.
								if (index != -1 && color != Color.Empty)
								{
									if (this.customColors.ContainsKey(index))
									{
										this.customColors[index] = color;
									}
									else
									{
										this.customColors.Add(index, color);
									}
									this.colors[index] = color;
								}
								index = -1;
								// An entry whose theme text matches the background key sets the
								// application background. Its index stays -1, so it never enters
								// the table.
								if (theme != "" && color != Color.Empty && theme != null && theme == Resources2.StringTable.Get(59060))
								{
									Utilities.AppHelper.BackColor = color;
								}
								theme = "";
								color = Color.Empty;
							}
							localName = rdr.Name;
						}
						else if (rdr.NodeType == XmlNodeType.Text && localName != null)
						{
							if (localName == Resources2.StringTable.Get(59092))
							{
								index = int.Parse(rdr.Value);
							}
							else if (localName == Resources2.StringTable.Get(56404))
							{
								theme = rdr.Value;
							}
							else if (localName == Resources2.StringTable.Get(14948))
							{
								// Each channel element replaces one channel and keeps the other
								// two from the colour built so far. FromArgb with three values
								// gives full alpha, so a parsed colour never equals Color.Empty,
								// even when all three channels are zero.
								color = Color.FromArgb(int.Parse(rdr.Value), color.G, color.B);
							}
							else if (localName == Resources2.StringTable.Get(15298))
							{
								color = Color.FromArgb(color.R, int.Parse(rdr.Value), color.B);
							}
							else if (localName == Resources2.StringTable.Get(59106))
							{
								color = Color.FromArgb(color.R, color.G, int.Parse(rdr.Value));
							}
						}
					}
					// The last entry has no following entry element to trigger its commit, so it
					// is committed here.
					if (index != -1 && color != Color.Empty)
					{
						if (this.customColors.ContainsKey(index))
						{
							this.customColors[index] = color;
						}
						else
						{
							this.customColors.Add(index, color);
						}
						this.colors[index] = color;
					}
					if (theme != "" && color != Color.Empty && theme != null && theme == Resources2.StringTable.Get(59060))
					{
						Utilities.AppHelper.BackColor = color;
					}
				}
				catch (Exception e)
				{
					// A parse failure stops reading, but entries committed before it stay applied,
					// and the error is shown to the user.
					MessageBox.Show(e.ToString(), Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				rdr.Close();
			}
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SaveColors()
		{
			// Rewrites the whole file: one element per override with index, red, green and blue
			// children, then one theme entry for the current background, in the shape LoadColors
			// reads. Alpha is not stored, so reloaded colours are opaque.
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.NewLineOnAttributes = true;
			settings.NewLineHandling = NewLineHandling.Entitize;
			XmlWriter xmlWriter = XmlWriter.Create(this.fileName, settings);
			try
			{
				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement(Resources2.StringTable.Get(59112));
				// Entries come out in the map's own enumeration order, not sorted by index.
				foreach (int key in this.customColors.Keys)
				{
					Color color = (Color)this.customColors[key];
					xmlWriter.WriteStartElement(Resources2.StringTable.Get(59036));
					xmlWriter.WriteStartElement(Resources2.StringTable.Get(59092));
					xmlWriter.WriteString(key.ToString());
					xmlWriter.WriteEndElement();
					xmlWriter.WriteStartElement(Resources2.StringTable.Get(14948));
					xmlWriter.WriteString(color.R.ToString());
					xmlWriter.WriteEndElement();
					xmlWriter.WriteStartElement(Resources2.StringTable.Get(15298));
					xmlWriter.WriteString(color.G.ToString());
					xmlWriter.WriteEndElement();
					xmlWriter.WriteStartElement(Resources2.StringTable.Get(59106));
					xmlWriter.WriteString(color.B.ToString());
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
				}
				this.WriteThemeColor(xmlWriter, Utilities.AppHelper.BackColor, Resources2.StringTable.Get(59060));
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndDocument();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.ToString(), Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			xmlWriter.Close();
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void WriteThemeColor(XmlWriter xmlWrtr, Color color, string name)
		{
			xmlWrtr.WriteStartElement(Resources2.StringTable.Get(59008));
			xmlWrtr.WriteStartElement(Resources2.StringTable.Get(56404));
			xmlWrtr.WriteString(name);
			xmlWrtr.WriteEndElement();
			xmlWrtr.WriteStartElement(Resources2.StringTable.Get(14948));
			xmlWrtr.WriteString(color.R.ToString());
			xmlWrtr.WriteEndElement();
			xmlWrtr.WriteStartElement(Resources2.StringTable.Get(15298));
			xmlWrtr.WriteString(color.G.ToString());
			xmlWrtr.WriteEndElement();
			xmlWrtr.WriteStartElement(Resources2.StringTable.Get(59106));
			xmlWrtr.WriteString(color.B.ToString());
			xmlWrtr.WriteEndElement();
			xmlWrtr.WriteEndElement();
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetColor(int index, Color color)
		{
			// Out-of-range indices are ignored, and an accepted change is written to the file at
			// once.
			if (index >= 0 && index < 256)
			{
				if (this.customColors.ContainsKey(index))
				{
					this.customColors[index] = color;
				}
				else
				{
					this.customColors.Add(index, color);
				}
				this.colors[index] = color;
				this.SaveColors();
			}
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Color GetColor(int index)
		{
			if (index >= 0 && index < 256)
			{
				return this.colors[index];
			}
			return Color.FromArgb(255, 255, 255, 255);
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ResetColors()
		{
			this.customColors.Clear();
			if (File.Exists(this.fileName))
			{
				File.Delete(this.fileName);
			}
			this.InitColors();
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveColor(int index)
		{
			// Saving without the entry and then rebuilding puts the generated or fixed colour back
			// at that index.
			if (this.customColors.ContainsKey(index))
			{
				this.customColors.Remove(index);
			}
			this.SaveColors();
			this.InitColors();
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Color AcquireColor()
		{
			// Hands out the lowest index not in use and returns its colour. Once all 256 are in
			// use, opaque white is returned and nothing is recorded.
			for (int i = 0; i < 256; i++)
			{
				if (!this.usedIndices.Contains(i))
				{
					if (!this.usedIndices.Contains(i))
					{
						this.usedIndices.Add(i);
					}
					return this.colors[i];
				}
			}
			return Color.FromArgb(255, 255, 255, 255);
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReleaseColor(Color color)
		{
			for (int i = 0; i < 256; i++)
			{
				// The search stops at the lowest index holding an equal colour, so when a colour
				// appears at several indices only that index can be released.
				if (this.colors[i] == color)
				{
					if (this.usedIndices.Contains(i))
					{
						this.usedIndices.Remove(i);
					}
					break;
				}
			}
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReleaseAllColors()
		{
			this.usedIndices.Clear();
		}
	}
}
