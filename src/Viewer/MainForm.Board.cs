/*
 * Builds the main window's board area and ties it to the board canvas held in Document. The canvas
 * renders two bitmaps, one painted into the board panel and one into the overview panel, and asks
 * for them again through RefreshView, its redraw handler. Left-button events on the board panel
 * become a point or rectangle selection in world coordinates, and the wheel zooms around the
 * cursor. The layer list's ticks and buttons change the canvas's layers, after which the list is
 * rebuilt and the view redrawn. Files come from the Open dialog or the command line, where options
 * then mirror, rotate or move every loaded layer, and tool windows add their drawing to
 * PaintOverlay while they are open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Utilities;

namespace Viewer
{
    /// <summary>
    /// The main window's board: the canvas that holds the layers, the board and overview panels
    /// that show it, the mouse and keys that move and select on it, and the list of layers.
    /// </summary>
    public partial class MainForm
    {
        /// <summary>The layers, the view and the selection.</summary>
        public GerberViewer.BoardCanvas Document;

        /// <summary>The panel that shows the board.</summary>
        public Panel RenderPanel;

        /// <summary>
        /// Shows the image from RenderPrintImage, docked under the layer list.
        /// </summary>
        private Panel overviewPanel;

        private CheckedListBox layerList;

        /// <summary>
        /// The bitmap last rendered for the board panel; RefreshView disposes it before rendering a
        /// new one, and while it is null the next paint renders it.
        /// </summary>
        private Canvas.PixelCanvas boardImage;

        /// <summary>
        /// The bitmap for the overview panel, replaced the same way as boardImage.
        /// </summary>
        private Canvas.PixelCanvas overviewImage;

        /// <summary>
        /// The rectangle being dragged with the left button: created on press and set back to null
        /// on release, so moves and releases without a press on this panel are ignored.
        /// </summary>
        private RegionSelection.SelectionTracker tracker;

        /// <summary>
        /// Where the left button went down, in panel pixels, used to measure how far the mouse has
        /// moved since.
        /// </summary>
        private Point pressPoint;

        /// <summary>
        /// Set once the mouse moves more than three pixels from the press point, and left set until
        /// release, so moving back towards the start does not turn a drag into a click.
        /// </summary>
        private bool dragging;

        /// <summary>
        /// World position of the last plain click, which Edit→Select area cycles the selection at.
        /// </summary>
        private Geometry2.MilPoint lastClick;

        /// <summary>Drawn over the board after it is painted, for the tool windows.</summary>
        public event PaintHandler PaintOverlay;

        /// <summary>A panel that paints without flicker and can take the focus for the wheel.</summary>
        private class BoardPanel : Panel
        {
            public BoardPanel()
            {
                // Double buffering with all painting done in the paint message keeps the bitmap
                // from flickering, and Selectable lets the panel take the focus so it receives
                // wheel events.
                SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }
        }

        private void BuildBoardView()
        {
            RenderPanel = new BoardPanel { Dock = DockStyle.Fill, BackColor = AppHelper.TextColor };
            RenderPanel.Paint += RenderPanel_Paint;
            // Taking the focus on entry lets the wheel zoom without a click first.
            RenderPanel.MouseEnter += (s, e) => RenderPanel.Focus();
            RenderPanel.MouseDown += RenderPanel_MouseDown;
            RenderPanel.MouseMove += RenderPanel_MouseMove;
            RenderPanel.MouseUp += RenderPanel_MouseUp;
            RenderPanel.MouseWheel += RenderPanel_MouseWheel;
            // Resizing either panel hands both current sizes to the canvas through ResizeViews.
            RenderPanel.Resize += (s, e) => ResizeViews();

            overviewPanel = new BoardPanel { Dock = DockStyle.Bottom, Height = 160, BackColor = AppHelper.TextColor };
            overviewPanel.Paint += (s, e) => PaintImage(e.Graphics, overviewImage);
            overviewPanel.Resize += (s, e) => ResizeViews();

            layerList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
            // ItemCheck fires before the tick changes, so the new state is read from e.NewValue
            // rather than from the list.
            layerList.ItemCheck += (s, e) => ShowLayer((string)layerList.Items[e.Index], e.NewValue == CheckState.Checked);

            FlowLayoutPanel layerButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            // Each button acts on the name selected in the list and then rebuilds the list; see
            // LayerButton.
            layerButtons.Controls.Add(LayerButton("Move up", name => Document.Layers.MoveUp(name)));
            layerButtons.Controls.Add(LayerButton("Move down", name => Document.Layers.MoveDown(name)));
            layerButtons.Controls.Add(LayerButton("Remove", name => Document.Layers.Remove(name)));
            Button clear = new Button { Text = "Clear", AutoSize = true };
            clear.Click += (s, e) => ClearLayers();
            layerButtons.Controls.Add(clear);

            Panel sidePanel = new Panel { Dock = DockStyle.Left, Width = 240 };
            // Docked controls later in a collection are laid out first: overviewPanel takes the
            // bottom edge, the buttons sit above it, and the list fills what is left.
            sidePanel.Controls.Add(layerList);
            sidePanel.Controls.Add(layerButtons);
            sidePanel.Controls.Add(overviewPanel);

            // The same docking rule at form level: sidePanel takes the left edge, the splitter
            // beside it resizes it, and RenderPanel, added first, fills the rest.
            Controls.Add(RenderPanel);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(sidePanel);

            // Before layout a panel's size may be zero, so each size is raised to at least 1; real
            // sizes reach the canvas later through ResizeViews.
            Document = new GerberViewer.BoardCanvas(Math.Max(1, RenderPanel.Width), Math.Max(1, RenderPanel.Height), Math.Max(1, overviewPanel.Width), Math.Max(1, overviewPanel.Height));
            Document.AddRedrawHandler(RefreshView);
            Document.Selection.AddSelectionChanged(UpdateDialogs);
        }

        private ToolStripMenuItem[] BoardMenus()
        {
            ToolStripMenuItem edit = new ToolStripMenuItem("&Edit");
            edit.DropDownItems.Add("&Invert selection", null, (s, e) => Document.InvertSelection());
            // Uses the position of the last plain click, not the mouse position when the menu is
            // chosen.
            edit.DropDownItems.Add("Select &area", null, (s, e) => Document.CycleSelectionAtPoint(lastClick));
            edit.DropDownItems.Add("A&ttributes", null, (s, e) => new ItemInspection.AttributeDialog(Cursor.Position).Show(this));
            edit.DropDownItems.Add("Selection &list", null, (s, e) => ShowSelectionList());

            ToolStripMenuItem view = new ToolStripMenuItem("&View");
            view.DropDownItems.Add("Zoom &in", null, (s, e) => Document.ZoomIn(true));
            view.DropDownItems.Add("Zoom &out", null, (s, e) => Document.ZoomOut(true));
            view.DropDownItems.Add("&Fit", null, (s, e) => Document.ZoomBoardOut(true));
            view.DropDownItems.Add(new ToolStripSeparator());
            view.DropDownItems.Add("Fi&lled", null, (s, e) => Document.SetDrawMode(CADClasses.DrawModeEnum.Filled, true));
            view.DropDownItems.Add("O&utline", null, (s, e) => Document.SetDrawMode(CADClasses.DrawModeEnum.Outline, true));
            view.DropDownItems.Add("&Both", null, (s, e) => Document.SetDrawMode(CADClasses.DrawModeEnum.Both, true));
            view.DropDownItems.Add(new ToolStripSeparator());
            view.DropDownItems.Add("Info &labels", null, (s, e) => new Dialogs.Options.OptionsForm { Owner = this }.Show());
            view.DropDownItems.Add("&Colours", null, (s, e) => ShowColours());

            ToolStripMenuItem layers = new ToolStripMenuItem("&Layers");
            layers.DropDownItems.Add("&Report", null, (s, e) => ShowReport());

            ToolStripMenuItem tools = new ToolStripMenuItem("&Tools");
            tools.DropDownItems.Add("&Measure", null, (s, e) => ShowMeasure());
            tools.DropDownItems.Add("&Calibrate image", null, (s, e) => ShowCalibration());
            tools.DropDownItems.Add("&Screenshot", null, (s, e) => TakeScreenshot());
            return new ToolStripMenuItem[] { edit, view, layers, tools };
        }

        /// <summary>The layer chosen in the list, or null.</summary>
        private App.Shapes.Shape ChosenLayer()
        {
            return layerList.SelectedItem == null ? null : Document.Layers.FindEntity((string)layerList.SelectedItem);
        }

        private void ShowReport()
        {
            App.Shapes.Shape layer = ChosenLayer();
            if (layer == null)
                return;
            DrawingReport.ReportForm report = new DrawingReport.ReportForm();
            report.DisplayReport(layer);
            report.Show(this);
        }

        /// <summary>Shows a tool window whose overlay is drawn over the board while it is open.</summary>
        private void ShowWithOverlay(Form tool, PaintHandler overlay)
        {
            // Subscribing before showing and unsubscribing on FormClosed ties the overlay to the
            // window's lifetime, so a closed tool no longer draws on the board.
            PaintOverlay += overlay;
            tool.FormClosed += (s, e) => PaintOverlay -= overlay;
            tool.Show(this);
        }

        /// <summary>The selected items in a list; the one picked in it is outlined on the board.</summary>
        private void ShowSelectionList()
        {
            // Only one list window at a time: a live one is brought to the front instead of a
            // second being opened.
            if (SelectionListForm != null && !SelectionListForm.IsDisposed)
            {
                SelectionListForm.Activate();
                return;
            }
            ResultsBrowser.MainForm list = new ResultsBrowser.MainForm(Document.Selection);
            // Kept before showing so UpdateDialogs can tell this window apart from the other owned
            // windows.
            SelectionListForm = list;
            ShowWithOverlay(list, list.DrawHighlight);
            list.Refresh();
        }

        /// <summary>The palettes; the shown layers take their colours again once it closes.</summary>
        private void ShowColours()
        {
            ColorPalette.ColorPaletteForm colours = new ColorPalette.ColorPaletteForm(Document.Layers);
            colours.FormClosed += (s, e) =>
            {
                // The shown names are read before ClearDisplay and each is ticked again, so every
                // shown layer is set once more after the palette change; then both images are
                // rendered.
                System.Collections.ArrayList shown = Document.Layers.GetSelectedNames();
                Document.Layers.ClearDisplay();
                foreach (string name in shown)
                    Document.Layers.SetSelected(name, true);
                RefreshView(true, true);
            };
            colours.Show(this);
        }

        /// <summary>The measure window, open beside the board; it draws its lines over the board.</summary>
        private void ShowMeasure()
        {
            PcbMeasurement.MeasureForm measure = new PcbMeasurement.MeasureForm(this);
            ShowWithOverlay(measure, measure.OnPaintOverlay);
        }

        /// <summary>Places the image layer chosen in the list.</summary>
        private void ShowCalibration()
        {
            App.Imaging.ImageLayer image = ChosenLayer() as App.Imaging.ImageLayer;
            if (image != null)
                new CalibrationTools.CalibrationForm(image).Show(this);
        }

        /// <summary>The open dialogs that show the selection follow it.</summary>
        private void UpdateDialogs()
        {
            // Every owned window that implements IDialogRefresher is asked to update, except the
            // selection list.
            foreach (Form dialog in OwnedForms)
            {
                Dialogs.IDialogRefresher refresher = dialog as Dialogs.IDialogRefresher;
                // The board canvas refreshes the selection list itself.
                if (refresher != null && dialog != SelectionListForm)
                    refresher.UpdateDlg();
            }
        }

        /// <summary>
        /// The board canvas's redraw handler: renders the board and the overview again as asked,
        /// then repaints the panels, which draws the tool windows' overlays on top. A board redraw
        /// takes the extents from the layers again, as a tool window may have moved one.
        /// </summary>
        public void RefreshView(bool needCadRedraw, bool needPreviewRedraw)
        {
            if (needCadRedraw)
                Document.Layers.RecalculateExtents();
            // Read from the selection settings on every call, so turning any of the three info
            // kinds on or off takes effect at the next redraw.
            Document.DrawOverlay = AppHelper.Selection.ShowLineInfo || AppHelper.Selection.ShowPadInfo || AppHelper.Selection.ShowSurfaceInfo;
            // A missing bitmap is rendered whatever the flags say, so the first call always
            // produces both images.
            if (needCadRedraw || boardImage == null)
            {
                // The old bitmap is disposed before it is replaced, so each panel holds one at a
                // time.
                if (boardImage != null) boardImage.Dispose();
                boardImage = Document.RenderPreview();
            }
            if (needPreviewRedraw || overviewImage == null)
            {
                if (overviewImage != null) overviewImage.Dispose();
                overviewImage = Document.RenderPrintImage();
            }
            // Invalidate only queues a paint; the paint handlers then draw the new bitmaps and the
            // overlays.
            RenderPanel.Invalidate();
            overviewPanel.Invalidate();
        }

        private void ResizeViews()
        {
            // Ignored until Document exists, since the panels resize while BuildBoardView docks
            // them before the canvas is made, and while either panel has zero width or height.
            if (Document == null || RenderPanel.Width < 1 || RenderPanel.Height < 1 || overviewPanel.Width < 1 || overviewPanel.Height < 1)
                return;
            Document.SetViewSizes(RenderPanel.Width, RenderPanel.Height, overviewPanel.Width, overviewPanel.Height);
        }

        private static void PaintImage(Graphics g, Canvas.PixelCanvas image)
        {
            // Drawn unscaled at the top left, so it fills the panel only when rendered at the
            // panel's size.
            if (image != null)
                g.DrawImageUnscaled(image.GetBitmap(), 0, 0);
        }

        private void RenderPanel_Paint(object sender, PaintEventArgs e)
        {
            // A paint that comes before any refresh renders both images first; the Invalidate
            // calls inside RefreshView just queue one more paint.
            if (boardImage == null)
                RefreshView(true, true);
            PaintImage(e.Graphics, boardImage);
            // Layer order on screen: the bitmap, then the dashed drag rectangle, then every tool
            // overlay on top.
            if (dragging)
            {
                using (Pen pen = new Pen(Color.White) { DashStyle = DashStyle.Dash })
                    e.Graphics.DrawRectangle(pen, tracker.CurrentRectangle());
            }
            if (PaintOverlay != null)
                PaintOverlay(e.Graphics);
        }

        private void RenderPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button starts a selection; the previous tracker, if any, is replaced.
            if (e.Button != MouseButtons.Left)
                return;
            pressPoint = e.Location;
            tracker = new RegionSelection.SelectionTracker(e.X, e.Y);
            dragging = false;
        }

        private void RenderPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (tracker == null || (e.Button & MouseButtons.Left) == 0)
                return;
            // The end corner follows the mouse even below the drag threshold, so once dragging
            // starts the rectangle already reaches the press point.
            tracker.SetEndX(e.X);
            tracker.SetEndY(e.Y);
            // Example: pressed at (10,10), a move to (13,12) is still a click because neither
            // difference exceeds 3; a move to (14,10) starts the drag.
            dragging = dragging || Math.Abs(e.X - pressPoint.X) > 3 || Math.Abs(e.Y - pressPoint.Y) > 3;
            // Plain clicks never repaint the panel here.
            if (dragging)
                RenderPanel.Invalidate();
        }

        /// <summary>A click selects at the point; a drag selects the dragged rectangle.</summary>
        private void RenderPanel_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || tracker == null)
                return;
            Viewport.ViewTransform view = Document.CoordinatesForRendering;
            if (dragging)
            {
                // The screen corners are converted to world coordinates one by one and passed as
                // two points, so the screen's top and bottom become whichever world Y values the
                // view gives.
                Rectangle r = tracker.CurrentRectangle();
                dragging = false;
                Document.SelectInRectangle(Equality.GeometryMath.RectangleFromPoints(view.ScreenToWorldX(r.Left), view.ScreenToWorldY(r.Top), view.ScreenToWorldX(r.Right), view.ScreenToWorldY(r.Bottom)));
            }
            else
            {
                // Remembered for Edit→Select area before the point selection is made.
                lastClick = view.ScreenToWorld(e.Location);
                Document.SelectAtPoint(lastClick);
            }
            // Cleared so further moves do nothing until the next press.
            tracker = null;
        }

        private void RenderPanel_MouseWheel(object sender, MouseEventArgs e)
        {
            // A positive delta zooms in around the cursor, a negative one zooms out, and a zero
            // delta does nothing.
            if (e.Delta > 0)
                Document.ZoomInAt(e.Location, true);
            else if (e.Delta < 0)
                Document.ZoomOutAt(e.Location, true);
        }

        /// <summary>The arrow keys pan the board, unless the layer list has the focus.</summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The arrow keys are taken only while the layer list lacks the focus, so they still
            // move its selection there.
            if (!layerList.Focused)
            {
                switch (keyData)
                {
                    // Left fits, Right resets the zoom, Up and Down step to the previous and next
                    // view; returning true keeps the key from going further.
                    case Keys.Left: Document.ZoomToFit(true); return true;
                    case Keys.Right: Document.ResetZoom(true); return true;
                    case Keys.Up: Document.ZoomToPreviousView(true); return true;
                    case Keys.Down: Document.ZoomToNextView(true); return true;
                }
            }
            // Every other key, and arrows while the list has the focus, take the normal path.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private Button LayerButton(string text, Action<string> action)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) =>
            {
                // Does nothing when no layer is selected in the list.
                if (layerList.SelectedItem == null)
                    return;
                string name = (string)layerList.SelectedItem;
                action(name);
                // The list is rebuilt in the document's new order with the same name reselected,
                // which also redraws both images.
                ShowLayerNames(name);
            };
            return button;
        }

        /// <summary>Fills the list in the document's order, each layer ticked while it is shown.</summary>
        private void ShowLayerNames(string selected)
        {
            // BeginUpdate and EndUpdate keep the list from repainting once per added item.
            layerList.BeginUpdate();
            layerList.Items.Clear();
            foreach (string name in Document.Layers.GetAllNames())
                layerList.Items.Add(name, Document.Layers.IsSelected(name));
            // A null name leaves nothing selected.
            layerList.SelectedItem = selected;
            layerList.EndUpdate();
            RefreshView(true, true);
        }

        private void ShowLayer(string name, bool visible)
        {
            Document.Layers.SetSelected(name, visible);
            RefreshView(true, true);
        }

        private void ClearLayers()
        {
            // The selection is cleared before its layers are removed.
            Document.Selection.ClearSelection(false);
            Document.Layers.Clear();
            ShowLayerNames(null);
        }

        /// <summary>Shows a new layer and fits the board to the view.</summary>
        public void AddLayer(App.Shapes.Shape layer)
        {
            // The layer is shown and the board fitted before the list is rebuilt with the new
            // layer selected, which redraws both images.
            Document.Layers.SetSelected(layer.Label, true);
            Document.ZoomBoardOut(false);
            ShowLayerNames(layer.Label);
        }

        /// <summary>
        /// Reads a Gerber or drill file into a new layer. With show set, the layer is shown and
        /// added to the list. Null when the file could not be read.
        /// </summary>
        public object TryParseGerberFile(CamFileFormats.CamFileLoader file, ref StringBuilder log, bool show)
        {
            App.Shapes.Shape layer = Document.LoadFile(file, ref log);
            if (layer != null && show)
                AddLayer(layer);
            return layer;
        }

        /// <summary>
        /// Reads a Gerber or drill file as a layer, else a bitmap as an image layer; shows the
        /// reader's log when it is neither.
        /// </summary>
        private App.Shapes.Shape OpenFile(string path)
        {
            StringBuilder log = new StringBuilder();
            // Gerber and drill reading is tried first, with show set, so a file that reads is
            // already shown and listed.
            App.Shapes.Shape layer = (App.Shapes.Shape)TryParseGerberFile(new CamFileFormats.CamFileLoader(path), ref log, true);
            if (layer == null)
            {
                try
                {
                    // Otherwise the path is opened as an image; if that throws ArgumentException,
                    // the reader's log is shown and null is returned.
                    layer = new App.Imaging.ImageLayer(path, "", Document.Layers);
                    AddLayer(layer);
                }
                catch (ArgumentException)
                {
                    MessageBox.Show(this, "Not read: " + path + Environment.NewLine + log, Path.GetFileName(path), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            return layer;
        }

        private void OpenClicked(object sender, EventArgs e)
        {
            // Every chosen file is opened in turn, and each failure is reported on its own.
            using (OpenFileDialog dialog = new OpenFileDialog { Multiselect = true, Filter = "All files|*.*|Images|*.bmp;*.png;*.jpg;*.jpeg;*.gif;*.tif;*.tiff" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    foreach (string path in dialog.FileNames)
                        OpenFile(path);
            }
        }

        /// <summary>
        /// Loads the files named on the command line, then applies the options written as
        /// -Name or /Name after StartParameterEnum, each followed by its numbers (-Offset 100 200).
        /// </summary>
        private void LoadStartFiles(string[] args)
        {
            List<StartContext> options = new List<StartContext>();
            List<App.Shapes.Shape> loaded = new List<App.Shapes.Shape>();
            foreach (string arg in args)
            {
                StartParameterEnum option;
                double value;
                // A number after an option is its value, even one that names an option ("-2").
                if (options.Count > 0 && double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    // Example: "-Offset 100 200" gives one Offset option holding 100 and 200; a
                    // number before the first option goes on to the file and folder checks
                    // instead.
                    options[options.Count - 1].Items.Add(value);
                }
                else if ((arg.StartsWith("-") || arg.StartsWith("/")) && Enum.TryParse(arg.Substring(1), true, out option) && Enum.IsDefined(typeof(StartParameterEnum), option))
                {
                    // Reached when the text after - or / names a defined StartParameterEnum value,
                    // case ignored; Enum.TryParse also accepts numbers and combinations that name
                    // no value, which IsDefined turns away.
                    options.Add(new StartContext(option));
                }
                else if (File.Exists(arg))
                {
                    // Files that fail to read are left out of loaded, so the options skip them.
                    App.Shapes.Shape layer = OpenFile(arg);
                    if (layer != null)
                        loaded.Add(layer);
                }
                else if (Directory.Exists(arg))
                {
                    // The folder is loaded now, but its import window is shown modally only once
                    // the main window is first shown, since this runs from the constructor.
                    FileImport.MainForm import = new FileImport.MainForm(this);
                    import.LoadFolder(arg, false);
                    Shown += (s, e) => ShowDialogOf(import);
                }
            }
            // Options are applied after all arguments are read, so where they stand among the
            // files does not matter; each one goes to every loaded layer, in the order given.
            foreach (StartContext context in options)
            {
                // Maximize applies even when no layer was loaded.
                if (context.Option == StartParameterEnum.Maximize)
                    WindowState = FormWindowState.Maximized;
                foreach (App.Shapes.Shape layer in loaded)
                    ApplyStartOption(context, layer);
            }
            // Extents, fit and redraw happen only when some option met some loaded layer.
            if (options.Count > 0 && loaded.Count > 0)
            {
                Document.Layers.RecalculateExtents();
                Document.ZoomBoardOut(false);
                RefreshView(true, true);
            }
        }

        /// <summary>
        /// Mirrors, turns (RotateCW_90 to RotateCCW_270, counterclockwise for a positive angle)
        /// or moves a layer: a board layer through its primitives, an image through its placement.
        /// </summary>
        private static void ApplyStartOption(StartContext context, App.Shapes.Shape layer)
        {
            int option = (int)context.Option;
            // Options numbered 4 to 6 turn by -90, -180 or -270 degrees and 7 to 9 by 90, 180 or
            // 270; for example option 5 gives -90 × (5 − 3) = -180, and any other option gives 0.
            double angle = option >= 4 && option <= 6 ? -90 * (option - 3) : option >= 7 && option <= 9 ? 90 * (option - 6) : 0;
            // A move needs at least two numbers: the first two are dx and dy, further ones are
            // ignored, and with fewer nothing moves.
            bool offset = context.Option == StartParameterEnum.Offset && context.Items.Count >= 2;
            double dx = offset ? (double)context.Items[0] : 0, dy = offset ? (double)context.Items[1] : 0;
            App.Imaging.ImageLayer image = layer as App.Imaging.ImageLayer;
            // An image layer moves through its own placement, and the return keeps it from the
            // primitive loop.
            if (image != null)
            {
                if (context.Option == StartParameterEnum.MirrorX) image.Scale(-1, 1);
                if (context.Option == StartParameterEnum.MirrorY) image.Scale(1, -1);
                if (angle != 0) image.Rotate(angle);
                if (offset) image.TranslateBy(dx, dy);
                return;
            }
            // A board layer changes each selectable primitive; only the one transform matching
            // this context's option takes effect.
            foreach (Board.Primitive primitive in layer.Group.Selectables)
            {
                if (context.Option == StartParameterEnum.MirrorX) primitive.MirrorX();
                if (context.Option == StartParameterEnum.MirrorY) primitive.MirrorY();
                if (angle != 0) primitive.Rotate(angle);
                if (offset) primitive.SetOffset(dx, dy);
            }
            // The group bounds are recalculated after the primitives have moved.
            layer.UpdateGroupBounds();
        }
    }
}
