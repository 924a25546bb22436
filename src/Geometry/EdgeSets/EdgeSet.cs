/*
 * Holds the segments of an outline, such as LineEdge and ArcEdge pieces, and an optional index
 * that groups them into horizontal bands BucketSize units tall, keyed by integer. RebuildIndex
 * builds that index, either by each segment's mean endpoint Y or by cutting segments at band
 * boundaries. EdgesAt, FindNeighbors and the envelope lookups read the index and fall back to the
 * whole list while no bucket exists. A cached bounding envelope is computed lazily and feeds the
 * index, the set operations and the drawing routines. Union, Intersection and Difference skip the
 * overlay work when the envelopes do not touch, and otherwise hand both sets to OverlayProcessor;
 * the drawing methods rasterise outlines, vertices or a scanline fill onto a PixelCanvas.
 */
using Canvas;
using Curves;
using Curves2;
using DescendingYOrdering;
using Equality;
using Geometry;
using Geometry.Transforms;
using Geometry2;
using PolygonOverlay;
using RasterGraphics;
using Resources2;
using Segments;
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using Utilities;
using XFillOrdering;
using XMinOrdering;

namespace Geometry.EdgeSets
{
    /// <summary>
    /// The debugger shows Edges.Count and uses EdgeSetProxy as its view. The bucket index and the
    /// envelope are caches over Edges. Code that adds, removes or replaces entries in Edges
    /// directly must call RebuildIndex or RebuildBuckets and RecalculateEnvelope afterwards, or the
    /// lookups and drawing bounds will still describe the old outline.
    /// </summary>
    [DebuggerTypeProxy(typeof(EdgeSet.EdgeSetProxy))]
    [DebuggerDisplay("EdgeCount: {Edges.Count}")]
    public class EdgeSet
    {
        /// <summary>
        /// Cached bounds of all edges. RectangleD.Empty marks it as not yet computed, and
        /// EnsureEnvelope recalculates only while it holds that value.
        /// </summary>
        private RectangleD envelope;

        /// <summary>
        /// Maps an int band key to an ArrayList of the segments in that band. While it has no
        /// entries, every query method treats the set as unindexed and returns either Edges itself
        /// or an empty list.
        /// </summary>
        private Hashtable buckets;

        /// <summary>
        /// Height of one band in segment coordinates. The static constructor sets it to 100, and
        /// every EdgeSet shares it. Keys are derived from it when the index is built, so changing
        /// it leaves existing indexes keyed by the old size until they are rebuilt.
        /// </summary>
        public static double BucketSize;

        /// <summary>
        /// The segments themselves. Several query methods return this same list object, so a caller
        /// that modifies the returned list modifies the set.
        /// </summary>
        public ArrayList Edges;

        /// <summary>
        /// Scratch list reused by DrawVertices and FillScanlines; each method clears it before use.
        /// </summary>
        protected ArrayList ActiveEdges;

        /// <summary>
        /// Horizontal extent from the last RecalculateEnvelope or SetEnvelope call.
        /// </summary>
        protected double Width;

        /// <summary>
        /// Vertical extent from the last RecalculateEnvelope or SetEnvelope call, exposed through
        /// Height.
        /// </summary>
        protected double HeightSpan;

        /// <summary>
        /// TopLeft.Y holds the largest Y (the maximum edge Y in RecalculateEnvelope, the envelope's
        /// Bottom in SetEnvelope), and TopLeft.X holds the smallest X.
        /// </summary>
        protected MilPoint TopLeft;

        /// <summary>
        /// Mirrors TopLeft: BottomRight.Y holds the smallest Y and BottomRight.X the largest X.
        /// </summary>
        protected MilPoint BottomRight;

        protected int MinIndex;

        protected int MaxIndex;

        /// <summary>
        /// Colour for scanline fills and edge outlines. DrawVertices draws its markers in the RGB
        /// inverse of this colour.
        /// </summary>
        protected Color HatchColor;

