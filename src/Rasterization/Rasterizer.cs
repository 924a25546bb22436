/*
 * Static routines that draw lines, thick lines, circles and arcs straight into a PixelCanvas
 * through its SetPixel, so coordinates use its bottom-up rows and off-canvas pixels are dropped
 * there. Thin lines use a DDA stepper, with DrawLine clipping in x through ClipLine first. Thick
 * lines fill a quadrilateral row by row using intersectRect. Circles run a midpoint decision
 * variable that hands octant offsets to FillCircleSpans or PlotCirclePoints, and arcs step through
 * whole degrees, building on these. Rotate and NegateX change a point in place.
 */
using System;
using System.Linq;
using System.Drawing;
using Canvas;
using Geometry;
using Geometry.Transforms;

namespace Rasterization
{
    public class Rasterizer
    {
		#region Members
		private const double DegreesToRadians = 0.017444444444444446;
		#endregion

		#region Construction / Destruction
		public Rasterizer()
		{
		}		
		#endregion

		#region Methods
		/// <summary>
		/// Finds where edge (x0,y0)-(x1,y1) crosses row sy; false when both ends lie strictly on
		/// one side or the edge is a single point. It steps along the longer axis: for (0,0)-(10,5)
		/// and sy 2, xSteps is 10, vX 1 and vY 0.5, so 2/0.5 = 4 steps give x 4. A horizontal edge
		/// lying on sy returns x0.
		/// </summary>
		private static bool intersectRect(int x0, int y0, int x1, int y1, int sy, ref int intersectPointX)
		{
			if (((y0 < sy) && (y1 < sy)) || ((y0 > sy) && (y1 > sy)))
			{
				return false;
			}

			int xSteps = Math.Abs(x1 - x0);
			if( Math.Abs(y1 - y0) > xSteps )
			{
				xSteps = Math.Abs(y1 - y0);						
			}
			if( xSteps == 0)
			{
				return false;
			}

			double vX = (double)(x1 - x0)/(double)(xSteps);
			double vY = (double)(y1 - y0)/(double)(xSteps);

			double tempX = x0;
			double tempY = y0;
			double interpolatedYIndex = 0;
			if (vY != 0)
			{
				interpolatedYIndex = Math.Abs((int)(sy - tempY)/vY);
			}

			intersectPointX = (int)(tempX + interpolatedYIndex*vX);

			return true;
		}
		
