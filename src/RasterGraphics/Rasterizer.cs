/*
 * Draws lines, thick lines, rectangles, circles, arcs and transformed boxes into a
 * Canvas.PixelCanvas by setting single pixels with SetPixel. Most outline and fill shapes end in
 * DrawLine, which rejects lines lying wholly past one canvas edge, clips the x range with ClipLine
 * and then steps one pixel at a time. FillThickLine scan-converts the quadrilateral around a
 * segment with IntersectScanline. The circle routines run a midpoint decision variable over one
 * octant and hand each point to a helper that mirrors it into eight points or four horizontal
 * spans. Every drawing method is static and takes the canvas per call, so the only shared field is
 * a constant; arc methods take degrees.
 */
using System;
using System.Drawing;

namespace RasterGraphics
{
    // class used to rotate and draw transformed aperture
    class Rasterizer
    {
        /// <summary>
        /// Arc methods multiply their degree angles by this constant before passing them to
        /// Math.Cos and Math.Sin; Rotate computes its own factor from Math.PI instead.
        /// </summary>
        private const double DegToRad = 0.017444444444444446;

        /// <summary>
        /// The instance constructor only calls Bootstrap.Bootstrap.EnsureInitialized; no drawing
        /// method needs an instance, since all of them are static.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Rasterizer()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
        }