        /// <summary>
        /// Vertical extent cached by the last envelope calculation. It is not refreshed when edges
        /// change.
        /// </summary>
        public double Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return HeightSpan;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RebuildIndex(bool split)
        {
            buckets = new Hashtable();
            if (split)
            {
                // topBucket indexes a multiple of BucketSize at or below the envelope's Top, and
                // bottomBucket one at or above its Bottom. Only the multiples strictly between
                // them become cut lines. For Top 50 and Bottom 250 that gives 0 and 3, so the cut
                // lines are at 100 and 200.
                RectangleD bounds = EnsureEnvelope();
                int topBucket = (int)(bounds.Top / BucketSize);
                if (bounds.Top < 0.0)
                {
                    topBucket--;
                }
                int bottomBucket = (int)(bounds.Bottom / BucketSize);
                if (bounds.Bottom > 0.0)
                {
                    bottomBucket++;
                }
                // No multiple of BucketSize lies strictly between the two, so there is nothing to
                // cut and the midpoint index is built instead. For example, Top 120 and Bottom 180
                // give 1 and 2.
                if (topBucket == bottomBucket - 1)
                {
                    RebuildIndex(false);
                    return;
                }
                // The same LineEdge objects appear in both lists, ascending and descending by Y,
                // so a segment can walk the cut lines in the direction it travels.
                ArrayList descendingLines = new ArrayList();
                ArrayList ascendingLines = new ArrayList();
                for (int i = topBucket + 1; i < bottomBucket; i++)
                {
                    // Each cut line is a horizontal LineEdge at Y = i * BucketSize that carries
                    // its i as BucketIndex. Its X extent is reset for each segment below.
                    LineEdge scanLine = new LineEdge(new MilPoint(bounds.Left - 1.0, (double)i * BucketSize), new MilPoint(bounds.Right + 1.0, (double)i * BucketSize));
                    scanLine.BucketIndex = i;
                    ascendingLines.Add(scanLine);
                    descendingLines.Insert(0, scanLine);
                }
                MilPoint intersection = MilPoint.Origin;
                MilPoint otherIntersection = MilPoint.Origin;
                // Edges.Count is re-read on every pass because a split inserts the second piece at
                // j + 1, which the next pass then processes.
                for (int j = 0; j < Edges.Count; j++)
                {
                    Segment edge = (Segment)Edges[j];
                    // Counts the lines visited so that the last line of the walk can be
                    // recognised.
                    int position = -1;
                    ArrayList lines = ascendingLines;
                    bool reversed = false;
                    // Chooses the walking direction. A LineEdge or clockwise arc whose Y does not
                    // increase from start to end, or a counterclockwise arc whose Y does not
                    // decrease, walks the lines from the largest Y to the smallest.
                    if (edge is LineEdge || ((ArcEdge)edge).IsClockwise)
                    {
                        if (edge.Start.Y >= edge.End.Y)
                        {
                            reversed = true;
                            lines = descendingLines;
                        }
                    }
                    else if (edge.Start.Y <= edge.End.Y)
                    {
                        reversed = true;
                        lines = descendingLines;
                    }
                    foreach (LineEdge line in lines)
                    {
                        position++;
                        // Widens the cut line to the segment's bounds plus 5 units on each side,
                        // so FindIntersection sees a line spanning the whole segment. The shared
                        // LineEdge is changed in place through the ref, so every segment resets
                        // it.
                        ref MilPoint lineStart = ref line.Start;
                        RectangleD edgeBounds = edge.GetBounds();
                        lineStart.X = edgeBounds.Left - 5.0;
                        ref MilPoint lineEnd = ref line.End;
                        edgeBounds = edge.GetBounds();
                        lineEnd.X = edgeBounds.Right + 5.0;
                        // Endpoint Ys are rounded to 8 decimals and compared against the line with
                        // an Epsilon margin. A segment ending exactly on a cut line therefore
                        // counts as lying on one side of it rather than crossing it.
                        if (!reversed)
                        {
                            if (Math.Round(edge.Start.Y, 8) <= Math.Round(line.Start.Y + GeometryMath.Epsilon, 8) && Math.Round(edge.End.Y, 8) <= Math.Round(line.Start.Y + GeometryMath.Epsilon, 8))
                            {
                                int bucket = line.BucketIndex;
                                if (bucket <= 0)
                                {
                                    bucket--;
                                }
                                if (buckets.ContainsKey(bucket))
                                {
                                    ((ArrayList)buckets[bucket]).Add(edge);
                                    edge.BucketIndex = bucket;
                                    break;
                                }
                                ArrayList list = new ArrayList();
                                list.Add(edge);
                                edge.BucketIndex = bucket;
                                buckets.Add(bucket, list);
                                break;
                            }
                            if (Math.Round(edge.Start.Y, 8) >= Math.Round(line.Start.Y - GeometryMath.Epsilon, 8) && Math.Round(edge.End.Y, 8) >= Math.Round(line.Start.Y - GeometryMath.Epsilon, 8))
                            {
                                if (position != lines.Count - 1)
                                {
                                    continue;
                                }
                                int bucket = line.BucketIndex;
                                if (bucket >= 0)
                                {
                                    bucket++;
                                }
                                if (buckets.ContainsKey(bucket))
                                {
                                    ((ArrayList)buckets[bucket]).Add(edge);
                                    edge.BucketIndex = bucket;
                                    continue;
                                }
                                ArrayList list = new ArrayList();
                                list.Add(edge);
                                edge.BucketIndex = bucket;
                                buckets.Add(bucket, list);
                                continue;
                            }
                        }
                        else
                        {
                            if (Math.Round(edge.Start.Y, 8) >= Math.Round(line.Start.Y - GeometryMath.Epsilon, 8) && Math.Round(edge.End.Y, 8) >= Math.Round(line.Start.Y - GeometryMath.Epsilon, 8))
                            {
                                int bucket = line.BucketIndex;
                                if (bucket >= 0)
                                {
                                    bucket++;
                                }
                                if (buckets.ContainsKey(bucket))
                                {
                                    ((ArrayList)buckets[bucket]).Add(edge);
                                    edge.BucketIndex = bucket;
                                    break;
                                }
                                ArrayList list = new ArrayList();
                                list.Add(edge);
                                edge.BucketIndex = bucket;
                                buckets.Add(bucket, list);
                                break;
                            }
                            if (Math.Round(edge.Start.Y, 8) <= Math.Round(line.Start.Y + GeometryMath.Epsilon, 8) && Math.Round(edge.End.Y, 8) <= Math.Round(line.Start.Y + GeometryMath.Epsilon, 8))
                            {
                                if (position != lines.Count - 1)
                                {
                                    continue;
                                }
                                int bucket = line.BucketIndex;
                                if (bucket <= 0)
                                {
                                    bucket--;
                                }
                                if (buckets.ContainsKey(bucket))
                                {
                                    ((ArrayList)buckets[bucket]).Add(edge);
                                    edge.BucketIndex = bucket;
                                    continue;
                                }
                                ArrayList list = new ArrayList();
                                list.Add(edge);
                                edge.BucketIndex = bucket;
                                buckets.Add(bucket, list);
                                continue;
                            }
                        }
                        // The segment straddles this line. The first intersection point is
                        // replaced by the second when it is the NoMilPoint marker or has an
                        // infinite coordinate. If both are unusable, the next line is tried.
                        if (line.FindIntersection(edge, ref intersection, ref otherIntersection) == Polygon.ERelation.IsIntersecting)
                        {
                            if (intersection == AppHelper.NoMilPoint || intersection.X == double.PositiveInfinity || intersection.Y == double.PositiveInfinity)
                            {
                                intersection = otherIntersection;
                                if (intersection == AppHelper.NoMilPoint || intersection.X == double.PositiveInfinity || intersection.Y == double.PositiveInfinity)
                                {
                                    continue;
                                }
                            }
                            Segment first = null;
                            Segment second = null;
                            // Only when Split returns both pieces does the first piece get the
                            // band on the already-walked side of the line (same key rules as
                            // above) and take the segment's place in Edges. The second piece is
                            // inserted after it for the next pass. Otherwise the walk continues
                            // with the next line.
                            edge.Split(intersection, out first, out second);
                            if (first != null && second != null)
                            {
                                int bucket = line.BucketIndex;
                                if (!reversed)
                                {
                                    if (bucket <= 0)
                                    {
                                        bucket--;
                                    }
                                }
                                else if (bucket >= 0)
                                {
                                    bucket++;
                                }
                                if (buckets.ContainsKey(bucket))
                                {
                                    ((ArrayList)buckets[bucket]).Add(first);
                                    first.BucketIndex = bucket;
                                    Edges[j] = first;
                                    Edges.Insert(j + 1, second);
                                    break;
                                }
                                ArrayList list = new ArrayList();
                                list.Add(first);
                                first.BucketIndex = bucket;
                                buckets.Add(bucket, list);
                                Edges[j] = first;
                                Edges.Insert(j + 1, second);
                                break;
                            }
                        }
                    }
                }
                // A segment that no line placed keeps whatever BucketIndex it already had and is
                // not added to any bucket.
                return;
            }
            // Unsplit index: the key is the mean of the endpoint Ys put through the EdgesAt
            // formula. A segment from Y 80 to Y 260 has mean 170, so it goes whole into key 2 even
            // though it reaches into keys 1 and 3.
            foreach (Segment edge in Edges)
            {
                double middleY = (edge.Start.Y + edge.End.Y) / 2.0;
                int bucket = (int)(middleY / BucketSize);
                if (middleY > 0.0)
                {
                    bucket++;
                }
                else
                {
                    bucket--;
                }
                edge.BucketIndex = bucket;
                if (buckets.ContainsKey(bucket))
                {
                    ((ArrayList)buckets[bucket]).Add(edge);
                    continue;
                }
                ArrayList list = new ArrayList();
                list.Add(edge);
                buckets.Add(bucket, list);
            }
        }

