/*
 * Tests the path from raw file bytes to layer content. CamFileLoader turns a file name and its
 * bytes into format settings. Document.LoadFile or a GerberParser then builds a layer's aperture
 * table and drawable items and writes a log. The folder import dialog and the expression evaluator
 * are also checked on small inputs. Most tests open a MainForm inside TestSettings so that a
 * document and its layer collection exist. The Gerber tests share GerberHeader and TrackLines and
 * change one detail each, then assert coordinates, aperture sizes and the counts in the log.
 */
using System;
using System.Linq;
using System.Text;
using CamFileFormats;
using Xunit;

namespace Viewer.Tests
{
    public class ImportTests
    {
        [Fact]
        public void TheLoaderCallsATextFileAsciiAndLeavesABinaryFileUnknown()
        {
            // A short CRLF-terminated text is detected as ASCII, while bytes that include 0 and
            // 200 leave the format unknown.
            Assert.Equal(InputFilter.FormatTypes.ASCII, new CamFileLoader("notes.txt", Encoding.ASCII.GetBytes("a plain note\r\n")).Settings.Format);
            Assert.Equal(InputFilter.FormatTypes.unknown, new CamFileLoader("blob.bin", new byte[] { 0, 1, 2, 3, 200 }).Settings.Format);
        }

        [Fact]
        public void AGerberHeaderDefinesItsAperturesInItsUnitsAndTheHiddenDrawingLinesLeaveNoData()
        {
            // The using statements unwind in reverse order, so the window is disposed before
            // TestSettings.
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                // In Gerber terms the header sets absolute coordinates with leading zeros omitted
                // in a 2.4 format and inch units, and it defines round aperture D10 of 0.010 and
                // rectangle D11 of 0.020 by 0.030. The asserts below show that these definitions
                // are read while the move and draw lines produce nothing.
                const string file = "G04 two apertures*\n%FSLAX24Y24*%\n%MOIN*%\n%ADD10C,0.010*%\n%ADD11R,0.020X0.030*%\n%LPD*%\nD10*\nX0Y0D02*\nX10000Y0D01*\nM02*\n";
                var layer = new App.Shapes.Shape("top", window.Document.Layers, "top.gbr", null);

                // Parsing happens inside the constructor: after it returns, the layer's aperture
                // table is filled and IsLoaded and Log are set.
                var parser = new GerberImport.GerberParser(new CamFormats.FormatSettings(), "top.gbr", Encoding.ASCII.GetBytes(file), layer);

                // The layer group's Observer holds the apertures keyed by D-code.
                SymbolCache.SymbolTable apertures = layer.Group.Observer;
                Assert.Equal(CADClasses.Symbol_Type.r, apertures.GetSymbolKind(10));
                // Sizes are stored in mils: 0.010 in × 1000 = 10, and the rectangle's 0.020 by
                // 0.030 becomes the 20 by 30 checked next.
                Assert.Equal(10, apertures.GetSymbolDiameter(10), 6);
                Assert.Equal(CADClasses.Symbol_Type.rect, apertures.GetSymbolKind(11));
                Assert.Equal(20, apertures.Find(11).Bounds.Width, 6);
                Assert.Equal(30, apertures.Find(11).Bounds.Height, 6);
                Assert.False(parser.IsLoaded);
                // TrimEnd drops the trailing line break, so the last log line must be exactly this
                // text.
                Assert.EndsWith("No data found", parser.Log.ToString().TrimEnd());
            }
        }

        // Gerber files that carry the stand-in table's texts where the reader compares with
        // StringTable.Get(N), so that the literal code after those comparisons is reached.
        const string GerberHeader = "#16740 #17718 #17740 #17806*\n%FSLAX24Y24*%\n%MOIN*%\n%ADD1673410C,0.010*%\n%ADD1673411R,0.020X0.030*%\n%LPD*%\n#1673410*\n";
        /// <summary>
        /// Appended after GerberHeader by the tests below; on its own it yields the single track
        /// those tests find.
        /// </summary>
        const string TrackLines = "#14464Y0#14470#17052*\n#14464Y10000#14470#17034*\n";

        /// <summary>
        /// Wraps the text as top.gbr and requires auto-detection to choose Gerber274x before
        /// loading. LoadFile returns the new layer and writes its log into the builder passed by
        /// ref, and that text is handed back through log.
        /// </summary>
        static App.Shapes.Shape LoadGerber(MainForm window, string text, out string log)
        {
            var file = new CamFileLoader("top.gbr", Encoding.ASCII.GetBytes(text));
            Assert.Equal(InputFilter.FormatTypes.Gerber274x, file.Settings.Format);
            var builder = new StringBuilder();
            App.Shapes.Shape layer = window.Document.LoadFile(file, ref builder);
            log = builder.ToString();
            return layer;
        }

