/*
 * Tests the tool windows opened from the main menu: measure, image calibration, attributes, colour
 * palette, selection list, the list's context menu and the layer report. FixView pins the view so
 * that At can turn world mils into a window message at a known panel pixel. The tools receive
 * these messages through PreFilterMessage, as they would from the message loop. Open clicks a menu
 * item by its text and returns the newest owned form of the requested type. ShowPads builds a
 * layer of evenly spaced pads, and Number reads the number at the start of a readout.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Geometry2;
using Xunit;

namespace Viewer.Tests
{
    public class ToolTests
    {
        /// <summary>Scale 1/2 with world (0,0) at screen (0,1200): world (x,y) is screen (x/2, 1200 - y/2).</summary>
        private static void FixView(MainForm window)
        {
            window.Document.CoordinatesForRendering.Scale = 0.5;
            window.Document.CoordinatesForRendering.Offset = new MilPoint(0, 1200);
        }

        private static Message At(MainForm window, int msg, double x, double y)
        {
            // For example, world (300, 400) becomes screen (150, 1000). The y value goes in the
            // high word and x in the low word, as in Windows mouse messages; this only works for
            // non-negative pixels that fit in 16 bits.
            int sx = (int)(x / 2), sy = (int)(1200 - y / 2);
            return Message.Create(window.RenderPanel.Handle, msg, IntPtr.Zero, (IntPtr)((sy << 16) | sx));
        }

        private static T Open<T>(MainForm window, string menu, string item) where T : Form
        {
            var top = window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == menu);
            top.DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == item).PerformClick();
            // Last picks the form just opened if several of that type are owned.
            return window.OwnedForms.OfType<T>().Last();
        }

        /// <summary>Shows a layer "top" of 20 mil pads on the x axis, 100 mil apart from the origin.</summary>
        private static Board.Primitive[] ShowPads(MainForm window, int count)
        {
            var layer = LayerTests.NewLayer("top", window.Document.Layers);
            for (int i = 0; i < count; i++)
            {
                // Pad i sits at (100·i, 0).
                var pad = new Cad.PadSymbols.PadSymbol { Layer = layer.Group, ApertureIndex = 10, PadDiameter = 20, Location = new MilPoint(100 * i, 0) };
                pad.RecalculateLocation();
                layer.Group.Selectables.Add(pad);
            }
            layer.UpdateGroupBounds();
            // The label assigned by the document becomes the layer's label before the window shows
            // it.
            layer.Label = window.Document.Layers.AddEntity("top", layer);
            window.AddLayer(layer);
            return layer.Group.Selectables.Cast<Board.Primitive>().ToArray();
        }

        private static double Number(string text)
        {
            // Reads digits, '.' and '-' up to the first other character and parses them in
            // invariant culture, so "500.0000 mil" gives 500. A readout that does not start with a
            // number throws.
            return double.Parse(new string(text.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray()), System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void MeasuringTwoPointsGivesTheirDistanceInMilsAndInMillimetres()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                window.Show();
                FixView(window);
                var measure = Open<PcbMeasurement.MeasureForm>(window, "&Tools", "&Measure");
                // 0x0201 is the Windows left-button-down message. From (0,0) to (300,400) is a
                // 3-4-5 triangle, so the distance is 500 mil.
                Message first = At(window, 0x0201, 0, 0), second = At(window, 0x0201, 300, 400);

                measure.PreFilterMessage(ref first);
                measure.PreFilterMessage(ref second);
                Assert.Equal(500, Number(measure.distanceValue.Text), 4);

                Utilities.AppHelper.Selection.SetUseMillimeters(true);
                measure.UpdateReadout(false);
                // 500 mil × 0.0254 = 12.7 mm once the unit setting switches to millimetres and the
                // readout is refreshed.
                Assert.Equal(12.7, Number(measure.distanceValue.Text), 4);
                measure.Close();
            }
        }

        [Fact]
        public void MeasuringTwoPadsGivesTheClearanceBetweenTheirEdges()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                window.Show();
                ShowPads(window, 2);
                FixView(window);
                var measure = Open<PcbMeasurement.MeasureForm>(window, "&Tools", "&Measure");
                measure.nowMeasureState = GerberLanlerix.Dialogs.MeasureType.Object;
                // In object mode the pads at 0 and 100 are measured edge to edge: 100 between
                // centres minus two 10 mil radii gives 80.
                Message first = At(window, 0x0201, 0, 0), second = At(window, 0x0201, 100, 0);

                measure.PreFilterMessage(ref first);
                measure.PreFilterMessage(ref second);
                Assert.Equal(80, Number(measure.distanceValue.Text), 1);
                measure.Close();
            }
        }

        /// <summary>Presses Start and double-clicks source 1, target 1, source 2 and target 2.</summary>
        private static void Register(MainForm window, CalibrationTools.CalibrationForm calibration, params MilPoint[] points)
        {
            ((Button)typeof(CalibrationTools.CalibrationForm).GetField("startButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(calibration)).PerformClick();
            foreach (var point in points)
            {
                // 0x0203 is the Windows left-button double-click message; the points are taken in
                // the order source 1, target 1, source 2, target 2.
                Message click = At(window, 0x0203, point.X, point.Y);
                calibration.PreFilterMessage(ref click);
            }
        }

        [Fact]
        public void ATwoPointRegistrationScalesAndMovesTheImageOntoItsTargets()
        {
            using (new TestSettings())
            using (var window = new MainForm(new[] { MainFormTests.RedImage() }))
            {
                window.Show();
                FixView(window);
                var calibration = Open<CalibrationTools.CalibrationForm>(window, "&Tools", "&Calibrate image");
                // The 1000 by 500 image sits at the origin. Source x runs 0 to 1000 and target x
                // 100 to 2100, a scale of 2; y maps 0 to 500 onto 100 to 1100, also 2. So the
                // bounds become 100 to 2100 by 100 to 1100.
                Register(window, calibration, new MilPoint(0, 0), new MilPoint(100, 100), new MilPoint(1000, 500), new MilPoint(2100, 1100));

                var bounds = calibration.document.GetBounds();
                Assert.Equal(100, bounds.Left, 1);
                Assert.Equal(100, bounds.Top, 1);
                Assert.Equal(2100, bounds.Right, 1);
                Assert.Equal(1100, bounds.Bottom, 1);

                // Two points on one vertical line leave the width as it is and stretch the height.
                Register(window, calibration, new MilPoint(100, 100), new MilPoint(100, 100), new MilPoint(100, 1100), new MilPoint(100, 2100));

                // With x unscaled the width stays 2000. In y, 100 to 1100 maps onto 100 to 2100, a
                // scale of 2, so the height doubles from 1000 to 2000.
                bounds = calibration.document.GetBounds();
                Assert.Equal(100, bounds.Left, 1);
                Assert.Equal(2100, bounds.Right, 1);
                Assert.Equal(100, bounds.Top, 1);
                Assert.Equal(2100, bounds.Bottom, 1);
                calibration.Close();
            }
        }

        [Fact]
        public void TheCalibrationWindowOpensOnTheImagesOwnDisplaySettingsAndLeavesThemAsTheyAre()
        {
            using (new TestSettings())
            using (var window = new MainForm(new[] { MainFormTests.RedImage() }))
            {
                var image = (App.Imaging.ImageLayer)window.Document.Layers.FindEntity("viewer-test-image");
                // These values are set before the window opens, and the asserts require them to be
                // unchanged afterwards, with the arrow check box ticked.
                image.Smooth = false;
                image.Antialias = false;
                image.UseSharpen = true;

                var calibration = Open<CalibrationTools.CalibrationForm>(window, "&Tools", "&Calibrate image");

                Assert.False(image.Smooth);
                Assert.False(image.Antialias);
                Assert.True(image.UseSharpen);
                Assert.True(((CheckBox)typeof(CalibrationTools.CalibrationForm).GetField("arrowCheckBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(calibration)).Checked);
                calibration.Close();
            }
        }

        [Fact]
        public void AfterTheCalibrationWindowMirrorsAnImageTheDocumentsExtentsAreTheMirroredImages()
        {
            using (new TestSettings())
            using (var window = new MainForm(new[] { MainFormTests.RedImage() }))
            {
                var calibration = Open<CalibrationTools.CalibrationForm>(window, "&Tools", "&Calibrate image");
                ((Button)typeof(CalibrationTools.CalibrationForm).GetField("mirrorHorizontalButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(calibration)).PerformClick();

                // Mirroring horizontally turns the 0 to 1000 image into -1000 to 0, and the
                // document extents must equal the calibrated image's bounds.
                Assert.Equal(-1000, window.Document.Layers.GetExtents().Left, 1);
                Assert.Equal(calibration.document.GetBounds(), window.Document.Layers.GetExtents());
                calibration.Close();
            }
        }

        [Fact]
        public void AttributesListASelectedPadAndItsDCodeRowSelectsTheLayersItemsWithThatCode()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                window.Show();
                var pads = ShowPads(window, 3);
                // Pads 0 and 1 share tool 10, and pad 2 uses 11.
                pads[0].ToolNumber = pads[1].ToolNumber = 10;
                pads[2].ToolNumber = 11;
                pads[0].Select(true);

                var dialog = Open<ItemInspection.AttributeDialog>(window, "&Edit", "A&ttributes");
                var rows = MainFormTests.AllControls(dialog).OfType<ListView>().Single();
                // The dialog lists one row per attribute; row 2 is the D-code and row 3 the
                // polarity.
                Assert.Equal(new[] { "Type", "Symbol", "DCode", "Polarity" }, rows.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal("D10", rows.Items[2].SubItems[1].Text);
                Assert.Equal("Positive", rows.Items[3].SubItems[1].Text);

                rows.Items[2].Selected = true;
                // Double-clicking the D-code row selects the layer's items that use D10, so pad 1
                // becomes selected and pad 2 does not.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(rows, new object[] { EventArgs.Empty });
                Assert.True(pads[1].IsSelected);
                Assert.False(pads[2].IsSelected);
            }
        }

        [Fact]
        public void AColourChangedInThePaletteIsTheColourTheLayerDrawsInOnceTheWindowCloses()
        {
            using (var board = new MainFormTests.BoardWindow())
            {
                var colours = Open<ColorPalette.ColorPaletteForm>(board.Window, "&View", "&Colours");
                // The palette's first colour as a colour button would leave it; SetColor would
                // also save the palette, whose element names are hidden texts (README).
                var palette = (System.Drawing.Color[])typeof(Palettes.ColorPalette2).GetField("colors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board.Window.Document.Layers.UserLayers);
                // The palette's first colour is written straight into its private array; after the
                // window closes, the track must be drawn in that colour.
                palette[0] = System.Drawing.Color.Orange;
                colours.Close();

                Assert.Equal(System.Drawing.Color.Orange.ToArgb(), board.PixelAt(board.OnScreen(500, 0)).ToArgb());
            }
        }

        [Fact]
        public void TheSelectionListListsTheSelectedItemsFiltersAColumnAndSortsNumbersByValue()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                window.Show();
                foreach (Board.Primitive pad in ShowPads(window, 12))
                    pad.Select(false);

                var browser = Open<ResultsBrowser.MainForm>(window, "&Edit", "Selection &list");
                var rows = MainFormTests.AllControls(browser).OfType<Controls.ResultListView>().Single();
                // Pumps messages for up to 100 rounds of 20 ms, about 2 s, until all 12 rows
                // appear.
                for (int wait = 0; wait < 100 && rows.Items.Count < 12; wait++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.Equal(12, rows.Items.Count);

                // A numeric sort gives "1", "2", "3" first, where a text sort would put "10" and
                // "11" right after "1".
                rows.SortByColumn(0, true);
                Assert.Equal(new[] { "1", "2", "3" }, rows.Items.Cast<ListViewItem>().Take(3).Select(i => i.Text));

                // The filter ">10" keeps only the rows whose first column is 11 or 12.
                rows.SetColumnFilter(0, ">10");
                Assert.Equal(new[] { "11", "12" }, rows.Items.Cast<ListViewItem>().Select(i => i.Text));
                browser.Close();
            }
        }

        [Fact]
        public void EachRightClickRebuildsTheListsOwnEntriesOnceOnAnEmptyContextMenu()
        {
            using (var list = new Controls.ResultListView { CanCopy = true, CanExport = true, ContextMenuStrip = new ContextMenuStrip() })
            {
                // The builder is a private method declared on FilterSettings and is invoked on the
                // list itself. Calling it twice must leave three entries, not six.
                MethodInfo build = typeof(FilteredListView.FilterSettings).GetMethod("createDynamicContextMenu", BindingFlags.NonPublic | BindingFlags.Instance);
                build.Invoke(list, null);
                int entries = list.ContextMenuStrip.Items.Count;
                build.Invoke(list, null);

                Assert.Equal(3, entries);
                Assert.Equal(entries, list.ContextMenuStrip.Items.Count);
            }
        }

        [Fact]
        public void TheLayerReportGivesTheLayersSizeInTheUnitSetting()
        {
            using (new TestSettings())
            using (var window = new MainForm(new[] { MainFormTests.RedImage() }))
            {
                Utilities.AppHelper.Selection.SetUseMillimeters(true);
                var report = Open<DrawingReport.ReportForm>(window, "&Layers", "&Report");
                string text = MainFormTests.AllControls(report).OfType<TextBox>().Single().Text;

                // The 1000 by 500 mil image is reported as 1000 × 0.0254 = 25.4 mm by 500 × 0.0254
                // = 12.7 mm.
                Assert.Contains("Width: 25.4 mm", text);
                Assert.Contains("Height: 12.7 mm", text);
                report.Close();
            }
        }
    }
}
