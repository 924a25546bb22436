/*
 * Maps between integer screen pixels and double world coordinates with one scale factor and one
 * offset, flipping the Y axis so that world Y grows upward while screen Y grows downward. The pan,
 * zoom and fit methods all change only Scale and Offset, and most of them set IsDirty so the
 * caller knows the view must be redrawn. Zooming keeps a chosen world point at the same place on
 * screen by measuring it before the scale changes and shifting Offset afterwards.
 */
using System;
using System.Drawing;

namespace Viewport
{
	public class ViewTransform
	{
		/// <summary>
		/// Set true on construction and by every zoom and pan method except PanBy; nothing here
		/// clears it.
		/// </summary>
		public bool IsDirty;

		public double Scale;

		/// <summary>
		/// Screen position of world (0,0).
		/// </summary>
		public Geometry2.MilPoint Offset;

		public CADClasses.DrawModeEnum DrawMode;

		public int ViewWidth;

		public int ViewHeight;

		public ViewTransform(int width, int height)
		{
			IsDirty = true;
			Scale = 0.5;
			Offset = Geometry2.MilPoint.Origin;
			DrawMode = CADClasses.DrawModeEnum.Filled;
			ViewWidth = width;
			ViewHeight = height;
		}

		public double ScreenToWorldX(int x)
		{
			return ((double)x - Offset.X) / Scale;
		}

		public double ScreenToWorldY(int y)
		{
			// Inverse of WorldToScreenY; the subtraction from Offset.Y undoes the Y flip.
			return (Offset.Y - (double)y) / Scale;
		}

		public double WorldToScreenX(double x)
		{
			return x * Scale + Offset.X;
		}

		public double WorldToScreenY(double y)
		{
			// World Y is subtracted, so a larger world Y lands higher on screen.
			return Offset.Y - y * Scale;
		}

		public Rectangle ToScreenRectangle(Geometry.RectangleD bounds)
		{
			return Equality.GeometryMath.RectangleFromPoints(WorldToScreenX(bounds.Left), WorldToScreenY(bounds.Top), WorldToScreenX(bounds.Right), WorldToScreenY(bounds.Bottom)).ToRectangle();
		}

		public Geometry2.MilPoint ScreenToWorld(Point screenPoint)
		{
			return new Geometry2.MilPoint(ScreenToWorldX(screenPoint.X), ScreenToWorldY(screenPoint.Y));
		}

		public Point WorldToScreen(Geometry2.MilPoint worldPoint)
		{
			// The cast truncates toward zero, so 12.9 becomes 12 and -0.5 becomes 0.
			return new Point((int)WorldToScreenX(worldPoint.X), (int)WorldToScreenY(worldPoint.Y));
		}

		public Geometry2.MilPoint ToScreenFlipped(Geometry2.MilPoint worldPoint)
		{
			// The returned Y is measured up from the bottom edge of the view rather than down from
			// the top.
			return new Geometry2.MilPoint(WorldToScreenX(worldPoint.X), (double)ViewHeight - WorldToScreenY(worldPoint.Y));
		}

		public void PanBy(Point screenPoint)
		{
			// Moves the content so that screenPoint lands on the view centre; this does not set
			// IsDirty.
			Offset.X += ViewWidth / 2 - screenPoint.X;
			Offset.Y += ViewHeight / 2 - screenPoint.Y;
		}

		public void ZoomInAt(Point screenPoint)
		{
			// Moves the point under the cursor to the centre, zooms about the centre, then shifts
			// it back, so the world point under the cursor stays put.
			Offset.X += ViewWidth / 2 - screenPoint.X;
			Offset.Y += ViewHeight / 2 - screenPoint.Y;
			ZoomIn();
			Offset.X -= ViewWidth / 2 - screenPoint.X;
			Offset.Y -= ViewHeight / 2 - screenPoint.Y;
			IsDirty = true;
		}

		public void ZoomOutAt(Point screenPoint)
		{
			Offset.X += ViewWidth / 2 - screenPoint.X;
			Offset.Y += ViewHeight / 2 - screenPoint.Y;
			ZoomOut();
			Offset.X -= ViewWidth / 2 - screenPoint.X;
			Offset.Y -= ViewHeight / 2 - screenPoint.Y;
			IsDirty = true;
		}