		/// <summary>
		/// Thickness 1 or less falls back to DrawDdaLine. Otherwise the corners are the endpoints
		/// shifted by plus or minus half the thickness along the unit normal, truncated to int.
		/// Each row between the lowest and highest corner fills between the smallest and largest
		/// edge crossing. For (0,0)-(10,0) at thickness 4 the offset is (0,2), corners are (0,±2)
		/// and (10,±2), rows clamp to 0..2, and each row fills x 0 to 10.
		/// </summary>
		public static void DrawThickLine( PixelCanvas bit, double x0, double y0, double x1, double y1, double lineThickness, Color c)
		{
			if( lineThickness <= 1.0 )
			{
				DrawDdaLine(bit, (int)x0, (int)y0, (int)x1, (int)y1, c);
				return;
			}

			double deltaY = y1-y0;
			double deltaX = x1-x0;
			double length = (double)(Math.Sqrt(deltaX*deltaX + deltaY*deltaY));

			double xOffset = -(deltaY/length)*(lineThickness/2.0);
			double yOffset = (deltaX/length)*(lineThickness/2.0);

			double x0LeftOffset = -xOffset;
			double y0LeftOffset = -yOffset;
			double x0RightOffset = xOffset;
			double y0RightOffset = yOffset;

			double x1LeftOffset = -xOffset;
			double y1LeftOffset = -yOffset;
			double x1RightOffset = xOffset;
			double y1RightOffset = yOffset;

			int x0LeftSideIndex = (int)(x0 + x0LeftOffset);
			int y0LeftSideIndex = (int)(y0 + y0LeftOffset);
			int x0RightSideIndex = (int)(x0 + x0RightOffset);
			int y0RightSideIndex = (int)(y0 + y0RightOffset);

			int x1LeftSideIndex = (int)(x1 + x1LeftOffset);
			int y1LeftSideIndex = (int)(y1 + y1LeftOffset);
			int x1RightSideIndex = (int)(x1 + x1RightOffset);
			int y1RightSideIndex = (int)(y1 + y1RightOffset);

			// Rows clamp to 0..Height and columns to 0..width; a row of Height or column of width
			// reaches SetPixel, which drops it.
			int yBottomIndex = Math.Min(Math.Min(y0LeftSideIndex, y0RightSideIndex), Math.Min(y1LeftSideIndex, y1RightSideIndex));
			int yTopIndex = Math.Max(Math.Max(y0LeftSideIndex, y0RightSideIndex), Math.Max(y1LeftSideIndex, y1RightSideIndex));

			int intersectPointX = 0;

			if (yBottomIndex < 0)
			{
				yBottomIndex = 0;
			}

			if (yTopIndex > bit.Height)
			{
				yTopIndex = bit.Height;
			}

			for (int yScan = yBottomIndex; yScan <= yTopIndex; yScan++)
			{
				bool noIntersect = true;
				// intersectRight collects the smallest crossing and intersectLeft the largest; the
				// four calls walk the corners in order around the quadrilateral.
				int intersectRight = int.MaxValue;
				int intersectLeft = int.MinValue;

				if (intersectRect(x0LeftSideIndex, y0LeftSideIndex, x0RightSideIndex, y0RightSideIndex, yScan, ref intersectPointX))
				{
					noIntersect = false;
					if (intersectPointX < intersectRight)
					{
						intersectRight = intersectPointX;
					}

					if (intersectPointX > intersectLeft)
					{
						intersectLeft = intersectPointX;
					}
				}
				if (intersectRect(x0RightSideIndex, y0RightSideIndex, x1RightSideIndex, y1RightSideIndex, yScan, ref intersectPointX))
				{
					noIntersect = false;
					if (intersectPointX < intersectRight)
					{
						intersectRight = intersectPointX;
					}

					if (intersectPointX > intersectLeft)
					{
						intersectLeft = intersectPointX;
					}
				}
				if (intersectRect(x1RightSideIndex, y1RightSideIndex, x1LeftSideIndex, y1LeftSideIndex, yScan, ref intersectPointX))
				{
					noIntersect = false;
					if (intersectPointX < intersectRight)
					{
						intersectRight = intersectPointX;
					}

					if (intersectPointX > intersectLeft)
					{
						intersectLeft = intersectPointX;
					}
				}
				if (intersectRect(x1LeftSideIndex, y1LeftSideIndex, x0LeftSideIndex, y0LeftSideIndex, yScan, ref intersectPointX))
				{
					noIntersect = false;
					if (intersectPointX < intersectRight)
					{
						intersectRight = intersectPointX;
					}

					if (intersectPointX > intersectLeft)
					{
						intersectLeft = intersectPointX;
					}
				}

				if (!noIntersect)
				{
					if (intersectRight < 0)
					{
						intersectRight = 0;
					}

					if (intersectLeft > bit.GetWidth())
					{
						intersectLeft = bit.GetWidth();
					}

					for (int xInside = intersectRight; xInside <= intersectLeft; xInside++)
					{
						if (xInside <= bit.GetWidth() && xInside >= 0 && yScan >= 0 && yScan <= bit.Height)
						{
							bit.SetPixel(xInside, yScan, c);
						}
					}
				}
			}
		}

