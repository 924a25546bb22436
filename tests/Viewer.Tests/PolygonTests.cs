using System.Collections;
using Geometry;
using Geometry.Shapes;
using Geometry2;
using PolygonOps;
using Xunit;

namespace Viewer.Tests
{
    public class PolygonTests
    {
        private static ShapePath Square(double x, double y, double size)
        {
            var square = new ShapePath();
            square.AddRectangleCoords(x, y, size, size);
            square.IsClosed = true;
            square.RecalculateEnvelope();
            square.RebuildIndex(true);
            return square;
        }

        [Fact]
        public void UnionOfOverlappingSquaresCoversBothAndPointTestsFollowIt()
        {
            ShapePath union = PolygonOperations.UnionContours(new ArrayList { Square(0, 0, 100), Square(50, 50, 100) }, false);
            RectangleD bounds = union.EnsureEnvelope();
            Assert.Equal(0, bounds.Left, 6);
            Assert.Equal(150, bounds.Right, 6);
            Assert.True(PolygonOperations.IsPointInRegion(union, new MilPoint(25, 25), false));
            Assert.True(PolygonOperations.IsPointInRegion(union, new MilPoint(125, 125), false));
            Assert.False(PolygonOperations.IsPointInRegion(union, new MilPoint(125, 25), false));
            Assert.False(PolygonOperations.IsPointInRegion(union, new MilPoint(200, 200), false));
        }

        [Fact]
        public void DistanceBetweenSeparateSquaresIsTheGap()
        {
            MilPoint a = MilPoint.Origin, b = MilPoint.Origin;
            double distance = PolygonOperations.ContourDistance(Square(0, 0, 10), Square(30, 0, 10), ref a, ref b);
            Assert.Equal(20, distance, 6);
        }
    }
}