        /// <summary>
        /// Returns the bucket containing y. The key is y / BucketSize truncated toward zero, then
        /// moved up by one when y is positive and down by one otherwise. With size 100, y 150 maps
        /// to 2, y -150 to -2 and y 0 to -1, so key 0 never arises. The result is the bucket list
        /// itself, not a copy. With no index it is Edges, and a band without a bucket yields a
        /// fresh empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList EdgesAt(double y)
        {
            if (buckets.Count == 0)
            {
                return Edges;
            }
            int bucket = (int)(y / BucketSize);
            if (y > 0.0)
            {
                bucket++;
            }
            else
            {
                bucket--;
            }
            if (!buckets.ContainsKey(bucket))
            {
                return new ArrayList();
            }
            return (ArrayList)buckets[bucket];
        }

        /// <summary>
        /// Returns the bucket named by the segment's stored BucketIndex. A BucketIndex of 0 is
        /// treated as not indexed, and the segment's midpoint Y is looked up through EdgesAt
        /// instead. A nonzero index whose bucket does not exist gives an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList FindNeighbors(Segment edge)
        {
            if (buckets.Count == 0)
            {
                return Edges;
            }
            if (edge.BucketIndex != 0)
            {
                if (buckets.ContainsKey(edge.BucketIndex))
                {
                    return (ArrayList)buckets[edge.BucketIndex];
                }
                return new ArrayList();
            }
            MilPoint midPoint = edge.GetMidPoint();
            return EdgesAt(midPoint.Y);
        }

        /// <summary>
        /// Gathers the segments of every band from the one holding area.Top to the one holding
        /// area.Bottom, using the EdgesAt key formula for both. Top 150 and Bottom 320 collect keys
        /// 2, 3 and 4. If Top's key is above Bottom's, the range is empty. A segment indexed whole
        /// by its midpoint is found only when its midpoint band is in range. Without an index, the
        /// whole Edges list is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList FindEdgesInEnvelope(RectangleD area)
        {
            if (buckets.Count == 0)
            {
                return Edges;
            }
            // Casting NaN to int does not give a usable key, so NaN limits return an empty list.
            if (double.IsNaN(area.Top) || double.IsNaN(area.Bottom))
            {
                return new ArrayList();
            }
            int firstBucket = (int)(area.Top / BucketSize);
            int lastBucket = (int)(area.Bottom / BucketSize);
            if (area.Top > 0.0)
            {
                firstBucket++;
            }
            else
            {
                firstBucket--;
            }
            if (area.Bottom > 0.0)
            {
                lastBucket++;
            }
            else
            {
                lastBucket--;
            }
            ArrayList found = new ArrayList();
            for (int i = firstBucket; i <= lastBucket; i++)
            {
                if (buckets.ContainsKey(i))
                {
                    found.AddRange((ArrayList)buckets[i]);
                }
            }
            return found;
        }

        /// <summary>
        /// Concatenates the buckets named in indices, for example a key list from
        /// GetIndicesInEnvelope. Unknown keys are skipped, and a repeated key adds its segments
        /// twice. Without an index it returns Edges whatever indices holds. Each element must be a
        /// boxed int, or the foreach cast throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList GetEdgesForIndices(ArrayList indices)
        {
            if (buckets.Count == 0)
            {
                return Edges;
            }
            ArrayList found = new ArrayList();
            foreach (int item in indices)
            {
                if (buckets.ContainsKey(item))
                {
                    found.AddRange((ArrayList)buckets[item]);
                }
            }
            return found;
        }

        /// <summary>
        /// Uses the same key range as FindEdgesInEnvelope but returns, in ascending order, only the
        /// keys that have a bucket. With no index it returns an empty list; GetEdgesForIndices
        /// still returns all of Edges in that case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList GetIndicesInEnvelope(RectangleD area)
        {
            if (buckets.Count == 0)
            {
                return new ArrayList();
            }
            if (double.IsNaN(area.Top) || double.IsNaN(area.Bottom))
            {
                return new ArrayList();
            }
            int firstBucket = (int)(area.Top / BucketSize);
            int lastBucket = (int)(area.Bottom / BucketSize);
            if (area.Top > 0.0)
            {
                firstBucket++;
            }
            else
            {
                firstBucket--;
            }
            if (area.Bottom > 0.0)
            {
                lastBucket++;
            }
            else
            {
                lastBucket--;
            }
            ArrayList keys = new ArrayList();
            for (int i = firstBucket; i <= lastBucket; i++)
            {
                if (buckets.ContainsKey(i))
                {
                    keys.Add(i);
                }
            }
            return keys;
        }

        /// <summary>
        /// Collects the segments from every bucket whose key lies below area.Top's key or above
        /// area.Bottom's key, in the Hashtable's key order. With no index it returns an empty list
        /// rather than Edges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList FindEdgesOutsideEnvelope(RectangleD area)
        {
            if (buckets.Count == 0)
            {
                return new ArrayList();
            }
            int firstBucket = (int)(area.Top / BucketSize);
            int lastBucket = (int)(area.Bottom / BucketSize);
            if (area.Top > 0.0)
            {
                firstBucket++;
            }
            else
            {
                firstBucket--;
            }
            if (area.Bottom > 0.0)
            {
                lastBucket++;
            }
            else
            {
                lastBucket--;
            }
            ArrayList found = new ArrayList();
            foreach (int key in buckets.Keys)
            {
                if (key < firstBucket || key > lastBucket)
                {
                    found.AddRange((ArrayList)buckets[key]);
                }
            }
            return found;
        }