		/// <summary>
		/// Orders the endpoints so x0 &lt;= x1, then moves an endpoint left of x 0 or right of the
		/// width onto that vertical edge. Only x is clipped; rows off the canvas are dropped by
		/// SetPixel.
		/// </summary>
		private static void ClipLine(PixelCanvas pView, ref double x0, ref double y0, ref double x1, ref double y1)
		{				
			if (x0 > x1)
			{
				double x = x0;
				double y = y0;					
				x0 = x1;
				y0 = y1;
				x1 = x;
				y1 = y;
			}
			
			if(x0 < 0)
			{					
				Geometry2.MilPoint ipPoint = Equality.GeometryMath.LineIntersection(
					new Geometry2.MilPoint(x0,y0),
					new Geometry2.MilPoint(x1, y1),
						new Geometry2.MilPoint(0, 0),
						new Geometry2.MilPoint(0, pView.Height), false);
				if(ipPoint == Utilities.AppHelper.NoMilPoint)
				{
					Console.WriteLine(Resources2.StringTable.Get(18630));
				}
				x0 = ipPoint.X;
				y0 = ipPoint.Y;
			}

			if(x1 > pView.GetWidth())
			{
				Geometry2.MilPoint ipPoint = Equality.GeometryMath.LineIntersection(
					new Geometry2.MilPoint(x0,y0),
					new Geometry2.MilPoint(x1, y1),
						new Geometry2.MilPoint(pView.GetWidth(), pView.Height),
						new Geometry2.MilPoint(pView.GetWidth(), 0), false);
				if(ipPoint == Utilities.AppHelper.NoMilPoint)
				{
					Console.WriteLine(Resources2.StringTable.Get(18658));
				}
				x1 = ipPoint.X;
				y1 = ipPoint.Y;
			}
		}

		/// <summary>
		/// Skips segments wholly beyond one edge, clips in x, then takes max(|dx|,|dy|) steps from
		/// the start pixel's centre. For (0,0)-(3,1): 3 steps, dx 1, dy 1/3, centres (0.5,0.5),
		/// (1.5,0.83), (2.5,1.17) give pixels (0,0), (1,0), (2,1); the end pixel is not plotted.
		/// Equal endpoints give 0 steps and draw nothing.
		/// </summary>
		public static void DrawLine(PixelCanvas bit, double x0, double y0, double x1, double y1, Color c)
		{
			if (x0 < 0 && x1 < 0) {return;} if (x0 > bit.GetWidth() && x1 > bit.GetWidth()) { return; }
			if (y0 < 0 && y1 < 0) {return;} if (y0 > bit.Height && y1 > bit.Height) { return; }

			ClipLine(bit, ref x0, ref y0, ref x1, ref y1);

			int idx0, idy0, idx1, idy1;
			idx0 = (int)x0;
			idy0 = (int)y0;
			idx1 = (int)x1;
			idy1 = (int)y1;

			uint i;
			int xstep = Math.Abs(idx1 - idx0); ;
			if (Math.Abs(idy1 - idy0) > xstep)
				xstep = Math.Abs(idy1 - idy0);

			double dx = (double)(idx1 - idx0) / (double)(xstep);
			double dy = (double)(idy1 - idy0) / (double)(xstep);

			double cx, cy;
			cx = idx0 + 0.5;
			cy = idy0 + 0.5;

			for (i = 1; i <= xstep; ++i)
			{
				try
				{
					bit.SetPixel((int)cx, (int)cy, c);
					cx += dx;
					cy += dy;
				}
				catch(Exception exc)
				{
					Console.WriteLine(exc.ToString());
				}
			}
		}

		/// <summary>
		/// Same stepping as DrawLine on integer endpoints, without rejection or clipping.
		/// </summary>
		public static void DrawDdaLine( PixelCanvas bit, int x1, int y1, int x2, int y2, Color c)
		{			
			int xstep = Math.Abs(x2 - x1);
			if( Math.Abs(y2 - y1) > xstep ) 
			{ 
				xstep = Math.Abs(y2-y1); 
			}			

			double dx = (double)(x2 - x1)/(double)xstep;
			double dy = (double)(y2- y1)/(double)xstep;

			double cx, cy;
			cx = (double)x1 + 0.5;
			cy = (double)y1 + 0.5;

			for (uint i=1; i<=xstep; ++i)
			{
				try
				{
					bit.SetPixel((int)cx, (int)cy, c);
					cx += dx;
					cy += dy;
				}
				catch(Exception exc)
				{
					Console.WriteLine(exc.ToString());
				}
			}
		}

