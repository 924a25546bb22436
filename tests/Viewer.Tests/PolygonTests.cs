/*
 * Checks polygon operations on squares built by Square. Covered are the union of two overlapping
 * squares with point tests against it, the crossing points of their outlines, the gap and the
 * nearest point between shapes, and the chaining of loose segments. Also covered are the split of
 * a two-island union into surfaces, and single line and arc intersections.
 */
using System.Collections;
using System.Linq;
using Geometry;
using Geometry.Shapes;
using Geometry2;
using PolygonOps;
using Curves;
using Curves2;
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
            // The squares (0,0)-(100,100) and (50,50)-(150,150) overlap in (50,50)-(100,100).
            // Their union spans x from 0 to 150 and holds (25,25) and (125,125), but not (125,25),
            // which lies in the notch between them.
            ShapePath union = PolygonOperations.UnionContours(new ArrayList { Square(0, 0, 100), Square(50, 50, 100) }, false);
            RectangleD bounds = union.EnsureEnvelope();
            Assert.Equal(0, bounds.Left, 6);
            Assert.Equal(150, bounds.Right, 6);
            Assert.True(PolygonOperations.IsPointInRegion(union, new MilPoint(25, 25), false));
            Assert.True(PolygonOperations.IsPointInRegion(union, new MilPoint(125, 125), false));
            Assert.False(PolygonOperations.IsPointInRegion(union, new MilPoint(125, 25), false));
            Assert.False(PolygonOperations.IsPointInRegion(union, new MilPoint(200, 200), false));

            // The outlines cross where the first square's right edge x=100 meets the second's
            // bottom edge y=50, and where its top edge y=100 meets the second's left edge x=50.
            ArrayList crossings = PolygonOperations.IntersectContours(Square(0, 0, 100), Square(50, 50, 100), false);
            Assert.Equal(2, crossings.Count);
            Assert.Contains(new MilPoint(100, 50), crossings.ToArray());
            Assert.Contains(new MilPoint(50, 100), crossings.ToArray());
        }

        [Fact]
        public void DistanceBetweenSeparateSquaresIsTheGap()
        {
            MilPoint a = MilPoint.Origin, b = MilPoint.Origin;
            // The squares cover x 0 to 10 and x 30 to 40 at the same height, so the nearest edges
            // are x=10 and x=30, a gap of 20.
            double distance = PolygonOperations.ContourDistance(Square(0, 0, 10), Square(30, 0, 10), ref a, ref b);
            Assert.Equal(20, distance, 6);
        }

        [Fact]
        public void TheNearestPointOnAContourIsTheFootOnItsClosestEdge()
        {
            MilPoint nearest;
            // From (25,4) the closest edge is x=10, with its foot at (10,4) and a distance of 15.
            double distance = PolygonOperations.FindNearestOnContour(new MilPoint(25, 4), Square(0, 0, 10), out nearest);
            Assert.Equal(15, distance, 6);
            Assert.Equal(10, nearest.X, 6);
            Assert.Equal(4, nearest.Y, 6);
        }
    
        [Fact]
        public void LooseEdgesChainFromEitherEndAndSeparateIslandsKeepTheirOwnBounds()
        {
            var edges = new ShapePath();
            edges.AddLineFromValues(0, 0, 10, 0);
            edges.AddLineFromValues(10, 0, 10, 10);
            edges.AddLineFromValues(0, 10, 0, 0);
            // The last edge runs into the first edge's start, so the chain must begin at the free
            // end (0,10) and run through (0,0) and (10,0) to (10,10).
            var chain = new App.Geometry.SegmentedCurve(edges, false);
            Assert.Equal(new[] { new MilPoint(0, 10), MilPoint.Origin, MilPoint.Origin, new MilPoint(10, 0), new MilPoint(10, 0), new MilPoint(10, 10) }, chain.segments.Cast<App.Schematic.Graphics.SchematicLine>().SelectMany(l => new[] { l.StartPoint, l.EndPoint }));

            var loop = new ShapePath();
            loop.AddLineFromValues(0, 0, 10, 0);
            loop.AddLineFromValues(10, 0, 10, 10);
            loop.AddLineFromValues(10, 10, 0, 10);
            loop.AddLineFromValues(0, 10, 0, 5);
            loop.AddLineFromValues(0, 5, 0, 0);
            // The loop's left side comes in two collinear pieces; the last segment must run from
            // (0,10) to (0,0), so the two pieces are merged into one.
            var closed = new App.Geometry.SegmentedCurve(loop, false).segments.Cast<App.Schematic.Graphics.SchematicLine>().Last();
            Assert.Equal(new[] { new MilPoint(0, 10), MilPoint.Origin }, new[] { closed.StartPoint, closed.EndPoint });

            // Two squares 100 apart give a union of two islands. Each surface keeps its own
            // bounds, 10 wide, at left 0 and left 100.
            var islands = CadGeometry.SurfaceShape.CreateSurfacesFromPolygon(PolygonOperations.UnionContours(new ArrayList { Square(0, 0, 10), Square(100, 0, 10) }, false));
            Assert.Equal(new[] { 0.0, 100.0 }, islands.Select(surface => surface.Bounds.Left).OrderBy(left => left));
            Assert.All(islands, surface => Assert.Equal(10, surface.Bounds.Width, 6));
        }

        [Fact]
        public void LinesAndArcsMeetWhereTheyCross()
        {
            MilPoint a = MilPoint.Origin, b = MilPoint.Origin;
            var horizontal = new LineEdge(new MilPoint(-20, 0), new MilPoint(20, 0));
            Assert.Equal(Polygon.ERelation.IsIntersecting, horizontal.IntersectWith(new LineEdge(new MilPoint(5, -10), new MilPoint(5, 10)), ref a));
            Assert.Equal(new MilPoint(5, 0), a);

            // This arc has radius 10 about the origin and runs from (10,0) to (-10,0). Per the
            // asserts, x=0 meets it only at (0,10), and b is set to positive infinity for the
            // missing second point.
            var upperHalf = new ArcEdge(new MilPoint(10, 0), new MilPoint(-10, 0), MilPoint.Origin, 10, false);
            var vertical = new LineEdge(new MilPoint(0, -20), new MilPoint(0, 20));
            Assert.Equal(Polygon.ERelation.IsIntersecting, upperHalf.IntersectLine(vertical, ref a, ref b));
            Assert.Equal(0, a.X, 6);
            Assert.Equal(10, a.Y, 6);
            Assert.Equal(double.PositiveInfinity, b.X);

            // The second arc has radius 10 about (10,0). The circles cross at x=5, where
            // y=sqrt(100-25)=sqrt(75).
            var other = new ArcEdge(new MilPoint(20, 0), new MilPoint(0, 0), new MilPoint(10, 0), 10, false);
            Assert.Equal(Polygon.ERelation.IsIntersecting, upperHalf.IntersectArc(other, ref a, ref b));
            Assert.Equal(5, a.X, 6);
            Assert.Equal(System.Math.Sqrt(75), a.Y, 6);
        }
    }
}
