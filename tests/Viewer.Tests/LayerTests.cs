using Cad.PadSymbols;
using CircleShapes;
using Geometry2;
using Xunit;

namespace Viewer.Tests
{
    public class LayerTests
    {
        [Fact]
        public void ALayerWithARoundPadHasItsBoundsAndIsHitAtItsCentreOnly()
        {
            var layer = new App.Shapes.Shape("top", null, "top.gbr", null);
            var aperture = new CircleSymbol { Id = 10, Size = 20 };
            aperture.Bounds = Equality.GeometryMath.CreateRectangle(-10, -10, 20, 20);
            layer.Group.Observer.Add(aperture);
            var pad = new PadSymbol { Layer = layer.Group, ApertureIndex = 10, PadDiameter = 20, Location = new MilPoint(100, 50) };
            pad.RecalculateLocation();
            layer.Group.Selectables.Add(pad);
            layer.UpdateGroupBounds();

            Assert.Equal(90, layer.GetBounds().Left, 6);
            Assert.Equal(110, layer.GetBounds().Right, 6);
            Assert.Same(pad, layer.HitTest(new MilPoint(100, 50), true));
            Assert.Null(layer.HitTest(new MilPoint(300, 300), true));
        }
    }
}
