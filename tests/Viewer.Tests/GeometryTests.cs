/*
 * Draws a thick line and a filled circle on a 100 by 100 pixel canvas and probes single pixels. It
 * then checks that ViewTransform's screen and world mappings undo each other, that zooming keeps
 * the point under the cursor fixed, and that fitting a board puts both of its corners on screen.
 */
using System.Drawing;
using Canvas;
using Geometry;
using Geometry2;
using RasterGraphics;
using Viewport;
using Xunit;

namespace Viewer.Tests
{
    public class GeometryTests
    {
        /// <summary>Reads the pixel buffer itself: the canvas keeps y up from the bottom row.</summary>
        private static unsafe bool IsSet(PixelCanvas canvas, int x, int y)
        {
            // Each pixel is four bytes, and the pixel counts as set when byte 3 is nonzero. Rows
            // are flipped so that y=0 is the last row: on this 100-high canvas, y=20 reads row
            // 99-20=79.
            return canvas.Pixels[((canvas.Height - 1 - y) * canvas.GetWidth() + x) * 4 + 3] != 0;
        }

        [Fact]
        public void ThickLineAndFilledCircleSetOnlyThePixelsTheyCover()
        {
            using (var canvas = new PixelCanvas(100, 100))
            {
                canvas.ClearPixels();
                Rasterizer.FillThickLine(canvas, 10, 20, 60, 20, 6, Color.Red);
                Rasterizer.DrawFilledCircle(canvas, 70, 70, 10, Color.Blue);

                // The 6-wide line along y=20 spans about y=17 to 23, so y=22 is covered and y=30
                // is not. x=80 lies past the line's end at 60.
                Assert.True(IsSet(canvas, 35, 20));
                Assert.True(IsSet(canvas, 35, 22));
                Assert.False(IsSet(canvas, 35, 30));
                Assert.False(IsSet(canvas, 80, 20));
                Assert.True(IsSet(canvas, 70, 70));
                Assert.True(IsSet(canvas, 76, 70));
                Assert.False(IsSet(canvas, 85, 85));
                Assert.False(IsSet(canvas, 5, 5));
            }
        }

        [Fact]
        public void ViewTransformMapsBackZoomsAtTheCursorAndFits()
        {
            var view = new ViewTransform(400, 300);
            view.Offset = new MilPoint(50, 250);
            MilPoint world = view.ScreenToWorld(new Point(120, 80));
            Assert.Equal(new Point(120, 80), view.WorldToScreen(world));

            view.ZoomInAt(new Point(120, 80));
            Assert.True(view.Scale > 0.5);
            Assert.Equal(120, view.WorldToScreenX(world.X), 6);
            Assert.Equal(80, view.WorldToScreenY(world.Y), 6);

            var board = new RectangleD(1000, 2000, 800, 200);
            view.FitToBounds(board);
            foreach (var corner in new[] { new MilPoint(board.Left, board.Top), new MilPoint(board.Right, board.Bottom) })
            {
                Assert.InRange(view.WorldToScreenX(corner.X), -0.001, 400.001);
                Assert.InRange(view.WorldToScreenY(corner.Y), -0.001, 300.001);
            }
            // A board 800 wide and 200 high in a 400 by 300 view is bound by its width: 400/800
            // gives 0.5, while 300/200 gives 1.5.
            Assert.Equal(0.5, view.Scale, 6);
        }
    }
}