        /// <summary>
        /// Regroups Edges into buckets by the BucketIndex each segment already carries, without
        /// recomputing any key. It suits an Edges list that was reordered or edited while its
        /// indices were kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RebuildBuckets()
        {
            buckets = new Hashtable();
            ArrayList bucket = null;
            int lastIndex = 0;
            foreach (Segment edge in Edges)
            {
                // bucket caches the bucket of the previous edge, so runs of edges with the same
                // index skip the hashtable lookup. Because lastIndex starts at 0, a leading run of
                // index-0 edges leaves bucket null, and these edges are skipped.
                if (edge.BucketIndex != lastIndex)
                {
                    if (buckets.ContainsKey(edge.BucketIndex))
                    {
                        bucket = (ArrayList)buckets[edge.BucketIndex];
                        bucket.Add(edge);
                    }
                    else
                    {
                        bucket = new ArrayList();
                        bucket.Add(edge);
                        buckets.Add(edge.BucketIndex, bucket);
                    }
                    lastIndex = edge.BucketIndex;
                }
                else if (edge.BucketIndex != 0)
                {
                    bucket.Add(edge);
                }
            }
        }

        /// <summary>
        /// Removes the segment from its bucket only; it stays in Edges and keeps its BucketIndex.
        /// ArrayList.Remove takes out only the first matching entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveFromIndex(Segment edge)
        {
            if (edge.BucketIndex != 0 && buckets.ContainsKey(edge.BucketIndex))
            {
                ((ArrayList)buckets[edge.BucketIndex]).Remove(edge);
            }
        }

        /// <summary>
        /// Appends the given segments to this set and its index, joining flipped segments first.
        /// Unflipped segments are added as the same objects, using the run caching of
        /// RebuildBuckets. Flipped ones are set aside and have IsFlipped cleared. Collinear lines,
        /// and arcs with equal centres, that share an endpoint within one band are then merged into
        /// new segments, which are added in their place. Every input segment has its Relation
        /// reset, including those later absorbed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NodeEdges(ArrayList edges)
        {
            ArrayList bucket = null;
            int lastIndex = 0;
            ArrayList lines = new ArrayList();
            ArrayList arcs = new ArrayList();
            foreach (Segment item in edges)
            {
                item.Relation.Reset();
                if (item.IsFlipped)
                {
                    if (item is LineEdge)
                    {
                        lines.Add(item);
                    }
                    if (item is ArcEdge)
                    {
                        arcs.Add(item);
                    }
                    item.IsFlipped = false;
                    continue;
                }
                Edges.Add(item);
                if (item.BucketIndex != lastIndex)
                {
                    if (buckets.ContainsKey(item.BucketIndex))
                    {
                        bucket = (ArrayList)buckets[item.BucketIndex];
                        bucket.Add(item);
                    }
                    else
                    {
                        bucket = new ArrayList();
                        bucket.Add(item);
                        buckets.Add(item.BucketIndex, bucket);
                    }
                    lastIndex = item.BucketIndex;
                }
                else if (item.BucketIndex != 0)
                {
                    bucket.Add(item);
                }
            }
            // Resetting lastIndex forces a bucket lookup for the first line with a nonzero index,
            // instead of reusing the bucket cached during the unflipped pass.
            lastIndex = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                Segment line = (Segment)lines[i];
                double deltaX = line.End.X - line.Start.X;
                double deltaY = line.End.Y - line.Start.Y;
                // Vertical lines get double.MaxValue as their slope, so two vertical lines compare
                // equal. Lines on the same carrier with opposite directions also share a slope:
                // (0,0)-(2,2) and (3,3)-(1,1) both give 1.
                double slope = (deltaX == 0.0) ? double.MaxValue : (deltaY / deltaX);
                for (int j = i + 1; j < lines.Count; j++)
                {
                    Segment other = (Segment)lines[j];
                    if (line.BucketIndex != other.BucketIndex)
                    {
                        continue;
                    }
                    double otherDeltaX = other.End.X - other.Start.X;
                    double otherDeltaY = other.End.Y - other.Start.Y;
                    double otherSlope = (otherDeltaX == 0.0) ? double.MaxValue : (otherDeltaY / otherDeltaX);
                    // Only lines in the same band with slopes within Epsilon are candidates, and
                    // they are joined only when an endpoint matches exactly under ==.
                    if (!(Math.Abs(slope - otherSlope) < GeometryMath.Epsilon))
                    {
                        continue;
                    }
                    // When other ends where line starts, the merged line runs from other's start
                    // to line's end: (2,2)-(4,4) after (0,0)-(2,2) gives (0,0)-(4,4). The absorbed
                    // line is removed, and j is reset to i so the scan of later lines restarts,
                    // because the longer line may now meet one already passed.
                    if (line.Start == other.End)
                    {
                        line = new LineEdge(other.Start, line.End);
                        line.BucketIndex = other.BucketIndex;
                        lines.RemoveAt(j);
                        j = i;
                    }
                    else if (line.End == other.Start)
                    {
                        line = new LineEdge(line.Start, other.End);
                        line.BucketIndex = other.BucketIndex;
                        lines.RemoveAt(j);
                        j = i;
                    }
                }
                // The line, merged or not, is added and indexed. Lines absorbed into it were
                // removed from the list, so they are not added again.
                line.IsFlipped = false;
                Edges.Add(line);
                if (line.BucketIndex != lastIndex)
                {
                    if (buckets.ContainsKey(line.BucketIndex))
                    {
                        bucket = (ArrayList)buckets[line.BucketIndex];
                        bucket.Add(line);
                    }
                    else
                    {
                        bucket = new ArrayList();
                        bucket.Add(line);
                        buckets.Add(line.BucketIndex, bucket);
                    }
                    lastIndex = line.BucketIndex;
                }
                else if (line.BucketIndex != 0)
                {
                    bucket.Add(line);
                }
            }
            // Arcs are merged the same way, but they also need equal centres under
            // GeometryMath.AreEqual.
            lastIndex = 0;
            for (int k = 0; k < arcs.Count; k++)
            {
                ArcEdge arc = (ArcEdge)arcs[k];
                for (int l = k + 1; l < arcs.Count; l++)
                {
                    ArcEdge other = (ArcEdge)arcs[l];
                    if (arc.BucketIndex != other.BucketIndex || !GeometryMath.AreEqual(arc.Center, other.Center))
                    {
                        continue;
                    }
                    // Here other ends where arc starts. The join is accepted only when the two far
                    // endpoints, other.Start and arc.End, lie on the same side of the centre's X
                    // and of its Y. Left of the centre, other.Start must have the smaller Y; right
                    // of it, the larger. The merged arc keeps arc's radius and direction.
                    if (arc.Start == other.End)
                    {
                        if ((other.Start.Y < arc.End.Y && arc.End.X <= arc.Center.X && other.Start.X <= arc.Center.X && ((other.Start.Y <= arc.Center.Y && arc.End.Y <= arc.Center.Y) || (other.Start.Y >= arc.Center.Y && arc.End.Y >= arc.Center.Y)))
                            || (other.Start.Y > arc.End.Y && arc.End.X >= arc.Center.X && other.Start.X >= arc.Center.X && ((other.Start.Y <= arc.Center.Y && arc.End.Y <= arc.Center.Y) || (other.Start.Y >= arc.Center.Y && arc.End.Y >= arc.Center.Y))))
                        {
                            // The continue skips the end-to-start test for this pair, since other
                            // has just been absorbed and removed.
                            arc = new ArcEdge(other.Start, arc.End, arc.Center, arc.Radius, arc.IsClockwise);
                            arc.BucketIndex = other.BucketIndex;
                            arcs.RemoveAt(l);
                            l = k;
                            continue;
                        }
                    }
                    // Mirror case: arc ends where other starts, so the far endpoints are arc.Start
                    // and other.End, under the same quadrant test.
                    if (arc.End == other.Start)
                    {
                        if ((arc.Start.Y < other.End.Y && other.End.X <= arc.Center.X && arc.Start.X <= arc.Center.X && ((arc.Start.Y <= arc.Center.Y && other.End.Y <= arc.Center.Y) || (arc.Start.Y >= arc.Center.Y && other.End.Y >= arc.Center.Y)))
                            || (arc.Start.Y > other.End.Y && other.End.X >= arc.Center.X && arc.Start.X >= arc.Center.X && ((arc.Start.Y <= arc.Center.Y && other.End.Y <= arc.Center.Y) || (arc.Start.Y >= arc.Center.Y && other.End.Y >= arc.Center.Y))))
                        {
                            arc = new ArcEdge(arc.Start, other.End, arc.Center, arc.Radius, arc.IsClockwise);
                            arc.BucketIndex = other.BucketIndex;
                            arcs.RemoveAt(l);
                            l = k;
                        }
                    }
                }
                // Each arc, merged or not, is indexed in the same way as the lines.
                arc.IsFlipped = false;
                Edges.Add(arc);
                if (arc.BucketIndex != lastIndex)
                {
                    if (buckets.ContainsKey(arc.BucketIndex))
                    {
                        bucket = (ArrayList)buckets[arc.BucketIndex];
                        bucket.Add(arc);
                    }
                    else
                    {
                        bucket = new ArrayList();
                        bucket.Add(arc);
                        buckets.Add(arc.BucketIndex, bucket);
                    }
                    lastIndex = arc.BucketIndex;
                }
                else if (arc.BucketIndex != 0)
                {
                    bucket.Add(arc);
                }
            }
        }

