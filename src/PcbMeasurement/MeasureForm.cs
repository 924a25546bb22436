/*
 * A measuring window that turns clicks on the main form's render panel into start and end points
 * in world coordinates, then shows their coordinates, deltas and distance. An application-wide
 * message filter catches the panel's mouse and key messages, and the selected method decides how
 * clicks become points: two free clicks, the nearest contours or envelope centres of two picked
 * items, or pairs among the items found under one click. The fields start, end, isMouseDown and
 * hasEndPoint are shared by the filter, UpdateReadout and OnPaintOverlay, and AppHelper.NoMilPoint
 * in either point means there is nothing to show. In the two automatic modes nothing is stored;
 * OnPaintOverlay draws live distance lines from the cursor, or from a hovered item, to nearby
 * items.
 */
#region Using directives
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using GerberLanlerix.Dialogs;
using App.Shapes;
using App.Schematic.Graphics;
using Board;
using Cad.PadSymbols;
using CadArcShapes;
using CadGeometry;
using Curves;
using Curves2;
using Equality;
using Geometry;
using Geometry.Shapes;
using Geometry2;
using NumericTextBoxes;
using PolygonOps;
using Resources2;
using Segments;
using Utilities;
using Viewer;
#endregion

namespace PcbMeasurement
{
	public class MeasureForm : System.Windows.Forms.Form, IMessageFilter
	{
		/// <summary>
		/// Win32 message ids compared with Message.Msg in PreFilterMessage; RenderPanel_MouseLeave
		/// also uses WM_MOUSELEAVE to build a synthetic message.
		/// </summary>
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONUP = 0x0202;
		private const int WM_MOUSELEAVE = 0x02A3;

		private System.Windows.Forms.Panel pnlPoint;
		private System.Windows.Forms.Label lblStartCaption;
		public System.Windows.Forms.Label endXValue;
		private System.Windows.Forms.Label lblEndCaption;
		private System.Windows.Forms.Label lblDistanceCaption;
		private System.Windows.Forms.Label lblDeltaCaption;
		private System.Windows.Forms.Label lblHeaderY;
		public System.Windows.Forms.Label startXValue;
		private System.Windows.Forms.Label lblHeaderX;
		public System.Windows.Forms.Label startYValue;
		public System.Windows.Forms.Label distanceValue;
		public System.Windows.Forms.Label deltaYValue;
		public System.Windows.Forms.Label endYValue;
		public System.Windows.Forms.Label deltaXValue;
		private System.Windows.Forms.Panel pnlAutoMouse;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox cbPoly;
		private System.Windows.Forms.CheckBox cbTrace;
		private System.Windows.Forms.CheckBox cbPad;
		private System.Windows.Forms.CheckBox cbArc;
		private System.Windows.Forms.RadioButton rbMCdAutoSelObject;
		private System.Windows.Forms.CheckBox cbShowAperture;
		private NumericTextBoxes.NumericTextBox txbPoleSize;
		private System.Windows.Forms.Label lblAperture;
		private System.Windows.Forms.RadioButton rbCursor;
		private System.Windows.Forms.Label lblAutoMesTxt;
		private System.Windows.Forms.GroupBox gbMeasureMethod;
		private System.Windows.Forms.RadioButton rbMethodAuto;
		private System.Windows.Forms.RadioButton rbMethodAnnular;
		private System.Windows.Forms.RadioButton rbMethodObjectCenter;
		private System.Windows.Forms.RadioButton rbMethodObject;
		private System.Windows.Forms.RadioButton rbMethodDefault;
		private System.Windows.Forms.LinkLabel labMore1;
		private System.Windows.Forms.LinkLabel labMore2;
		private System.Windows.Forms.LinkLabel labMore3;
		/// <summary>
		/// Shared by the world-space drawing in OnPaintOverlay (under a scale transform) and the
		/// screen-space drawing in mousecAutoMeasure; the dashed pen there copies only its colour.
		/// </summary>
		private System.Drawing.Pen plGoldenPen;
		private MainForm mainForm;
		/// <summary>
		/// mousecAutoMeasure clears this on entry and on exit, and its loops stop early only if it
		/// is set while a draw is running.
		/// </summary>
		private bool abortDrawing;
		/// <summary>
		/// Last mouse position in world coordinates, set on every WM_MOUSEMOVE; it is the centre of
		/// the automatic-measure aperture.
		/// </summary>
		private MilPoint tempPoint;
		/// <summary>
		/// Decides whether the aperture text is read as millimetres; it is refreshed from the
		/// selection setting at construction and whenever the Auto method is chosen.
		/// </summary>
		private bool isAutoMetric;
		/// <summary>
		/// Candidates from the last annular-ring click, keyed by string; the values are either
		/// ShapePath or Primitive.
		/// </summary>
		private Hashtable nearAreaHashTb;
		/// <summary>
		/// Selects the branch taken in PreFilterMessage and OnPaintOverlay; OnRadioCheck and
		/// rbCursor_CheckedChanged set it.
		/// </summary>
		public MeasureType nowMeasureState = MeasureType.Points;
		/// <summary>
		/// Measured endpoints in world units; either one equal to NoMilPoint blanks the readout and
		/// suppresses the overlay line.
		/// </summary>
		private MilPoint start;
		private MilPoint end;
		private System.Windows.Forms.ListView lvReport;
		private System.Windows.Forms.Label lblReport;
		private System.Windows.Forms.ColumnHeader cShortNote1;
		private System.Windows.Forms.ColumnHeader cShortNote2;
		private System.Windows.Forms.ColumnHeader cShortNote3;
		private System.Windows.Forms.ColumnHeader cShortNote4;
		private System.Windows.Forms.ColumnHeader cShortNote5;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Contour of the first picked object; while it is null, the next Object or ObjectCenter
		/// click counts as the first pick.
		/// </summary>
		private ShapePath lastShowPolygon;
		private ShapePath currentShowPolygon;
		/// <summary>
		/// In Points mode this is true from the first click until the button-up that follows the
		/// second click; in the Object modes it marks that a first item has been picked.
		/// </summary>
		private Boolean isMouseDown = false;
		/// <summary>
		/// Set only by a second click or second pick; button-up finalises a measurement and adds a
		/// report row only when this and isMouseDown are both true.
		/// </summary>
		private bool hasEndPoint = false;

