/*
 * A SplitContainer that paints its splitter bar on top of the base painting, in a look chosen by
 * VisualStyle and Orientation. Setting VisualStyle invalidates the control, so the new look is
 * drawn at once. For a bar wider than one pixel, a line is drawn on each edge and the gap between
 * them is filled with the control colour. Flat and the other style swap which edge gets the
 * highlight colour and which gets the shadow.
 */
using System.Windows.Forms;
using System.Drawing;
using GerberLanlerix.CustomControls;

namespace SplitContainerStyles
{
	class VisualSplitContainer : SplitContainer {
		/////////////////////////////////////////////////////////////////////////////
		//
		// CONTROL PROPERTIES
		//
		//
		private VisualStyles visualStyle;
		
		[System.ComponentModel.DefaultValue("VisualStyles.Flat")]
		[System.ComponentModel.Description("The visual style that will be painted on the control")]
		[System.ComponentModel.Bindable(true)]
		[System.ComponentModel.Category("SplitContainerEx")]
		public VisualStyles VisualStyle {
			get { return visualStyle; }
			set { visualStyle = value; Invalidate(); }
		}
		
		/////////////////////////////////////////////////////////////////////////////
		//
		// PROTECTED METHODS
		//
		//
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if(Orientation == Orientation.Vertical) {
				if(VisualStyle == VisualStyles.Flat) {
					// A one-pixel bar is a single shadow line just left of Panel2. For a wider bar
					// with Panel1.Right = 100 and Panel2.Left = 104, the shadow is at x 100, the
					// fill covers x 101 to 102 (width 104 - 100 - 2 = 2) and the highlight is at x
					// 103.
					if(SplitterWidth == 1)
						e.Graphics.DrawLine(new Pen(Color.FromKnownColor(KnownColor.ButtonShadow)), Panel2.Left - 1, 0, Panel2.Left - 1, Height);
					else {
						e.Graphics.DrawLine(new Pen(Color.FromKnownColor(KnownColor.ButtonHighlight)), Panel2.Left - 1, 0, Panel2.Left - 1, Height);
						e.Graphics.FillRectangle(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), Panel1.Right + 1, 0, Panel2.Left - Panel1.Right - 2, Height);
						e.Graphics.DrawLine(new Pen(Color.FromKnownColor(KnownColor.ButtonShadow)), Panel1.Right, 0, Panel1.Right, Height);
					}
				}
				else {
					// Same geometry with the colours swapped: highlight at Panel1.Right and shadow
					// at Panel2.Left - 1.
					if(SplitterWidth == 1)
						e.Graphics.DrawLine(new Pen(Color.FromKnownColor(KnownColor.ButtonShadow)), Panel2.Left - 1, 0, Panel2.Left - 1, Height);
					else {
						e.Graphics.DrawLine(new Pen(Color.FromKnownColor(KnownColor.ButtonShadow)), Panel2.Left - 1, 0, Panel2.Left - 1, Height);
						e.Graphics.FillRectangle(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), Panel1.Right + 1, 0, Panel2.Left - Panel1.Right - 2, Height);
						e.Graphics.DrawLine(new Pen(Color.FromKnownColor(KnownColor.ButtonHighlight)), Panel1.Right, 0, Panel1.Right, Height);
					}
				}
			}
			else {
				if(VisualStyle == VisualStyles.Flat) {
					if(SplitterWidth == 1)
						e.Graphics.DrawLine(new Pen(Color.FromKnownColor(KnownColor.ButtonShadow)), Panel2.Left - 1, 0, Panel2.Left - 1, Height);
					else {
						// With Panel1.Bottom = 80 and Panel2.Top = 84, a shadow line runs across
						// Panel1's width at y 81. The fill then starts at y 81 for 2 rows (84 - 80
						// - 2), and a highlight line runs across Panel2's width at y 83.
						e.Graphics.DrawLine(new Pen(Color.FromKnownColor(KnownColor.ButtonShadow)), Panel1.Left, Panel1.Bottom + 1, Panel1.Right, Panel1.Bottom + 1);
						e.Graphics.FillRectangle(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), Panel1.Left, Panel1.Bottom + 1, Panel1.Width, Panel2.Top - Panel1.Bottom - 2);
						e.Graphics.DrawLine(new Pen(Color.FromKnownColor(KnownColor.ButtonHighlight)), Panel2.Left, Panel2.Top - 1, Panel2.Right, Panel2.Top - 1);
					}
				}
				else {
					if(SplitterWidth == 1)
						e.Graphics.DrawLine(new Pen(Color.FromKnownColor(KnownColor.ButtonShadow)), Panel2.Left - 1, 0, Panel2.Left - 1, Height);
					else {
						// Colours swapped as in the vertical case.
						e.Graphics.DrawLine(new Pen(Color.FromKnownColor(KnownColor.ButtonHighlight)), Panel1.Left, Panel1.Bottom + 1, Panel1.Right, Panel1.Bottom + 1);
						e.Graphics.FillRectangle(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), Panel1.Left, Panel1.Bottom + 1, Panel1.Width, Panel2.Top - Panel1.Bottom - 2);
						e.Graphics.DrawLine(new Pen(Color.FromKnownColor(KnownColor.ButtonShadow)), Panel2.Left, Panel2.Top - 1, Panel2.Right, Panel2.Top - 1);
					}
				}
			}
		}
	}
}