        /// <summary>
        /// Appends a segment and files it under its current BucketIndex, without the run caching of
        /// the other loaders. A segment with BucketIndex 0 is filed under key 0. The envelope is
        /// not updated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddIndexedEdge(Segment edge)
        {
            Edges.Add(edge);
            if (buckets.ContainsKey(edge.BucketIndex))
            {
                ((ArrayList)buckets[edge.BucketIndex]).Add(edge);
                return;
            }
            ArrayList bucket = new ArrayList();
            bucket.Add(edge);
            buckets.Add(edge.BucketIndex, bucket);
        }

        /// <summary>
        /// Returns the cached envelope, computing it from Edges only while it is still
        /// RectangleD.Empty. After edges are added it stays stale until RecalculateEnvelope or
        /// SetEnvelope is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RectangleD EnsureEnvelope()
        {
            if (envelope == RectangleD.Empty)
            {
                RecalculateEnvelope();
            }
            return envelope;
        }

        /// <summary>
        /// Replaces the cached envelope without looking at the edges and derives the corners and
        /// extents from it. Bottom goes to TopLeft.Y and Top to BottomRight.Y, matching
        /// RecalculateEnvelope, where TopLeft.Y is the maximum Y.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEnvelope(RectangleD value)
        {
            envelope = value;
            TopLeft.X = envelope.Left;
            TopLeft.Y = envelope.Bottom;
            BottomRight.X = envelope.Right;
            BottomRight.Y = envelope.Top;
            Width = envelope.Width;
            HeightSpan = envelope.Height;
        }

        /// <summary>
        /// Scans every edge for its extreme X and Y, starting from infinities so the first edge
        /// sets every bound. Width and HeightSpan are the absolute spans, and the envelope is built
        /// from the smallest X and smallest Y with those sizes. For edges spanning X 10..50 and Y
        /// 20..80, that is a rectangle at (10, 20) of size 40 by 60.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RecalculateEnvelope()
        {
            TopLeft.Y = double.NegativeInfinity;
            TopLeft.X = double.PositiveInfinity;
            BottomRight.Y = double.PositiveInfinity;
            BottomRight.X = double.NegativeInfinity;
            envelope = RectangleD.Empty;
            foreach (Segment edge in Edges)
            {
                if (TopLeft.Y < edge.GetMaxY())
                {
                    TopLeft.Y = edge.GetMaxY();
                }
                if (TopLeft.X > edge.XminF)
                {
                    TopLeft.X = edge.XminF;
                }
                if (BottomRight.Y > edge.GetMinY())
                {
                    BottomRight.Y = edge.GetMinY();
                }
                if (BottomRight.X < edge.XmaxF)
                {
                    BottomRight.X = edge.XmaxF;
                }
            }
            Width = Math.Abs(BottomRight.X - TopLeft.X);
            HeightSpan = Math.Abs(TopLeft.Y - BottomRight.Y);
            envelope = GeometryMath.CreateRectangle(GetTopLeft().X, GetBottomRight().Y, Width, HeightSpan);
        }

        /// <summary>
        /// Starts with an empty envelope and no index. The corner sentinels are inverted (TopLeft
        /// at the largest X and most negative Y, BottomRight the reverse), and RecalculateEnvelope
        /// resets them to infinities anyway.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EdgeSet()
        {
            envelope = RectangleD.Empty;
            buckets = new Hashtable();
            HatchColor = Color.Red;
            Edges = new ArrayList(10);
            ActiveEdges = new ArrayList(10);
            TopLeft = new MilPoint(double.MaxValue, double.MinValue);
            BottomRight = new MilPoint(double.MinValue, double.MaxValue);
        }