        [Fact]
        public void AGerberFileGivesItsTrackAndFlashAtTheirCoordinatesAndCountsEachUnderItsLabel()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                string log;
                // Before M02 the extra lines add one flash with the rectangular aperture, which is
                // why the flash bounds are 20 by 30.
                var layer = LoadGerber(window, GerberHeader + TrackLines + "#1673411*\n#14464Y20000#14470#17070*\nM02*\n", out log);

                var track = layer.Group.Selectables.OfType<App.Schematic.Graphics.SchematicLine>().Single();
                // Rounding to 6 places keeps floating-point noise from unit scaling out of the
                // exact array comparison.
                Assert.Equal(new[] { 1446.4, 0, 1446.4, 1000 }, new[] { track.StartPoint.X, track.StartPoint.Y, track.EndPoint.X, track.EndPoint.Y }.Select(v => Math.Round(v, 6)));
                // The track runs along y, so its bounds width is the 10 mil round aperture's
                // diameter.
                Assert.Equal(10, track.Bounds.Width, 6);
                var flash = layer.Group.Selectables.OfType<Cad.PadSymbols.PadSymbol>().Single();
                Assert.Equal(new[] { 1446.4, 2000 }, new[] { flash.Location.X, flash.Location.Y }.Select(v => Math.Round(v, 6)));
                Assert.Equal(20, flash.Bounds.Width, 6);
                Assert.Equal(30, flash.Bounds.Height, 6);
                // Carriage returns are stripped so the expected lines can end in "\n". The label
                // spacing must match character for character: one track, no arcs, one pad and no
                // macro pads.
                string summary = log.Replace("\r", "");
                Assert.Contains("Track (+8/+D1) :  1\n", summary);
                Assert.Contains("Arc (+D2):  0\n", summary);
                Assert.Contains("Pad (+D3): 1\n", summary);
                Assert.Contains("Macro Pad:0\n", summary);
            }
        }

        [Fact]
        public void AMillimetreFileGivesItsApertureAndCoordinatesInMil()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                string log;
                // With %MOMM*% the aperture is 0.254 mm = 0.01 in = 10 mil, so the diameter is
                // unchanged. The same coordinate digits now mean millimetres, so every position
                // shrinks by 25.4: 1446.4 becomes 1446.4 / 25.4 ≈ 56.945.
                var layer = LoadGerber(window, GerberHeader.Replace("%MOIN*%", "%MOMM*%").Replace("C,0.010", "C,0.254") + TrackLines + "M02*\n", out log);

                var track = layer.Group.Selectables.OfType<App.Schematic.Graphics.SchematicLine>().Single();
                Assert.Equal(10, layer.Group.Observer.GetSymbolDiameter(1673410), 4);
                Assert.Equal(1446.4 / 25.4, track.EndPoint.X, 4);
                Assert.Equal(1000 / 25.4, track.EndPoint.Y, 4);
            }
        }

        [Fact]
        public void ARegionAfterATrackGivesOneLayerWithTheTrackAndTheRegionThroughItsPoints()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                string log;
                // After the shared track lines, the file opens a region, gives its points and
                // closes it with G37. Two point lines are broken by a newline in the middle of a
                // coordinate, and the asserted points show how they are read.
                var layer = LoadGerber(window, GerberHeader + TrackLines + "#16810*\nG54D1673410*\nG55#14464Y0#14470*\nG55#14464Y10000#14470*\nG55#14464\n0Y10000#14470*\nG55#14470\n0*\nG55#14464*\nG37*\nM02*\n", out log);

                Assert.NotNull(layer);
                Assert.Single(layer.Group.Selectables.OfType<App.Schematic.Graphics.SchematicLine>());
                var region = layer.Group.Selectables.OfType<CadGeometry.SurfaceShape>().Single();
                // Only the start point of each contour segment is collected. Invariant formatting
                // keeps '.' as the decimal mark under any current culture.
                var points = ((App.Geometry.SegmentedCurve) region.Contours[0]).segments.Cast<App.Schematic.Graphics.SchematicLine>().Select(l => FormattableString.Invariant($"{Math.Round(l.StartPoint.X, 6)},{Math.Round(l.StartPoint.Y, 6)}")).ToList();
                Assert.Contains("1446.4,0", points);
                Assert.Contains("1446.4,1000", points);
                Assert.Contains("14464,1000", points);
                Assert.Contains("14464,14470", points);
                Assert.Contains("1446.4,14470", points);
            }
        }

        [Fact]
        public void ASignedCoordinateWithTrailingZerosOmittedIsPaddedAfterItsSign()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                string log;
                // %FSTAX means trailing zeros are omitted, so the digits fill from the left after
                // the sign. In 2.4 format "-12" pads to -120000, which is -12.0000 in, or -12000
                // mil; "12" gives +12000.
                var layer = LoadGerber(window, GerberHeader.Replace("%FSLAX", "%FSTAX") + "#14464Y-12#14470#17052*\n#14464Y12#14470#17034*\nM02*\n", out log);

                var track = layer.Group.Selectables.OfType<App.Schematic.Graphics.SchematicLine>().Single();
                Assert.Equal(-12000, track.StartPoint.Y, 6);
                Assert.Equal(12000, track.EndPoint.Y, 6);
            }
        }

        [Fact]
        public void AMacroLeftOpenAtTheEndOfTheFileKeepsTheTrackBeforeIt()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                string log;
                // %AMBOX opens an aperture macro whose closing % never arrives before M02; the
                // track read before it must still be kept.
                var layer = LoadGerber(window, GerberHeader + TrackLines + "%AMBOX*\n21,1,1,1,0,0,0*\nM02*\n", out log);

                Assert.NotNull(layer);
                Assert.Single(layer.Group.Selectables.OfType<App.Schematic.Graphics.SchematicLine>());
            }
        }

        [Fact]
        public void SeveralCommandsOnOneLineGiveTheSameAsThoseCommandsOnSeparateLines()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                // The asserts expect these four commands to yield three items. The second load
                // joins them without separators and must parse to the same result.
                string[] commands = { "#14464Y0#14470#17052*", "#14464Y10000#14470#17034*", "#14464Y20000#14470D01*", "#14464Y30000#14470D01*" };
                string separateLog, oneLineLog;
                var separate = LoadGerber(window, GerberHeader + string.Join("\n", commands) + "\nM02*\n", out separateLog);
                // Both files load into the same window, and each LoadFile returns its own layer,
                // so the two results can be compared.
                var oneLine = LoadGerber(window, GerberHeader + string.Join("", commands) + "\nM02*\n", out oneLineLog);

                // The logs are compared whole, so any difference in the counts makes the test
                // fail.
                Assert.Equal(separateLog, oneLineLog);
                Assert.Equal(3, oneLine.Group.Selectables.Count);
                Assert.Equal(separate.Group.Selectables.OfType<App.Schematic.Graphics.SchematicLine>().Select(l => l.EndPoint),
                             oneLine.Group.Selectables.OfType<App.Schematic.Graphics.SchematicLine>().Select(l => l.EndPoint));
            }
        }

        [Fact]
        public void AnExcellonFileWhoseCommandsAreHiddenAddsNoLayerAndLogsNoData()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                var file = new CamFileLoader("drill.drl", Encoding.ASCII.GetBytes("M48\nINCH,LZ\nT1C0.035\n%\nT1\nX010000Y010000\nM30\n"));
                // The format is forced and auto-detection turned off, so the loader keeps the
                // Excellon2 choice.
                file.Settings.Format = InputFilter.FormatTypes.Excellon2;
                file.Settings.AutoDetect = false;
                var log = new StringBuilder();

                Assert.Null(window.Document.LoadFile(file, ref log));
                // The log must contain the resource table's text for entry 14252, and no layer may
                // be added.
                Assert.Contains(Resources2.StringTable.Get(14252), log.ToString());
                Assert.Equal(0, window.Document.Layers.Count());
            }
        }

        [Fact]
        public void TheImportDialogListsTheTextFilesOfAFolderAndLeavesBinaryFilesOut()
        {
            // A fixed folder in the temp directory; it is created here and deleted recursively
            // after the window and dialog are disposed.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "viewer-test-folder");
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "drill.drl"), "M48\nT1C0.035\nM30\n");
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(folder, "photo.bin"), new byte[] { 0, 1, 2, 3, 200 });
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            using (var dialog = new FileImport.MainForm(window))
            {
                dialog.LoadFolder(folder, false);

                // Rows are found by walking every nested control. Only the drill file gets a row,
                // and that row's option is unchecked.
                var rows = MainFormTests.AllControls(dialog).OfType<FileInputControls.InputFileControl>().ToList();
                Assert.Equal("drill.drl", rows.Single().FileName);
                Assert.False(rows.Single().IsOptionChecked());
            }
            System.IO.Directory.Delete(folder, true);
        }

        [Fact]
        public void TheEvaluatorReadsAPlainNumberAndRefusesAnEmptyText()
        {
            var evaluator = new Calculator.ExpressionEvaluator();
            double value;
            // A plain number parses to its value, and an empty text returns false.
            Assert.True(evaluator.TryEvaluate("2.5", out value));
            Assert.Equal(2.5, value, 6);
            Assert.False(evaluator.TryEvaluate("", out value));
        }
    }
}
