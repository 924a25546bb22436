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
            Assert.Equal(InputFilter.FormatTypes.ASCII, new CamFileLoader("notes.txt", Encoding.ASCII.GetBytes("a plain note\r\n")).Settings.Format);
            Assert.Equal(InputFilter.FormatTypes.unknown, new CamFileLoader("blob.bin", new byte[] { 0, 1, 2, 3, 200 }).Settings.Format);
        }

        [Fact]
        public void AGerberHeaderDefinesItsAperturesInItsUnitsAndTheHiddenDrawingLinesLeaveNoData()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                const string file = "G04 two apertures*\n%FSLAX24Y24*%\n%MOIN*%\n%ADD10C,0.010*%\n%ADD11R,0.020X0.030*%\n%LPD*%\nD10*\nX0Y0D02*\nX10000Y0D01*\nM02*\n";
                var layer = new App.Shapes.Shape("top", window.Document.Layers, "top.gbr", null);

                var parser = new GerberImport.GerberParser(new CamFormats.FormatSettings(), "top.gbr", Encoding.ASCII.GetBytes(file), layer);

                SymbolCache.SymbolTable apertures = layer.Group.Observer;
                Assert.Equal(CADClasses.Symbol_Type.r, apertures.GetSymbolKind(10));
                Assert.Equal(10, apertures.GetSymbolDiameter(10), 6);
                Assert.Equal(CADClasses.Symbol_Type.rect, apertures.GetSymbolKind(11));
                Assert.Equal(20, apertures.Find(11).Bounds.Width, 6);
                Assert.Equal(30, apertures.Find(11).Bounds.Height, 6);
                Assert.False(parser.IsLoaded);
                Assert.EndsWith("No data found", parser.Log.ToString().TrimEnd());
            }
        }

        [Fact]
        public void AnExcellonFileWhoseCommandsAreHiddenAddsNoLayerAndLogsNoData()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                var file = new CamFileLoader("drill.drl", Encoding.ASCII.GetBytes("M48\nINCH,LZ\nT1C0.035\n%\nT1\nX010000Y010000\nM30\n"));
                file.Settings.Format = InputFilter.FormatTypes.Excellon2;
                file.Settings.AutoDetect = false;
                var log = new StringBuilder();

                Assert.Null(window.Document.LoadFile(file, ref log));
                Assert.Contains(Resources2.StringTable.Get(14252), log.ToString());
                Assert.Equal(0, window.Document.Layers.Count());
            }
        }

        [Fact]
        public void TheImportDialogListsTheTextFilesOfAFolderAndLeavesBinaryFilesOut()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "viewer-test-folder");
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "drill.drl"), "M48\nT1C0.035\nM30\n");
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(folder, "photo.bin"), new byte[] { 0, 1, 2, 3, 200 });
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            using (var dialog = new FileImport.MainForm(window))
            {
                dialog.LoadFolder(folder, false);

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
            Assert.True(evaluator.TryEvaluate("2.5", out value));
            Assert.Equal(2.5, value, 6);
            Assert.False(evaluator.TryEvaluate("", out value));
        }
    }
}