        /// <summary>
        /// Returns a new set covering both outlines. The envelope test is inflated by Epsilon, so
        /// sets that only touch still go through the overlay. When the envelopes are apart, both
        /// edge lists are loaded into a fresh set through NodeEdges. That set shares the unmerged
        /// segment objects and clears their IsFlipped flags and Relation state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EdgeSet Union(EdgeSet other)
        {
            RectangleD bounds = EnsureEnvelope();
            bounds.Inflate(GeometryMath.Epsilon, GeometryMath.Epsilon);
            if (!bounds.IntersectsWith(other.EnsureEnvelope()))
            {
                EdgeSet combined = new EdgeSet();
                combined.NodeEdges(Edges);
                combined.NodeEdges(other.Edges);
                if (combined.envelope != RectangleD.Empty)
                {
                    combined.SetEnvelope(RectangleD.Union(EnsureEnvelope(), other.EnsureEnvelope()));
                }
                return combined;
            }
            // Overlapping sets are combined by OverlayProcessor.Union. When this set's envelope is
            // not Empty, the result's envelope is set to the union of both envelopes rather than
            // measured from its edges.
            OverlayProcessor overlay = new OverlayProcessor();
            EdgeSet result = new EdgeSet();
            result = overlay.Union(this, other);
            if (envelope != RectangleD.Empty)
            {
                result.SetEnvelope(RectangleD.Union(EnsureEnvelope(), other.EnsureEnvelope()));
            }
            return result;
        }

        /// <summary>
        /// Returns an empty new set when the Epsilon-inflated envelopes do not meet, and otherwise
        /// the overlay's intersection, with the envelope the overlay gave it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EdgeSet Intersection(EdgeSet other)
        {
            RectangleD bounds = EnsureEnvelope();
            bounds.Inflate(GeometryMath.Epsilon, GeometryMath.Epsilon);
            if (!bounds.IntersectsWith(other.EnsureEnvelope()))
            {
                return new EdgeSet();
            }
            OverlayProcessor overlay = new OverlayProcessor();
            return overlay.Intersect(this, other);
        }

        /// <summary>
        /// When the envelopes are apart, returns this very instance rather than a copy, so changes
        /// to the result also change this set. Otherwise it returns the overlay's
        /// SymmetricDifference result with its envelope reset to Empty, so the next EnsureEnvelope
        /// measures it from the edges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EdgeSet Difference(EdgeSet other)
        {
            RectangleD bounds = EnsureEnvelope();
            bounds.Inflate(GeometryMath.Epsilon, GeometryMath.Epsilon);
            if (!bounds.IntersectsWith(other.EnsureEnvelope()))
            {
                return this;
            }
            OverlayProcessor overlay = new OverlayProcessor();
            EdgeSet result = overlay.SymmetricDifference(this, other);
            result.envelope = RectangleD.Empty;
            return result;
        }

        /// <summary>
        /// Appends without indexing and without touching the envelope. Call RebuildIndex and
        /// RecalculateEnvelope afterwards if those are used. The same holds for every Add method
        /// below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEdge(Segment edge)
        {
            Edges.Add(edge);
        }

        /// <summary>
        /// ArcEdge.CreateArc fills pieces with the segments for the arc. For a counterclockwise
        /// arc, their order is reversed before they are appended.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddArc(MilPoint start, MilPoint end, MilPoint center, double radius, bool clockwise)
        {
            ArrayList pieces = new ArrayList();
            ArcEdge.CreateArc(start, end, center, radius, clockwise, pieces);
            if (!clockwise)
            {
                pieces.Reverse();
            }
            Edges.AddRange(pieces);
        }

        /// <summary>
        /// Same pattern as AddArc, using the quadratic builder; the pieces are reversed when
        /// direction is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddQuadraticCurve(MilPoint point1, MilPoint point2, MilPoint point3, bool direction)
        {
            ArrayList pieces = new ArrayList();
            ArcEdge.CreateQuadraticCurve(point1, point2, point3, direction, pieces);
            if (!direction)
            {
                pieces.Reverse();
            }
            Edges.AddRange(pieces);
        }