		/// <summary>
		/// isAutoMetric is overwritten after InitializeComponent; the designer defaults the unit
		/// label to mm, so only the inch case rewrites the label and the aperture text.
		/// </summary>
		public MeasureForm(MainForm mainForm)
		{
			plGoldenPen = new Pen(System.Drawing.Color.White, 0.0001F);
			isAutoMetric = true;
			start = AppHelper.NoMilPoint;
			end = AppHelper.NoMilPoint;
			this.mainForm = mainForm;
			InitializeComponent();

			isAutoMetric = AppHelper.Selection.UseMillimeters();
			if (!isAutoMetric)
			{
				lblAutoMesTxt.Text = StringTable.Get(42264);
				txbPoleSize.Text = StringTable.Get(42784);
			}
			// The filter is process-wide, so it sees every message until it is removed in
			// FormClosing or Dispose.
			System.Windows.Forms.Application.AddMessageFilter(this);
		}
		/// <summary>
		/// The filter is removed before the components are disposed, so a disposed form stops
		/// intercepting the panel's messages.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			System.Windows.Forms.Application.RemoveMessageFilter(this);
			if( disposing  &&  components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        #region PreFilterMessage

        /// <summary>
        /// Only messages addressed to the render panel's handle are examined. Returning true
        /// swallows the message, so while the filter is registered the panel never receives these
        /// left-button, leave or move messages. The Escape branch falls through to return false, so
        /// the key still reaches the panel.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
		{
			if(m.HWnd != this.mainForm.RenderPanel.Handle) 
				return false;

            if (m.Msg == WM_LBUTTONDOWN)
            {
                MilPoint startPoint = MilPoint.Origin;
                // LParam packs the client X in its low word and Y in its high word; for example,
                // 0x00C80064 decodes to X=100 and Y=200.
                startPoint.X = (int)m.LParam & 0xFFFF;
                startPoint.Y = (int)(((int)m.LParam & 0xFFFF0000L) >> 16);
                // Converts the panel pixel position into a world MilPoint, which is what the rest
                // of the filter stores.
                startPoint = this.mainForm.Document.CoordinatesForRendering.ScreenToWorld(startPoint.ToPoint());
                // Re-arms the one-shot leave handler on every click, so leaving the panel mid-drag
                // finishes the measurement as a button-up would.
                TurnOnTracking();
                if (this.nowMeasureState == MeasureType.Points)
                {
                    //start point
                    if (this.isMouseDown == false)
                    {
                        // start and end begin equal, so the overlay draws a small circle until the
                        // mouse moves.
                        this.isMouseDown = true;
                        this.start = startPoint;
                        this.end = this.start;
                    }
                    //end point
                    else
                    {
                        // The second click only updates the readout; the report row is added by
                        // the following button-up, because hasEndPoint is now true.
                        this.hasEndPoint = true;
                        this.end = startPoint;
                        UpdateReadout(false);
                    }
                }
                else if (this.nowMeasureState == MeasureType.Object || this.nowMeasureState == MeasureType.ObjectCenter)
                {
                    //first object
                    if (this.isMouseDown == false || lastShowPolygon == null)
                    {
                        // Both contours are cleared first, so a click on empty space leaves no
                        // stale first pick. If nothing is hit, isMouseDown keeps its value.
                        this.lastShowPolygon = this.currentShowPolygon = null;
                        Primitive polygon = this.mainForm.Document.FindSmallestItemAt(startPoint, false);
                        if (polygon != null)
                        {
                            this.mainForm.Document.Selection.ClearSelection(false);
                            polygon.Select(true);

                            this.isMouseDown = true;
                            // Points are blanked so the readout and overlay stay empty until a
                            // second item is picked.
                            this.start = this.end = AppHelper.NoMilPoint;
                            this.lastShowPolygon = polygon.getPolygon();
                        }
                    }
                    //second object
                    else
                    {
                        // The selection is not cleared here, so both picked items stay selected.
                        Primitive polygon = this.mainForm.Document.FindSmallestItemAt(startPoint, false);
                        if (polygon != null)
                        {
                            polygon.Select(true);
                            this.hasEndPoint = true;

                            this.currentShowPolygon = polygon.getPolygon();
                            if (nowMeasureState == MeasureType.Object)
                            {
                                // A contour distance of 0.0 is taken to mean the items touch or
                                // overlap; a shared point then becomes both ends, giving a zero
                                // distance that the overlay draws as a circle.
                                if (PolygonOperations.ContourDistance(this.lastShowPolygon, this.currentShowPolygon, ref this.start, ref this.end) == 0.0)
                                {
                                    PolygonOperations.FindIntersection(this.lastShowPolygon, this.currentShowPolygon, ref this.start, false);
                                    this.end = this.start;
                                }
                            }
                            else if (nowMeasureState == MeasureType.ObjectCenter)
                            {
                                // ObjectCenter measures between the centres of the two bounding
                                // envelopes, not between the contours.
                                RectangleD r = this.lastShowPolygon.EnsureEnvelope();
                                start = r.GetCenter();
                                r = currentShowPolygon.EnsureEnvelope();
                                end = r.GetCenter();
                            }
                            UpdateReadout(false);
                        }
                    }
                }
                else if (this.nowMeasureState == MeasureType.AnnularRing)
                {
                    // Each annular click starts from blank points. With more than one item found,
                    // ShowCandidates fills the points and links; otherwise the readout is cleared
                    // and the view refreshed to erase the old overlay.
                    this.start = AppHelper.NoMilPoint;
                    this.end = AppHelper.NoMilPoint;
                    this.isMouseDown = true;
                    Hashtable hashtable = null;
                    hashtable = this.mainForm.Document.GetItemsByLayer(startPoint, false);
                    if (hashtable.Count > 1)
                    {
                        ShowCandidates(hashtable);
                    }
                    else
                    {
                        UpdateReadout(false);
                        this.mainForm.RefreshView(false, false);
                    }
                }

                // Consumes the click so the main view's own click handling does not also run.
                return true;
            }

			// A synthetic leave is handled exactly like a button-up, and its LParam carries the
			// cursor position in the same packed layout.
			if ( (m.Msg == WM_LBUTTONUP) || (m.Msg == WM_MOUSELEAVE))
			{	
				if(this.isMouseDown && this.hasEndPoint)
				{		
					// Only Points mode re-reads end from the release position; the Object modes
					// keep the points computed at the second pick.
					if(nowMeasureState == MeasureType.Points)
					{
						this.end.X = (int)m.LParam & 0xFFFF;
						this.end.Y = (int)(((int)m.LParam & 0xFFFF0000L) >> 16);
						this.end = this.mainForm.Document.CoordinatesForRendering.ScreenToWorld(this.end.ToPoint());
					}
					UpdateReadout(true);
					// Clearing both flags after the report row is added makes the next click start
					// a fresh measurement.
					this.isMouseDown = this.hasEndPoint = false;
				}

				// Annular clicks never set hasEndPoint, so they add no row here; ShowCandidates
				// adds the report row for the first pair.
				if (nowMeasureState == MeasureType.AnnularRing && this.isMouseDown)
				{
					this.isMouseDown = false;
				}
				return true;
			}

			if ( m.Msg == WM_MOUSEMOVE ) 
			{
				MilPoint point = MilPoint.Origin;
				point.X = (int)m.LParam & 0xFFFF;
				point.Y = (int)(((int)m.LParam & 0xFFFF0000L) >> 16);
				point = this.mainForm.Document.CoordinatesForRendering.ScreenToWorld(point.ToPoint());
				// Stored in every mode, because the automatic overlay reads it when it repaints.
				this.tempPoint = point;

				// Focusing the panel on each move sends key messages to the panel's handle, which
				// is the only handle this filter checks, so Escape reaches the branch below.
				this.mainForm.RenderPanel.Focus();
                
				if ((this.nowMeasureState == MeasureType.Points) && this.isMouseDown)
				{
					// Rubber-band end: while the button is held in Points mode, the end follows
					// the cursor and the view is repainted.
					this.end = point;
					UpdateReadout(false);
					this.mainForm.RefreshView(false, false);
				}

                if (nowMeasureState == MeasureType.AutoMouse || nowMeasureState == MeasureType.AutoSelObject)
                {
                    // Automatic modes keep no points; invalidating the panel makes it repaint the
                    // overlay around the new tempPoint.
                    this.mainForm.RenderPanel.Invalidate();
                }

				return true;
			}

			if ( m.Msg == WM_KEYDOWN && m.WParam == (System.IntPtr)(int)Keys.Escape ) 
			{
				// Escape abandons any half-finished measurement in every mode. With both points
				// blank, the UpdateReadout call below clears the labels.
				this.isMouseDown = this.hasEndPoint = false;
				this.lastShowPolygon = this.currentShowPolygon = null;
				this.start = this.end = AppHelper.NoMilPoint;

				if(nowMeasureState == MeasureType.Object || nowMeasureState == MeasureType.ObjectCenter)
				{
					// The Object modes selected items, so the selection is cleared and the view
					// fully refreshed; the other modes only need a repaint.
					this.mainForm.Document.Selection.ClearSelection(false);
					this.mainForm.RefreshView(true, true);
				}
				else
					this.mainForm.RenderPanel.Invalidate();

				UpdateReadout(false);
			}
			
			return false;
		}

		// the render panel's MouseLeave delivers the leave notification to the filter once
		private void TurnOnTracking()
		{
			this.mainForm.RenderPanel.MouseLeave -= RenderPanel_MouseLeave;
			this.mainForm.RenderPanel.MouseLeave += RenderPanel_MouseLeave;
		}

		private void RenderPanel_MouseLeave(object sender, EventArgs e)
		{
			// The handler unsubscribes itself, so it runs at most once per click. It packs the
			// client cursor position as (Y << 16) | X, the same layout PreFilterMessage decodes;
			// for example, (30, 40) becomes 0x0028001E.
			this.mainForm.RenderPanel.MouseLeave -= RenderPanel_MouseLeave;
			Point p = this.mainForm.RenderPanel.PointToClient(Cursor.Position);
			Message m = Message.Create(this.mainForm.RenderPanel.Handle, WM_MOUSELEAVE, IntPtr.Zero, (IntPtr)((p.Y << 16) | (p.X & 0xFFFF)));
			PreFilterMessage(ref m);
		}
        #endregion

        #region Initialize
        /// <summary>
        /// Designer layout. pnlPoint and pnlAutoMouse share the same location and size, and
        /// OnRadioCheck shows one and hides the other. The report columns are declared in the
        /// subitem order UpdateReadout adds (dx, dy, distance, start, end), and DisplayIndex moves
        /// Distance to the front on screen. All five method radios share OnRadioCheck, and all
        /// three candidate links share labMore_Click. KeyPreview lets the form's KeyPress see
        /// Escape from its child controls.
        /// </summary>
        private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureForm));
			this.lvReport = new System.Windows.Forms.ListView();
			this.cShortNote1 = new System.Windows.Forms.ColumnHeader();
			this.cShortNote2 = new System.Windows.Forms.ColumnHeader();
			this.cShortNote3 = new System.Windows.Forms.ColumnHeader();
			this.cShortNote4 = new System.Windows.Forms.ColumnHeader();
			this.cShortNote5 = new System.Windows.Forms.ColumnHeader();
			this.lblReport = new System.Windows.Forms.Label();
			this.pnlPoint = new System.Windows.Forms.Panel();
			this.labMore1 = new System.Windows.Forms.LinkLabel();
			this.labMore2 = new System.Windows.Forms.LinkLabel();
			this.labMore3 = new System.Windows.Forms.LinkLabel();
			this.distanceValue = new System.Windows.Forms.Label();
			this.lblStartCaption = new System.Windows.Forms.Label();
			this.endXValue = new System.Windows.Forms.Label();
			this.lblEndCaption = new System.Windows.Forms.Label();
			this.lblDistanceCaption = new System.Windows.Forms.Label();
			this.lblDeltaCaption = new System.Windows.Forms.Label();
			this.lblHeaderY = new System.Windows.Forms.Label();
			this.startXValue = new System.Windows.Forms.Label();
			this.lblHeaderX = new System.Windows.Forms.Label();
			this.startYValue = new System.Windows.Forms.Label();
			this.deltaYValue = new System.Windows.Forms.Label();
			this.endYValue = new System.Windows.Forms.Label();
			this.deltaXValue = new System.Windows.Forms.Label();
			this.pnlAutoMouse = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cbPoly = new System.Windows.Forms.CheckBox();
			this.cbTrace = new System.Windows.Forms.CheckBox();
			this.cbPad = new System.Windows.Forms.CheckBox();
			this.cbArc = new System.Windows.Forms.CheckBox();
			this.rbMCdAutoSelObject = new System.Windows.Forms.RadioButton();
			this.cbShowAperture = new System.Windows.Forms.CheckBox();
			this.txbPoleSize = new NumericTextBoxes.NumericTextBox();
			this.lblAperture = new System.Windows.Forms.Label();
			this.rbCursor = new System.Windows.Forms.RadioButton();
			this.lblAutoMesTxt = new System.Windows.Forms.Label();
			this.gbMeasureMethod = new System.Windows.Forms.GroupBox();
			this.rbMethodAuto = new System.Windows.Forms.RadioButton();
			this.rbMethodAnnular = new System.Windows.Forms.RadioButton();
			this.rbMethodObjectCenter = new System.Windows.Forms.RadioButton();
			this.rbMethodObject = new System.Windows.Forms.RadioButton();
			this.rbMethodDefault = new System.Windows.Forms.RadioButton();
			this.pnlPoint.SuspendLayout();
			this.pnlAutoMouse.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.gbMeasureMethod.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvReport
			// 
			this.lvReport.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lvReport.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.cShortNote1,
																					   this.cShortNote2,
																					   this.cShortNote3,
																					   this.cShortNote4,
																					   this.cShortNote5});
			this.lvReport.FullRowSelect = true;
			this.lvReport.GridLines = true;
			this.lvReport.Location = new System.Drawing.Point(8, 225);
			this.lvReport.MultiSelect = false;
			this.lvReport.Name = StringTable.Get(42794);
			this.lvReport.Size = new System.Drawing.Size(329, 103);
			this.lvReport.TabIndex = 16;
			this.lvReport.UseCompatibleStateImageBehavior = false;
			this.lvReport.View = System.Windows.Forms.View.Details;
			this.lvReport.SelectedIndexChanged += new System.EventHandler(this.lvReport_SelectedIndexChanged);
			this.lvReport.MouseEnter += new System.EventHandler(this.MeasurePnt_MouseEnter);
			// 
			// cShortNote1
			// 
			this.cShortNote1.DisplayIndex = 1;
			this.cShortNote1.Text = "ΔX";
			this.cShortNote1.Width = 45;
			// 
			// cShortNote2
			// 
			this.cShortNote2.DisplayIndex = 2;
			this.cShortNote2.Text = "ΔY";
			this.cShortNote2.Width = 45;
			// 
			// cShortNote3
			// 
			this.cShortNote3.DisplayIndex = 0;
			this.cShortNote3.Text = "Distance";
			this.cShortNote3.Width = 64;
			// 
			// cShortNote4
			// 
			this.cShortNote4.Text = "Start Xï¼Œ";
			this.cShortNote4.Width = 70;
			// 
			// cShortNote5
			// 
			this.cShortNote5.Text = "End X, Y";
			this.cShortNote5.Width = 70;
			// 
			// lblReport
			// 
			this.lblReport.Location = new System.Drawing.Point(5, 206);
			this.lblReport.Name = StringTable.Get(10380);
			this.lblReport.Size = new System.Drawing.Size(100, 16);
			this.lblReport.TabIndex = 17;
			this.lblReport.Text = "Report";
			// 
			// pnlPoint
			// 
			this.pnlPoint.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.labMore1,
																				   this.labMore2,
																				   this.labMore3,
                                                                                   this.distanceValue,
                                                                                   this.lblStartCaption,
                                                                                   this.endXValue,
                                                                                   this.lblEndCaption,
                                                                                   this.lblDistanceCaption,
                                                                                   this.lblDeltaCaption,
                                                                                   this.lblHeaderY,
                                                                                   this.startXValue,
                                                                                   this.lblHeaderX,
                                                                                   this.startYValue,
                                                                                   this.deltaYValue,
                                                                                   this.endYValue,
                                                                                   this.deltaXValue});
			this.pnlPoint.Location = new System.Drawing.Point(125, 12);
			this.pnlPoint.Name = StringTable.Get(42904);
			this.pnlPoint.Size = new System.Drawing.Size(212, 191);
			this.pnlPoint.TabIndex = 18;
			// 
			// labMore1
			// 
			this.labMore1.AutoSize = true;
			this.labMore1.Location = new System.Drawing.Point(146, 163);
			this.labMore1.Name = StringTable.Get(42932);
			this.labMore1.Size = new System.Drawing.Size(49, 13);
			this.labMore1.TabIndex = 15;
			this.labMore1.TabStop = true;
			this.labMore1.Text = "more";
			this.labMore1.Visible = false;
			this.labMore1.Click += new System.EventHandler(this.labMore_Click);
			// 
			// labMore2
			// 
			this.labMore2.AutoSize = true;
			this.labMore2.Location = new System.Drawing.Point(84, 163);
			this.labMore2.Name = StringTable.Get(42978);
			this.labMore2.Size = new System.Drawing.Size(49, 13);
			this.labMore2.TabIndex = 15;
			this.labMore2.TabStop = true;
			this.labMore2.Text = "more";
			this.labMore2.Visible = false;
			this.labMore2.Click += new System.EventHandler(this.labMore_Click);
			// 
			// labMore3
			// 
			this.labMore3.AutoSize = true;
			this.labMore3.Location = new System.Drawing.Point(18, 163);
			this.labMore3.Name = StringTable.Get(43002);
			this.labMore3.Size = new System.Drawing.Size(49, 13);
			this.labMore3.TabIndex = 15;
			this.labMore3.TabStop = true;
			this.labMore3.Text = "more";
			this.labMore3.Visible = false;
			this.labMore3.Click += new System.EventHandler(this.labMore_Click);
			// 
			// distanceValue
			// 
			this.distanceValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.distanceValue.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.distanceValue.Location = new System.Drawing.Point(66, 125);
			this.distanceValue.Name = StringTable.Get(43042);
			this.distanceValue.Size = new System.Drawing.Size(96, 16);
			this.distanceValue.TabIndex = 8;
			this.distanceValue.Text = StringTable.Get(15380);
			// 
			// lblStartCaption
			// 
			this.lblStartCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblStartCaption.Location = new System.Drawing.Point(9, 30);
			this.lblStartCaption.Name = StringTable.Get(43068);
			this.lblStartCaption.Size = new System.Drawing.Size(40, 24);
			this.lblStartCaption.TabIndex = 12;
			this.lblStartCaption.Text = StringTable.Get(43086);
			// 
			// endXValue
			// 
			this.endXValue.Location = new System.Drawing.Point(66, 62);
			this.endXValue.Name = StringTable.Get(43100);
			this.endXValue.Size = new System.Drawing.Size(65, 19);
			this.endXValue.TabIndex = 4;
			this.endXValue.Text = StringTable.Get(15380);
			// 
			// lblEndCaption
			// 
			this.lblEndCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblEndCaption.Location = new System.Drawing.Point(9, 62);
			this.lblEndCaption.Name = StringTable.Get(43122);
			this.lblEndCaption.Size = new System.Drawing.Size(40, 24);
			this.lblEndCaption.TabIndex = 13;
			this.lblEndCaption.Text = StringTable.Get(43140);
			// 
			// lblDistanceCaption
			// 
			this.lblDistanceCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDistanceCaption.Location = new System.Drawing.Point(9, 126);
			this.lblDistanceCaption.Name = StringTable.Get(11332);
			this.lblDistanceCaption.Size = new System.Drawing.Size(58, 16);
			this.lblDistanceCaption.TabIndex = 11;
			this.lblDistanceCaption.Text = "Distance=";
			// 
			// lblDeltaCaption
			// 
			this.lblDeltaCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDeltaCaption.Location = new System.Drawing.Point(9, 94);
			this.lblDeltaCaption.Name = StringTable.Get(43170);
			this.lblDeltaCaption.Size = new System.Drawing.Size(40, 24);
			this.lblDeltaCaption.TabIndex = 14;
			this.lblDeltaCaption.Text = StringTable.Get(43188);
			// 
			// lblHeaderY
			// 
			this.lblHeaderY.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHeaderY.Location = new System.Drawing.Point(133, 6);
			this.lblHeaderY.Name = StringTable.Get(11356);
			this.lblHeaderY.Size = new System.Drawing.Size(24, 16);
			this.lblHeaderY.TabIndex = 10;
			this.lblHeaderY.Text = "Y";
			// 
			// startXValue
			// 
			this.startXValue.Location = new System.Drawing.Point(66, 30);
			this.startXValue.Name = StringTable.Get(43202);
			this.startXValue.Size = new System.Drawing.Size(65, 19);
			this.startXValue.TabIndex = 2;
			this.startXValue.Text = StringTable.Get(15380);
			// 
			// lblHeaderX
			// 
			this.lblHeaderX.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHeaderX.Location = new System.Drawing.Point(66, 6);
			this.lblHeaderX.Name = StringTable.Get(11660);
			this.lblHeaderX.Size = new System.Drawing.Size(24, 16);
			this.lblHeaderX.TabIndex = 9;
			this.lblHeaderX.Text = "X";
			// 
			// startYValue
			// 
			this.startYValue.Location = new System.Drawing.Point(133, 30);
			this.startYValue.Name = StringTable.Get(43228);
			this.startYValue.Size = new System.Drawing.Size(62, 19);
			this.startYValue.TabIndex = 3;
			this.startYValue.Text = StringTable.Get(15380);
			// 
			// deltaYValue
			// 
			this.deltaYValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.deltaYValue.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.deltaYValue.Location = new System.Drawing.Point(133, 94);
			this.deltaYValue.Name = StringTable.Get(43254);
			this.deltaYValue.Size = new System.Drawing.Size(62, 19);
			this.deltaYValue.TabIndex = 7;
			this.deltaYValue.Text = StringTable.Get(15380);
			// 
			// endYValue
			// 
			this.endYValue.Location = new System.Drawing.Point(133, 62);
			this.endYValue.Name = StringTable.Get(43280);
			this.endYValue.Size = new System.Drawing.Size(62, 19);
			this.endYValue.TabIndex = 5;
			this.endYValue.Text = StringTable.Get(15380);
			// 
			// deltaXValue
			// 
			this.deltaXValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.deltaXValue.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.deltaXValue.Location = new System.Drawing.Point(66, 94);
			this.deltaXValue.Name = StringTable.Get(43302);
			this.deltaXValue.Size = new System.Drawing.Size(65, 19);
			this.deltaXValue.TabIndex = 6;
			this.deltaXValue.Text = StringTable.Get(15380);
			// 
			// pnlAutoMouse
			// 
			this.pnlAutoMouse.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.groupBox1,
																					   this.rbMCdAutoSelObject,
																					   this.cbShowAperture,
																					   this.txbPoleSize,
																					   this.lblAperture,
																					   this.rbCursor,
																					   this.lblAutoMesTxt});
			this.pnlAutoMouse.Location = new System.Drawing.Point(125, 12);
			this.pnlAutoMouse.Name = StringTable.Get(43328);
			this.pnlAutoMouse.Size = new System.Drawing.Size(212, 191);
			this.pnlAutoMouse.TabIndex = 19;
			this.pnlAutoMouse.Visible = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.cbPoly,
																					this.cbTrace,
																					this.cbPad,
																					this.cbArc});
			this.groupBox1.Location = new System.Drawing.Point(18, 105);
			this.groupBox1.Name = StringTable.Get(11214);
			this.groupBox1.Size = new System.Drawing.Size(176, 71);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Graphical Characters";
			// 
			// cbPoly
			// 
			this.cbPoly.AutoSize = true;
			this.cbPoly.Checked = true;
			this.cbPoly.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbPoly.Location = new System.Drawing.Point(71, 42);
			this.cbPoly.Name = StringTable.Get(43366);
			this.cbPoly.Size = new System.Drawing.Size(68, 17);
			this.cbPoly.TabIndex = 5;
			this.cbPoly.Text = StringTable.Get(43408);
			this.cbPoly.UseVisualStyleBackColor = true;
			// 
			// cbTrace
			// 
			this.cbTrace.AutoSize = true;
			this.cbTrace.Location = new System.Drawing.Point(6, 19);
			this.cbTrace.Name = StringTable.Get(43428);
			this.cbTrace.Size = new System.Drawing.Size(51, 17);
			this.cbTrace.TabIndex = 5;
			this.cbTrace.Text = StringTable.Get(42012);
			this.cbTrace.UseVisualStyleBackColor = true;
			// 
			// cbPad
			// 
			this.cbPad.AutoSize = true;
			this.cbPad.Checked = true;
			this.cbPad.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbPad.Location = new System.Drawing.Point(6, 42);
			this.cbPad.Name = StringTable.Get(43464);
			this.cbPad.Size = new System.Drawing.Size(50, 17);
			this.cbPad.TabIndex = 5;
			this.cbPad.Text = StringTable.Get(41952);
			this.cbPad.UseVisualStyleBackColor = true;
			// 
			// cbArc
			// 
			this.cbArc.AutoSize = true;
			this.cbArc.Checked = true;
			this.cbArc.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbArc.Location = new System.Drawing.Point(71, 19);
			this.cbArc.Name = StringTable.Get(43498);
			this.cbArc.Size = new System.Drawing.Size(47, 17);
			this.cbArc.TabIndex = 5;
			this.cbArc.Text = StringTable.Get(43532);
			this.cbArc.UseVisualStyleBackColor = true;
			// 
			// rbMCdAutoSelObject
			// 
			this.rbMCdAutoSelObject.AutoSize = true;
			this.rbMCdAutoSelObject.Location = new System.Drawing.Point(18, 73);
			this.rbMCdAutoSelObject.Name = StringTable.Get(43544);
			this.rbMCdAutoSelObject.Size = new System.Drawing.Size(77, 17);
			this.rbMCdAutoSelObject.TabIndex = 3;
			this.rbMCdAutoSelObject.Text = StringTable.Get(43598);
			this.rbMCdAutoSelObject.UseVisualStyleBackColor = true;
			// 
			// cbShowAperture
			// 
			this.cbShowAperture.AutoSize = true;
			this.cbShowAperture.Checked = true;
			this.cbShowAperture.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbShowAperture.Location = new System.Drawing.Point(38, 56);
			this.cbShowAperture.Name = StringTable.Get(43624);
			this.cbShowAperture.Size = new System.Drawing.Size(126, 17);
			this.cbShowAperture.TabIndex = 4;
			this.cbShowAperture.Text = StringTable.Get(43672);
			this.cbShowAperture.UseVisualStyleBackColor = true;
			// 
			// txbPoleSize
			// 
			this.txbPoleSize.Location = new System.Drawing.Point(121, 11);
			this.txbPoleSize.Name = StringTable.Get(43716);
			this.txbPoleSize.Size = new System.Drawing.Size(53, 20);
			this.txbPoleSize.TabIndex = 1;
			this.txbPoleSize.Text = "";
			// 
			// lblAperture
			// 
			this.lblAperture.AutoSize = true;
			this.lblAperture.Location = new System.Drawing.Point(15, 14);
			this.lblAperture.Name = StringTable.Get(43768);
			this.lblAperture.Size = new System.Drawing.Size(99, 13);
			this.lblAperture.TabIndex = 0;
			this.lblAperture.Text = "Mouse Cnt Aperture";
			// 
			// rbCursor
			// 
			this.rbCursor.AutoSize = true;
			this.rbCursor.Checked = true;
			this.rbCursor.Location = new System.Drawing.Point(18, 37);
			this.rbCursor.Name = StringTable.Get(43824);
			this.rbCursor.Size = new System.Drawing.Size(118, 17);
			this.rbCursor.TabIndex = 3;
			this.rbCursor.TabStop = true;
			this.rbCursor.Text = StringTable.Get(43876);
			this.rbCursor.UseVisualStyleBackColor = true;
			this.rbCursor.CheckedChanged += new System.EventHandler(this.rbCursor_CheckedChanged);
			// 
			// lblAutoMesTxt
			// 
			this.lblAutoMesTxt.AutoSize = true;
			this.lblAutoMesTxt.Location = new System.Drawing.Point(174, 14);
			this.lblAutoMesTxt.Name = StringTable.Get(43918);
			this.lblAutoMesTxt.Size = new System.Drawing.Size(21, 13);
			this.lblAutoMesTxt.TabIndex = 2;
			this.lblAutoMesTxt.Text = "mm";
			// 
			// gbMeasureMethod
			// 
			this.gbMeasureMethod.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.rbMethodAuto,
																						  this.rbMethodAnnular,
																						  this.rbMethodObjectCenter,
																						  this.rbMethodObject,
																						  this.rbMethodDefault});
			this.gbMeasureMethod.Location = new System.Drawing.Point(8, 12);
			this.gbMeasureMethod.Name = StringTable.Get(11400);
			this.gbMeasureMethod.Size = new System.Drawing.Size(111, 191);
			this.gbMeasureMethod.TabIndex = 20;
			this.gbMeasureMethod.TabStop = false;
			this.gbMeasureMethod.Text = "Measure Methods";
			// 
			// rbMethodAuto
			// 
			this.rbMethodAuto.AutoSize = true;
			this.rbMethodAuto.Location = new System.Drawing.Point(6, 149);
			this.rbMethodAuto.Name = StringTable.Get(43976);
			this.rbMethodAuto.Size = new System.Drawing.Size(47, 17);
			this.rbMethodAuto.TabIndex = 0;
			this.rbMethodAuto.Text = StringTable.Get(44010);
			this.rbMethodAuto.UseVisualStyleBackColor = true;
			this.rbMethodAuto.CheckedChanged += new System.EventHandler(this.OnRadioCheck);
			// 
			// rbMethodAnnular
			// 
			this.rbMethodAnnular.AutoSize = true;
			this.rbMethodAnnular.Location = new System.Drawing.Point(6, 117);
			this.rbMethodAnnular.Name = StringTable.Get(44022);
			this.rbMethodAnnular.Size = new System.Drawing.Size(86, 17);
			this.rbMethodAnnular.TabIndex = 0;
			this.rbMethodAnnular.Text = StringTable.Get(44070);
			this.rbMethodAnnular.UseVisualStyleBackColor = true;
			this.rbMethodAnnular.CheckedChanged += new System.EventHandler(this.OnRadioCheck);
			// 
			// rbMethodObjectCenter
			// 
			this.rbMethodObjectCenter.AutoSize = true;
			this.rbMethodObjectCenter.Location = new System.Drawing.Point(6, 86);
			this.rbMethodObjectCenter.Name = StringTable.Get(44098);
			this.rbMethodObjectCenter.Size = new System.Drawing.Size(99, 17);
			this.rbMethodObjectCenter.TabIndex = 0;
			this.rbMethodObjectCenter.Text = "Obj Bound Ctn";
			this.rbMethodObjectCenter.UseVisualStyleBackColor = true;
			this.rbMethodObjectCenter.CheckedChanged += new System.EventHandler(this.OnRadioCheck);
			// 
			// rbMethodObject
			// 
			this.rbMethodObject.AutoSize = true;
			this.rbMethodObject.Location = new System.Drawing.Point(6, 55);
			this.rbMethodObject.Name = StringTable.Get(44184);
			this.rbMethodObject.Size = new System.Drawing.Size(99, 17);
			this.rbMethodObject.TabIndex = 0;
			this.rbMethodObject.Text = StringTable.Get(44236);
			this.rbMethodObject.UseVisualStyleBackColor = true;
			this.rbMethodObject.CheckedChanged += new System.EventHandler(this.OnRadioCheck);
			// 
			// rbMethodDefault
			// 
			this.rbMethodDefault.AutoSize = true;
			this.rbMethodDefault.Checked = true;
			this.rbMethodDefault.Location = new System.Drawing.Point(6, 24);
			this.rbMethodDefault.Name = StringTable.Get(44270);
			this.rbMethodDefault.Size = new System.Drawing.Size(85, 17);
			this.rbMethodDefault.TabIndex = 0;
			this.rbMethodDefault.TabStop = true;
			this.rbMethodDefault.Text = "Select Point";
			this.rbMethodDefault.UseVisualStyleBackColor = true;
			this.rbMethodDefault.CheckedChanged += new System.EventHandler(this.OnRadioCheck);
			// 
			// MeasureForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(346, 331);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnlAutoMouse,
																		  this.gbMeasureMethod,
																		  this.lblReport,
																		  this.lvReport,
																		  this.pnlPoint});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = StringTable.Get(44348);
			this.Text = StringTable.Get(24198);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Measure_Closing);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Measure_Close);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Measure_KeyDown);
			this.MouseEnter += new System.EventHandler(this.MeasurePnt_MouseEnter);
			this.pnlPoint.ResumeLayout(false);
            this.pnlPoint.PerformLayout();
			this.pnlAutoMouse.ResumeLayout(false);
			this.pnlAutoMouse.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.gbMeasureMethod.ResumeLayout(false);
			this.gbMeasureMethod.PerformLayout();
			this.ResumeLayout(false);

		}
        #endregion

        #region MethodDetails
        /// <summary>
        /// Pairs each key with every key after it in the Hashtable's enumeration order (step2 &gt;
        /// step), so n candidates give n(n-1)/2 pairs; for example, 4 items give 6 pairs. Only the
        /// first three pairs fill links, in the order labMore3, labMore2, labMore1. Each link's Tag
        /// stores the start and end that hold once that pair is processed.
        /// </summary>
        public void ShowCandidates(Hashtable hashtable)
		{
			int nMore = 0;
			nearAreaHashTb = hashtable;
			this.labMore3.Visible = false;
			this.labMore2.Visible = false;
			this.labMore1.Visible = false;
			int step = -1;
			int step2 = 0;
			foreach(string x in hashtable.Keys)
			{
				step2 = -1;
				step++;
				foreach(string y in hashtable.Keys)
				{
					step2++;
					if(step2 > step && !x.Equals(y))
					{
						nMore++;
						if(nMore <= 3)
						{
							LinkLabel more = null;
							if(nMore == 1)
							{
								more = labMore3;
							}
							if(nMore == 2)
							{
								more = labMore2;
							}
							if(nMore == 3)
							{
								more = labMore1;
							}

							more.Visible = true;
							more.Text = StringTable.Get(44378) + nMore;
                            // The type of the x value decides how both values of the pair are
                            // read: either as ready contours or as primitives whose contour is
                            // taken.
                            if (nearAreaHashTb[x] is ShapePath)
							{
								this.lastShowPolygon = (ShapePath)nearAreaHashTb[x];
								this.currentShowPolygon = (ShapePath)nearAreaHashTb[y];
							}
							else 
							{
								this.lastShowPolygon = ((Primitive)nearAreaHashTb[x]).getPolygon();
								this.currentShowPolygon = ((Primitive)nearAreaHashTb[y]).getPolygon();
							}
							// Null or identical contours are skipped, so that link's Tag keeps
							// whatever points the previous pair or the earlier state left behind.
							if(this.lastShowPolygon != null && this.currentShowPolygon != null && !this.lastShowPolygon.Equals(this.currentShowPolygon))
							{
								if(PolygonOperations.ContourDistance(this.lastShowPolygon, this.currentShowPolygon, ref this.start, ref this.end) == 0.0)
								{
									PolygonOperations.FindIntersection(this.lastShowPolygon, this.currentShowPolygon, ref this.start, false); 
									this.end = this.start;
								}
								// Only the first pair is written to the report and drawn at once;
								// the other pairs are reached through their links.
								if(nMore == 1)
								{
									UpdateReadout(true);
									this.mainForm.RefreshView(false, false);
								}	
							}
							more.Tag = new MeasureTag(start, end);
						}
					}
				}
			}
			// The readout and overlay keep showing the first pair.
			if (nMore > 0)
			{
				// labMore3 always receives the first pair, so its Tag holds the points to restore
				// after later pairs have overwritten start and end.
				MeasureTag first = (MeasureTag)labMore3.Tag;
				this.start = first.StartPoint;
				this.end = first.EndPoint;
			}

		}

		/// <summary>
		/// Converts both points to display units and fills the labels. Metric values are the stored
		/// value divided by 1000 and multiplied by 25.4, so X=1000 shows as 25.4 with 5 decimals;
		/// otherwise the raw value is shown with 4 decimals. The distance is computed from the
		/// already rounded deltas; for example, dx=3 and dy=4 give 5. With addToReport set, a row
		/// is inserted at the top with a MeasureTag so it can be recalled later.
		/// </summary>
		public void UpdateReadout(bool addToReport)
		{
            bool isMetric = AppHelper.Selection.UseMillimeters();
			// NoMilPoint in either point means there is no measurement, so the labels are blanked
			// and the candidate links are hidden instead.
			if(start != AppHelper.NoMilPoint && end != AppHelper.NoMilPoint)
			{
				int nPrecision = 4;
                if (isMetric)
					nPrecision = 5;

                this.startXValue.Text = Math.Round(isMetric ? (start.X / 1000.0 * 25.4) : start.X, nPrecision).ToString();
                this.startYValue.Text = Math.Round(isMetric ? (start.Y / 1000.0 * 25.4) : start.Y, nPrecision).ToString();
                this.endXValue.Text = Math.Round(isMetric ? (end.X / 1000.0 * 25.4) : end.X, nPrecision).ToString();
                this.endYValue.Text = Math.Round(isMetric ? (end.Y / 1000.0 * 25.4) : end.Y, nPrecision).ToString();
                double num_X = (end.X - start.X);
                if (isMetric)
                    num_X = num_X / 1000.0 * 25.399999618530273;

				num_X = Math.Round(num_X, nPrecision);
				this.deltaXValue.Text = num_X.ToString();			//dx

                double num_Y = (end.Y - start.Y);
                if (isMetric)
                {
                    num_Y = num_Y / 1000.0 * 25.399999618530273;
                }
				num_Y = Math.Round(num_Y, nPrecision);
				this.deltaYValue.Text = num_Y.ToString();			//dy

				double num_Dis = Math.Sqrt(Math.Pow(num_X, 2) + Math.Pow(num_Y, 2));
				num_Dis = Math.Round(num_Dis, nPrecision);

                this.distanceValue.Text = num_Dis.ToString() + (isMetric ? StringTable.Get(44402) : "inch");		//Distance

                if (addToReport)
				{
					ListViewItem viewItem = new ListViewItem(this.deltaXValue.Text);
					viewItem.SubItems.Add(this.deltaYValue.Text);
					viewItem.SubItems.Add(this.distanceValue.Text);
					viewItem.SubItems.Add(start.ToUnitString(isMetric));
					viewItem.SubItems.Add(end.ToUnitString(isMetric));
					viewItem.Tag = new MeasureTag(start, end);
					// Inserting at index 0 keeps the newest measurement at the top of the list.
					this.lvReport.Items.Insert(0, viewItem);
				}
			}
			else
			{
				this.labMore3.Visible = false;
				this.labMore2.Visible = false;
				this.labMore1.Visible = false;

                this.distanceValue.Text = StringTable.Get(15380);
				this.deltaXValue.Text = StringTable.Get(15380);
				this.deltaYValue.Text = StringTable.Get(15380);
				this.endXValue.Text = StringTable.Get(15380);
				this.endYValue.Text = StringTable.Get(15380);
                this.startXValue.Text = StringTable.Get(15380);
                this.startYValue.Text = StringTable.Get(15380);
			}	
		}

		/// <summary>
		/// Only rbCursor is wired to this handler. Checking the other radio in the same panel
		/// unchecks rbCursor and runs this with Checked false, which selects AutoSelObject. The
		/// aperture circle is drawn only in AutoMouse, so its checkbox is disabled otherwise.
		/// </summary>
		private void rbCursor_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rbCursor.Checked)
			{
				this.nowMeasureState = MeasureType.AutoMouse;
				this.cbShowAperture.Enabled = true;
			}
			else
			{
				this.nowMeasureState = MeasureType.AutoSelObject;
				this.cbShowAperture.Enabled = false;
			}
		}
		
		/// <summary>
		/// Checking rbMethodDefault runs OnRadioCheck, which resets start and end, so the saved
		/// points must be loaded after it. The view then zooms to the pair's bounding box, inflated
		/// by 50 on each side. Any exception leaves the readout as it was.
		/// </summary>
		private void lvReport_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try 
			{
				if( this.lvReport.SelectedItems.Count < 1 )
				{
					return ;
				}

				this.rbMethodDefault.Checked = true;
				start = ((MeasureTag)this.lvReport.SelectedItems[0].Tag).StartPoint;
				end = ((MeasureTag)this.lvReport.SelectedItems[0].Tag).EndPoint;
                UpdateReadout(false);
				RectangleD r = GeometryMath.RectangleFromPoints(start.X, start.Y, end.X, end.Y);
				r.Inflate(50, 50);
				this.mainForm.Document.ZoomToRect(r, true);
			} 
			catch{}

		}
        #endregion

		#region EventsHere
		void Measure_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing the window discards every report row.
			lvReport.Items.Clear();
		}
				

		void Measure_KeyDown(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Character 27 is Escape; with KeyPreview on, it closes the window from any child
			// control.
			if(e.KeyChar == 27)
			{
				this.Close();
			}

		}

		private void MeasurePnt_MouseEnter(object sender, EventArgs e) 
		{
			this.Focus();
		}


		private void Measure_Close(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Removing the filter gives the render panel its messages back; the refresh erases the
			// overlay.
			System.Windows.Forms.Application.RemoveMessageFilter(this);
			this.mainForm.RefreshView(false, false);
        }
        #endregion

        #region Auto Mouse
        private void OnRadioCheck(object s, System.EventArgs e)
        {
            // CheckedChanged also fires on the radio being unchecked, so only the newly checked
            // button carries on.
            if(!((RadioButton)s).Checked)
            return;
            this.lastShowPolygon = this.currentShowPolygon = null;
            this.isMouseDown = this.hasEndPoint = false;
            this.nearAreaHashTb = new Hashtable();
            // Unlike Escape, which uses NoMilPoint, this reset sets both points to
            // MilPoint.Origin.
            this.start = MilPoint.Origin;
            this.end = MilPoint.Origin;
            this.mainForm.Document.Selection.ClearSelection(true);

            this.pnlAutoMouse.Visible = false;
            this.pnlPoint.Visible = true;
            this.labMore3.Visible = this.labMore2.Visible = this.labMore1.Visible = false;

            if (s == rbMethodDefault)
                this.nowMeasureState = MeasureType.Points;
            else if (s == rbMethodObject)
                this.nowMeasureState = MeasureType.Object;
            else if (s == rbMethodObjectCenter)
                this.nowMeasureState = MeasureType.ObjectCenter;
            else if (s == rbMethodAnnular)
                this.nowMeasureState = MeasureType.AnnularRing;

            if (s == rbMethodAuto)
            {
                // The unit is read again here, so a unit change made since the form opened takes
                // effect when Auto is chosen.
                this.isAutoMetric = AppHelper.Selection.UseMillimeters();
                if (!this.isAutoMetric)
                    lblAutoMesTxt.Text = StringTable.Get(42264);
                else
                    lblAutoMesTxt.Text = "mm";

                this.pnlAutoMouse.Visible = true;
                this.pnlPoint.Visible = false;
                // The automatic sub-mode comes from whichever radio in the auto panel is currently
                // checked.
                if (rbCursor.Checked)
                {
                    this.nowMeasureState = MeasureType.AutoMouse;
                }
                else
                {
                    this.nowMeasureState = MeasureType.AutoSelObject;
                }
            }
        }

        /// <summary>
        /// Recalls a candidate pair that ShowCandidates stored and zooms to it, as a report row
        /// does, but adds no new row.
        /// </summary>
        private void labMore_Click(object sender, System.EventArgs e)
        {
            LinkLabel more = sender as LinkLabel;
            if (more == null || !(more.Tag is MeasureTag))
                return;

            MeasureTag tag = (MeasureTag)more.Tag;
            start = tag.StartPoint;
            end = tag.EndPoint;
            UpdateReadout(false);
            RectangleD r = GeometryMath.RectangleFromPoints(start.X, start.Y, end.X, end.Y);
            r.Inflate(50, 50);
            this.mainForm.Document.ZoomToRect(r, true);
        }

        /// <summary>
        /// Returns the half-width of the search square around the cursor. Metric text is divided by
        /// 25.4, so "2.54" becomes 0.1. Text that does not parse gives 1.0.
        /// </summary>
        private double GetMouseAperture()
        {
            try
            {
                double dist = double.Parse(this.txbPoleSize.Text);
                if (this.isAutoMetric == true)
                    return dist / 25.4;
                else
                    return dist;
            }
            catch (System.Exception) { }
            return 1.0;
        }
        /// <summary>
        /// The first matching type decides, and each type is allowed only while its checkbox is
        /// ticked; all other types are rejected.
        /// </summary>
        private bool GCheckObject(object obj)
        {
            if (obj is SchematicLine)
                return this.cbTrace.Checked;

            if (obj is PadSymbol)
                return this.cbPad.Checked;

            if (obj is ArcShape)
                return this.cbArc.Checked;

            if (obj is SurfaceShape)
                return this.cbPoly.Checked;

            return false;
        }

        /// <summary>
        /// Holds the shared mutex for the whole draw. Both the early return and the normal end
        /// release it, and exceptions are caught inside the try so the final release still runs.
        /// Items are taken from the selected entities and skipped when they are the hovered item
        /// itself, a type that is not allowed, hidden by the filtered inverted mode, or outside the
        /// zone.
        /// </summary>
        private void mousecAutoMeasure(System.Drawing.Graphics g)
        {
            AppHelper.SingleInstanceMutex.WaitOne();
            abortDrawing = false;
            bool isMetric = this.isAutoMetric;
            try
            {
                double iaperture = GetMouseAperture();
                // Square of side 2 × aperture centred on the cursor; for example, an aperture of
                // 0.1 at (5, 5) spans 4.9 to 5.1 on each axis.
                RectangleD iZone = new RectangleD(
                tempPoint.X - iaperture,
                tempPoint.Y - iaperture,
                iaperture * 2,
                iaperture * 2);
                Pen p = new Pen(plGoldenPen.Color);
                p.DashStyle = DashStyle.Dash;

                ShapePath selPoly = null;
                if (nowMeasureState == MeasureType.AutoSelObject)
                {
                    Primitive polygon = this.mainForm.Document.FindSmallestItemAt(tempPoint, true);
                    if (polygon != null && GCheckObject(polygon))
                    {
                        selPoly = polygon.getPolygon();
                        selPoly.Tag = polygon;
                    }

                    if (abortDrawing || selPoly == null)
                    {
                        abortDrawing = false;
                        AppHelper.SingleInstanceMutex.ReleaseMutex();
                        return;
                    }
                    // In AutoSelObject the search zone becomes the hovered item's envelope grown
                    // by the aperture, so neighbours on every side are measured.
                    iZone = selPoly.EnsureEnvelope();
                    iZone.Inflate(iaperture, iaperture);
                }
                foreach (Shape shape in this.mainForm.Document.Layers.GetSelectedEntities())
                {
                    if (abortDrawing)
                        break;
                    foreach (Primitive psp in shape.Group.Selectables)
                    {
                        if (abortDrawing)
                            break;
                        if (selPoly != null && selPoly.Tag.Equals(psp))
                            continue;

                        if (!GCheckObject(psp))
                            continue;

                        if (this.mainForm.Document.IsFiltered && !psp.IsHighlighted && this.mainForm.Document.MirrorMode == MirrorType.Invert)
                            continue;

                        if (!psp.IntersectsWith(iZone))
                            continue;

                        ShapePath path = psp.getPolygon();
                        MilPoint startPoint2 = MilPoint.Origin;
                        MilPoint endPoint2 = MilPoint.Origin;

                        double distance2 = 0;
                        if (nowMeasureState == MeasureType.AutoMouse)
                        {
                            distance2 = PolygonOperations.FindNearestOnContour(tempPoint, path, out startPoint2);
                            // In AutoMouse, endPoint2 holds screen coordinates of the cursor,
                            // while startPoint2 stays in world units until it is drawn.
                            endPoint2.SetFromPoint(this.mainForm.Document.CoordinatesForRendering.WorldToScreen(tempPoint));
                        }
                        else if (nowMeasureState == MeasureType.AutoSelObject)
                        {
                            distance2 = PolygonOperations.ContourDistance(selPoly, path, ref startPoint2, ref endPoint2);
                            if (distance2 > 0)
                            {
                                MilPoint nearest;
                                double startToSel = PolygonOperations.FindNearestOnContour(startPoint2, selPoly, out nearest);
                                double endToSel = PolygonOperations.FindNearestOnContour(endPoint2, selPoly, out nearest);
                                // The swap leaves endPoint2 as the point nearer the hovered
                                // contour, so the label is drawn at the other item's end of the
                                // line.
                                if (startToSel < endToSel)
                                {
                                    MilPoint swap = startPoint2;
                                    startPoint2 = endPoint2;
                                    endPoint2 = swap;
                                }
                                endPoint2.SetFromPoint(this.mainForm.Document.CoordinatesForRendering.WorldToScreen(endPoint2));
                            }
                        }
                        // Zero distances (touching items) and distances at or beyond the aperture
                        // are not drawn.
                        if (distance2 < iaperture && distance2 > 0)
                        {
                            PointF ptEnd2 = endPoint2.ToPointF();
                            PointF ptStart2 = this.mainForm.Document.CoordinatesForRendering.WorldToScreen(startPoint2);

                            g.DrawLine(p, ptEnd2, ptStart2);

                            GraphicsContainer graContainer = g.BeginContainer();
                            if (isMetric)
                                g.DrawString(Math.Round((distance2 * 25.4), 2).ToString() + StringTable.Get(44412), this.Font, Brushes.White, ptStart2);
                            else
                                g.DrawString(Math.Round((distance2), 2).ToString() + "inch", this.Font, Brushes.White, ptStart2);
                            g.EndContainer(graContainer);
                        }
                    }
                }

                if (nowMeasureState == MeasureType.AutoMouse && cbShowAperture.Checked)
                {
                    // Converts the world aperture to pixels; for example, an aperture of 0.1 at
                    // scale 500 gives a 50-pixel radius.
                    float radius = (float)(iaperture * this.mainForm.Document.CoordinatesForRendering.Scale);
                    Point ptCenter = this.mainForm.Document.CoordinatesForRendering.WorldToScreen(tempPoint);
                    g.DrawArc(plGoldenPen, new RectangleF(ptCenter.X - radius, ptCenter.Y - radius, radius * 2, radius * 2), 0, 360);
                }

                if (selPoly != null && nowMeasureState == MeasureType.AutoSelObject)
                {
                    foreach (Segment i in selPoly.Edges)
                    {
                        if (i is LineEdge)
                        {
                            Point ptFrom = this.mainForm.Document.CoordinatesForRendering.WorldToScreen(i.Start);
                            Point ptTo = this.mainForm.Document.CoordinatesForRendering.WorldToScreen(i.End);
                            g.DrawLine(plGoldenPen, ptFrom, ptTo);
                        }
                        else if (i is ArcEdge)
                        {
                            ArcEdge arc = (ArcEdge)i;
                            Point ptFrom = this.mainForm.Document.CoordinatesForRendering.WorldToScreen(i.Start);
                            Point ptCenter = this.mainForm.Document.CoordinatesForRendering.WorldToScreen(arc.Center);
                            double radius = GeometryMath.Distance(ptCenter, ptFrom);
                            // Angles are subtracted from 360 because screen Y grows downward. The
                            // sweep is then brought into the range 0 to 360; for example, a start
                            // angle of 350 and an end angle of 20 give a sweep of 30.
                            double angle1 = 360 - GeometryMath.AngleOfLine(i.Start, arc.Center);
                            if (angle1 >= 360)
                                angle1 = angle1 - 360;
                            double angle = 360 - GeometryMath.AngleOfLine(i.End, arc.Center);
                            if (angle >= 360)
                                angle = angle - 360;
                            double ffAngle = angle - angle1;
                            if (ffAngle < 0)
                                ffAngle = ffAngle + 360;
                            g.DrawArc(plGoldenPen, (float)(ptCenter.X - radius), (float)(ptCenter.Y - radius), (float)(2 * radius), (float)(2 * radius), (float)angle1,
                                (float)ffAngle);
                        }
                    }
                }
            }
            catch (System.Exception) { }

            abortDrawing = false;
            AppHelper.SingleInstanceMutex.ReleaseMutex();
        }

        /// <summary>
        /// Draws the measurement overlay onto the Graphics it is given. Automatic modes draw in
        /// screen space through mousecAutoMeasure. The other modes draw in world units under a
        /// translate-and-scale transform whose negative Y scale flips world Y upward. Any exception
        /// just skips the overlay for that paint.
        /// </summary>
        public void OnPaintOverlay(System.Drawing.Graphics g)
        {
            try
            {
                if (nowMeasureState == MeasureType.AutoMouse || nowMeasureState == MeasureType.AutoSelObject)
                {
                    // mousecAutoMeasure clears this flag as soon as it starts.
                    abortDrawing = true;
                    mousecAutoMeasure(g);
                }
                else
                {
                    GraphicsContainer state = g.BeginContainer();
                    g.TranslateTransform((float)this.mainForm.Document.CoordinatesForRendering.Offset.X, (float)this.mainForm.Document.CoordinatesForRendering.Offset.Y);
                    g.ScaleTransform((float)this.mainForm.Document.CoordinatesForRendering.Scale, -(float)this.mainForm.Document.CoordinatesForRendering.Scale);
                    try
                    {
                        if (this.start != AppHelper.NoMilPoint && this.end != AppHelper.NoMilPoint)
                        {
                            if (this.start != this.end)
                            {
                                g.DrawLine(plGoldenPen, this.start.ToPointF(), this.end.ToPointF());
                            }
                            else
                            {
                                // A zero-length measurement is drawn as a circle 5 world units
                                // across, centred on the point.
                                g.DrawArc(plGoldenPen, new RectangleF((float)this.start.X - 2.5f, (float)this.start.Y - 2.5f, 5, 5), 0, 360);
                            }
                            if (nowMeasureState == MeasureType.Points)
                            {
                                // Points mode also outlines the box spanned by the two points.
                                RectangleF area = GeometryMath.RectangleFromPoints(start.X, start.Y, end.X, end.Y).ToRectangleF();
                                g.DrawRectangle(plGoldenPen, area.X, area.Y, area.Width, area.Height);
                            }
                        }
                    }
                    catch { }
                    g.EndContainer(state);
                }
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Point pair stored in the Tag of report rows and candidate links, so a measurement can be
        /// restored with its original coordinates.
        /// </summary>
        private class MeasureTag
        {
            public MilPoint StartPoint;
            public MilPoint EndPoint;

            public MeasureTag(MilPoint start, MilPoint end)
            {
                this.StartPoint = start;
                this.EndPoint = end;
            }
        }

        public struct TrackMouseInfo
        {
            public int Size;
            public int Flags;
            public int TrackWindow;
            public int HoverTime;
        }
    }
}
