/*
 * Shows the attributes of the first selected board primitive: its text form in a rich text box
 * above, and rows for type, symbol, D code and polarity in a list view below. RefreshAttributes
 * rebuilds the rows from the main document's selection and keeps the primitive in the form's Tag.
 * It runs when the form loads and whenever UpdateDlg is called. Double-clicking a row compares
 * that attribute across every selectable on the primitive's layer, calls Select(false) on each
 * match, raises the selection change, refreshes the main view and closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using GerberLanlerix;

namespace ItemInspection
{
	public class AttributeDialog : System.Windows.Forms.Form, Dialogs.IDialogRefresher
	{
		private System.Windows.Forms.ColumnHeader attrColumn;
		private System.Windows.Forms.ColumnHeader valueColumn;

		ClipboardListViews.CopyableListView listViewInfo;
		Point point;
		SplitContainerStyles.VisualSplitContainer splitContainer;
		private System.Windows.Forms.RichTextBox richTextBox;
		private System.ComponentModel.Container components = null;

		public AttributeDialog(Point point)
		{
			//
			// Required for	Windows	Form Designer support
			//
			this.point = point;
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required	method for Designer	support	-	do not modify
		/// the	contents of this method	with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeDialog));
			this.listViewInfo = new ClipboardListViews.CopyableListView();
			this.attrColumn = new System.Windows.Forms.ColumnHeader();
			this.valueColumn = new System.Windows.Forms.ColumnHeader();
			this.splitContainer = new SplitContainerStyles.VisualSplitContainer();
			this.richTextBox = new System.Windows.Forms.RichTextBox();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// listViewInfo
			// 
			this.listViewInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.attrColumn,
            this.valueColumn});
			this.listViewInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewInfo.FullRowSelect = true;
			this.listViewInfo.SetEmptyMessage(Resources2.StringTable.Get(35968));
			this.listViewInfo.Location = new System.Drawing.Point(0, 0);
			this.listViewInfo.Name = "ListView_Info";
			this.listViewInfo.Size = new System.Drawing.Size(216, 105);
			this.listViewInfo.TabIndex = 0;
			this.listViewInfo.UseCompatibleStateImageBehavior = false;
			this.listViewInfo.View = System.Windows.Forms.View.Details;
			this.listViewInfo.DoubleClick += new System.EventHandler(this.listViewInfo_DoubleClick);
			// 
			// attrColumn
			// 
			this.attrColumn.Text = "Attr";
			this.attrColumn.Width = 63;
			// 
			// valueColumn
			// 
			this.valueColumn.Text = "Value";
			this.valueColumn.Width = 138;
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer1";
			this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.richTextBox);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.listViewInfo);
			this.splitContainer.Size = new System.Drawing.Size(216, 218);
			this.splitContainer.SplitterDistance = 109;
			this.splitContainer.TabIndex = 1;
			this.splitContainer.VisualStyle = GerberLanlerix.CustomControls.VisualStyles.Flat;
			// 
			// richTextBox1
			// 
			this.richTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBox.Location = new System.Drawing.Point(0, 0);
			this.richTextBox.Name = "richTextBox1";
			this.richTextBox.Size = new System.Drawing.Size(216, 109);
			this.richTextBox.TabIndex = 0;
			this.richTextBox.Text = "";
			// 
			// AttributeDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(216, 218);
			this.Controls.Add(this.splitContainer);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AttributeDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Net, Symbol Info.";
			this.Load += new System.EventHandler(this.AttributeDialog_Load);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public void RefreshAttributes()
		{
			// Rows are cleared first, so with an empty selection the list ends up empty while the
			// Tag and the rich text box keep their earlier values.
			listViewInfo.Items.Clear();

			if (Utilities.AppHelper.MainWindow.Document.Selection.Count > 0)
			{
				Board.Primitive dElem0 = Utilities.AppHelper.MainWindow.Document.Selection.GetSelectedAt(0);

				// The double-click handler reads this primitive back from Tag as the reference for
				// its comparisons.
				this.Tag = dElem0;

				AttributeDialog.AttributeTag ttag;
				ListViewItem item;

				richTextBox.Text = dElem0.ToString();

				item = new ListViewItem();
				ttag = new AttributeTag();
				ttag.Kind = AttrType.Type;
				ttag.Value = dElem0.GraphicType;

				item.Text = "Type";
				item.SubItems.Add (dElem0.GraphicType.ToString());
				item.Tag = ttag;
				listViewInfo.Items.Add (item);

				// A negative aperture index means no Symbol row is added; the same rule applies to
				// ToolNumber below.
				if (dElem0.ApertureIndex >= 0)
				{
					ttag = new AttributeTag();
					ttag.Kind = AttrType.Symbol;
					ttag.Value = dElem0.ApertureIndex;

					item = new ListViewItem();

					item.Text = "Symbol";
					item.SubItems.Add (dElem0.Layer.Observer.Find(dElem0.ApertureIndex).ToString(2));
					item.Tag = ttag;
					listViewInfo.Items.Add (item);
				}

				if (dElem0.ToolNumber >= 0)
				{
					ttag = new AttributeTag();
					ttag.Kind = AttrType.DCode;
					ttag.Value = dElem0.ToolNumber;

					item = new ListViewItem();

					item.Text = "DCode";
					// A tool number of 10, for example, is shown as "D10".
					item.SubItems.Add ("D" + dElem0.ToolNumber.ToString());
					item.Tag = ttag;
					listViewInfo.Items.Add (item);
				}

				ttag = new AttributeTag();
				ttag.Kind = AttrType.Polarity;
				ttag.Value = dElem0.DarkPolarity;

				item = new ListViewItem();

				item.Text = "Polarity";
				// DarkPolarity true is shown as "Positive" and false as "Negative".
				item.SubItems.Add (dElem0.DarkPolarity ? "Positive" : "Negative");
				item.Tag = ttag;
				listViewInfo.Items.Add (item);
			}
		}

		private void AttributeDialog_Load(object sender, System.EventArgs e)
		{
			// Places the form 10 pixels left of and 50 pixels above the cursor, replacing the
			// centred start position.
			Point p = Cursor.Position;
			p.X -= 10;
			p.Y -= 50;
			this.Location = p;

			RefreshAttributes();
		}

		void listViewInfo_DoubleClick(object sender, System.EventArgs e)
		{
			if (listViewInfo.SelectedItems.Count > 0)
			{
				AttributeDialog.AttributeTag ttag;
				// Each row's Tag is an AttributeTag set in RefreshAttributes, and its Kind picks
				// the branch below.
				ttag = (AttributeDialog.AttributeTag)listViewInfo.SelectedItems[0].Tag;
				Board.Primitive dElem0;
				dElem0 = (Board.Primitive) this.Tag;

				if (ttag.Kind == AttrType.DCode)
				{
					// The loop includes the reference primitive itself, since it is compared
					// against its own tool number.
					foreach (Board.Primitive ddt in dElem0.Layer.Selectables)
						if (ddt.ToolNumber == dElem0.ToolNumber)
							ddt.Select (false);

					// The change is raised once after the loop, not once per matched primitive.
					Utilities.AppHelper.MainWindow.Document.Selection.RaiseChanged();
					Utilities.AppHelper.MainWindow.RefreshView (true, true);
				}
				else if (ttag.Kind == AttrType.Polarity)
				{
					foreach (Board.Primitive ddt in dElem0.Layer.Selectables)
						if (ddt.DarkPolarity == dElem0.DarkPolarity)
							ddt.Select (false);

					Utilities.AppHelper.MainWindow.Document.Selection.RaiseChanged();
					Utilities.AppHelper.MainWindow.RefreshView (true, true);
				}
				else if (ttag.Kind == AttrType.Symbol)
				{
					foreach (Board.Primitive ddt in dElem0.Layer.Selectables)
						if (ddt.ApertureIndex == dElem0.ApertureIndex)
							ddt.Select (false);

					Utilities.AppHelper.MainWindow.Document.Selection.RaiseChanged();
					Utilities.AppHelper.MainWindow.RefreshView (true, true);
				}
				else if (ttag.Kind == AttrType.Type)
				{
					foreach (Board.Primitive ddt in dElem0.Layer.Selectables)
						if (ddt.GraphicType == dElem0.GraphicType)
							ddt.Select (false);

					Utilities.AppHelper.MainWindow.Document.Selection.RaiseChanged();
					Utilities.AppHelper.MainWindow.RefreshView (true, true);
				}


				// The dialog closes after any row is double-clicked.
				Close();

			}
		}

		/// <summary>
		/// Lets outside code rebuild the rows through the refresher interface.
		/// </summary>
		public void UpdateDlg()
		{
			RefreshAttributes();
		}

		/// <summary>
		/// Identifies which attribute a list row stands for.
		/// </summary>
		private enum AttrType
		{
			Type, Symbol, DCode, Polarity
		}

		private class AttributeTag
		{
			public AttrType Kind;
			public object Value;
		}
	}
}