        /// <summary>
        /// Adds one unindexed LineEdge between the two points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddLine(MilPoint start, MilPoint end)
        {
            Edges.Add(new LineEdge(start, end));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddLineFromValues(double x1, double y1, double x2, double y2)
        {
            Edges.Add(new LineEdge(new MilPoint(x1, y1), new MilPoint(x2, y2)));
        }

        /// <summary>
        /// Builds the pieces with ArcEdge.CreateCubicCurve from the three given points and reverses
        /// them when direction is false, as AddQuadraticCurve does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCubicCurve(MilPoint point1, MilPoint point2, MilPoint point3, bool direction)
        {
            ArrayList pieces = new ArrayList();
            ArcEdge.CreateCubicCurve(point1, point2, point3, direction, pieces);
            if (!direction)
            {
                pieces.Reverse();
            }
            Edges.AddRange(pieces);
        }

        /// <summary>
        /// Draws the edge outlines in HatchColor. The first scan records the smallest MinY and
        /// stops at the first edge whose MaxY reaches 0. The second preprocesses edges from there
        /// and records the largest MaxY, stopping at the first edge whose MinY exceeds the canvas
        /// height. Both scans stop early, so they read Edges in list order. The row loop draws
        /// every edge from drawIndex on during its first row, then exits. Any exception is
        /// swallowed, leaving a partly drawn canvas.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawEdges(PixelCanvas canvas)
        {
            try
            {
                double threshold = 0.0;
                double canvasHeight = Convert.ToSingle(canvas.Height);
                int firstRow = canvas.Height;
                int lastRow = 0;
                canvas.GetWidth();
                int i;
                for (i = 0; i < Edges.Count; i++)
                {
                    if (((Segment)Edges[i]).GetMinY() < (double)firstRow)
                    {
                        firstRow = (int)((Segment)Edges[i]).GetMinY();
                    }
                    if (((Segment)Edges[i]).GetMaxY() >= threshold)
                    {
                        break;
                    }
                }
                // An index past the end is pulled back to the last edge rather than left beyond
                // the list.
                int drawIndex = i;
                if (drawIndex >= Edges.Count)
                {
                    drawIndex = Edges.Count - 1;
                }
                for (; i < Edges.Count; i++)
                {
                    Segment edge = (Segment)Edges[i];
                    edge.PreProcess();
                    if (((Segment)Edges[i]).GetMaxY() > (double)lastRow)
                    {
                        lastRow = (int)((Segment)Edges[i]).GetMaxY();
                    }
                    if (edge.GetMinY() > canvasHeight)
                    {
                        break;
                    }
                }
                for (int row = firstRow; row <= lastRow; row++)
                {
                    if (drawIndex >= Edges.Count)
                    {
                        break;
                    }
                    for (; drawIndex < Edges.Count; drawIndex++)
                    {
                        ((Segment)Edges[drawIndex]).Draw(canvas, HatchColor);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Marks every endpoint, and for ArcEdge segments also the centre with a 16-unit cross, in
        /// the inverse of HatchColor: red (255, 0, 0) becomes (0, 255, 255). The same two scans as
        /// DrawEdges choose the starting index and preprocess edges. All edges from that index on
        /// are then copied into ActiveEdges and sorted by XMinComparer, which only sets the drawing
        /// order. The GetType test matches ArcEdge exactly, not derived types.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawVertices(PixelCanvas canvas)
        {
            ActiveEdges.Clear();
            XMinComparer comparer = new XMinComparer();
            double threshold = 0.0;
            double canvasHeight = Convert.ToSingle(canvas.Height);
            int firstRow = canvas.Height;
            int lastRow = 0;
            canvas.GetWidth();
            int i;
            for (i = 0; i < Edges.Count; i++)
            {
                if (((Segment)Edges[i]).GetMinY() < (double)firstRow)
                {
                    firstRow = (int)((Segment)Edges[i]).GetMinY();
                }
                if (((Segment)Edges[i]).GetMaxY() >= threshold)
                {
                    break;
                }
            }
            int index = i;
            if (index >= Edges.Count)
            {
                index = Edges.Count - 1;
            }
            for (; i < Edges.Count; i++)
            {
                Segment edge = (Segment)Edges[i];
                edge.PreProcess();
                if (((Segment)Edges[i]).GetMaxY() > (double)lastRow)
                {
                    lastRow = (int)((Segment)Edges[i]).GetMaxY();
                }
                if (edge.GetMinY() > canvasHeight)
                {
                    break;
                }
            }
            Color color;
            // With no edges, index is -1 after the clamp, and this guard skips the copy.
            if (Edges.Count > 0 && index >= 0)
            {
                for (; index < Edges.Count; index++)
                {
                    Segment activeEdge = (Segment)Edges[index];
                    ActiveEdges.Add(activeEdge);
                }
            }
            ActiveEdges.Sort(comparer);
            color = Color.FromArgb(GetHatchColor().R ^ 255, GetHatchColor().G ^ 255, GetHatchColor().B ^ 255);
            foreach (Segment item in ActiveEdges)
            {
                Rasterizer.DrawMarker(canvas, item.Start.X, item.Start.Y, 4.0, color);
                Rasterizer.DrawMarker(canvas, item.End.X, item.End.Y, 4.0, color);
                if (item.GetType() == typeof(ArcEdge))
                {
                    Rasterizer.DrawMarker(canvas, ((ArcEdge)item).Center.X, ((ArcEdge)item).Center.Y, 4.0, color);
                    Rasterizer.DrawLine(canvas, ((ArcEdge)item).Center.X - 8.0, ((ArcEdge)item).Center.Y, ((ArcEdge)item).Center.X + 8.0, ((ArcEdge)item).Center.Y, color);
                    Rasterizer.DrawLine(canvas, ((ArcEdge)item).Center.X, ((ArcEdge)item).Center.Y - 8.0, ((ArcEdge)item).Center.X, ((ArcEdge)item).Center.Y + 8.0, color);
                }
            }
        }

        /// <summary>
        /// Fills the outline row by row, pairing crossings even-odd. For each row, active edges
        /// whose GetBucketLow is at or below the row are dropped. Edges from nextEdge onward are
        /// then taken in list order until one has GetBucketHigh above the row. Those whose
        /// GetBucketLow is still above the row are initialised with Init and activated. The active
        /// edges are sorted by XFillComparer and paired. Each pair's XminFill values give a span
        /// drawn in HatchColor, and Update advances both edges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillScanlines(PixelCanvas canvas)
        {
            ActiveEdges.Clear();
            XFillComparer comparer = new XFillComparer();
            Point point = new Point(0, 0);
            Point point2 = new Point(0, 0);
            double threshold = 0.0;
            double canvasHeight = Convert.ToSingle(canvas.Height);
            int firstRow = canvas.Height;
            int lastRow = 0;
            int left = 0;
            int right = canvas.GetWidth();
            int i;
            for (i = 0; i < Edges.Count; i++)
            {
                if (((Segment)Edges[i]).GetMinY() < (double)firstRow)
                {
                    firstRow = (int)((Segment)Edges[i]).GetMinY();
                }
                if (((Segment)Edges[i]).GetMaxY() >= threshold)
                {
                    break;
                }
            }
            int nextEdge = i;
            if (nextEdge >= Edges.Count)
            {
                nextEdge = Edges.Count - 1;
            }
            for (; i < Edges.Count; i++)
            {
                Segment edge = (Segment)Edges[i];
                edge.PreProcess();
                if (((Segment)Edges[i]).GetMaxY() > (double)lastRow)
                {
                    lastRow = (int)((Segment)Edges[i]).GetMaxY();
                }
                if (edge.GetMinY() > canvasHeight)
                {
                    break;
                }
            }
            // Rows are clamped to the canvas, from 0 to canvas.Height inclusive.
            if (firstRow < 0)
            {
                firstRow = 0;
            }
            if (lastRow > canvas.Height)
            {
                lastRow = canvas.Height;
            }
            for (int row = firstRow; row <= lastRow; row++)
            {
                for (int k = ActiveEdges.Count - 1; k >= 0; k--)
                {
                    if (((Segment)ActiveEdges[k]).GetBucketLow() <= row)
                    {
                        ActiveEdges.RemoveAt(k);
                    }
                }
                // nextEdge only moves forward, so each edge is considered for activation once.
                // Edges whose span has already ended are passed over without being activated.
                if (Edges.Count > 0 && nextEdge >= 0)
                {
                    for (; nextEdge < Edges.Count; nextEdge++)
                    {
                        Segment candidate = (Segment)Edges[nextEdge];
                        // Edges flagged by IsOnBoundaryFlag are passed over and never take part in
                        // the fill.
                        if (candidate.IsOnBoundaryFlag())
                        {
                            continue;
                        }
                        if (candidate.GetBucketHigh() > row)
                        {
                            break;
                        }
                        if (candidate.GetBucketLow() > row)
                        {
                            candidate.Init(row);
                            ActiveEdges.Add(candidate);
                        }
                    }
                }
                if (ActiveEdges.Count < 1)
                {
                    continue;
                }
                ActiveEdges.Sort(comparer);
                // Edges are paired as (0,1), (2,3) and so on; with an odd count, the last edge
                // forms no span.
                for (int k = 0; k + 1 < ActiveEdges.Count; k += 2)
                {
                    Segment leftEdge = (Segment)ActiveEdges[k];
                    Segment rightEdge = (Segment)ActiveEdges[k + 1];
                    // Span ends are truncated to int: XminFill values 12.7 and 40.2 on row 10 draw
                    // from (12, 10) to (40, 10).
                    int startX = (int)leftEdge.XminFill;
                    int endX = (int)rightEdge.XminFill;
                    // A span wholly left of 0 or right of the canvas width is not drawn, but both
                    // edges are still advanced so they stay in step for the next row.
                    if (startX < left && endX < left)
                    {
                        leftEdge.Update();
                        rightEdge.Update();
                        continue;
                    }
                    if (startX > right && endX > right)
                    {
                        leftEdge.Update();
                        rightEdge.Update();
                        continue;
                    }
                    // A partly visible span is clipped to start at left - 1, that is -1, and to
                    // end at the canvas width.
                    if (startX < left)
                    {
                        startX = left - 1;
                    }
                    if (endX > right)
                    {
                        endX = right;
                    }
                    point.X = startX;
                    point2.X = endX;
                    point.Y = (point2.Y = row);
                    LineEdge.DrawLine(canvas, point, point2, HatchColor);
                    leftEdge.Update();
                    rightEdge.Update();
                }
            }
        }

        /// <summary>
        /// Orders Edges with DescendingYComparer. The drawing scans walk Edges in list order and
        /// stop at the first edge past their limits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SortEdges()
        {
            Edges.Sort(new DescendingYComparer());
        }

        /// <summary>
        /// Reverses the outline's direction. The list order is flipped, each edge's endpoints are
        /// swapped, and each arc's direction is also toggled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReverseEdges()
        {
            // Only LineEdge and ArcEdge get their endpoints swapped; any other Segment type only
            // changes its position in the list.
            Edges.Reverse();
            foreach (Segment edge in Edges)
            {
                if (edge is LineEdge)
                {
                    MilPoint start = edge.Start;
                    edge.Start = edge.End;
                    edge.End = start;
                }
                else if (edge is ArcEdge)
                {
                    MilPoint start = edge.Start;
                    edge.Start = edge.End;
                    edge.End = start;
                    ((ArcEdge)edge).IsClockwise = !((ArcEdge)edge).IsClockwise;
                }
            }
        }

        /// <summary>
        /// Returns the cached width from the last envelope calculation or SetEnvelope, not a fresh
        /// measurement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetWidth()
        {
            return Width;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MilPoint GetTopLeft()
        {
            return TopLeft;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MilPoint GetBottomRight()
        {
            return BottomRight;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Color GetHatchColor()
        {
            return HatchColor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHatchColor(Color color)
        {
            HatchColor = color;
        }

        /// <summary>
        /// Joins the ToString of each edge, appending a string-table entry after every edge,
        /// including the last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string DescribeEdges()
        {
            string text = "";
            foreach (Segment edge in Edges)
            {
                text = text + edge.ToString() + StringTable.Get(13594);
            }
            return text;
        }

        /// <summary>
        /// Returns a new set made of the segments TransformNoRotate gives for these edges, leaving
        /// out any null result. An exception stops the loop silently and keeps the edges
        /// transformed so far. The hatch colour carries over. The envelope is this set's envelope
        /// passed through TransformBounds rather than one measured from the new edges, and the
        /// result has no bucket index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EdgeSet Transform2(AffineTransform transform)
        {
            EdgeSet result = new EdgeSet();
            try
            {
                foreach (object item in Edges)
                {
                    Segment transformed = ((Segment)item).TransformNoRotate(transform);
                    if (transformed != null)
                    {
                        result.Edges.Add(transformed);
                    }
                }
            }
            catch
            {
            }
            result.SetHatchColor(GetHatchColor());
            result.SetEnvelope(transform.TransformBounds(EnsureEnvelope()));
            return result;
        }

        /// <summary>
        /// Sets the default band height of 100 units before any EdgeSet is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static EdgeSet()
        {
            BucketSize = 100.0;
        }

        /// <summary>
        /// Debugger view of an EdgeSet: it exposes the edges and the envelope and can render the
        /// set into a 600 by 600 bitmap.
        /// </summary>
        public class EdgeSetProxy
        {
            private EdgeSet edgeSet;

            /// <summary>
            /// scale and origin are set by FitToRectangle and read by RenderImage.
            /// </summary>
            private double scale;

            private MilPoint origin;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public EdgeSetProxy(EdgeSet edgeSet)
            {
                this.edgeSet = edgeSet;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ArrayList GetEdges()
            {
                return edgeSet.Edges;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public RectangleD GetEnvelope()
            {
                return edgeSet.EnsureEnvelope();
            }

            /// <summary>
            /// Fits the envelope into the 600 by 600 canvas by offsetting by the envelope corner
            /// and scaling uniformly, then draws the transformed set with DrawEdges. The bitmap is
            /// fetched from the canvas before drawing and returned afterwards. The transformed set
            /// is sorted only when its first edge starts at a larger Y than its last.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Bitmap RenderImage()
            {
                PixelCanvas canvas = new PixelCanvas(600, 600);
                Bitmap bitmap = canvas.GetBitmap();
                canvas.ClearPixels();
                FitToRectangle(edgeSet.EnsureEnvelope(), new Rectangle(0, 0, 600, 600));
                AffineTransform transform = new AffineTransform();
                transform.Offset(-origin.X, -origin.Y, false);
                transform.Scale(scale, scale, false);
                EdgeSet transformed = edgeSet.Transform2(transform);
                if (transformed.Edges.Count > 0 && ((Segment)transformed.Edges[0]).Start.Y > ((Segment)transformed.Edges[transformed.Edges.Count - 1]).Start.Y)
                {
                    transformed.SortEdges();
                }
                transformed.DrawEdges(canvas);
                return bitmap;
            }

            /// <summary>
            /// Divides by the larger of the envelope's width and height so the whole shape fits: a
            /// 300 by 150 envelope in a 600-wide target gives scale 2. Only the target's width is
            /// read, and the origin is taken from the envelope's X and Y.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void FitToRectangle(RectangleD bounds, Rectangle target)
            {
                double targetWidth = target.Width;
                scale = targetWidth / Math.Max(bounds.Width, bounds.Height);
                origin.X = bounds.X;
                origin.Y = bounds.Y;
            }
        }
    }
}
