/*
 * Turns loaded drawing layers into bitmaps and keeps a screen view, a print view and a preview
 * view as separate transforms. The same pipeline builds each bitmap: clear to the key colour, draw
 * every selected layer into its own canvas, merge it in with that key colour, then add overlays,
 * selection marks, an origin marker and labels. The view, zoom and selection methods change the
 * shared transforms or the selection, then call the registered redraw handlers with both dirty
 * flags and reset those flags to false. LoadFile parses Gerber or drill files into shapes, and for
 * drill files can try many unit, zero and digit settings in search of the most plausible result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.IO;
using System.Threading;


namespace GerberViewer
{
    /// <summary>
    /// Owns the three view transforms, the layer document and the selection manager, and sends
    /// redraw requests to subscribers through RedrawHandler.
    /// </summary>
    public class BoardCanvas
	{
		// This class "controls" the camera

		public DrawingLayers.DrawingDocument Layers;
		/// <summary>
		/// Transform for the interactive screen view; all pan and zoom methods change it, and
		/// RenderPreview and GetViewRectangle read it.
		/// </summary>
		public Viewport.ViewTransform CoordinatesForRendering;
		/// <summary>
		/// Transform used only by RenderPrintImage, which sets its own scale and offset on each
		/// call to fit the board extents.
		/// </summary>
		public Viewport.ViewTransform PrintView;
		/// <summary>
		/// Transform for RenderPreviewImage, which resizes it to the requested bitmap and fits it
		/// to the given rectangle on each call.
		/// </summary>
		public Viewport.ViewTransform PreviewView;
		/// <summary>
		/// The first flag receives CoordinatesForRendering.IsDirty and the second receives
		/// PrintView.IsDirty at every call site here.
		/// </summary>
		public delegate void RedrawHandler                   (bool NeedCADRedraw, bool NeedPreviewRedraw);
		/// <summary>
		/// Multicast target of the redraw notifications; changed only through the two
		/// compare-and-swap accessors below.
		/// </summary>
		private RedrawHandler needRedraw                = null;
		    /// <summary>
		    /// Adds a handler without a lock: combine with the current value and publish with
		    /// CompareExchange, and retry if another thread replaced the field in between, so no
		    /// concurrent add or remove is lost.
		    /// </summary>
		    public void AddRedrawHandler                    (RedrawHandler value) { RedrawHandler current = this.needRedraw; RedrawHandler original; do { original = current; RedrawHandler combined = (RedrawHandler) Delegate.Combine(original, value); current = System.Threading.Interlocked.CompareExchange<RedrawHandler>(ref this.needRedraw, combined, original); } while (current != original); }
		    /// <summary>
		    /// Removes a handler with the same retry loop as AddRedrawHandler; removing a handler
		    /// that is not present leaves the list unchanged.
		    /// </summary>
		    public void RemoveRedrawHandler                    (RedrawHandler value) { RedrawHandler current = this.needRedraw; RedrawHandler original; do { original = current; RedrawHandler combined = (RedrawHandler) Delegate.Remove(original, value); current = System.Threading.Interlocked.CompareExchange<RedrawHandler>(ref this.needRedraw, combined, original); } while (current != original); }
		public App.Selection.SelectionManager Selection;
		/// <summary>
		/// When set, DrawSelectedItems draws no selection marks and only counts selected items that
		/// belong to the selected layers for the status box.
		/// </summary>
		public bool SelectionCountOnly;
		public int ZoomStep;
		public bool IsEnabled;
		public Overlays.OverlayPainter PCBAnalysis;
		/// <summary>
		/// When set, RenderPreview and RenderPreviewImage pass the view to PCBAnalysis to draw its
		/// items over the layers.
		/// </summary>
		public bool DrawOverlay;
		/// <summary>While set with MirrorMode Invert, the measure window skips the items that are not highlighted.</summary>
		public bool IsFiltered;
		public GerberLanlerix.Dialogs.MirrorType MirrorMode;
		/// <summary>
		/// CoordinatesForRendering and PreviewView both start at the screen size, and PrintView at
		/// the print size. The selection subscription at the end makes every selection change call
		/// OnSelectionChanged.
		/// </summary>
		public BoardCanvas(int width, int height, int printWidth, int printHeight)
		{
			this.IsEnabled = true;
			PCBAnalysis = new Overlays.OverlayPainter(this);
			this.CoordinatesForRendering = new Viewport.ViewTransform(width, height);
			this.PrintView = new Viewport.ViewTransform(printWidth, printHeight);
			this.PreviewView = new Viewport.ViewTransform(width, height);
			this.Layers = new DrawingLayers.DrawingDocument(this);
			this.Selection = new App.Selection.SelectionManager(this);
			this.Selection.AddSelectionChanged(new App.Selection.SelectionManager.SelectionChangedHandler(this.OnSelectionChanged));
		}
		#region Drawing
		/// <summary>
		/// Draws a scale bar with six ticks and labels near the bottom left. The target length is a
		/// third of the width, converted to real units and rounded to a round number. Example in
		/// millimetres at Scale 0.5 with width 900: 300 px gives 0.6, below 1, so it becomes 600 in
		/// the smaller unit and stays 600. That maps back to 300 px, giving ticks every 60 px
		/// labelled 0, 120 and so on up to 600.
		/// </summary>
		private void DrawScaleBar(Canvas.PixelCanvas Graph, Viewport.ViewTransform CAD, Color Clr)
		{
			// Any exception ends drawing without a message, leaving whatever was already drawn on
			// the canvas.
			try
			{
                // Ratio converts between the two unit systems: 1 when UseMillimeters is set,
                // otherwise 25.4, so the same formula serves both.
                double ratio = 1;
                if (!Utilities.AppHelper.Selection.UseMillimeters())
                {
                    ratio = 25.4;
                }
				double TotalWidth = Graph.GetWidth();
				double TotalHeight = Graph.Height;
				double Scale = CAD.Scale;
				double Len = TotalWidth/3;
				// Screen length divided by Scale and by 1000, times ratio, gives the bar length in
				// the larger display unit.
				double RealLen = Len / Scale / 1000*ratio;
				bool IsInch = true;
				int LenMulti = 1;
				// Lengths under one large unit are shown in the smaller unit: multiply by 1000 and
				// record LenMulti so the pixel length can be converted back later. IsInch then
				// selects the smaller-unit suffix.
				if (RealLen < 1)
				{
					LenMulti = 1000;
					IsInch = false;
					RealLen *= (1000);
				}
				// Rounds to the nearest 1000, 100, 10 or 5 depending on magnitude, with halves
				// rounding up. For example, 347 becomes 300 and 356 becomes 400. Values in [3,5)
				// snap to 5, [2,3) to 2, [1,2) to 1 or 2 by the half rule, and anything smaller to
				// 1.
				double RealRealLen = 0;
				if (RealLen >= 1000)
				{
					RealRealLen = (int)(RealLen / 1000) * 1000;
					if (RealLen % 1000 >= 500)
						RealRealLen += 1000;
				}
				else if (RealLen >= 100)
				{
					RealRealLen = (int)(RealLen / 100) * 100;
					if (RealLen % 100 >= 50)
						RealRealLen += 100;
				}
				else if (RealLen >= 10)
				{
					RealRealLen = (int)(RealLen / 10) * 10;
					if (RealLen % 10 >= 5)
						RealRealLen += 10;
				}
				else if (RealLen >= 5)
				{
					RealRealLen = (int)(RealLen / 5) * 5;
					if (RealLen % 5 >= 2.5)
						RealRealLen += 5;
				}
				else if (RealLen >= 3)
					RealRealLen = 5;
				else if (RealLen >= 2)
					RealRealLen = 2;
				else if (RealLen >= 1)
				{
					RealRealLen = 1;
					if (RealLen %1 >= 0.5)
						RealRealLen=2;
				}
				else RealRealLen=1;

				// Converts the rounded real length back to pixels, the reverse of the earlier
				// formula including LenMulti. It is then capped at half the canvas width, in which
				// case the labels no longer match the rounded value exactly.
				Len = (int)((RealRealLen * Scale * 1000) / ratio / LenMulti);
				if (Len > TotalWidth / 2)
				{
					Len = TotalWidth / 2;
				}
				// Startx holds the vertical position of the bar, 40 px above the bottom, and
				// starty holds its 20 px left margin; they are passed as y and x respectively.
				int startx = (int)TotalHeight - 40;
				int starty = 20;
				Pen pen = new Pen(Clr);
				SolidBrush brush = new SolidBrush(Clr);
                Graph.GetGraphics().DrawLine(pen, starty, startx, starty+(int)Len, startx);
				Font f = new Font(Resources2.StringTable.Get(59142), 8, FontStyle.Italic);
				int Sect = 5;
				SizeF stringsize = new SizeF();
				// Six ticks, i from 0 to 5, each extending 5 px above and below the bar. Labels
				// are i fifths of the rounded length, rounded to one decimal, and only the last
				// label gets a unit suffix.
				for (int i = 0; i <= Sect; i++)
				{
                    Graph.GetGraphics().DrawLine(pen, starty + (int)((i * Len / Sect)), startx + 5, (int)(starty + i * Len / Sect), startx-5);
					String strReal = Math.Round((1 * i * RealRealLen / Sect),1).ToString();
                    stringsize = Graph.GetGraphics().MeasureString(strReal, f);
                    if (!Utilities.AppHelper.Selection.UseMillimeters())
                    {
                        if (i == Sect)
                        {
                            strReal += (IsInch ? Resources2.StringTable.Get(42276) : Resources2.StringTable.Get(43940));
                        }
                    }
                    else
                    {
                        if (i == Sect)
                        {
                            strReal += (IsInch ? Resources2.StringTable.Get(59156) : Resources2.StringTable.Get(42264));
                        }
                    }
                    // Each label is centred horizontally under its tick by subtracting half its
                    // measured width, and placed 8 px below the bar.
                    Graph.GetGraphics().DrawString(strReal, f, brush, (float)(int)(starty + i * Len / Sect - stringsize.Width / 2), (float)(startx + 8));

				}
			}
			catch (System.Exception err)
			{
			}
		}
		/// <summary>
		/// Renders the board for printing: fits the current extents into the print size with a 4 px
		/// margin, draws the selected layers and selection marks plus a small cross at the world
		/// origin, then fades the result. Empty extents return a cleared canvas; any exception
		/// returns a fresh canvas of the print size.
		/// </summary>
		public Canvas.PixelCanvas RenderPrintImage()
		{
			try
			{
				Canvas.PixelCanvas oBufGraph = new Canvas.PixelCanvas(this.PrintView.ViewWidth, this.PrintView.ViewHeight);
				// The background is cleared to TextColor because MergeWithKeyColor treats that
				// colour as the key when layers are merged in.
				oBufGraph.GetGraphics().Clear(Utilities.AppHelper.TextColor);
				Rectangle rect = new Rectangle(0, 0, this.PrintView.ViewWidth, this.PrintView.ViewHeight);
			    Geometry.RectangleD GrbWdroard = this.Layers.GetExtents();
				if (GrbWdroard == Geometry.RectangleD.Empty)
				{
					return oBufGraph;
				}
				rect.Inflate(-4, -4);
				// Scale is the smaller of the two pixel-per-unit ratios, so the whole board fits.
				// Example: print size 808 by 608 shrinks to 800 by 600; a board 100 by 50 gives
				// min(8, 12) = 8.
				this.PrintView.Scale = (double)(Math.Min(rect.Width / GrbWdroard.Width, rect.Height / GrbWdroard.Height));
				double smaller_X = this.PrintView.WorldToScreenX(GrbWdroard.GetCenter().X), smaller_Y = this.PrintView.WorldToScreenY(GrbWdroard.GetCenter().Y);
                
                // Offset is adjusted, not replaced: it moves by the gap between the view centre
                // and the board centre's current screen position, so the board ends up centred.
                this.PrintView.Offset.X += this.PrintView.ViewWidth / 2 - smaller_X;
                this.PrintView.Offset.Y += this.PrintView.ViewHeight / 2 - smaller_Y;

				GraphicsContainer graph_part2 = null;
				// Each selected layer draws itself into its own canvas, which is merged into the
				// result and then disposed. Drawing order follows GetSelectedEntities.
				foreach (Object gerber in this.Layers.GetSelectedEntities())
				{
					Canvas.PixelCanvas oBufOneLayer = ((App.Shapes.Shape)gerber).Draw(this.PrintView, GrbWdroard);
					PixelProcessing.PixelFilters.MergeWithKeyColor(oBufGraph, oBufOneLayer, Utilities.AppHelper.TextColor);
					oBufOneLayer.Dispose();
				}
				this.DrawSelectedItems(GrbWdroard, oBufGraph, this.PrintView);
				Graphics tgraph = oBufGraph.GetGraphics();
				// The container isolates the world transform used for the origin cross, with Y
				// negated so world Y points up; EndContainer restores the plain pixel transform.
				graph_part2 = tgraph.BeginContainer();
				tgraph.TranslateTransform((float)this.PrintView.Offset.X, (float)this.PrintView.Offset.Y);
				tgraph.ScaleTransform((float)this.PrintView.Scale, -(float)(this.PrintView.Scale));
				// The pen width and the cross arm lengths are divided by Scale, so after scaling
				// the cross is 1 px wide and reaches 4 px on one side and 3 px on the other.
				Pen pen = new Pen(Color.White, (1.0f / (float)this.PrintView.Scale));
				float s2 = (float)this.PrintView.Scale;
				tgraph.DrawLine(pen, new PointF(4 / s2, 0), new PointF(-3 / s2, 0));
				tgraph.DrawLine(pen, new PointF(0, 4 / s2), new PointF(0, -3 / s2));
				tgraph.EndContainer(graph_part2);
				// FadeAlpha with 20 runs last, so it affects everything drawn above, including the
				// selection marks and the cross.
				PixelProcessing.PixelFilters.FadeAlpha(ref oBufGraph, 20);
				return oBufGraph;
			}
			catch
			{
				return new Canvas.PixelCanvas(PrintView.ViewWidth, PrintView.ViewHeight);
			}
		}
		/// <summary>
		/// Renders the screen view. With no selected layers, or after any exception, it returns a
		/// canvas with a centred message and the edition label instead.
		/// </summary>
		public Canvas.PixelCanvas RenderPreview()
		{
			if (Layers == null || Layers.GetSelectedNames().Count == 0)
			{
				Canvas.PixelCanvas oBufGraph = new Canvas.PixelCanvas(CoordinatesForRendering.ViewWidth, CoordinatesForRendering.ViewHeight);
				using (Graphics RGraph = oBufGraph.GetGraphics())
				{
					RGraph.Clear(Utilities.AppHelper.TextColor);
					// The centred message appears only in the Professional edition or when
					// MainWindow.IsUnregistered is false. It is drawn twice, first in dark red
					// shifted 1 px right and down, then in white, which gives a shadow.
					if (Utilities.AppHelper.ProgramType == GerberLanlerix.ProgramTypeEnum.Professional || !Utilities.AppHelper.MainWindow.IsUnregistered)
					{
						using (Font ff = new Font(Resources2.StringTable.Get(59142), 16, FontStyle.Italic))
						{
							SizeF size = oBufGraph.GetGraphics().MeasureString(Resources2.StringTable.Get(59168), ff);
							oBufGraph.GetGraphics().DrawString(Resources2.StringTable.Get(59168), ff, Brushes.DarkRed, (float)(CoordinatesForRendering.ViewWidth / 2 - (int)size.Width / 2 + 1), (float)(CoordinatesForRendering.ViewHeight / 2 - (int)size.Height / 2 + 1));
							oBufGraph.GetGraphics().DrawString(Resources2.StringTable.Get(59168), ff, Brushes.White, (float)(CoordinatesForRendering.ViewWidth / 2 - (int)size.Width / 2), (float)(CoordinatesForRendering.ViewHeight / 2 - (int)size.Height / 2));
						}
					}
					this.OutPutVersionInfo(oBufGraph);
				}
				return oBufGraph;
			}

			try
			{
                Canvas.PixelCanvas oBufGraph = new Canvas.PixelCanvas(CoordinatesForRendering.ViewWidth, CoordinatesForRendering.ViewHeight);
				using (Graphics imggraph = oBufGraph.GetGraphics())
				{
					imggraph.Clear(Utilities.AppHelper.TextColor);
					GraphicsContainer graph2;
					// The visible world rectangle is computed once and passed to every layer, the
					// overlay and the selection drawing, so each can skip what is off screen.
					Geometry.RectangleD gdisplay = this.GetViewRectangle();
					foreach (Object gerber in this.Layers.GetSelectedEntities())
					{
						Canvas.PixelCanvas oBufOneLayer = ((App.Shapes.Shape)gerber).Draw(this.CoordinatesForRendering, gdisplay);
						PixelProcessing.PixelFilters.MergeWithKeyColor(oBufGraph, oBufOneLayer, Utilities.AppHelper.TextColor);
						oBufOneLayer.Dispose();
					}
					if (this.DrawOverlay)
					{
                        this.PCBAnalysis.DrawItems(oBufGraph, gdisplay, this.CoordinatesForRendering);
					}
					this.DrawSelectedItems(gdisplay, oBufGraph, this.CoordinatesForRendering);
					// The origin marker is drawn in world space, Y flipped, with sizes divided by
					// Scale: a cross of 10 px arms and a circle 14 px across at the world origin.
					graph2 = imggraph.BeginContainer();
					imggraph.TranslateTransform((float)this.CoordinatesForRendering.Offset.X, (float)this.CoordinatesForRendering.Offset.Y);
					imggraph.ScaleTransform((float)this.CoordinatesForRendering.Scale, -(float)(this.CoordinatesForRendering.Scale));
					Pen pen = new Pen(Color.White, (1.0f / (float)this.CoordinatesForRendering.Scale));
					float s2 = (float)this.CoordinatesForRendering.Scale;
					imggraph.DrawLine(pen, new PointF(10 / s2, 0), new PointF(-10 / s2, 0));
					imggraph.DrawLine(pen, new PointF(0, 10 / s2), new PointF(0, -10 / s2));
					imggraph.DrawEllipse(pen, -7 / s2, -7 / s2, 14 / s2, 14 / s2);
					imggraph.EndContainer(graph2);
					// Only non-Professional editions get the edition label here; the empty-view
					// branch above always draws it.
					if (Utilities.AppHelper.ProgramType != GerberLanlerix.ProgramTypeEnum.Professional)
					{
							this.OutPutVersionInfo(oBufGraph);
					}
					DrawScaleBar(oBufGraph, this.CoordinatesForRendering, Color.White);
				}
				return oBufGraph;
			}
			catch
			{
				Canvas.PixelCanvas oBufGraph = new Canvas.PixelCanvas(CoordinatesForRendering.ViewWidth, CoordinatesForRendering.ViewHeight);
				using (Graphics RGraph = oBufGraph.GetGraphics())
				{
					RGraph.Clear(Utilities.AppHelper.TextColor);
					if (Utilities.AppHelper.ProgramType == GerberLanlerix.ProgramTypeEnum.Professional || !Utilities.AppHelper.MainWindow.IsUnregistered)
					{
						using (Font ff = new Font(Resources2.StringTable.Get(59142), 16, FontStyle.Italic))
						{
							SizeF size = oBufGraph.GetGraphics().MeasureString(Resources2.StringTable.Get(59168), ff);
							oBufGraph.GetGraphics().DrawString(Resources2.StringTable.Get(59168), ff, Brushes.DarkRed, (float)(CoordinatesForRendering.ViewWidth / 2 - (int)size.Width / 2 + 1), (float)(CoordinatesForRendering.ViewHeight / 2 - (int)size.Height / 2 + 1));
							oBufGraph.GetGraphics().DrawString(Resources2.StringTable.Get(59168), ff, Brushes.White, (float)(CoordinatesForRendering.ViewWidth / 2 - (int)size.Width / 2), (float)(CoordinatesForRendering.ViewHeight / 2 - (int)size.Height / 2));
						}
					}
					this.OutPutVersionInfo(oBufGraph);
				}
				return oBufGraph;
			}
		}
		/// <summary>
		/// Writes an edition-specific label at the bottom right, 20 px in from both edges, for the
		/// Professional, Demo and Standard editions; other values draw nothing. Position uses
		/// CoordinatesForRendering's size whatever the canvas size.
		/// </summary>
		private void OutPutVersionInfo(Canvas.PixelCanvas oBufGraph)
		{
			using (Font f = new Font(Resources2.StringTable.Get(59142), 12, FontStyle.Italic))
			{
				if (Utilities.AppHelper.ProgramType == GerberLanlerix.ProgramTypeEnum.Professional)
				{
					SizeF size = oBufGraph.GetGraphics().MeasureString(Resources2.StringTable.Get(41376), f);
					oBufGraph.GetGraphics().DrawString(Resources2.StringTable.Get(41376), f, Brushes.White, (float)CoordinatesForRendering.ViewWidth - (int)size.Width - 20, (float)CoordinatesForRendering.ViewHeight - (int)size.Height - 20);
				}
				else if (Utilities.AppHelper.ProgramType == GerberLanlerix.ProgramTypeEnum.Demo)
				{
					SizeF size = oBufGraph.GetGraphics().MeasureString(Resources2.StringTable.Get(59210), f);
					oBufGraph.GetGraphics().DrawString(Resources2.StringTable.Get(59210), f, Brushes.White, (float)CoordinatesForRendering.ViewWidth - (int)size.Width - 20, (float)CoordinatesForRendering.ViewHeight - (int)size.Height - 20);
				}
				else if (Utilities.AppHelper.ProgramType == GerberLanlerix.ProgramTypeEnum.Standard)
				{
					SizeF size = oBufGraph.GetGraphics().MeasureString(Resources2.StringTable.Get(59238), f);
					size = oBufGraph.GetGraphics().MeasureString(Resources2.StringTable.Get(59238), f);
					oBufGraph.GetGraphics().DrawString(Resources2.StringTable.Get(59238), f, Brushes.White, (float)CoordinatesForRendering.ViewWidth - (int)size.Width - 20, (float)CoordinatesForRendering.ViewHeight - (int)size.Height - 20);
				}
			}
		}
		/// <summary>
		/// Renders any rectangle of the board into a bitmap of the given size through PreviewView,
		/// changing PreviewView's size and fit as it goes. The key background is finally turned
		/// white, and InitWithWatermark adds an edition label and scale bar. With no selected
		/// layers, or after an exception, it returns a white canvas, showing the centred message
		/// only when InitWithWatermark is set.
		/// </summary>
		public Canvas.PixelCanvas RenderPreviewImage(int width, int height, Geometry.RectangleD gerb_display, bool InitWithWatermark)
		{
			this.PreviewView.ViewWidth = width;
			this.PreviewView.ViewHeight = height;
			if (Layers == null || Layers.SelectedCount() == 0)
			{
				Canvas.PixelCanvas oBufGraph = new Canvas.PixelCanvas(width, height);
				oBufGraph.GetGraphics().Clear(Color.White);
				if (InitWithWatermark)
				{
					Font f1 = new Font(Resources2.StringTable.Get(59142), 16, FontStyle.Italic);
					SizeF size = oBufGraph.GetGraphics().MeasureString(Resources2.StringTable.Get(59168), f1);
					oBufGraph.GetGraphics().DrawString(Resources2.StringTable.Get(59168), f1, Brushes.DarkRed, (float)(this.PreviewView.ViewWidth / 2 - (int)size.Width / 2 + 1), (float)(this.PreviewView.ViewHeight / 2 - (int)size.Height / 2 + 1));
					oBufGraph.GetGraphics().DrawString(Resources2.StringTable.Get(59168), f1, Brushes.Black, (float)(this.PreviewView.ViewWidth / 2 - (int)size.Width / 2), (float)(this.PreviewView.ViewHeight / 2 - (int)size.Height / 2));
				}
				return oBufGraph;
			}
			try
			{
				// FitToBounds runs after the size is set so the fit uses the requested width and
				// height; GetViewportRectangle then reads the world area actually shown.
				this.PreviewView.FitToBounds(gerb_display);
				Canvas.PixelCanvas oBufGraph = new Canvas.PixelCanvas(width, height);
				oBufGraph.GetGraphics().Clear(Utilities.AppHelper.TextColor);
				GraphicsContainer graph_part2 = null;
				Geometry.RectangleD display_use = this.GetViewportRectangle(this.PreviewView);
				foreach (Object gerber in this.Layers.GetSelectedEntities())
				{
					Canvas.PixelCanvas oBufOneLayer = ((App.Shapes.Shape)gerber).Draw(this.PreviewView, display_use);
					PixelProcessing.PixelFilters.MergeWithKeyColor(oBufGraph, oBufOneLayer, Utilities.AppHelper.TextColor);
					oBufOneLayer.Dispose();
				}
				if (DrawOverlay)
				{
					this.PCBAnalysis.DrawItems(oBufGraph, display_use, this.PreviewView);
				}
				this.DrawSelectedItems(display_use, oBufGraph, this.PreviewView);
				Graphics tgraph = oBufGraph.GetGraphics();
				graph_part2 = tgraph.BeginContainer();
				// The vertical translation is height minus Offset.Y, the same mapping hbMatrix
				// uses in DrawSelectedItems, rather than Offset.Y as in the other render methods.
				tgraph.TranslateTransform((float)this.PreviewView.Offset.X, (float)(height - this.PreviewView.Offset.Y));
				tgraph.ScaleTransform((float)this.PreviewView.Scale, -(float)this.PreviewView.Scale);
				Pen pen = new Pen(Utilities.AppHelper.TextColor, (1.0f / (float)this.PreviewView.Scale));
				float s2 = (float)this.PreviewView.Scale;
				tgraph.DrawLine(pen, new PointF(10 / s2, 0), new PointF(-10 / s2, 0));
				tgraph.DrawLine(pen, new PointF(0, 10 / s2), new PointF(0, -10 / s2));
				tgraph.DrawEllipse(pen, -7 / s2, -7 / s2, 14 / s2, 14 / s2);
				tgraph.EndContainer(graph_part2);
				// Runs after all drawing, so every pixel still in the key colour, the cleared
				// background among them, becomes white.
				PixelProcessing.PixelFilters.ReplaceColor(ref oBufGraph, Utilities.AppHelper.TextColor, Color.White);
				if (InitWithWatermark)
				{
					if (Utilities.AppHelper.ProgramType != GerberLanlerix.ProgramTypeEnum.Professional)
					{
						string StrVersion = Resources2.StringTable.Get(59210);
						if (Utilities.AppHelper.ProgramType == GerberLanlerix.ProgramTypeEnum.Standard)
						{
							StrVersion = Resources2.StringTable.Get(59238);
						}
						Font SFont = new Font(Resources2.StringTable.Get(59142), 10, FontStyle.Italic);
						SizeF Ssize = oBufGraph.GetGraphics().MeasureString(StrVersion, SFont);
						// Grows the label font by 2 points per pass until the text is at least a
						// fifth of the image width. Example: width 1000 starts at 10 points and
						// stops once the text reaches 200 px.
						while (Ssize.Width < width / 5)
						{
							SFont.Dispose();
							SFont = new Font(Resources2.StringTable.Get(59142), SFont.Size + 2, FontStyle.Italic);
							Ssize = oBufGraph.GetGraphics().MeasureString(StrVersion, SFont);
						}
						oBufGraph.GetGraphics().DrawString(StrVersion, SFont, Brushes.Black, oBufGraph.GetWidth() - Ssize.Width - 20, (float)oBufGraph.Height - Ssize.Height - 20);
						SFont.Dispose();
					}
					DrawScaleBar(oBufGraph, this.PreviewView, Utilities.AppHelper.TextColor);
				}
				return oBufGraph;
			}
			catch
			{
				Canvas.PixelCanvas oBufGraph = new Canvas.PixelCanvas(width, height);
				oBufGraph.GetGraphics().Clear(Color.White);
				if (InitWithWatermark)
				{
					Font f1 = new Font(Resources2.StringTable.Get(59142), 16, FontStyle.Italic);
					SizeF size = oBufGraph.GetGraphics().MeasureString(Resources2.StringTable.Get(59168), f1);
					oBufGraph.GetGraphics().DrawString(Resources2.StringTable.Get(59168), f1, Brushes.DarkRed, (float)(this.PreviewView.ViewWidth / 2 - (int)size.Width / 2 + 1), (float)(this.PreviewView.ViewHeight / 2 - (int)size.Height / 2 + 1));
					oBufGraph.GetGraphics().DrawString(Resources2.StringTable.Get(59168), f1, Brushes.Black, (float)(this.PreviewView.ViewWidth / 2 - (int)size.Width / 2), (float)(this.PreviewView.ViewHeight / 2 - (int)size.Height / 2));
				}
				return oBufGraph;
			}
		}

		/// <summary>
		/// Draws selection marks for the selected primitives inside gerb_display using view c1, and
		/// writes the selection count to the main window. The graphics state is saved first and
		/// restored at the end, after the catch, so an exception still leaves the caller's
		/// transform intact.
		/// </summary>
		public void DrawSelectedItems(Geometry.RectangleD gerb_display, Canvas.PixelCanvas oBufGraph, Viewport.ViewTransform c1)
		{
			Graphics tgraph = oBufGraph.GetGraphics();
			GraphicsContainer graph_part3 = tgraph.BeginContainer();
			try
			{
				tgraph.TranslateTransform((float)c1.Offset.X, (float)c1.Offset.Y);
				tgraph.ScaleTransform((float)c1.Scale, -(float)c1.Scale);
                // Builds a second transform for the primitives: screen offset with Y taken from
                // ViewHeight minus Offset.Y, then scale.
                Geometry.Transforms.AffineTransform hbMatrix = new Geometry.Transforms.AffineTransform();
				hbMatrix.Offset(c1.Offset.X,
					c1.ViewHeight - c1.Offset.Y, false);
				hbMatrix.Scale(c1.Scale, c1.Scale, true);
				// The hatch brush draws a small grid in BackColor on a fully transparent
				// background, so the layer colour shows between its lines.
				Brush HBRUSH = new HatchBrush(HatchStyle.SmallGrid, Utilities.AppHelper.BackColor, Color.FromArgb(0, 0, 0, 0));
				SolidBrush KBrush = new SolidBrush(Utilities.AppHelper.BackColor);
				Pen hP = new Pen(KBrush);
				int nSelected = 0;
				ArrayList SelectedObject = this.Selection.GetSelectedItems();
				bool DrawInBlock = false;
				// At Scale 0.5 or more, and when not in count-only mode, a first pass keeps only
				// items whose bounds meet the visible rectangle and draws them with the final flag
				// true. The kept list replaces SelectedObject, and DrawInBlock makes the second
				// pass skip the bounds test. At Scale 0.3 the first pass is skipped and the second
				// pass tests bounds itself.
				if (((double)c1.Scale) >= 0.5 && !this.SelectionCountOnly)
				{
					ArrayList TSelectedObject2=new ArrayList();
					foreach (Board.Primitive CobjectS in SelectedObject)
					{
						Geometry.RectangleD Rect_x = CobjectS.GetBounds();
						if (Rect_x.IntersectsWith(gerb_display))
						 {
							TSelectedObject2.Add(CobjectS);
							Color TColor = CobjectS.Layer.Owner.GetColor();
							// Items on layers coloured BackColor or white get no first-pass
							// drawing but stay in the filtered list, so the second pass still
							// draws them.
							if (TColor == Utilities.AppHelper.BackColor || TColor == Color.White)
							{
								continue;
							}
							CobjectS.DrawSelected(tgraph, oBufGraph, HBRUSH, KBrush, hP, Utilities.AppHelper.BackColor, c1, hbMatrix, true);
						}
					}
					SelectedObject=TSelectedObject2;
					DrawInBlock = true;
				}

				ArrayList MatrixObject = this.Layers.GetSelectedEntities();
				foreach (Board.Primitive CobjectS in SelectedObject)
				{
					// In count-only mode, an item counts only if its owning layer is among the
					// selected layers; items on hidden layers add to Selection.Count but not to
					// nSelected.
					if (this.SelectionCountOnly)
					{
						if (MatrixObject.Contains(CobjectS.Layer.Owner))
						{
							nSelected += 1;
						}
					}
					else
					{
						if (!DrawInBlock)
						{
							Geometry.RectangleD Rect_x = CobjectS.GetBounds();
							if (!Rect_x.IntersectsWith(gerb_display))
							{
								continue;
							}
						}
						CobjectS.DrawSelected(tgraph, oBufGraph, HBRUSH, KBrush, hP, Utilities.AppHelper.BackColor, c1, hbMatrix, false);
					}
				}
				if (this.SelectionCountOnly)
				{
                    // The status shows the total selection count, a text from the string table,
                    // the count on the selected layers, and another text.
                    Utilities.AppHelper.MainWindow.SelectedCountBox.Text = this.Selection.Count.ToString() + Resources2.StringTable.Get(32888) + nSelected + Resources2.StringTable.Get(1502);
				}
				else
				{
                    Utilities.AppHelper.MainWindow.SelectedCountBox.Text = this.Selection.Count.ToString();
				}
			}
			catch (System.Exception err)
			{
			}
			tgraph.EndContainer(graph_part3);
		}
		/// <summary>
		/// Loads one file into a new shape and registers it with Layers, returning null on a
		/// missing source, a parse failure or an unsupported format. Log is replaced with the
		/// parser's own log, so the caller loses what its builder held before. Drill formats with
		/// AutoDetect set try many settings, each with a fresh shape and parser.
		/// </summary>
		public App.Shapes.Shape LoadFile(CamFileFormats.CamFileLoader file, ref StringBuilder log)
		{
			// A file passes if it has in-memory content or its path exists; either way it is
			// parsed from FileContent when that is non-null.
			if (file == null || (file.FileContent == null && !File.Exists(file.FilePath)))
			{
				log.AppendLine(Resources2.StringTable.Get(59302));
				return null;
			}
			if (file.FileName.Length == 0)
			{
				file.FileName = Path.GetFileName(file.FilePath);
			}
			if (file.Settings.Format == InputFilter.FormatTypes.Gerber274x)
			{
				App.Shapes.Shape gerber = new App.Shapes.Shape(file.FileName, this.Layers, file.FilePath, file.Settings.GetTimeSpan());
				GerberImport.GerberParser FilterGer = null;
				if (file.FileContent == null)
				{
					FilterGer = new GerberImport.GerberParser(file.Settings, file.FilePath, gerber);
				}
				else
				{
					FilterGer = new GerberImport.GerberParser(file.Settings, file.FileName, file.FileContent, gerber);
				}
				log = FilterGer.Log;
				if (FilterGer.IsLoaded)
				{
					// AddEntity's return value becomes the shape's Label, which GetItemsByLayer
					// later uses as a key.
					gerber.Label = this.Layers.AddEntity(file.FileName, gerber);
					return gerber;
				}
				else
				{
					return null;
				}
			}
			if (file.Settings.Format == InputFilter.FormatTypes.Excellon1)
			{
				App.Shapes.Shape gerber = null;
				DrawingImport.DrawingLoader FilterDrillf1 = null;
				// When layers already exist, their extents give two reference boxes: upleft,
				// enlarged by 0.2 of the width and height, and downright, shrunk by 0.25. A drill
				// candidate that lies within upleft and covers downright is taken as matching the
				// board.
				Geometry.RectangleD largest = Geometry.RectangleD.Empty;
				Geometry.RectangleD upleft = Geometry.RectangleD.Empty;
				Geometry.RectangleD downright = Geometry.RectangleD.Empty;
				bool SelectAreaDef = false;
				if (this.Layers.Count() > 0)
				{
					SelectAreaDef = true;
					largest = this.Layers.GetExtents();
					if (largest == Geometry.RectangleD.Empty)
						SelectAreaDef = false;
					else
					{
						upleft = largest;
						upleft.Inflate(largest.Width * 0.2, largest.Height * 0.2);
						downright = largest;
						downright.Inflate(-largest.Width * 0.25, -largest.Height * 0.25);
					}
				}
				if (!file.Settings.AutoDetect)
				{
					gerber = new App.Shapes.Shape(file.FileName, this.Layers, file.FilePath, file.Settings.GetTimeSpan());
					FilterDrillf1 = null;
					if (file.FileContent == null)
					{
						FilterDrillf1 = new DrawingImport.DrawingLoader(file.Settings, file.FilePath, gerber);
					}
					else
					{
						FilterDrillf1 = new DrawingImport.DrawingLoader(file.Settings, file.FileName, file.FileContent, gerber);
					}
					log = FilterDrillf1.Log;
				}
				else
				{
					App.Shapes.Shape HBlast = null;
					App.Shapes.Shape InBlast = null;
					App.Shapes.Shape MixBlast = null;
					int nMixMax=0;
					bool Perfact = false;
					InputFilter.unit_t BackupUnit = file.Settings.Unit;
					// Tries up to 3 units × 3 zero modes × 10 digit formats. The first pass of
					// each loop keeps whatever file.Settings currently holds, so only the very
					// first try uses the caller's values. Later first passes reuse what the
					// previous pass left. Settings change in place and keep the last combination
					// tried.
					for(int i=0;i<3;i++)
					{
						if(Perfact)
							break;
						bool Terminal=false;
						// The unit pass for inches, or for millimetres, is skipped when the
						// original unit already was that one.
						if(i!=0)
						{
							if(i==1)
							{
                                if (BackupUnit == InputFilter.unit_t.INCH)
									continue;
								file.Settings.Unit=InputFilter.unit_t.INCH;
							}
							else if(i==2)
							{
                                if (BackupUnit == InputFilter.unit_t.MM)
									continue;
								file.Settings.Unit=InputFilter.unit_t.MM;
							}
						}
						for (int j = 0; j < 3; j++)
						{
							if(Perfact || Terminal)
								break;
							if (j != 0)
							{
								if (j == 1)
								{
									file.Settings.OmitZeros = InputFilter.omit_zeros_t.LEADING;
								}
								else if (j == 2)
								{
									file.Settings.OmitZeros = InputFilter.omit_zeros_t.TRAILING;
								}
								else if (j == 3)
								{
									file.Settings.OmitZeros = InputFilter.omit_zeros_t.EXPLICIT;
								}
							}
							// Digit formats tried after the current one, as integer.fraction: 3.3,
							// 2.4, 3.5, 4.4, 5.3, 2.3, 1.3, 1.4 and 4.6.
							for (int k = 0; k < 10; k++)
							{
                                if (Perfact || Terminal)
									break;
								if (k != 0)
								{
									if (k == 1)
									{
										file.Settings.Digits.IntegerDigits = 3;
										file.Settings.Digits.FractionDigits = 3;
									}
									else if (k == 2)
									{
										file.Settings.Digits.IntegerDigits = 2;
										file.Settings.Digits.FractionDigits = 4;
									}
									else if (k == 3)
									{
										file.Settings.Digits.IntegerDigits = 3;
										file.Settings.Digits.FractionDigits = 5;
									}
									else if (k == 4)
									{
										file.Settings.Digits.IntegerDigits = 4;
										file.Settings.Digits.FractionDigits = 4;
									}
									else if (k == 5)
									{
										file.Settings.Digits.IntegerDigits = 5;
										file.Settings.Digits.FractionDigits = 3;
									}
									else if (k == 6)
									{
										file.Settings.Digits.IntegerDigits = 2;
										file.Settings.Digits.FractionDigits = 3;
									}
									else if (k == 7)
									{
										file.Settings.Digits.IntegerDigits = 1;
										file.Settings.Digits.FractionDigits = 3;
									}
									else if (k == 8)
									{
										file.Settings.Digits.IntegerDigits = 1;
										file.Settings.Digits.FractionDigits = 4;
									}
									else if (k == 9)
									{
										file.Settings.Digits.IntegerDigits = 4;
										file.Settings.Digits.FractionDigits = 6;
									}
								}
								gerber = new App.Shapes.Shape(file.FileName, this.Layers, file.FilePath, file.Settings.GetTimeSpan());
								FilterDrillf1 = null;
								if (file.FileContent == null)
								{
									FilterDrillf1 = new DrawingImport.DrawingLoader(file.Settings, file.FilePath, gerber);
								}
								else
								{
									FilterDrillf1 = new DrawingImport.DrawingLoader(file.Settings, file.FileName, file.FileContent, gerber);
								}
								log = FilterDrillf1.Log;
								
								// HBlast keeps the first candidate parsed, the last resort when no
								// other rule picks one.
								if (HBlast == null)
								{
									HBlast = gerber;
								}
								// Rejects a format whose total digits are fewer than the longest
								// number the loader saw. Example: 2.4 allows 6 digits, so a file
								// with a 7-digit number skips it.
								if (FilterDrillf1.MaxDigitCount > 0 && FilterDrillf1.MaxDigitCount > file.Settings.Digits.IntegerDigits + file.Settings.Digits.FractionDigits)
								{
									continue;
								}
								// Also rejects LEADING when the loader reports HasLeadingPoint
								// without HasTrailingPoint, and TRAILING in the reverse case.
								if (FilterDrillf1.HasLeadingPoint && !FilterDrillf1.HasTrailingPoint && file.Settings.OmitZeros == InputFilter.omit_zeros_t.LEADING)
								{
									continue;
								}
								else if (!FilterDrillf1.HasLeadingPoint && FilterDrillf1.HasTrailingPoint && file.Settings.OmitZeros == InputFilter.omit_zeros_t.TRAILING)
								{
									continue;
								}

								// Tools of size exactly 1 are set aside as edgenumber. Others
								// whose size times 25.4 is under 75 or over 15000 add to
								// normalnumber; for example, size 0.002 gives 0.0508 and is
								// counted.
								int normalnumber = 0;
								int edgenumber = 0;
								foreach (SymbolShapes.SymbolBase symbol in gerber.Group.Observer.Symbols.Values)
								{
									if (symbol.Size == 1)
									{
										edgenumber++;
										continue;
									}
									if (symbol.Size * 25.4 < 75)
									{
										normalnumber++;
									}
									else if (symbol.Size * 25.4 > 15000)
									{
										normalnumber++;
									}
								}
								// If every non-edge tool is counted, and there is at least one,
								// Terminal stops the remaining zero and digit tries for this unit
								// and moves on to the next unit.
								if (normalnumber > 0 && normalnumber >= gerber.Group.Observer.Symbols.Count-edgenumber)
								{
									Terminal = true;
									continue;
								}

								Geometry.RectangleD currentSize = gerber.GetBounds();
								// Without reference boxes, MixBlast keeps the candidate with the
								// fewest counted tools; on a tie the newer one wins only if its
								// bounds area is larger.
								if (!SelectAreaDef)
								{
									if (MixBlast == null)
									{
										MixBlast = gerber;
										nMixMax = normalnumber;
									}
									else
									{
										if (normalnumber > nMixMax)
											continue;
										else if (normalnumber == nMixMax && currentSize.Area() <= MixBlast.GetBounds().Area())
											continue;
										else
										{
											MixBlast = gerber;
											nMixMax = normalnumber;
										}
									}
								}
								else
								{									
									// With reference boxes, a candidate inside upleft that also
									// covers downright ends the whole search. Inside upleft but
									// not covering, the largest such area becomes InBlast. Outside
									// upleft yet smaller in both width and height, the largest
									// area becomes MixBlast.
									if (upleft.Contains(currentSize))
									{
										if (currentSize.Contains(downright))
										{
											Perfact = true;
										}
										else if (InBlast == null)
										{
											InBlast = gerber;
										}
										else if (currentSize.Area() > InBlast.GetBounds().Area())
										{
											InBlast = gerber;
										}
									}
									else if (currentSize.Width < upleft.Width && currentSize.Height < upleft.Height)
									{
										if (MixBlast == null)
										{
											MixBlast = gerber;
										}
										else if (currentSize.Area() > MixBlast.GetBounds().Area())
										{
											MixBlast = gerber;
										}
									}
								}
							}
						}
					}
					
					// When the search ended early, the candidate that ended it is kept; otherwise
					// the order of preference is InBlast, then MixBlast, then HBlast.
					if (!Perfact)
					{
						if (InBlast != null)
						{
							gerber = InBlast;
						}
						else if (MixBlast != null)
						{
							gerber = MixBlast;
						}
						else
						{
							gerber = HBlast;
						}
					}
				}
				// The success check reads the loader created last in the search, whichever
				// candidate was picked.
				if (FilterDrillf1.Loaded)
				{
					gerber.Label = this.Layers.AddEntity(file.FileName, gerber);
					return gerber;
				}
				else
				{
					return null;
				}
			}
			else if (file.Settings.Format == InputFilter.FormatTypes.Excellon2 || file.Settings.Format == InputFilter.FormatTypes.Milling)
			{
				App.Shapes.Shape gerber = null;
				Excellon.ExcellonReader FilterDrillf2 = null;
				Geometry.RectangleD largest = Geometry.RectangleD.Empty;
				Geometry.RectangleD upleft = Geometry.RectangleD.Empty;
				Geometry.RectangleD downright = Geometry.RectangleD.Empty;
				bool SelectAreaDef = false;
				if (this.Layers.Count() > 0)
				{
					SelectAreaDef = true;
					largest = this.Layers.GetExtents();
					if (largest == Geometry.RectangleD.Empty)
						SelectAreaDef = false;
					else
					{
						upleft = largest;
						upleft.Inflate(largest.Width * 0.2, largest.Height * 0.2);
						downright = largest;
						downright.Inflate(-largest.Width * 0.25, -largest.Height * 0.25);
					}
				}
				if (!file.Settings.AutoDetect)
				{
					gerber = new App.Shapes.Shape(file.FileName, this.Layers, file.FilePath, file.Settings.GetTimeSpan());
					FilterDrillf2 = null;
					if (file.FileContent == null)
					{
						FilterDrillf2 = new Excellon.ExcellonReader(file.Settings, file.FilePath, gerber);
					}
					else
					{
						FilterDrillf2 = new Excellon.ExcellonReader(file.Settings, file.FileName, file.FileContent, gerber);
					}
					log = FilterDrillf2.Log;
				}
				else
				{
					App.Shapes.Shape HBlast = null;
					App.Shapes.Shape InBlast = null;
					App.Shapes.Shape MixBlast = null;
					int nMixMax = 0;
					bool Perfact = false;
					InputFilter.unit_t BackupUnit = file.Settings.Unit;
					for (int i = 0; i < 3; i++)
					{
						if (Perfact)
							break;
						bool Terminal = false;
						if (i != 0)
						{
							if (i == 1)
							{
                                if (BackupUnit == InputFilter.unit_t.INCH)
									continue;
								file.Settings.Unit = InputFilter.unit_t.INCH;
							}
							else if (i == 2)
							{
                                if (BackupUnit == InputFilter.unit_t.MM)
									continue;
								file.Settings.Unit = InputFilter.unit_t.MM;
							}
						}
						for (int j = 0; j < 3; j++)
						{
							if (Perfact || Terminal)
								break;
							if (j != 0)
							{
								if (j == 1)
								{
									file.Settings.OmitZeros = InputFilter.omit_zeros_t.LEADING;
								}
								else if (j == 2)
								{
									file.Settings.OmitZeros = InputFilter.omit_zeros_t.TRAILING;
								}
								else if (j == 3)
								{
									file.Settings.OmitZeros = InputFilter.omit_zeros_t.EXPLICIT;
								}
							}
							for (int k = 0; k < 10; k++)
							{
								if (Perfact || Terminal)
									break;
								if (k != 0)
								{
									if (k == 1)
									{
										file.Settings.Digits.IntegerDigits = 3;
										file.Settings.Digits.FractionDigits = 3;
									}
									else if (k == 2)
									{
										file.Settings.Digits.IntegerDigits = 2;
										file.Settings.Digits.FractionDigits = 4;
									}
									else if (k == 3)
									{
										file.Settings.Digits.IntegerDigits = 3;
										file.Settings.Digits.FractionDigits = 5;
									}
									else if (k == 4)
									{
										file.Settings.Digits.IntegerDigits = 4;
										file.Settings.Digits.FractionDigits = 4;
									}
									else if (k == 5)
									{
										file.Settings.Digits.IntegerDigits = 5;
										file.Settings.Digits.FractionDigits = 3;
									}
									else if (k == 6)
									{
										file.Settings.Digits.IntegerDigits = 2;
										file.Settings.Digits.FractionDigits = 3;
									}
									else if (k == 7)
									{
										file.Settings.Digits.IntegerDigits = 1;
										file.Settings.Digits.FractionDigits = 3;
									}
									else if (k == 8)
									{
										file.Settings.Digits.IntegerDigits = 1;
										file.Settings.Digits.FractionDigits = 4;
									}
									else if (k == 9)
									{
										file.Settings.Digits.IntegerDigits = 4;
										file.Settings.Digits.FractionDigits = 6;
									}
								}
								gerber = new App.Shapes.Shape(file.FileName, this.Layers, file.FilePath, file.Settings.GetTimeSpan());
								FilterDrillf2 = null;
								if (file.FileContent == null)
								{
									FilterDrillf2 = new Excellon.ExcellonReader(file.Settings, file.FilePath, gerber);
								}
								else
								{
									FilterDrillf2 = new Excellon.ExcellonReader(file.Settings, file.FileName, file.FileContent, gerber);
								}
								log = FilterDrillf2.Log;

								if (HBlast == null)
								{
									HBlast = gerber;
								}
								if (FilterDrillf2.MaxDecimals > 0 && FilterDrillf2.MaxDecimals > file.Settings.Digits.IntegerDigits + file.Settings.Digits.FractionDigits)
								{
									continue;
								}
								if (FilterDrillf2.HasDecimalPoint && !FilterDrillf2.HasTrailingPoint && file.Settings.OmitZeros == InputFilter.omit_zeros_t.LEADING)
								{
									continue;
								}
								else if (!FilterDrillf2.HasDecimalPoint && FilterDrillf2.HasTrailingPoint && file.Settings.OmitZeros == InputFilter.omit_zeros_t.TRAILING)
								{
									continue;
								}

								int normalnumber = 0;
								int edgenumber = 0;
								foreach (SymbolShapes.SymbolBase symbol in gerber.Group.Observer.Symbols.Values)
								{
									if (System.Math.Round(symbol.Size,3) == 1)
									{
										edgenumber++;
										continue;
									}
									if (symbol.Size * 25.4 < 75)
									{
										normalnumber++;
									}
									else if (symbol.Size * 25.4 > 15000)
									{
										normalnumber++;
									}
								}
								if (normalnumber > 0 && normalnumber >= gerber.Group.Observer.Symbols.Count - edgenumber)
								{
									Terminal = true;
									continue;
								}

								Geometry.RectangleD currentSize = gerber.GetBounds();
								if (!SelectAreaDef)
								{
									if (MixBlast == null)
									{
										MixBlast = gerber;
										nMixMax = normalnumber;
									}
									else
									{
										// Here a tie on the counted tools keeps the older
										// candidate when that count is zero or less, and otherwise
										// only a larger bounds area replaces it.
										if (normalnumber > nMixMax)
											continue;
										else if (normalnumber == nMixMax && (nMixMax <= 0 || currentSize.Area() <= MixBlast.GetBounds().Area()))
											continue;
										else
										{
											MixBlast = gerber;
											nMixMax = normalnumber;
										}
									}
								}
								else
								{
									if (upleft.Contains(currentSize))
									{
										if (currentSize.Contains(downright))
										{
											Perfact = true;
										}
										else if (InBlast == null)
										{
											InBlast = gerber;
										}
										else if (currentSize.Area() > InBlast.GetBounds().Area())
										{
											InBlast = gerber;
										}
									}
									else if (currentSize.Width < upleft.Width && currentSize.Height < upleft.Height)
									{
										if (MixBlast == null)
										{
											MixBlast = gerber;
										}
										else if (currentSize.Area() > MixBlast.GetBounds().Area())
										{
											MixBlast = gerber;
										}
									}
								}
							}
						}
					}

					if (!Perfact)
					{
						if (InBlast != null)
						{
							gerber = InBlast;
						}
						else if (MixBlast != null)
						{
							gerber = MixBlast;
						}
						else
						{
							gerber = HBlast;
						}
					}
				}
				if (FilterDrillf2.IsLoaded)
				{
					gerber.Label = this.Layers.AddEntity(file.FileName, gerber);
					return gerber;
				}
				else
				{
					return null;
				}
			}
			// Other types
			return null;
		}
		#endregion
		/// <summary>
		/// Pans the screen view by a screen offset and passes the view's own dirty flags to the
		/// handlers. Every view method below follows this pattern: change CoordinatesForRendering,
		/// notify if CallBack is set and handlers exist, then clear both flags.
		/// </summary>
		public void PanView(Point p, bool CallBack)
		{
			this.CoordinatesForRendering.PanBy(p);
			if (CallBack && this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
		/// <summary>
		/// Pans by the screen position of world point p, and forces both dirty flags before
		/// notifying so handlers always redraw.
		/// </summary>
		public void ZoomToBounds(Geometry2.MilPoint p, bool CallBack)
		{
            this.CoordinatesForRendering.PanBy(
				this.CoordinatesForRendering.WorldToScreen(p));
			if (CallBack && this.needRedraw != null)
			{
				this.CoordinatesForRendering.IsDirty = PrintView.IsDirty = true;
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
		public void ZoomInAt(Point p, bool CallBack)
		{
			this.CoordinatesForRendering.ZoomInAt(p);
			if (CallBack && this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				this.CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
		public void ZoomOutAt(Point p, bool CallBack)
		{
			this.CoordinatesForRendering.ZoomOutAt(p);
			if (CallBack && this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
		/// <summary>
		/// Does nothing once Scale exceeds 500, which caps zooming in.
		/// </summary>
		public void ZoomIn(bool CallBack)
		{
			if (this.CoordinatesForRendering.Scale > 500)
				return;
			this.CoordinatesForRendering.ZoomIn(); 
			if (CallBack && this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
        public void ZoomOut(bool CallBack)
        {
            // Does nothing once Scale is below 0.001, which caps zooming out.
            if (this.CoordinatesForRendering.Scale < 0.001f)
                return;
            this.CoordinatesForRendering.ZoomOut();
            if (CallBack && this.needRedraw != null)
            {
                this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
                CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
            }
        }
		public void SetZoom(double Scale, bool CallBack)
		{
			// Scales below 0.001 are ignored, the same floor ZoomOut uses.
			if (Scale < 0.001f)
				return;
			this.CoordinatesForRendering.SetScale(Scale);
			if (CallBack && this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				this.CoordinatesForRendering.IsDirty = this.PrintView.IsDirty = false;
			}
		}
		/// <summary>
		/// Calls the transform's PanLeft step and then notifies like the other view methods.
		/// </summary>
		public void ZoomToFit(bool CallBack)
		{
			this.CoordinatesForRendering.PanLeft();
			if (CallBack && this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
		/// <summary>
		/// Calls the transform's PanRight step and then notifies.
		/// </summary>
		public void ResetZoom(bool CallBack)
		{
			this.CoordinatesForRendering.PanRight();
			if (CallBack && this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
		/// <summary>
		/// Calls the transform's PanUp step and then notifies.
		/// </summary>
		public void ZoomToPreviousView(bool CallBack)
		{
			this.CoordinatesForRendering.PanUp();
			if (CallBack && this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);	
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
		/// <summary>
		/// Calls the transform's PanDown step and then notifies.
		/// </summary>
		public void ZoomToNextView(bool CallBack)
		{
			this.CoordinatesForRendering.PanDown();
			if (CallBack && this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
		/// <summary>
		/// Fits the screen view to all layer extents enlarged by 2 percent of their width and
		/// height, so edge features are not clipped; for example, 100 by 50 grows by 2 and 1.
		/// </summary>
		public void ZoomBoardOut(bool CallBack)
		{
			if (Layers == null)
				return;

			Geometry.RectangleD RealLimit = Layers.GetExtents();
			RealLimit.Inflate(RealLimit.Width * 0.02, RealLimit.Height * 0.02);
			CoordinatesForRendering.FitToBounds(RealLimit);
			if (CallBack && this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
		public void ZoomToRect(Geometry.RectangleD p, bool CallBack)
		{
			this.CoordinatesForRendering.FitToBounds(p);
			if (CallBack && this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
		/// <summary>
		/// The preview view copies the draw mode, so both views render with the same mode; the
		/// screen view is marked dirty so handlers redraw even if the mode was unchanged.
		/// </summary>
		public void SetDrawMode(CADClasses.DrawModeEnum drawMode, bool CallBack)
		{
			this.CoordinatesForRendering.DrawMode = drawMode;
			this.PreviewView.DrawMode = this.CoordinatesForRendering.DrawMode;
			this.CoordinatesForRendering.IsDirty = true;
			if (CallBack && this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
		/// <summary>
		/// Maps screen corner (0,0) and (ViewWidth, ViewHeight) to world coordinates; the top
		/// screen edge gives the upper world Y because the Y axis is flipped.
		/// </summary>
		public Geometry.RectangleD GetViewRectangle()
		{
			double legacyXLEFT = this.CoordinatesForRendering.ScreenToWorldX(0);
			double legacyYUP = this.CoordinatesForRendering.ScreenToWorldY(0);
			double legacyXRIGHT = this.CoordinatesForRendering.ScreenToWorldX(this.CoordinatesForRendering.ViewWidth);
			double legacyYLOW = this.CoordinatesForRendering.ScreenToWorldY(this.CoordinatesForRendering.ViewHeight);
			return Equality.GeometryMath.RectangleFromPoints(legacyXLEFT, legacyYUP, legacyXRIGHT, legacyYLOW); 
		}
		/// <summary>
		/// Same corner mapping as GetViewRectangle for any transform; RenderPreviewImage uses it
		/// with PreviewView.
		/// </summary>
		public Geometry.RectangleD GetViewportRectangle(Viewport.ViewTransform cadobject)
		{
			double legacyXLEFT = cadobject.ScreenToWorldX(0);
			double legacyYUP = cadobject.ScreenToWorldY(0);
			double legacyXRIGHT = cadobject.ScreenToWorldX(cadobject.ViewWidth);
			double legacyYLOW = cadobject.ScreenToWorldY(cadobject.ViewHeight);
			return Equality.GeometryMath.RectangleFromPoints(legacyXLEFT, legacyYUP, legacyXRIGHT, legacyYLOW); 
		}
		/// <summary>
		/// Keeps the same world area visible across a resize: the area is captured before the sizes
		/// change and refitted after. ZoomToRect runs without callback, so handlers receive one
		/// notification with both flags forced true.
		/// </summary>
		public void SetViewSizes(int width, int height, int NewSizeX, int NewSizeY)
		{
			Geometry.RectangleD orin_area = this.GetViewRectangle();
			this.CoordinatesForRendering.ViewWidth = width;
			this.CoordinatesForRendering.ViewHeight = height;
			this.PrintView.ViewWidth = NewSizeX;
			this.PrintView.ViewHeight = NewSizeY;
			this.ZoomToRect(orin_area, false);
			this.CoordinatesForRendering.IsDirty = this.PrintView.IsDirty = true;
			if (this.needRedraw != null)
			{
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
		}
		#region PickUp
		/// <summary>
		/// Hit-tests point p on each selected layer and maps each layer's Label to its hit
		/// primitive, at most one per layer. Hashtable.Add throws if two layers share a label.
		/// </summary>
		public Hashtable GetItemsByLayer(Geometry2.MilPoint p, bool includeAllGerbers)
		{
			Hashtable ElementList = new Hashtable();
			foreach (App.Shapes.Shape gerber in this.Layers.GetSelectedEntities())
			{
				Board.Primitive PolygonA7Select = gerber.HitTest(p, includeAllGerbers);
				if (PolygonA7Select != null)
				{
					ElementList.Add(gerber.Label, PolygonA7Select);
				}
			}
			return ElementList;
		}
		/// <summary>
		/// Collects all unselected items first, then clears and selects them. Collecting after the
		/// clear would find every item unselected. Selection of items on layers that are not
		/// selected is cleared too.
		/// </summary>
		public void InvertSelection()
		{
			ArrayList SelectedObject = new ArrayList();
			foreach (App.Shapes.Shape gerber in this.Layers.GetSelectedEntities())
			{
				foreach (Board.Primitive CADObject in gerber.Group.Selectables)
				{
					if (!CADObject.IsSelected)
					{
						SelectedObject.Add(CADObject);
					}
				}
			}
            Utilities.AppHelper.MainWindow.SelectionInfoBox.Text = "";
			this.Selection.ClearSelection(false);
			foreach (Board.Primitive CADObj in SelectedObject)
			{
				CADObj.Select(false);
			}
            Utilities.AppHelper.MainWindow.SelectedCountBox.Text = this.Selection.Count.ToString();
			this.CoordinatesForRendering.IsDirty = PrintView.IsDirty = true;
			this.OnSelectionChanged();
		}
		/// <summary>
		/// Without Shift or Ctrl, the rectangle replaces the selection; with either one, its hits
		/// are added. In replace mode with no direct hits, previously selected items are kept if
		/// the rectangle fully contains them or, unless IsModified is set, if their polygon meets
		/// it. Errors on single items are skipped.
		/// </summary>
		public void SelectInRectangle(Geometry.RectangleD p)
		{
			try
			{
				ArrayList SelectedObject = new ArrayList();
                if (!Utilities.AppHelper.IsShiftDown && !Utilities.AppHelper.IsCtrlDown)
				{
					SelectedObject = this.Selection.GetSelectedItems();
					this.Selection.ClearSelection(false);
				}
				foreach (App.Shapes.Shape gerber in this.Layers.GetSelectedEntities())
				{
					gerber.SelectInPolygon(p, true);
				}
                if (!Utilities.AppHelper.IsShiftDown && !Utilities.AppHelper.IsCtrlDown)
				{
					if (this.Selection.Count == 0)
					{
						Geometry.Shapes.ShapePath gPath = new Geometry.Shapes.ShapePath();
						gPath.AddRectangle(p);
						Geometry2.MilPoint InstancePoint = Geometry2.MilPoint.Origin;
						foreach (Board.Primitive CobjectS in SelectedObject)
						{
							if (CobjectS.IntersectsWith(p))
							{
								try
								{
									if (p.Contains(CobjectS.Bounds))
									{
										CobjectS.Select(false);
									}
									else if (!Utilities.AppHelper.IsModified && PolygonOps.PolygonOperations.FindIntersection(gPath, CobjectS.getPolygon(), ref InstancePoint, false))
									{
										CobjectS.Select(false);
									}
								}
								catch (System.Exception err)
								{
								}
							}
						}
					}
				}
                Utilities.AppHelper.MainWindow.SelectedCountBox.Text = this.Selection.Count.ToString();
                // With exactly one selected item, the info box shows its short text and keeps the
                // item in Tag; otherwise the box is cleared.
                if (this.Selection.Count == 1)
                {
                    Utilities.AppHelper.MainWindow.SelectionInfoBox.Text = this.Selection.GetSelectedAt(0).ToShortString();
                    Utilities.AppHelper.MainWindow.SelectionInfoBox.Tag = this.Selection.GetSelectedAt(0);
                }
                else
                {
                    Utilities.AppHelper.MainWindow.SelectionInfoBox.Text = "";
                }
				this.CoordinatesForRendering.IsDirty = PrintView.IsDirty = true;
				this.OnSelectionChanged();
			}
			catch (System.Exception err)
			{
			}
		}
		/// <summary>
		/// Click selection. Without modifiers, repeated clicks over the same overlapping items
		/// cycle through them one by one. With Shift or Ctrl, the smallest item under the point is
		/// toggled and the rest of the previous selection kept. With no hits, previously selected
		/// items under the point are selected again before either rule.
		/// </summary>
		public void SelectAtPoint(Geometry2.MilPoint p)
		{
			try
			{
				ArrayList SelectedObject = this.Selection.GetSelectedItems();
				this.Selection.ClearSelection(false);
				foreach (App.Shapes.Shape gerber in this.Layers.GetSelectedEntities())
				{
					gerber.SelectAtPoint(p, true);
				}
                if (!Utilities.AppHelper.IsShiftDown && !Utilities.AppHelper.IsCtrlDown)
				{
					if (this.Selection.Count == 0)
					{
						foreach (Board.Primitive CobjectS in SelectedObject)
						{
							if (CobjectS.PointInObject(p))
							{
								CobjectS.Select(false);
							}
						}
					}
					// Cycling works when the hit list matches the stored Items in order; Revision
					// then advances and wraps at Count. Example with hits A, B, C: the first click
					// selects A, the next ones B, then C, and the fourth wraps Revision 3 to 0 and
					// selects A again.
					if (this.Selection.Count > 1)
					{
						if (this.SameItems(this.Selection.GetSelectedItems(), this.Selection.Items))
						{
                            this.Selection.Revision = this.Selection.Revision + 1;
                            if (this.Selection.Revision == this.Selection.Count)
                                this.Selection.Revision = 0;
							this.Selection.Items = this.Selection.GetSelectedItems();
							this.Selection.ClearSelection(false);
							((Board.Primitive)this.Selection.Items[this.Selection.Revision]).Select(false);
						}
						else
						{
							this.Selection.Revision = 0;
							this.Selection.Items = this.Selection.GetSelectedItems();
							Board.Primitive CADCAD = this.Selection.GetSelectedAt(0);
							this.Selection.ClearSelection(false);
							CADCAD.Select(false);
						}
					}
					else
					{
                        this.Selection.Revision = 0;
                        this.Selection.Items = this.Selection.GetSelectedItems();
					}
				}
				else
				{
					if (this.Selection.Count == 0)
					{
						foreach (Board.Primitive CobjectS in SelectedObject)
						{
							if (CobjectS.PointInObject(p))
							{
								CobjectS.Select(false);
							}
						}
					}
					{
						// Picks the hit with the smallest bounds area, the first one on ties.
						// Already selected before the click, it is dropped from the kept list,
						// which deselects it; otherwise it is added.
						Board.Primitive MinCAD = null;
						double MinSize = 0;
						foreach (Board.Primitive CADObj in this.Selection.GetSelectedItems())
						{
							if (MinCAD == null)
							{
								MinCAD = CADObj;
								MinSize = MinCAD.GetBounds().Width * MinCAD.GetBounds().Height;
							}
							else
							{
								double newsize = CADObj.GetBounds().Width * CADObj.GetBounds().Height;
								if (newsize < MinSize)
								{
									MinSize = newsize;
									MinCAD = CADObj;
								}
							}
						}
						this.Selection.ClearSelection(false);
						if (MinCAD != null)
						{
							if (SelectedObject.IndexOf(MinCAD) >= 0)
							{
								SelectedObject.Remove(MinCAD);
							}
							else
							{
								MinCAD.Select(false);
							}
						}
						foreach (Board.Primitive CADObj in SelectedObject)
						{
							CADObj.Select(false);
						}
					}
				}
                if (this.Selection.Count == 1)
                {
                    Utilities.AppHelper.MainWindow.SelectionInfoBox.Text = this.Selection.GetSelectedAt(0).ToShortString();
                    Utilities.AppHelper.MainWindow.SelectionInfoBox.Tag = this.Selection.GetSelectedAt(0);
                }
                else
                {
                    Utilities.AppHelper.MainWindow.SelectionInfoBox.Text = "";
                }
				this.CoordinatesForRendering.IsDirty = PrintView.IsDirty = true;
				this.OnSelectionChanged();
			}
			catch (System.Exception err)
			{
			}
		}
		/// <summary>
		/// Area selection: the first selected layer with a hit becomes the current layer, and every
		/// item on that layer sharing the hit's AreaIndex gets selected. Items with AreaIndex -1
		/// fall back to a single smallest-item pick. With Shift or Ctrl, the previous selection is
		/// kept, and an area already wholly selected is deselected.
		/// </summary>
		public void CycleSelectionAtPoint(Geometry2.MilPoint p)
		{
			try
			{
				bool NotWithSelect = (!Utilities.AppHelper.IsShiftDown && !Utilities.AppHelper.IsCtrlDown);
				App.Shapes.Shape onlyGerber = null;
				ArrayList SelectedObject = this.Selection.GetSelectedItems();
				this.Selection.ClearSelection(false);
				foreach (App.Shapes.Shape gerber in this.Layers.GetSelectedEntities())
				{
					// Holds the layer where the loop stopped: the one with the hit, or the last
					// selected layer when none had one.
					onlyGerber = gerber;
					onlyGerber.SelectAtPoint(new Geometry2.MilPoint(p.X, p.Y), true);
					if (this.Selection.Count > 0)
					{
						Highlighting.ObjectHighlighter.SetCurrentLayer(onlyGerber.Label, true);
						break;
					}
				}
				if (this.Selection.Count == 0)
				{
					foreach (Board.Primitive CobjectS in SelectedObject)
					{
						if (CobjectS.PointInObject(p))
						{
							Highlighting.ObjectHighlighter.SetCurrentLayer(CobjectS.Layer.Owner.Label, true);
							CobjectS.Select(false);
							break;
						}
					}
				}
				if (this.Selection.Count > 0)
				{
					int SelectedArea = this.Selection.GetSelectedAt(0).AreaIndex;
					// AreaIndex -1 means the hit is not in an area: several hits reduce to the
					// smallest, toggled against the previous selection, and a single hit with a
					// modifier that was already selected is deselected. The method then returns
					// early.
					if (SelectedArea == -1)
					{
						if (this.Selection.Count > 1)
						{
							Board.Primitive MinCAD = null;
							double MinSize = Double.MaxValue;
							foreach (Board.Primitive CADObj in this.Selection.GetSelectedItems())
							{
								double newsize = CADObj.GetBounds().Width * CADObj.GetBounds().Height;
								if (newsize < MinSize)
								{
									MinCAD = CADObj;
									MinSize = newsize;
								}
							}
							if (MinCAD != null)
							{
								this.Selection.ClearSelection(false);
								if (SelectedObject.Contains(MinCAD))
								{
									SelectedObject.Remove(MinCAD);
								}
								else
								{
									MinCAD.Select(false);
								}
							}
						}
						else
						{
							Board.Primitive CADObj = this.Selection.GetSelectedAt(0);
							if (!NotWithSelect && SelectedObject.Contains(CADObj))
							{
								SelectedObject.Remove(CADObj);
								CADObj.Deselect(false);
							}
						}
                        Utilities.AppHelper.MainWindow.SelectionInfoBox.Text = Resources2.StringTable.Get(59346);
						if (!NotWithSelect)
						{
							foreach (Board.Primitive CADObj in SelectedObject)
							{
								CADObj.Select(false);
							}
						}
						this.CoordinatesForRendering.IsDirty = PrintView.IsDirty = true;
						this.OnSelectionChanged();
						return;
					}
					this.Selection.ClearSelection(false);
					foreach (Board.Primitive CADObj in onlyGerber.Group.Selectables)
					{
						if (CADObj.AreaIndex == SelectedArea)
						{ 
							CADObj.Select(false);
						}
					}
				}
				if (this.Selection.Count > 0)
				{
					Utilities.AppHelper.MainWindow.SelectionInfoBox.Text = this.Selection.GetSelectedAt(0).AreaIndex.ToString();
                    Utilities.AppHelper.MainWindow.SelectionInfoBox.Tag = this.Selection.GetSelectedAt(0);
				}
				// Count_same is true when every newly selected item was already in the previous
				// selection. Example: previous {A, B, C} and area {A, B} gives true, so with a
				// modifier A and B are deselected, leaving C.
				bool count_same = true;
				if (SelectedObject.Count < this.Selection.Count)
					count_same = false;
				else
				{
					Hashtable this_result = new Hashtable();
					foreach (Board.Primitive CADObj in SelectedObject)
						this_result.Add(CADObj, true);
					foreach (Board.Primitive CADObj in this.Selection.GetSelectedItems())
					{
						if (!this_result.ContainsKey(CADObj))
						{
							count_same = false;
							break;
						}
					}
					this_result.Clear();
				}
				ArrayList TempSelect = this.Selection.GetSelectedItems();
				if (!NotWithSelect)
				{
					foreach (Board.Primitive CADObj in SelectedObject)
						CADObj.Select(false);
				}
				if (!NotWithSelect && count_same)
				{
					foreach (Board.Primitive CADObj in TempSelect)
						CADObj.Deselect(false);
				}
				this.CoordinatesForRendering.IsDirty = PrintView.IsDirty = true;
				this.OnSelectionChanged();
			}
			catch (System.Exception err)
			{
			}
		}
		/// <summary>
		/// Collects every hit at p on all selected layers and returns the one with the smallest
		/// bounds area, the first on ties. Returns null when nothing is hit or an exception occurs.
		/// </summary>
		public Board.Primitive FindSmallestItemAt(Geometry2.MilPoint p, bool includeAllGerbers)
		{
			try
			{
				ArrayList ALLSub = new ArrayList();
				foreach (App.Shapes.Shape gerber in this.Layers.GetSelectedEntities())
				{
					ALLSub.AddRange(gerber.HitTestAll(p, includeAllGerbers));
				}
				Board.Primitive MinCAD = null;
				double MinSize = 0;
				foreach (Board.Primitive CADObj in ALLSub)
				{
					if (MinCAD == null)
					{
						MinCAD = CADObj;
						MinSize = MinCAD.GetBounds().Width * MinCAD.GetBounds().Height;
					}
					else
					{
						double newsize = CADObj.GetBounds().Width * CADObj.GetBounds().Height;
						if (newsize < MinSize)
						{
							MinSize = newsize;
							MinCAD = CADObj;
						}
					}
				}
				return (MinCAD);
			}
			catch (System.Exception err)
			{
			}
			return null;
		}
		#endregion
		#region Private Void
		/// <summary>
		/// Order-sensitive comparison by reference, since ArrayList holds objects and != on object
		/// compares references; the same items in another order give false.
		/// </summary>
		public bool SameItems(ArrayList R1, ArrayList R2)
		{
			if(R1.Count!=R2.Count)
				return false;
			for(int i=0; i<R1.Count; i++)
			{
				if(R1[i]!=R2[i])
					return false;
			}
			return true;
		}
		/// <summary>
		/// Forces both dirty flags and notifies handlers, refreshes the selection list window if it
		/// is open and visible, then updates the info box. For zero items it shows a string-table
		/// text and clears Tag; for more than one it is blanked. For exactly one it is left to the
		/// caller.
		/// </summary>
		private void OnSelectionChanged()
		{
			if (this.needRedraw != null)
			{
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = true;
				this.needRedraw(CoordinatesForRendering.IsDirty, this.PrintView.IsDirty);
				CoordinatesForRendering.IsDirty = PrintView.IsDirty = false;
			}
            if (Utilities.AppHelper.MainWindow.SelectionListForm != null && !Utilities.AppHelper.MainWindow.SelectionListForm.IsDisposed && Utilities.AppHelper.MainWindow.SelectionListForm.Visible)
			{
                Utilities.AppHelper.MainWindow.SelectionListForm.Refresh();
			}
			if (this.Selection.Count == 0)
			{
                Utilities.AppHelper.MainWindow.SelectionInfoBox.Text = Resources2.StringTable.Get(24722);
                Utilities.AppHelper.MainWindow.SelectionInfoBox.Tag = null;
			}
			if (this.Selection.Count > 1)
			{
                Utilities.AppHelper.MainWindow.SelectionInfoBox.Text = "";
			}
		}
		#endregion
	}

}
