/*
 * Draws information overlays for selected board primitives, on screen through DrawItems or onto a
 * print Graphics through PrintItems. Both walk the canvas's selected entities and keep the
 * primitives that pass the selection filter, overlap the export window and have their info toggle
 * on. Each primitive that survives is handed to its own DrawInfo with a gold brush and a gray pen.
 */
using GerberViewer;
using App.Shapes;
using Canvas;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Board;
using App.Schematic.Graphics;
using CadGeometry;
using Cad.PadSymbols;
using Geometry;
using Viewport;

namespace Overlays
{
	public class OverlayPainter
	{
		private BoardCanvas canvas;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public OverlayPainter(BoardCanvas canvas)
		{
			this.canvas = canvas;
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DrawItems(PixelCanvas target, RectangleD exportDisplayWindow, ViewTransform options)
		{
			// With all three toggles off ShouldDrawInfo can never pass, so nothing is allocated or
			// drawn.
			if (!Utilities.AppHelper.Selection.ShowLineInfo && !Utilities.AppHelper.Selection.ShowPadInfo && !Utilities.AppHelper.Selection.ShowSurfaceInfo)
			{
				return;
			}
			bool selectedOnly = this.canvas.SelectionCountOnly;
			SolidBrush brush = new SolidBrush(Color.Gold);
			Pen pen = new Pen(Color.Gray, 0.0001f);
			Graphics graphics = target.GetGraphics();
			// The container confines the translate and mirrored scale below, and EndContainer
			// restores the target's previous transform.
			GraphicsContainer container = graphics.BeginContainer();
			try
			{
				graphics.TranslateTransform((float)options.Offset.X, (float)options.Offset.Y);
				// The negative Y factor mirrors the vertical axis, so larger board Y values are
				// drawn higher up.
				graphics.ScaleTransform((float)options.Scale, -(float)options.Scale);
				foreach (object obj in this.canvas.Layers.GetSelectedEntities())
				{
					foreach (Primitive primitive in ((Shape)obj).Group.Selectables)
					{
						if (!this.canvas.SelectionCountOnly || primitive.IsSelected)
						{
							if (primitive.Bounds.IntersectsWith(exportDisplayWindow) && this.ShouldDrawInfo(primitive))
							{
								primitive.DrawInfo(graphics, brush, pen, options, false);
							}
						}
					}
					// With SelectionCountOnly false, only the first selected entity is visited.
					// With it true, every entity is visited, but only its primitives marked
					// IsSelected are drawn.
					if (!selectedOnly)
					{
						break;
					}
				}
			}
			catch (Exception)
			{
			}
			graphics.EndContainer(container);
			brush.Dispose();
			pen.Dispose();
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PrintItems(Graphics graphics, RectangleD exportDisplayWindow, ViewTransform options)
		{
			if (!Utilities.AppHelper.Selection.ShowLineInfo && !Utilities.AppHelper.Selection.ShowPadInfo && !Utilities.AppHelper.Selection.ShowSurfaceInfo)
			{
				return;
			}
			bool selectedOnly = this.canvas.SelectionCountOnly;
			SolidBrush brush = new SolidBrush(Color.Gold);
			Pen pen = new Pen(Color.Gray, 0.0001f);
			try
			{
				foreach (object obj in this.canvas.Layers.GetSelectedEntities())
				{
					foreach (Primitive primitive in ((Shape)obj).Group.Selectables)
					{
						if (!this.canvas.SelectionCountOnly || primitive.IsSelected)
						{
							if (primitive.Bounds.IntersectsWith(exportDisplayWindow) && this.ShouldDrawInfo(primitive))
							{
								// Passing true marks this as print output. Unlike DrawItems, no
								// transform is applied here, so the caller's Graphics is used as
								// it stands.
								primitive.DrawInfo(graphics, brush, pen, options, true);
							}
						}
					}
					if (!selectedOnly)
					{
						break;
					}
				}
			}
			catch (Exception)
			{
			}
			brush.Dispose();
			pen.Dispose();
		}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ShouldDrawInfo(Primitive primitive)
		{
			// Each primitive type is paired with its own toggle, and any other type is never
			// drawn.
			return primitive is SchematicLine && Utilities.AppHelper.Selection.ShowLineInfo || primitive is PadSymbol && Utilities.AppHelper.Selection.ShowPadInfo || primitive is SurfaceShape && Utilities.AppHelper.Selection.ShowSurfaceInfo;
		}
	}
}
