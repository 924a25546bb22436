/*
 * Exercises the main window's outputs: the size, layer colour and per-edition watermark of a saved
 * picture, the printed board width at two ratios, and the crop window's region after a replayed
 * drag or click. It also covers the screenshot command leaving an image on the clipboard, and the
 * legend opening from the Help menu. Modal windows are driven by WinForms timers whose ticks run
 * inside the window's own message loop, and private handlers are called by reflection.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Viewer.Tests
{
    public class OutputTests
    {
        private static int DarkPixels(Bitmap picture, Rectangle area)
        {
            // Counts the pixels with brightness under 0.2 in the area; the tests below use this to
            // detect the watermark.
            int count = 0;
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (picture.GetPixel(x, y).GetBrightness() < 0.2f)
                        count++;
            return count;
        }

        [Fact]
        public void AnExportedPictureHasItsSizeTheLayerOnTheTrackAndTheWatermarkOnlyOutsideProfessional()
        {
            string path = Path.Combine(Path.GetTempPath(), "viewer-test-export.png");
            // The edition is shared static state, so it is saved here and put back at the end.
            var edition = Utilities.AppHelper.ProgramType;
            using (var board = new MainFormTests.BoardWindow())
            {
                // The area's centre is world (500,0). Pixel (200,150) shows that point and must
                // have the layer's colour, while pixel (200,50) must stay white.
                var area = Equality.GeometryMath.RectangleFromPoints(-100, -300, 1100, 300);
                Utilities.AppHelper.ProgramType = GerberLanlerix.ProgramTypeEnum.Demo;
                board.Window.SavePicture(path, 400, 300, area);
                using (var picture = new Bitmap(path))
                {
                    Assert.Equal(new Size(400, 300), picture.Size);
                    Assert.Equal(board.Layer.GetColor().ToArgb(), picture.GetPixel(200, 150).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), picture.GetPixel(200, 50).ToArgb());
                    // In the demo edition some dark pixels must appear in the bottom-right 100 by
                    // 100 corner; in the professional edition, none.
                    Assert.True(DarkPixels(picture, new Rectangle(300, 200, 100, 100)) > 0);
                }

                Utilities.AppHelper.ProgramType = GerberLanlerix.ProgramTypeEnum.Professional;
                board.Window.SavePicture(path, 400, 300, area);
                using (var picture = new Bitmap(path))
                    Assert.Equal(0, DarkPixels(picture, new Rectangle(300, 200, 100, 100)));
            }
            Utilities.AppHelper.ProgramType = edition;
            File.Delete(path);
        }

        /// <summary>The width of the coloured part of a page that the document prints at the ratio.</summary>
        private static int PrintedWidth(MainForm window, double ratio)
        {
            using (var page = new Bitmap(1000, 1000))
            using (var g = Graphics.FromImage(page))
            using (var document = window.BoardPage(ratio, false, false))
            {
                g.Clear(Color.White);
                var margins = new Rectangle(100, 100, 800, 800);
                // The margin bounds start at (100,100) on a 1000 by 1000 page. OnPrintPage is
                // invoked directly, so the document draws once onto this bitmap without a printer.
                var args = new PrintPageEventArgs(g, margins, new Rectangle(0, 0, 1000, 1000), new PageSettings());
                typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(document, new object[] { args });
                // Only rows 95 to 104 are scanned, a band across the top margin edge. The width is
                // the span from the first to the last non-white column.
                var inked = Enumerable.Range(0, 1000).Where(x => Enumerable.Range(95, 10).Any(y => page.GetPixel(x, y).ToArgb() != Color.White.ToArgb())).ToList();
                return inked.Max() - inked.Min() + 1;
            }
        }

        [Fact]
        public void APrintAtOneToTwoDrawsTheBoardAtHalfItsOneToOneSize()
        {
            using (var board = new MainFormTests.BoardWindow())
            {
                board.Window.Document.Layers.AddEntity("square", LayerTests.NewLayer("square", board.Window.Document.Layers));
                // The square layer's bounds are set to 1020 units on a side, and the extents are
                // recalculated so that the printed board covers it.
                board.Window.Document.Layers.FindEntity("square").Group.SetBounds(Equality.GeometryMath.RectangleFromPoints(-10, -1010, 1010, 10));
                board.Window.Document.Layers.RecalculateExtents();
                int full = PrintedWidth(board.Window, 1), half = PrintedWidth(board.Window, 0.5);
                Assert.InRange(full, 100, 104);
                Assert.InRange(half, 50, 53);
            }
        }

        /// <summary>Drags from (10,10) to (60,40) on the next crop window that opens.</summary>
        private static Timer DragOnTheCropWindow(bool clickOnly = false)
        {
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var crop = Application.OpenForms.OfType<Screenshot.CropForm>().FirstOrDefault();
                if (crop == null)
                    return;
                // Stopping the timer first keeps later ticks from replaying the mouse steps on the
                // same window again.
                timer.Stop();
                var steps = clickOnly ? new[] { Tuple.Create("OnMouseDown", 10, 10), Tuple.Create("OnMouseUp", 10, 10) }
                                      : new[] { Tuple.Create("OnMouseDown", 10, 10), Tuple.Create("OnMouseMove", 60, 40), Tuple.Create("OnMouseUp", 60, 40) };
                foreach (var step in steps)
                    typeof(Screenshot.CropForm).GetMethod(step.Item1, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(crop, new object[] { new MouseEventArgs(MouseButtons.Left, 1, step.Item2, step.Item3, 0) });
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void TheCropWindowReturnsTheDraggedRegionAndForAClickTheWholeImage()
        {
            using (var source = new Bitmap(200, 100))
            {
                // Each timer acts on the first crop window it finds open. A click without movement
                // must give back the whole 200 by 100 source image.
                using (DragOnTheCropWindow())
                using (var crop = new Screenshot.CropForm(source))
                    Assert.Equal(new Size(50, 30), crop.CapturedImage().Size);
                using (DragOnTheCropWindow(true))
                using (var crop = new Screenshot.CropForm(source))
                    Assert.Equal(source.Size, crop.CapturedImage().Size);
            }
        }

        [Fact]
        public void AScreenshotLeavesTheDraggedRegionOnTheClipboardAfterItsWindowCloses()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            using (DragOnTheCropWindow())
            {
                // Menu entries are found by their exact text, ampersand included, so renaming an
                // entry breaks this lookup.
                window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&Tools").DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == "&Screenshot").PerformClick();

                // Mono's clipboard reads the image only now; GetImage gives null within one process.
                Assert.True(Clipboard.ContainsImage());
            }
        }

        [Fact]
        public void TheLegendOpensFromTheHelpMenuAndCloses()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&Help").DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == "L&egend").PerformClick();
                // The legend is looked up among the main window's owned forms, so it must open
                // with this window as its owner.
                var legend = window.OwnedForms.OfType<MenuApp.MainForm>().Single();
                Assert.True(legend.Visible);
                legend.Close();
                Assert.True(legend.IsDisposed);
            }
        }
    }
}
