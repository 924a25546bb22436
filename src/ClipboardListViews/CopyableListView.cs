/*
 * A ListView that paints a grey hint centred in its area while it has no items, and can copy its
 * rows to the clipboard. Ctrl+A selects every item and Ctrl+C calls CopyToClipboard.
 * CopyToClipboard builds the header line and one line per item, with columns in on-screen order,
 * once for each of two separators, and stores the two results as text and as CSV.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

#endregion

namespace ClipboardListViews
{
	public class CopyableListView : ListView
	{
	  private string emptyMessage;

	  public string GetEmptyMessage() {
		return emptyMessage;
	  }
	  
	  public void SetEmptyMessage(string message) {
		emptyMessage = message;
	  }
	  
	  
	  public CopyableListView() {
		emptyMessage = "";
	  }
	  
	  public CopyableListView(string message) {
		emptyMessage = "";
		SetEmptyMessage(message);
	  }
	  
	  
	  protected override void WndProc(ref Message m) {
		base.WndProc(ref m);
		// Drawing after the base handler puts the hint over what it painted; only message number
		// 20 draws anything, and only with a non-empty hint and no items.
		if(m.Msg == 20 && GetEmptyMessage().Length > 0) {
		  if(Items.Count == 0) {
			using(Font font = new Font(Resources2.StringTable.Get(18996), 12))
			using(System.Drawing.Graphics graphics = this.CreateGraphics()) {
				graphics.Clear(base.BackColor);
				SizeF size = graphics.MeasureString(GetEmptyMessage(), font);
				// Clamping keeps the left edge at zero or more: in a 200-pixel control a 260-pixel
				// message gets width 200, so x = 100 - 100 = 0.
				if(size.Width > base.Width)
				  size.Width = base.Width;
				if(graphics != null)
				  using(SolidBrush brush = new SolidBrush(Color.FromArgb(150, Color.Black)))
					graphics.DrawString(GetEmptyMessage(), font, brush, new RectangleF(base.Width / 2 - size.Width / 2, base.Height / 2 - size.Height / 2, size.Width, base.Height));
			}
		  }
		}
	  }
	  
	  protected override void OnKeyDown(KeyEventArgs e) {
		if(e.KeyCode == Keys.A && e.Control) {
		  foreach (ListViewItem item in Items) {
			item.Selected = true;
		  }
		}
		if(e.KeyCode == Keys.C && e.Control)
		  CopyToClipboard();
		base.OnKeyDown(e);
	  }
	  
	  public string ExportDelimited(string separator) {
      	System.Text.StringBuilder builder = new System.Text.StringBuilder();
		// Keyed by DisplayIndex, so Values yields column indexes in on-screen order; a repeated
		// DisplayIndex keeps only the first column that has it.
		System.Collections.SortedList orderArray = new System.Collections.SortedList();
		foreach (ColumnHeader column in Columns) {
		  if(!orderArray.ContainsKey(column.DisplayIndex))
			orderArray.Add(column.DisplayIndex, column.Index);
		}
		foreach (int columnIndex in orderArray.Values) {
		  ColumnHeader header = Columns[columnIndex];
		  builder.Append(header.Text + separator);
		}
		builder.Remove(builder.Length - 1, 1).Append(Resources2.StringTable.Get(18974));
		foreach (ListViewItem item in Items) {
		  foreach (int columnIndex in orderArray.Values) {
			// A row with fewer subitems than a column index just omits that field, so its line has
			// fewer fields than the header.
			if(columnIndex < item.SubItems.Count)
			  builder.Append(item.SubItems[columnIndex].Text + separator);
		  }
		  builder.Remove(builder.Length - 1, 1).Append(Resources2.StringTable.Get(18974));
		}
		return builder.ToString();
	  }
	  
	  public void CopyToClipboard() {
		string text = ExportDelimited(Resources2.StringTable.Get(18990));
		string csv = ExportDelimited(Resources2.StringTable.Get(13898));
		DataObject data = new DataObject();
		data.SetData(DataFormats.Text, true, text);
		data.SetData(DataFormats.CommaSeparatedValue, true, csv);
		Clipboard.SetDataObject(data, true);
	  }
	  
	}
}