		public void ZoomIn()
		{
			// The limit is checked before multiplying, so 450 becomes about 585 and later calls
			// then do nothing.
			if (!(Scale > 500.0))
			{
				// Takes the world point at the view centre before scaling so that Offset can be
				// corrected to keep it centred.
				double centerX = ScreenToWorldX(ViewWidth / 2);
				double centerY = ScreenToWorldY(ViewHeight / 2);
				Scale *= 1.2999999523162842;
				Offset.X += ViewWidth / 2 - WorldToScreenX(centerX);
				Offset.Y += ViewHeight / 2 - WorldToScreenY(centerY);
				IsDirty = true;
			}
		}

		public void SetScale(double scale)
		{
			if (!(scale > 500.0))
			{
				double centerX = ScreenToWorldX(ViewWidth / 2);
				double centerY = ScreenToWorldY(ViewHeight / 2);
				Scale = scale;
				Offset.X += ViewWidth / 2 - WorldToScreenX(centerX);
				Offset.Y += ViewHeight / 2 - WorldToScreenY(centerY);
				IsDirty = true;
			}
		}

		public void ZoomOut()
		{
			if (!(Scale < 0.0010000000474974513))
			{
				double centerX = ScreenToWorldX(ViewWidth / 2);
				double centerY = ScreenToWorldY(ViewHeight / 2);
				Scale /= 1.2999999523162842;
				Offset.X += ViewWidth / 2 - WorldToScreenX(centerX);
				Offset.Y += ViewHeight / 2 - WorldToScreenY(centerY);
				IsDirty = true;
			}
		}

		public void PanLeft()
		{
			Offset.X += 100.0;
			IsDirty = true;
		}

		public void PanRight()
		{
			Offset.X -= 100.0;
			IsDirty = true;
		}

		public void PanUp()
		{
			Offset.Y += 100.0;
			IsDirty = true;
		}

		public void PanDown()
		{
			Offset.Y -= 100.0;
			IsDirty = true;
		}

		public void FitToBounds(Geometry.RectangleD bounds)
		{
			bounds = FitToAspect(bounds, ViewWidth, ViewHeight);
			// The fitted rectangle already has the view's aspect ratio, so both ratios are nearly
			// equal, and Scale is then clamped to the same range the zoom methods use.
			Scale = Math.Min(ViewWidth / bounds.Width, ViewHeight / bounds.Height);
			if (Scale > 500.0)
			{
				Scale = 500.0;
			}
			if (Scale < 0.0010000000474974513)
			{
				Scale = 0.0010000000474974513;
			}
			double left = WorldToScreenX(bounds.Left);
			double bottom = WorldToScreenY(bounds.Bottom);
			// After these shifts, bounds.Left maps to screen X 0 and bounds.Bottom to screen Y 0.
			Offset.X -= left;
			Offset.Y -= bottom;
			IsDirty = true;
		}

		private Geometry.RectangleD FitToAspect(Geometry.RectangleD bounds, int width, int height)
		{
			Geometry.RectangleD result = Geometry.RectangleD.Empty;
			double viewWidth = width;
			double viewHeight = height;
			// Grows the shorter side about its centre to match the view's ratio: bounds 100 by 50
			// in a 200 by 200 view becomes 100 by 100 with Y moved down by 25.
			if (bounds.Height / bounds.Width < viewHeight / viewWidth)
			{
				result.X = bounds.X;
				result.Width = bounds.Width;
				result.Height = bounds.Width * viewHeight / viewWidth;
				result.Y = bounds.Y + bounds.Height / 2.0 - result.Height / 2.0;
			}
			else
			{
				result.Y = bounds.Y;
				result.Height = bounds.Height;
				result.Width = result.Height * viewWidth / viewHeight;
				result.X = bounds.X + bounds.Width / 2.0 - result.Width / 2.0;
			}
			return result;
		}

		public void ZoomToBounds(Geometry.RectangleD bounds, double scale, bool center)
		{
			if (bounds != Geometry.RectangleD.Empty)
			{
				bounds = FitToAspect(bounds, ViewWidth, ViewHeight);
				// A scale of zero or below means fit to the bounds; unlike FitToBounds, this path
				// applies no clamp.
				if (scale > 0.0)
				{
					Scale = scale;
				}
				else
				{
					Scale = Math.Min(ViewWidth / bounds.Width, ViewHeight / bounds.Height);
				}
				if (center)
				{
					PanBy(WorldToScreen(bounds.GetCenter()));
				}
				else
				{
					// Places bounds.Left at screen X 0 and bounds.Bottom at screen Y 0, the same
					// result as FitToBounds.
					Offset.X = -bounds.Left * Scale;
					Offset.Y = bounds.Bottom * Scale;
				}
				IsDirty = true;
			}
		}
	}
}
