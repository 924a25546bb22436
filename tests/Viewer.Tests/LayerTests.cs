/*
 * Tests layer geometry and document bookkeeping on layers built by hand. NewLayer gives a layer a
 * 20 mil round aperture D10, and AddTrack adds a track drawn with it and refreshes the layer
 * bounds. The tests check bounds and hit testing, cloning of a rotated pad, unique layer names,
 * shown layers and their colours, and the selection counter with its change event. Each item is
 * assigned the layer's group and recomputed (Update or RecalculateLocation) before
 * UpdateGroupBounds folds it into the layer's bounds.
 */
using System.Drawing;
using App.Schematic.Graphics;
using Cad.PadSymbols;
using CadArcShapes;
using CadGeometry;
using CircleShapes;
using Geometry2;
using Xunit;

namespace Viewer.Tests
{
    public class LayerTests
    {
        /// <summary>A layer with a 20 mil round aperture, D10.</summary>
        internal static App.Shapes.Shape NewLayer(string name, DrawingLayers.DrawingDocument document)
        {
            // The document may be null for tests that do not need one.
            var layer = new App.Shapes.Shape(name, document, name + ".gbr", null);
            var aperture = new CircleSymbol { Id = 10, Size = 20 };
            // The bounds are a 20 by 20 square centred on the origin, matching the aperture's size
            // of 20.
            aperture.Bounds = Equality.GeometryMath.CreateRectangle(-10, -10, 20, 20);
            layer.Group.Observer.Add(aperture);
            return layer;
        }

        /// <summary>
        /// Update computes the track's bounds from aperture 10 before the track is added, and
        /// UpdateGroupBounds then widens the layer to cover it.
        /// </summary>
        private static SchematicLine AddTrack(App.Shapes.Shape layer, double x1, double y1, double x2, double y2)
        {
            var track = new SchematicLine { Layer = layer.Group, ApertureIndex = 10, StartPoint = new MilPoint(x1, y1), EndPoint = new MilPoint(x2, y2) };
            track.Update();
            layer.Group.Selectables.Add(track);
            layer.UpdateGroupBounds();
            return track;
        }

        [Fact]
        public void ALayerOfTrackPadArcAndRegionCoversThemAllAndIsHitAtThePadOnly()
        {
            var layer = NewLayer("top", null);
            AddTrack(layer, 0, 0, 1000, 0);
            var pad = new PadSymbol { Layer = layer.Group, ApertureIndex = 10, PadDiameter = 20, Location = new MilPoint(100, 50) };
            pad.RecalculateLocation();
            var arc = new ArcShape { Layer = layer.Group, ApertureIndex = 10, StartPoint = new MilPoint(1600, 0), EndPoint = new MilPoint(1400, 0), ControlPoint = new MilPoint(1500, 0) };
            arc.Update();
            var region = new SurfaceShape { Layer = layer.Group, Bounds = Equality.GeometryMath.RectangleFromPoints(0, -400, 300, -200) };
            layer.Group.Selectables.Add(pad);
            layer.Group.Selectables.Add(arc);
            layer.Group.Selectables.Add(region);
            layer.UpdateGroupBounds();

            // Left is -10, the track start at 0 minus the 10 mil half-width. Right is 1610, the
            // arc end at 1600 plus 10. Top is -400, the region's edge.
            Geometry.RectangleD bounds = layer.GetBounds();
            Assert.Equal(-10, bounds.Left, 6);
            Assert.Equal(1610, bounds.Right, 6);
            Assert.Equal(-400, bounds.Top, 6);
            Assert.Equal(110, bounds.Bottom, 6);
            // A point at the pad's centre returns the pad, and a point far from every item returns
            // null.
            Assert.Same(pad, layer.HitTest(new MilPoint(100, 50), true));
            Assert.Null(layer.HitTest(new MilPoint(3000, 3000), true));
        }

        [Fact]
        public void ACopyOfATurnedPadKeepsItsTurn()
        {
            var layer = NewLayer("top", null);
            // A 20 by 40 rectangle; after a 90 degree turn the pad's bounds width is 40, and the
            // clone must keep that width.
            var aperture = new Shapes.RoundedRect.RoundedRectSymbol { Id = 11, Width = 20, Height = 40, Size = 20, Kind = CADClasses.Symbol_Type.rect };
            aperture.Bounds = Equality.GeometryMath.CreateRectangle(-10, -20, 20, 40);
            layer.Group.Observer.Add(aperture);
            var pad = new PadSymbol { Layer = layer.Group, ApertureIndex = 11, Location = new MilPoint(0, 0) };
            pad.Rotate(90);

            var copy = (PadSymbol)pad.Clone();

            Assert.Equal(pad.Bounds.Width, copy.Bounds.Width, 6);
            Assert.Equal(40, copy.Bounds.Width, 6);
        }

        [Fact]
        public void TheDocumentNamesLayersUniquelyColoursShownOnesAndCoversThemAll()
        {
            using (new TestSettings())
            {
                var document = new GerberViewer.BoardCanvas(100, 100, 50, 50).Layers;
                var first = NewLayer("top", document);
                AddTrack(first, 0, 0, 100, 0);
                var second = NewLayer("top", document);
                AddTrack(second, 500, 500, 600, 500);

                // AddEntity returns the label it assigns: the first "top" keeps its name and the
                // second becomes "top_1".
                Assert.Equal("top", document.AddEntity("top", first));
                Assert.Equal("top_1", document.AddEntity("top", second));
                document.SetSelected("top_1", true);
                Assert.True(document.IsSelected("top_1"));
                Assert.False(document.IsSelected("top"));
                Assert.NotEqual(Color.Empty, second.GetColor());
                // Extents run from -10 (first track start 0 minus 10) to 610 (second track end 600
                // plus 10).
                Assert.Equal(-10, document.GetExtents().Left, 6);
                Assert.Equal(610, document.GetExtents().Right, 6);
            }
        }

        [Fact]
        public void TheSelectionCountsItsItemsOnceAndReportsEachChange()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                var layer = NewLayer("top", window.Document.Layers);
                var track = AddTrack(layer, 0, 0, 100, 0);
                int changes = 0;
                // Counts every change event raised by the selection.
                window.Document.Selection.AddSelectionChanged(() => changes++);

                track.Select(true);
                // Selecting an item that is already selected adds nothing and raises no event, so
                // the count and the change total both stay at 1.
                track.Select(true);
                Assert.Equal(1, window.Document.Selection.Count);
                Assert.True(track.IsSelected);
                Assert.Equal(1, changes);

                track.Deselect(true);
                // The first deselect raises the second event; the repeated one raises none.
                track.Deselect(true);
                Assert.Equal(0, window.Document.Selection.Count);
                Assert.False(track.IsSelected);
                Assert.Equal(2, changes);
            }
        }
    }
}
