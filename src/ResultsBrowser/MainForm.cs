/*
 * Shows the board primitives held by a selection manager in a filterable list, one row each with
 * its layer, aperture, graphic type and center point. Refresh, also reached through UpdateDlg,
 * starts a worker thread that runs BuildList over the selected items and passes the finished rows
 * to PopulateList, which fills the list on the UI thread. When exactly one row is selected, its
 * bounds go into highlightBounds for DrawHighlight to outline, and the host view zooms to that
 * primitive. The context menu deselects the chosen rows, and closing the form resets the main
 * window's info box from the selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace ResultsBrowser
{
    public class MainForm : System.Windows.Forms.Form, global::Dialogs.IDialogRefresher
    {
        App.Selection.SelectionManager selectionManager;
        Thread workerThread;
        /// <summary>
        /// Shared by the UI thread and the worker. Refresh sets it, BuildList clears it when it
        /// starts and checks it before each row.
        /// </summary>
        bool cancelRequested;
        /// <summary>
        /// Empty means nothing is highlighted, and DrawHighlight then draws nothing.
        /// </summary>
        Geometry.RectangleD highlightBounds;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.StatusStrip statusStrip;
        private global::Controls.ResultListView listView;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem deselectMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel countLabel;

        public MainForm(App.Selection.SelectionManager manager)
        {
            highlightBounds = Geometry.RectangleD.Empty;
            InitializeComponent();
            selectionManager = manager;
            // The five columns are, in order, row number, layer, aperture, graphic type and
            // center. BuildList adds sub items in this same order. The first column is numeric so
            // it sorts by number.
            this.listView.AddFilterColumn(Resources2.StringTable.Get(0x9742), 30, HorizontalAlignment.Left, ListViewFilter.LVFDataType.Number, false);
            this.listView.AddFilterColumn(Resources2.StringTable.Get(0x8EB0), 100, HorizontalAlignment.Left, ListViewFilter.LVFDataType.Auto, false);
            this.listView.AddFilterColumn(Resources2.StringTable.Get(0x974A), 80, HorizontalAlignment.Left, ListViewFilter.LVFDataType.Auto, false);
            this.listView.AddFilterColumn(Resources2.StringTable.Get(0x8D82), 50, HorizontalAlignment.Left, ListViewFilter.LVFDataType.Auto, false);
            this.listView.AddFilterColumn(Resources2.StringTable.Get(0x975A), 100, HorizontalAlignment.Left, ListViewFilter.LVFDataType.Auto, false);

            // After a filter change, the count label is recomputed from the list's Items.
            this.listView.AddFilterUpdatedHandler(new FilteredListView.FilterSettings.ColumnSorter(this.UpdateCountLabel));
        }

        public new void Refresh()
        {
            if (workerThread == null)
            {
                workerThread = new Thread(this.BuildList);
                workerThread.Name = Resources2.StringTable.Get(0x976E);
            }
            highlightBounds = Geometry.RectangleD.Empty;

            // A thread cannot be started twice, so any running worker is stopped and a new one is
            // made. The flag is set again on every pass because a worker that has only just
            // started clears it. The caller blocks in 50 ms steps until the old worker ends.
            while (workerThread.IsAlive)
            {
                cancelRequested = true;
                Thread.Sleep(50);
            }
            workerThread = new Thread(this.BuildList);
            workerThread.Name = Resources2.StringTable.Get(0x976E);
            workerThread.Start();
        }
	
        void PopulateList(List<ListViewItem> a)
        {
            try {
                // BuildList calls this from the worker thread. BeginInvoke queues the call on the UI
                // thread without blocking the worker, so the list is filled when the UI thread is free.
                if (this.listView.InvokeRequired)
                {
                    PopulateListDelegate method = new PopulateListDelegate(this.PopulateList);
                    this.BeginInvoke(method, new object[] { a });
                }
                else
                {
                    // Redraw is suspended while the old rows and filters are removed and the new
                    // rows are added. Exceptions from either branch are caught and dropped.
                    this.listView.Enabled = false;
                    this.listView.BeginUpdate();
                    this.listView.DeleteAllItems();
                    this.listView.ClearFilters();
                    this.listView.Items.AddRange(a.ToArray());
                    this.listView.UpdateStatusText();
                    this.listView.EndUpdate();
                    this.listView.Enabled = true;
                }
            }
            catch (Exception ) {
            }
        }
        /// <summary>
        /// Has the same signature as PopulateList, so BeginInvoke can queue PopulateList on the UI
        /// thread.
        /// </summary>
        private delegate void PopulateListDelegate(List<ListViewItem> list);

        void BuildList()
        {
            cancelRequested = false;

            int rowNumber = 0;
            List<ListViewItem> list = new List<ListViewItem>();
            // Rows are numbered from 1. On cancel the loop stops and nothing is posted, so the
            // list keeps its previous rows.
            foreach (Board.Primitive netListing in selectionManager.GetSelectedItems())
            {
                if (cancelRequested)
                {
                    break;
                }
                rowNumber++;
                ListViewItem item = new ListViewItem();
                item.Tag = netListing;
                item.Text = rowNumber.ToString();
                item.SubItems.Add(netListing.Layer.Label);
                // A negative ApertureIndex means there is no aperture to look up. The empty cell
                // keeps the later values under their own columns.
                if (netListing.ApertureIndex >= 0)
                {
                    item.SubItems.Add(netListing.Layer.Observer.Find(netListing.ApertureIndex).ToString(2));
                }
                else
                {
                    item.SubItems.Add("");
                }
                item.SubItems.Add(netListing.GraphicType.ToString());
                Geometry2.MilPoint pt = netListing.Bounds.GetCenter();
                // The center is in mils. It is scaled by about 0.0254 mm per mil, so X = 1000
                // becomes about 25.4.
                if (Utilities.AppHelper.Selection.UseMillimeters())
                {
                    pt.X *= 0.02539999969303608;
                    pt.Y *= 0.02539999969303608;
                }
                item.SubItems.Add(pt.ToRoundedString(3));
                list.Add(item);
            }
            if (!cancelRequested)
            {
                this.PopulateList(list);
                countLabel.Text = Resources2.StringTable.Get(0x97A4) + list.Count;
            }
        }

        void UpdateCountLabel()
        {
            countLabel.Text = Resources2.StringTable.Get(0x97A4) + this.listView.Items.Count;
        }

        void DeselectMenuItem_Click(object a, EventArgs g)
        {
            // Each selected row's primitive is deselected. RaiseChanged then notifies the
            // manager's listeners, and the list itself is not rebuilt here.
            foreach (int index in this.listView.SelectedIndices)
            {
                ((Board.Primitive)this.listView.Items[index].Tag).Deselect(false);
            }
            this.highlightBounds = Geometry.RectangleD.Empty;
            this.selectionManager.RaiseChanged();
        }
        
        void ContextMenu_Opening(object a, CancelEventArgs g)
        {
            // Deselect is offered only when at least one row is selected.
            if (this.listView.SelectedIndices.Count == 0)
            {
                this.deselectMenuItem.Enabled = false;
                return;
            }
            this.deselectMenuItem.Enabled = true;
        }

        void ListView_SelectedIndexChanged(object a, EventArgs g)
        {
            // Zero or several selected rows clear the highlight and leave the zoom unchanged.
            if (this.listView.SelectedIndices.Count != 1)
            {
                highlightBounds = Geometry.RectangleD.Empty;
                return;
            }

            Board.Primitive w = (Board.Primitive)this.listView.Items[this.listView.SelectedIndices[0]].Tag;

            highlightBounds = w.GetBounds();
            // A zero width or height is set to 0.1, so a line or point still gives the stored
            // rectangle some extent.
            if (highlightBounds.Width == 0.0)
            {
                highlightBounds.Width = 0.10000000149011612;

            }
            if (highlightBounds.Height == 0.0)
            {
                highlightBounds.Height = 0.10000000149011612;
            }
            // The zoom uses a fresh copy of the bounds, inflated by 50 on each axis to leave a
            // margin, so the highlight rectangle stays unpadded.
            Geometry.RectangleD zoomBounds = w.GetBounds();
            zoomBounds.Inflate(50.0, 50.0);
            this.selectionManager.Host.ZoomToRect(zoomBounds, true);
            Utilities.AppHelper.MainWindow.SelectionInfoBox.Text = w.ToShortString();
            Utilities.AppHelper.MainWindow.SelectionInfoBox.Tag = w;
        }
	    
        void MainForm_FormClosing(object a, FormClosingEventArgs g)
        {
            // The info box shows the selection only when exactly one item is selected. Otherwise
            // it is emptied, and the main view is then redrawn.
            if (selectionManager.Count == 1L)
            {
                Utilities.AppHelper.MainWindow.SelectionInfoBox.Text = selectionManager.GetSelectedAt(0).ToShortString();
        	    Utilities.AppHelper.MainWindow.SelectionInfoBox.Tag = selectionManager.GetSelectedAt(0);
        	}
            else
            {
                Utilities.AppHelper.MainWindow.SelectionInfoBox.Text = "";
            }
            Utilities.AppHelper.MainWindow.RefreshView(true, true);
        }
      
        void MainForm_Load(object a, EventArgs g)
        {
            // Only creates the thread object and never starts it. Refresh replaces it before it
            // starts a worker.
            if (workerThread == null)
            {
                workerThread = new Thread(this.BuildList);
                workerThread.Name = Resources2.StringTable.Get(0x976E);
            }
        }

        public void DrawHighlight(Graphics G)
        {
            Pen pen = new Pen(Color.White, 2f);

            // The stored board rectangle is converted to screen coordinates by the host and drawn
            // with a 2-pixel white outline.
            if (this.highlightBounds != Geometry.RectangleD.Empty)
            {
                Rectangle rectangle = selectionManager.Host.CoordinatesForRendering.ToScreenRectangle(this.highlightBounds);
                G.DrawRectangle(pen, rectangle);
            }
        }

        /// <summary>
        /// Part of IDialogRefresher: an external refresh request rebuilds the list through Refresh.
        /// </summary>
        public void UpdateDlg()
        {
            this.Refresh();
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Creates the controls and wires their handlers: Opening and Click on the context menu,
        /// SelectedIndexChanged on the list, and Load and FormClosing on the form. The list runs in
        /// virtual, details mode.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.countLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deselectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.listView = new global::Controls.ResultListView();
            this.statusStrip.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.countLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 398);
            this.statusStrip.Name = Resources2.StringTable.Get(0x97B6);
            this.statusStrip.Size = new System.Drawing.Size(316, 22);
            this.statusStrip.TabIndex = 0;
            this.statusStrip.Text = Resources2.StringTable.Get(0x97B6);
            // 
            // countLabel
            // 
            this.countLabel.Name = Resources2.StringTable.Get(0x97D2);
            this.countLabel.Size = new System.Drawing.Size(41, 17);
            this.countLabel.Text = Resources2.StringTable.Get(0x97A4);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deselectMenuItem});
            this.contextMenu.Name = Resources2.StringTable.Get(0x9808);
            this.contextMenu.Size = new System.Drawing.Size(120, 26);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenu_Opening);
            // 
            // deselectMenuItem
            // 
            this.deselectMenuItem.Name = Resources2.StringTable.Get(0x9834);
            this.deselectMenuItem.Size = new System.Drawing.Size(119, 22);
            this.deselectMenuItem.Text = Resources2.StringTable.Get(0x986A);
            this.deselectMenuItem.Click += new System.EventHandler(this.DeselectMenuItem_Click);
            // 
            // listView
            // 
            this.listView.CanClearFilter = true;
            this.listView.CanCopy = true;
            this.listView.CanExcludeFilter = true;
            this.listView.CanExport = true;
            this.listView.CanIncludeFilter = true;
            this.listView.CanPageSetup = true;
            this.listView.CanPrint = true;
            this.listView.CanPrintPreview = true;
            this.listView.ContextMenuStrip = this.contextMenu;
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.ShowFilterControls = true;
            this.listView.Filters = ((System.Collections.ArrayList)resources.GetObject(Resources2.StringTable.Get(0x987E)));
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.HideSelection = false;
            this.listView.IgnoreCase = true;
            this.listView.EmptyMessage = Resources2.StringTable.Get(0x8C70);
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = Resources2.StringTable.Get(0x98CE);
            this.listView.ShadeColor = System.Drawing.Color.WhiteSmoke;
            this.listView.ShadeSortedColumn = false;
            this.listView.Size = new System.Drawing.Size(316, 398);
            this.listView.SortAscending = true;
            this.listView.TabIndex = 1;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.VirtualMode = true;
            this.listView.SelectedIndexChanged += new System.EventHandler(this.ListView_SelectedIndexChanged);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(316, 420);
            this.Controls.Add(this.listView);
            this.Controls.Add(this.statusStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(Resources2.StringTable.Get(0x770E))));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = Resources2.StringTable.Get(0x990E);
            this.Text = Resources2.StringTable.Get(0x5BE2);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