		/// <summary>
		/// FillCircle passes the octant offsets as centerX and centerY and the circle centre as
		/// width and height. Each loop makes one pass, drawing spans at rows height±centerY
		/// reaching width±centerX and at rows height±centerX reaching width±centerY, the four
		/// chords of the eight symmetric octants.
		/// </summary>
		public static void FillCircleSpans(PixelCanvas bit, double centerX, double centerY, double width, double height, Color c)
		{
			double x0 = centerX;
			double y0 = centerY;

			double x1 = centerX+1;
			double y1 = centerY+1;

			try
			{
				for (double y = x0; y < x1; y += 1.0d)
				{
					DrawLine(bit, (y + width), centerY + height, width - y, centerY + height, c);
					DrawLine(bit, (y + width), height - centerY, width - y, height - centerY, c);					
				}
				
				for (double x = y0; x < y1; x += 1.0d)
				{
					DrawLine(bit, (x + width), (centerX + height), width - x, (centerX + height), c);
					DrawLine(bit, (x + width), (height - centerX), width - x, (height - centerX), c);					
				}
			}
			catch(Exception exc)
			{
				Console.WriteLine(exc.ToString());
			}
		}

		/// <summary>
		/// Same argument roles as FillCircleSpans, but plots only the eight symmetric points.
		/// </summary>
		public static void PlotCirclePoints(PixelCanvas bit, int centerX, int centerY, int width, int height, Color c)
		{
			int x0 = centerX;
			int y0 = centerY;

			int x1 = centerX + 1;
			int y1 = centerY + 1;
		
			try
			{
				for (int y = x0; y < x1; ++y)
				{
					bit.SetPixel(y + width, centerY + height, c);
					bit.SetPixel(y + width, height - centerY, c);
					bit.SetPixel(width - y, height - centerY, c);
					bit.SetPixel(width - y, centerY + height, c);
				}
				
				for (int x = y0; x < y1; ++x)
				{
					bit.SetPixel(x + width, (centerX + height), c);
					bit.SetPixel(x + width, (height - centerX), c);
					bit.SetPixel(width - x, (height - centerX), c);
					bit.SetPixel(width - x, (centerX + height), c);
				}	
			}
			catch(Exception exc)
			{
				Console.WriteLine(exc.ToString());
			}
		}


		/// <summary>
		/// Midpoint circle: x starts at the radius and cde at 3 - 2r; a negative cde keeps x,
		/// otherwise x drops by one. For radius 3, i 0 fills offsets (0,3) and cde becomes 3; i 1
		/// fills (1,3), cde becomes 5 and x becomes 2; the loop ends at i 2 and the call after it
		/// fills (2,2). Radius 0 draws nothing.
		/// </summary>
		public static void FillCircle( PixelCanvas bit, int centreX, int centreY, int radius, Color c)
		{	
			int i;  
			int rad = radius;
			int x = rad;
			int cde = 3 - 2*rad;
			for (i = 0; i < x; ++i)
			{ 
				FillCircleSpans(bit, i, x, centreX, centreY, c);
				if (cde < 0)
				{
					cde = cde + 4*i + 6;
				}
				else
				{
					cde = cde + 4*(i-x) + 10;
					x = x - 1;
				}		
			}
			i = x;
			if (x > 0) FillCircleSpans(bit, i, x, centreX, centreY, c);
		}

		/// <summary>
		/// Double-valued FillCircle that returns at once when the circle's bounding square lies
		/// wholly off the canvas.
		/// </summary>
		public static void FillCircleBounded( PixelCanvas bit, double centreX, double centreY, double radius, Color c)
		{	
			if(centreX+radius<0 || centreY+radius<0 || centreX-radius>bit.GetWidth() || centreY-radius>bit.Height)
				return;

			double i;  
			double rad = radius;
			double x = rad;
			double cde = 3.0 - 2.0*rad;
			for (i = 0.0; i < x; i+=1.0)
			{
				FillCircleSpans(bit, i, x, centreX, centreY, c);
				if (cde < 0.0)
				{
					cde = cde + 4.0*i + 6.0;
				}
				else
				{
					cde = cde + 4.0*(i-x) + 10.0;
					x = x - 1.0;
				}				
			}
			i = x;
			if (x > 0.0) FillCircleSpans(bit, i, x, centreX, centreY, c);
		}

