/*
 * Computes geometry on contours made of line and arc edges: edge and contour intersections,
 * closest distances, ray-crossing point-in-region tests, tracing loose edges into closed loops,
 * bridging holes into an outer contour, and unions. Distance queries build upward:
 * PointArcDistance feeds the arc routines, EdgeDistance dispatches on edge type, and
 * ContourDistance loops over edge pairs. ConnectContours adds bridge edges and hands everything to
 * TraceLoops. GroupContours buckets contours, may reorder them through ReorderContours,
 * MergeAlignedLines and AttachOverlapping, and unions each bucket with UnionContours, which ends
 * in BuildLoops. Nothing is kept between calls, but many methods change the passed edges, lists
 * and Tag values in place.
 */
namespace PolygonOps
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using App.Schematic.Graphics;
    using Curves;
    using Curves2;
    using Equality;
    using Geometry;
    using Geometry.EdgeSets;
    using Geometry.Shapes;
    using Geometry2;
    using Resources2;
    using Segments;
    using Sorting.AreaOrder;
    using Sorting.PrimaryKeyAscending;
    using Sorting.PrimaryKeyDescendingThenSecondary;
    using Sorting.SecondaryKeyDescending;
    using Sorting.ValueAscending;
    using Utilities;

    /// <summary>
    /// Holds no fields and only static methods, apart from the nested SegmentChain helper, so every
    /// result depends only on the arguments and on the objects they refer to.
    /// </summary>
    public class PolygonOperations
    {
        /// <summary>
        /// Delegates unchanged to FindIntersectionCore; true means one crossing was found and
        /// written into intersection, not that all crossings were found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool FindIntersection(ShapePath first, ShapePath second, ref MilPoint intersection, bool useIndex)
        {
            return FindIntersectionCore(first, second, ref intersection, useIndex);
        }

        /// <summary>
        /// Stops at the first crossing edge pair, so at most one point is reported. The
        /// bounding-box areas pick which contour drives the outer loop. Without an index, the
        /// larger box drives it and the smaller contour's edges are scanned in full. With an index,
        /// the smaller box drives it and each of its edges queries the larger contour's index. For
        /// example, with boxes of area 10000 (first) and 100 (second) and useIndex true, the loop
        /// runs over second's edges and calls first.FindEdgesInEnvelope for each.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool FindIntersectionCore(ShapePath first, ShapePath second, ref MilPoint intersection, bool useIndex)
        {
            // Both coordinates are set to positive infinity so a false return leaves a
            // recognisable "no point" value; the same infinity marker is tested elsewhere in this
            // class for unset hit points.
            intersection.X = double.PositiveInfinity;
            intersection.Y = double.PositiveInfinity;
            RectangleD firstBounds = first.EnsureEnvelope();
            RectangleD secondBounds = second.EnsureEnvelope();
            // If the two envelopes do not meet, no edge pair can cross, so every edge test is
            // skipped.
            if (!firstBounds.IntersectsWith(secondBounds))
            {
                return false;
            }
            double firstArea = firstBounds.Width * firstBounds.Height;
            double secondArea = secondBounds.Width * secondBounds.Height;
            // Equal areas fall through to the else branch, which treats first as the smaller
            // contour.
            if (firstArea > secondArea)
            {
                if (!useIndex)
                {
                    foreach (Segment edge in first.Edges)
                    {
                        RectangleD edgeBounds = edge.GetBounds();
                        // Growing only the outer edge's box by GeometryMath.Tolerance is enough to
                        // keep pairs that touch within tolerance, because the later overlap test
                        // compares this grown box against the unchanged box of the other edge.
                        edgeBounds.Inflate(GeometryMath.Tolerance, GeometryMath.Tolerance);
                        if (edgeBounds.IntersectsWith(secondBounds))
                        {
                            foreach (Segment otherEdge in second.Edges)
                            {
                                RectangleD otherBounds = otherEdge.GetBounds();
                                if (otherBounds.IntersectsWith(edgeBounds) && CheckEdgeIntersection(edge, otherEdge, ref intersection))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Indexed variant: the smaller second contour drives the loop, so only edges
                    // of first near each of its edges are fetched. Arguments to
                    // CheckEdgeIntersection keep first's edge in the first slot.
                    foreach (Segment edge in second.Edges)
                    {
                        RectangleD edgeBounds = edge.GetBounds();
                        edgeBounds.Inflate(GeometryMath.Tolerance, GeometryMath.Tolerance);
                        if (edgeBounds.IntersectsWith(firstBounds))
                        {
                            foreach (Segment otherEdge in first.FindEdgesInEnvelope(edgeBounds))
                            {
                                RectangleD otherBounds = otherEdge.GetBounds();
                                if (otherBounds.IntersectsWith(edgeBounds) && CheckEdgeIntersection(otherEdge, edge, ref intersection))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            else if (!useIndex)
            {
                // Here the first contour's box is not larger. Without an index, the larger second
                // contour drives the loop and every edge of first is scanned for each nearby edge
                // of second.
                foreach (Segment edge in second.Edges)
                {
                    RectangleD edgeBounds = edge.GetBounds();
                    edgeBounds.Inflate(GeometryMath.Tolerance, GeometryMath.Tolerance);
                    if (edgeBounds.IntersectsWith(firstBounds))
                    {
                        foreach (Segment otherEdge in first.Edges)
                        {
                            RectangleD otherBounds = otherEdge.GetBounds();
                            if (otherBounds.IntersectsWith(edgeBounds) && CheckEdgeIntersection(edge, otherEdge, ref intersection))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            else
            {
                // Indexed variant for a smaller or equal first contour: its edges drive the loop
                // and query second's index.
                foreach (Segment edge in first.Edges)
                {
                    RectangleD edgeBounds = edge.GetBounds();
                    edgeBounds.Inflate(GeometryMath.Tolerance, GeometryMath.Tolerance);
                    if (edgeBounds.IntersectsWith(secondBounds))
                    {
                        foreach (Segment otherEdge in second.FindEdgesInEnvelope(edgeBounds))
                        {
                            RectangleD otherBounds = otherEdge.GetBounds();
                            if (otherBounds.IntersectsWith(edgeBounds) && CheckEdgeIntersection(edge, otherEdge, ref intersection))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            // Reached only when no candidate pair reported IsIntersecting; intersection still
            // holds the infinity markers unless an edge routine wrote to it during a failed test.
            return false;
        }

        /// <summary>
        /// Dispatches on the runtime types with "is", so subclasses of LineEdge or ArcEdge also
        /// match. Arc and line pairs always go through the arc's IntersectLine, whatever the
        /// argument order, and an arc pair calls second.IntersectArc(first). Only
        /// Polygon.ERelation.IsIntersecting counts as a hit. Any other relation, and any other
        /// segment type, gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckEdgeIntersection(Segment first, Segment second, ref MilPoint intersection)
        {
            // Receives the second crossing point of the arc routines; only the first point, in
            // intersection, reaches the caller.
            MilPoint other = MilPoint.Origin;
            if (first is LineEdge)
            {
                if (second is LineEdge && ((LineEdge)first).IntersectWith((LineEdge)second, ref intersection) == Polygon.ERelation.IsIntersecting)
                {
                    return true;
                }
                if (second is ArcEdge && ((ArcEdge)second).IntersectLine((LineEdge)first, ref intersection, ref other) == Polygon.ERelation.IsIntersecting)
                {
                    return true;
                }
            }
            if (first is ArcEdge)
            {
                if (second is LineEdge && ((ArcEdge)first).IntersectLine((LineEdge)second, ref intersection, ref other) == Polygon.ERelation.IsIntersecting)
                {
                    return true;
                }
                if (second is ArcEdge && ((ArcEdge)second).IntersectArc((ArcEdge)first, ref intersection, ref other) == Polygon.ERelation.IsIntersecting)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The closest pair between the two segments is computed by GeometryMath.SegmentDistance
        /// from the four endpoints; firstPoint lies on first and secondPoint on second.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double LineDistance(LineEdge first, LineEdge second, ref MilPoint firstPoint, ref MilPoint secondPoint)
        {
            return GeometryMath.SegmentDistance(first.Start, first.End, second.Start, second.End, ref firstPoint, ref secondPoint);
        }

        /// <summary>
        /// Chooses among five cases. It returns 0 for coincident arcs and for arcs that touch or
        /// cross. For circles that lie apart, it uses the line through both centres. Concentric
        /// arcs with overlapping angular spans give the radial gap. In every other case it takes
        /// the shortest of several radial and endpoint candidates. In the endpoint-based candidates
        /// where an endpoint of second is used, the pair is reversed: firstPoint lies on second and
        /// secondPoint on first. A result of 0 may come from the fallback when no candidate was
        /// accepted, not only from contact.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ArcDistance(ArcEdge first, ArcEdge second, ref MilPoint firstPoint, ref MilPoint secondPoint)
        {
            double centerDistance = GeometryMath.Distance(first.Center, second.Center);
            // Equal centres alone are not enough; both endpoint pairs must also match within
            // GeometryMath.Tolerance on each axis before the arcs are treated as the same arc.
            if (centerDistance == 0.0 && PointsAreEqual(first.Start, second.Start) && PointsAreEqual(first.End, second.End))
            {
                return 0.0;
            }
            // Centres farther apart than the radius sum mean the full circles are separate. For
            // example, with centres 10 apart and radii 3 and 4, 10 > 7, and if each arc covers the
            // direction of the other centre, the closest points lie on the centre segment, 3 and 4
            // from the centres, giving 10 − 3 − 4 = 3.
            if (centerDistance > first.Radius + second.Radius)
            {
                MilPoint hit = MilPoint.Origin;
                MilPoint hit2 = MilPoint.Origin;
                LineEdge centerLine = new LineEdge(first.Center, second.Center);
                // Any relation other than IsNotRelated is accepted here. A missing crossing is
                // reported with infinite coordinates, so the first finite one of the two is taken.
                // If both are infinite, firstPoint keeps its earlier value.
                if (first.IntersectLine(centerLine, ref hit, ref hit2) != Polygon.ERelation.IsNotRelated)
                {
                    if (hit.X != double.PositiveInfinity && hit.Y != double.PositiveInfinity)
                    {
                        firstPoint = hit;
                    }
                    else if (hit2.X != double.PositiveInfinity && hit2.Y != double.PositiveInfinity)
                    {
                        firstPoint = hit2;
                    }
                    // The centre-line answer is used only when both arcs reach the centre segment.
                    // Otherwise control falls through to the endpoint comparison, whose accepted
                    // candidates overwrite firstPoint and secondPoint.
                    if (second.IntersectLine(centerLine, ref hit, ref hit2) != Polygon.ERelation.IsNotRelated)
                    {
                        if (hit.X != double.PositiveInfinity && hit.Y != double.PositiveInfinity)
                        {
                            secondPoint = hit;
                        }
                        else if (hit2.X != double.PositiveInfinity && hit2.Y != double.PositiveInfinity)
                        {
                            secondPoint = hit2;
                        }
                        return GeometryMath.Distance(firstPoint, secondPoint);
                    }
                }
                // Fallback for separate circles whose arcs do not face each other: each endpoint
                // of one arc is measured to the other arc with PointArcDistance, and the smallest
                // of the four wins. Ties keep the earlier candidate because the tests are strict.
                double best = double.MaxValue;
                double distance = PointArcDistance(first.Start, second, ref hit);
                if (distance >= 0.0 && distance < best)
                {
                    best = distance;
                    firstPoint = first.Start;
                    secondPoint = hit;
                }
                distance = PointArcDistance(first.End, second, ref hit);
                if (distance >= 0.0 && distance < best)
                {
                    best = distance;
                    firstPoint = first.End;
                    secondPoint = hit;
                }
                distance = PointArcDistance(second.Start, first, ref hit);
                if (distance >= 0.0 && distance < best)
                {
                    best = distance;
                    firstPoint = second.Start;
                    secondPoint = hit;
                }
                distance = PointArcDistance(second.End, first, ref hit);
                if (distance >= 0.0 && distance < best)
                {
                    best = distance;
                    firstPoint = second.End;
                    secondPoint = hit;
                }
                // best still at double.MaxValue means no candidate passed the checks; 0.0 is
                // returned in that case instead of the sentinel.
                if (best == double.MaxValue)
                {
                    return 0.0;
                }
                return best;
            }
            // The circles can now meet. Any relation other than IsNotRelated counts as contact,
            // with the crossing points left in firstPoint and secondPoint and a distance of 0.
            if (first.IntersectArc(second, ref firstPoint, ref secondPoint) != Polygon.ERelation.IsNotRelated)
            {
                return 0.0;
            }
            // Concentric arcs: the radii may differ. Start angles are taken as 360 minus
            // AngleOfLine, and the sweeps come from SweepAngle. The next blocks check whether an
            // endpoint of either arc falls inside the other arc's angular span.
            if (first.Center == second.Center)
            {
                double firstStart = 360.0 - GeometryMath.AngleOfLine(first.Start, first.Center);
                double secondStart = 360.0 - GeometryMath.AngleOfLine(second.Start, second.Center);
                double firstSweep = GeometryMath.SweepAngle(first.Start, first.End, first.Center, true);
                double secondSweep = GeometryMath.SweepAngle(second.Start, second.End, second.Center, true);
                bool overlaps = false;
                // A span that ends below 360 is a plain interval. For example, firstStart 30 and
                // sweep 60 give 30..90, so a secondStart of 50 lies inside. The matching point on
                // first's circle is rebuilt at radius first.Radius, using 360 minus the stored
                // angle and shifting by the centre.
                if (firstStart + firstSweep < 360.0)
                {
                    if (secondStart >= firstStart && secondStart <= firstStart + firstSweep)
                    {
                        firstPoint = second.Start;
                        secondPoint = GeometryMath.PolarPoint(first.Radius, 360.0 - secondStart);
                        secondPoint.X += first.Center.X;
                        secondPoint.Y += first.Center.Y;
                        overlaps = true;
                    }
                    // The end angle is brought back below 360 by one subtraction; for example, 350
                    // + 30 = 380 becomes 20. A later matching test overwrites the pair set by an
                    // earlier one, so the last matching endpoint wins.
                    double secondEnd = secondStart + secondSweep;
                    if (secondEnd > 360.0)
                    {
                        secondEnd -= 360.0;
                    }
                    if (secondEnd >= firstStart && secondEnd <= firstStart + firstSweep)
                    {
                        firstPoint = second.End;
                        secondPoint = GeometryMath.PolarPoint(first.Radius, 360.0 - secondEnd);
                        secondPoint.X += first.Center.X;
                        secondPoint.Y += first.Center.Y;
                        overlaps = true;
                    }
                }
                else
                {
                    // The span wraps past 360, so it covers two intervals. For example, firstStart
                    // 300 and sweep 100 cover 300..360 and 0..40. An angle qualifies if it is at
                    // least 300 or at most 300 + 100 − 360 = 40.
                    if (secondStart >= firstStart || secondStart <= firstStart + firstSweep - 360.0)
                    {
                        firstPoint = second.Start;
                        secondPoint = GeometryMath.PolarPoint(first.Radius, 360.0 - secondStart);
                        secondPoint.X += first.Center.X;
                        secondPoint.Y += first.Center.Y;
                        overlaps = true;
                    }
                    double secondEnd = secondStart + secondSweep;
                    if (secondEnd > 360.0)
                    {
                        secondEnd -= 360.0;
                    }
                    if (secondEnd >= firstStart || secondEnd <= firstStart + firstSweep - 360.0)
                    {
                        firstPoint = second.End;
                        secondPoint = GeometryMath.PolarPoint(first.Radius, 360.0 - secondEnd);
                        secondPoint.X += first.Center.X;
                        secondPoint.Y += first.Center.Y;
                        overlaps = true;
                    }
                }
                // Mirror test: first's endpoints against second's span. The projected points here
                // lie on second's circle, while firstPoint is the endpoint of first.
                if (secondStart + secondSweep < 360.0)
                {
                    if (firstStart >= secondStart && firstStart <= secondStart + secondSweep)
                    {
                        firstPoint = first.Start;
                        secondPoint = GeometryMath.PolarPoint(second.Radius, 360.0 - firstStart);
                        secondPoint.X += second.Center.X;
                        secondPoint.Y += second.Center.Y;
                        overlaps = true;
                    }
                    double firstEnd = firstStart + firstSweep;
                    if (firstEnd > 360.0)
                    {
                        firstEnd -= 360.0;
                    }
                    if (firstEnd >= secondStart && firstEnd <= secondStart + secondSweep)
                    {
                        firstPoint = first.End;
                        secondPoint = GeometryMath.PolarPoint(second.Radius, 360.0 - firstEnd);
                        secondPoint.X += second.Center.X;
                        secondPoint.Y += second.Center.Y;
                        overlaps = true;
                    }
                }
                else
                {
                    if (firstStart >= secondStart || firstStart <= secondStart + secondSweep - 360.0)
                    {
                        firstPoint = first.Start;
                        secondPoint = GeometryMath.PolarPoint(second.Radius, 360.0 - firstStart);
                        secondPoint.X += second.Center.X;
                        secondPoint.Y += second.Center.Y;
                        overlaps = true;
                    }
                    double firstEnd = firstStart + firstSweep;
                    if (firstEnd > 360.0)
                    {
                        firstEnd -= 360.0;
                    }
                    if (firstEnd >= secondStart || firstEnd <= secondStart + secondSweep - 360.0)
                    {
                        firstPoint = first.End;
                        secondPoint = GeometryMath.PolarPoint(second.Radius, 360.0 - firstEnd);
                        secondPoint.X += second.Center.X;
                        secondPoint.Y += second.Center.Y;
                        overlaps = true;
                    }
                }
                // Overlapping angular spans on concentric circles are closest along a shared
                // radius, so the gap is the radius difference; for example, radii 5 and 8 give 3.
                if (overlaps)
                {
                    return Math.Abs(first.Radius - second.Radius);
                }
                // No angular overlap: the four endpoint-to-arc distances decide, as in the
                // separate-circle fallback.
                double best = double.MaxValue;
                MilPoint endpoint = MilPoint.Origin;
                double distance = PointArcDistance(first.Start, second, ref endpoint);
                if (distance >= 0.0 && distance < best)
                {
                    best = distance;
                    firstPoint = first.Start;
                    secondPoint = endpoint;
                }
                distance = PointArcDistance(first.End, second, ref endpoint);
                if (distance >= 0.0 && distance < best)
                {
                    best = distance;
                    firstPoint = first.End;
                    secondPoint = endpoint;
                }
                distance = PointArcDistance(second.Start, first, ref endpoint);
                if (distance >= 0.0 && distance < best)
                {
                    best = distance;
                    firstPoint = second.Start;
                    secondPoint = endpoint;
                }
                distance = PointArcDistance(second.End, first, ref endpoint);
                if (distance >= 0.0 && distance < best)
                {
                    best = distance;
                    firstPoint = second.End;
                    secondPoint = endpoint;
                }
                if (best == double.MaxValue)
                {
                    return 0.0;
                }
                return best;
            }
            // General case: the circles overlap or one lies inside the other, yet the arcs do not
            // meet. Candidates are the crossings with a ray cast from each centre toward the
            // other, plus the four endpoint-to-arc distances, and the smallest wins.
            MilPoint crossing = MilPoint.Origin;
            MilPoint crossing2 = MilPoint.Origin;
            // The ray's far end is built by GeometryMath.PointAtDistance from the two centres with
            // length r1 + r2 + 5; for radii 2 and 3 that is 10, more than either circle needs for
            // the ray to cross it.
            LineEdge ray = new LineEdge(first.Center, GeometryMath.PointAtDistance(first.Center, second.Center, first.Radius + second.Radius + 5.0));
            double shortest = double.MaxValue;
            double candidate = 0.0;
            if (first.IntersectLine(ray, ref crossing, ref crossing2) != Polygon.ERelation.IsNotRelated)
            {
                if (crossing.X != double.PositiveInfinity && crossing.Y != double.PositiveInfinity)
                {
                    firstPoint = crossing;
                }
                else if (crossing2.X != double.PositiveInfinity && crossing2.Y != double.PositiveInfinity)
                {
                    firstPoint = crossing2;
                }
                if (second.IntersectLine(ray, ref crossing, ref crossing2) != Polygon.ERelation.IsNotRelated)
                {
                    if (crossing.X != double.PositiveInfinity && crossing.Y != double.PositiveInfinity)
                    {
                        secondPoint = crossing;
                    }
                    else if (crossing2.X != double.PositiveInfinity && crossing2.Y != double.PositiveInfinity)
                    {
                        secondPoint = crossing2;
                    }
                    // The first ray's distance is taken even when it is 0, so it seeds shortest
                    // unconditionally whenever both arcs meet that ray.
                    shortest = GeometryMath.Distance(firstPoint, secondPoint);
                }
            }
            // Second ray from second's centre toward first's centre. Its candidate replaces the
            // current best only if strictly positive and smaller, so a zero from this ray is
            // ignored.
            ray = new LineEdge(second.Center, GeometryMath.PointAtDistance(second.Center, first.Center, first.Radius + second.Radius + 5.0));
            if (first.IntersectLine(ray, ref crossing, ref crossing2) != Polygon.ERelation.IsNotRelated)
            {
                MilPoint onFirst = MilPoint.Origin;
                MilPoint onSecond = MilPoint.Origin;
                if (crossing.X != double.PositiveInfinity && crossing.Y != double.PositiveInfinity)
                {
                    onFirst = crossing;
                }
                else if (crossing2.X != double.PositiveInfinity && crossing2.Y != double.PositiveInfinity)
                {
                    onFirst = crossing2;
                }
                if (second.IntersectLine(ray, ref crossing, ref crossing2) != Polygon.ERelation.IsNotRelated)
                {
                    if (crossing.X != double.PositiveInfinity && crossing.Y != double.PositiveInfinity)
                    {
                        onSecond = crossing;
                    }
                    else if (crossing2.X != double.PositiveInfinity && crossing2.Y != double.PositiveInfinity)
                    {
                        onSecond = crossing2;
                    }
                    candidate = GeometryMath.Distance(onFirst, onSecond);
                    if (candidate > 0.0 && candidate < shortest)
                    {
                        shortest = candidate;
                        firstPoint = onFirst;
                        secondPoint = onSecond;
                    }
                }
            }
            // Endpoint candidates compete with the ray results on equal terms. Later candidates
            // win only when strictly shorter.
            candidate = PointArcDistance(first.Start, second, ref crossing);
            if (candidate >= 0.0 && candidate < shortest)
            {
                shortest = candidate;
                firstPoint = first.Start;
                secondPoint = crossing;
            }
            candidate = PointArcDistance(first.End, second, ref crossing);
            if (candidate >= 0.0 && candidate < shortest)
            {
                shortest = candidate;
                firstPoint = first.End;
                secondPoint = crossing;
            }
            candidate = PointArcDistance(second.Start, first, ref crossing);
            if (candidate >= 0.0 && candidate < shortest)
            {
                shortest = candidate;
                firstPoint = second.Start;
                secondPoint = crossing;
            }
            candidate = PointArcDistance(second.End, first, ref crossing);
            if (candidate >= 0.0 && candidate < shortest)
            {
                shortest = candidate;
                firstPoint = second.End;
                secondPoint = crossing;
            }
            if (shortest == double.MaxValue)
            {
                return 0.0;
            }
            return shortest;
        }

        /// <summary>
        /// Returns 0 as soon as the arc meets the line in any way, with the contact points left in
        /// the ref arguments. Otherwise it compares a radial candidate with the four endpoint
        /// candidates. firstPoint is on the line for the radial and line-endpoint cases and on the
        /// arc for the arc-endpoint cases. For example, with centre (0,0), radius 5, and line y = 8
        /// from x = −10 to 10, the nearest line point is (0,8). If the arc covers the top, the
        /// centre-to-(0,8) segment meets it at (0,5), giving 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ArcLineDistance(ArcEdge arc, LineEdge line, ref MilPoint firstPoint, ref MilPoint secondPoint)
        {
            MilPoint nearest = MilPoint.Origin;
            MilPoint other = MilPoint.Origin;
            if (arc.IntersectLine(line, ref firstPoint, ref secondPoint) != Polygon.ERelation.IsNotRelated)
            {
                return 0.0;
            }
            // Clears any partial output left by the failed intersection call before candidates are
            // gathered.
            firstPoint = (secondPoint = MilPoint.Origin);
            double best = double.MaxValue;
            double distance = GeometryMath.PointSegmentDistance(arc.Center, line.Start, line.End, out nearest);
            // A distance above the radius means the line passes wholly outside the circle, so the
            // closest arc point, when the arc covers that direction, lies on the segment from the
            // centre to the line's nearest point.
            if (distance > arc.Radius)
            {
                LineEdge toLine = new LineEdge(arc.Center, nearest);
                firstPoint = nearest;
                // nearest is reused: it already holds the line point, saved in firstPoint above,
                // and is overwritten here by the arc crossing.
                if (arc.IntersectLine(toLine, ref nearest, ref other) != Polygon.ERelation.IsNotRelated)
                {
                    if (nearest.X != double.PositiveInfinity && nearest.Y != double.PositiveInfinity)
                    {
                        secondPoint = nearest;
                    }
                    else if (other.X != double.PositiveInfinity && other.Y != double.PositiveInfinity)
                    {
                        secondPoint = other;
                    }
                    best = GeometryMath.Distance(firstPoint, secondPoint);
                }
            }
            // Each endpoint of the line is measured to the arc; these can beat the radial
            // candidate when the arc does not face the line.
            distance = PointArcDistance(line.Start, arc, ref nearest);
            if (distance >= 0.0 && distance < best)
            {
                best = distance;
                firstPoint = line.Start;
                secondPoint = nearest;
            }
            distance = PointArcDistance(line.End, arc, ref nearest);
            if (distance >= 0.0 && distance < best)
            {
                best = distance;
                firstPoint = line.End;
                secondPoint = nearest;
            }
            // Each endpoint of the arc is measured to the line segment; here the arc endpoint goes
            // into firstPoint and the line point into secondPoint.
            distance = GeometryMath.PointSegmentDistance(arc.Start, line.Start, line.End, out nearest);
            if (distance >= 0.0 && distance < best)
            {
                best = distance;
                firstPoint = arc.Start;
                secondPoint = nearest;
            }
            distance = GeometryMath.PointSegmentDistance(arc.End, line.Start, line.End, out nearest);
            if (distance >= 0.0 && distance < best)
            {
                best = distance;
                firstPoint = arc.End;
                secondPoint = nearest;
            }
            // MaxValue still in best means no candidate qualified; 0.0 is returned instead.
            if (best == double.MaxValue)
            {
                return 0.0;
            }
            return best;
        }

        /// <summary>
        /// Swaps the arguments for ArcLineDistance; the point order in the outputs follows that
        /// method's assignments, not this method's parameter order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double LineArcDistance(LineEdge line, ArcEdge arc, ref MilPoint firstPoint, ref MilPoint secondPoint)
        {
            return ArcLineDistance(arc, line, ref firstPoint, ref secondPoint);
        }

        /// <summary>
        /// Exact type checks with GetType are used, so subclasses of LineEdge or ArcEdge fall
        /// through to −1.0, which callers must treat as "no distance".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double EdgeDistance(Segment first, Segment second, ref MilPoint firstPoint, ref MilPoint secondPoint)
        {
            if (first.GetType() == typeof(LineEdge) && second.GetType() == typeof(LineEdge))
            {
                return LineDistance((LineEdge)first, (LineEdge)second, ref firstPoint, ref secondPoint);
            }
            if (first.GetType() == typeof(LineEdge) && second.GetType() == typeof(ArcEdge))
            {
                return LineArcDistance((LineEdge)first, (ArcEdge)second, ref firstPoint, ref secondPoint);
            }
            if (first.GetType() == typeof(ArcEdge) && second.GetType() == typeof(LineEdge))
            {
                return ArcLineDistance((ArcEdge)first, (LineEdge)second, ref firstPoint, ref secondPoint);
            }
            if (first.GetType() == typeof(ArcEdge) && second.GetType() == typeof(ArcEdge))
            {
                return ArcDistance((ArcEdge)first, (ArcEdge)second, ref firstPoint, ref secondPoint);
            }
            return -1.0;
        }

        /// <summary>
        /// Finds the arc point on the radial line through the given point. Outside the circle, the
        /// segment runs from the point to the centre. Inside or on the circle, it runs from the
        /// centre outward for radius + 5. If the arc covers that direction, the crossing is the
        /// nearest point. Otherwise the nearer arc endpoint is used. For example, with centre
        /// (0,0), radius 5 and point (10,0), the segment meets the circle at (5,0), giving 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double PointArcDistance(MilPoint point, ArcEdge arc, ref MilPoint nearest)
        {
            MilPoint hit = MilPoint.Origin;
            MilPoint hit2 = MilPoint.Origin;
            LineEdge ray;
            if (GeometryMath.Distance(point, arc.Center) > arc.Radius)
            {
                ray = new LineEdge(point, arc.Center);
            }
            else
            {
                ray = new LineEdge(arc.Center, GeometryMath.PointAtDistance(arc.Center, point, arc.Radius + 5.0));
            }
            if (arc.IntersectLine(ray, ref hit, ref hit2) != Polygon.ERelation.IsNotRelated)
            {
                // An infinite coordinate marks a missing crossing, so the first finite one is
                // returned.
                if (hit.X != double.PositiveInfinity && hit.Y != double.PositiveInfinity)
                {
                    nearest = hit;
                    return GeometryMath.Distance(point, hit);
                }
                if (hit2.X != double.PositiveInfinity && hit2.Y != double.PositiveInfinity)
                {
                    nearest = hit2;
                    return GeometryMath.Distance(point, hit2);
                }
            }
            // The arc does not cover the point's direction: the nearer endpoint wins, and a tie
            // keeps Start because the comparison is strict.
            double best = double.MaxValue;
            double distance = GeometryMath.Distance(point, arc.Start);
            if (distance >= 0.0 && distance < best)
            {
                best = distance;
                nearest = arc.Start;
            }
            distance = GeometryMath.Distance(point, arc.End);
            if (distance >= 0.0 && distance < best)
            {
                best = distance;
                nearest = arc.End;
            }
            if (best == double.MaxValue)
            {
                return 0.0;
            }
            return best;
        }

        /// <summary>
        /// Thin wrapper so lines and arcs have matching point-distance entry points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double PointLineDistance(MilPoint point, LineEdge line, ref MilPoint nearest)
        {
            return GeometryMath.PointSegmentDistance(point, line.Start, line.End, out nearest);
        }

        /// <summary>
        /// Exact type dispatch as in EdgeDistance; any other segment type returns −1.0 and leaves
        /// nearest untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double PointEdgeDistance(MilPoint point, Segment edge, ref MilPoint nearest)
        {
            if (edge.GetType() == typeof(LineEdge))
            {
                return PointLineDistance(point, (LineEdge)edge, ref nearest);
            }
            if (edge.GetType() == typeof(ArcEdge))
            {
                return PointArcDistance(point, (ArcEdge)edge, ref nearest);
            }
            return -1.0;
        }

        /// <summary>
        /// Scans every edge pair. The first pair is measured unconditionally to seed best. Later
        /// pairs are measured only if their boxes, each grown by best/2, overlap; boxes more than
        /// best apart on an axis cannot hold a closer pair. For example, with best 4, each box
        /// grows by 2, so pairs more than 4 apart in X or Y are skipped. If either contour has no
        /// edges, double.MaxValue is returned and the points are unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ContourDistance(ShapePath first, ShapePath second, ref MilPoint firstPoint, ref MilPoint secondPoint)
        {
            double best = double.MaxValue;
            MilPoint candidateFirst = MilPoint.Origin;
            MilPoint candidateSecond = MilPoint.Origin;
            foreach (Segment edge in first.Edges)
            {
                foreach (Segment otherEdge in second.Edges)
                {
                    if (best == double.MaxValue)
                    {
                        best = EdgeDistance(edge, otherEdge, ref firstPoint, ref secondPoint);
                    }
                    else if (BoundsOverlap(edge, otherEdge, best / 2.0))
                    {
                        double distance = EdgeDistance(edge, otherEdge, ref candidateFirst, ref candidateSecond);
                        if (distance < best)
                        {
                            best = distance;
                            firstPoint = candidateFirst;
                            secondPoint = candidateSecond;
                        }
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// Same search as FindNearestOnContour with the nearest point dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double DistanceToContour(MilPoint point, ShapePath contour)
        {
            MilPoint nearest = MilPoint.Origin;
            return FindNearestOnContour(point, contour, out nearest);
        }

        /// <summary>
        /// Checks edge by edge and keeps the closest point. Once a distance is known, an edge is
        /// skipped when its box grown by that distance does not contain the point, since every
        /// point of such an edge is farther away. For example, with best 3, box (10,10)-(12,12)
        /// grows to (7,7)-(15,15); a point at (2,2) is outside it, so the edge is skipped. An empty
        /// contour gives double.MaxValue and MilPoint.Origin.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double FindNearestOnContour(MilPoint point, ShapePath contour, out MilPoint nearest)
        {
            double best = double.MaxValue;
            MilPoint candidate = MilPoint.Origin;
            nearest = MilPoint.Origin;
            foreach (Segment edge in contour.Edges)
            {
                if (best < double.MaxValue)
                {
                    RectangleD bounds = edge.GetBounds();
                    bounds.Inflate(best, best);
                    if (!bounds.Contains(point))
                    {
                        continue;
                    }
                }
                // Exact type checks: edges that are neither LineEdge nor ArcEdge are ignored.
                if (edge.GetType() == typeof(LineEdge))
                {
                    double distance = GeometryMath.PointSegmentDistance(point, edge.Start, edge.End, out candidate);
                    if (distance < best)
                    {
                        best = distance;
                        nearest = candidate;
                    }
                }
                if (edge.GetType() == typeof(ArcEdge))
                {
                    double distance = PointArcDistance(point, (ArcEdge)edge, ref candidate);
                    if (distance < best)
                    {
                        best = distance;
                        nearest = candidate;
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// Compares each axis separately with a strict bound, so points exactly
        /// GeometryMath.Tolerance apart on one axis count as different.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PointsAreEqual(MilPoint first, MilPoint second)
        {
            double tolerance = GeometryMath.Tolerance;
            return Math.Abs(first.X - second.X) < tolerance && Math.Abs(first.Y - second.Y) < tolerance;
        }

        /// <summary>
        /// Both boxes are grown by margin, so boxes up to 2 × margin apart still count as
        /// overlapping. For example, with margin 1, X ranges 0..2 and 5..7 give 5 − 1 = 4 &gt; 2 +
        /// 1 = 3, so the result is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool BoundsOverlap(Segment first, Segment second, double margin)
        {
            if (first.XminF - margin > second.XmaxF + margin)
            {
                return false;
            }
            if (second.XminF - margin > first.XmaxF + margin)
            {
                return false;
            }
            if (first.GetMinY() - margin > second.GetMaxY() + margin)
            {
                return false;
            }
            if (second.GetMinY() - margin > first.GetMaxY() + margin)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Joins holes to the outer contour with pairs of opposite bridge edges so that one walk
        /// can pass from the outer boundary into each hole and back. The first pass casts a
        /// leftward ray from each hole's leftmost point and bridges to the nearest crossing on an
        /// earlier hole or, failing that, on the contour. The second pass casts rightward rays for
        /// holes with at most one connection. Hit edges are split in place, and Tag values count
        /// connections. Returns TraceLoops' loops, or null when tracing fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ArrayList ConnectContours(ShapePath contour, ArrayList holes)
        {
            // The holes list itself is sorted, so the caller sees the new order; "earlier holes"
            // below means earlier in this order.
            holes.Sort(new PrimaryKeyComparer());
            RectangleD bounds = contour.EnsureEnvelope();
            // The ray's far end sits 10 units left of the contour's box, so it reaches past the
            // contour's leftmost edge.
            double leftLimit = bounds.Left - 10.0;
            int index = -1;
            ArrayList bridges = new ArrayList();
            foreach (ShapePath hole in holes)
            {
                // Opens each hole's connection count: an existing int Tag is raised by one, and
                // any other Tag becomes 0.
                if (hole.Tag is int)
                {
                    hole.Tag = (int)hole.Tag + 1;
                }
                else
                {
                    hole.Tag = 0;
                }
                index++;
                MilPoint start = hole.MinXPoint();
                LineEdge ray = new LineEdge(start, new MilPoint(leftLimit, start.Y));
                ShapePath target = null;
                Segment targetEdge = null;
                MilPoint targetPoint = new MilPoint(double.MinValue, 0.0);
                for (int i = 0; i < index; i++)
                {
                    ShapePath candidate = (ShapePath)holes[i];
                    RectangleD candidateBounds = candidate.EnsureEnvelope();
                    // Only holes whose box spans start.Y, that is, Top <= start.Y <= Bottom, can
                    // meet the horizontal ray.
                    if (!(candidateBounds.Bottom < start.Y) && !(candidateBounds.Top > start.Y))
                    {
                        Hashtable hits = CollectIntersectionPoints(candidate, ray, false);
                        if (hits.Count != 0)
                        {
                            Segment hitEdge = null;
                            MilPoint hitPoint = new MilPoint(double.MinValue, 0.0);
                            foreach (MilPoint point in hits.Keys)
                            {
                                // The ray runs leftward from start, so the crossing with the
                                // largest X is the one nearest the hole; for example, hits at X =
                                // 3 and X = 7 with start at X = 10 pick 7.
                                if (point.X > hitPoint.X)
                                {
                                    hitPoint = point;
                                    hitEdge = (Segment)hits[point];
                                }
                            }
                            // targetPoint starts at double.MinValue in X, so the first hit on any
                            // candidate wins, and later candidates win only with a nearer
                            // crossing.
                            if (hitPoint.X > targetPoint.X)
                            {
                                targetPoint = hitPoint;
                                targetEdge = hitEdge;
                                target = candidate;
                            }
                        }
                    }
                }
                // The outer contour is tried only when no earlier hole was hit; a hit hole is used
                // even if a contour edge lies nearer.
                if (target == null)
                {
                    Hashtable hits = CollectIntersectionPoints(contour, ray, false);
                    if (hits.Count == 0)
                    {
                        // No crossing at all: this hole gets no bridge in this pass, and its Tag
                        // keeps the value set above.
                        continue;
                    }
                    Segment hitEdge = null;
                    MilPoint hitPoint = new MilPoint(double.MinValue, 0.0);
                    foreach (MilPoint point in hits.Keys)
                    {
                        if (point.X > hitPoint.X)
                        {
                            hitPoint = point;
                            hitEdge = (Segment)hits[point];
                        }
                    }
                    if (hitPoint.X > targetPoint.X)
                    {
                        targetPoint = hitPoint;
                        targetEdge = hitEdge;
                        target = contour;
                    }
                }
                if (targetEdge != null && target != null)
                {
                    Segment firstPart = null;
                    Segment secondPart = null;
                    // The hit edge is split at the crossing so the bridge meets a vertex. The two
                    // inserts at position + 1 leave the order edge, firstPart, secondPart, and
                    // removing the original keeps the pieces where it was. If the edge is no
                    // longer in the list, the hole is skipped without a bridge.
                    if (targetEdge.SplitExact(targetPoint, out firstPart, out secondPart))
                    {
                        int position = target.Edges.IndexOf(targetEdge);
                        if (position < 0)
                        {
                            continue;
                        }
                        target.Edges.Insert(position + 1, secondPart);
                        target.Edges.Insert(position + 1, firstPart);
                        target.Edges.RemoveAt(position);
                    }
                    // Two opposite edges are added, one from the hole to the target and one back,
                    // so the walk can enter and leave the hole through the same cut.
                    ray = new LineEdge(start, targetPoint);
                    bridges.Add(ray);
                    ray = new LineEdge(targetPoint, start);
                    bridges.Add(ray);
                    // The target's Tag counts connections too; the outer contour's Tag is also
                    // started or raised here.
                    if (target.Tag is int)
                    {
                        target.Tag = (int)target.Tag + 1;
                    }
                    else
                    {
                        target.Tag = 1;
                    }
                    // The hole's Tag was made an int at the start of this pass, so the cast holds.
                    hole.Tag = (int)hole.Tag + 1;
                }
            }
            // Second pass, in a new sort order, sends rays to the right from each hole's rightmost
            // point.
            holes.Sort(new SecondaryDescendingComparer());
            bounds = contour.EnsureEnvelope();
            double rightLimit = bounds.Right + 10.0;
            index = -1;
            foreach (ShapePath hole in holes)
            {
                index++;
                // Holes with more than one connection are left alone. For example, a hole set to
                // 0, bridged once (1) and then hit by a later hole (2) is skipped, while one with
                // a single bridge (1) gets a second, rightward bridge.
                if (hole.Tag is int && (int)hole.Tag > 1)
                {
                    continue;
                }
                MilPoint start = hole.MaxXPoint();
                // The ray runs from 10 units right of the contour's box to the hole, so the hit
                // with the smallest X is the one nearest the hole.
                LineEdge ray = new LineEdge(new MilPoint(rightLimit, start.Y), start);
                ShapePath target = null;
                Segment targetEdge = null;
                // targetPoint starts at double.MaxValue in X so the first hit on any candidate
                // wins.
                MilPoint targetPoint = new MilPoint(double.MaxValue, 0.0);
                for (int i = 0; i < index; i++)
                {
                    ShapePath candidate = (ShapePath)holes[i];
                    RectangleD candidateBounds = candidate.EnsureEnvelope();
                    if (!(candidateBounds.Bottom < start.Y) && !(candidateBounds.Top > start.Y))
                    {
                        Hashtable hits = CollectIntersectionPoints(candidate, ray, false);
                        if (hits.Count != 0)
                        {
                            Segment hitEdge = null;
                            MilPoint hitPoint = new MilPoint(double.MaxValue, 0.0);
                            foreach (MilPoint point in hits.Keys)
                            {
                                if (point.X < hitPoint.X)
                                {
                                    hitPoint = point;
                                    hitEdge = (Segment)hits[point];
                                }
                            }
                            if (hitPoint.X < targetPoint.X)
                            {
                                targetPoint = hitPoint;
                                targetEdge = hitEdge;
                                target = candidate;
                            }
                        }
                    }
                }
                if (target == null)
                {
                    Hashtable hits = CollectIntersectionPoints(contour, ray, false);
                    if (hits.Count == 0)
                    {
                        continue;
                    }
                    Segment hitEdge = null;
                    MilPoint hitPoint = new MilPoint(double.MaxValue, 0.0);
                    foreach (MilPoint point in hits.Keys)
                    {
                        if (point.X < hitPoint.X)
                        {
                            hitPoint = point;
                            hitEdge = (Segment)hits[point];
                        }
                    }
                    if (hitPoint.X < targetPoint.X)
                    {
                        targetPoint = hitPoint;
                        targetEdge = hitEdge;
                        target = contour;
                    }
                }
                if (targetEdge != null && target != null)
                {
                    Segment firstPart = null;
                    Segment secondPart = null;
                    if (targetEdge.SplitExact(targetPoint, out firstPart, out secondPart))
                    {
                        int position = target.Edges.IndexOf(targetEdge);
                        if (position < 0)
                        {
                            continue;
                        }
                        target.Edges.Insert(position + 1, secondPart);
                        target.Edges.Insert(position + 1, firstPart);
                        target.Edges.RemoveAt(position);
                    }
                    // Bridge pair for the rightward pass, added in the order target-to-hole then
                    // hole-to-target.
                    ray = new LineEdge(targetPoint, start);
                    bridges.Add(ray);
                    ray = new LineEdge(start, targetPoint);
                    bridges.Add(ray);
                    if (target.Tag is int)
                    {
                        target.Tag = (int)target.Tag + 1;
                    }
                    else
                    {
                        target.Tag = 1;
                    }
                    hole.Tag = (int)hole.Tag + 1;
                }
            }
            // Gathers the contour's edges, including split pieces, and every hole's edges, then
            // puts the bridges in front so the first loop TraceLoops starts begins with a bridge.
            // Bridges are also passed separately so TraceLoops can prefer them at each vertex.
            ArrayList allEdges = new ArrayList(contour.Edges);
            foreach (ShapePath hole in holes)
            {
                allEdges.AddRange(hole.Edges);
            }
            allEdges.InsertRange(0, bridges);
            ArrayList loops = TraceLoops(allEdges, bridges, false);
            if (loops == null)
            {
                ShapePath failed = new ShapePath();
                failed.Edges = (ArrayList)allEdges.Clone();
                failed.SortEdges();
                failed.SetHatchColor(System.Drawing.Color.Yellow);
            }
            // Null is returned when TraceLoops could not close every chain.
            return loops;
        }

        /// <summary>
        /// Works on clones of both lists, but the Segment objects are shared, and their endpoints
        /// are snapped in place. Each loop starts from the first remaining edge. At each vertex a
        /// bridge leaving the current point is preferred over an ordinary edge, and direction rules
        /// in FindNextDirectedEdge decide which edges qualify. A loop is done when the walk returns
        /// within 1E-10 of its start. A stalled walk is dropped only if its last edge is at most 2
        /// × Tolerance long; otherwise the whole result is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ArrayList TraceLoops(ArrayList edges, ArrayList bridges, bool useIndex)
        {
            ArrayList loops = new ArrayList();
            EdgeSet edgeSet = new EdgeSet();
            edgeSet.Edges = (ArrayList)edges.Clone();
            if (useIndex)
            {
                edgeSet.RebuildIndex(true);
            }
            EdgeSet bridgeSet = new EdgeSet();
            bridgeSet.Edges = (ArrayList)bridges.Clone();
            if (useIndex)
            {
                bridgeSet.RebuildIndex(true);
            }
            MilPoint start = default(MilPoint);
            MilPoint current = default(MilPoint);
            MilPoint previous = default(MilPoint);
            ShapePath path = new ShapePath();
            while (edgeSet.Edges.Count > 0)
            {
                Segment edge = (Segment)edgeSet.Edges[0];
                edgeSet.Edges.RemoveAt(0);
                if (useIndex)
                {
                    edgeSet.RemoveFromIndex(edge);
                }
                previous = (start = edge.Start);
                current = edge.End;
                path = new ShapePath();
                path.AddEdge(edge);
                bool closed = false;
                while (true)
                {
                    // Bridges are looked up first, so at a vertex shared by a bridge and a
                    // boundary edge, the walk turns into the bridge. Edges are removed only from
                    // edgeSet, never from bridgeSet.
                    Segment next = FindNextDirectedEdge(bridgeSet, current, previous);
                    if (next == null)
                    {
                        next = FindNextDirectedEdge(edgeSet, current, previous);
                    }
                    if (next == null)
                    {
                        break;
                    }
                    // previous is updated before current, so the next lookup can refuse an edge
                    // whose far end is the vertex just left.
                    previous = current;
                    // Snaps the nearer endpoint of next exactly onto current so the chain joins
                    // without a gap; the checks below then decide which end the walk leaves from.
                    if (GeometryMath.Distance(current, next.Start) < GeometryMath.Distance(current, next.End))
                    {
                        next.Start = current;
                    }
                    else
                    {
                        next.End = current;
                    }
                    if (GeometryMath.AreClose(current, next.Start, 1E-10))
                    {
                        path.AddEdge(next);
                        edgeSet.Edges.Remove(next);
                        if (useIndex)
                        {
                            edgeSet.RemoveFromIndex(next);
                        }
                        current = next.End;
                        edge = next;
                    }
                    else if (GeometryMath.AreClose(current, next.End, 1E-10))
                    {
                        path.AddEdge(next);
                        edgeSet.Edges.Remove(next);
                        if (useIndex)
                        {
                            edgeSet.RemoveFromIndex(next);
                        }
                        current = next.Start;
                        edge = next;
                    }
                    if (GeometryMath.AreClose(current, start, 1E-10))
                    {
                        closed = true;
                        break;
                    }
                }
                // A closed loop gets a fresh envelope and, with the index option, its own index
                // before it is collected.
                if (closed)
                {
                    path.RecalculateEnvelope();
                    if (useIndex)
                    {
                        path.RebuildIndex(false);
                    }
                    loops.Add(path);
                    continue;
                }
                // Math.Abs(length − Tolerance) <= Tolerance holds for lengths from 0 to 2 ×
                // Tolerance; for example, with Tolerance 0.001, edges up to 0.002 long may end a
                // failed walk without failing the whole trace.
                if (edge != null && Math.Abs(GeometryMath.Distance(edge.Start, edge.End) - GeometryMath.Tolerance) <= GeometryMath.Tolerance)
                {
                    continue;
                }
                return null;
            }
            return loops;
        }

        /// <summary>
        /// Runs TraceLoopsCore with the spatial index enabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ArrayList TraceLoopsMarked(ArrayList edges)
        {
            return TraceLoopsCore(edges, true);
        }

        /// <summary>
        /// Same walk and failure rules as TraceLoops, but without bridges or direction:
        /// FindAdjacentEdge accepts any edge that touches the current point at either end, exactly
        /// or within tolerance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ArrayList TraceLoopsCore(ArrayList edges, bool useIndex)
        {
            ArrayList loops = new ArrayList();
            EdgeSet edgeSet = new EdgeSet();
            edgeSet.Edges = (ArrayList)edges.Clone();
            if (useIndex)
            {
                edgeSet.RebuildIndex(true);
            }
            MilPoint start = default(MilPoint);
            MilPoint current = default(MilPoint);
            ShapePath path = new ShapePath();
            while (edgeSet.Edges.Count > 0)
            {
                Segment edge = (Segment)edgeSet.Edges[0];
                edgeSet.Edges.RemoveAt(0);
                if (useIndex)
                {
                    edgeSet.RemoveFromIndex(edge);
                }
                start = edge.Start;
                current = edge.End;
                path = new ShapePath();
                path.AddEdge(edge);
                bool closed = false;
                while (true)
                {
                    Segment next = FindAdjacentEdge(edgeSet, current);
                    if (next == null)
                    {
                        break;
                    }
                    if (GeometryMath.Distance(current, next.Start) < GeometryMath.Distance(current, next.End))
                    {
                        next.Start = current;
                    }
                    else
                    {
                        next.End = current;
                    }
                    if (GeometryMath.AreClose(current, next.Start, 1E-10))
                    {
                        path.AddEdge(next);
                        edgeSet.Edges.Remove(next);
                        if (useIndex)
                        {
                            edgeSet.RemoveFromIndex(next);
                        }
                        current = next.End;
                        edge = next;
                    }
                    else if (GeometryMath.AreClose(current, next.End, 1E-10))
                    {
                        path.AddEdge(next);
                        edgeSet.Edges.Remove(next);
                        if (useIndex)
                        {
                            edgeSet.RemoveFromIndex(next);
                        }
                        current = next.Start;
                        edge = next;
                    }
                    if (GeometryMath.AreClose(current, start, 1E-10))
                    {
                        closed = true;
                        break;
                    }
                }
                if (closed)
                {
                    path.RecalculateEnvelope();
                    if (useIndex)
                    {
                        path.RebuildIndex(false);
                    }
                    loops.Add(path);
                    continue;
                }
                if (edge != null && Math.Abs(GeometryMath.Distance(edge.Start, edge.End) - GeometryMath.Tolerance) <= GeometryMath.Tolerance)
                {
                    continue;
                }
                return null;
            }
            return loops;
        }

        /// <summary>
        /// Searches a 2 × 2 box around the point and skips zero-length edges. An exact endpoint
        /// match is returned at once, so the first one found wins. Otherwise it keeps the edge
        /// whose nearer endpoint is closest and no more than 2 × Tolerance away. For example, with
        /// Tolerance 0.001, an endpoint 0.0015 away is accepted and one 0.003 away is not. It
        /// returns null when nothing qualifies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Segment FindAdjacentEdge(EdgeSet edges, MilPoint point)
        {
            RectangleD searchRect = new RectangleD(point.X - 1.0, point.Y - 1.0, 2.0, 2.0);
            Segment result = null;
            double tolerance = GeometryMath.Tolerance;
            double bestDistance = double.MaxValue;
            foreach (Segment edge in edges.FindEdgesInEnvelope(searchRect))
            {
                if (!(edge.Start == edge.End))
                {
                    if (edge.Start == point)
                    {
                        return edge;
                    }
                    if (edge.End == point)
                    {
                        return edge;
                    }
                    RectangleD bounds = edge.GetBounds();
                    // The edge box is grown by twice the tolerance so an endpoint that just misses
                    // the point still passes this rough filter before the exact distance test.
                    bounds.Inflate(tolerance * 2.0, tolerance * 2.0);
                    if (bounds.Contains(point))
                    {
                        double distance = Math.Min(GeometryMath.Distance(point, edge.Start), GeometryMath.Distance(point, edge.End));
                        if (distance < bestDistance && Math.Abs(distance - tolerance) <= tolerance)
                        {
                            result = edge;
                            bestDistance = distance;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Direction-aware lookup in a 2 × 2 box. Lines and clockwise arcs must start at the point.
        /// Counter-clockwise arcs must end at it and are then walked from end to start. An edge
        /// whose far end is the previous vertex, such as the reverse copy of a bridge just walked,
        /// is refused. It returns the first match, or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Segment FindNextDirectedEdge(EdgeSet edges, MilPoint point, MilPoint previous)
        {
            RectangleD searchRect = new RectangleD(point.X - 1.0, point.Y - 1.0, 2.0, 2.0);
            Segment result = null;
            foreach (Segment edge in edges.FindEdgesInEnvelope(searchRect))
            {
                if (!(edge.Start == edge.End))
                {
                    if (edge is ArcEdge)
                    {
                        if (!((ArcEdge)edge).IsClockwise)
                        {
                            if (edge.End == point && edge.Start != previous)
                            {
                                return edge;
                            }
                        }
                        else if (edge.Start == point && edge.End != previous)
                        {
                            return edge;
                        }
                    }
                    else if (edge.Start == point && edge.End != previous)
                    {
                        return edge;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Arcs contribute their full circle's left extent, centre X minus radius, whether or not
        /// the arc reaches it, and lines contribute both endpoints. An empty list gives negative
        /// infinity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double GetMinX(ArrayList edges)
        {
            if (edges.Count == 0)
            {
                return double.NegativeInfinity;
            }
            double minX = ((Segment)edges[0]).Start.X;
            foreach (Segment edge in edges)
            {
                if (edge is ArcEdge)
                {
                    if (((ArcEdge)edge).Center.X - ((ArcEdge)edge).Radius < minX)
                    {
                        minX = ((ArcEdge)edge).Center.X - ((ArcEdge)edge).Radius;
                    }
                }
                else
                {
                    if (edge.Start.X < minX)
                    {
                        minX = edge.Start.X;
                    }
                    if (edge.End.X < minX)
                    {
                        minX = edge.End.X;
                    }
                }
            }
            return minX;
        }

        /// <summary>
        /// Even-odd test with a horizontal ray from 5 units left of the edges' smallest X to the
        /// point; an odd count means inside. Edges wholly above, wholly below, wholly right of the
        /// point, or lying along the ray left of it are skipped. With sortedByY, the caller must
        /// order the edges so that once one lies wholly above the point, all later ones do too,
        /// letting the scan stop early.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInsideRegion(ArrayList edges, MilPoint point, bool sortedByY)
        {
            double tolerance = GeometryMath.Tolerance;
            MilPoint firstPoint = MilPoint.Origin;
            MilPoint secondPoint = MilPoint.Origin;
            LineEdge ray = new LineEdge(new MilPoint(GetMinX(edges) - 5.0, point.Y), point);
            int crossings = 0;
            foreach (Segment edge in edges)
            {
                if (!(edge.Start == edge.End))
                {
                    if (edge is LineEdge)
                    {
                        if (edge.Start.Y > point.Y + tolerance && edge.End.Y > point.Y + tolerance)
                        {
                            if (sortedByY)
                            {
                                break;
                            }
                            continue;
                        }
                        else if (edge.Start.Y < point.Y - tolerance && edge.End.Y < point.Y - tolerance || Math.Min(edge.Start.X, edge.End.X) > point.X || Math.Abs(edge.Start.Y - point.Y) < tolerance && edge.Start.X < point.X && Math.Abs(edge.End.Y - point.Y) < tolerance && edge.End.X < point.X)
                        {
                            continue;
                        }
                    }
                    if (edge is ArcEdge)
                    {
                        RectangleD bounds = edge.GetBounds();
                        if (bounds.Top > point.Y + tolerance && bounds.Bottom > point.Y + tolerance)
                        {
                            if (sortedByY)
                            {
                                break;
                            }
                            continue;
                        }
                        else if (bounds.Top < point.Y - tolerance && bounds.Bottom < point.Y - tolerance || bounds.Left > point.X || Math.Abs(edge.Start.Y - point.Y) < tolerance && edge.Start.X < point.X && Math.Abs(edge.End.Y - point.Y) < tolerance && edge.End.X < point.X)
                        {
                            continue;
                        }
                    }
                    // An endpoint on the ray counts only when the edge runs downward from it. For
                    // example, with the point at (5,0), a crossing made of (0,−1)→(0,0) and
                    // (0,0)→(0,1) counts once. A touch from below made of (0,−1)→(0,0) and
                    // (0,0)→(1,−1) counts twice, so the parity is unchanged. The X test here
                    // allows Tolerance of slack.
                    if (Math.Abs(edge.Start.Y - point.Y) < tolerance && edge.Start.X - tolerance <= point.X)
                    {
                        if (edge.Start.Y > edge.End.Y)
                        {
                            crossings++;
                        }
                    }
                    else if (Math.Abs(edge.End.Y - point.Y) < tolerance && edge.End.X - tolerance <= point.X)
                    {
                        if (edge.Start.Y < edge.End.Y)
                        {
                            crossings++;
                        }
                    }
                    else if (EdgeDistance(edge, ray, ref firstPoint, ref secondPoint) <= tolerance)
                    {
                        crossings++;
                    }
                }
            }
            if (crossings % 2 == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same even-odd rule as IsInsideRegion, but no ray object is used: a crossing counts when
        /// the edge's X at the point's height, from GetXValue, is at or left of the point. Endpoint
        /// tests here use no X slack. A null region or a point outside the region's envelope gives
        /// false before any edge is examined.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPointInRegion(EdgeSet region, MilPoint point, bool useIndex)
        {
            if (region == null)
            {
                return false;
            }
            double tolerance = GeometryMath.Tolerance;
            RectangleD regionBounds = region.EnsureEnvelope();
            if (!regionBounds.Contains(point))
            {
                return false;
            }
            ArrayList edges = region.Edges;
            if (useIndex)
            {
                // With the index, only the edges of the index's Y bands that a 2x2 box around the
                // point reaches are examined; each band holds its edges across the whole width.
                RectangleD searchRect = new RectangleD(point.X - 1.0, point.Y - 1.0, 2.0, 2.0);
                edges = region.FindEdgesInEnvelope(searchRect);
            }
            int crossings = 0;
            foreach (Segment edge in edges)
            {
                if (!(edge.Start == edge.End))
                {
                    if (edge is LineEdge && ((edge.Start.Y > point.Y + tolerance && edge.End.Y > point.Y + tolerance) || (edge.Start.Y < point.Y - tolerance && edge.End.Y < point.Y - tolerance) || Math.Min(edge.Start.X, edge.End.X) > point.X || (Math.Abs(edge.Start.Y - point.Y) < tolerance && edge.Start.X < point.X && Math.Abs(edge.End.Y - point.Y) < tolerance && edge.End.X < point.X)))
                    {
                        continue;
                    }
                    if (edge is ArcEdge)
                    {
                        RectangleD bounds = edge.GetBounds();
                        if ((bounds.Top > point.Y + tolerance && bounds.Bottom > point.Y + tolerance) || (bounds.Top < point.Y - tolerance && bounds.Bottom < point.Y - tolerance) || bounds.Left > point.X || (Math.Abs(edge.Start.Y - point.Y) < tolerance && edge.Start.X < point.X && Math.Abs(edge.End.Y - point.Y) < tolerance && edge.End.X < point.X))
                        {
                            continue;
                        }
                    }
                    // Endpoint rule: the vertex counts only when the edge runs downward from it,
                    // so a vertex shared by two edges counts once for a real crossing and zero or
                    // two times for a touch.
                    if (Math.Abs(edge.Start.Y - point.Y) < tolerance && edge.Start.X <= point.X)
                    {
                        if (edge.Start.Y > edge.End.Y)
                        {
                            crossings++;
                        }
                    }
                    else if (Math.Abs(edge.End.Y - point.Y) < tolerance && edge.End.X <= point.X)
                    {
                        if (edge.Start.Y < edge.End.Y)
                        {
                            crossings++;
                        }
                    }
                    else if (edge.GetXValue(point.Y) <= point.X)
                    {
                        crossings++;
                    }
                }
            }
            if (crossings % 2 == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only the start of the first edge is tested, so the answer holds for the whole contour
        /// only when the caller knows the contours do not cross; IsHoleOf adds that check. An empty
        /// inner contour gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsContourInside(ShapePath inner, ShapePath outer, bool useIndex)
        {
            if (inner.Edges.Count == 0)
            {
                return false;
            }
            MilPoint pt = ((Segment)inner.Edges[0]).Start;
            return IsPointInRegion(outer, pt, useIndex);
        }

        /// <summary>
        /// Applies three checks, cheapest first: envelope containment, the first vertex inside the
        /// outer contour, and no edge crossing between the two. All three must hold for true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsHoleOf(ShapePath hole, ShapePath outer, bool useIndex)
        {
            if (outer.EnsureEnvelope().Contains(hole.EnsureEnvelope()) && IsContourInside(hole, outer, useIndex))
            {
                MilPoint intersection = MilPoint.Origin;
                if (!FindIntersection(hole, outer, ref intersection, useIndex))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects every distinct crossing point, using the same loop choice as
        /// FindIntersectionCore. Both envelopes are first grown by a small fixed margin so contours
        /// that only touch still get tested. Points are kept in first-found order and de-duplicated
        /// with ArrayList.Contains. Points equal to AppHelper.NoMilPoint or to MilPoint.Origin, the
        /// value the hits are reset to before each call, are not collected. Without an index, the
        /// cost grows with the product of the two edge counts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ArrayList IntersectContours(ShapePath first, ShapePath second, bool useIndex)
        {
            ArrayList points = new ArrayList();
            MilPoint hit = MilPoint.Origin;
            MilPoint hit2 = MilPoint.Origin;
            RectangleD firstBounds = first.EnsureEnvelope();
            RectangleD secondBounds = second.EnsureEnvelope();
            firstBounds.Inflate(9.999999747378752E-05, 9.999999747378752E-05);
            secondBounds.Inflate(9.999999747378752E-05, 9.999999747378752E-05);
            if (!firstBounds.IntersectsWith(secondBounds))
            {
                return points;
            }
            double firstArea = firstBounds.Width * firstBounds.Height;
            double secondArea = secondBounds.Width * secondBounds.Height;
            if (firstArea > secondArea)
            {
                if (!useIndex)
                {
                    foreach (Segment edge in first.Edges)
                    {
                        RectangleD edgeBounds = edge.GetBounds();
                        edgeBounds.Inflate(GeometryMath.Tolerance, GeometryMath.Tolerance);
                        if (edgeBounds.IntersectsWith(secondBounds))
                        {
                            foreach (Segment otherEdge in second.Edges)
                            {
                                RectangleD otherBounds = otherEdge.GetBounds();
                                if (otherBounds.IntersectsWith(edgeBounds))
                                {
                                    hit = MilPoint.Origin;
                                    hit2 = MilPoint.Origin;
                                    if (IntersectEdges(edge, otherEdge, ref hit, ref hit2))
                                    {
                                        if (hit != AppHelper.NoMilPoint && hit != MilPoint.Origin && !points.Contains(hit))
                                        {
                                            points.Add(hit);
                                        }
                                        // For line pairs IntersectEdges copies the single point
                                        // into both outputs, so the hit != hit2 test keeps it from
                                        // being considered twice.
                                        if (hit2 != AppHelper.NoMilPoint && hit2 != MilPoint.Origin && hit != hit2 && !points.Contains(hit2))
                                        {
                                            points.Add(hit2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Indexed variant: the smaller second contour drives the loop and queries
                    // first's index; IntersectEdges still gets first's edge first.
                    foreach (Segment edge in second.Edges)
                    {
                        RectangleD edgeBounds = edge.GetBounds();
                        edgeBounds.Inflate(GeometryMath.Tolerance, GeometryMath.Tolerance);
                        if (edgeBounds.IntersectsWith(firstBounds))
                        {
                            foreach (Segment otherEdge in first.FindEdgesInEnvelope(edgeBounds))
                            {
                                RectangleD otherBounds = otherEdge.GetBounds();
                                if (otherBounds.IntersectsWith(edgeBounds))
                                {
                                    hit = MilPoint.Origin;
                                    hit2 = MilPoint.Origin;
                                    if (IntersectEdges(otherEdge, edge, ref hit, ref hit2))
                                    {
                                        if (hit != AppHelper.NoMilPoint && hit != MilPoint.Origin && !points.Contains(hit))
                                        {
                                            points.Add(hit);
                                        }
                                        if (hit2 != AppHelper.NoMilPoint && hit2 != MilPoint.Origin && hit != hit2 && !points.Contains(hit2))
                                        {
                                            points.Add(hit2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (!useIndex)
            {
                foreach (Segment edge in second.Edges)
                {
                    RectangleD edgeBounds = edge.GetBounds();
                    edgeBounds.Inflate(GeometryMath.Tolerance, GeometryMath.Tolerance);
                    if (edgeBounds.IntersectsWith(firstBounds))
                    {
                        foreach (Segment otherEdge in first.Edges)
                        {
                            RectangleD otherBounds = otherEdge.GetBounds();
                            if (otherBounds.IntersectsWith(edgeBounds))
                            {
                                hit = MilPoint.Origin;
                                hit2 = MilPoint.Origin;
                                if (IntersectEdges(otherEdge, edge, ref hit, ref hit2))
                                {
                                    if (hit != AppHelper.NoMilPoint && hit != MilPoint.Origin && !points.Contains(hit))
                                    {
                                        points.Add(hit);
                                    }
                                    if (hit2 != AppHelper.NoMilPoint && hit2 != MilPoint.Origin && hit != hit2 && !points.Contains(hit2))
                                    {
                                        points.Add(hit2);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (Segment edge in first.Edges)
                {
                    RectangleD edgeBounds = edge.GetBounds();
                    edgeBounds.Inflate(GeometryMath.Tolerance, GeometryMath.Tolerance);
                    if (edgeBounds.IntersectsWith(secondBounds))
                    {
                        foreach (Segment otherEdge in second.FindEdgesInEnvelope(edgeBounds))
                        {
                            RectangleD otherBounds = otherEdge.GetBounds();
                            if (otherBounds.IntersectsWith(edgeBounds))
                            {
                                hit = MilPoint.Origin;
                                hit2 = MilPoint.Origin;
                                if (IntersectEdges(edge, otherEdge, ref hit, ref hit2))
                                {
                                    if (hit != AppHelper.NoMilPoint && hit != MilPoint.Origin && !points.Contains(hit))
                                    {
                                        points.Add(hit);
                                    }
                                    if (hit2 != AppHelper.NoMilPoint && hit2 != MilPoint.Origin && hit != hit2 && !points.Contains(hit2))
                                    {
                                        points.Add(hit2);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// Maps each crossing point to the first contour edge that produced it; a later edge
        /// reporting the same key is ignored. The line's own box filters edges, and with an index
        /// it is also the query region. The same NoMilPoint and Origin exclusions as
        /// IntersectContours apply. ConnectContours reads both keys and edges to pick and split its
        /// target edge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Hashtable CollectIntersectionPoints(ShapePath contour, LineEdge line, bool useIndex)
        {
            Hashtable hits = new Hashtable();
            RectangleD lineBounds = line.GetBounds();
            MilPoint hit = MilPoint.Origin;
            MilPoint hit2 = MilPoint.Origin;
            RectangleD edgeBounds;
            if (!useIndex)
            {
                foreach (Segment edge in contour.Edges)
                {
                    edgeBounds = edge.GetBounds();
                    if (edgeBounds.IntersectsWith(lineBounds))
                    {
                        hit = MilPoint.Origin;
                        hit2 = MilPoint.Origin;
                        if (IntersectEdges(edge, line, ref hit, ref hit2))
                        {
                            if (hit != AppHelper.NoMilPoint && hit != MilPoint.Origin && !hits.ContainsKey(hit))
                            {
                                hits.Add(hit, edge);
                            }
                            if (hit2 != AppHelper.NoMilPoint && hit2 != MilPoint.Origin && hit != hit2 && !hits.ContainsKey(hit2))
                            {
                                hits.Add(hit2, edge);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (Segment edge in contour.FindEdgesInEnvelope(lineBounds))
                {
                    edgeBounds = edge.GetBounds();
                    if (edgeBounds.IntersectsWith(lineBounds))
                    {
                        hit = MilPoint.Origin;
                        hit2 = MilPoint.Origin;
                        if (IntersectEdges(edge, line, ref hit, ref hit2))
                        {
                            if (hit != AppHelper.NoMilPoint && hit != MilPoint.Origin && !hits.ContainsKey(hit))
                            {
                                hits.Add(hit, edge);
                            }
                            if (hit2 != AppHelper.NoMilPoint && hit2 != MilPoint.Origin && hit != hit2 && !hits.ContainsKey(hit2))
                            {
                                hits.Add(hit2, edge);
                            }
                        }
                    }
                }
            }
            return hits;
        }

        /// <summary>
        /// Exact type dispatch, unlike CheckEdgeIntersection. A line pair writes its one point into
        /// both outputs, and arc cases fill both from the arc routine. Only IsIntersecting gives
        /// true; other segment types give false with the outputs as passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IntersectEdges(Segment first, Segment second, ref MilPoint firstPoint, ref MilPoint secondPoint)
        {
            if (first.GetType() == typeof(LineEdge) && second.GetType() == typeof(LineEdge))
            {
                if (((LineEdge)first).IntersectWith((LineEdge)second, ref firstPoint) == Polygon.ERelation.IsIntersecting)
                {
                    secondPoint = firstPoint;
                    return true;
                }
            }
            else if (first.GetType() == typeof(LineEdge) && second.GetType() == typeof(ArcEdge))
            {
                if (((ArcEdge)second).IntersectLine((LineEdge)first, ref firstPoint, ref secondPoint) == Polygon.ERelation.IsIntersecting)
                {
                    return true;
                }
            }
            else if (first.GetType() == typeof(ArcEdge) && second.GetType() == typeof(LineEdge))
            {
                if (((ArcEdge)first).IntersectLine((LineEdge)second, ref firstPoint, ref secondPoint) == Polygon.ERelation.IsIntersecting)
                {
                    return true;
                }
            }
            else if (first.GetType() == typeof(ArcEdge) && second.GetType() == typeof(ArcEdge) && ((ArcEdge)first).IntersectArc((ArcEdge)second, ref firstPoint, ref secondPoint) == Polygon.ERelation.IsIntersecting)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires identical envelopes, equal edge counts, and an IsEquivalentTo match in second
        /// for every edge of first. Each edge of first is matched on its own, so a single edge of
        /// second may serve several edges of first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AreRegionsEqual(EdgeSet first, EdgeSet second)
        {
            if (first.EnsureEnvelope() != second.EnsureEnvelope())
            {
                return false;
            }
            bool result = true;
            bool found = false;
            if (first.Edges.Count != second.Edges.Count)
            {
                return false;
            }
            foreach (Segment item in first.Edges)
            {
                found = false;
                foreach (Segment item2 in second.Edges)
                {
                    if (item.IsEquivalentTo(item2))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return result;
        }

        /// <summary>
        /// Merges closed contours one at a time into an EdgeSet. The first closed contour seeds it
        /// with Union, and later ones go through MergeInto. Open contours whose box meets the
        /// merged envelope are removed with Difference, and open contours before the first closed
        /// one are ignored. A list of bounding boxes lets MergeInto skip the full Union for
        /// contours that cannot overlap. BuildLoops then rebuilds closed chains. The result is
        /// never null but has no edges when no closed contour was seen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ShapePath UnionContours(ArrayList contours, bool showProgress)
        {
            if (showProgress)
            {
                AppHelper.MainWindow.Cursor = Cursors.WaitCursor;
            }
            bool allFilled = true;
            ArrayList rectangles = new ArrayList();
            EdgeSet merged = null;
            int processed = 0;
            double largestArea = 0.0;
            bool isLargest = false;
            double lastProgress = 0.0;
            long ticks = DateTime.Now.Ticks;
            AreaComparer areaComparer = new AreaComparer(true);
            foreach (ShapePath contour in contours)
            {
                if (contour.Edges.Count == 0)
                {
                    continue;
                }
                // The result is filled only if every non-empty contour is filled.
                if (allFilled && !contour.IsFilled)
                {
                    allFilled = false;
                }
                if (showProgress)
                {
                    AppHelper.MainWindow.Cursor = Cursors.WaitCursor;
                }
                // The recorded boxes are re-sorted whenever their count is a multiple of 100, up
                // to 1000, including while it is still 0.
                if (rectangles.Count <= 1000 && rectangles.Count % 100 == 0)
                {
                    rectangles.Sort(areaComparer);
                }
                RectangleD bounds = contour.EnsureEnvelope();
                // Boxes are grown by Tolerance so contours that only touch are still treated as
                // overlapping in MergeInto.
                bounds.Inflate(GeometryMath.Tolerance, GeometryMath.Tolerance);
                double area = bounds.Area();
                // isLargest marks a box larger than any seen so far, open contours included; such
                // boxes go to the front of the list.
                if (area > largestArea)
                {
                    largestArea = area;
                    isLargest = true;
                }
                else
                {
                    isLargest = false;
                }
                processed++;
                if (merged == null && contour.IsClosed)
                {
                    merged = new EdgeSet();
                    merged = merged.Union(contour);
                    // Once 1001 or more boxes are recorded, no more are added; MergeInto already
                    // treats every addition as overlapping from 1000 on.
                    if (rectangles.Count >= 1001)
                    {
                        continue;
                    }
                    // A box contained in the front box is not recorded, since any overlap with it
                    // also overlaps the front box.
                    if (!isLargest && rectangles.Count > 0)
                    {
                        if (!((RectangleD)rectangles[0]).Contains(bounds))
                        {
                            rectangles.Add(bounds);
                        }
                    }
                    else
                    {
                        rectangles.Insert(0, bounds);
                    }
                }
                else if (contour.IsClosed)
                {
                    if (showProgress)
                    {
                        // Percentage of contours handled so far; for example, 50 of 200 gives 25.
                        double progress = (double)processed / (double)contours.Count * 100.0;
                        if (progress - lastProgress >= 0.20000000298023224)
                        {
                            if (showProgress)
                            {
                                // ticks is taken once at the start, so no status text is shown
                                // during the first second of the run.
                                if (new TimeSpan(DateTime.Now.Ticks - ticks).TotalSeconds > 1.0)
                                {
                                    AppHelper.MainWindow.StatusLabel.Text = StringTable.Get(13918) + Math.Round(progress, 1) + StringTable.Get(13952);
                                    // Messages are pumped through Application.DoEvents only when
                                    // the rounded percentage is even; otherwise the label is just
                                    // invalidated.
                                    if (Math.Round(progress, 0) % 2.0 == 0.0)
                                    {
                                        Application.DoEvents();
                                    }
                                    else
                                    {
                                        AppHelper.MainWindow.StatusLabel.Invalidate();
                                    }
                                }
                            }
                            lastProgress = progress;
                        }
                    }
                    MergeInto(ref merged, contour, ref rectangles);
                    if (rectangles.Count >= 1001)
                    {
                        continue;
                    }
                    // rectangles is never empty here, because the seeding branch records a box
                    // whenever the list is empty.
                    if (!isLargest)
                    {
                        if (!((RectangleD)rectangles[0]).Contains(bounds))
                        {
                            rectangles.Add(bounds);
                        }
                    }
                    else
                    {
                        rectangles.Insert(0, bounds);
                    }
                }
                else if (merged != null && !contour.IsClosed && merged.EnsureEnvelope().IntersectsWith(bounds))
                {
                    merged = merged.Difference(contour);
                }
            }
            ShapePath result = new ShapePath();
            if (merged != null)
            {
                // The merged edges are copied into the result, and BuildLoops reorders and closes
                // them in place.
                result.Edges.AddRange(merged.Edges);
                BuildLoops(result);
                result.IsFilled = allFilled;
                if (contours.Count > 0)
                {
                    // The outline style comes from the first input contour, even if that contour
                    // had no edges.
                    result.OutlineStyle = ((ShapePath)contours[0]).OutlineStyle;
                }
            }
            if (showProgress)
            {
                AppHelper.MainWindow.StatusLabel.Text = StringTable.Get(13981);
                AppHelper.MainWindow.Cursor = Cursors.Default;
            }
            return result;
        }

        /// <summary>
        /// A full Union runs only if the addition's box meets a recorded box, or if 1000 or more
        /// boxes are recorded. Otherwise the edges are only noded into the target and its envelope
        /// is widened, which is cheaper. For example, with recorded box (0,0)-(10,10), an addition
        /// at (20,20)-(25,25) is appended without Union. target is passed by ref because Union
        /// returns a new set that replaces the caller's.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void MergeInto(ref EdgeSet target, EdgeSet addition, ref ArrayList rectangles)
        {
            RectangleD additionBounds = addition.EnsureEnvelope();
            bool overlaps = false;
            if (rectangles.Count < 1000)
            {
                foreach (RectangleD rectangle in rectangles)
                {
                    if (rectangle.IntersectsWith(additionBounds))
                    {
                        overlaps = true;
                        break;
                    }
                }
            }
            else
            {
                overlaps = true;
            }
            if (overlaps)
            {
                target = target.Union(addition);
            }
            else
            {
                target.NodeEdges(addition.Edges);
                target.SetEnvelope(RectangleD.Union(target.EnsureEnvelope(), addition.EnsureEnvelope()));
            }
        }

        /// <summary>
        /// Contours with GroupIndex −1 pass through in input order; all others are bucketed by
        /// GroupIndex and each bucket becomes one union tagged with its index. Buckets follow
        /// Hashtable key order, which the class does not define. Within a bucket, each run of
        /// consecutive closed contours is sorted, and open contours stay where they are as
        /// separators. For example, [C1, C2, O1, C3] becomes sorted(C1, C2), O1, C3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ArrayList GroupContours(ArrayList contours)
        {
            ArrayList result = new ArrayList();
            Hashtable groups = new Hashtable();
            try
            {
                foreach (ShapePath contour in contours)
                {
                    if (contour.OutlineStyle.GroupIndex == -1)
                    {
                        result.Add(contour);
                    }
                    else if (groups.ContainsKey(contour.OutlineStyle.GroupIndex))
                    {
                        ((ArrayList)groups[contour.OutlineStyle.GroupIndex]).Add(contour);
                    }
                    else
                    {
                        ArrayList newGroup = new ArrayList();
                        newGroup.Add(contour);
                        groups.Add(contour.OutlineStyle.GroupIndex, newGroup);
                    }
                }
                foreach (int groupIndex in groups.Keys)
                {
                    ArrayList group = (ArrayList)groups[groupIndex];
                    // Buckets of more than 1000 contours are reordered first, so aligned lines can
                    // be merged in smaller unions before the big one.
                    if (group.Count > 1000)
                    {
                        ReorderContours(group);
                    }
                    ArrayList ordered = new ArrayList();
                    ArrayList closedRun = new ArrayList();
                    DescendingKeysComparer comparer = new DescendingKeysComparer();
                    foreach (ShapePath member in group)
                    {
                        if (member.IsClosed)
                        {
                            closedRun.Add(member);
                        }
                        else
                        {
                            if (closedRun.Count > 0)
                            {
                                closedRun.Sort(comparer);
                                ordered.AddRange(closedRun);
                            }
                            ordered.Add(member);
                            closedRun.Clear();
                        }
                    }
                    if (closedRun.Count > 0)
                    {
                        closedRun.Sort(comparer);
                        ordered.AddRange(closedRun);
                    }
                    ShapePath merged = UnionContours(ordered, false);
                    if (merged != null)
                    {
                        merged.Tag = groupIndex;
                        merged.RebuildBuckets();
                        result.Add(merged);
                    }
                }
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Splits the sequence into blocks of alternating polarity. Dark contours are split into
        /// horizontal, vertical and other lines by their SchematicLine endpoints, and a run of
        /// non-dark contours forms an "other" list of its own. In each block, the more common of
        /// horizontal and vertical lines, horizontal on ties, is merged by MergeAlignedLines, and
        /// everything else is offered to AttachOverlapping. The list is rewritten block by block as
        /// horizontal, vertical, other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReorderContours(ArrayList contours)
        {
            ArrayList horizontalGroups = new ArrayList();
            ArrayList verticalGroups = new ArrayList();
            ArrayList otherGroups = new ArrayList();
            ArrayList horizontal = new ArrayList();
            ArrayList vertical = new ArrayList();
            ArrayList other = new ArrayList();
            int state = -1;
            Hashtable apertureCounts = new Hashtable();
            foreach (ShapePath contour in contours)
            {
                if (contour.OutlineStyle.DarkPolarity)
                {
                    // A switch from non-dark back to dark closes the previous block.
                    if (state == 1)
                    {
                        horizontalGroups.Add(horizontal);
                        verticalGroups.Add(vertical);
                        otherGroups.Add(other);
                        horizontal = new ArrayList();
                        vertical = new ArrayList();
                        other = new ArrayList();
                    }
                    state = 0;
                    if (contour.OutlineStyle is SchematicLine)
                    {
                        // Counts how often each aperture index appears among dark line contours;
                        // the most frequent one is later the only aperture MergeAlignedLines
                        // joins.
                        if (!apertureCounts.ContainsKey(contour.OutlineStyle.ApertureIndex))
                        {
                            apertureCounts.Add(contour.OutlineStyle.ApertureIndex, 1);
                        }
                        else
                        {
                            apertureCounts[contour.OutlineStyle.ApertureIndex] = (int)apertureCounts[contour.OutlineStyle.ApertureIndex] + 1;
                        }
                        SchematicLine line = (SchematicLine)contour.OutlineStyle;
                        // Exact coordinate equality decides the direction, so a zero-length line
                        // counts as horizontal and slightly slanted lines go to other.
                        if (line.StartPoint.Y == line.EndPoint.Y)
                        {
                            horizontal.Add(contour);
                        }
                        else if (line.StartPoint.X == line.EndPoint.X)
                        {
                            vertical.Add(contour);
                        }
                        else
                        {
                            other.Add(contour);
                        }
                    }
                    else
                    {
                        other.Add(contour);
                    }
                }
                else if (state != -1)
                {
                    if (state == 0)
                    {
                        horizontalGroups.Add(horizontal);
                        verticalGroups.Add(vertical);
                        otherGroups.Add(other);
                        horizontal = new ArrayList();
                        vertical = new ArrayList();
                        other = new ArrayList();
                    }
                    state = 1;
                    other.Add(contour);
                }
            }
            horizontalGroups.Add(horizontal);
            verticalGroups.Add(vertical);
            otherGroups.Add(other);
            int highestCount = 0;
            int commonAperture = -1;
            // Strict > keeps the first key, in Hashtable order, among equal counts; commonAperture
            // stays −1 when no line contour was seen.
            foreach (int key in apertureCounts.Keys)
            {
                if ((int)apertureCounts[key] > highestCount)
                {
                    highestCount = (int)apertureCounts[key];
                    commonAperture = key;
                }
            }
            for (int i = 0; i < horizontalGroups.Count; i++)
            {
                ArrayList horizontalGroup = (ArrayList)horizontalGroups[i];
                ArrayList verticalGroup = (ArrayList)verticalGroups[i];
                // For example, 5 horizontal and 2 vertical lines in a block: the horizontals are
                // merged, and the 2 verticals join that block's other contours for
                // AttachOverlapping.
                if (horizontalGroup.Count >= verticalGroup.Count && horizontalGroup.Count != 0)
                {
                    MergeAlignedLines(horizontalGroup, true, commonAperture);
                    ArrayList remaining = new ArrayList();
                    remaining.AddRange((ArrayList)otherGroups[i]);
                    remaining.AddRange(verticalGroup);
                    AttachOverlapping(horizontalGroup, remaining);
                    otherGroups[i] = remaining;
                    verticalGroup.Clear();
                }
                else if (horizontalGroup.Count < verticalGroup.Count && verticalGroup.Count != 0)
                {
                    MergeAlignedLines(verticalGroup, false, commonAperture);
                    ArrayList remaining = new ArrayList();
                    remaining.AddRange((ArrayList)otherGroups[i]);
                    remaining.AddRange(horizontalGroup);
                    AttachOverlapping(verticalGroup, remaining);
                    otherGroups[i] = remaining;
                    horizontalGroup.Clear();
                }
            }
            ArrayList reordered = new ArrayList();
            for (int j = 0; j < horizontalGroups.Count; j++)
            {
                reordered.AddRange((ArrayList)horizontalGroups[j]);
                reordered.AddRange((ArrayList)verticalGroups[j]);
                reordered.AddRange((ArrayList)otherGroups[j]);
            }
            contours.Clear();
            contours.AddRange(reordered);
        }

        /// <summary>
        /// Groups merged contours into clusters keyed by identical envelopes, then offers each
        /// other contour to the clusters in AreaComparer order. A contour joins the first cluster
        /// whose key box it meets and whose first member it actually crosses, as checked by
        /// FindIntersection. Unmatched contours stay in others. Multi-member clusters are unioned,
        /// and the result replaces merged in Hashtable key order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AttachOverlapping(ArrayList merged, ArrayList others)
        {
            Hashtable clusters = new Hashtable();
            ArrayList keys = new ArrayList();
            MilPoint intersection = MilPoint.Origin;
            foreach (ShapePath contour in merged)
            {
                RectangleD bounds = contour.EnsureEnvelope();
                if (!clusters.ContainsKey(bounds))
                {
                    ArrayList cluster = new ArrayList();
                    cluster.Add(contour);
                    clusters.Add(bounds, cluster);
                    keys.Add(bounds);
                }
                else
                {
                    ((ArrayList)clusters[bounds]).Add(contour);
                }
            }
            keys.Sort(new AreaComparer(false));
            ArrayList unattached = new ArrayList();
            foreach (ShapePath contour in others)
            {
                RectangleD bounds = contour.EnsureEnvelope();
                bool attached = false;
                foreach (RectangleD key in keys)
                {
                    if (bounds.IntersectsWith(key))
                    {
                        ArrayList cluster = (ArrayList)clusters[key];
                        // Only the cluster's first member is tested, so a contour that crosses
                        // only a later member is not attached.
                        if (FindIntersection((ShapePath)cluster[0], contour, ref intersection, true))
                        {
                            cluster.Add(contour);
                            attached = true;
                            break;
                        }
                    }
                }
                if (!attached)
                {
                    unattached.Add(contour);
                }
            }
            others.Clear();
            others.AddRange(unattached);
            ArrayList result = new ArrayList();
            foreach (RectangleD key in clusters.Keys)
            {
                ArrayList cluster = (ArrayList)clusters[key];
                if (cluster.Count == 1)
                {
                    result.AddRange(cluster);
                }
                else
                {
                    ShapePath union = UnionSorted(cluster);
                    if (union != null)
                    {
                        union.RebuildIndex(true);
                        result.Add(union);
                    }
                }
            }
            merged.Clear();
            merged.AddRange(result);
        }

        /// <summary>
        /// Groups lines of the common aperture into runs of overlapping neighbours and unions each
        /// run; other lines pass through unchanged. In the horizontal case the list is sorted with
        /// ValueComparer. The scan stops at the first line whose box starts at or beyond the
        /// current box's Bottom. A line whose X extent does not overlap is set aside for a later
        /// run. A line that overlaps joins the run and becomes the reference. The vertical case
        /// mirrors this with the other sort, the Left/Right stop, and Y extents.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void MergeAlignedLines(ArrayList contours, bool horizontal, int apertureId)
        {
            ArrayList runs = new ArrayList();
            ArrayList pending = (ArrayList)contours.Clone();
            ArrayList result = new ArrayList();
            if (horizontal)
            {
                pending.Sort(new ValueComparer());
                ArrayList deferred = new ArrayList();
                ArrayList run = new ArrayList();
                while (pending.Count > 0)
                {
                    ShapePath current = (ShapePath)pending[0];
                    SchematicLine currentLine = (SchematicLine)current.OutlineStyle;
                    if (current.OutlineStyle.ApertureIndex != apertureId)
                    {
                        result.Add(current);
                        pending.RemoveAt(0);
                    }
                    else
                    {
                        run.Add(current);
                        RectangleD currentBounds = current.EnsureEnvelope();
                        int position = -1;
                        foreach (ShapePath item in pending)
                        {
                            position++;
                            if (current.Equals(item))
                            {
                                continue;
                            }
                            if (item.OutlineStyle.ApertureIndex != apertureId)
                            {
                                deferred.Add(item);
                            }
                            else
                            {
                                RectangleD itemBounds = item.EnsureEnvelope();
                                SchematicLine itemLine = (SchematicLine)item.OutlineStyle;
                                // Once the boxes no longer overlap vertically, touching included,
                                // this item and every later one are deferred and the scan ends.
                                if (currentBounds.Bottom <= itemBounds.Top)
                                {
                                    deferred.AddRange(pending.GetRange(position, pending.Count - position));
                                    break;
                                }
                                if (Math.Min(currentLine.StartPoint.X, currentLine.EndPoint.X) > Math.Max(itemLine.StartPoint.X, itemLine.EndPoint.X))
                                {
                                    deferred.Add(item);
                                    continue;
                                }
                                if (Math.Max(currentLine.StartPoint.X, currentLine.EndPoint.X) < Math.Min(itemLine.StartPoint.X, itemLine.EndPoint.X))
                                {
                                    deferred.Add(item);
                                    continue;
                                }
                                // Each joined line becomes the reference, so a run can chain. For
                                // example, A at x 0..10 and B at x 5..15 join, while C at x 20..30
                                // fails against B (15 < 20) and starts its own run, assuming the
                                // earlier boxes overlap vertically.
                                run.Add(item);
                                current = item;
                                currentBounds = itemBounds;
                                currentLine = itemLine;
                            }
                        }
                        runs.Add(run);
                        run = new ArrayList();
                        // Deferred lines become the new pending list; the loop ends when every
                        // line has been placed in a run or passed through.
                        pending = deferred;
                        deferred = new ArrayList();
                    }
                }
                foreach (ArrayList item2 in runs)
                {
                    // A single-line run is kept as is; only runs of two or more are unioned, and
                    // each union gets a rebuilt index.
                    if (item2.Count == 1)
                    {
                        result.AddRange(item2);
                        continue;
                    }
                    ShapePath union = UnionSorted(item2);
                    if (union != null)
                    {
                        union.RebuildIndex(true);
                        result.Add(union);
                    }
                }
            }
            else
            {
                pending.Sort(new DescendingKeysComparer());
                ArrayList deferred = new ArrayList();
                ArrayList run = new ArrayList();
                while (pending.Count > 0)
                {
                    ShapePath current = (ShapePath)pending[0];
                    SchematicLine currentLine = (SchematicLine)current.OutlineStyle;
                    if (current.OutlineStyle.ApertureIndex != apertureId)
                    {
                        result.Add(current);
                        pending.RemoveAt(0);
                    }
                    else
                    {
                        run.Add(current);
                        RectangleD currentBounds = current.EnsureEnvelope();
                        int position = -1;
                        foreach (ShapePath item in pending)
                        {
                            position++;
                            if (current.Equals(item))
                            {
                                continue;
                            }
                            if (item.OutlineStyle.ApertureIndex != apertureId)
                            {
                                deferred.Add(item);
                            }
                            else
                            {
                                RectangleD itemBounds = item.EnsureEnvelope();
                                SchematicLine itemLine = (SchematicLine)item.OutlineStyle;
                                // Vertical counterpart of the stop rule: the scan ends once the
                                // current box's Left is at or beyond the item's Right.
                                if (currentBounds.Left >= itemBounds.Right)
                                {
                                    deferred.AddRange(pending.GetRange(position, pending.Count - position));
                                    break;
                                }
                                if (Math.Min(currentLine.StartPoint.Y, currentLine.EndPoint.Y) > Math.Max(itemLine.StartPoint.Y, itemLine.EndPoint.Y))
                                {
                                    deferred.Add(item);
                                    continue;
                                }
                                if (Math.Max(currentLine.StartPoint.Y, currentLine.EndPoint.Y) < Math.Min(itemLine.StartPoint.Y, itemLine.EndPoint.Y))
                                {
                                    deferred.Add(item);
                                    continue;
                                }
                                run.Add(item);
                                current = item;
                                currentBounds = itemBounds;
                                currentLine = itemLine;
                            }
                        }
                        runs.Add(run);
                        run = new ArrayList();
                        pending = deferred;
                        deferred = new ArrayList();
                    }
                }
                foreach (ArrayList item4 in runs)
                {
                    if (item4.Count == 1)
                    {
                        result.AddRange(item4);
                        continue;
                    }
                    ShapePath union = UnionSorted(item4);
                    if (union != null)
                    {
                        union.RebuildIndex(true);
                        result.Add(union);
                    }
                }
            }
            contours.Clear();
            contours.AddRange(result);
        }

        /// <summary>
        /// Sorts the caller's list in place with DescendingKeysComparer before the union, so the
        /// caller sees the new order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ShapePath UnionSorted(ArrayList contours)
        {
            contours.Sort(new DescendingKeysComparer());
            return UnionContours(contours, false);
        }

        /// <summary>
        /// Rebuilds an edge set into closed chains and always returns true. First, edges are
        /// chained with FindAdjacentEdge and JoinEndpoints until the walk returns exactly to its
        /// start. Then each open chain is joined to the open chain whose end lies closest to its
        /// own end, or closed on itself. Open chains of one segment with no nearer partner are
        /// dropped. Finally the edges are replaced by the closed chains' segments, with index and
        /// envelope rebuilt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool BuildLoops(EdgeSet edges)
        {
            edges.RebuildBuckets();
            ArrayList openChains = new ArrayList();
            ArrayList closedChains = new ArrayList();
            MilPoint start = default(MilPoint);
            MilPoint current = default(MilPoint);
            while (edges.Edges.Count > 0)
            {
                Segment edge = (Segment)edges.Edges[0];
                edges.Edges.RemoveAt(0);
                edges.RemoveFromIndex(edge);
                // Zero-length edges are skipped as chain starts while other edges remain; if one
                // is the last edge, it still forms a chain.
                while (edge.Start == edge.End && edges.Edges.Count > 0)
                {
                    edge = (Segment)edges.Edges[0];
                    edges.Edges.RemoveAt(0);
                    edges.RemoveFromIndex(edge);
                }
                SegmentChain chain = new SegmentChain();
                chain.AddSegment(edge);
                start = edge.Start;
                current = edge.End;
                bool closed = false;
                while (true)
                {
                    Segment next = FindAdjacentEdge(edges, current);
                    if (next == null)
                    {
                        break;
                    }
                    // JoinEndpoints may move an endpoint of next or of edge, or add a short line
                    // to the chain, and it updates current to where the walk now stands.
                    JoinEndpoints(edge, next, ref current, chain);
                    chain.EndValue = current;
                    // After JoinEndpoints, current equals one end of next exactly, so plain == is
                    // enough here.
                    if (current == next.Start)
                    {
                        chain.AddSegment(next);
                        edges.Edges.Remove(next);
                        edges.RemoveFromIndex(next);
                        current = next.End;
                        edge = next;
                    }
                    else if (current == next.End)
                    {
                        chain.AddSegment(next);
                        edges.Edges.Remove(next);
                        edges.RemoveFromIndex(next);
                        current = next.Start;
                        edge = next;
                    }
                    // Closure needs exact equality with start; a chain whose end only comes near
                    // its start stays open and is handled in the second phase.
                    if (current == start)
                    {
                        closed = true;
                        break;
                    }
                }
                if (closed)
                {
                    chain.IsClosed = true;
                    closedChains.Add(chain);
                }
                else
                {
                    chain.IsClosed = false;
                    openChains.Add(chain);
                }
            }
            while (openChains.Count > 0)
            {
                SegmentChain chain = (SegmentChain)openChains[0];
                openChains.RemoveAt(0);
                SegmentChain nearest = chain;
                // The chain's own start-to-end gap is the bar another chain must beat. For
                // example, an end at (0,0) and start at (5,0) give 5, so a chain starting at (1,0)
                // (distance 1) is joined instead.
                double nearestDistance = GeometryMath.Distance(chain.StartValue, chain.EndValue);
                foreach (SegmentChain other in openChains)
                {
                    double distance = Math.Min(GeometryMath.Distance(chain.EndValue, other.StartValue), GeometryMath.Distance(chain.EndValue, other.EndValue));
                    if (distance < nearestDistance)
                    {
                        nearest = other;
                        nearestDistance = distance;
                    }
                }
                if (nearest.Equals(chain))
                {
                    // With no nearer partner, a chain of two or more segments is closed on itself,
                    // by snapping if the ends are within tolerance or by a straight closing line
                    // otherwise.
                    if (chain.Segments.Count > 1)
                    {
                        if (PointsAreEqual(chain.StartValue, chain.EndValue))
                        {
                            JoinEndpoints(chain.FirstSegment, chain.LastSegment, ref chain.StartValue, chain);
                        }
                        else
                        {
                            LineEdge closing = new LineEdge(chain.EndValue, chain.StartValue);
                            chain.AddSegment(closing);
                        }
                        chain.IsClosed = true;
                        closedChains.Add(chain);
                    }
                    continue;
                }
                double toStart = GeometryMath.Distance(chain.EndValue, nearest.StartValue);
                double toEnd = GeometryMath.Distance(chain.EndValue, nearest.EndValue);
                // Joins to whichever end of nearest is closer: a gap under Tolerance is snapped by
                // JoinEndpoints, and a larger gap gets a connecting line.
                if (toStart < toEnd)
                {
                    if (toStart < GeometryMath.Tolerance)
                    {
                        JoinEndpoints(chain.LastSegment, nearest.FirstSegment, ref chain.EndValue, chain);
                    }
                    else
                    {
                        LineEdge link = new LineEdge(chain.EndValue, nearest.StartValue);
                        chain.AddSegment(link);
                    }
                    foreach (Segment segment in nearest.Segments)
                    {
                        chain.AddSegment(segment);
                    }
                }
                else
                {
                    if (toEnd < GeometryMath.Tolerance)
                    {
                        JoinEndpoints(chain.LastSegment, nearest.LastSegment, ref chain.EndValue, chain);
                    }
                    else
                    {
                        LineEdge link = new LineEdge(chain.EndValue, nearest.EndValue);
                        chain.AddSegment(link);
                    }
                    // When joining at nearest's end, its segments are appended last to first;
                    // AddSegment detects the reversed orientation by matching segment ends.
                    for (int i = nearest.Segments.Count - 1; i >= 0; i--)
                    {
                        chain.AddSegment((Segment)nearest.Segments[i]);
                    }
                }
                // The combined chain goes to the back of the list, so the other open chains are
                // tried before it is considered again.
                openChains.Remove(nearest);
                openChains.Add(chain);
            }
            ArrayList collected = new ArrayList();
            foreach (SegmentChain chain in closedChains)
            {
                collected.AddRange(chain.Segments);
            }
            // Segments of dropped chains are lost here; only closed chains make up the new edge
            // list.
            edges.Edges = collected;
            edges.RebuildIndex(true);
            edges.RecalculateEnvelope();
            return true;
        }

        /// <summary>
        /// Closes the gap between joint and the nearer end of next. Nothing happens if joint
        /// already equals an end exactly. A line, or an arc with a gap under Tolerance and a length
        /// above 10 × Tolerance, has that end moved onto joint. Otherwise a line previous has its
        /// matching end moved to the arc. Failing both, a connecting line is added to the chain.
        /// For example, with Tolerance 0.001, an arc 5 long whose end is 0.0005 away is moved,
        /// while a 0.01 gap between two arcs gets a 0.01-long line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void JoinEndpoints(Segment previous, Segment next, ref MilPoint joint, SegmentChain chain)
        {
            if (joint == next.Start)
            {
                return;
            }
            if (joint == next.End)
            {
                return;
            }
            double toStart = GeometryMath.Distance(next.Start, joint);
            double toEnd = GeometryMath.Distance(next.End, joint);
            if (toStart < toEnd)
            {
                if (next is LineEdge || (toStart < GeometryMath.Tolerance && GeometryMath.Distance(next.Start, next.End) > 10.0 * GeometryMath.Tolerance))
                {
                    next.Start = joint;
                    next.ResetBounds();
                    return;
                }
                // Arcs are not reshaped when the gap is large or the arc is short; the
                // neighbouring line is moved instead, and joint follows to the arc's end.
                if (previous is LineEdge)
                {
                    if (previous.Start == joint)
                    {
                        previous.Start = next.Start;
                    }
                    if (previous.End == joint)
                    {
                        previous.End = next.Start;
                    }
                    joint = next.Start;
                    previous.ResetBounds();
                    return;
                }
                LineEdge item = new LineEdge(joint, next.Start);
                chain.AddSegment(item);
                joint = next.Start;
            }
            else
            {
                if (next is LineEdge || (toEnd < GeometryMath.Tolerance && GeometryMath.Distance(next.Start, next.End) > 10.0 * GeometryMath.Tolerance))
                {
                    next.End = joint;
                    next.ResetBounds();
                    return;
                }
                if (previous is LineEdge)
                {
                    if (previous.Start == joint)
                    {
                        previous.Start = next.End;
                    }
                    if (previous.End == joint)
                    {
                        previous.End = next.End;
                    }
                    joint = next.End;
                    previous.ResetBounds();
                    return;
                }
                LineEdge item2 = new LineEdge(joint, next.End);
                chain.AddSegment(item2);
                joint = next.End;
            }
        }

        /// <summary>
        /// Ordered run of segments with its running start and end points. BuildLoops also writes
        /// EndValue, StartValue (through ref) and IsClosed directly.
        /// </summary>
        private class SegmentChain
        {
            /// <summary>
            /// First segment added; BuildLoops passes it to JoinEndpoints when it closes a chain on
            /// itself.
            /// </summary>
            public Segment FirstSegment;
            /// <summary>
            /// Most recently added segment, used as the join side when another chain is appended.
            /// </summary>
            public Segment LastSegment;
            /// <summary>
            /// Start of the first segment added; AddSegment never changes it after that.
            /// </summary>
            public MilPoint StartValue;
            /// <summary>
            /// Open end of the chain: the far end of the last segment that matched, moved by
            /// AddSegment and by BuildLoops.
            /// </summary>
            public MilPoint EndValue;
            public ArrayList Segments;
            public bool IsClosed;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public SegmentChain()
            {
                FirstSegment = null;
                LastSegment = null;
                Segments = new ArrayList();
            }

            /// <summary>
            /// The first segment sets both ends. A later segment whose Start lies within 1E-10 of
            /// EndValue is snapped there exactly and advances EndValue to its End. One matched at
            /// its End is snapped and advances EndValue to its Start, without reversing the
            /// segment. A segment matching neither end is still stored, but EndValue does not move.
            /// For example, with EndValue (1,1), adding (3,3)→(1,1) moves EndValue to (3,3).
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddSegment(Segment segment)
            {
                if (Segments.Count == 0)
                {
                    FirstSegment = segment;
                    StartValue = segment.Start;
                    EndValue = segment.End;
                }
                else if (GeometryMath.AreClose(EndValue, segment.Start, 1E-10))
                {
                    if (EndValue != segment.Start)
                    {
                        segment.Start = EndValue;
                    }
                    EndValue = segment.End;
                }
                else if (GeometryMath.AreClose(EndValue, segment.End, 1E-10))
                {
                    if (EndValue != segment.End)
                    {
                        segment.End = EndValue;
                    }
                    EndValue = segment.Start;
                }
                LastSegment = segment;
                Segments.Add(segment);
            }
        }
    }
}
