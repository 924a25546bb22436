/*
 * Drives the main window as a user would. BoardWindow builds a shown window with one layer that
 * holds a single track. Helpers paint the render panel into a bitmap, call protected mouse
 * handlers through reflection and walk nested controls. The tests check painting, click selection,
 * menu commands, unticking a layer, info labels, zoom, panning and images named on the command
 * line. Pixel checks map world points to panel pixels through CoordinatesForRendering and then
 * read a freshly painted bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Geometry2;
using Xunit;

namespace Viewer.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void MainWindowBuiltBehindTheCheckBecomesTheProgramsWindow()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                // Building a window registers it as AppHelper.MainWindow, and the number format
                // uses '.' as its decimal separator.
                Assert.Same(window, Utilities.AppHelper.MainWindow);
                Assert.Equal(".", Utilities.AppHelper.NumberFormat.NumberDecimalSeparator);
            }
        }

        /// <summary>A shown window with one layer: a 20 mil track from (0,0) to (1000,0).</summary>
        internal sealed class BoardWindow : System.IDisposable
        {
            /// <summary>
            /// Created when the field initialises, before the constructor body builds the window;
            /// Dispose releases it last.
            /// </summary>
            private readonly TestSettings settings = new TestSettings();
            public readonly MainForm Window;
            public readonly App.Shapes.Shape Layer;
            public readonly App.Schematic.Graphics.SchematicLine Track;

            public BoardWindow()
            {
                Window = new MainForm(new string[0]);
                Window.Show();
                Layer = new App.Shapes.Shape("top", Window.Document.Layers, "top.gbr", null);
                Layer.Group.Observer.Add(new CircleShapes.CircleSymbol { Id = 10, Size = 20 });
                Track = new App.Schematic.Graphics.SchematicLine { Layer = Layer.Group, ApertureIndex = 10, StartPoint = new MilPoint(0, 0), EndPoint = new MilPoint(1000, 0) };
                Track.Update();
                Layer.Group.Selectables.Add(Track);
                Layer.UpdateGroupBounds();
                // The label the document assigns is stored on the layer before the window adds it.
                Layer.Label = Window.Document.Layers.AddEntity("top", Layer);
                Window.AddLayer(Layer);
            }

            public Point OnScreen(double x, double y)
            {
                // Converts world mils to render-panel pixels using the view's current scale and
                // offset.
                return Window.Document.CoordinatesForRendering.WorldToScreen(new MilPoint(x, y));
            }

            public Color PixelAt(Point p)
            {
                // Each call paints the panel again, so the pixel reflects any change made since
                // the last call.
                return Painted(Window).GetPixel(p.X, p.Y);
            }

            public void Dispose()
            {
                Window.Close();
                Window.Dispose();
                settings.Dispose();
            }
        }

        internal static Bitmap Painted(MainForm window)
        {
            // The bitmap matches the panel's size, and the caller receives it undisposed.
            var bitmap = new Bitmap(window.RenderPanel.Width, window.RenderPanel.Height);
            window.RenderPanel.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            return bitmap;
        }

        private static void Raise(Control control, string method, object args)
        {
            // Mouse handlers are protected on Control, so they are called through reflection.
            // MethodInfo.Invoke dispatches virtually, so the panel's overrides run without any
            // real input.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new[] { args });
        }

        private static void Click(Control control, Point p)
        {
            // A press and a release at the same point with a click count of one.
            Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            Raise(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
        }

        [Fact]
        public void TheBoardPanelPaintsTheLayersColourOnItsTrackOnly()
        {
            using (var board = new BoardWindow())
            {
                // The pixel on the track has the layer's colour, while a point 300 mils away shows
                // the black background.
                Assert.Equal(board.Layer.GetColor().ToArgb(), board.PixelAt(board.OnScreen(500, 0)).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), board.PixelAt(board.OnScreen(500, 300)).ToArgb());
            }
        }

        [Fact]
        public void APadWhoseApertureGivesNoOutlineLeavesTheTrackPainted()
        {
            using (var board = new BoardWindow())
            {
                // A text aperture with an empty string is registered as D11. The pad using it gets
                // explicit bounds, and after a repaint the track must still show the layer colour.
                board.Layer.Group.Observer.Add(new Shapes.Text.TextSymbol("", 11));
                var pad = new Cad.PadSymbols.PadSymbol { Layer = board.Layer.Group, ApertureIndex = 11, Location = new MilPoint(500, 300) };
                pad.Bounds = Equality.GeometryMath.CreateRectangle(490, 290, 20, 20);
                board.Layer.Group.Selectables.Add(pad);
                board.Window.RefreshView(true, true);

                Assert.Equal(board.Layer.GetColor().ToArgb(), board.PixelAt(board.OnScreen(500, 0)).ToArgb());
            }
        }

        [Fact]
        public void AClickOnTheTrackSelectsItAndTheStatusBarShowsIt()
        {
            using (var board = new BoardWindow())
            {
                Click(board.Window.RenderPanel, board.OnScreen(500, 0));

                Assert.True(board.Track.IsSelected);
                Assert.Equal("1", board.Window.SelectedCountBox.Text);
                // The status bar shows a count of "1" and keeps the selected track in the info
                // box's Tag.
                Assert.Same(board.Track, board.Window.SelectionInfoBox.Tag);
            }
        }

        [Fact]
        public void InvertSelectionAndSelectAreaAtTheLastClickFromTheEditMenu()
        {
            using (var board = new BoardWindow())
            {
                Click(board.Window.RenderPanel, board.OnScreen(500, 0));
                var edit = board.Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&Edit");

                // With only the track selected, inverting leaves nothing selected; Select area at
                // the last click point then selects the track again.
                edit.DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == "&Invert selection").PerformClick();
                Assert.Equal(0, board.Window.Document.Selection.Count);

                edit.DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == "Select &area").PerformClick();
                Assert.True(board.Track.IsSelected);
            }
        }

        [Fact]
        public void UntickingTheLayerClearsItsPixels()
        {
            using (var board = new BoardWindow())
            {
                // The window's only CheckedListBox is the layer list, and item 0 is the "top"
                // layer.
                var list = AllControls(board.Window).OfType<CheckedListBox>().Single();
                list.SetItemChecked(0, false);

                Assert.False(board.Window.Document.Layers.IsSelected("top"));
                Assert.Equal(Color.Black.ToArgb(), board.PixelAt(board.OnScreen(500, 0)).ToArgb());
            }
        }

        /// <summary>
        /// Scans every pixel and counts those with strong red, moderate green and little blue, a
        /// gold tone.
        /// </summary>
        private static int GoldPixels(MainForm window)
        {
            Bitmap painted = Painted(window);
            int count = 0;
            for (int x = 0; x < painted.Width; x++)
                for (int y = 0; y < painted.Height; y++)
                {
                    Color c = painted.GetPixel(x, y);
                    if (c.R > 150 && c.G > 100 && c.B < 80)
                        count++;
                }
            return count;
        }

        [Fact]
        public void InfoLabelsShowATracksWidthOnlyWhileTheirSettingIsOn()
        {
            using (var board = new BoardWindow())
            {
                // With the setting off, no such pixels are painted.
                Assert.Equal(0, GoldPixels(board.Window));

                var view = board.Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&View");
                view.DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == "Info &labels").PerformClick();
                var options = board.Window.OwnedForms.OfType<Dialogs.Options.OptionsForm>().Single();
                // The option check box is found by the name the resource table returns for entry
                // 41906.
                AllControls(options).OfType<CheckBox>().Single(c => c.Name == Resources2.StringTable.Get(41906)).Checked = true;

                Assert.True(Utilities.AppHelper.Selection.ShowLineInfo);
                Assert.True(GoldPixels(board.Window) > 0);
                options.Close();
            }
        }

        [Fact]
        public void AWheelStepZoomsInAndKeepsThePointUnderTheCursor()
        {
            using (var board = new BoardWindow())
            {
                var view = board.Window.Document.CoordinatesForRendering;
                // A fixed panel point whose world position is read before zooming.
                var cursor = new Point(120, 90);
                MilPoint before = view.ScreenToWorld(cursor);
                double scale = view.Scale;

                // A delta of 120 is one wheel notch in Windows Forms.
                Raise(board.Window.RenderPanel, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, cursor.X, cursor.Y, 120));

                Assert.True(view.Scale > scale);
                // After zooming, the world point under the cursor must match its earlier value to
                // 0 decimals.
                Assert.Equal(before.X, view.ScreenToWorld(cursor).X, 0);
                Assert.Equal(before.Y, view.ScreenToWorld(cursor).Y, 0);
            }
        }

        [Fact]
        public void AnArrowKeyPansTheBoardByTheCanvasStep()
        {
            using (var board = new BoardWindow())
            {
                var view = board.Window.Document.CoordinatesForRendering;
                double x = view.Offset.X;
                board.Window.RenderPanel.Focus();
                var msg = new Message();
                object[] args = { msg, Keys.Left };

                // ProcessCmdKey is protected, so it is called through reflection; it must report
                // the Left key as handled and move the offset's X by exactly 100.
                Assert.True((bool)typeof(MainForm).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(board.Window, args));
                Assert.Equal(x + 100, view.Offset.X, 6);
            }
        }

        internal static string RedImage()
        {
            // A fixed path that each call overwrites. The layer is later found by the file name
            // without its extension.
            string path = Path.Combine(Path.GetTempPath(), "viewer-test-image.png");
            using (var bitmap = new Bitmap(96, 48))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Red);
                // 96 by 48 pixels at 96 dpi is 1 by 0.5 inch, so the image layer spans 1000 by 500
                // mil.
                bitmap.SetResolution(96, 96);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void APngNamedOnTheCommandLineIsDrawnAsAnImageLayer()
        {
            using (new TestSettings())
            using (var window = new MainForm(new[] { RedImage() }))
            {
                window.Show();
                var layer = (App.Imaging.ImageLayer)window.Document.Layers.FindEntity("viewer-test-image");
                Point centre = window.Document.CoordinatesForRendering.WorldToScreen(layer.GetBounds().GetCenter());

                // The centre of the image layer's bounds must be painted red.
                Assert.Equal(Color.Red.ToArgb(), Painted(window).GetPixel(centre.X, centre.Y).ToArgb());
                window.Close();
            }
        }

        [Fact]
        public void MirrorXAndAnOffsetOfNegativeNumbersOnTheCommandLineMirrorAndMoveTheLoadedLayer()
        {
            using (new TestSettings())
            using (var window = new MainForm(new[] { "-MirrorX", "-Offset", "-100", "-2", RedImage() }))
            {
                // The image spans 0 to 1000 in x. Mirroring gives -1000 to 0, and an offset of
                // -100 moves it to -1100 to -100. The y offset of -2 puts the top at -2.
                var bounds = window.Document.Layers.FindEntity("viewer-test-image").GetBounds();

                Assert.Equal(-1100, bounds.Left, 1);
                Assert.Equal(-100, bounds.Right, 1);
                Assert.Equal(-2, bounds.Top, 1);
            }
        }

        internal static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            // Depth first: each child is yielded before its own children, and the parent itself is
            // not yielded.
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandchild in AllControls(child))
                    yield return grandchild;
            }
        }
    }
}