		/// <summary>
		/// Same stepping as FillCircle, plotting points, with no extra call after the loop.
		/// </summary>
		public static void OutlineCircle( PixelCanvas bit, int centreX, int centreY, int radius, Color c)
		{	
			int i;  
			int x = radius;
			int cde = 3 - 2*radius;
			for (i = 0; i < x; ++i)
			{ 
				PlotCirclePoints(bit, i, x, centreX, centreY, c);
				if (cde < 0)
				{
					cde = cde + 4*i + 6;
				}
				else
				{
					cde = cde + 4*(i-x) + 10;
					x = x - 1;
				}		
			}
		}

		/// <summary>
		/// Keeps the decision variable in doubles but truncates offsets and centre to int for
		/// plotting.
		/// </summary>
		public static void OutlineCircleDouble( PixelCanvas bit, double centreX, double centreY, double radius, Color c)
		{	
			double i;  
			double x = radius;
			double cde = 3.0 - 2.0*radius;
			for (i = 0.0; i < x; i+=1.0)
			{
				PlotCirclePoints(bit, (int)i, (int)x, (int)centreX, (int)centreY, c);
				if (cde < 0.0)
				{
					cde = cde + 4.0*i + 6.0;
				}
				else
				{
					cde = cde + 4.0*(i-x) + 10.0;
					x = x - 1.0;
				}				
			}
		}

		/// <summary>
		/// Plots one point per whole degree from startAngle up to, not including,
		/// startAngle+sweepAngle. A negative sweep with a non-negative start is turned around:
		/// start 90, sweep -30 becomes start 60, sweep 30, covering 60..89. A negative sweep with a
		/// negative start leaves the loop empty.
		/// </summary>
		public static void DrawArc( PixelCanvas bit, int centreX, int centreY, int radius, int startAngle, int sweepAngle, Color c)
		{
			if( sweepAngle < 0 && startAngle >= 0)
			{
				sweepAngle = Math.Abs(sweepAngle);
				startAngle -= sweepAngle;
			}

			int pointX, pointY;
			for (int angle = startAngle; angle < startAngle+sweepAngle; ++angle)
			{
				pointX = (int)(centreX + (radius*Math.Cos(angle*DegreesToRadians)));
				pointY = (int)(centreY + (radius*Math.Sin(angle*DegreesToRadians)));

				bit.SetPixel(pointX, pointY, c);
			}
		}

		/// <summary>
		/// The first point sits at the exact start angle, then one at each whole degree from
		/// (int)startAngle+1 while below the end: start 10.5, sweep 3 visits 11, 12 and 13, so the
		/// last segment stops short of 13.5.
		/// </summary>
		public static void DrawArcSegments( PixelCanvas bit, double centreX, double centreY, double radius, double startAngle, double sweepAngle, Color c)
		{
			if(sweepAngle<0 && startAngle>=0)
			{
				sweepAngle = Math.Abs(sweepAngle);
				startAngle -= sweepAngle;
			}
		
			double xStart = centreX+(radius*Math.Cos(startAngle*DegreesToRadians));
			double yStart = centreY+(radius*Math.Sin(startAngle*DegreesToRadians));

			
			
			for (int i = (int)startAngle+1; i < startAngle+sweepAngle; ++i)
			{ 
				double xStop = centreX+(radius*Math.Cos(i*DegreesToRadians));
				double yStop = centreY+(radius*Math.Sin(i*DegreesToRadians));
				
				DrawLine(bit, xStart, yStart, xStop, yStop, c);
				xStart = xStop;
				yStart = yStop;
			} 
			
		}