        #region ANTIALIASED_DRAWING
        // returns true if intersection found
        // returns false for lines with y=0
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static bool IntersectScanline(int x1, int y1, int x2, int y2, int scanY, ref int x)
        {
            // An edge that lies wholly above or wholly below the scanline cannot cross it; an
            // endpoint exactly on scanY still counts.
            if ((y1 < scanY && y2 < scanY) || (y1 > scanY && y2 > scanY)) return false;
            // Steps is the larger of the two axis spans, so one step moves exactly one unit along
            // the major axis.
            int steps = Math.Abs(x2 - x1);
            if (Math.Abs(y2 - y1) > steps) steps = Math.Abs(y2 - y1);
            // Both endpoints are the same point, so there is no edge to intersect.
            if (steps == 0) return false;
            double startX, startY;
            double stepX = (double)(x2 - x1) / (double)steps;
            double stepY = (double)(y2 - y1) / (double)steps;
            startX = x1; startY = y1;
            double distance = 0;
            // Distance is the number of steps from (x1, y1) down or up to scanY; a horizontal edge
            // has stepY 0 and keeps distance 0, giving x = x1. Example: edge (0,0)-(10,5) at scanY
            // 2 gives steps 10, stepX 1, stepY 0.5, distance 4.
            if (stepY != 0) distance = (double)Math.Abs(((int)(scanY - startY) / stepY));
            // Continuing the example, x = 0 + 4 * 1 = 4, truncated toward zero by the cast.
            x = (int)(startX + distance * stepX);
            return true;
        }

        

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void FillThickLine(Canvas.PixelCanvas canvas, double x1, double y1, double x2, double y2, double thickness, Color color)
        {
            // Widths of one pixel or less are drawn as a plain line instead of a filled
            // quadrilateral.
            if (thickness <= 1) { DrawLine(canvas, x1, y1, x2, y2, color); return; }
            // rotate points 90 degrees from point 3 and 4 for x/2
            double dy = y2 - y1;
            double dx = x2 - x1;
            double length = (double)Math.Sqrt(dx * dx + dy * dy);
            // (offsetX, offsetY) is the segment direction turned by 90 degrees and scaled to half
            // the thickness. Example: (0,0)-(10,0) with thickness 4 gives length 10, offset (0,
            // 2).
            double offsetX = -dy * thickness / length / 2;
            double offsetY = dx * thickness / length / 2;
            double negOffsetX = -offsetX;
            double negOffsetY = -offsetY;
            // The four rounded corners go round the quadrilateral in order p1, p2, p3, p4; for the
            // example above they are (0,2), (10,2), (10,-2), (0,-2).
            int p1x = (int)Math.Round((x1 + offsetX), 0);
            int p1y = (int)Math.Round((y1 + offsetY), 0);
            int p2x = (int)Math.Round((x2 + offsetX), 0);
            int p2y = (int)Math.Round((y2 + offsetY), 0);
            int p3x = (int)Math.Round((x2 + negOffsetX), 0);
            int p3y = (int)Math.Round((y2 + negOffsetY), 0);
            int p4x = (int)Math.Round((x1 + negOffsetX), 0);
            int p4y = (int)Math.Round((y1 + negOffsetY), 0);
            // The scan runs over the corners' vertical extent only.
            int minY = Math.Min(Math.Min(p1y, p2y), Math.Min(p3y, p4y));
            double maxY = Math.Max(Math.Max(p1y, p2y), Math.Max(p3y, p4y));
            int intersectX = 0;
            // The scan range is clamped to rows 0 up to, but not including, canvas.Height, so no
            // row off the canvas is visited.
            if (minY < 0) minY = 0;
            if (maxY > canvas.Height) maxY = canvas.Height;
            // For each row, the leftmost and rightmost crossings of the four edges bound the span
            // to fill; this relies on the quadrilateral being convex, so one span per row covers
            // it.
            for (int scanY = minY; scanY < maxY; scanY++)
            {
                bool noIntersection = true;
                // Left and right start at the integer extremes so that the first crossing found
                // sets both.
                int left = int.MaxValue; int right = int.MinValue;
                if (IntersectScanline(p1x, p1y, p2x, p2y, scanY, ref intersectX)) // 1 - 2
                {
                    noIntersection = false;
                    if (intersectX < left) left = intersectX;
                    if (intersectX > right) right = intersectX;
                }
                if (IntersectScanline(p2x, p2y, p3x, p3y, scanY, ref intersectX)) // 2 - 3
                {
                    noIntersection = false;
                    if (intersectX < left) left = intersectX;
                    if (intersectX > right) right = intersectX;
                }
                if (IntersectScanline(p3x, p3y, p4x, p4y, scanY, ref intersectX)) // 3 - 4
                {
                    noIntersection = false;
                    if (intersectX < left) left = intersectX;
                    if (intersectX > right) right = intersectX;
                }
                if (IntersectScanline(p4x, p4y, p1x, p1y, scanY, ref intersectX)) // 4 - 1
                {
                    noIntersection = false;
                    if (intersectX < left) left = intersectX;
                    if (intersectX > right) right = intersectX;
                }
                // A row with no crossing, such as one between rounded corners, is left empty.
                if (!noIntersection)
                {
                    // The span is clamped to the canvas width, and each pixel is checked again
                    // against both bounds before SetPixel.
                    if (left < 0) left = 0;
                    if (right > canvas.GetWidth()) right = canvas.GetWidth();
                    for (int px = left; px <= right; px++)
                    {
                        if (px < canvas.GetWidth() && px >= 0 && scanY >= 0 && scanY < canvas.Height)
                            canvas.SetPixel(px, scanY, color);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ClipLine(Canvas.PixelCanvas canvas, ref double x1, ref double y1, ref double x2, ref double y2)
        {
            // not using clipping rectangle, just break up the line into up with height and down until height
            if (x1 > x2)
            {
                // Endpoints are swapped so that (x1, y1) is the left end; DrawLine passes its own
                // coordinates by ref, so it then draws from the left end.
                double tempX = x1; double tempY = y1;
                x1 = x2; y1 = y2;
                x2 = tempX; y2 = tempY;
            }

            Geometry2.MilPoint intersection;
            // A start left of the canvas is moved to where the line crosses the vertical edge x =
            // 0, taken as the segment from (0,0) to (0,Height). Only x is clipped here; y may
            // still lie outside the canvas.
            if (x1 < 0)
            {
                // y = mx + c
                intersection = Equality.GeometryMath.LineIntersection(new Geometry2.MilPoint(x1, y1),
                            new Geometry2.MilPoint(x2, y2),
                            new Geometry2.MilPoint(0, 0), new Geometry2.MilPoint(0, canvas.Height), false);
                x1 = intersection.X;
                y1 = intersection.Y;
            }
            // An end right of the canvas is moved to where the line crosses the vertical edge at x
            // = GetWidth(), so after both steps x lies within 0..GetWidth().
            if (x2 > canvas.GetWidth())
            {
                // y = mx + c
                intersection = Equality.GeometryMath.LineIntersection(new Geometry2.MilPoint(x1, y1),
                            new Geometry2.MilPoint(x2, y2),
                            new Geometry2.MilPoint(canvas.GetWidth(), canvas.Height), new Geometry2.MilPoint(canvas.GetWidth(), 0), false);
                x2 = intersection.X;
                y2 = intersection.Y;
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawLine(Canvas.PixelCanvas canvas, double startX, double startY, double endX, double endY, Color color)
        {
            // do not draw if coordinates are outside viewport
            if (startX < 0 && endX < 0) return;
            // Lines lying wholly past one edge are dropped before any clipping; the top test uses
            // -1, so a line running just above row 0 still reaches ClipLine and the rounding
            // below.
            if (startX > canvas.GetWidth() && endX > canvas.GetWidth()) return;
            if (startY <= -1 && endY <= -1) return;
            if (startY > canvas.Height && endY > canvas.Height) return;
            // break up the line into parts in clip region
            ClipLine(canvas, ref startX, ref startY, ref endX, ref endY);
            // Rounding takes place after clipping, so the pixel count and start pixel come from
            // the clipped endpoints.
            int m_x1 = Equality.GeometryMath.RoundToInt(startX);
            int m_y1 = Equality.GeometryMath.RoundToInt(startY);
            int m_x2 = Equality.GeometryMath.RoundToInt(endX);
            int m_y2 = Equality.GeometryMath.RoundToInt(endY);
            // After rounding, both ends may lie above row 0, so the line is dropped.
            if (m_y1 < 0 && m_y2 < 0) return;
            // m_dx is the pixel count along the major axis. The loop plots that many pixels
            // starting at the start pixel, so (0,0) to (3,0) plots x = 0, 1, 2; a zero-length line
            // plots nothing.
            int m_dx = Math.Abs(m_x2 - m_x1);
            if (Math.Abs(m_y2 - m_y1) > m_dx) m_dx = Math.Abs(m_y2 - m_y1);
            int i;
            double x1, y1;
            // normalised directions in n dimensions
            double nsteps = Math.Abs(endX - startX);
            if (Math.Abs(endY - startY) > nsteps) nsteps = Math.Abs(endY - startY);
            // Increments come from the unrounded span, so the major axis moves by exactly 1 per
            // step and the minor axis by the slope. Example: (0,0) to (4,2) gives steps of 1 and
            // 0.5.
            double norm_dy = (double)(endX - startX) / nsteps;
            double norm_dz = (double)(endY - startY) / nsteps;
            // start points at first pixel at the centre of the pixel (+0.5)
            x1 = m_x1 + 0.5;
            y1 = m_y1 + 0.5;
            i = 1;
            // Casting x1 and y1 to int truncates, which, with the +0.5 start, picks the pixel
            // whose cell contains the current point.
            while (i <= m_dx)
            {
                try
                {
                    // reach next pixel till we arrive - move across the line slightly...
                    canvas.SetPixel((int)(x1), (int)(y1), color);
                    x1 = x1 + norm_dy; y1 = y1 + norm_dz;
                    i++;
                }
                catch (System.Exception) { }
            }
        }


        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawIntegerLine(Canvas.PixelCanvas canvas, int startX, int startY, int endX, int endY, Color color)
        {
            // Unlike DrawLine, this version has no viewport rejection and no clipping: integer
            // endpoints are stepped as given, plotting dx pixels from the start pixel.
            int dx = Math.Abs(endX - startX);
            if (Math.Abs(endY - startY) > dx) dx = Math.Abs(endY - startY);
            int i;
            double x1, y1;
            // normalised directions in n dimensions
            double nsteps = Math.Abs(endX - startX);
            if (Math.Abs(endY - startY) > nsteps) nsteps = Math.Abs(endY - startY);
            double norm_dy = (double)(endX - startX) / nsteps;
            double norm_dz = (double)(endY - startY) / nsteps;
            // start points at first pixel at the centre of the pixel (+0.5)
            x1 = startX + 0.5;
            y1 = startY + 0.5;
            i = 1;
            while (i <= dx)
            {
                try
                {
                    // reach next pixel till we arrive - move across the line slightly...
                    canvas.SetPixel((int)(x1), (int)(y1), color);
                    x1 = x1 + norm_dy; y1 = y1 + norm_dz;
                    i++;
                }
                catch (System.Exception) { }
            }
        }
        #endregion

        #region OUTLINE_DRAWING
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawDiamondLines(Canvas.PixelCanvas canvas, double dx, double dy, double centerX, double centerY, Color color)
        {
            try // if not pixelacious - doesn't draw none at all
            {
                // Each call draws a horizontal span between a point and its mirror: rows centerY ±
                // dy span x ± dx, and rows centerY ± dx span x ± dy. Filling these spans for every
                // octant point covers the whole disc.
                DrawLine(canvas, (centerX + dx), (dy + centerY), (centerX - dx), (dy + centerY), color);
                DrawLine(canvas, (centerX + dx), (centerY - dy), (centerX - dx), (centerY - dy), color);
                DrawLine(canvas, (centerX + dy), (dx + centerY), (centerX - dy), (dx + centerY), color);
                DrawLine(canvas, (centerX + dy), (centerY - dx), (centerX - dy), (centerY - dx), color);
            }
            catch (System.Exception) { }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawSquareLines(Canvas.PixelCanvas canvas, double dx, double dy, double centerX, double centerY, Color color)
        {
            try // if not pixelacious - doesn't draw none at all
            {
                // The spans are those of DrawDiamondLines, but with the right end pushed one pixel
                // right and the lower rows moved one pixel up. Example: dx 0, dy 5 about (10,10)
                // gives rows 14 and 5 over x 10..11, and rows 9 and 10 over x 5..16.
                double right1 = centerX + dx + 1;
                double right2 = centerX + dy + 1;
                double bottom1 = centerY + dy - 1;
                double top1 = centerY - dy;
                double left1 = centerX - dx;
                double bottom2 = centerY + dx - 1;
                double top2 = centerY - dx;
                double left2 = centerX - dy;
                DrawLine(canvas, right1, bottom1, left1, bottom1, color);  // 1-4
                DrawLine(canvas, right1, top1, left1, top1, color); // 2-3
                DrawLine(canvas, right2, bottom2, left2, bottom2, color); // 5-8
                DrawLine(canvas, right2, top2, left2, top2, color); // 6-7
            }
            catch (System.Exception) { }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void PlotOctantPoints(Canvas.PixelCanvas canvas, double dx, double dy, double centerX, double centerY, Color color)
        {
            try // if not pixelacious - doesn't draw none at all
            {
                // Eight mirrored copies of (dx, dy) about the centre, using the same +1 right and
                // -1 lower offsets as DrawSquareLines. Each coordinate is rounded separately.
                canvas.SetPixel((int)Math.Round(dx + centerX + 1), (int)Math.Round(dy + centerY - 1), color);
                canvas.SetPixel((int)Math.Round(dx + centerX + 1), (int)(Math.Round(centerY - dy)), color);
                canvas.SetPixel((int)(Math.Round(centerX - dx)), (int)(Math.Round(centerY - dy)), color);
                canvas.SetPixel((int)(Math.Round(centerX - dx)), (int)Math.Round(dy + centerY - 1), color);
                canvas.SetPixel((int)Math.Round(dy + centerX + 1), (int)Math.Round(dx + centerY - 1), color);
                canvas.SetPixel((int)Math.Round(dy + centerX + 1), (int)(Math.Round(centerY - dx)), color);
                canvas.SetPixel((int)(Math.Round(centerX - dy)), (int)(Math.Round(centerY - dx)), color);
                canvas.SetPixel((int)(Math.Round(centerX - dy)), (int)Math.Round(dx + centerY - 1), color);
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Midpoint circle walk over the octant from the top point (0, radius) to the diagonal.
        /// Each step passes the point to DrawDiamondLines, so the result is a set of filled spans.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawIntegerCircle(Canvas.PixelCanvas canvas, int centerX, int centerY, int radius, Color color)
        {
            int x;
            int y = radius;
            // The decision value picks, for the next x, whether y stays or drops by one. Example r
            // = 3: (0,3) with d = -3 gives d = 3; (1,3) gives d = 5 and y = 2; x = 2 is not less
            // than y, so the loop ends.
            int decision = 3 - 2 * radius;
            for (x = 0; x < y; x++)
            {
                DrawDiamondLines(canvas, x, y, centerX, centerY, color);
                if (decision < 0)
                    decision += 4 * x + 6;
                else
                {
                    decision += 4 * (x - y) + 10;
                    y--;
                }
            }
            // After the loop, the point where x reaches y (2,2 in the r = 3 example) is drawn once
            // here. A radius of 0 skips both the loop and this call, so nothing is drawn.
            x = y;
            if (y > 0)
                DrawDiamondLines(canvas, x, y, centerX, centerY, color);
        }


        #endregion
        #region FILLED_DRAWING

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void FillRectangle(Canvas.PixelCanvas canvas, double centerX, double centerY, double width, double height, Color color)
        {
            if ((centerX + width / 2d) < 0 || (centerY + height / 2d) < 0 || (centerX - width / 2d) > canvas.GetWidth() || (centerY - height / 2d) > canvas.Height)
                return;
            // Rows run from top to bottom in whole steps from a possibly fractional top, so the
            // count is floor(height) + 1. Example: centerY 10, height 4 gives rows 8, 9, 10, 11,
            // 12, each a DrawLine from left to right.
            double left = (centerX - width / 2d);
            double right = (centerX + width / 2d);
            // iterate using double to nearest point of int, go to first int after this double value
            for (double row = centerY - height / 2d; row <= (centerY + height / 2d); row++)
                DrawLine(canvas, left, row, right, row, color);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawRectangle(Canvas.PixelCanvas canvas, double centerX, double centerY, double width, double height, Color color)
        {
            if ((centerX + width / 2d) < 0 || (centerY + height / 2d) < 0 || (centerX - width / 2d) > canvas.GetWidth() || (centerY - height / 2d) > canvas.Height)
                return;
            double left = (centerX - width / 2d);
            double right = (centerX + width / 2d);
            double top = (centerY - height / 2d);
            double bottom = (centerY + height / 2d);
            // The edges are drawn top, right, bottom, left. The early return above only drops
            // rectangles lying wholly off the canvas; partial ones are clipped per line by
            // DrawLine.
            DrawLine(canvas, left, top, right, top, color);
            DrawLine(canvas, right, top, right, bottom, color);
            DrawLine(canvas, right, bottom, left, bottom, color);
            DrawLine(canvas, left, bottom, left, top, color);
        }
        // Bresenham filled circle
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawFilledCircle(Canvas.PixelCanvas canvas, double centerX, double centerY, double radius, Color color)
        {
            // The circle's bounding box is tested against the canvas; a disc wholly off the canvas
            // is not walked at all.
            if (centerX + radius < 0 || centerY + radius < 0 || centerX - radius > canvas.GetWidth() || centerY - radius > canvas.Height)
                return;
            double x;
            double y = radius;
            // The same midpoint walk as DrawIntegerCircle but in doubles, so a fractional radius
            // keeps its fraction in y and in the decision value while x and y step by whole units.
            double decision = 3 - 2 * radius;
            // down to r/SQRT(2), otherwise fill not synchronised
            for (x = 0; x < y; x++)
            {
                DrawSquareLines(canvas, x, y, centerX, centerY, color);
                if (decision < 0)
                    decision += 4 * x + 6;
                else
                {
                    decision += 4 * (x - y) + 10;
                    y--;
                }
            }
            x = y;
            if (y > 0)
                DrawSquareLines(canvas, x, y, centerX, centerY, color);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawCircleOutlineInt(Canvas.PixelCanvas canvas, int centerX, int centerY, int radius, Color color)
        {
            // Integer midpoint walk as in DrawIntegerCircle, but each octant point is plotted as
            // eight single pixels. Unlike DrawIntegerCircle, there is no closing call for the x ==
            // y point after the loop.
            int x;
            int y = radius;
            int decision = 3 - 2 * radius;

            for (x = 0; x < y; x++)
            {
                PlotOctantPoints(canvas, x, y, centerX, centerY, color);
                if (decision < 0)
                    decision += 4 * x + 6;
                else
                {
                    decision += 4 * (x - y) + 10;
                    y--;
                }
            }

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawCircleOutline(Canvas.PixelCanvas canvas, double centerX, double centerY, double radius, Color color)
        {
            // Double version of DrawCircleOutlineInt with no bounds test; DrawCircle adds the
            // bounding-box rejection before calling it.
            double x;
            double y = radius;
            double decision = 3 - 2 * radius;
            for (x = 0; x < y; x++)
            {
                PlotOctantPoints(canvas, x, y, centerX, centerY, color);
                if (decision < 0)
                    decision += 4 * x + 6;
                else
                {
                    decision += 4 * (x - y) + 10;
                    y--;
                }
            }
        }
        /// <summary>A circle outline; nothing is drawn when it lies wholly off the canvas.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawCircle(Canvas.PixelCanvas canvas, double centerX, double centerY, double radius, Color color)
        {
            if (centerX + radius < 0 || centerY + radius < 0 || centerX - radius > canvas.GetWidth() || centerY - radius > canvas.Height)
                return;
            DrawCircleOutline(canvas, centerX, centerY, radius, color);
        }

        /// <summary>A square marker of the given size centred on the point.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawMarker(Canvas.PixelCanvas canvas, double centerX, double centerY, double size, Color color)
        {
            DrawRectangle(canvas, centerX, centerY, size, size, color);
        }
        #endregion
        #region ARC_DRAWING

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawArcPoints(Canvas.PixelCanvas canvas, int centerX, int centerY, int radius, int startAngle, int sweepAngle, Color color)
        {
            // A negative sweep from a non-negative start is turned into a positive sweep ending at
            // the old start. Example: start 90, sweep -30 becomes start 60, sweep 30. If both
            // values are negative they are left as is, and the loop condition fails at once.
            if (sweepAngle < 0 && startAngle >= 0)
            {
                sweepAngle = Math.Abs(sweepAngle);
                startAngle -= sweepAngle;
            }
            // this is outline arc drawing, slow to polygonize arc to n-gon
            int px, py;
            // One pixel is set per whole degree, with both coordinates truncated by the int cast;
            // large radii therefore leave gaps between the points.
            for (int angle = startAngle; angle < startAngle + sweepAngle; angle++)
            {
                px = (int)(centerX + radius * Math.Cos(angle * DegToRad));
                py = (int)(centerY + radius * Math.Sin(angle * DegToRad));
                canvas.SetPixel((int)px, (int)py, color);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawArcLines(Canvas.PixelCanvas canvas, double centerX, double centerY, double radius, double startAngle, double sweepAngle, Color color)
        {
            if (sweepAngle < 0 && startAngle >= 0)
            {
                sweepAngle = Math.Abs(sweepAngle);
                startAngle -= sweepAngle;
            }
            // The first vertex is at the exact start angle, even when that angle is fractional;
            // the later vertices fall on whole degrees.
            double prevX = (centerX + radius * Math.Cos(startAngle * DegToRad));
            double prevY = (centerY + radius * Math.Sin(startAngle * DegToRad));

            double nextX, nextY;
            // Chords join consecutive vertices. Example: start 10.5, sweep 3 gives vertices at
            // 10.5, 11, 12 and 13; 14 is not below 13.5, so the arc stops at 13 degrees.
            for (int angle = (int)startAngle + 1; angle < startAngle + sweepAngle; angle++)
            {
                nextX = (centerX + radius * Math.Cos(angle * DegToRad));
                nextY = (centerY + radius * Math.Sin(angle * DegToRad));
                DrawLine(canvas, prevX, prevY, nextX, nextY, color);
                prevX = nextX;
                prevY = nextY;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawThickArc(Canvas.PixelCanvas canvas, double centerX, double centerY, double radius, double startAngle, double sweepAngle, double thickness, Color color)
        {
            // Thin arcs are drawn as spaced points by DrawDottedArc instead of filled segments.
            if (thickness < 2) // no need to draw whole shebang, simply draw outline arc
            {
                DrawDottedArc(canvas, centerX, centerY, radius, startAngle, sweepAngle, color);
                return;
            }
            if (sweepAngle < 0 && startAngle >= 0)
            {
                sweepAngle = Math.Abs(sweepAngle);
                startAngle -= sweepAngle;
            }
            double prevX, prevY;
            double nextX = 0;
            double nextY = 0;
            // Thickness is used as the radius of the round caps, and the segments are filled at
            // twice that width, so the stroke is 2 * thickness wide.
            prevX = (centerX + radius * Math.Cos(startAngle * DegToRad));
            prevY = (centerY + radius * Math.Sin(startAngle * DegToRad));
            DrawFilledCircle(canvas, prevX, prevY, thickness, color); // beginning of the road
            bool drawn = false;
            for (int angle = (int)startAngle + 1; angle < startAngle + sweepAngle; angle++)
            {
                nextX = (centerX + radius * Math.Cos(angle * DegToRad));
                nextY = (centerY + radius * Math.Sin(angle * DegToRad));
                // Each one-degree chord is filled as a thick line; the filled circle at each
                // vertex closes the wedge-shaped gaps where consecutive chords meet at an angle.
                FillThickLine(canvas, prevX, prevY, nextX, nextY, thickness * 2, color);
                DrawFilledCircle(canvas, nextX, nextY, thickness, color); // moving along the road
                prevX = nextX;
                prevY = nextY;
                drawn = true;
            }
            // The end cap is drawn only if the loop ran; otherwise nextX and nextY would still be
            // 0 and a disc would land at the origin.
            if (drawn)
                DrawFilledCircle(canvas, nextX, nextY, thickness, color); // end of the road
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawDottedArc(Canvas.PixelCanvas canvas, double centerX, double centerY, double radius, double startAngle, double sweepAngle, Color color)
        {
            if (sweepAngle < 0 && startAngle >= 0)
            {
                sweepAngle = Math.Abs(sweepAngle);
                startAngle -= sweepAngle;
            }

            int firstAngle = (int)startAngle;
            int px, py;
            // The angular step in degrees is the sweep divided by the radius, at least 1, and
            // truncated to an int in the loop. Example: sweep 90 with radius 30 gives a step of 3,
            // while radius 200 gives 0.45, raised to 1.
            double step = sweepAngle / radius;

            if (step < 1) step = 1;

            // Angles start at the truncated start angle and stop before the exact end angle.
            for (int angle = firstAngle; angle < startAngle + sweepAngle; angle += (int)step)
            {
                px = (int)(centerX + radius * Math.Cos(angle * DegToRad));
                py = (int)(centerY + radius * Math.Sin(angle * DegToRad));
                canvas.SetPixel((int)px, (int)py, color);
            }
        }

        #endregion
        #region FLASHES
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DrawRotatedBox(Canvas.PixelCanvas canvas, Geometry.RectangleD rect, Color color, Geometry.Transforms.AffineTransform transform)
        {
            // Corners run (X,Y), (X,Y+Height), (X+Width,Y+Height), (X+Width,Y), so consecutive
            // entries share an edge and the last joins the first.
            Geometry2.MilPoint[] corners = new Geometry2.MilPoint[4];
            corners[0] = new Geometry2.MilPoint(rect.X, rect.Y);
            corners[1] = new Geometry2.MilPoint(rect.X, rect.Y + rect.Height);
            corners[2] = new Geometry2.MilPoint(rect.X + rect.Width, rect.Y + rect.Height);
            corners[3] = new Geometry2.MilPoint(rect.X + rect.Width, rect.Y);

            // The edges are drawn from the corners array after it has been passed to
            // TransformVectors.
            transform.TransformVectors(corners); // rotate and translate all points
            DrawLine(canvas, corners[0].X, corners[0].Y, corners[1].X, corners[1].Y, color);
            DrawLine(canvas, corners[1].X, corners[1].Y, corners[2].X, corners[2].Y, color);
            DrawLine(canvas, corners[2].X, corners[2].Y, corners[3].X, corners[3].Y, color);
            DrawLine(canvas, corners[3].X, corners[3].Y, corners[0].X, corners[0].Y, color);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Rotate(ref Geometry2.MilPoint pointToRotate, double angle)
        {
            if (angle != 0)
            {
                // The angle is in degrees and is converted here; an angle of 0 skips the
                // trigonometry and leaves the point as it is.
                double sin = Math.Sin(angle * Math.PI / 180);
                double cos = Math.Cos(angle * Math.PI / 180);
                // Both new coordinates are computed from the old X and Y before either is stored;
                // writing X first would corrupt the Y result. Example: (1,0) rotated by 90 becomes
                // about (0,1), counterclockwise in a y-up frame.
                double newX = pointToRotate.X * cos - pointToRotate.Y * sin;
                double newY = pointToRotate.X * sin + pointToRotate.Y * cos;
                pointToRotate.X = newX;
                pointToRotate.Y = newY;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void NegateX(ref Geometry2.MilPoint point)
        {
            // Mirrors the point across the y axis, writing the result back through the ref
            // parameter.
            point.X = -point.X;
        }

        #endregion
    }
}