		/// <summary>
		/// Pen widths under 2 fall back to DrawDottedArc. Otherwise each one-degree segment is a
		/// thick line of width penWidth*2, whose half-width equals the radius of the discs filled
		/// at the start and at each vertex, so joints stay round.
		/// </summary>
		public static void DrawThickArc(PixelCanvas bit, double centreX, double centreY, double radius, double startAngle, double sweepAngle, double penWidth, Color c)
		{
			if(penWidth < 2)
			{
				DrawDottedArc(bit, centreX, centreY, radius, startAngle, sweepAngle, c);
				return;
			}

			if(sweepAngle < 0 && startAngle >= 0)
			{
				sweepAngle = Math.Abs(sweepAngle);
				startAngle -= sweepAngle;
			}
		
			double xStart = 0; 
			double yStart = 0;
			double xStop = 0; 
			double yStop = 0;

			xStart = centreX + (radius * Math.Cos(startAngle * DegreesToRadians));
			yStart = centreY + (radius * Math.Sin(startAngle * DegreesToRadians));

			FillCircleBounded(bit, xStart, yStart, penWidth, c);

			bool doneIt = false;
		
			for (int i = (int)startAngle+1; i < startAngle+sweepAngle; ++i)
			{ 
				xStop = centreX+(radius*Math.Cos(i*DegreesToRadians));
				yStop = centreY+(radius*Math.Sin(i*DegreesToRadians));
				
				DrawThickLine(bit, xStart, yStart, xStop, yStop, penWidth*2, c);
				FillCircleBounded(bit, xStop, yStop, penWidth, c);
				
				xStart = xStop;
				yStart = yStop;
				doneIt = true;
			} 

			if(doneIt)
				FillCircleBounded(bit, xStop, yStop, penWidth, c);
		}

		/// <summary>
		/// Steps sweep/radius degrees, at least 1 and truncated to int: sweep 90 at radius 30 steps
		/// 3 degrees, while radius 200 gives 0.45, raised to 1.
		/// </summary>
		public static void DrawDottedArc( PixelCanvas bit, double centreX, double centreY, double radius, double startAngle, double sweepAngle, Color c)
		{
			if( sweepAngle < 0 && startAngle >= 0)
			{
				sweepAngle = Math.Abs(sweepAngle);
				startAngle -= sweepAngle;
			}
		
			int i = (int)startAngle;
			int startX, startY;
			i = (int)startAngle;

			double jump = sweepAngle/radius;
			if (jump < 1.0)
				jump = 1;

			int arcStep = i;
			while(arcStep < startAngle+sweepAngle)
			{
				startX = (int)(centreX + (radius*Math.Cos(arcStep*DegreesToRadians)));
				startY = (int)(centreY + (radius*Math.Sin(arcStep*DegreesToRadians)));

				bit.SetPixel(startX, startY, c);
				arcStep += (int)jump;
			}			
		}

		/// <summary>
		/// Corners are listed in order around the rectangle, passed through
		/// transform.TransformVectors and joined by four DrawLine calls into a closed outline.
		/// </summary>
		public static void DrawRotatedRect( PixelCanvas bit, RectangleD rect, Color c, AffineTransform transform)
		{
			Geometry2.MilPoint[] points = new Geometry2.MilPoint[4];

			points[0] = new Geometry2.MilPoint(rect.X, rect.Y);
			points[1] = new Geometry2.MilPoint(rect.X, rect.Y + rect.Height);
			points[2] = new Geometry2.MilPoint(rect.X + rect.Width, rect.Y + rect.Height);
			points[3] = new Geometry2.MilPoint(rect.X + rect.Width, rect.Y);

			transform.TransformVectors(points);

			DrawLine(bit, points[0].X, points[0].Y, points[1].X, points[1].Y, c);
			DrawLine(bit, points[1].X, points[1].Y, points[2].X, points[2].Y, c);
			DrawLine(bit, points[2].X, points[2].Y, points[3].X, points[3].Y, c);
			DrawLine(bit, points[3].X, points[3].Y, points[0].X, points[0].Y, c);
		}
		
		/// <summary>
		/// Rotates about the origin by a degrees with the standard rotation matrix, turning x
		/// toward y: (1,0) by 90 becomes about (0,1). A zero angle leaves the point untouched.
		/// </summary>
		public static void Rotate(ref Geometry2.MilPoint pointToRotate, double a)
		{
			if(a != 0)
			{
				double sinA = Math.Sin((a*Math.PI)/180);
				double cosA = Math.Cos((a*Math.PI)/180);

				double xNew = (pointToRotate.X*cosA) - (pointToRotate.Y*sinA);
				double yNew =  (pointToRotate.X*sinA) + (pointToRotate.Y*cosA);

				pointToRotate.X = xNew;
				pointToRotate.Y = yNew;
			}         
		}

		/// <summary>
		/// Mirrors the point across the y axis in place.
		/// </summary>
		public static void NegateX( ref Geometry2.MilPoint point)
		{
			point.X =  -point.X;
		}

		#endregion
		
    }
}
